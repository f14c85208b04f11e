/*
 * Works out how stale the local data and the last new-version check are, and decides whether a
 * forced-update dialog is shown through the dialog service. Ages are in approximate months,
 * counted as 30-day spans, and are computed once in the constructor. The days-until-block figures
 * are derived from the local data age.
 */
using System;
using Brabenex.Desktop.Data;
using GalaSoft.MvvmLight;
using Brabenex.Model;
using Brabenex.UIVisualization;
using GalaSoft.MvvmLight.Ioc;
using Brabenex.Desktop.View;
using Brabenex.Desktop.Model;
using System.Windows.Threading;

namespace Brabenex.Desktop.ViewModel
{
    class ForceUpdatesViewModel : ViewModelBase, IForceUpdatesViewModel
    {
        private readonly ILocalDatabaseInfo dbInfo;
        private readonly INewVersionCheckInfo newVersionCheckInfo;
        private readonly IDialogService dialogService;

        public ForceUpdatesViewModel (ILocalDatabaseInfo dbInfo, INewVersionCheckInfo newVersionCheckInfo, IDialogService dialogService)
        {
            this.dbInfo = dbInfo;
            this.newVersionCheckInfo = newVersionCheckInfo;
            this.dialogService = dialogService;
            // The local data age is worked out only here, so the result stays fixed for this
            // instance's lifetime.
            ActualDelta = (DateTime.Now - dbInfo.LastUpdated).TotalDays / 30d;
            var lastVersion = newVersionCheckInfo.LastNewVersion;
            // An empty stored version is replaced by the baseline, so the comparison below gives
            // false instead of failing to parse.
            if (lastVersion == "") lastVersion = "1.1.3";
            HasNewVersion = new Version(lastVersion).CompareTo(new Version("1.1.3")) > 0;
            NewVersionCheckMonthsDelta = (DateTime.Now - newVersionCheckInfo.LastNewVersionCheckDate).TotalDays / 30d;
        }

        public double ActualDelta { get; private set; }
        public bool HasNewVersion { get; private set; }
        public double NewVersionCheckMonthsDelta { get; private set; }

        public double ActualDeltaRounded
        {
            get
            {
                return Math.Floor(ActualDelta);
            }
        }

        public bool IsLessThanMonthUntilBlock
        {
            get { return DaysUntilBlock < 30; }
        }

        public double DaysUntilBlock
        {
            get
            {
                // The floored age counts down from a four-month limit: an age of 2.7 floors to 2,
                // giving (4 - 2) * 30 = 60 days. Any age of 4 or more is clamped to 0 days.
                return Math.Round((Math.Max(0, 4 - ActualDeltaRounded)) * 30);
            }
        }

        public bool ShouldBeDisplayed
        {
            get
            {
                return false;
            }
        }

        public bool Show(object ownerViewModel = null)
        {
            if (ShouldBeDisplayed)
            {
                // A null dialog result counts as false.
                return dialogService.ShowDialog(this, ownerViewModel) ?? false;
            }
            else return false;
        }
    }
}
