// Stand-in for the Clipper polygon clipping library, which is not served here: the members that
// BuildingSorter calls (AddPolygon, AddPolygons, Execute, Clear) over this assembly's IntPoint,
// PolyType and ClipType. The clipping itself is handed on to the Clipper2 package. Compiled into
// Brabenex.View.Map.Rendering (see its csproj).
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace Brabenex.View.Map.Rendering
{
    internal class Clipper
    {
        private readonly C2.Clipper64 clipper = new C2.Clipper64();

        public void AddPolygon(List<IntPoint> polygon, PolyType polyType)
        {
            var path = new C2.Path64(polygon.Count);
            foreach (var p in polygon)
                path.Add(new C2.Point64(p.X, p.Y));
            if (polyType == PolyType.ptSubject)
                clipper.AddSubject(path);
            else
                clipper.AddClip(path);
        }

        public void AddPolygons(List<List<IntPoint>> polygons, PolyType polyType)
        {
            foreach (var polygon in polygons)
                AddPolygon(polygon, polyType);
        }

        /// <summary>
        /// Fills both subject and clip polygons even-odd, as Clipper's Execute without fill types
        /// did. The solution is cleared first; the added polygons stay for the next Execute.
        /// </summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution)
        {
            var result = new C2.Paths64();
            bool succeeded = clipper.Execute(ToClipper2[(int)clipType], C2.FillRule.EvenOdd, result);
            solution.Clear();
            foreach (var path in result)
            {
                var polygon = new List<IntPoint>(path.Count);
                foreach (var p in path)
                    polygon.Add(new IntPoint(p.X, p.Y));
                solution.Add(polygon);
            }
            return succeeded;
        }

        public void Clear()
        {
            clipper.Clear();
        }

        // In the order of ClipType's members.
        private static readonly C2.ClipType[] ToClipper2 =
        {
            C2.ClipType.Intersection, C2.ClipType.Union, C2.ClipType.Difference, C2.ClipType.Xor
        };
    }
}
