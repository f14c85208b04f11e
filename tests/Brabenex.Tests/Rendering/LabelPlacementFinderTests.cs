using System.Drawing;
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
            Assert.Null(finder.GetCenteredPlacement("7", 20, center, settings));

            // Just beside the first: free for another text, but too near for the same one.
            var beside = new PointF(center.X + first.Extent.Width + 1, center.Y);
            Assert.Null(finder.GetCenteredPlacement("12", 20, beside, settings));
            Assert.NotNull(finder.GetCenteredPlacement("13", 20, beside, settings));
        }
    }
}
