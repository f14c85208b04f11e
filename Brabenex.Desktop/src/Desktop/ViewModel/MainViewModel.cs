/*
 * Is the main window's view model: it reports startup, watches company searches, and turns
 * messenger notifications about expanded items, shown contacts, email clicks and help articles
 * into logged statistics events. It also wraps outbound URLs. Dependencies arrive through the
 * constructor, and the statistics event manager is configured and started there. The add-company
 * command text is built from the current company search, and building that text records the
 * building or address the command later sends to the feedback form. OnClosing gives the event
 * manager a bounded chance to stop.
 */
using System;
using System.Linq;
using Brabenex.Desktop.Model;
using Brabenex.Model.Feedback;
using Brabenex.Model.Search;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Desktop.Data;
using Brabenex.ViewModel.Messages;
using Brabenex.Desktop.Stat;

namespace Brabenex.Desktop.ViewModel
{
    class MainViewModel : ViewModelBase
    {
        private IFeedbackUIManager feedbackUIManager;
        private ICompanySearch companySearch;
        private IActivitySearch activitySearch;
        private StatReporter statReporter;
        private ILocalDatabaseInfo localDbInfo;
        private IStatEventLogger statEventLogger;
        private IExternalUrlWrapper externalUrlWrapper;
        private IStatEventManager statEventManager;
        private IAddress address;
        private IBuilding building;

        public RelayCommand AddNewCompanyRequestCommand { get; private set; }
        public string Title
        {
            get
            {
                // The caption is rebuilt from the local database's last-update date on every read.
                return "ГИС Метасити - данные от " + DateHelper.GetDescriptiveDate(localDbInfo.LastUpdated);
            }
        }

        /// <summary>
        /// Holds the last exception thrown by the constructor, since it is static and outlives a
        /// failed construction.
        /// </summary>
        public static Exception ConstructorException { get; private set; }

        public MainViewModel(IFeedbackUIManager feedbackUIManager, 
            ICompanySearch companySearch, 
            IStatManager statManager, 
            StatReporter statReporter, 
            ILocalDatabaseInfo localDbInfo, 
            IStatEventLogger statEventLogger, 
            IExternalUrlWrapper externalUrlWrapper,
            IActivitySearch activitySearch,
            IStatEventManager statEventManager,
            IAppRestarter appRestarter)
        {
            try
            {
                this.feedbackUIManager = feedbackUIManager;
                this.companySearch = companySearch;
                this.statReporter = statReporter;
                this.localDbInfo = localDbInfo;
                this.statEventLogger = statEventLogger;
                this.externalUrlWrapper = externalUrlWrapper;
                this.activitySearch = activitySearch;
                this.statEventManager = statEventManager;                
                // A restarted instance skips the startup count but still logs a
                // ProgramStartedStatEvent below, with IsRestarted set.
                if (!appRestarter.IsRestarted)
                {
                    statManager.LogStartup();
                }
                companySearch.NewSearchResult += HandleNewSearchResult;
                AddNewCompanyRequestCommand = new RelayCommand(HandleAddNewCompanyRequest);

                MessengerInstance.Register<ChmArticleIsShownMessage>(this, HandleChmArticleIsShownMessage);
                MessengerInstance.Register<HiddenContactsAreShownMessage>(this, HandleHiddenContactsAreShownMessage);
                MessengerInstance.Register<EmailClickedMessage>(this, HandleEmailClickedMessage);
                MessengerInstance.Register<WrapExternalUrlMessage>(this, HandleWrapExternalUrlMessage);
                MessengerInstance.Register<CompanyExpandedMessage>(this, HandleCompanyExpandedMessage);
                MessengerInstance.Register<ActivityExpandedMessage>(this, HandleActivityExpandedMessage);
                // Sets the cadence: flush every minute or on every 50th event, and upload every
                // five minutes. These values are assigned before Start is called.
                statEventManager.FlushInterval = 1000 * 60; //60 seconds
                statEventManager.FlushOnNthEvent = 50;
                statEventManager.UploadInterval = 1000 * 5 * 60; //5 minutes
                statEventManager.Start(true);
                var evt = new ProgramStartedStatEvent()
                {
                    IsRestarted = appRestarter.IsRestarted
                };
                statEventLogger.LogStatEvent(evt);
            }
            catch(Exception ex)
            {
                // The exception is stored and then rethrown, so construction still fails.
                ConstructorException = ex;
                throw;
            }
        }

