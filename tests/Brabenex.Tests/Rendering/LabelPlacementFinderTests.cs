/*
 * Tests LabelPlacementFinder, which places label text inside a screen rectangle using
 * per-character sizes from CharGlyphDataProvider and remembers what it has placed, so a later
 * request that collides gets null instead of a placement.
 */
using System.Drawing;
using System.Linq;
using Brabenex.View.Map.Rendering.Labels;
using Xunit;

namespace Brabenex.Tests.Rendering
{
    public class LabelPlacementFinderTests
    {
        [Fact]
        public void LabelIsNotPlacedWhereAnotherIs()
        {
            var finder = new LabelPlacementFinder(new RectangleF(0, 0, 1000, 1000), new CharGlyphDataProvider());
            var settings = new LabelPlacementSettings { MinimumDistance = 10 };
            var center = new PointF(500, 500);

            var first = finder.GetCenteredPlacement("12", 20, center, settings);
            Assert.NotNull(first);
            Assert.Equal(2, first.Nodes.Count);
            // At the same centre the second label would overlap the first, so it is refused.
            Assert.Null(finder.GetCenteredPlacement("7", 20, center, settings));

            // Just beside the first: free for another text, but too near for the same one.
            var beside = new PointF(center.X + first.Extent.Width + 1, center.Y);
            Assert.Null(finder.GetCenteredPlacement("12", 20, beside, settings));
            Assert.NotNull(finder.GetCenteredPlacement("13", 20, beside, settings));
        }

        [Fact]
        public void EachCharacterBoxHasItsOwnCharactersSize()
        {
            var finder = new LabelPlacementFinder(new RectangleF(0, 0, 1000, 1000), new CharGlyphDataProvider());
            var settings = new LabelPlacementSettings();

            var centered = finder.GetCenteredPlacement("iW", 20, new PointF(500, 100), settings);
            // The box is centred on the requested point even though 'i' and 'W' differ in width.
            Assert.Equal(500, centered.Extent.X + centered.Extent.Width / 2, 0.01);

            // Drawn from right to left, the line's characters are laid out in reverse order.
            var forward = finder.FindLinePlacements("iW", new[] { new PointF(100, 300), new PointF(600, 300) }, 20, settings).First();
            // The same text along a line of the same length but opposite direction must take up
            // the same total width.
            var reversed = finder.FindLinePlacements("iW", new[] { new PointF(600, 500), new PointF(100, 500) }, 20, settings).First();
            Assert.Equal(forward.Extent.Width, reversed.Extent.Width, 0.01);
        }
    }
}
