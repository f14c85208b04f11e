/*
 * Pairs an outer ring of integer points with its hole rings; a default value leaves both lists
 * null.
 */
using System.Collections.Generic;

namespace Brabenex.View.Map.Rendering
{ 
  public struct ExPolygon
  {
    public List<IntPoint> outer;
    public List<List<IntPoint>> holes;
  }
}
