/*
 * Sets up the Ninject container for the desktop app. It maps interfaces to their implementations
 * and shares one eagerly created Database object across six data interfaces. One DesktopSettings
 * object is likewise shared across the settings interfaces. Dialog view models are then paired
 * with view factories, and the finished kernel is published through ServiceLocator. AddBinding
 * makes every binding made here a singleton, which is why repeated Kernel.Get calls for
 * DesktopSettings return one shared object. Load must run its steps in order, because it resolves
 * services from the kernel while it is still adding bindings.
 */
using Brabenex.Desktop.Data;
using Brabenex.Desktop.Model;
using Brabenex.Desktop.Stat;
using Brabenex.Diagnostics;
using Brabenex.Model;
using Brabenex.Model.Connection;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Repositories;
using Brabenex.Model.Feedback;
using Brabenex.Model.PT;
using Brabenex.Model.Search;
using Brabenex.UIVisualization;
using Brabenex.View;
using Brabenex.View.Map.Rendering;
using Brabenex.ViewModel;
using Brabenex.ViewModel.Map;
using Brabenex.ViewModel.PT;

using Ninject;
using Ninject.Modules;

namespace Brabenex.Desktop
{
    internal class DefaultModule : NinjectModule
    {
        /// <summary>
        /// Runs once per process, before the module is first used. Turning off Expect100Continue is
        /// a process-wide setting: HTTP POSTs, such as the feedback upload, send their body at once
        /// instead of waiting for a 100-Continue reply.
        /// </summary>
        static DefaultModule()
        {
            System.Net.ServicePointManager.Expect100Continue = false;
            CompanyArticleViewer.ShowOnExpanded = true;
        }

        public override void Load()
        {
            // The logger is bound before the Database is resolved on the next line, so it is
            // already available at that point.
            Bind<ILogger>().To<TextFileLogger>();
            // The Database is built now and captured by each lambda below, so Database, ISession,
            // IDataService, ICachedMapData, IRubricsRepository and ILocalDatabaseInfo all return
            // the same object.
            var db = Kernel.Get<Database>();
            Bind<Database>().ToMethod(c => db);
            Bind<ISession>().ToMethod(c => db);
            Bind<IDataService>().ToMethod(c => db);
            Bind<ICachedMapData>().ToMethod(c => db);
            Bind<IRubricsRepository>().ToMethod(c => db);
            Bind<ILocalDatabaseInfo>().ToMethod(c => db);

            Bind<ICompaniesRepository>().To<CompaniesRepository>();
            Bind<IFeedbackRequestSerializer>().To<FeedbackRequestSerializer>();
            Bind<IFeedbackUIManager>().To<FeedbackUIManager>();
            Bind<IFeedbackSender>().To<FeedbackSender>();
            Bind<ISenderDetailsManager>().To<SenderDetailsManager>();
            Bind<ICompanySearch>().To<CompanySearch>();
            Bind<IActivitySearch>().To<ActivitySearch>();
            Bind<IRouteSearch>().To<RouteSearch>();
            Bind<IDialogService>().To<WPFDialogService>();
            Bind<ISearchEngine>().To<SearchEngineAdv>();
            Bind<IAppInfo>().To<AppInfo>();
            Bind<IUpdaterViewModelFactory>().To<Desktop.ViewModel.UpdaterViewModelFactory>();
            Bind<IMapViewport>().To<MapViewport>();
            Bind<IDataUpdater>().To<DataUpdater>();
            Bind<IUpdaterService>().To<UpdaterService>();
            Bind<IAppRestarter>().To<AppRestarter>();
            Bind<IExternalUrlWrapper>().To<ExternalUrlWrapper>();
            Bind<IDataUpdatesObserver>().To<DataUpdatesObserver>();

            // ToSelf still gets singleton scope through AddBinding, so one MapViewModel is shared
            // by every consumer.
            Bind<Brabenex.Desktop.ViewModel.Map.MapViewModel>().ToSelf();
            Bind<StatReporter>().ToSelf();

            Bind<DesktopSettings>().ToSelf();
            // Each of these interfaces resolves to the singleton DesktopSettings, so a value
            // written through one interface can be read through another.
            Bind<IContactSettings>().ToMethod(ctx => Kernel.Get<DesktopSettings>());
            Bind<IStatPackStorage>().ToMethod(ctx => Kernel.Get<DesktopSettings>());
            Bind<INewVersionCheckInfo>().ToMethod(ctx => Kernel.Get<DesktopSettings>());
            Bind<IConnectionTimeoutSettings>().ToMethod(ctx => Kernel.Get<DesktopSettings>());
            Bind<ILastDisplayedStartupAdIndexStorage>().ToMethod(ctx => Kernel.Get<DesktopSettings>());
            Bind<IStatManager>().To<StatManager>();

            Bind<IDesktopUserIdProvider>().ToMethod(ctx => Kernel.Get<DesktopSettings>());
            Bind<IStatEventFixTypeProvider>().To<StatEventFixTypeProvider>();
            Bind<IStatEventLocalFile>().To<StatEventLocalFile>();
            Bind<IStatEventLocalFilePathProvider>().To<StatEventLocalFilePathProvider>();
            Bind<IStatEventLogger>().To<StatEventLogger>();
            Bind<IStatEventManager>().To<StatEventManager>();
            Bind<IStatEventRepository>().To<StatEventRepository>();
            Bind<IStatEventSerializer>().To<StatEventSerializer>();
            Bind<IStatEventUploader>().To<StatEventUploader>();
            Bind<IStatServerListProvider>().To<StatServerListProvider>();
            Bind<IStatServerProvider>().To<StatServerProvider>();

            // PT
            Bind<IPTRouteModel>().To<PTRouteModel>();
            Bind<IRouteSearchHistoryNavigatorViewModel>().To<RouteSearchHistoryNavigatorViewModel>();
            Bind<IMapPTRouteMasterViewModel>().To<MapPTRouteMasterViewModel>();

            // Must come after all bindings, because it resolves IDialogService from the kernel,
            // and that service needs its dependencies to be bound already.
            RegisterDialogs();

            // Set last, so that code using ServiceLocator sees a kernel that holds every binding.
            ServiceLocator.ServiceProvider = Kernel;
        }

