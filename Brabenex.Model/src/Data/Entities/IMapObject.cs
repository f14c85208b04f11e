/*
 * Defines the MapObjectType kinds, the base IMapObject contract with id, type, geometry and name,
 * and ITagged for looking up a tag's value.
 */
using System;
using Brabenex.Geom;

namespace Brabenex.Model.Data.Entities
{
	/// <summary>
	/// Each member has an explicit, spaced value, so reordering members keeps their numbers; Grass
	/// at 65 falls between Park and Residential.
	/// </summary>
	public enum MapObjectType
	{
		Building = 10,
		Road = 20,
		Forest = 30,
		Water = 40,
		River = 50,
		Park = 60,
		Grass = 65,
		Residential = 70,
		Allotments = 80,
		Parking = 90,
		Playground = 100,
		Pitch = 110,
		Fence = 120,
		BusStop = 130,
		PTStop = 140,
		PublicTransportStop = 150,
		WatercraftStop = 160,
		Plaza = 240,
		Wood = 250
	}

	/// <summary>
	/// Every map object gives its OpenStreetMap tag values through ITagged.
	/// </summary>
	public interface IMapObject : IEquatable<IMapObject>, ITagged
	{
		int MapObjectId { get; }
		MapObjectType Type { get; set; }
		Geometry Geom { get; }
		string Name { get; set; }
	}

	public interface ITagged
	{
		string GetTagValue(string tag);
	}
}
