/*
 * Contract for a view model that shows a data update. It exposes progress flags and a percentage,
 * the current server, a nullable result, the processing state and a status message. Two commands
 * apply the updates through a restart and hide the view.
 */
using Brabenex.Desktop.Data;
using GalaSoft.MvvmLight.Command;

namespace Brabenex.Desktop.ViewModel {
    interface IDataUpdaterViewModel {
        bool IsCompleted { get; }
        bool IsInProgress { get; }
        bool IsVisible { get; }
        int ProgressPercentage { get; }
        UpdateServerSettings CurrentServer { get; }
        DataUpdateResultType? ResultType { get; }
        DataUpdaterProgressState ProcessingState { get; }
        string StatusMessage { get; }


        RelayCommand ApplyUpdatesViaRestartCommand { get; }
        RelayCommand HideCommand { get; }        
    }
}
