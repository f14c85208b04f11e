/*
 * Presents a public transport stop as a map object: its stop id doubles as the map object id and
 * its point location serves as the geometry.
 */
namespace Brabenex.Desktop.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using Brabenex.Geom;
    using Brabenex.Model;
    using Brabenex.Model.Data.Entities;

    public class PTStop : IPTStop
    {
        public Int32 StopId { get; set; }
        public string Name { get; set; }
        public Point Location { get; set; }
        public IList<IPTRouteStop> RouteStops { get; set; }

        public int MapObjectId
        {
            get { return StopId; }
        }

        public MapObjectType Type
        {
            get { return MapObjectType.PublicTransportStop; }
            // The type is fixed, so assigning it throws NotSupportedException.
            set { throw new NotSupportedException(); }
        }

        public Geometry Geom
        {
            get { return Location; }
        }

        public bool Equals(IMapObject other)
        {
            return this == other;
        }

        /// <summary>
        /// Stops carry no tags; every lookup returns null.
        /// </summary>
        public string GetTagValue(string tag)
        {
            return null;
        }
    }
}
