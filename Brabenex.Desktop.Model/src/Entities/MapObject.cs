/*
 * Plain map object holding its id, type, geometry and name, with tag lookups delegated to
 * MapObjectTagHelper in the same way as Building. ToString returns Name, which may be null.
 * Equality is reference identity.
 */
using Brabenex.Geom;
using Brabenex.Model;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class MapObject : IMapObject
    {
        public int MapObjectId { get; set; }
        public MapObjectType Type { get; set; }
        public Geometry Geom { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }

        #region Interface implementations
        public bool Equals(IMapObject other)
        {
            return other == this;
        }
        public string GetTagValue(string tag)
        {
            return MapObjectTagHelper.GetTagValue(this, tag);
        }
        #endregion
    }
}
