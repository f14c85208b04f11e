/*
 * Marks a horizontal direction as either right-to-left or left-to-right.
 */
namespace Brabenex.View.Map.Rendering
{ 
  internal enum Direction { dRightToLeft, dLeftToRight }; 
}
