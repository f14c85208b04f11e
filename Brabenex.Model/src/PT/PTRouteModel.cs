/*
 * Holds the current public-transport selection as a route master, a route and a route stop, and
 * raises RouteSelectionChanged when any of them changes. The public Select methods take the most
 * specific object and derive its parents. They all funnel into one private SelectRoute, which
 * clears lower levels that have no parent and compares old and new values before assigning. The
 * remaining members read the stored selection: whether a stop lies on any route of the selected
 * master, and the map extents covering it.
 */
using System;
using System.Linq;

using T = Brabenex.Model.Data.Entities;

namespace Brabenex.Model.PT
{
    public class RouteSelectionChangedEventArgs : EventArgs
    {
        public bool IsRouteMasterChanged { get; set; }
        public bool IsRouteChanged { get; set; }
    }

    public class PTRouteModel : IPTRouteModel
    {
        public event EventHandler<RouteSelectionChangedEventArgs> RouteSelectionChanged;

        public T.IPTRouteMaster SelectedRouteMaster { get; private set; }
        public T.IPTRoute SelectedRoute { get; private set; }
        public T.IPTRouteStop SelectedRouteStop { get; private set; }

        private void SelectRoute(T.IPTRouteMaster routeMaster, T.IPTRoute route, T.IPTRouteStop routeStop)
        {
            // No master means no route, and no route means no stop, so a stop is never kept
            // without its route.
            if (routeMaster == null) {
                route = null;
            }
            
            if (route == null) {
                routeStop = null;
            }

            var routeMasterChanged = !object.Equals(SelectedRouteMaster, routeMaster);
            var routeChanged = !object.Equals(SelectedRoute, route);
            var routeStopChanged = !object.Equals(SelectedRouteStop, routeStop);
            // The event fires only on an actual change; a change of the stop alone still fires it
            // with both flags false.
            if (routeMasterChanged || routeChanged || routeStopChanged) {
                SelectedRouteMaster = routeMaster;
                SelectedRoute = route;
                SelectedRouteStop = routeStop;

                RaiseRouteSelectionChanged(routeMasterChanged, routeChanged);
            }
        }

        public void SelectRouteMaster(T.IPTRouteMaster routeMaster)
        {
            SelectRoute(routeMaster, null, null);
        }

        public void SelectRoute(T.IPTRoute route)
        {
            // A null route throws NullReferenceException when its RouteMaster is read.
            SelectRoute(route.RouteMaster, route, null);
        }

        public void SelectRouteStop(T.IPTRouteStop routeStop)
        {
            SelectRoute(routeStop.Route.RouteMaster, routeStop.Route, routeStop);
        }

        private void RaiseRouteSelectionChanged(bool isRouteMasterChanged, bool isRouteChanged)
        {
            if (RouteSelectionChanged != null) {
                RouteSelectionChanged(this, new RouteSelectionChangedEventArgs { IsRouteMasterChanged = isRouteMasterChanged, IsRouteChanged = isRouteChanged });
            }
        }

        public bool IsStopCoveredBySelectedRoute(T.IPTStop stop)
        {
            if (SelectedRouteMaster == null) {
                return false;
            } else {
                // Checks every route of the selected master, not only SelectedRoute, comparing
                // stops with Equals.
                return SelectedRouteMaster.Routes.Any(r => r.RouteStops.Any(rs => rs.Stop.Equals(stop)));
            }
        }

        public Geom.Extents GetRouteMasterExtents()
        {
            if (SelectedRouteMaster == null) {
                return Geom.Extents.Empty;
            }

            var ext = Geom.Extents.Empty;

            // The extents grow over the road geometry of every route and then over every stop
            // location.
            foreach (var rs in SelectedRouteMaster.Routes.SelectMany(r => r.RouteSegments)) {
                ext.ExtendToInclude(rs.Road.Geom);
            }
            foreach (var rs in SelectedRouteMaster.Routes.SelectMany(r => r.RouteStops)) {
                ext.ExtendToInclude(rs.Stop.Location);
            }

            return ext;
        }
    }
}
