/*
 * Mirrors a search's history as two lists split around the current index, and offers commands that
 * step the history backward or forward. The history object owns the items and the index. This view
 * model only rebuilds its collections and refreshes bindings and command states when the search
 * reports a new result.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using Brabenex.Model.Search;

namespace Brabenex.ViewModel
{
	public class ActivitySearchHistoryNavigatorViewModel : ViewModelBase
	{
		private IActivitySearch search;
		private IActivitySearchHistory searchHistory;

		public ActivitySearchHistoryNavigatorViewModel(IActivitySearch search)
		{
			searchHistory = search.History;
			this.search = search;

			search.NewSearchResult += (s, e) => { NewSearchResult(); };

			BackwardItems = new ObservableCollection<ActivitySearchQueryInfo>();
			ForwardItems = new ObservableCollection<ActivitySearchQueryInfo>();
			SetupItemCollections();

			// Back is possible above index 0 and forward below the last index; NewSearchResult
			// makes the commands re-query these checks.
			GoBackwardCommand = new RelayCommand(() => searchHistory.GoBackward(),
			                                     () => searchHistory.CurrentIndex > 0);
			GoForwardCommand = new RelayCommand(() => searchHistory.GoForward(),
			                                    () => searchHistory.CurrentIndex < searchHistory.Items.Count - 1);
		}

		private void NewSearchResult()
		{
			SetupItemCollections();
			// An empty name tells bindings that every property changed, so QueryIsVisible and
			// CurrentItem are read again.
			RaisePropertyChanged("");
			GoBackwardCommand.RaiseCanExecuteChanged();
			GoForwardCommand.RaiseCanExecuteChanged();
		}

		private void SetupItemCollections()
		{
			var items = searchHistory.Items;
			var curIndex = searchHistory.CurrentIndex;

			BackwardItems.Clear();
			ForwardItems.Clear();

			// Backward items run nearest first: with 5 items and current index 2, BackwardItems is
			// [1, 0] and ForwardItems is [3, 4]; the current item is in neither.
			for (int i = curIndex - 1; i >= 0; i--)
			{
				BackwardItems.Add(items[i]);
			}

			for (int i = curIndex + 1; i < items.Count; i++)
			{
				ForwardItems.Add(items[i]);
			}
		}


		public ObservableCollection<ActivitySearchQueryInfo> BackwardItems { get; private set; }
		public ObservableCollection<ActivitySearchQueryInfo> ForwardItems { get; private set; }
		public RelayCommand GoBackwardCommand { get; private set; }
		public RelayCommand GoForwardCommand { get; private set; }

		public bool QueryIsVisible
		{
			get
			{
				var q = CurrentItem;
				// Hidden when there is no current query, when its text is empty, or when it is a
				// Start query that is the only history entry.
				return q != null && q.ToString() != "" && (q.Type != ActivitySearchQueryType.Start || searchHistory.Items.Count > 1);
			}
		}

		public ActivitySearchQueryInfo CurrentItem
		{
			get { return searchHistory.CurrentItem; }
		}
	}
}
