/*
 * Compares and describes activities by the dates in their calendar items. Each item is either a
 * single date or a range with optional bounds. GetNextClosestDate and GetPriorClosestDate scan an
 * activity's items by SortIndex to find its nearest upcoming or most recent date relative to an
 * anchor day, normally DateTime.Today. The two comparers sort by those dates, then by a type
 * priority, then by name. GetDateTextHelper turns the same nearest date into a Russian relative or
 * calendar phrase, and IsWithinDatePeriod separately tests whether any item overlaps a period.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brabenex.Model.Data.Entities
{
    public class ActivityHelper
    {
        public static bool IsWithinDatePeriod(IActivity a, DateTime from, DateTime to)
        {
            if (from >= DateTime.MinValue || to <= DateTime.MaxValue) {
                // The activity matches as soon as one item does; a single date must lie within
                // from..to inclusive.
                foreach (var i in a.CalendarItems) {
                    DateTime anchor;
                    if (i.Type == ActivityCalendarItemType.SingleDate) {
                        anchor = from;
                        if (i.DateFrom != null && anchor <= i.DateFrom) {
                            anchor = to;
                            if (i.DateFrom != null && anchor >= i.DateFrom) {
                                return true;
                            }
                        }
                    } else {
                        // A range is skipped when it ended before from or starts after to. A range
                        // with no DateTo matches whatever its DateFrom is.
                        if (i.DateTo != null) {
                            anchor = from;
                            if (!(anchor <= i.DateTo)) {
                                continue;
                            }
                            if (i.DateFrom != null && !(to >= i.DateFrom)) {
                                continue;
                            }
                        }
                        return true;
                    }
                }
                return false;
            } else {
                return true;
            }
        }

        public static int CompareByNextClosestDate(IActivity a1, IActivity a2)
        {
            return CompareByNextClosestDate(a1, a2, DateTime.Today);
        }

        public static int CompareByNextClosestDate(IActivity a1, IActivity a2, DateTime anchor)
        {
            IActivityCalendarItem range1, range2;
            // An activity with no upcoming date gets DateTime.MaxValue, so it sorts after every
            // activity that has one.
            var closestDate1 = GetNextClosestDate(a1, out range1, anchor) ?? DateTime.MaxValue;
            var closestDate2 = GetNextClosestDate(a2, out range2, anchor) ?? DateTime.MaxValue;

            int cmp = 0;
            // When neither activity has an upcoming date, the order falls back to the most recent
            // past date.
            if (closestDate1 == DateTime.MaxValue && closestDate2 == DateTime.MaxValue) {
                cmp = CompareByPriorClosestDate(a1, a2, anchor);
            } else {
                cmp = DateTime.Compare(closestDate1, closestDate2);
                // Equal dates here mean both ranges were found, since a missing one comes only
                // with MaxValue, which the branch above handles. Lower priority numbers sort
                // first, so a single date on the anchor day comes before a range that began
                // earlier and is still running.
                if (cmp == 0) {
                    var p1 = GetDateInRangePriority(closestDate1, range1);
                    var p2 = GetDateInRangePriority(closestDate2, range2);
                    cmp = Comparer<int>.Default.Compare(p1, p2);
                }
            }
            if (cmp == 0) {
                // The name is the last tiebreaker, compared with the current culture.
                cmp = string.Compare(a1.Name, a2.Name);
            }
            return cmp;
        }

        /// <summary>
        /// Ranks how the date was found within its item. A single date gets 1. A continued or
        /// every-day range that starts on that date gets 2 or 3; one that does not gets 5 or 4. Any
        /// other type gets 100.
        /// </summary>
        private static int GetDateInRangePriority(DateTime date, IActivityCalendarItem range)
        {
            if (range.Type == ActivityCalendarItemType.SingleDate) {
                return 1;
            }
            if (range.Type == ActivityCalendarItemType.ContinuedDateRange && range.DateFrom == date) {
                return 2;
            }
            if (range.Type == ActivityCalendarItemType.EveryDay && range.DateFrom == date) {
                return 3;
            }
            if (range.Type == ActivityCalendarItemType.EveryDay) {
                return 4;
            }
            if (range.Type == ActivityCalendarItemType.ContinuedDateRange) {
                return 5;
            }
            return 100;
        }

        public static int CompareByPriorClosestDate(IActivity a1, IActivity a2)
        {
            return CompareByPriorClosestDate(a1, a2, DateTime.Today);
        }

        public static int CompareByPriorClosestDate(IActivity a1, IActivity a2, DateTime anchor)
        {
            IActivityCalendarItem range;
            var closestDate1 = GetPriorClosestDate(a1, out range, anchor) ?? DateTime.MaxValue;
            var closestDate2 = GetPriorClosestDate(a2, out range, anchor) ?? DateTime.MaxValue;

            // The minus sign puts the later of the two past dates first, so the most recently held
            // activity leads.
            int cmp = -DateTime.Compare(closestDate1, closestDate2);
            if (cmp == 0) {
                cmp = string.Compare(a1.Name, a2.Name);
            }
            return cmp;
        }

        private static DateTime? GetNextClosestDate(IActivity a, out IActivityCalendarItem range, DateTime anchor)
        {
            // The first matching item in SortIndex order wins, so the result is the earliest
            // upcoming date only when SortIndex follows date order.
            foreach (var i in a.CalendarItems.OrderBy(ci => ci.SortIndex)) {
                if (i.Type == ActivityCalendarItemType.SingleDate) {
                    if (i.DateFrom.Value >= anchor) {
                        range = i;
                        return i.DateFrom;
                    }
                } else {
                    // A range that has not ended before the anchor counts. If it has already
                    // started or has no start, the anchor day itself is returned; otherwise its
                    // DateFrom is.
                    if (i.DateTo == null || i.DateTo >= anchor) {
                        range = i;
                        return (i.DateFrom == null || i.DateFrom <= anchor) ? anchor : i.DateFrom;
                    }
                }
            }
            range = null;
            return null;
        }

        private static DateTime? GetPriorClosestDate(IActivity a, out IActivityCalendarItem range, DateTime anchor)
        {
            // Past dates are measured from the day before the anchor, so an item on the anchor day
            // itself counts as upcoming, not past.
            anchor = anchor.AddDays(-1); // yesterday
            // Reverse walks from the highest SortIndex down, so the last item in that order is
            // tried first.
            foreach (var i in a.CalendarItems.OrderBy(ci => ci.SortIndex).Reverse()) {
                if (i.Type == ActivityCalendarItemType.SingleDate) {
                    if (i.DateFrom.Value <= anchor) {
                        range = i;
                        return i.DateFrom;
                    }
                } else {
                    if (i.DateFrom == null || i.DateFrom <= anchor) {
                        range = i;
                        // Example: with the anchor on day D, a range from D-10 to D-3 started by
                        // D-1 but ended before it, so D-3 is returned. Had it run to D+5, D-1
                        // would be returned.
                        return (i.DateTo == null || i.DateTo >= anchor) ? anchor : i.DateTo;
                    }
                }
            }
            range = null;
            return null;
        }

        public static string GetDateTextHelper(IActivity activity)
        {
            IActivityCalendarItem range;
            DateTime anchor = DateTime.Today;
            // An upcoming date takes precedence; a past one is used only when none is upcoming,
            // and null results when neither search finds a date.
            var date = GetNextClosestDate(activity, out range, anchor) ?? GetPriorClosestDate(activity, out range, anchor);

            if (date == null) {
                return null;
            }

            var d = date.Value;
            // The result is rounded, so a date with a time of day counts to the nearest whole day
            // from today's midnight.
            int days = (int)Math.Round(d.Subtract(anchor).TotalDays);

            // Offsets from -2 to 2 days use fixed words instead of a count.
            if (days == -2) {
                return "позавчера";
            } else if (days == -1) {
                return "вчера";
            } else if (days == 0) {
                return "сегодня";
            } else if (days == 1) {
                return "завтра";
            } else if (days == 2) {
                return "послезавтра";
            }

            var daysAbs = Math.Abs(days);

            string localizedDate;
            // Up to 33 days either way gives an approximate span, with a trailing word for the
            // past and a leading word for the future.
            if (daysAbs <= 33) {
                if (daysAbs >= 3 && daysAbs <= 4) {
                    localizedDate = daysAbs + " дня";
                } else if (daysAbs == 5) {
                    localizedDate = daysAbs + " дней";
                } else if (daysAbs >= 6 && daysAbs <= 8) {
                    localizedDate = "неделю";
                } else if (daysAbs >= 9 && daysAbs <= 26) {
                    // Weeks are rounded to the nearest half: 12 days gives 12 / 7 * 2 = 3.43,
                    // rounded to 3 and halved to 1.5. The double is formatted with the current
                    // culture, so the separator may be a comma.
                    localizedDate = (Math.Round(daysAbs / 7.0 * 2.0) / 2.0) + " недели";
                } else {
                    localizedDate = "месяц";
                }

                if (days < 0) {
                    return localizedDate + " назад";
                }

                return "через " + localizedDate;
            }

            // Beyond 33 days only the day and month are shown, without the year.
            localizedDate = d.Day + " " + DateHelper.GetMonthNameGenitive(d.Month);

            if (days < 0) {
                // A past activity whose only item was one single date gets one wording; any other
                // past activity is described as ended on that date.
                if (range.Type == ActivityCalendarItemType.SingleDate && activity.CalendarItems.Count() == 1) {
                    return "проходило " + localizedDate;
                } else {
                    return "завершено " + localizedDate;
                }
            } else {
                // An upcoming single date is shown bare, while an upcoming range gets a prefix
                // before its start date.
                if (range.Type == ActivityCalendarItemType.SingleDate) {
                    return localizedDate;
                } else {
                    return "с " + localizedDate;
                }
            }
        }
    }
}
