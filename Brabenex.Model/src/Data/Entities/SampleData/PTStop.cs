/*
 * Design-time stop whose geometry is its Location point. Geom stays null until Location is set,
 * and Equals compares references.
 */
using Brabenex.Geom;

namespace Brabenex.Model.Data.Entities.SampleData
{
    /// <summary>
    /// Design-time stop.
    /// </summary>
    public class PTStop : IPTStop
    {
        public int MapObjectId { get; set; }
        public MapObjectType Type { get; set; }
        public string Name { get; set; }
        public Point Location { get; set; }

        public Geometry Geom
        {
            get { return Location; }
        }

        public bool Equals(IMapObject other)
        {
            return this == other;
        }

        /// <summary>
        /// Answers null for every tag, so this stop has no tag values.
        /// </summary>
        public string GetTagValue(string tag)
        {
            return null;
        }
    }
}
