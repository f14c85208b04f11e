/*
 * Flags for left and right protection; ipBoth (3) combines ipLeft (1) and ipRight (2).
 */
namespace Brabenex.View.Map.Rendering
{
  [System.Flags]
  internal enum Protects { ipNone = 0, ipLeft = 1, ipRight = 2, ipBoth = 3};
}
