/*
 * Finds the one year or month shared by a calendar item's dates, and returns 0 when there is none.
 * Callers use this to check whether a whole list of items can be grouped by year or by month.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brabenex.Model.Data.Entities
{
    class ActivityCalendarItemHelper
    {
        public static int GetYear(IActivityCalendarItem item)
        {
            if (item.Type == ActivityCalendarItemType.SingleDate) {
                // A single-date item is expected to carry DateFrom; a null there makes .Value
                // throw InvalidOperationException.
                return item.DateFrom.Value.Year;
            } else {
                var fromYear = (item.DateFrom == null) ? 0 : item.DateFrom.Value.Year;
                var toYear = (item.DateTo == null) ? 0 : item.DateTo.Value.Year;
                // A missing bound takes the other bound's year, so an open-ended range still
                // yields one year. Two missing bounds stay 0, and bounds in different years also
                // give 0.
                if (fromYear == 0) {
                    fromYear = toYear;
                }
                if (toYear == 0) {
                    toYear = fromYear;
                }
                return (fromYear == toYear && fromYear != 0) ? toYear : 0;
            }
        }

        public static int GetMonth(IActivityCalendarItem item)
        {
            if (item.Type == ActivityCalendarItemType.SingleDate) {
                return item.DateFrom.Value.Month;
            } else {
                // Only month numbers are compared, not years, so a range from month 3 of one year
                // to month 3 of the next still returns 3.
                var fromMonth = (item.DateFrom == null) ? 0 : item.DateFrom.Value.Month;
                var toMonth = (item.DateTo == null) ? 0 : item.DateTo.Value.Month;
                if (fromMonth == 0) {
                    fromMonth = toMonth;
                }
                if (toMonth == 0) {
                    toMonth = fromMonth;
                }
                return (fromMonth == toMonth && fromMonth != 0) ? toMonth : 0;
            }
        }

        public static bool CanGroupByYear(IEnumerable<IActivityCalendarItem> items)
        {
            // All returns true for an empty sequence, so an empty list counts as groupable.
            return items.All(i => GetYear(i) != 0);
        }

        public static bool CanGroupByMonth(IEnumerable<IActivityCalendarItem> items)
        {
            return items.All(i => GetMonth(i) != 0);
        }
    }
}