        private void RegisterDialogs()
        {
            // Each call pairs a view model type with a lambda that creates a new view each time it
            // runs, so no view instance is reused between calls.
            var dialogService = Kernel.Get<IDialogService>();
            {
                dialogService.Register(typeof(Desktop.ViewModel.EditCompanyRequestViewModel),
                        () => new Brabenex.Desktop.View.EditCompanyRequestView());

                dialogService.Register(typeof(Desktop.ViewModel.EditCompanyRequestOfficeDetailsViewModel),
                        () => new Brabenex.Desktop.View.EditCompanyRequestOfficeDetailsView());

                dialogService.Register(typeof(Desktop.ViewModel.FeedbackRequestSendingProgressViewModel),
                        () => new Brabenex.Desktop.View.FeedbackRequestSendingProgressView());

                dialogService.Register(typeof(AppUpdaterViewModel),
                        () => new Brabenex.View.UpdaterView());

                dialogService.Register(typeof(Desktop.ViewModel.EditMapRequestViewModel),
                        () => new Brabenex.Desktop.View.EditMapRequestView());

                dialogService.Register(typeof(Desktop.ViewModel.ForceUpdatesViewModel),
                        () => new Brabenex.Desktop.View.ForceUpdateWindow());

                dialogService.Register(typeof(Desktop.ViewModel.DesktopStartupAdViewModel),
                        () => new Brabenex.View.StartupAdWindow());
            }
        }

        /// <summary>
        /// Every binding this module adds, including the ToMethod ones, is forced to singleton
        /// scope. For example, the IContactSettings lambda runs only once, and its result is cached
        /// by the kernel.
        /// </summary>
        public override void AddBinding(Ninject.Planning.Bindings.IBinding binding)
        {
            binding.ScopeCallback = Ninject.Infrastructure.StandardScopeCallbacks.Singleton;
            base.AddBinding(binding);
        }
    }
}
