/*
 * Represents a road as a map object backed by a line string, using the road id as the map object
 * id and delegating tag lookups to a helper.
 */
namespace Brabenex.Desktop.Model.Entities
{
    using System;
    using Brabenex.Geom;
    using Brabenex.Model;
    using Brabenex.Model.Data;
    using Brabenex.Model.Data.Entities;

    public class Road : IRoad
    {
        public int RoadId { get; set; }
        public IStreet Street { get; set; }
        public RoadType RoadType { get; set; }
        public LineString Geom { get; set; }

        public MapObjectType Type
        {
            get { return MapObjectType.Road; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Exposes the typed line string as a general geometry through the interface.
        /// </summary>
        Geometry IMapObject.Geom
        {
            get { return Geom; }
        }

        /// <summary>
        /// A road has no name of its own here; both reading and writing throw
        /// NotSupportedException.
        /// </summary>
        public string Name
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        int IMapObject.MapObjectId
        {
            get { return RoadId; }
        }

        bool IEquatable<IMapObject>.Equals(IMapObject other)
        {
            return this == other;
        }

        public string GetTagValue(string tag)
        {
            return MapObjectTagHelper.GetTagValue(this, tag);
        }
    }
}
