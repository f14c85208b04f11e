/*
 * Holds the current route master, route and route stop selection, with select methods, a selection
 * change event, a stop coverage test and a route master Extents query.
 */
using System;
using Brabenex.Model.Data.Entities;
using Brabenex.Geom;

namespace Brabenex.Model.PT
{
	public interface IPTRouteModel
	{
		event EventHandler<RouteSelectionChangedEventArgs> RouteSelectionChanged;
		IPTRouteMaster SelectedRouteMaster { get; }
		IPTRoute SelectedRoute { get; }
		IPTRouteStop SelectedRouteStop { get; }

		void SelectRouteMaster(IPTRouteMaster routeMaster);
		void SelectRoute(IPTRoute route);
		void SelectRouteStop(IPTRouteStop routeStop);
		bool IsStopCoveredBySelectedRoute(IPTStop stop);
		Extents GetRouteMasterExtents();
	}
}
