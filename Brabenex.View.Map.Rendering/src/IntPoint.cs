/*
 * Integer point that BuildingSorter uses for Clipper, with coordinates scaled by 100.
 */
namespace Brabenex.View.Map.Rendering
{
    public struct IntPoint
    {
        public long X; public long Y;
        public IntPoint(long X, long Y)
        {
            this.X = X; this.Y = Y;
        }
        public IntPoint(IntPoint pt)
        {
            this.X = pt.X; this.Y = pt.Y;
        }
    }
}
