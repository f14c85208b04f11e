/*
 * Declares a route that belongs to an IPTRouteMaster, exposing its segments, stops, departure time
 * string, Index and a settable IsClosed flag.
 */
using System;
using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities
{
	public interface IPTRoute : IEquatable<IPTRoute>
	{
		string Name { get; }
		IPTRouteMaster RouteMaster { get; }
		bool IsClosed { get; set; }
		IEnumerable<IPTRouteSegment> RouteSegments { get; }
		IEnumerable<IPTRouteStop> RouteStops { get; }
		string DepartureTime { get; }		
		int Index { get; }        
	}
}
