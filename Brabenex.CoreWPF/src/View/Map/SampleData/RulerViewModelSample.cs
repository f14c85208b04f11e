/*
 * Design-time ruler with four nodes joined by three consecutive segments. Each segment references
 * the same node objects held in WayNodes. The node methods have empty bodies and both commands are
 * unset, so nothing responds to interaction.
 */
using System.Collections.Generic;
using Brabenex.ViewModel.Map;
using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace Brabenex.View.Map.SampleData
{
	internal class RulerViewModelSample : IRulerViewModel
	{
		public RulerViewModelSample()
		{
			// TotalDistance grows along the list: unset, 99, 4233.22, 10223. The third node is
			// marked as last fixed and the fourth as active.
			WayNodes = new List<IRulerWayNode>()
			{
				new WayNode() { ScreenX = 20, ScreenY = 30 },
				new WayNode() { ScreenX = 300, ScreenY = 70, TotalDistance = 99 },
				new WayNode() { ScreenX = 70, ScreenY = 100, TotalDistance = 4233.22, IsLastFixed = true },
				new WayNode() { ScreenX = 250, ScreenY = 140, TotalDistance = 10223, IsActive = true },
			};
			WaySegments = new List<IRulerWaySegment>()
			{
				new WaySegment() { From = WayNodes[0], To = WayNodes[1] },
				new WaySegment() { From = WayNodes[1], To = WayNodes[2] },
				new WaySegment() { From = WayNodes[2], To = WayNodes[3] },
			};
			IsActive = true;
		}

		public IList<IRulerWayNode> WayNodes { get; set; }
		public IList<IRulerWaySegment> WaySegments { get; set; }
		public RelayCommand ResetCommand { get; set; }
		public RelayCommand RemoveLastNodeCommand { get; set; }
		public bool IsActive { get; set; }

		public void SetLastNodePosition(Point newPosition) {
		}
		public void SetPointPosition(IRulerWayNode node, Point newPosition) {
		}
		public void AddNewNode(Point pos) {
		}
	}

}
