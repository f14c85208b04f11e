/*
 * Sends startup ad statistics to the stat event logger. The base StartupAdViewModel picks the ad
 * from the data service and the stored last-shown index. This subclass turns impressions and
 * clicks into stat events, each carrying the ad's id and its company id.
 */
namespace Brabenex.Desktop.ViewModel
{
    using Brabenex.Model;
    using Brabenex.Model.Data;
    using Brabenex.ViewModel;
    using Stat;

    internal class DesktopStartupAdViewModel : StartupAdViewModel
    {
        private readonly IStatEventLogger statEventLogger;
        
        public DesktopStartupAdViewModel(IDataService dataService, ILastDisplayedStartupAdIndexStorage indexStorage, IStatEventLogger statEventLogger)
            : base(dataService, indexStorage)
        {
            this.statEventLogger = statEventLogger;
            // The impression is logged only after the logger field is assigned. It is logged only
            // when the base found an ad; with no ad, nothing is recorded.
            if(Ad != null)
                OnImpression();
        }

        protected override void OnImpression()
        {
            statEventLogger.LogStatEvent(new StartupAdImpressionStatEvent
                {
                    StartupAdId = Ad.StartupAdId,
                    CompanyId = Ad.CompanyId,
                });
        }

        /// <summary>
        /// Clicks are logged with the same two ids as impressions, so the two kinds of event can be
        /// matched per ad and company.
        /// </summary>
        protected override void OnClicked()
        {
            statEventLogger.LogStatEvent(new StartupAdClickStatEvent
                {
                    StartupAdId = Ad.StartupAdId,
                    CompanyId = Ad.CompanyId,
                });
        }
    }
}
