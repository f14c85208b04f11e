/*
 * Gives the data updater view fixed sample values: a status message, 33 percent progress, the
 * in-progress and visible flags set, and a hide command that cannot run. Every member is a plain
 * settable auto-property with no change notification, so the values only matter as first read.
 */
namespace Brabenex.Desktop.ViewModel
{
    using Data;
    using GalaSoft.MvvmLight.Command;

    internal class DataUpdaterViewModelDesign : IDataUpdaterViewModel
    {
        public bool IsCompleted { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsVisible { get; set; }
        public int ProgressPercentage { get; set; }
        public UpdateServerSettings CurrentServer { get; set; }
        public DataUpdateResultType? ResultType { get; set; }
        public DataUpdaterProgressState ProcessingState { get; set; }
        public string StatusMessage { get; set; }
        
        public RelayCommand ApplyUpdatesViaRestartCommand { get; set; }
        public RelayCommand HideCommand { get; set; }

        public DataUpdaterViewModelDesign()
        {
            StatusMessage = "Обновления загружаются очень быстро...";
            ProgressPercentage = 33;
            IsInProgress = true;
            IsVisible = true;
            // The can-execute delegate always returns false, so anything bound to HideCommand
            // shows as disabled.
            HideCommand = new RelayCommand(()=>{}, ()=>false);
        }
    }
}
