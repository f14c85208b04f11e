/*
 * Gives the app one place to obtain view models, all resolved from a single Ninject kernel.
 * Instance properties resolve the long-lived screen view models by type, while the static New
 * methods resolve per-use view models and pass entities or settings in as named constructor
 * arguments. Several members resolve a desktop subclass and hand it back as its base type. Every
 * member depends on the static constructor having built the kernel first.
 */
using Brabenex.Desktop.Model;
using Brabenex.Desktop.ViewModel.Map;
using Brabenex.ViewModel;
using Brabenex.ViewModel.Map;
using Brabenex.ViewModel.PT;
using Ninject;
using System;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;
using Brabenex.Model.Feedback;
using Brabenex.Model;
using System.Windows;
using System.Windows.Threading;
using Brabenex.Geom;

namespace Brabenex.Desktop.ViewModel
{
    /// <summary>
    /// Resolves all view models from one static Ninject kernel built once from DefaultModule. Each
    /// getter calls kernel.Get, so whether it returns a shared or fresh instance depends on the
    /// bindings.
    /// </summary>
    class ViewModelLocator
    {
        /// <summary>
        /// The one kernel behind every getter and factory method; only the static constructor
        /// assigns it.
        /// </summary>
        private static IKernel kernel;
        /// <summary>
        /// Runs once, before any member of the class is first used. If building the kernel or
        /// loading DefaultModule throws, the type fails to initialize and every later access to
        /// ViewModelLocator throws as well.
        /// </summary>
        static ViewModelLocator()
        {
            // These settings make singleton the scope of any binding that sets none of its own,
            // including types Ninject binds to themselves on request. Repeated Get calls for such
            // a type therefore return the same object.
            kernel = new StandardKernel(new NinjectSettings { DefaultScopeCallback = Ninject.Infrastructure.StandardScopeCallbacks.Singleton }, new DefaultModule());
        }

        public Database Db 
        {
            get
            {
                return kernel.Get<Database>();
            }
        }

        /// <summary>
        /// Static, so code that holds no locator instance can still resolve more types from the
        /// same kernel.
        /// </summary>
        public static IKernel Kernel
        {
            get
            {
                return kernel;
            }
        }

