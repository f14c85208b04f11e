/*
 * Exposes cached map content (buildings, map objects, roads, PTStops and bounding Extents), plus
 * Update, UpdateBuilding and an Updated event for watching changes.
 */
using System;
using System.Collections.Generic;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;

namespace Brabenex.View.Map.Rendering
{
	public interface ICachedMapData
	{
		IEnumerable<IBuilding> Buildings { get; }
		IEnumerable<IMapObject> MapObjects { get; }
		IList<IRoad> Roads { get; }
		IEnumerable<IPTStop> PTStops { get; }
		Extents Bounds { get; }
		void Update();
		void UpdateBuilding(IBuilding building);

		event EventHandler Updated;
	}
}
