using System;
using System.Collections.Generic;
using Brabenex.Geom;

namespace Brabenex.Model.Data.Entities
{
	/// <summary>
	/// Values are spaced by ten, except Grass at 65; keep existing numbers unchanged, because these
	/// may be stored values.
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
		BusStop = 130
	}

	/// <summary>
	/// Every map object exposes its OpenStreetMap tags through ITagged.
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
		IEnumerable<ITag> OpenStreetMapTags { get; }
	}
}
