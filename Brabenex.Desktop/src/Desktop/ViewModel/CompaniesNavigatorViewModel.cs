/*
 * Adds two desktop features to the companies navigator: a command that passes a company to the
 * feedback UI manager so an edit request can be made, and statistics logging when a rubric is
 * expanded. When a new search result arrives, the override first lets the base class handle it.
 * Then, for rubric queries only, it builds a RubricExpandedStatEvent whose source is chosen from
 * the query's referer type, and hands it to the stat event logger.
 */
namespace Brabenex.Desktop.ViewModel
{
    using Brabenex.Model.Feedback;
    using Brabenex.Model.Search;
    using Brabenex.ViewModel;
    using Brabenex.Model.Data.Entities;
    using GalaSoft.MvvmLight.Command;
    using Desktop.Stat;
    using System;

    internal class CompaniesNavigatorViewModel : CompaniesNavigatorViewModelBase
    {
        private readonly IFeedbackUIManager feedbackUIManager;
        private IStatEventLogger statEventLogger;

        public RelayCommand<ICompany> EditCompanyCommand { get; private set; }

        public CompaniesNavigatorViewModel(ICompanySearch companySearch, IFeedbackUIManager feedbackUIManager, IActivitySearch activitySearch, IStatEventLogger statEventLogger)
            : base(true, companySearch, activitySearch)
        {
            this.feedbackUIManager = feedbackUIManager;
            this.statEventLogger = statEventLogger;

            // MVVM Light's RelayCommand holds its delegate's target only weakly. This lambda
            // captures the constructor parameter, so its target is a closure object that nothing
            // else references, and keepTargetAlive stops that object being collected while the
            // command lives.
            EditCompanyCommand = new RelayCommand<ICompany>(
                company =>
                {
                    feedbackUIManager.ShowEditCompanyRequestForm(company);
                },
                keepTargetAlive: true
            );
        }

        protected override void NewCompanySearchResult(object sender, CompanySearchResultEventArgs e)
        {
            // The base handling runs first, so logging never blocks or replaces the usual result
            // processing.
            base.NewCompanySearchResult(sender, e);

            // Only rubric searches are logged. For them Data is taken to be an IRubric, and for
            // a Company referer the referer data an ICompany; other types would throw on the cast.
            if(e.Query.Type == CompanySearchQueryType.Rubric)
            {
                var statEvent = new RubricExpandedStatEvent
                {
                    RubricId = ((IRubric)e.Query.Data).RubricId,
                };

                if(e.Query.RefererInfo.RefererType == SearchQueryRefererType.Company)
                {
                    statEvent.SourceType = RubricExpandedSourceType.Company;
                    statEvent.SourceObjectId = ((ICompany)e.Query.RefererInfo.RefererData).CompanyId;
                }
                else if(e.Query.RefererInfo.RefererType == SearchQueryRefererType.Search)
                {
                    // A search referer carries no object, so SourceObjectId keeps its default
                    // value.
                    statEvent.SourceType = RubricExpandedSourceType.Search;
                }
                else if(e.Query.RefererInfo.RefererType == SearchQueryRefererType.CompanyRubricNavigator)
                {
                    statEvent.SourceType = RubricExpandedSourceType.CompanyRubricNavigator;
                }
                else
                {
                    // Any other referer type is not logged: clearing the event makes the null
                    // check below skip the logger call.
                    statEvent = null;
                }

                if(statEvent != null)
                    statEventLogger.LogStatEvent(statEvent);
            }
        }
    }
}
