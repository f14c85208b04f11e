/*
 * Immutable result notice holding the activity search query, the resulting activities and a flag
 * for activating the activities navigator.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;

namespace Brabenex.ViewModel.Messages
{
    public class NewActivitySearchResultMessage
    {
        public ActivitySearchQueryInfo Query { get; private set; }
        public IEnumerable<IActivity> Activities { get; private set; }
        public bool ActivateActivitiesNavigator { get; private set; }
        
        public NewActivitySearchResultMessage(ActivitySearchQueryInfo query, IEnumerable<IActivity> activities, bool activateActivitiesNavigator)
        {
            Query = query;
            Activities = activities;
            ActivateActivitiesNavigator = activateActivitiesNavigator;
        }

        /// <summary>
        /// Takes the same three values from the search event args through the main constructor, so
        /// both paths build the same message.
        /// </summary>
        public NewActivitySearchResultMessage(ActivitySearchResultEventArgs args) : 
            this(args.Query, args.Activities, args.ActivateActivitiesNavigator)
        {}
    }
}
