/*
 * Renders the sample city through MapRenderer into a 600×500 bitmap, checks pixel colours at known
 * map points, and hit-tests map points to find the stop, road or building there.
 */
using System.Drawing;
using System.Linq;
using Brabenex.Desktop.Model;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.PT;
using Brabenex.Tests.Data;
using Brabenex.View.Map.Rendering;
using Xunit;
using static Brabenex.Tests.DesktopModel.SampleCity;
using Point = Brabenex.Geom.Point;

namespace Brabenex.Tests.Rendering
{
    public class MapRendererTests
    {
        /// <summary>
        /// The renderer is created in the constructor because a field initializer cannot refer to
        /// the instance field db.
        /// </summary>
        private readonly Database db = new Database(new ListLogger());
        private readonly Viewport viewport = new Viewport { Width = 600, Height = 500, MapCenter = At(0, 0), Zoom = 16 };
        private readonly MapRenderer renderer;

        public MapRendererTests()
        {
            renderer = new MapRenderer(db, MapRendererSettings.Default, new PTRouteModel());
        }

        private Color PixelAt(Bitmap bitmap, Point point)
        {
            // Screen coordinates are truncated to whole pixels for GetPixel.
            var p = viewport.MapToScreen(point);
            return bitmap.GetPixel((int)p.X, (int)p.Y);
        }

        [Fact]
        public void FrameShowsAreasRoadsAndBuildingsInTheirColours()
        {
            using (var bitmap = new Bitmap((int)viewport.Width, (int)viewport.Height))
            using (var g = Graphics.FromImage(bitmap)) {
                // The clip covers the whole frame before Render draws into it.
                g.Clip = new Region(viewport.GetScreenRect());
                renderer.Render(g, viewport, new RenderState());

                // Expected by point: a green area, a yellow road, the plain background, and a
                // building roof, which is checked only loosely as reddish (red above blue, below
                // 210).
                Assert.Equal(Color.FromArgb(155, 223, 155).ToArgb(), PixelAt(bitmap, At(-150, 100)).ToArgb());
                Assert.Equal(Color.FromArgb(252, 216, 69).ToArgb(), PixelAt(bitmap, At(-190, 0)).ToArgb());
                Assert.Equal(Color.FromArgb(238, 235, 229).ToArgb(), PixelAt(bitmap, At(60, 40)).ToArgb());
                var roof = PixelAt(bitmap, At(-65, 45));
                Assert.True(roof.R > roof.B && roof.R < 210, roof.ToString());
            }
        }

        [Fact]
        public void HitTestFindsStopBuildingOrNamedRoad()
        {
            var state = new RenderState();
            var stop = renderer.QueryMapObject(At(-160, -6), state, viewport);
            Assert.Equal(StopLeninaId, ((IPTStop)stop).MapObjectId);
            // The stop lies on the road: skipping it finds the road beneath.
            Assert.Equal(LeninaWestRoadId, renderer.QueryMapObject(At(-160, -6), state, viewport, stop).MapObjectId);
            // A building is found at its centre, and empty ground yields null.
            Assert.Equal(TradeCentreId, ((IBuilding)renderer.QueryMapObject(TradeCentreCentre, state, viewport)).BuildingId);
            Assert.Null(renderer.QueryMapObject(At(60, 40), state, viewport));
        }
    }
}
