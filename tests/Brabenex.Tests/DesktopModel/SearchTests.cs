/*
 * Runs the search classes over the shipped sample city. It covers the general search engine with
 * free text, plus the company, activity and route searches, which raise NewSearchResult for each
 * query and keep a History. Each test collects the raised event arguments in a list, then checks
 * the names found. It also checks that going back in History raises one more event for the earlier
 * query, and that an unknown company id raises none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brabenex.Desktop.Data;
using Brabenex.Desktop.Model;
using Brabenex.Geom;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data.Repositories;
using Brabenex.Model.PT;
using Brabenex.Model.Search;
using Brabenex.Tests.Data;
using Xunit;
using static Brabenex.Tests.DesktopModel.SampleCity;

namespace Brabenex.Tests.DesktopModel
{
    public class SearchTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own Database.
        /// </summary>
        private readonly Database db = new Database(new ListLogger());

        private static string[] Sorted(IEnumerable<string> names)
        {
            // Ordinal sorting lets expected and found names be compared whatever order or culture
            // the search returns them in.
            return names.OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void SearchEngineFindsEachKindByPartOfItsName()
        {
            var engine = new SearchEngineAdv(db);
            // RequestObjectType.All lets every kind match, so each assertion picks out the item of
            // the kind it expects.
            Func<string, IList<SearchItem>> search = text => engine.Search(text, RequestObjectType.All);

            Assert.Contains(search("ромаш"), i => i.Type == SearchItem.ItemType.Company && i.Company.Name == Romashka);
            Assert.Contains(search("совет"), i => i.Type == SearchItem.ItemType.Street && i.Street.Name == Sovetskaya);
            // One query can match the street name and the house number together.
            Assert.Contains(search("ленина 3"), i => i.Type == SearchItem.ItemType.Address && i.Address.Value == Lenina + ", 3");
            Assert.Contains(search("радуга"), i => i.Type == SearchItem.ItemType.Building && i.Building.BuildingId == TradeCentreId);
            Assert.Contains(search("универ"), i => i.Type == SearchItem.ItemType.PTStopsWithName && i.PTStopsWithName.Name == StopStore);
            // The item here is a new object, so this passes only if SearchItem's equality and hash
            // code compare stop groups by name.
            Assert.Contains(new SearchItem(new PTStopsWithName(StopStore)), new HashSet<SearchItem>(search("универ")));
            Assert.Contains(search("автобус 5"), i => i.Type == SearchItem.ItemType.RouteMaster && i.RouteMaster.Ref == RouteRef);

            var typedInLatin = search("ktybyf").Select(i => i.SearchObject).ToList();
            Assert.Contains(typedInLatin, o => o is IStreet && ((IStreet)o).Name == Lenina);
            // The Latin query must return the same objects, in the same order, as the Cyrillic
            // "ленина".
            Assert.Equal(search("ленина").Select(i => i.SearchObject), typedInLatin);

            // Latitude comes first, then longitude; this is the centre, At(0, 0), and the 0.01
            // tolerance is in native map units.
            var point = search("59.5600 150.8000").Single();
            Assert.Equal(SearchItem.ItemType.MapPoint, point.Type);
            Assert.True(point.MapPoint.DistanceTo(At(0, 0)) < 0.01);

            Assert.Empty(search(""));
        }

        [Fact]
        public void CompanySearchByRubricBuildingAndPhoneWithHistory()
        {
            var search = new CompanySearch(db);
            var results = new List<CompanySearchResultEventArgs>();
            search.NewSearchResult += (s, e) => results.Add(e);

            search.FindCompaniesByRubric(db.Rubrics.Single(r => r.RubricId == CafeRubricId), null);
            // The bank matches through its office's certain building, and Zdorovye through an
            // office at the Sovetskaya 10 address that has no certain building.
            search.FindCompaniesByBuilding(((IMapDataRepository)db).GetBuilding(Sovetskaya10BuildingId), null);
            // Only Romashka's and the bank's phones contain "22-33".
            search.FindCompanies(new CompanySearchQueryInfo(CompanySearchQueryType.Phone, "22-33"));
            // Raises a fourth result that reuses the building query object.
            search.History.GoBackward();

            Assert.Equal(4, results.Count);
            Assert.Equal(new[] { Romashka }, results[0].Companies.Select(c => c.Name));
            Assert.Equal(new[] { Zdorovye, Bank }, results[1].Companies.Select(c => c.Name));
            Assert.Equal(new[] { Romashka, Bank }, results[2].Companies.Select(c => c.Name));
            Assert.Same(results[1].Query, results[3].Query);
            Assert.Equal(new[] { Zdorovye, Bank }, results[3].Companies.Select(c => c.Name));

            // No company has this id, so no event is raised and the count stays 4.
            search.FindCompanyById(-1, null);
            Assert.Equal(4, results.Count);
        }

        [Fact]
        public void ActivitySearchByFilterAndCompanyRoleWithHistory()
        {
            var search = new ActivitySearch(db);
            var results = new List<ActivitySearchResultEventArgs>();
            search.NewSearchResult += (s, e) => results.Add(e);
            // In this window, Concert's single date and the start of Exercise's daily range fall
            // inside, Exhibition's range has already ended, and ChessClub's range has no end.
            var june1 = new DateTime(2030, 6, 1);
            var june30 = new DateTime(2030, 6, 30);

            search.FindActivitiesFiltered(new ActivitiesQueryFilterParams(null, null, null, null, june1, june30));
            // Only ChessClub is expected: Concert is Paid, and Exercise's MinAge of 14 is above
            // 12, while ChessClub's is 10.
            search.FindActivitiesFiltered(new ActivitiesQueryFilterParams(null, false, null, 12, june1, june30));
            // Over the whole year only Concert, the one Paid activity, is expected.
            search.FindActivitiesFiltered(new ActivitiesQueryFilterParams(null, true, 6, null, new DateTime(2030, 1, 1), new DateTime(2030, 12, 31)));
            var romashka = db.CompaniesRepo.GetCompanyById(RomashkaId);
            // Romashka sponsors only Concert and organizes only Exercise; Mayak organizes the
            // other three activities.
            search.FindActivitiesByCompany(romashka, ActivityCompanyRole.Sponsor);
            search.FindActivitiesByCompany(romashka, ActivityCompanyRole.Organizer);
            search.FindActivitiesByCompany(db.CompaniesRepo.GetCompanyById(MayakId), ActivityCompanyRole.Organizer);
            Assert.Equal(6, results.Count);
            // Runs before GoBackward, so it covers only the six direct queries.
            Assert.All(results, e => Assert.True(e.ActivateActivitiesNavigator));
            // Raises a seventh result that repeats the previous query, Romashka as organizer;
            // found is built after this, so it has seven entries.
            search.History.GoBackward();

            var found = results.Select(e => Sorted(e.Activities.Select(a => a.Name))).ToList();
            Assert.Equal(Sorted(new[] { Concert, Exercise, ChessClub }), found[0]);
            Assert.Equal(new[] { ChessClub }, found[1]);
            Assert.Equal(new[] { Concert }, found[2]);
            Assert.Equal(new[] { Concert }, found[3]);
            Assert.Equal(new[] { Exercise }, found[4]);
            Assert.Equal(Sorted(new[] { Concert, Exhibition, ChessClub }), found[5]);
            Assert.Equal(7, results.Count);
            Assert.Equal(new[] { Exercise }, found[6]);
        }

        [Fact]
        public void ActivityRangeWithoutStartIsFoundBeforeItsEnd()
        {
            var records = Records();
            // DateFrom is left unset, so this range gives only an end, and the test expects it to
            // match a window ending on that day.
            records.Add(new ActivityCalendarItemRecord { ActivityCalendarItemId = 5, ActivityId = ExhibitionId, Type = ActivityCalendarItemType.ContinuedDateRange, DateTo = new DateTime(2030, 7, 31) });
            var dataFile = DataFiles.WriteBesideProgram(records);
            try {
                var search = new ActivitySearch(new Database(new ListLogger()));
                IEnumerable<IActivity> found = null;
                // Keeps only the activities of the last result raised.
                search.NewSearchResult += (s, e) => found = e.Activities;
                search.FindActivitiesFiltered(new ActivitiesQueryFilterParams(null, null, null, null, new DateTime(2030, 7, 1), new DateTime(2030, 7, 31)));
                Assert.Contains(Exhibition, found.Select(a => a.Name));
            } finally {
                File.Delete(dataFile);
            }
        }

        [Fact]
        public void RouteSearchByStopWithHistoryAndTheRouteExtents()
        {
            var search = new RouteSearch(db);
            var results = new List<RouteSearchResultEventArgs>();
            search.NewSearchResult += (s, e) => results.Add(e);
            var stop = db.GetStopsByName(StopStore).Single();

            search.FindRoutesByStop(stop);
            search.FindAll();
            // The results are the stop search, then the full list, then the stop query again,
            // reached by GoBackward.
            search.History.GoBackward();

            Assert.Equal(3, results.Count);
            Assert.Same(results[0].Query, results[2].Query);
            var bus = results[2].Routes.Single();
            Assert.Equal(RouteRef, bus.Ref);

            var model = new PTRouteModel();
            model.SelectRouteMaster(bus);
            // The store stop is the route's second stop.
            Assert.True(model.IsStopCoveredBySelectedRoute(stop));
            var extents = model.GetRouteMasterExtents();
            // The route runs along east -220 to 0 on north 0, and along east 0 from north 160 to
            // -150, so the point at (-100, 50) lies within that span. The point at (100, 0) is on
            // the east Lenina road, east of everything in the route; the nearest is the embankment
            // stop at east 12.
            Assert.True(extents.Contains(At(-100, 50)) && !extents.Contains(At(100, 0)));
        }
    }
}
