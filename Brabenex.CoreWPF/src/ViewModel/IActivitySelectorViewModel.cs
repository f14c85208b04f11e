/*
 * Bindable filter state for an activity search: the chosen rubrics, a paid flag, minimum age text,
 * and a date filter kind with an optional range, plus a command that runs the query.
 * DateFilterTypeItems pairs each date filter kind with a display string.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;

namespace Brabenex.ViewModel
{
    public interface IActivitySelectorViewModel
    {
        bool IsExpanded { get; set; }
        ObservableCollection<ActivitySelectorViewModel.SelectableRubric> SelectedRubrics { get; }
        IDictionary<ActivitySelectorViewModel.DateFilterTypes, string> DateFilterTypeItems { get; }
        bool? IsPaid { get; set; }
        string MinAgeTo { get; set; }
        ActivitySelectorViewModel.DateFilterTypes DateFilterType { get; set; }
        DateTime? DateRangeFrom { get; set; }
        DateTime? DateRangeTo { get; set; }
        RelayCommand DoQueryCommand { get; }
    }
}
