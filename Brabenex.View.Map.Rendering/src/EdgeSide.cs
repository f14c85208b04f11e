/*
 * Flags for the left and right sides; esBoth (3) combines esLeft (1) and esRight (2).
 */
namespace Brabenex.View.Map.Rendering
{ 
  [System.Flags]
  internal enum EdgeSide { esNeither = 0, esLeft = 1, esRight = 2, esBoth = 3};
}
