/*
 * Settable IPTRouteStop for design-time data. Index is stored as given and is not checked against
 * Route.RouteStops.
 */
namespace Brabenex.Model.Data.Entities.SampleData
{
    /// <summary>
    /// Design-time stop of a route.
    /// </summary>
    public class PTRouteStop : IPTRouteStop
    {
        public IPTStop Stop { get; set; }
        public IPTRoute Route { get; set; }
        public int Index { get; set; }

        /// <summary>
        /// This compares references.
        /// </summary>
        public bool Equals(IPTRouteStop other)
        {
            return this == other;
        }
    }
}
