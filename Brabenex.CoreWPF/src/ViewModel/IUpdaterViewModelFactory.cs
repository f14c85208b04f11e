/*
 * Creates an app updater view model from an installer location and an isLocal flag.
 */
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using Brabenex.UIVisualization;
using Brabenex.Model;
using System.Windows.Resources;
using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace Brabenex.ViewModel
{
    public interface IUpdaterViewModelFactory
    {
        AppUpdaterViewModel CreateUpdater(string installerUrl, bool isLocal);
    }
}
