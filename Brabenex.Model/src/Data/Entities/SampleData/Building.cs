/*
 * Design-time building whose values are all set directly. It answers both as IBuilding and as
 * IMapObject, and takes its map-object id and geometry from its own building fields.
 */
using Brabenex.Geom;

namespace Brabenex.Model.Data.Entities.SampleData
{
    /// <summary>
    /// Design-time building; BestDisplayId is set directly.
    /// </summary>
    public class Building : IBuilding
    {
        public int BuildingId { get; set; }
        public IAddress Address { get; set; }
        public Polygon Geom { get; set; }
        public Point LabelCenter { get; set; }
        public bool HideHouseNo { get; set; }
        public string BestDisplayId { get; set; }
        public float Height { get; set; }
        /// <summary>
        /// The map-object id is the building id, so setting BuildingId changes both.
        /// </summary>
        public int MapObjectId { get { return BuildingId; } }
        public MapObjectType Type { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Explicit, so that IMapObject callers get the same Polygon, seen as a Geometry.
        /// </summary>
        Geometry IMapObject.Geom
        {
            get { return Geom; }
        }

        /// <summary>
        /// Reference equality: two buildings with the same id are still unequal.
        /// </summary>
        public bool Equals(IMapObject other)
        {
            return this == other;
        }

        public string GetTagValue(string tag)
        {
            return MapObjectTagHelper.GetTagValue(this, tag);
        }
    }
}
