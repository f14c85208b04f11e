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
    /// each of its stops, in screen coordinates that follow the viewport. The selected route and
    /// its stops are marked selected.
    /// </summary>
    public class MapPTRouteMasterViewModel : ViewModelBase, IMapPTRouteMasterViewModel
    {
        private readonly IPTRouteModel routeModel;
        private readonly IMapViewport viewport;

        public MapPTRouteMasterViewModel(IPTRouteModel routeModel, IMapViewport viewport)
        {
            this.routeModel = routeModel;
            this.viewport = viewport;
            Routes = new MapPTRouteViewModel[0];
            StopIcons = new MapPTStopIconViewModel[0];
            routeModel.RouteSelectionChanged += (s, e) => Update();
        }

        public IEnumerable<IMapPTRouteViewModel> Routes { get; private set; }
        public IEnumerable<IMapPTStopIconViewModel> StopIcons { get; private set; }

        public double StrokeThickness
        {
            get { return 4; }
        }

        private void Update()
        {
            var routeMaster = routeModel.SelectedRouteMaster;
            var routes = routeMaster != null ? routeMaster.Routes.OrderBy(r => r.Index).ToList() : new List<IPTRoute>();
            var selectedRoute = routeModel.SelectedRoute;
            Routes = routes.Select(r => new MapPTRouteViewModel(r, r.Equals(selectedRoute), viewport)).ToList();
            // One icon for each stop, selected when the selected route passes it.
            StopIcons = routes.SelectMany(r => r.RouteStops)
                              .GroupBy(rs => rs.Stop)
                              .Select(g => new MapPTStopIconViewModel(g.First(), g.Any(rs => rs.Route.Equals(selectedRoute)), viewport))
                              .ToList();
            RaisePropertyChanged(() => Routes);
            RaisePropertyChanged(() => StopIcons);
        }
    }

    public class MapPTRouteViewModel : ViewModelBase, IMapPTRouteViewModel
    {
        private readonly IMapViewport viewport;

        public MapPTRouteViewModel(IPTRoute route, bool isSelected, IMapViewport viewport)
        {
            Route = route;
            IsSelected = isSelected;
            this.viewport = viewport;
            viewport.PropertyChanged += (s, e) => RaisePropertyChanged(() => Points);
        }

        public IPTRoute Route { get; private set; }
        public bool IsSelected { get; private set; }

        /// <summary>
        /// The roads of the route in order, each taken against its line when the route runs
        /// backward along it.
        /// </summary>
        public IEnumerable<Geom.Point> MapPoints
        {
            get
            {
                return Route.RouteSegments.OrderBy(s => s.Index)
                            .SelectMany(s => s.IsBackward ? s.Road.Geom.Vertices.Reverse() : s.Road.Geom.Vertices);
            }
        }

        public PointCollection Points
        {
            get { return new PointCollection(MapPoints.Select(p => viewport.MapToScreen(p))); }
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
            viewport.PropertyChanged += (s, e) => {
                RaisePropertyChanged(() => ScreenX);
                RaisePropertyChanged(() => ScreenY);
            };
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
