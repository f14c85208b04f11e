/*
 * A stop map object that adds a point Location to IMapObject.
 */
using Brabenex.Geom;

namespace Brabenex.Model.Data.Entities
{
	public interface IPTStop : IMapObject
	{
		Point Location { get; }
	}
}
