/*
 * Settable IPTRoute for design-time data. RouteMaster and the segment and stop lists are set
 * separately, so nothing makes the route appear in its master's Routes.
 */
using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities.SampleData
{
    /// <summary>
    /// Design-time route.
    /// </summary>
    public class PTRoute : IPTRoute
    {
        public string Name { get; set; }
        public IPTRouteMaster RouteMaster { get; set; }
        public bool IsClosed { get; set; }
        public IEnumerable<IPTRouteSegment> RouteSegments { get; set; }
        public IEnumerable<IPTRouteStop> RouteStops { get; set; }
        public string DepartureTime { get; set; }
        public int Index { get; set; }

        /// <summary>
        /// This compares references, so two routes with the same Name and Index are still
        /// different.
        /// </summary>
        public bool Equals(IPTRoute other)
        {
            return this == other;
        }
    }
}