        private void HandleActivityExpandedMessage(ActivityExpandedMessage msg)
        {
            var activity = msg.Activity;
            // ItemIndex counts the activities before the first match. If the activity is not in
            // the list, it equals ItemCount. Both counts are truncated to short.
            var evt = new KeyObjectExpandedStatEvent()
            {
                HasBanner = activity.ImageInNavigator != null,
                ItemCount = (short)activitySearch.Activities.Count(),
                ItemIndex = (short)activitySearch.Activities.TakeWhile(c => !c.Equals(activity)).Count(),
                ObjectType = KeyObjectType.Activity,
                ObjectId = activity.ActivityId
            };

            var lastQuery = activitySearch.History.CurrentItem;
            var refererInfo = lastQuery.RefererInfo;
            // The query type is checked before the referrer type, so a Favorite query is reported
            // as Favorite even if it came from a hot item. If no branch matches, SourceType keeps
            // its default value.
            if (lastQuery.Type == ActivitySearchQueryType.Favorite)
            {
                evt.SourceType = KeyObjectExpandedSourceType.Favorite;
            }
            else if (lastQuery.Type == ActivitySearchQueryType.Rubric)
            {
                evt.SourceType = KeyObjectExpandedSourceType.Rubric;
                // The Data cast relies on Rubric queries carrying an IActivityRubric; for
                // company queries it must be an ICompany.
                evt.SourceObjectId = ((IActivityRubric)lastQuery.Data).RubricId;
            }
            else if (lastQuery.Type == ActivitySearchQueryType.CompanyOrganized || lastQuery.Type == ActivitySearchQueryType.CompanySponsored)
            {
                evt.SourceType = KeyObjectExpandedSourceType.Company;
                evt.SourceObjectId = ((ICompany)lastQuery.Data).CompanyId;
            }
            else if (lastQuery.Type == ActivitySearchQueryType.Similar)
            {
                evt.SourceType = KeyObjectExpandedSourceType.SimilarItem;
            }
            else if(refererInfo.RefererType == SearchQueryRefererType.HotItem)
            {
                evt.SourceType = KeyObjectExpandedSourceType.HotItem;
            }
            else if (refererInfo.RefererType == SearchQueryRefererType.StartupAd)
            {
                evt.SourceType = KeyObjectExpandedSourceType.StartupAd;
            }
            statEventLogger.LogStatEvent(evt);
        }

        private void HandleCompanyExpandedMessage(CompanyExpandedMessage msg)
        {
            var company = msg.Company;
            // Priority is 1 for companies raised to the top in the navigator and 0 otherwise. The
            // index and count work as in the activity handler.
            var evt = new KeyObjectExpandedStatEvent()
            {
                HasBanner = company.ImageInNavigator != null,
                ItemCount = (short)companySearch.Companies.Count(),
                ItemIndex = (short)companySearch.Companies.TakeWhile(c => !c.Equals(company)).Count(),
                ObjectId = company.CompanyId,
                ObjectType = KeyObjectType.Company,
                Priority = (byte)(company.RaiseToTopInNav ? 1 : 0)
            };
            var lastQuery = companySearch.History.CurrentItem;
            var refererInfo = lastQuery.RefererInfo;
            if (lastQuery.Type == CompanySearchQueryType.Rubric)
            {
                evt.SourceType = KeyObjectExpandedSourceType.Rubric;
                evt.SourceObjectId = ((IRubric)lastQuery.Data).RubricId;
            }
            else if (lastQuery.Type == CompanySearchQueryType.Favorite)
            {
                evt.SourceType = KeyObjectExpandedSourceType.Favorite;
            }
            else if (refererInfo.RefererType == SearchQueryRefererType.MapAdSlide)
            {
                evt.SourceType = KeyObjectExpandedSourceType.MapSlide;
            }
            else if (refererInfo.RefererType == SearchQueryRefererType.BuildingPopup)
            {
                evt.SourceType = KeyObjectExpandedSourceType.Building;
                evt.SourceObjectId = ((IBuilding)refererInfo.RefererData).BuildingId;
            }
            else if (refererInfo.RefererType == SearchQueryRefererType.Company && !company.Equals(refererInfo.RefererData))
            {
                evt.SourceType = KeyObjectExpandedSourceType.Company;
                evt.SourceObjectId = ((ICompany)refererInfo.RefererData).CompanyId;
            }
            else if (refererInfo.RefererType == SearchQueryRefererType.MapAd)
            {
                evt.SourceType = KeyObjectExpandedSourceType.MapAd;
                // Assumes MapAd referrers carry an IMapAd with a non-null office.
                evt.SourceObjectId = ((IMapAd)refererInfo.RefererData).CompanyOffice.CompanyOfficeId;
            }
            else if (refererInfo.RefererType == SearchQueryRefererType.Branch)
            {
                evt.SourceType = KeyObjectExpandedSourceType.Branch;
            }
            else if (refererInfo.RefererType == SearchQueryRefererType.HotItem)
            {
                evt.SourceType = KeyObjectExpandedSourceType.HotItem;
            }
            else if (refererInfo.RefererType == SearchQueryRefererType.StartupAd)
            {
                evt.SourceType = KeyObjectExpandedSourceType.StartupAd;
            }
            statEventLogger.LogStatEvent(evt);
        }

