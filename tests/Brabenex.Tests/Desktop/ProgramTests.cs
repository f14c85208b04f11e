/*
 * Builds the desktop view models by hand over the program's Database and drives them as the UI
 * would: the main window with statistics logging, the search box, commands run after a garbage
 * collection, and the activity and route navigators with the route master map. Expected names and
 * ids come from SampleCity. Each test instance shares one CompanySearch and one ActivitySearch
 * among its view models. That sharing is how a navigator shows a search run elsewhere: each
 * navigator shows what its search last found.
 */
using System;
using System.IO;
using System.Linq;
using Brabenex.Desktop;
using Brabenex.Desktop.Model;
using Brabenex.Desktop.Stat;
using Brabenex.Desktop.ViewModel;
using Brabenex.Model;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Feedback;
using Brabenex.Model.PT;
using Brabenex.Model.Search;
using Brabenex.Tests.Data;
using Brabenex.ViewModel;
using Brabenex.ViewModel.Map;
using Brabenex.ViewModel.PT;
using Xunit;
using static Brabenex.Tests.DesktopModel.SampleCity;

// The tests share the program's fixed stub-server ports and its per-user files: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brabenex.Tests.Desktop
{
    /// <summary>
    /// The program's view models over the shipped data, made from the classes DefaultModule binds.
    /// </summary>
    public class ProgramTests
    {
        private readonly Database db = new Database(new ListLogger());
        private readonly CompanySearch companySearch;
        private readonly ActivitySearch activitySearch;

        public ProgramTests()
        {
            companySearch = new CompanySearch(db);
            activitySearch = new ActivitySearch(db);
        }

        [Fact]
        public void MainShowsTheDataDateAndLogsAnExpandedCompany()
        {
            var settings = new DesktopSettings();
            var statFile = new StatEventLocalFilePathProvider(settings);
            // Starts from an empty stat file so the saved events are only this test's; the finally
            // block deletes it again.
            File.Delete(statFile.GetFilePath());
            var repo = new StatEventRepository(new StatEventLocalFile(statFile), new StatEventSerializer());
            var logger = new StatEventLogger(repo, new StatEventFixTypeProvider());
            var manager = new StatEventManager(repo, new StatEventUploader(new StatEventSerializer(), settings),
                new StatServerProvider(new StatServerListProvider()), settings, new AppInfo());
            var statManager = new StatManager(settings, new AppRestarter());
            try {
                using (var reporter = new StatReporter(settings, statManager)) {
                    var main = new MainViewModel(new FeedbackUIManager(null), companySearch, statManager, reporter, db, logger,
                        new ExternalUrlWrapper(), activitySearch, manager, new AppRestarter());
                    var navigator = new CompaniesNavigatorViewModel(companySearch, null, activitySearch, logger);
                    // The title ends with SampleCity's LastUpdated as DateHelper describes it, so
                    // the shipped data must carry that date.
                    Assert.EndsWith("данные от " + DateHelper.GetDescriptiveDate(LastUpdated), main.Title);

                    companySearch.FindCompaniesByRubric(db.Rubrics.Single(r => r.RubricId == CafeRubricId), SearchQueryRefererInfo.CompanyRubricNavigator);
                    // The single company found opens expanded.
                    Assert.True(navigator.Companies.Single().IsExpanded);
                    // Closing runs while the reporter is still alive, as when the window closes.
                    main.OnClosing();
                }
                // The file is locked only while the saved events are read, so the finally can
                // delete it.
                repo.FlushAndLockFile();
                var saved = repo.GetSavedEvents().ToList();
                repo.UnlockFile();
                // Single fails if the expansion was logged more than once with a rubric source, or
                // not at all.
                var expanded = saved.OfType<KeyObjectExpandedStatEvent>().Single(e => e.SourceType == KeyObjectExpandedSourceType.Rubric);
                Assert.Equal(RomashkaId, expanded.ObjectId);
                Assert.Equal(CafeRubricId, expanded.SourceObjectId);
                Assert.Contains(saved, e => e is ProgramStartedStatEvent);
            } finally {
                File.Delete(statFile.GetFilePath());
            }
        }

        [Fact]
        public void SearchBoxSuggestsAndRunsTheChosenCompanySearch()
        {
            var routeSearch = new RouteSearch(db);
            var searchBox = new EntireSearchBoxViewModel(companySearch, activitySearch, new SearchEngineAdv(db), db, routeSearch, new PTRouteModel());
            // Made before the suggestion runs; it picks up the query through the shared
            // CompanySearch.
            var navigator = new CompaniesNavigatorViewModel(companySearch, null, activitySearch, null);

            searchBox.TextPattern = "ромаш";
            // The first company suggestion; items of other types may come before it.
            var suggestion = searchBox.Items.First(i => i.Type == SearchItem.ItemType.Company);
            Assert.Equal(Romashka, suggestion.ValueText);

            // Choosing the suggestion runs a search for that company, so the query type is
            // Company.
            searchBox.HandleMouseUpOnItem(suggestion);
            Assert.Equal(Romashka, navigator.Companies.Single().Company.Name);
            Assert.Equal(CompanySearchQueryType.Company, navigator.Query.Type);
        }

        [Fact]
        public void CommandsOverClosuresStillRunAfterAGarbageCollection()
        {
            var companies = new CompaniesNavigatorViewModel(companySearch, null, activitySearch, null);
            var activities = new ActivitiesNavigatorViewModel(activitySearch, companySearch);
            var mayak = db.CompaniesRepo.GetCompanyById(MayakId);
            // Collects and finalizes before the command is used, so the command and the closure it
            // wraps must still be reachable from the navigator.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Assert.True(companies.ShowCompanyOrganizedActivitiesCommand.CanExecute(mayak));
            // The companies navigator's command runs an activity search that the separate
            // activities navigator shows through the shared ActivitySearch.
            companies.ShowCompanyOrganizedActivitiesCommand.Execute(mayak);
            Assert.Equal(3, activities.Activities.Count);
        }

        [Fact]
        public void NavigatorsShowActivitiesAndRoutesAndTheMapDrawsTheChosenRouteMaster()
        {
            var activities = new ActivitiesNavigatorViewModel(activitySearch, companySearch);
            activitySearch.FindActivitiesByCompany(db.CompaniesRepo.GetCompanyById(MayakId), ActivityCompanyRole.Organizer);
            // Sorted by name so the check does not depend on search order.
            Assert.Equal(new[] { Exhibition, Concert, ChessClub }, activities.Activities.Select(a => a.Activity.Name).OrderBy(n => n));

            var routeSearch = new RouteSearch(db);
            var routeModel = new PTRouteModel();
            // A fixed 800 by 600 viewport at zoom 16 centred on the sample origin keeps the stops'
            // screen positions reproducible.
            var viewport = new MapViewport { Width = 800, Height = 600, Zoom = 16, MapCenter = At(0, 0) };
            var routes = new PTRoutesNavigatorViewModel(routeSearch, routeModel, new RouteSearchHistoryNavigatorViewModel(routeSearch));
            var map = new MapPTRouteMasterViewModel(routeModel, viewport);

            // The navigator opens on all the city's routes.
            var routeMaster = routes.Routes.Single();
            Assert.Equal(RouteRef, routeMaster.Ref);
            // The route lines hold WPF point collections, which cannot be made here; the stops show
            // what is drawn.
            routes.ShowRouteMasterCommand.Execute(routeMaster);
            // Showing a route master lists all its stops and selects none.
            Assert.Equal(new[] { false, false, false }, map.StopIcons.Select(s => s.IsSelected));

            routes.ShowRouteCommand.Execute(routeMaster.Routes.Single());
            var stop = map.StopIcons.Single(s => s.RouteStop.Stop.Name == StopLenina);
            Assert.True(stop.IsSelected);
            // The selected stop's screen X must equal the viewport's projection of its sample
            // position when both are rounded to whole units.
            Assert.Equal(viewport.MapToScreen(At(-160, -12)).X, stop.ScreenX, 0);
        }
    }
}
