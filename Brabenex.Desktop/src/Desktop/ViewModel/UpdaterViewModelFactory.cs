/*
 * Creates updater view models by delegating to the view model locator.
 */
using Brabenex.ViewModel;

namespace Brabenex.Desktop.ViewModel
{
    class UpdaterViewModelFactory : IUpdaterViewModelFactory
    {
        public AppUpdaterViewModel CreateUpdater(string installerUrl, bool isLocal)
        {
            return ViewModelLocator.NewUpdater(installerUrl, isLocal);
        }
    }
}
