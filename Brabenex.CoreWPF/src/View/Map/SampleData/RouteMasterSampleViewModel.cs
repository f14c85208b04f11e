/*
 * Design-time data for the public transport route view. It holds a fixed route master with two
 * routes drawn as point polylines and three stop icons at screen coordinates. The two routes share
 * the endpoints (100,100) and (250,200). Both selected and unselected routes and stops are
 * present.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Brabenex.View.Map.SampleData;
using Brabenex.ViewModel.Map;
using Brabenex.ViewModel;

namespace Brabenex.View.Map.SampleData
{
    public class RouteMasterSampleViewModel : IMapPTRouteMasterViewModel
    {
        public RouteMasterSampleViewModel()
        {
            Routes = new List<IMapPTRouteViewModel>
            {
                new RouteSampleViewModel
                {
                    // The first route goes to (300,50) and then back through (200,120), so its
                    // polyline visits that vertex twice.
                    Points = new PointCollection {new Point(100, 100), new Point(200, 120), new Point(300, 50), new Point(200, 120), new Point(250, 200)},
                    IsSelected = true,
                },
                new RouteSampleViewModel
                {
                    Points = new PointCollection {new Point(250, 200), new Point(150, 150), new Point(100, 100)},
                    IsSelected = false,
                },
            };
            // The two selected stops sit on vertices of the selected first route. The unselected
            // stop at (250,200) is an endpoint of both routes.
            StopIcons = new List<IMapPTStopIconViewModel>
            {
                new StopIconViewModel
                {
                    IsSelected = true,
                    ScreenX = 100,
                    ScreenY = 100,
                },
                new StopIconViewModel
                {
                    IsSelected = true,
                    ScreenX = 200,
                    ScreenY = 120,
                },
                new StopIconViewModel
                {
                    IsSelected = false,
                    ScreenX = 250,
                    ScreenY = 200,
                },
            };
        }

        public IEnumerable<IMapPTRouteViewModel> Routes { get; set; }
        public IEnumerable<IMapPTStopIconViewModel> StopIcons { get; set; }

        public double StrokeThickness
        {
            // Route line width is fixed at 4, and the property has no setter.
            get { return 4; }
        }
    }

    /// <summary>
    /// Only Points and IsSelected are filled in the sample; Route is left unset.
    /// </summary>
    public class RouteSampleViewModel : IMapPTRouteViewModel
    {
        public Model.Data.Entities.IPTRoute Route { get; set; }
        public bool IsSelected { get; set; }
        public PointCollection Points { get; set; }
    }
}
