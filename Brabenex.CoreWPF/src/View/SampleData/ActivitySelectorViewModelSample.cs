/*
 * Sample IActivitySelectorViewModel filled with fixed values, so the activity selector view can be
 * shown without real data. The constructor sets the panel expanded, paid-only, an age bound of
 * "10" and a range date filter starting today, then adds four rubric entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brabenex.Model.Data.Repositories;
using Brabenex.ViewModel;
using Brabenex.Model.Data.Entities.SampleData;

namespace Brabenex.View.SampleData
{
    class ActivitySelectorViewModelSample : IActivitySelectorViewModel
    {
        public ActivitySelectorViewModelSample()
        {
            IsExpanded = true;
            IsPaid = true;
            MinAgeTo = "10";
            DateFilterType = ActivitySelectorViewModel.DateFilterTypes.Range;
            DateRangeFrom = DateTime.Today;
            // The choices for the date filter type come from EnumValuesRepository's dictionary of
            // DateFilterTypes values.
            DateFilterTypeItems = EnumValuesRepository<ActivitySelectorViewModel.DateFilterTypes>.ValuesDictionary;
            // Four entries. The first has a null rubric and false as the last argument; the other
            // three are named rubrics with true, true and false.
            SelectedRubrics = new ObservableCollection<ActivitySelectorViewModel.SelectableRubric>
            {
                new ActivitySelectorViewModel.SelectableRubric(null, null, false),

                new ActivitySelectorViewModel.SelectableRubric(null, 
                    new ActivityRubric { Name = "Кино" }, true),
                new ActivitySelectorViewModel.SelectableRubric(null,
                    new ActivityRubric { Name = "Театр" }, true),
                new ActivitySelectorViewModel.SelectableRubric(null,
                    new ActivityRubric { Name = "Праздник" }, false),
            };
        }

        public bool IsExpanded { get; set; }

        public ObservableCollection<ActivitySelectorViewModel.SelectableRubric> SelectedRubrics { get; set; }

        /// <summary>
        /// Nullable, so a third state besides paid and free is possible; the sample uses true.
        /// </summary>
        public bool? IsPaid { get; set; }
        public string MinAgeTo { get; set; }
        public ActivitySelectorViewModel.DateFilterTypes DateFilterType { get; set; }
        public DateTime? DateRangeFrom { get; set; }
        /// <summary>
        /// Left null, so only the start of the date range has a value.
        /// </summary>
        public DateTime? DateRangeTo { get; set; }
        /// <summary>
        /// Never assigned, so the command stays null in this sample.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand DoQueryCommand { get; set; }

        public System.Collections.Generic.IDictionary<ActivitySelectorViewModel.DateFilterTypes, string> DateFilterTypeItems { get; set; }
    }
}