        /// <summary>
        /// The first resolution runs MainViewModel's constructor, which logs startup and starts the
        /// stat event manager. While the binding keeps the default singleton scope, later reads do
        /// not repeat that work.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return kernel.Get<MainViewModel>();
            }
        }

        public MapViewModelBase Map
        {
            get
            {
                // Resolves the concrete MapViewModel but exposes it as MapViewModelBase.
                return kernel.Get<MapViewModel>();
            }
        }

        public RulerTestViewModel RulerTest
        {
            get
            {
                return kernel.Get<RulerTestViewModel>();
            }
        }

        public RubricNavigatorViewModel RubricNavigator
        {
            get
            {
                return kernel.Get<RubricNavigatorViewModel>();
            }
        }

        public CompaniesNavigatorViewModel CompaniesNavigator
        {
            get
            {
                return kernel.Get<CompaniesNavigatorViewModel>();
            }
        }

        public ActivitiesNavigatorViewModel ActivitiesNavigator
        {
            get
            {
                return kernel.Get<ActivitiesNavigatorViewModel>();
            }
        }

        public ActivitySelectorViewModel ActivitySelector
        {
            get
            {
                return kernel.Get<ActivitySelectorViewModel>();
            }
        }

        public RouteSearchHistoryNavigatorViewModel RouteSearchHistoryNavigator
        {
            get
            {
                return kernel.Get<RouteSearchHistoryNavigatorViewModel>();
            }
        }

        public PTRoutesNavigatorViewModel RoutesNavigator
        {
            get
            {
                return kernel.Get<PTRoutesNavigatorViewModel>();
            }
        }

        public static MapObjectPopupContentViewModel NewPTStopPopupContent(IPTStop stop)
        {
            // ConstructorArgument names must match the constructor parameter names exactly ("stop"
            // here); renaming a parameter breaks resolution at runtime, not at compile time.
            return kernel.Get<PTStopPopupContentViewModel>(new Ninject.Parameters.ConstructorArgument("stop", stop));
        }

        public ActivitySearchHistoryNavigatorViewModel ActivitySearchHistoryNavigator
        {
            get
            {
                return kernel.Get<ActivitySearchHistoryNavigatorViewModel>();
            }
        }

        public EntireSearchBoxViewModel SearchBox
        {
            get
            {
                return kernel.Get<EntireSearchBoxViewModel>();
            }
        }

        public CompanySearchHistoryNavigatorViewModel SearchHistoryNavigator
        {
            get
            {
                return kernel.Get<CompanySearchHistoryNavigatorViewModel>();
            }
        }

        public DataUpdaterViewModel DataUpdater
        {
            get
            {
                return kernel.Get<DataUpdaterViewModel>();
            }
        }

        public MapAdSliderViewModel MapAdSlider
        {
            get
            {
                return kernel.Get<MapAdSliderViewModel>();
            }
        }

        public static AppUpdateCheckerViewModel UpdateChecker
        {
            get
            {
                // Returns the desktop-specific checker through its base type.
                return kernel.Get<DesktopUpdateCheckerViewModel>();
            }
        }

        public static EditCompanyRequestViewModel NewEditCompanyRequest(ICompany company)
        {
            return kernel.Get<EditCompanyRequestViewModel>(new Ninject.Parameters.ConstructorArgument("company", company));
        }

        /// <summary>
        /// ForceUpdatesViewModel computes its staleness values from DateTime.Now in its
        /// constructor, so they reflect the moment it was first created.
        /// </summary>
        public static ForceUpdatesViewModel NewForceUpdates()
        {
            return kernel.Get<ForceUpdatesViewModel>();
        }

        /// <summary>
        /// Ninject matches the two arguments to constructor parameters by name, not position, so
        /// both names must match the constructor exactly.
        /// </summary>
        public static EditCompanyRequestOfficeDetailsViewModel NewEditCompanyRequestOfficeDetails(object parent, ICompanyOffice office)
        {
            return kernel.Get<EditCompanyRequestOfficeDetailsViewModel>(new Ninject.Parameters.ConstructorArgument("parent", parent), new Ninject.Parameters.ConstructorArgument("office", office));
        }

        public static FeedbackRequestSendingProgressViewModel NewFeedbackRequestSendingProgress(FeedbackRequestData data)
        {
            return kernel.Get<FeedbackRequestSendingProgressViewModel>(new Ninject.Parameters.ConstructorArgument("data", data));
        }

        /// <summary>
        /// As with the stop popup, "street" must match the constructor parameter name.
        /// </summary>
        public static MapObjectPopupContentViewModel NewStreetPopupContent(IStreet street)
        {
            return kernel.Get<StreetPopupContentViewModel>(new Ninject.Parameters.ConstructorArgument("street", street));
        }

        public static MapObjectPopupContentViewModel NewBuildingPopupContent(IBuilding building)
        {
            // Resolves the desktop subclass, which adds the feedback commands.
            return kernel.Get<DesktopBuildingPopupContentViewModel>(new Ninject.Parameters.ConstructorArgument("building", building));
        }

        /// <summary>
        /// Both the URL and the local flag are supplied here, because the kernel has no binding
        /// that could provide a string or a bool.
        /// </summary>
        public static AppUpdaterViewModel NewUpdater(string installerUrl, bool isLocal)
        {
            return kernel.Get<AppUpdaterViewModel>(new Ninject.Parameters.ConstructorArgument("installerUrl", installerUrl), new Ninject.Parameters.ConstructorArgument("isLocal", isLocal));
        }

        /// <summary>
        /// The result is typed as Object, so a caller that needs the EditMapRequestViewModel
        /// members must cast it.
        /// </summary>
        public static Object NewEditMapRequest(IBuilding building, Brabenex.Geom.Point mapPoint)
        {
            return kernel.Get<EditMapRequestViewModel>(new Ninject.Parameters.ConstructorArgument("building", building), new Ninject.Parameters.ConstructorArgument("mapPoint", mapPoint));
        }

        /// <summary>
        /// Takes no arguments, so every dependency of the startup ad view model must come from the
        /// kernel bindings.
        /// </summary>
        public static DesktopStartupAdViewModel NewStartupAd()
        {
            return kernel.Get<DesktopStartupAdViewModel>();
        }
    }
}
