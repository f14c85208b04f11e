/*
 * Payload of RouteSearch.NewSearchResult: the query that ran, its routes (an empty list rather
 * than null when nothing matched) and the activateNavigator flag passed to FindRoutes.
 */
using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
    public class RouteSearchResultEventArgs : EventArgs
    {
        public RouteSearchResultEventArgs(RouteSearchQueryInfo query, IEnumerable<IPTRouteMaster> routes, 
            bool activateNavigator)
        {
            Query = query;
            Routes = routes;
            ActivateNavigator = activateNavigator;
        }

        public RouteSearchQueryInfo Query { get; private set; }

        public IEnumerable<IPTRouteMaster> Routes { get; private set; }

        public bool ActivateNavigator { get; private set; }
    }
}
