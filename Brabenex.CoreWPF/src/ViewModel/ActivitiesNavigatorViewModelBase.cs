/*
 * Presents activity search results as a paged list of item view models and lets the user jump from
 * an item to a company search or to a map zoom. It subscribes to the activity search's
 * NewSearchResult event. Every result, including the featured activities requested at
 * construction, replaces the list, is stored in full for paging and is forwarded through the
 * messenger as a NewActivitySearchResultMessage. ShowMoreCommand then appends further pages from
 * that stored result until all of it is shown.
 */
using System.Collections.ObjectModel;
using Brabenex.Geom;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;
using Brabenex.UIVisualization;
using Brabenex.ViewModel.Messages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brabenex.ViewModel
{
	public class ActivitiesNavigatorViewModelBase: ViewModelBase, INotifyActivate
	{
        /// <summary>
        /// Page size shared by all instances. When it is 0 or less, a new result is shown in full
        /// at once instead of being cut to a first page.
        /// </summary>
        private static int MaxItemsPerPage;

		public ObservableCollection<ActivityItemViewModel> Activities { get; private set; }
		public ActivitySearchQueryInfo Query { get; private set; }

		public RelayCommand<ICompany> NavigateToCompanyCommand { get; private set; }
		public RelayCommand<IActivityPlace> NavigateToActivityPlaceCommand { get; private set; }
        public RelayCommand ShowMoreCommand { get; private set; }

        protected readonly IActivitySearch search;
        /// <summary>
        /// Full result of the latest search. Activities holds only the prefix of it shown so far,
        /// and ShowMoreCommand pages through the rest.
        /// </summary>
        private List<IActivity> queryResult;
        private bool hidePhones;

        public event EventHandler Activated;

        public ActivitiesNavigatorViewModelBase(bool hidePhones, IActivitySearch activitySearch, ICompanySearch companySearch)
		{
            this.hidePhones = hidePhones;
			Activities = new ObservableCollection<ActivityItemViewModel>();

			search = activitySearch;
			search.NewSearchResult += new EventHandler<ActivitySearchResultEventArgs>(NewActivitySearchResult);

			// With keepTargetAlive, MvvmLight holds these anonymous delegates strongly rather than
			// through a weak reference, so the closures are not collected while the command lives.
			NavigateToCompanyCommand = new RelayCommand<ICompany>(
                delegate(ICompany company)
                {
                    companySearch.FindCompany(company, new SearchQueryRefererInfo(SearchQueryRefererType.Activity));
                },
                keepTargetAlive: true
            );
			NavigateToActivityPlaceCommand = new RelayCommand<IActivityPlace>(
				delegate(IActivityPlace place)
				{
					// A building is preferred over a bare point. A place with neither sends no
					// message.
					if (place.Building != null)
						MessengerInstance.Send<ZoomMapToObjectMessage>(new ZoomMapToObjectMessage(place.Building));
					else if (place.Point != null)
						MessengerInstance.Send<ZoomMapToObjectMessage>(new ZoomMapToObjectMessage(place.Point));
				},
				keepTargetAlive: true
			);
            ShowMoreCommand = new RelayCommand(
                delegate
                {
                    // Continues after the items already shown. With 25 results and a page size of
                    // 10, the first press adds items 11 to 20 and the second adds 21 to 25, after
                    // which CanExecute turns false.
                    foreach (IActivity act in queryResult.Skip(Activities.Count).Take(MaxItemsPerPage))
                        Activities.Add(new ActivityItemViewModel(this, act, false, this.hidePhones, search));
                    ShowMoreCommand.RaiseCanExecuteChanged();
                },
                delegate
                {
                    return Activities.Count < queryResult.Count;
                },
                keepTargetAlive: true);

			// Requested last, after every command exists, because the result handler calls
			// ShowMoreCommand.RaiseCanExecuteChanged.
			search.FindFeaturedActivities();
		}
		private void NewActivitySearchResult(object sender, ActivitySearchResultEventArgs e)
		{
			// обновляем список отобранных по запросу мероприятий
			if (e.ActivateActivitiesNavigator)
				Activate();
			Query = e.Query;
			RaisePropertyChanged(() => Query);
            queryResult = e.Activities.ToList();
			Activities.Clear();

            // True only for a result of exactly one activity; the flag is given to each item view
            // model.
            bool oneItemFound = e.Activities.Count() == 1;
            IEnumerable<IActivity> firstResult = queryResult;
            if (MaxItemsPerPage > 0)
                firstResult = queryResult.Take(MaxItemsPerPage);
            foreach (IActivity act in firstResult)
				Activities.Add(new ActivityItemViewModel(this, act, oneItemFound, hidePhones, search));
            // Lets bound controls query CanExecute again now that both the list and the stored
            // result have changed.
            ShowMoreCommand.RaiseCanExecuteChanged();

            MessengerInstance.Send<NewActivitySearchResultMessage>(new NewActivitySearchResultMessage(e));
		}
        public void Activate()
        {
            if (Activated != null)
                Activated(this, EventArgs.Empty);
        }
	}
}
