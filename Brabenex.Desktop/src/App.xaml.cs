using System;
using System.Windows;
using Brabenex.Desktop.Model;
using Brabenex.Desktop.ViewModel;
using Brabenex.Model;
using Brabenex.UIVisualization;
using Ninject;

namespace Brabenex.Desktop
{
    /// <summary>
    /// Opens the main window. The data is loaded when the locator first builds the container; a
    /// data file that cannot be read is told to the user instead of ending in a crash.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            MainWindow window;
            try {
                window = new MainWindow();
            } catch (Exception ex) {
                var dataError = FindDataFileException(ex);
                if (dataError == null) {
                    throw;
                }
                MessageBox.Show(dataError.Message + ": " + dataError.InnerException.Message, "Ошибка",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown(1);
                return;
            }
            // Keeps the date of the loaded data for the data-age and version checks.
            ViewModelLocator.Kernel.Get<IDataUpdatesObserver>();
            MainWindow = window;
            window.Show();
            ShowStartupAd((MainViewModel)window.DataContext);
        }

        private static DataFileException FindDataFileException(Exception ex)
        {
            for (; ex != null; ex = ex.InnerException) {
                if (ex is DataFileException) {
                    return (DataFileException)ex;
                }
            }
            return null;
        }

        private static void ShowStartupAd(MainViewModel main)
        {
            // A click on an ad that leads to a company or an activity closes the ad with true.
            var startupAd = ViewModelLocator.NewStartupAd();
            if (startupAd.HasAd && ViewModelLocator.Kernel.Get<IDialogService>().ShowDialog(startupAd) == true) {
                main.NavigateToObjectByStartupAd(new NavigateToObjectParams(startupAd.Ad));
            }
        }
    }
}
