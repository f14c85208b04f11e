/*
 * Holds a list of rubrics and a filter text, and keeps FilteredRubrics in step with them for a
 * view. Its own PropertyChanged handler recomputes FilteredRubrics when Rubrics or FilterText
 * changes, or when all properties are reported changed, so setting either property is enough.
 * Filtering asks the search engine for matching rubrics and keeps those that appear in Rubrics.
 * One command clears the filter, and another starts a company search for a chosen rubric.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;


namespace Brabenex.ViewModel {

  public class RubricNavigatorViewModelBase : GalaSoft.MvvmLight.ViewModelBase {

    public RubricNavigatorViewModelBase(ICompanySearch companySearch, ISearchEngine searchEngine)
    {
      this.companySearch = companySearch;
      this.searchEngine = searchEngine;
      // Raising FilteredRubrics from inside this handler re-enters it, but that name is not one of
      // the three handled cases, so it does not loop.
      PropertyChanged += (s, e) =>
        {
          if (String.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Rubrics" || e.PropertyName == "FilterText")
          {
            FilteredRubrics = GetFilteredRubrics();
            RaisePropertyChanged(() => FilteredRubrics);
            ClearFilterCommand.RaiseCanExecuteChanged();
          }
        };
      ClearFilterCommand = new GalaSoft.MvvmLight.Command.RelayCommand(
        () => {
          FilterText = "";
        },
        () => { return !String.IsNullOrEmpty(FilterText); }, keepTargetAlive: true);
      FindCompaniesByRubricCommand = new GalaSoft.MvvmLight.Command.RelayCommand<IRubric>(
        (IRubric rubric) => { companySearch.FindCompaniesByRubric(rubric, SearchQueryRefererInfo.CompanyRubricNavigator); }, keepTargetAlive: true);
      // Rubrics is still null at this point, so FilteredRubrics stays null until a derived class
      // sets Rubrics.
      FilteredRubrics = Rubrics;
      IsCategoryExpandedByDefault = false;
    }

    public bool IsCategoryExpandedByDefault { get; private set; }

    public IEnumerable<IRubric> Rubrics {
      get { return rubrics; }
      protected set { Set(() => Rubrics, ref rubrics, value); }
    }
    private IEnumerable<IRubric> rubrics;

    public string FilterText {
      get { return filterText; }
      set { Set(() => FilterText, ref filterText, value); }
    }
    private string filterText;

    public GalaSoft.MvvmLight.Command.RelayCommand<IRubric> FindCompaniesByRubricCommand { get; private set; }
    public GalaSoft.MvvmLight.Command.RelayCommand ClearFilterCommand { get; private set; }

    public IEnumerable<IRubric> FilteredRubrics { get; private set; }
    /// <summary>
    /// As an iterator, this method runs nothing until its result is enumerated, and it runs again,
    /// including the engine search, on every enumeration. IsCategoryExpandedByDefault is updated
    /// only when an enumeration runs to the end.
    /// </summary>
    private IEnumerable<IRubric> GetFilteredRubrics()
    {
      var count = 0;
      if (!String.IsNullOrEmpty(filterText))
      {
        // The Select is lazy, so the engine's result is walked again for every rubric tested. Kept
        // rubrics follow the order of Rubrics, not the order of the search results.
        var searchRubrics = searchEngine.Search(filterText, RequestObjectType.Rubric, new SearchSettings { ApplyCompanyFilter = true, Limit = 9999 }).Select(i => i.Rubric);
        foreach (var r in rubrics)
        {
          if (searchRubrics.Any(f => r.Equals(f)))
          {
            yield return r;
            count++;
          }
        }
      }
      else
      {
        foreach (var r in rubrics)
        {
          yield return r;
          count++;
        }
      }
      // Categories start expanded when 25 or fewer rubrics pass. For example, 25 shown gives true
      // and 26 gives false.
      IsCategoryExpandedByDefault = count <= 25;
      RaisePropertyChanged(() => IsCategoryExpandedByDefault);
    }

    protected readonly ICompanySearch companySearch;
    protected readonly ISearchEngine searchEngine;
  }
}
