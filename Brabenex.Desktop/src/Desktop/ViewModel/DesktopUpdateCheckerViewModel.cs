/*
 * Configures the update checker with its server list, a details link and a timeout, and passes all
 * of them to AppUpdateCheckerViewModel, which does the checking. The server list is set up once
 * per process, in the static constructor. If the versionServers app setting is present, it
 * replaces the two built-in entries.
 */
namespace Brabenex.Desktop.ViewModel
{
    using Brabenex.Model;
    using Brabenex.ViewModel;
    using UIVisualization;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    internal class DesktopUpdateCheckerViewModel : AppUpdateCheckerViewModel
    {
        private static readonly UpdateServerInfo[] servers = 
        {
            new UpdateServerInfo{Url = "upd.primary-mirror.example/Brabenex.Desktop", IsLocal = true},
            new UpdateServerInfo{Url = "upd.secondary-mirror.example/Brabenex.Desktop", IsLocal = false},
        };

        /// <summary>
        /// The override is applied before any instance exists, so every checker gets the same list.
        /// Example: "a;b" gives a as local and b as not local. An empty segment, as in "a;;b",
        /// becomes a server with an empty URL.
        /// </summary>
        static DesktopUpdateCheckerViewModel()
        {
            // The appSettings key versionServers (URLs without http:// separated by ';', the first local) replaces these.
            var urls = ConfigurationManager.AppSettings["versionServers"];
            if (urls != null)
                servers = urls.Split(';').Select((url, i) => new UpdateServerInfo { Url = url, IsLocal = i == 0 }).ToArray();
        }

        private const string detailsLink = "http://downloads-site.example/downloads";
        /// <summary>
        /// The value is passed to the base unchanged; its unit is set by AppUpdateCheckerViewModel.
        /// </summary>
        private const int timeoutBeforeUpdate = 10000;

        public DesktopUpdateCheckerViewModel(IDialogService dialogService, IUpdaterViewModelFactory updaterViewModelFactory, IAppInfo appInfo, INewVersionCheckInfo newVersionCheckInfo)
            : base(dialogService, updaterViewModelFactory, appInfo, servers, detailsLink, timeoutBeforeUpdate, newVersionCheckInfo)
        {
        }
    }
}
