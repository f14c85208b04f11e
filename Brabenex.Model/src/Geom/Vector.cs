/*
 * Immutable pair of offsets that Point arithmetic produces and consumes. Scaling by k multiplies
 * both parts; LineString uses this to move part of the way along a segment.
 */
namespace Brabenex.Geom
{
    /// <summary>
    /// A shift in native map units.
    /// </summary>
    public struct Vector
    {
        private readonly double x;
        private readonly double y;

        public Vector(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X { get { return x; } }
        public double Y { get { return y; } }

        public static Vector operator *(Vector v, double k)
        {
            return new Vector(v.x * k, v.y * k);
        }

        public static Vector operator /(Vector v, double k)
        {
            // Dividing by 0 follows double rules and gives infinities or NaN, not an exception.
            return new Vector(v.x / k, v.y / k);
        }
    }
}
