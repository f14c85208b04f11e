/*
 * Carries the result of an activity search as event data: the query that was run, the activities
 * it found, and a flag for activating the activities navigator.
 */
using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
	public class ActivitySearchResultEventArgs : EventArgs
	{
		public ActivitySearchResultEventArgs(ActivitySearchQueryInfo query, IEnumerable<IActivity> activities, bool activateActivitiesNavigator)
		{
			Query = query;
			Activities = activities;
			ActivateActivitiesNavigator = activateActivitiesNavigator;
		}

		public ActivitySearchQueryInfo Query { get; private set; }
		public IEnumerable<IActivity> Activities { get; private set; }
		public bool ActivateActivitiesNavigator { get; private set; }
	}
}
