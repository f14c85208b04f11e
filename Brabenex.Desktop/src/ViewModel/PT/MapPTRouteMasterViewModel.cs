using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.PT;
using Brabenex.ViewModel.Map;
using GalaSoft.MvvmLight;

namespace Brabenex.ViewModel.PT
{
    /// <summary>
    /// The selected route master drawn on the map: a line for each of its routes and an icon for
    /// each of its stops, in screen coordinates of the current viewport (both lists are made anew
    /// on each read and announced again when the viewport moves). The selected route and its
    /// stops are marked selected.
    /// </summary>
    public class MapPTRouteMasterViewModel : ViewModelBase, IMapPTRouteMasterViewModel
    {
        private readonly IPTRouteModel routeModel;
        private readonly IMapViewport viewport;

        public MapPTRouteMasterViewModel(IPTRouteModel routeModel, IMapViewport viewport)
        {
            this.routeModel = routeModel;
            this.viewport = viewport;
            routeModel.RouteSelectionChanged += (s, e) => RaiseChanged();
            viewport.PropertyChanged += (s, e) => RaiseChanged();
        }

        private IEnumerable<IPTRoute> SelectedRoutes
        {
            get
            {
                var routeMaster = routeModel.SelectedRouteMaster;
                return routeMaster != null ? routeMaster.Routes.OrderBy(r => r.Index) : Enumerable.Empty<IPTRoute>();
            }
        }

        public IEnumerable<IMapPTRouteViewModel> Routes
        {
            get { return SelectedRoutes.Select(r => new MapPTRouteViewModel(r, r.Equals(routeModel.SelectedRoute), viewport)); }
        }

        /// <summary>
        /// One icon for each stop, selected when the selected route passes it.
        /// </summary>
        public IEnumerable<IMapPTStopIconViewModel> StopIcons
        {
            get
            {
                return SelectedRoutes.SelectMany(r => r.RouteStops)
                                     .GroupBy(rs => rs.Stop)
                                     .Select(g => new MapPTStopIconViewModel(g.First(), g.Any(rs => rs.Route.Equals(routeModel.SelectedRoute)), viewport));
            }
        }

        public double StrokeThickness
        {
            get { return 4; }
        }

        private void RaiseChanged()
        {
            RaisePropertyChanged(() => Routes);
            RaisePropertyChanged(() => StopIcons);
        }
    }

    public class MapPTRouteViewModel : IMapPTRouteViewModel
    {
        private readonly IMapViewport viewport;

        public MapPTRouteViewModel(IPTRoute route, bool isSelected, IMapViewport viewport)
        {
            Route = route;
            IsSelected = isSelected;
            this.viewport = viewport;
        }

        public IPTRoute Route { get; private set; }
        public bool IsSelected { get; private set; }

        /// <summary>
        /// The roads of the route in order, each taken against its line when the route runs
        /// backward along it.
        /// </summary>
        public PointCollection Points
        {
            get
            {
                return new PointCollection(Route.RouteSegments.OrderBy(s => s.Index)
                    .SelectMany(s => s.IsBackward ? s.Road.Geom.Vertices.Reverse() : s.Road.Geom.Vertices)
                    .Select(p => viewport.MapToScreen(p)));
            }
        }
    }

    public class MapPTStopIconViewModel : ViewModelBase, IMapPTStopIconViewModel
    {
        private readonly IMapViewport viewport;

        public MapPTStopIconViewModel(IPTRouteStop routeStop, bool isSelected, IMapViewport viewport)
        {
            RouteStop = routeStop;
            IsSelected = isSelected;
            this.viewport = viewport;
        }

        public IPTRouteStop RouteStop { get; private set; }
        public bool IsSelected { get; private set; }

        public double ScreenX
        {
            get { return viewport.MapToScreen(RouteStop.Stop.Location).X; }
        }

        public double ScreenY
        {
            get { return viewport.MapToScreen(RouteStop.Stop.Location).Y; }
        }
    }
}
