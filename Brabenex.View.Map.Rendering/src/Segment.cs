using System;
using System.Drawing;

namespace Brabenex.View.Map.Rendering
{
    /// <summary>
    /// A straight piece from A to B, in map units.
    /// </summary>
    internal struct Segment
    {
        /// <summary>
        /// Orders by the middle's Y, so the segments lower on the screen, the nearer walls, come
        /// later and paint over the farther ones.
        /// </summary>
        public static readonly Comparison<Segment> YOrder = (s1, s2) => (s1.A.Y + s1.B.Y).CompareTo(s2.A.Y + s2.B.Y);

        public PointF A;
        public PointF B;

        public Segment(PointF a, PointF b)
        {
            A = a;
            B = b;
        }
    }
}
