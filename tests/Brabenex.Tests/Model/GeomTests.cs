/*
 * Tests the geometry helpers: Projection converts between longitude/latitude and native map
 * coordinates and measures ground distance, Extents grows a bounding box that starts empty, and
 * Polygon and LineString answer questions about winding, containment and nearest points.
 */
using Brabenex.Geom;
using Xunit;

namespace Brabenex.Tests.Model
{
    public class GeomTests
    {
        [Fact]
        public void ProjectionRoundTripsAndMeasuresOnTheGround()
        {
            var lonlat = new Point(150.8, 59.56);
            var native = Projection.LonlatToNative(lonlat);
            var back = Projection.NativeToLonlat(native);
            Assert.Equal(lonlat.X, back.X, 9);
            Assert.Equal(lonlat.Y, back.Y, 9);

            // Y grows southward: a point further north has a smaller Y.
            var north = Projection.LonlatToNative(new Point(150.8, 59.57));
            Assert.True(north.Y < native.Y);
            // 0.01 degree of latitude is about 1112 m on the ground, whatever Mercator's scale.
            Assert.InRange(Projection.DistanceBetweenPoints(native, north), 1105, 1120);
            // The native point is written back as longitude and latitude with six decimals, so the
            // text shows degrees and not native units.
            Assert.Equal("150.800000 59.560000", Projection.NativePointToString(native));
        }

        [Fact]
        public void EmptyExtentsAndTheirRules()
        {
            var e = Extents.Empty;
            // Merging two empty extents leaves it empty, and the first point added sets all four
            // bounds to itself.
            e.ExtendToInclude(Extents.Empty);
            Assert.True(e.IsEmpty);
            e.ExtendToInclude(new Point(2, 3));
            Assert.Equal(new[] { 2.0, 3.0, 2.0, 3.0 }, new[] { e.XMin, e.YMin, e.XMax, e.YMax });
            e.ExtendToInclude(new Polygon(new[] { new Point(0, 0), new Point(1, 5) }));
            Assert.Equal(new[] { 0.0, 0.0, 2.0, 5.0 }, new[] { e.XMin, e.YMin, e.XMax, e.YMax });

            // Inflating by 1 moves every side outward: X from 0..2 to -1..3 (width 4), Y from 0..5
            // to -1..6, centre (1, 2.5); the corner (3, 6) counts as inside, and extents that meet
            // only at that corner count as intersecting.
            e.Inflate(1);
            Assert.Equal(4, e.Width);
            Assert.Equal(new Point(1, 2.5), e.Center());
            Assert.True(e.Contains(new Point(3, 6)));
            Assert.False(e.Contains(new Point(3.1, 6)));
            Assert.True(e.Intersects(new Extents(3, 6, 9, 9)));
            Assert.False(e.Intersects(Extents.Empty));
        }

        [Fact]
        public void PolygonWindingAndContainment()
        {
            // Listed west, south, east: clockwise with Y upward (shoelace area negative).
            var clockWise = new Polygon(new[] { new Point(0, 0), new Point(0, 2), new Point(2, 2), new Point(2, 0) });
            Assert.True(clockWise.ClockWise);
            // Reversed lists the same vertices backwards, so the winding flips.
            Assert.False(clockWise.Reversed().ClockWise);

            Assert.True(clockWise.Contains(new Point(1, 1)));
            Assert.False(clockWise.Contains(new Point(3, 1)));
        }

        [Fact]
        public void LineStringMeasuresToItsSegments()
        {
            var line = new LineString(new[] { new Point(0, 0), new Point(10, 0), new Point(10, 10) });
            // (4, 3) projects straight down onto the first segment; (11, 5) is exactly 1 from the
            // vertical segment, so the boundary is within the radius, while (5, 5) is 5 from both
            // segments.
            Assert.Equal(new Point(4, 0), line.ClosestPointTo(new Point(4, 3)));
            Assert.True(line.IsWithinRadius(new Point(11, 5), 1));
            Assert.False(line.IsWithinRadius(new Point(5, 5), 4.9));
        }
    }
}
