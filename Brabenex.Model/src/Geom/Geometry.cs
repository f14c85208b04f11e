using System.Collections.Generic;

namespace Brabenex.Geom
{
    /// <summary>
    /// A shape in native map units, given by its vertices and its bounding box.
    /// </summary>
    public abstract class Geometry
    {
        public abstract IList<Point> Vertices { get; }

        public virtual Extents Extents
        {
            get { return new Extents(Vertices); }
        }
    }
}