        private void HandleWrapExternalUrlMessage(WrapExternalUrlMessage msg)
        {
            // The Handled flag ensures a URL is wrapped at most once, even if more than one
            // recipient gets the message.
            if (!msg.Handled)
            {
                msg.Url = externalUrlWrapper.WrapExternalUrl(msg.Url, msg.UrlDestType, msg.Src);
                msg.Handled = true;
            }
        }

        private void HandleChmArticleIsShownMessage(ChmArticleIsShownMessage msg)
        {
            var evt = new ChmArticleImpressionStatEvent()
            {
                IsOnObjectExpanding = msg.OnExpanded,
                ObjectType = KeyObjectType.Company,
                ObjectId = msg.Company.CompanyId
            };
            statEventLogger.LogStatEvent(evt);
        }

        private void HandleHiddenContactsAreShownMessage(HiddenContactsAreShownMessage msg)
        {
            var evt = new ShowHiddenContactsStatEvent()
            {
                ObjectType = msg.IsCompany ? KeyObjectType.Company : KeyObjectType.Activity,
                ObjectId = msg.ObjectId,
                CompanyOfficeId = msg.CompanyOfficeId
            };
            statEventLogger.LogStatEvent(evt);
        }

        private void HandleEmailClickedMessage(EmailClickedMessage msg)
        {
            var evt = new EmailClickStatEvent()
            {
                ObjectType = msg.ActivityId.HasValue ? KeyObjectType.Activity : KeyObjectType.Company,
                ObjectId = (msg.ActivityId ?? msg.CompanyId).Value,
                Email = msg.Email
            };
            statEventLogger.LogStatEvent(evt);
        }

        /// <summary>
        /// Reading this property overwrites the building and address fields that
        /// HandleAddNewCompanyRequest sends. The command therefore uses whatever the most recent
        /// read found.
        /// </summary>
        public string AddNewCompanyRequestCommandText
        {
            get
            {
                var result = "Добавить организацию";
                building = null;
                address = null;
                if (companySearch.History.CurrentItem.Type == CompanySearchQueryType.Building)
                {
                    building = (IBuilding)companySearch.History.CurrentItem.Data;
                    // For a building query the address is taken from the building. The "в это
                    // здание" wording is used only when that address is null.
                    address = building.Address;
                }
                else if (companySearch.History.CurrentItem.Type == CompanySearchQueryType.Address)
                {
                    address = (IAddress)companySearch.History.CurrentItem.Data;
                }
                if (address != null)
                {
                    result += " по адресу " + address.Value;
                }
                else if (building != null)
                {
                    result += " в это здание";
                }
                return result;
            }
        }

        private void HandleNewSearchResult(object sender, CompanySearchResultEventArgs e)
        {
            // Raising the change lets bound views re-read the text, which also refreshes the
            // building and address fields for the new query.
            RaisePropertyChanged(() => AddNewCompanyRequestCommandText);
            if (e.Query.Type == CompanySearchQueryType.Rubric)
            {
                var evt = new RubricExpandedStatEvent()
                {
                    RubricId = ((IRubric)e.Query.Data).RubricId,
                    SourceType = RubricExpandedSourceType.Navigator
                };
                statEventLogger.LogStatEvent(evt);
            }
        }

        private void HandleAddNewCompanyRequest()
        {
            // The building is preferred over the address. If both are null, null is passed to the
            // form.
            object data = building;
            data = data ?? address;
            feedbackUIManager.ShowAddNewCompanyRequestForm(data);
        }

        public void OnClosing()
        {
            try
            {
                // Shutdown waits at most two seconds for the event manager to stop, and any
                // failure is ignored so closing is not blocked.
                statEventManager.StopAsync().Wait(2000);
            }
            catch
            {
            }
        }

        public void NavigateToObjectByStartupAd(NavigateToObjectParams navParams)
        {
            // Only company targets are handled. Other object types do nothing.
            if(navParams.ObjectType == NavigateToObjectType.Company)
            {
                companySearch.FindCompanyById(navParams.ObjectId, new SearchQueryRefererInfo(SearchQueryRefererType.StartupAd, null));
            }
        }
    }
}
