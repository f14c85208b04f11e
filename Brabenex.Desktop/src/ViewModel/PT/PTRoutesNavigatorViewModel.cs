using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.PT;
using Brabenex.Model.Search;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Brabenex.ViewModel.PT
{
    /// <summary>
    /// Route browser over the route search: lists the route masters found and selects the route
    /// master, route or stop the user picks, which the map then shows.
    /// </summary>
    public class PTRoutesNavigatorViewModel : ViewModelBase, IPTRoutesNavigatorViewModel
    {
        public PTRoutesNavigatorViewModel(IRouteSearch routeSearch, IPTRouteModel routeModel, IRouteSearchHistoryNavigatorViewModel searchHistoryNavigator)
        {
            SearchHistoryNavigator = searchHistoryNavigator;
            routeSearch.NewSearchResult += (s, e) => {
                Query = e.Query;
                Routes = e.Routes;
                RaisePropertyChanged(() => Query);
                RaisePropertyChanged(() => Routes);
                if (e.ActivateNavigator)
                    Activate();
            };
            ShowRouteMasterCommand = new RelayCommand<IPTRouteMaster>(routeModel.SelectRouteMaster);
            ShowRouteCommand = new RelayCommand<IPTRoute>(routeModel.SelectRoute);
            ShowRouteStopCommand = new RelayCommand<IPTRouteStop>(routeModel.SelectRouteStop);
            // Opens on the list of all lines, without bringing the routes tab forward.
            routeSearch.FindRoutes(new RouteSearchQueryInfo(RouteSearchQueryType.All, null, null), true, false);
        }

        public event EventHandler Activated;

        public void Activate()
        {
            if (Activated != null)
                Activated(this, EventArgs.Empty);
        }

        public IEnumerable<IPTRouteMaster> Routes { get; private set; }
        public RouteSearchQueryInfo Query { get; private set; }
        public RelayCommand<IPTRouteMaster> ShowRouteMasterCommand { get; private set; }
        public RelayCommand<IPTRoute> ShowRouteCommand { get; private set; }
        public RelayCommand<IPTRouteStop> ShowRouteStopCommand { get; private set; }
        public IRouteSearchHistoryNavigatorViewModel SearchHistoryNavigator { get; private set; }
    }
}
