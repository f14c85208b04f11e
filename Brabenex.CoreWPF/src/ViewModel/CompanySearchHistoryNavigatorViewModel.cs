/*
 * Exposes a company search history to a view as two lists: the queries before the current one and
 * the queries after it, plus commands that step backward and forward. The constructor subscribes
 * to the search's NewSearchResult event. Each time that event fires, both lists are rebuilt from
 * the history's Items and CurrentIndex, every bound property is reported changed, and both
 * commands re-check whether they can run. The commands only call GoBackward or GoForward on the
 * history. The lists and properties change only when NewSearchResult fires.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Search;


namespace Brabenex.ViewModel {
  public class CompanySearchHistoryNavigatorViewModel : GalaSoft.MvvmLight.ViewModelBase {

    public CompanySearchHistoryNavigatorViewModel(ICompanySearch search)
    {
      searchHistory = search.History;
      this.search = search;
      search.NewSearchResult += (s, e) => { NewSearchResult(); };
      BackwardItems = new ObservableCollection<CompanySearchQueryInfo>();
      ForwardItems = new ObservableCollection<CompanySearchQueryInfo>();
      // The collections are created once and refilled in place, so bindings that hold them stay
      // valid.
      SetupItemCollections();
      // Backward is enabled only when an entry exists before CurrentIndex. Forward is enabled only
      // when CurrentIndex is below the last index, so with an empty history (Count 0, last index
      // -1) forward stays disabled.
      GoBackwardCommand = new GalaSoft.MvvmLight.Command.RelayCommand(
        () => { searchHistory.GoBackward(); },
        () => { return searchHistory.CurrentIndex > 0; });
      GoForwardCommand = new GalaSoft.MvvmLight.Command.RelayCommand(
        () => { searchHistory.GoForward(); },
        () => { return searchHistory.CurrentIndex < searchHistory.Items.Count - 1; });
    }

    private void NewSearchResult()
    {
      // обновление всех свойств класса
      SetupItemCollections();
      // An empty property name tells bindings that all properties changed, so CurrentItem and
      // QueryIsVisible are read again as well.
      RaisePropertyChanged("");
      GoBackwardCommand.RaiseCanExecuteChanged();
      GoForwardCommand.RaiseCanExecuteChanged();
    }

    private void SetupItemCollections()
    {
      var items = searchHistory.Items;
      int currentIndex = searchHistory.CurrentIndex;
      BackwardItems.Clear();
      ForwardItems.Clear();
      // BackwardItems is filled nearest first. With 5 items and CurrentIndex 2, it becomes items
      // 1, 0 and ForwardItems becomes items 3, 4; the current item is in neither list.
      for (var i = currentIndex - 1; i >= 0; --i)
        BackwardItems.Add(items[i]);
      for (var i = currentIndex + 1; i < items.Count; ++i)
        ForwardItems.Add(items[i]);
    }

    public ObservableCollection<CompanySearchQueryInfo> BackwardItems { get; private set; }
    public ObservableCollection<CompanySearchQueryInfo> ForwardItems { get; private set; }

    public RelayCommand GoBackwardCommand { get; private set; }
    public RelayCommand GoForwardCommand { get; private set; }

    /// <summary>
    /// A Start query is shown only when the history holds more than one entry.
    /// </summary>
    public bool QueryIsVisible { get { return CurrentItem != null && CurrentItem.ToString() != "" && (CurrentItem.Type != CompanySearchQueryType.Start || searchHistory.Items.Count > 1); } }

    public CompanySearchQueryInfo CurrentItem { get { return searchHistory.CurrentItem; } }

    private ICompanySearchHistory searchHistory;
    private ICompanySearch search;
  }
}
