/*
 * Immutable pair of coordinates that is also a Geometry, with itself as its only vertex. It offers
 * distance helpers and Point/Vector arithmetic: subtracting two points gives a Vector, and adding
 * or subtracting a Vector gives a new Point. Equality and hash code both use the exact
 * coordinates, so equal points can act as dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brabenex.Geom
{
    /// <summary>
    /// An immutable point; two points are equal when their coordinates are.
    /// </summary>
    public class Point : Geometry, IEquatable<Point>
    {
        /// <summary>
        /// One shared instance works because a Point can never change.
        /// </summary>
        public static readonly Point Zero = new Point(0, 0);

        private readonly double x;
        private readonly double y;

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X { get { return x; } }
        public double Y { get { return y; } }

        public bool IsZero
        {
            get { return x == 0 && y == 0; }
        }

        public override IList<Point> Vertices
        {
            // A new one-element array is built on each call.
            get { return new[] { this }; }
        }

        /// <summary>
        /// Builds the box directly rather than going through a vertex list.
        /// </summary>
        public override Extents Extents
        {
            get { return new Extents(x, y, x, y); }
        }

        public double SquaredDistanceTo(Point p)
        {
            double dx = p.x - x;
            double dy = p.y - y;
            return dx * dx + dy * dy;
        }

        public double DistanceTo(Point p)
        {
            return Math.Sqrt(SquaredDistanceTo(p));
        }

        public bool IsWithinRadius(Point p, double radius)
        {
            // Compares squared values, and the bound is inclusive: at distance 5 with radius 5, 25
            // <= 25 is true.
            return SquaredDistanceTo(p) <= radius * radius;
        }

        public static Point Add(Point p, Vector v)
        {
            return new Point(p.x + v.X, p.y + v.Y);
        }

        public static Vector Subtract(Point a, Point b)
        {
            return new Vector(a.x - b.x, a.y - b.y);
        }

        public static Point operator +(Point p, Vector v)
        {
            return Add(p, v);
        }

        public static Point operator -(Point p, Vector v)
        {
            return new Point(p.x - v.X, p.y - v.Y);
        }

        public static Vector operator -(Point a, Point b)
        {
            return Subtract(a, b);
        }

        public bool Equals(Point other)
        {
            // Exact double comparison, so results of separate calculations that differ only by
            // rounding are not equal.
            return !ReferenceEquals(other, null) && x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            // A null or a non-Point object becomes null through the cast, so the result is false.
            return Equals(obj as Point);
        }

        public override int GetHashCode()
        {
            // Multiplication binds tighter than ^, so only x's hash is multiplied by 397; this
            // makes swapped coordinates usually hash differently.
            return x.GetHashCode() * 397 ^ y.GetHashCode();
        }

        public override string ToString()
        {
            // Invariant culture keeps '.' as the decimal separator whatever the user's locale.
            return string.Format(CultureInfo.InvariantCulture, "({0}; {1})", x, y);
        }
    }
}
