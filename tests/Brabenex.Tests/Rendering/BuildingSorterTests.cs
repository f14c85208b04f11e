/*
 * Checks that BuildingSorter.SortBuildings puts two overlapping box buildings into back-to-front
 * paint order, even when they are passed in front-first.
 */
using System.Linq;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data.Entities.SampleData;
using Brabenex.View.Map.Rendering;
using Xunit;

namespace Brabenex.Tests.Rendering
{
    public class BuildingSorterTests
    {
        /// <summary>
        /// Builds a rectangular building with corners (x0,y0), (x1,y0), (x1,y1), (x0,y1), in that
        /// order.
        /// </summary>
        static Building Box(int id, double x0, double y0, double x1, double y1, float height)
        {
            var geom = new Polygon(new[] { new Point(x0, y0), new Point(x1, y0), new Point(x1, y1), new Point(x0, y1) });
            return new Building { BuildingId = id, Geom = geom, Height = height, Type = MapObjectType.Building };
        }

        [Fact]
        public void OverlappingBuildingsArePaintedBackToFront()
        {
            // Y grows down the screen: the southern building stands in front, and its raised
            // outline reaches over the northern one.
            var north = Box(1, 0, 0, 40, 20, 3);
            var south = Box(2, 10, 25, 50, 45, 5);

            // The southern building is passed first, so the test passes only if the sorter
            // reorders its input.
            var sorted = BuildingSorter.SortBuildings(new IBuilding[] { south, north });

            Assert.Equal(new IBuilding[] { north, south }, sorted);
        }
    }
}
