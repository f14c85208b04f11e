using Brabenex.Geom;

namespace Brabenex.Model.Data.Entities
{
	/// <summary>
	/// A building map object; its Geom narrows the inherited geometry to a Polygon.
	/// </summary>
	public interface IBuilding : IMapObject
	{
		int BuildingId { get; }
		IAddress Address { get; set; }
		new Polygon Geom { get; }
		Point LabelCenter { get; }
		bool HideHouseNo { get; }
		string BestDisplayId { get; }
		float Height { get; }
	}
}
