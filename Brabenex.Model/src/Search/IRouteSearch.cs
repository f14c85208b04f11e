/*
 * Searches route masters by query, stop, stop name, route master or all, with a History and a
 * NewSearchResult event; RouteSearchQueryType names the same four kinds.
 */
using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
	public interface IRouteSearch
	{
		void FindRoutes(RouteSearchQueryInfo query, bool addToHistory = true, bool activateNavigator = true);
		void FindRoutesByStop(IPTStop stop);
		void FindRoutesByStopName(string stopName);
		void FindRouteMaster(IPTRouteMaster routeMaster);
		void FindAll();
		void RepeatLastQuery(bool activateNavigator = true);

		event EventHandler<RouteSearchResultEventArgs> NewSearchResult;

		IRouteSearchHistory History { get; }
		IEnumerable<IPTRouteMaster> Routes { get; }
	}

	/// <summary>
	/// Values are implicit: All is 0 and RouteMaster is 3.
	/// </summary>
	public enum RouteSearchQueryType
	{
		All,
		Stop,
		StopName,
		RouteMaster
	}
}
