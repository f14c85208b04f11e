/*
 * Axis-aligned box in native units that starts empty and grows through ExtendToInclude. Whether it
 * holds anything is told by hasValue, not by the coordinates, so an empty box has bounds of 0 that
 * mean nothing. The point and geometry constructors fold in each vertex. Contains and Intersects
 * answer false whenever a box involved is empty.
 */
using System.Collections.Generic;

namespace Brabenex.Geom
{
    /// <summary>
    /// A bounding box. The default value is empty; bounds are inclusive.
    /// </summary>
    public struct Extents
    {
        /// <summary>
        /// Same as default(Extents): hasValue is false and all bounds are 0.
        /// </summary>
        public static readonly Extents Empty = new Extents();

        private bool hasValue;

        public Extents(double xMin, double yMin, double xMax, double yMax)
            : this()
        {
            XMin = xMin;
            YMin = yMin;
            XMax = xMax;
            YMax = yMax;
            hasValue = true;
        }

        /// <summary>
        /// With no points the box stays empty; one point gives a box of zero width and height.
        /// </summary>
        public Extents(IEnumerable<Point> points)
            : this()
        {
            foreach (var p in points) {
                ExtendToInclude(p);
            }
        }

        public Extents(Geometry geometry)
            : this(geometry.Vertices)
        {
        }

        /// <summary>
        /// Setting a bound does not set hasValue; only the four-value constructor or a merge into
        /// an empty box does.
        /// </summary>
        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }

        /// <summary>
        /// For an empty box Width and Height are 0, because all bounds default to 0.
        /// </summary>
        public double Width
        {
            get { return XMax - XMin; }
        }

        public double Height
        {
            get { return YMax - YMin; }
        }

        public bool HasValue
        {
            get { return hasValue; }
        }

        public bool IsEmpty
        {
            get { return !hasValue; }
        }

        /// <summary>
        /// For an empty box this returns (0; 0), which is not a real centre.
        /// </summary>
        public Point Center()
        {
            return new Point((XMin + XMax) / 2, (YMin + YMax) / 2);
        }

        /// <summary>
        /// Moves each side out by d; an empty box stays empty.
        /// </summary>
        public void Inflate(double d)
        {
            if (hasValue) {
                XMin -= d;
                YMin -= d;
                XMax += d;
                YMax += d;
            }
        }

        /// <summary>
        /// Wraps the point as a box of zero size, so points and boxes share one merge path.
        /// </summary>
        public void ExtendToInclude(Point p)
        {
            ExtendToInclude(new Extents(p.X, p.Y, p.X, p.Y));
        }

        public void ExtendToInclude(Geometry geometry)
        {
            ExtendToInclude(geometry.Extents);
        }

        public void ExtendToInclude(Extents e)
        {
            if (e.IsEmpty) {
                return;
            }
            if (IsEmpty) {
                // Copying e whole also copies its hasValue, which is how the first merge makes an
                // empty box valid.
                this = e;
                return;
            }
            // Example: (0,0)-(2,2) extended by (1,-1)-(3,1) becomes (0,-1)-(3,2).
            if (e.XMin < XMin) XMin = e.XMin;
            if (e.YMin < YMin) YMin = e.YMin;
            if (e.XMax > XMax) XMax = e.XMax;
            if (e.YMax > YMax) YMax = e.YMax;
        }

        public bool Contains(Point p)
        {
            // Edges count as inside, so a point on XMax or YMax is contained.
            return hasValue && p.X >= XMin && p.X <= XMax && p.Y >= YMin && p.Y <= YMax;
        }

        public bool Intersects(Extents e)
        {
            // Boxes that only touch along an edge or at a corner count as intersecting.
            return hasValue && e.hasValue && e.XMin <= XMax && e.XMax >= XMin && e.YMin <= YMax && e.YMax >= YMin;
        }
    }
}
