/*
 * Names four Boolean operations for combining polygons: intersection, union, difference and
 * exclusive-or.
 */
namespace Brabenex.View.Map.Rendering
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
}
