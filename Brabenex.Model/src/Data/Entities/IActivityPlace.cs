using Brabenex.Geom;

namespace Brabenex.Model.Data.Entities
{
	/// <summary>
	/// Where an activity takes place: a building, or a point on the map with its description.
	/// </summary>
	public interface IActivityPlace
	{
		IBuilding Building { get; }
		Point Point { get; }
		string PointDescription { get; }
	}
}
