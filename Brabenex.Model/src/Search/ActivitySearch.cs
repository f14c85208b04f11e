/*
 * Runs activity searches against the data service and publishes each result through the
 * NewSearchResult event. FindActivities is the path every search takes: it may record the query in
 * the history, picks a repository call by query type, replaces a null result with an empty list,
 * passes other results through the overridable ApplyFilter hook, and raises the event. The
 * history's PropertyChanged handler re-runs the current history item without adding it again, and
 * the isAddingToHistory flag stops AddItem from triggering that re-run. The public Find* wrappers
 * only build a query and call FindActivities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
    public class ActivitySearch : IActivitySearch
    {
        public event EventHandler<ActivitySearchResultEventArgs> NewSearchResult;

        /// <summary>
        /// Hands the query, results and navigator flag to subscribers; with no subscribers nothing
        /// happens.
        /// </summary>
        private void RaiseNewSearchResult(ActivitySearchQueryInfo query, IEnumerable<IActivity> activities, bool activateActivitiesNavigator)
        {
            if (NewSearchResult != null)
                NewSearchResult(this,
                    new ActivitySearchResultEventArgs(query, activities, activateActivitiesNavigator));
        }

        public ActivitySearch(IDataService dataService)
        {
            this.dataService = dataService;

            history = new ActivitySearchHistory();
            // Re-searches when CurrentItem changes or when all properties are reported changed
            // through a null or empty name; addToHistory is false so re-running a history item
            // does not append it again.
            history.PropertyChanged += (s, e) =>
            {
                if (!isAddingToHistory && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "CurrentItem"))
                {
                    FindActivities(history.CurrentItem, false, true);
                }
            };
        }

        public IEnumerable<IActivity> Activities
        {
            get { return activities; }
        }

        public IActivitySearchHistory History
        {
            get { return history; }
        }

        public void FindActivities(ActivitySearchQueryInfo query, bool addToHistory = true, bool activateActivitiesNavigator = true)
        {
            // The flag is raised around AddItem so any CurrentItem change that AddItem reports is
            // ignored by the constructor's handler; without it the new query would be searched
            // twice.
            isAddingToHistory = addToHistory;
            if (addToHistory)
                history.AddItem(query);
            isAddingToHistory = false;

            // Kept so RepeatLastQuery can replay it; this includes queries replayed from the
            // history.
            lastQuery = query;

            // Cleared so an unmatched type or an activity that is not found leaves null, which
            // becomes an empty list below.
            activities = null;

            // query.Data must hold the type its case casts to; the direct casts throw
            // InvalidCastException on any other type.
            switch (query.Type)
            {
                case ActivitySearchQueryType.Rubric:
                    activities = GetActivitiesByRubric((IActivityRubric)query.Data);
                    break;
                case ActivitySearchQueryType.Address:
                    activities = GetActivitiesByAddress((IAddress)query.Data);
                    break;
                case ActivitySearchQueryType.Building:
                    activities = GetActivitiesByBuilding((IBuilding)query.Data);
                    break;
                case ActivitySearchQueryType.Phone:
                    activities = GetActivitiesByPhone((string)query.Data);
                    break;
                case ActivitySearchQueryType.Street:
                    activities = GetActivitiesByStreet((IStreet)query.Data);
                    break;
                case ActivitySearchQueryType.CompanyOrganized:
                    activities = GetActivitiesByCompany((ICompany)query.Data, ActivityCompanyRole.Organizer);
                    break;
                case ActivitySearchQueryType.CompanySponsored:
                    activities = GetActivitiesByCompany((ICompany)query.Data, ActivityCompanyRole.Sponsor);
                    break;
                case ActivitySearchQueryType.Activity:
                    // Only the id of the passed activity is used; the activity is reloaded, and if
                    // none is found the result stays null.
                    IActivity a = GetActivityById(((IActivity)query.Data).ActivityId);
                    if (a != null)
                        activities = new List<IActivity> { a };
                    break;
                case ActivitySearchQueryType.Start:
                    activities = GetStartupActivities();
                    break;
                case ActivitySearchQueryType.Text:
                    // Reloads the activities carried in the query by their ids.
                    activities = GetUpdatedActivities((query.Data as ActivitiesQueryData).Activities);
                    break;
                case ActivitySearchQueryType.Filtered:
                    activities = GetFilteredActivities(query.Data as ActivitiesQueryFilterParams);
                    break;
            }

            // Example: an Activity query for an id that is not found gives null here, so
            // subscribers get an empty list and ApplyFilter is skipped. Subscribers therefore
            // never get a null sequence.
            if (activities == null)
                activities = new List<IActivity>();
            else
                activities = ApplyFilter(activities);

            RaiseNewSearchResult(query, activities, activateActivitiesNavigator);
        }

        /// <summary>
        /// ToList runs the query while the session is open. The later cast works because ToList
        /// returns a List, and the sort by ActivityHelper.CompareByNextClosestDate happens after
        /// the session is disposed.
        /// </summary>
        private IEnumerable<IActivity> GetFilteredActivities(ActivitiesQueryFilterParams filterParams)
        {
            IEnumerable<IActivity> result;

            using (ISession session = dataService.NewSession())
            {
                result = session.ActivitiesRepo.GetActivitiesFiltered(filterParams).ToList();
            }

            (result as List<IActivity>).Sort(ActivityHelper.CompareByNextClosestDate);

            return result;
        }

        /// <summary>
        /// Gathers the ids of the given activities and loads them again in one repository call; an
        /// empty input sends an empty id list.
        /// </summary>
        private IEnumerable<IActivity> GetUpdatedActivities(IEnumerable<IActivity> activities)
        {
            using (ISession session = dataService.NewSession())
            {
                var activityIds = new List<int>();
                foreach (var activity in activities)
                {
                    activityIds.Add(activity.ActivityId);
                }
                return new List<IActivity>(session.ActivitiesRepo.GetActivitiesByIds(activityIds));
            }
        }

        /// <summary>
        /// Hook for subclasses; the base version returns the input unchanged. It is called only for
        /// non-null results.
        /// </summary>
        protected virtual IEnumerable<IActivity> ApplyFilter(IEnumerable<IActivity> activities)
        {
            return activities;
        }

        public void FindFeaturedActivities()
        {
            // A Start query carries no data and no referer.
            FindActivities(new ActivitySearchQueryInfo(ActivitySearchQueryType.Start, null, null));
        }

        public void FindActivitiesByRubric(IActivityRubric rubric, SearchQueryRefererInfo refererInfo)
        {
            FindActivities(new ActivitySearchQueryInfo(ActivitySearchQueryType.Rubric, rubric, refererInfo));
        }

        public void FindActivity(IActivity activity, SearchQueryRefererInfo refererInfo)
        {
            FindActivities(new ActivitySearchQueryInfo(ActivitySearchQueryType.Activity, activity, refererInfo));
        }

        public void FindActivitiesByCompany(ICompany company, ActivityCompanyRole? role)
        {
            // A null role does nothing, so no search runs and no event is raised. Organizer maps
            // to CompanyOrganized and any other value maps to CompanySponsored.
            if (role.HasValue)
                FindActivities(new ActivitySearchQueryInfo(
                    (role == ActivityCompanyRole.Organizer) ? ActivitySearchQueryType.CompanyOrganized : ActivitySearchQueryType.CompanySponsored,
                    company,
                    null));
        }

        public void FindActivitiesFiltered(ActivitiesQueryFilterParams filterParams)
        {
            FindActivities(new ActivitySearchQueryInfo(
                ActivitySearchQueryType.Filtered,
                filterParams,
                null));
        }

        /// <summary>
        /// Like the helpers below, this opens one session per call and disposes it before
        /// returning.
        /// </summary>
        IActivity GetActivityById(int activityId)
        {
            using (ISession session = dataService.NewSession())
                return session.ActivitiesRepo.GetActivityById(activityId);
        }

        /// <summary>
        /// new List enumerates the repository result while the session is still open, so callers
        /// never enumerate after it is disposed.
        /// </summary>
        IEnumerable<IActivity> GetActivitiesByBuilding(IBuilding building)
        {
            using (ISession session = dataService.NewSession())
                return new List<IActivity>(session.ActivitiesRepo.GetActivitiesByBuilding(building));
        }

        IEnumerable<IActivity> GetActivitiesByStreet(IStreet street)
        {
            using (ISession session = dataService.NewSession())
                return new List<IActivity>(session.ActivitiesRepo.GetActivitiesByStreet(street));
        }

        /// <summary>
        /// FindActivities always passes a role here, even though the parameter is nullable.
        /// </summary>
        IEnumerable<IActivity> GetActivitiesByCompany(ICompany company, ActivityCompanyRole? role)
        {
            using (ISession session = dataService.NewSession())
                return new List<IActivity>(session.ActivitiesRepo.GetActivitiesByCompany(company, role));
        }

        IEnumerable<IActivity> GetActivitiesByAddress(IAddress address)
        {
            using (ISession session = dataService.NewSession())
                return new List<IActivity>(session.ActivitiesRepo.GetActivitiesByAddress(address));
        }

        IEnumerable<IActivity> GetActivitiesByRubric(IActivityRubric rubric)
        {
            using (ISession session = dataService.NewSession())
                return new List<IActivity>(session.ActivitiesRepo.GetActivitiesByRubric(rubric));
        }

        IEnumerable<IActivity> GetActivitiesByPhone(string phone)
        {
            using (ISession session = dataService.NewSession())
                return new List<IActivity>(session.ActivitiesRepo.GetActivitiesByPhone(phone));
        }

        IEnumerable<IActivity> GetStartupActivities()
        {
            using (ISession session = dataService.NewSession())
                return new List<IActivity>(session.ActivitiesRepo.GetStartupActivities());
        }

        readonly IDataService dataService;
        readonly ActivitySearchHistory history;
        /// <summary>
        /// The latest result after ApplyFilter; it is null only before the first search.
        /// </summary>
        IEnumerable<IActivity> activities;
        ActivitySearchQueryInfo lastQuery = null;
        /// <summary>
        /// True only while FindActivities is calling history.AddItem.
        /// </summary>
        bool isAddingToHistory;


        /// <summary>
        /// Replays the stored query without adding it to the history; before any search has run it
        /// does nothing.
        /// </summary>
        public void RepeatLastQuery(bool activateActivitiesNavigator = true)
        {
            if (lastQuery != null)
                FindActivities(lastQuery, false, activateActivitiesNavigator);
        }
    }
}
