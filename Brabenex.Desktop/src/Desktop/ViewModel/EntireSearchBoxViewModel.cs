/*
 * Turns the search box's text and its chosen completion into actions. The search engine supplies
 * up to SearchItemsLimit completion items for the text. A chosen item is dispatched by its type to
 * the company, activity or route search services, to map messages sent through the messenger, or
 * to both. Searches started here carry a referer built from PreservedTextPattern, so each
 * resulting query keeps the text the user typed.
 */
using System.Collections.Generic;
using System.Linq;
using Brabenex.Model.Data;
using Brabenex.Model.PT;
using Brabenex.Model.Search;
using Brabenex.ViewModel;
using Brabenex.ViewModel.Messages;

namespace Brabenex.Desktop.ViewModel
{
    /// <summary>
    /// Represents a search query entire field with auto completing support.
    /// </summary>
    internal class EntireSearchBoxViewModel : SearchBoxViewModelBase
    {
        /// <summary>
        /// Caps how many completion items a single query returns.
        /// </summary>
        private const int SearchItemsLimit = 200;

        /// <summary>
        /// The six service fields below are assigned only in the constructor, and ItemSelected and
        /// FindCompaniesByAddress use them to carry out a selection.
        /// </summary>
        private ICompanySearch companySearch;

        private IActivitySearch activitySearch;

        private ISearchEngine searchEngine;

        private IDataService dataService;

        private IRouteSearch routeSearch;

        private IPTRouteModel routeModel;

        public EntireSearchBoxViewModel(
            ICompanySearch companySearch, 
            IActivitySearch activitySearch, 
            ISearchEngine searchEngine, 
            IDataService dataService,
            IRouteSearch routeSearch,
            IPTRouteModel routeModel)
        {
            this.companySearch = companySearch;
            this.activitySearch = activitySearch;
            this.searchEngine = searchEngine;
            this.dataService = dataService;
            this.routeSearch = routeSearch;
            this.routeModel = routeModel;
        }

        /// <summary>
        /// The SearchSettings limit caps the result at SearchItemsLimit, so even a short, broad
        /// pattern yields at most 200 items.
        /// </summary>
        protected override IEnumerable<SearchItem> GetItemsByTextPattern(string textPattern)
        {
            // Building results are excluded from auto-completion.
            return searchEngine.Search(textPattern, RequestObjectType.All, new SearchSettings() { Limit = SearchItemsLimit });
        }

