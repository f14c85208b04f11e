/*
 * Open polyline over the array passed in, whose reference is kept, so later changes by the caller
 * show up here. The nearest point is found by projecting p onto each segment in turn and keeping
 * the closest result.
 */
using System.Collections.Generic;

namespace Brabenex.Geom
{
    /// <summary>
    /// An open chain of segments through its vertices.
    /// </summary>
    public class LineString : Geometry
    {
        private readonly Point[] vertices;

        public LineString(Point[] vertices)
        {
            this.vertices = vertices;
        }

        public override IList<Point> Vertices
        {
            get { return vertices; }
        }

        public Point ClosestPointTo(Point p)
        {
            // With an empty array the loop never runs and null is returned.
            Point best = null;
            double bestDist = double.MaxValue;
            for (int i = 0; i < vertices.Length; i++) {
                // For i > 0 the candidate is the nearest point on the segment from vertex i-1 to
                // vertex i. For i = 0 it is the first vertex, which also covers a line with a
                // single vertex.
                var candidate = (i == 0) ? vertices[0] : ClosestOnSegment(vertices[i - 1], vertices[i], p);
                // Squared distances keep the same order as real distances, so no square root is
                // needed.
                double d = candidate.SquaredDistanceTo(p);
                if (d < bestDist) {
                    bestDist = d;
                    best = candidate;
                }
            }
            return best;
        }

        public bool IsWithinRadius(Point p, double radius)
        {
            var closest = ClosestPointTo(p);
            // An empty line has no closest point, so the answer is false.
            return closest != null && closest.IsWithinRadius(p, radius);
        }

        private static Point ClosestOnSegment(Point a, Point b, Point p)
        {
            var ab = b - a;
            double len2 = ab.X * ab.X + ab.Y * ab.Y;
            // A segment of zero length has no direction, so its start is returned and the division
            // below is avoided.
            if (len2 == 0) {
                return a;
            }
            var ap = p - a;
            // t is where p projects onto ab, as a fraction of its length. For example, a=(0,0),
            // b=(4,0), p=(1,3) gives t=4/16=0.25 and the result (1,0).
            double t = (ap.X * ab.X + ap.Y * ab.Y) / len2;
            // A t outside 0..1 falls beyond the segment, so the result is clamped to the nearer
            // end.
            if (t <= 0) return a;
            if (t >= 1) return b;
            return a + ab * t;
        }
    }
}
