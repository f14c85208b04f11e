/*
 * Contracts for browsing routes. The navigator lists route masters for the current query, offers
 * commands to show a master, a route or a stop, and can be brought to the front through Activate
 * and its Activated event. The history navigator steps backward and forward through earlier route
 * queries.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;
using Brabenex.UIVisualization;

namespace Brabenex.ViewModel
{
    public interface IPTRoutesNavigatorViewModel : INotifyActivate
    {
        void Activate();

        IEnumerable<IPTRouteMaster> Routes { get; }
        RouteSearchQueryInfo Query { get; }
        RelayCommand<IPTRouteMaster> ShowRouteMasterCommand { get; }
        RelayCommand<IPTRoute> ShowRouteCommand { get; }
        RelayCommand<IPTRouteStop> ShowRouteStopCommand { get; }
        IRouteSearchHistoryNavigatorViewModel SearchHistoryNavigator { get; }
    }

    public interface IRouteSearchHistoryNavigatorViewModel
    {
        IEnumerable<RouteSearchQueryInfo> BackwardItems { get; }
        RouteSearchQueryInfo CurrentItem { get; }
        IEnumerable<RouteSearchQueryInfo> ForwardItems { get; }
        RelayCommand GoBackwardCommand { get; }
        RelayCommand GoForwardCommand { get; }

        bool QueryIsVisible { get; } // User friendly indicator for showing and hidding the query
    }
}
