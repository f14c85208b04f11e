/*
 * Holds one public transport route as settable lists of segments and stops, a closed flag and a
 * departure time; its display name is computed on each read from the route itself rather than
 * stored.
 */
namespace Brabenex.Desktop.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using Brabenex.Model.Data.Entities;

    public class PTRoute : IPTRoute
    {
        public IPTRouteMaster RouteMaster { get; set; }
        public IList<IPTRouteSegment> RouteSegments { get; set; }
        public IList<IPTRouteStop> RouteStops { get; set; }
        public bool IsClosed { get; set; }
        public string DepartureTime { get; set; }
        public int Index { get; set; }

        public string Name
        {
            get { return PTNamesHelper.GetRouteName(this); }
        }
        
        /// <summary>
        /// Equality is by reference, so two routes holding the same data still compare unequal.
        /// </summary>
        public bool Equals(IPTRoute other)
        {
            return this == other;
        }

        IEnumerable<IPTRouteSegment> IPTRoute.RouteSegments
        {
            get { return RouteSegments; }
        }

        IEnumerable<IPTRouteStop> IPTRoute.RouteStops
        {
            get { return RouteStops; }
        }
    }
}
