using System.Collections.Generic;
using System.Linq;

namespace Brabenex.Geom
{
    /// <summary>
    /// A closed ring through its vertices, kept as given (the last vertex joins the first).
    /// </summary>
    public class Polygon : Geometry
    {
        private readonly Point[] vertices;

        public Polygon(Point[] vertices)
        {
            this.vertices = vertices;
        }

        public override IList<Point> Vertices
        {
            get { return vertices; }
        }

        /// <summary>
        /// True when the signed (shoelace) area is negative, i.e. clockwise with Y growing upward.
        /// </summary>
        public bool ClockWise
        {
            get
            {
                double sum = 0;
                for (int i = 0, j = vertices.Length - 1; i < vertices.Length; j = i++) {
                    sum += vertices[j].X * vertices[i].Y - vertices[i].X * vertices[j].Y;
                }
                return sum < 0;
            }
        }

        public Polygon Reversed()
        {
            return new Polygon(vertices.Reverse().ToArray());
        }

        /// <summary>
        /// Even-odd rule.
        /// </summary>
        public bool Contains(Point p)
        {
            bool inside = false;
            for (int i = 0, j = vertices.Length - 1; i < vertices.Length; j = i++) {
                var pi = vertices[i];
                var pj = vertices[j];
                if ((pi.Y < p.Y && pj.Y >= p.Y || pj.Y < p.Y && pi.Y >= p.Y)
                    && pi.X + (p.Y - pi.Y) / (pj.Y - pi.Y) * (pj.X - pi.X) < p.X) {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
