using System.ComponentModel;
using Brabenex.Model.Data.Entities;
using Brabenex.ViewModel;
using Brabenex.ViewModel.Map;

namespace Brabenex.View.Map.SampleData
{
	/// <summary>
	/// Design-time ruler node with settable members; it never changes, so it raises no events.
	/// </summary>
	public class WayNode : IRulerWayNode
	{
		public Brabenex.Geom.Point Point { get; set; }
		public double ScreenX { get; set; }
		public double ScreenY { get; set; }
		public double TotalDistance { get; set; }
		public bool IsActive { get; set; }
		public bool IsPositiveDistance { get { return TotalDistance > 0; } }
		public bool IsLastFixed { get; set; }
		public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
	}

	/// <summary>
	/// Design-time ruler segment.
	/// </summary>
	public class WaySegment : IRulerWaySegment
	{
		public IRulerWayNode From { get; set; }
		public IRulerWayNode To { get; set; }
		public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
	}

	/// <summary>
	/// Design-time stop icon at a fixed screen position.
	/// </summary>
	public class StopIconViewModel : IMapPTStopIconViewModel
	{
		public IPTRouteStop RouteStop { get; set; }
		public double ScreenX { get; set; }
		public double ScreenY { get; set; }
		public bool IsSelected { get; set; }
		public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
	}
}
