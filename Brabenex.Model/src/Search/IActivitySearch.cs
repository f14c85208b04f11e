/*
 * Runs activity searches by query, rubric, company, single activity, featured or filter, exposing
 * a NewSearchResult event, the current Activities and a History.
 */
using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data;

namespace Brabenex.Model.Search
{
	public interface IActivitySearch
	{
		/// <summary>
		/// By default a query is added to history and the activities navigator is activated; pass
		/// false to skip either.
		/// </summary>
		void FindActivities(ActivitySearchQueryInfo query, bool addToHistory = true, bool activateActivitiesNavigator = true);
		void FindActivitiesByRubric(IActivityRubric rubric, SearchQueryRefererInfo refererInfo);
		void FindActivitiesByCompany(ICompany company, ActivityCompanyRole? role);
		void FindActivity(IActivity activity, SearchQueryRefererInfo refererInfo);
		void FindFeaturedActivities();
		void FindActivitiesFiltered(ActivitiesQueryFilterParams filterParams);
		void RepeatLastQuery(bool activateActivitiesNavigator = true);

		event EventHandler<ActivitySearchResultEventArgs> NewSearchResult;

		IActivitySearchHistory History { get; }
		IEnumerable<IActivity> Activities { get; }
	}
}
