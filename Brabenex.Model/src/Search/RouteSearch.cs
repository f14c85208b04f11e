/*
 * Runs route queries against the data service, keeps a browsable history of them and reports each
 * result through NewSearchResult. All Find* entry points funnel into FindRoutes, which records the
 * query in history, picks a repository call by query type, stores the routes and raises the event.
 * The history's PropertyChanged handler calls FindRoutes back when its current item changes. The
 * isAddingToHistory flag keeps that callback from firing while FindRoutes is itself adding an
 * entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data.Repositories;

namespace Brabenex.Model.Search
{
  public class RouteSearch : IRouteSearch
  {
    /// <summary>
    /// The last query run, replayed by RepeatLastQuery; null until the first search.
    /// </summary>
    private RouteSearchQueryInfo lastQuery;
    private IDataService dataService;
    private RouteSearchHistory history;
    /// <summary>
    /// Result of the last search; null until the first FindRoutes call and never null after it.
    /// </summary>
    private IEnumerable<IPTRouteMaster> routes;
    /// <summary>
    /// Set only around history.AddItem, so the PropertyChanged handler ignores changes caused by
    /// adding.
    /// </summary>
    private bool isAddingToHistory;

    public IRouteSearchHistory History
    {
      get
      {
        return this.history;
      }
    }

    public IEnumerable<IPTRouteMaster> Routes
    {
      get
      {
        return this.routes;
      }
    }

    public event EventHandler<RouteSearchResultEventArgs> NewSearchResult;

    public RouteSearch(IDataService dataService)
    {
      this.dataService = dataService;
      this.history = new RouteSearchHistory();
      // Navigating the history, seen as a CurrentItem change or a change with no property name,
      // re-runs that item's query without adding it again.
      this.history.PropertyChanged += (s, e) =>
      {
        if (!this.isAddingToHistory && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "CurrentItem"))
          this.FindRoutes(this.history.CurrentItem, false, true);
      };
    }

    /// <summary>
    /// With no subscribers, the result is only kept in Routes.
    /// </summary>
    private void RaiseNewSearchResult(RouteSearchQueryInfo query, IEnumerable<IPTRouteMaster> routes, bool activateNavigator)
    {
      if (this.NewSearchResult == null)
        return;
      this.NewSearchResult(this, new RouteSearchResultEventArgs(query, routes, activateNavigator));
    }

    public void FindRoutes(RouteSearchQueryInfo query, bool addToHistory = true, bool activateNavigator = true)
    {
      this.isAddingToHistory = addToHistory;
      if (addToHistory)
        this.history.AddItem(query);
      this.isAddingToHistory = false;
      this.lastQuery = query;
      this.routes = null;
      // Data is cast to match Type, so a mismatched payload throws. A type not listed leaves
      // routes null, which becomes an empty list below, so subscribers never get null.
      switch (query.Type)
      {
        case RouteSearchQueryType.All:
          this.routes = this.GetAllRoutes();
          break;
        case RouteSearchQueryType.RouteMaster:
          this.routes = this.GetRouteMaster((IPTRouteMaster) query.Data);
          break;
        case RouteSearchQueryType.Stop:
          this.routes = this.GetRoutesByStop((IPTStop) query.Data);
          break;
        case RouteSearchQueryType.StopName:
          this.routes = this.GetRoutesByStopName((string) query.Data);
          break;
      }
      if (this.routes == null)
        this.routes = new List<IPTRouteMaster>();
      this.RaiseNewSearchResult(query, this.routes, activateNavigator);
    }

    /// <summary>
    /// This is an iterator, so the session opens only when the result is enumerated, and each
    /// enumeration opens a new one. The other getters call ToList so their data is read before the
    /// session is disposed.
    /// </summary>
    private IEnumerable<IPTRouteMaster> GetRouteMaster(IPTRouteMaster routeMaster)
    {
      using (ISession session = this.dataService.NewSession())
        yield return session.PTRepo.GetRouteMaster(routeMaster);
    }

    private IEnumerable<IPTRouteMaster> GetRoutesByStopName(string stopName)
    {
      using (ISession session = this.dataService.NewSession())
        return session.PTRepo.GetRoutesByStopName(stopName).ToList();
    }

    private IEnumerable<IPTRouteMaster> GetRoutesByStop(IPTStop stop)
    {
      using (ISession session = this.dataService.NewSession())
        return session.PTRepo.GetRoutesByStop(stop).ToList();
    }

    private IEnumerable<IPTRouteMaster> GetAllRoutes()
    {
      using (ISession session = this.dataService.NewSession())
        return session.PTRepo.GetRoutes(true).ToList();
    }

    public void FindRoutesByStop(IPTStop stop)
    {
      this.FindRoutes(new RouteSearchQueryInfo(RouteSearchQueryType.Stop, stop, null), true, true);
    }

    public void FindAll()
    {
      this.FindRoutes(new RouteSearchQueryInfo(RouteSearchQueryType.All, null, null), true, true);
    }

    public void FindRoutesByStopName(string stopName)
    {
      this.FindRoutes(new RouteSearchQueryInfo(RouteSearchQueryType.StopName, stopName, null), true, true);
    }

    public void FindRouteMaster(IPTRouteMaster routeMaster)
    {
      this.FindRoutes(new RouteSearchQueryInfo(RouteSearchQueryType.RouteMaster, routeMaster, null), true, true);
    }

    /// <summary>
    /// Does nothing before the first search, and replays the last query without touching history.
    /// </summary>
    public void RepeatLastQuery(bool activateNavigator = true)
    {
      if (this.lastQuery == null)
        return;
      this.FindRoutes(this.lastQuery, false, activateNavigator);
    }
  }
}
