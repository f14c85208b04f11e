namespace Brabenex.Desktop.ViewModel
{
    using Brabenex.Model;
    using Brabenex.ViewModel;
    using UIVisualization;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// The disposable fields belong to the base class; this subclass adds none of its own to
    /// dispose.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    internal class DesktopUpdateCheckerViewModel : AppUpdateCheckerViewModel
    {
        /// <summary>
        /// Update servers passed to the base checker; one is flagged local and the other not.
        /// </summary>
        private static readonly UpdateServerInfo[] servers = 
        {
            new UpdateServerInfo{Url = "upd.primary-mirror.example/Brabenex.Desktop", IsLocal = true},
            new UpdateServerInfo{Url = "upd.secondary-mirror.example/Brabenex.Desktop", IsLocal = false},
        };

        private const string detailsLink = "http://downloads-site.example/downloads";
        /// <summary>
        /// Passed to the base as its timeout before updating, in milliseconds: 10000 is ten
        /// seconds.
        /// </summary>
        private const int timeoutBeforeUpdate = 10000;

        public DesktopUpdateCheckerViewModel(IDialogService dialogService, IUpdaterViewModelFactory updaterViewModelFactory, IAppInfo appInfo, INewVersionCheckInfo newVersionCheckInfo)
            : base(dialogService, updaterViewModelFactory, appInfo, servers, detailsLink, timeoutBeforeUpdate, newVersionCheckInfo)
        {
        }
    }
}
