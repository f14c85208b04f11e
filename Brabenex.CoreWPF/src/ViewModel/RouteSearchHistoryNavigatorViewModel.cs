/*
 * Exposes a route search's history as backward and forward lists plus commands to step through it.
 * The history's item list and current index are the shared state. SetupItemCollections rebuilds
 * both lists from them at construction and after every NewSearchResult event, and then all
 * bindings and both commands' enabled states are refreshed. The commands only move the history
 * index; the lists are rebuilt only on that event.
 */
using Brabenex.Model.Search;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Brabenex.ViewModel
{
    public class RouteSearchHistoryNavigatorViewModel : ViewModelBase, IRouteSearchHistoryNavigatorViewModel
    {
        IRouteSearch search;
        IRouteSearchHistory searchHistory;

        public ObservableCollection<RouteSearchQueryInfo> BackwardItems
        {
            get;
            private set;
        }

        public ObservableCollection<RouteSearchQueryInfo> ForwardItems
        {
            get;
            private set;
        }

        public RelayCommand GoBackwardCommand
        {
            get; private set;
        }

        public RelayCommand GoForwardCommand
        {
            get;
            private set;
        }

        public bool QueryIsVisible
        {
            get
            {
                var item = CurrentItem;
                // True only when a current item exists and its text is not empty.
                return item != null && item.ToString() != "";
            }
        }

        public RouteSearchQueryInfo CurrentItem
        {
            get
            {
                return searchHistory.CurrentItem;
            }
        }

        public RouteSearchHistoryNavigatorViewModel(IRouteSearch search)
        {
            searchHistory = search.History;
            this.search = search;
            search.NewSearchResult += (s, e) => { NewSearchResult(); };

            BackwardItems = new ObservableCollection<RouteSearchQueryInfo>();
            ForwardItems = new ObservableCollection<RouteSearchQueryInfo>();

            SetupItemCollections();

            // Back is enabled while the index is above 0, forward while it is below the last
            // index; with three items at index 2, only back is enabled.
            GoBackwardCommand = new RelayCommand(() => { searchHistory.GoBackward(); }, () => searchHistory.CurrentIndex > 0);
            GoForwardCommand = new RelayCommand(() => { searchHistory.GoForward(); }, () => searchHistory.CurrentIndex < (searchHistory.Items.Count - 1));
        }

        private void NewSearchResult()
        {
            SetupItemCollections();
            // An empty property name signals that every property may have changed.
            RaisePropertyChanged("");

            GoBackwardCommand.RaiseCanExecuteChanged();
            GoForwardCommand.RaiseCanExecuteChanged();
        }

        private void SetupItemCollections()
        {
            var items = searchHistory.Items;
            var currentIndex = searchHistory.CurrentIndex;

            BackwardItems.Clear();
            ForwardItems.Clear();

            // The backward list runs nearest first: with items A, B, C, D at index 2, backward
            // holds B then A, and forward holds D.
            for (var i = currentIndex - 1; i >= 0; i--)
                BackwardItems.Add(items[i]);

            for (var i = currentIndex + 1; i < items.Count; i++)
                ForwardItems.Add(items[i]);
        }

        /// <summary>
        /// The interface members return the same collections, typed as plain sequences.
        /// </summary>
        IEnumerable<RouteSearchQueryInfo> IRouteSearchHistoryNavigatorViewModel.BackwardItems
        {
            get { return BackwardItems; }
        }

        IEnumerable<RouteSearchQueryInfo> IRouteSearchHistoryNavigatorViewModel.ForwardItems
        {
            get { return ForwardItems; }
        }


    }
}
