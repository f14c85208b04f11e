/*
 * Links a stop to a route with an index; equality is by reference, not by these values.
 */
namespace Brabenex.Desktop.Model.Entities
{
    using System;
    using Brabenex.Model.Data.Entities;

    public class PTRouteStop : IPTRouteStop
    {
        public IPTStop Stop { get; set; }
        public IPTRoute Route { get; set; }
        public int Index { get; set; }

        public bool Equals(IPTRouteStop other)
        {
            return this == other;
        }
    }
}