        protected override void ItemSelected(SearchItem item)
        {
            // Each case handles one item type. A type not listed here falls through the switch
            // without any action.
            switch (item.Type)
            {
                case SearchItem.ItemType.Address:
                    FindCompaniesByAddress(item.Address);
                    break;

                case SearchItem.ItemType.Building:
                    MessengerInstance.Send(new ZoomMapToObjectMessage(item.Building, ZoomMapToObjectMode.Normal));
                    break;

                // A company selection both opens the company and moves the map to its buildings,
                // as computed below.
                case SearchItem.ItemType.Company:
                    companySearch.FindCompany(item.Company, new SearchQueryRefererInfo(SearchQueryRefererType.Search, PreservedTextPattern));
                    // The buildings to zoom to are those pinned directly to the company's offices.
                    // For offices without such a building, the buildings at the office address are
                    // used, skipping those with a hidden house number. Distinct removes buildings
                    // reached both ways.
                    var companyBuildings = item.Company.Offices.Select(o => o.CertainBuilding)
                        .Where(b => b != null).Union(item.Company.Offices.Where(o => o.CertainBuilding == null).Select(o => o.Address)
                            .Where(a => a != null).Distinct().SelectMany(a => a.Buildings.Where(b => !b.HideHouseNo))).Distinct();

                    // If no buildings are found, the map does not move and only the company search
                    // runs.
                    if (companyBuildings.Any())
                    {
                        MessengerInstance.Send<ZoomMapToBuildingsMessage>(new ZoomMapToBuildingsMessage(companyBuildings));
                    }

                    break;

                // The route search runs before the full route master is loaded and selected in the
                // route model.
                case SearchItem.ItemType.RouteMaster:

                    routeSearch.FindRouteMaster(item.RouteMaster);

                    // The selected item holds only a route master reference, so the full route is
                    // loaded in a short-lived session.
                    using (var session = dataService.NewSession())
                    {
                        var routeMaster = session.PTRepo.GetFullRouteMaster(item.RouteMaster);
                        routeModel.SelectRouteMaster(routeMaster);
                    }

                    break;

                // Routes are searched by the stop name's text only, while the map zooms to the
                // stops object itself.
                case SearchItem.ItemType.PTStopsWithName:

                    routeSearch.FindRoutesByStopName(item.PTStopsWithName.Name);

                    MessengerInstance.Send(new ZoomMapToObjectMessage(item.PTStopsWithName, ZoomMapToObjectMode.Normal));

                    break;

                // A rubric selection only starts the company search. The map is not moved.
                case SearchItem.ItemType.Rubric:
                    companySearch.FindCompaniesByRubric(item.Rubric, new SearchQueryRefererInfo(SearchQueryRefererType.Search, PreservedTextPattern));
                    break;

                case SearchItem.ItemType.Street:
                    MessengerInstance.Send(new ZoomMapToObjectMessage(item.Street, ZoomMapToObjectMode.Normal));
                    break;

                // A group of companies is shown as one text query built from the item's keyword
                // and companies, recorded in history, with the companies navigator activated.
                case SearchItem.ItemType.Companies:
                    companySearch.FindCompanies(
                        new CompanySearchQueryInfo(CompanySearchQueryType.Text, new CompaniesQueryData { Text = item.Keyword, Companies = item.Companies }, new SearchQueryRefererInfo(SearchQueryRefererType.Search, PreservedTextPattern)), 
                        addToHistory: true, 
                        activateCompaniesNavigator: true);
                    break;

                // This mirrors the Companies case for activities: one text query, recorded in
                // history, with the activities navigator activated.
                case SearchItem.ItemType.Activities:
                    activitySearch.FindActivities(
                        new ActivitySearchQueryInfo(ActivitySearchQueryType.Text, 
                            new ActivitiesQueryData { Text = item.Keyword, Activities = item.Activities }, 
                            new SearchQueryRefererInfo(SearchQueryRefererType.Search, PreservedTextPattern)), 
                        addToHistory: true, 
                        activateActivitiesNavigator: true);
                    break;

                // A map point is zoomed to, while a rectangular area below is sent as an area
                // selection instead of a zoom.
                case SearchItem.ItemType.MapPoint:
                    MessengerInstance.Send(new ZoomMapToObjectMessage(item.MapPoint, ZoomMapToObjectMode.Normal));
                    break;

                case SearchItem.ItemType.MapRectArea:
                    MessengerInstance.Send(new SelectRectAreaOnMapMessage(item.MapRectArea));
                    break;

                case SearchItem.ItemType.Activity:
                    activitySearch.FindActivity(item.Activity, new SearchQueryRefererInfo(SearchQueryRefererType.Search, PreservedTextPattern));
                    break;

                case SearchItem.ItemType.ActivityRubric:
                    activitySearch.FindActivitiesByRubric(item.ActivityRubric, new SearchQueryRefererInfo(SearchQueryRefererType.Search, PreservedTextPattern));
                    break;
            }
        }

        /// <summary>
        /// Used for Address items. It checks for companies at the address before searching, then
        /// moves the map.
        /// </summary>
        private void FindCompaniesByAddress(Brabenex.Model.Data.Entities.IAddress address)
        {
            // The session only answers whether any company is at the address, and it is disposed
            // before the zoom message is sent.
            using (var session = dataService.NewSession())
            {
                // The company search runs only when the address has companies, but the map zooms
                // to the address in either case.
                if (session.CompaniesRepo.GetCompaniesByAddress(address).Count() > 0)
                {
                    // This hands the address to the company search, which runs its own lookup
                    // rather than reusing the count query above.
                    companySearch.FindCompaniesByAddress(address);
                }
            }
            // This runs after the session is closed, whether or not companies were found, so an
            // address without companies still moves the map.
            MessengerInstance.Send(new ZoomMapToObjectMessage(address, ZoomMapToObjectMode.Normal));
        }
    }
}
