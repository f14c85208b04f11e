/*
 * Collects activity filter criteria from the user and runs a filtered activity search with them:
 * rubrics, minimum-age bounds, paid status and a date range. Rubrics are loaded once from a data
 * session and wrapped as SelectableRubric items. An extra "All" entry at index 0 has a check state
 * that mirrors the others, and when the user changes it, the change is pushed to all of them.
 * Validation rules check the age text fields and that at least one rubric is chosen, and
 * DoQueryCommand shows the errors instead of searching while any remain. Picking a date preset
 * rewrites the date range properties, and any search result whose type is not Filtered collapses
 * the panel.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using System.Collections.ObjectModel;
using Brabenex.Model.Search;
using System;
using Brabenex.Model.Data.Repositories;
using System.Linq;
using System.ComponentModel;
using Brabenex.UIVisualization;
using System.Collections.Generic;

namespace Brabenex.ViewModel
{
    public class ActivitySelectorViewModel : ValidateableViewModel, IActivitySelectorViewModel
    {
        private IDataService dataService;
        private IActivitySearch activitySearch;
        private IDialogService dialogService;

        private bool isExpanded;
        private string minAgeTo;
        private string minAgeFrom;
        private bool? isPaid;
        private DateFilterTypes dateFilterType;
        private DateTime? dateRangeFrom;
        private DateTime? dateRangeTo;
        /// <summary>
        /// Re-entrancy guard shared with SelectableRubric. While it is true, changing one item's
        /// IsSelected neither cascades to the other items nor recomputes the All entry.
        /// </summary>
        private bool updatingSelectedRubricsState;

        public ObservableCollection<SelectableRubric> SelectedRubrics { get; private set; }

        public IDictionary<DateFilterTypes, string> DateFilterTypeItems { get; private set; }

        public RelayCommand DoQueryCommand { get; private set; }
        public RelayCommand<bool?> SetIsPaidCommand { get; private set; }

        public ActivitySelectorViewModel(IDataService dataService, IActivitySearch activitySearch, IDialogService dialogService)
        {
            this.dataService = dataService;
            this.activitySearch = activitySearch;
            this.dialogService = dialogService;

            DateFilterTypeItems = EnumValuesRepository<DateFilterTypes>.ValuesDictionary;

            using (var session = dataService.NewSession())
            {
                // The ObservableCollection constructor copies the rubrics inside the using block,
                // before the session is disposed.
                var rubrics = session.ActivityRubricsRepo.GetRubrics(true);

                SelectedRubrics = new ObservableCollection<SelectableRubric>(
                    rubrics.Select(r => new SelectableRubric(this, r, true)));
            }
            // 0-й ВСЕГДА "Все" и ВСЕГДА имеет значение null
            SelectedRubrics.Insert(0, new SelectableRubric(this, null));
            // Sets the All entry from the rubric states. Every rubric is created selected, so All
            // ends up true; with no rubrics it is also true, because the All check holds for an
            // empty set.
            UpdateAllRubricsChecked();

            // The field starts as All, the enum's first value, so this assignment passes the
            // setter's change check and sets the range from today onward.
            DateFilterType = DateFilterTypes.FromToday;

            DoQueryCommand = new RelayCommand(
                HandleDoQuery);
            SetIsPaidCommand = new RelayCommand<bool?>(
                delegate(bool? avail)
                {
                    IsPaid = avail;
                });

            // Any search whose query type is not Filtered, meaning one not started from this
            // selector's filter, collapses the filter panel.
            activitySearch.NewSearchResult += (s, e) =>
                {
                    if (e.Query.Type != ActivitySearchQueryType.Filtered)
                        IsExpanded = false;
                };
            // Each age rule returns true when the field is invalid. Empty text is accepted as no
            // bound. Otherwise the text must parse as an integer from 0 to 100, so "150" or "abc"
            // fail.
            AddValidationRule("MinAgeTo", () => { 
                if (!string.IsNullOrEmpty(minAgeTo))
                {
                    int tmp = -1;
                    if (int.TryParse(minAgeTo, out tmp) && tmp >= 0 && tmp <= 100)
                        return false;
                    return true;
                }
                return false;
            }, "Некорректно введена ВЕРХНЯЯ граница минимального ограничительного возраста.\nВведите целое число лет.");
            AddValidationRule("MinAgeFrom", () =>
                {
                    if (!string.IsNullOrEmpty(minAgeFrom))
                    {
                        int tmp = -1;
                        if (int.TryParse(minAgeFrom, out tmp) && tmp >= 0 && tmp <= 100)
                            return false;
                        return true;
                    }
                    return false;
                }, "Некорректно введена НИЖНЯЯ граница минимального ограничительного возраста.\nВведите целое число лет.");
            // Only false counts as unselected, so an indeterminate (null) All entry does not trip
            // this rule. When every rubric is cleared, UpdateAllRubricsChecked has set All to
            // false and the rule fails.
            AddValidationRule(() => SelectedRubrics.All(
                    r => r.IsSelected == false),
                "Выберите хотя бы одну рубрику");
        }
        /// <summary>
        /// Computes the three-state All checkbox from the real rubrics: true if all are selected,
        /// false if none are, null otherwise. For example, 2 of 3 selected gives null. The All
        /// entry itself is skipped because its Rubric is null.
        /// </summary>
        private void UpdateAllRubricsChecked()
        {
            if (SelectedRubrics.All(r => r.Rubric == null || r.IsSelected == true))
            {
                SelectedRubrics[0].IsSelected = true;
                return;
            }

            if (SelectedRubrics.All(r => r.Rubric == null || r.IsSelected == false))
            {
                SelectedRubrics[0].IsSelected = false;
                return;
            }

            SelectedRubrics[0].IsSelected = null;
        }
        private void HandleDoQuery()
        {
            // The age rules reject non-integer text, and this check keeps such text away from the
            // int.Parse calls below.
            if (HasErrors)
            {
                dialogService.ShowExclamationBox(AllErrors);
                return;
            }

            using (var session = dataService.NewSession())
            {
                // A missing bound becomes the widest DateTime value. FromToday therefore searches
                // from today up to DateTime.MaxValue, and All spans the whole range.
                DateTime rangeFrom = dateRangeFrom ?? DateTime.MinValue;
                DateTime rangeTo = dateRangeTo ?? DateTime.MaxValue;

                // Only rubrics checked one by one are sent: the All entry is excluded by its null
                // Rubric, and null IsSelected values do not count. An empty age field becomes a
                // null bound.
                var pars = new ActivitiesQueryFilterParams
                {
                    Rubrics = SelectedRubrics.Where(r => r.IsSelected == true && r.Rubric != null)
                        .Select(r => r.Rubric),
                    MinAgeFrom = string.IsNullOrEmpty(minAgeFrom) ? (int?)null : int.Parse(minAgeFrom),
                    MinAgeTo = string.IsNullOrEmpty(minAgeTo) ? (int?)null : int.Parse(minAgeTo),
                    IsPaid = isPaid,
                    From = rangeFrom,
                    To = rangeTo
                };

                activitySearch.FindActivitiesFiltered(pars);
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                Set(() => IsExpanded, ref isExpanded, value);
            }
        }
        public string MinAgeTo
        {
            get { return minAgeTo; }
            set
            {
                Set(() => MinAgeTo, ref minAgeTo, value); ;
            }
        }
        public string MinAgeFrom
        {
            get { return minAgeFrom; }
            set
            {
                Set(() => MinAgeFrom, ref minAgeFrom, value);
            }
        }
        /// <summary>
        /// Assigning the current value does nothing. Each preset overwrites the range: BeforeToday
        /// ends yesterday with no start, FromToday starts today with no end, and All clears both.
        /// Range leaves the current dates for the user to edit.
        /// </summary>
        public DateFilterTypes DateFilterType
        {
            get { return dateFilterType; }
            set {
                if (dateFilterType != value)
                {
                    Set(() => DateFilterType, ref dateFilterType, value);
                    if (dateFilterType == DateFilterTypes.BeforeToday)
                    {
                        DateRangeFrom = null;
                        DateRangeTo = DateTime.Today.AddDays(-1);
                    }
                    else if (dateFilterType == DateFilterTypes.FromToday)
                    {
                        DateRangeFrom = DateTime.Today;
                        DateRangeTo = null;
                    }
                    else if (dateFilterType == DateFilterTypes.All)
                    {
                        DateRangeFrom = null;
                        DateRangeTo = null;
                    }
                }
            }
        }
        public DateTime? DateRangeFrom
        {
            get { return dateRangeFrom; }
            set { Set(() => DateRangeFrom, ref dateRangeFrom, value); }
        }
        public DateTime? DateRangeTo
        {
            get { return dateRangeTo; }
            set { Set(() => DateRangeTo, ref dateRangeTo, value); }
        }
        /// <summary>
        /// SetIsPaidCommand writes its parameter straight into this property, including null.
        /// </summary>
        public bool? IsPaid
        {
            get { return isPaid; }
            set { Set(() => IsPaid, ref isPaid, value); }
        }


        /// <summary>
        /// Wraps one rubric, or the All entry when Rubric is null, with a three-state selection
        /// that coordinates with its owning selector.
        /// </summary>
        public class SelectableRubric: ViewModelBase
        {
            private ActivitySelectorViewModel parent;
            private bool? isSelected;

            public IActivityRubric Rubric { get; private set; }

            public RelayCommand SelectRubricCommand { get; private set; }

            /// <summary>
            /// The parent is typed as object. Anything other than an ActivitySelectorViewModel
            /// leaves it null, and such an item then ignores every IsSelected change after
            /// construction.
            /// </summary>
            public SelectableRubric(object parent, IActivityRubric rubric, bool isSelected = true)
            {
                if (parent is ActivitySelectorViewModel)
                    this.parent = (ActivitySelectorViewModel)parent;
                
                Rubric = rubric;
                this.isSelected = isSelected;

                SelectRubricCommand = new RelayCommand(HandleSelectRubric);
            }
            public bool? IsSelected
            {
                get { return isSelected; }
                set
                {
                    // Unchanged values and items without a parent stop here, so repeated
                    // assignments raise no notifications and do not cascade.
                    if (isSelected != value && parent != null) 
                    {
                        Set(() => IsSelected, ref isSelected, value);
                        // Only the outermost change cascades. Setting All writes each rubric, and
                        // their setters see the flag and skip recomputing All. Setting a rubric
                        // recomputes All, and the All setter likewise skips pushing back to the
                        // rubrics. The finally block clears the flag even if something throws.
                        if (!parent.updatingSelectedRubricsState)
                        {
                            parent.updatingSelectedRubricsState = true;
                            try
                            {
                                if (Rubric != null)
                                {
                                    parent.UpdateAllRubricsChecked();
                                }
                                else
                                {
                                    foreach (var r in parent.SelectedRubrics.Where(r => r.Rubric != null))
                                    {
                                        // The All entry's new value, null included, is copied to
                                        // every rubric.
                                        r.IsSelected = value;
                                    }
                                }
                            }
                            finally
                            {
                                parent.updatingSelectedRubricsState = false;
                            }
                        }
                    }
                }
            }
            public string Name
            {
                get { return Rubric == null ? "[Все]" : Rubric.Name; }
            }

            /// <summary>
            /// Click handler. The All entry selects everything through its own IsSelected setter,
            /// while a clicked rubric becomes the only selected one.
            /// </summary>
            private void HandleSelectRubric()
            {
                if (this.Rubric == null)
                    IsSelected = true;
                else
                {
                    // The flag is set by hand so the per-item writes do not each recompute All; it
                    // is recomputed once after the loop. Example: with three rubrics, clicking the
                    // second leaves false, true, false, and All becomes null.
                    parent.updatingSelectedRubricsState = true;
                    try
                    {
                        foreach (var r in parent.SelectedRubrics.Where(r => r.Rubric != null))
                        {
                            r.IsSelected = object.ReferenceEquals(r, this);
                        }
                        parent.UpdateAllRubricsChecked();
                    }
                    finally
                    {
                        parent.updatingSelectedRubricsState = false;
                    }
                }
            }
        }

        /// <summary>
        /// Date presets. The Description attributes carry their display texts.
        /// </summary>
        public enum DateFilterTypes
        {
            [Description("Все")]
            All,
            [Description("Начиная с сегодняшнего дня")]
            FromToday,
            [Description("Проходившие ранее")]
            BeforeToday,
            [Description("Указанный диапазон")]
            Range
        }
    }
}
