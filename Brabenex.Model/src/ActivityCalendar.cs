using System;
using System.Collections.Generic;
using System.Linq;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model
{
    /// <summary>
    /// A list of dates and date ranges, as ActivityCalendarParser reads it from text or as an
    /// activity's calendar items give it. While parsing, a date may still lack its month or year;
    /// ApplyMonth and ApplyYear fill in what is missing.
    /// </summary>
    public class ActivityCalendar
    {
        /// <summary>
        /// A day with an optional month and year; 0 means absent.
        /// </summary>
        public class DateItem
        {
            public DateItem(int day, int month, int year)
            {
                Day = day;
                Month = month;
                Year = year;
            }

            public int Day { get; private set; }
            public int Month { get; set; }
            public int Year { get; set; }

            public bool HasMonth { get { return Month != 0; } }
            public bool HasYear { get { return Year != 0; } }

            /// <summary>
            /// The parts present make a possible date; a day without a year may be 29 February.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    if (Day < 1 || Day > 31 || Month < 0 || Month > 12 || Year < 0 || Year > 9999) {
                        return false;
                    }
                    return !HasMonth || Day <= DateTime.DaysInMonth(HasYear ? Year : 2000, Month);
                }
            }

            public DateTime? Date
            {
                get { return (HasMonth && HasYear && IsValid) ? new DateTime(Year, Month, Day) : (DateTime?)null; }
            }
        }

        /// <summary>
        /// A single date, or a range of the given type with either end open.
        /// </summary>
        public class DateRange : IActivityCalendarItem
        {
            public DateRange(DateItem date)
                : this(ActivityCalendarItemType.SingleDate, date, null)
            {
            }

            /// <summary>
            /// A start without month or year takes them from the end, as in "1-5.06.2030".
            /// </summary>
            public DateRange(ActivityCalendarItemType type, DateItem from, DateItem to)
            {
                Type = type;
                From = from;
                To = to;
                if (from != null && to != null && !from.HasMonth && to.HasMonth) {
                    from.Month = to.Month;
                    if (!from.HasYear) {
                        from.Year = to.Year;
                    }
                }
            }

            public ActivityCalendarItemType Type { get; private set; }
            public DateItem From { get; private set; }
            public DateItem To { get; private set; }

            public DateTime? DateFrom { get { return From != null ? From.Date : null; } }
            public DateTime? DateTo { get { return To != null ? To.Date : null; } }
            public int SortIndex { get { return 0; } }

            public IEnumerable<DateItem> Ends
            {
                get { return new[] { From, To }.Where(d => d != null); }
            }

            /// <summary>
            /// A single date needs its day; a range needs one end, and with both ends known the
            /// first may not come after the second.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    if (Type == ActivityCalendarItemType.SingleDate ? From == null || To != null : !Ends.Any()) {
                        return false;
                    }
                    if (!Ends.All(d => d.IsValid)) {
                        return false;
                    }
                    return DateFrom == null || DateTo == null || DateFrom <= DateTo;
                }
            }
        }

        public ActivityCalendar()
        {
            Items = new List<DateRange>();
        }

        public List<DateRange> Items { get; private set; }

        private IEnumerable<DateItem> Dates
        {
            get { return Items.SelectMany(r => r.Ends); }
        }

        public bool CanApplyMonth
        {
            get { return Dates.Any(d => !d.HasMonth); }
        }

        /// <summary>
        /// Gives the month to every date that has none yet.
        /// </summary>
        public void ApplyMonth(int month)
        {
            foreach (var d in Dates.Where(d => !d.HasMonth)) {
                d.Month = month;
            }
        }

        public bool CanApplyYear
        {
            get { return Dates.Any(d => !d.HasYear); }
        }

        public void ApplyYear(int year)
        {
            foreach (var d in Dates.Where(d => !d.HasYear)) {
                d.Year = year;
            }
        }

        public void ApplyCurrentYear()
        {
            ApplyYear(DateTime.Today.Year);
        }

        /// <summary>
        /// True when there is at least one item, every item is valid and every date is complete.
        /// </summary>
        public bool IsValid
        {
            get { return Items.Any() && Items.All(r => r.IsValid) && Dates.All(d => d.Date != null); }
        }

        public static ActivityCalendar FromEntities(IEnumerable<IActivityCalendarItem> calendarItems)
        {
            var calendar = new ActivityCalendar();
            foreach (var item in calendarItems) {
                calendar.Items.Add(new DateRange(item.Type, ToDateItem(item.DateFrom), ToDateItem(item.DateTo)));
            }
            return calendar;
        }

        private static DateItem ToDateItem(DateTime? date)
        {
            return date == null ? null : new DateItem(date.Value.Day, date.Value.Month, date.Value.Year);
        }

        /// <summary>
        /// Russian text such as "5 марта, с 10 по 12 апреля 2024": the year is written once when
        /// every date shares it, and a range within one month names the month once.
        /// </summary>
        public override string ToString()
        {
            var years = Items.Select(ActivityCalendarItemHelper.GetYear).Distinct().ToList();
            bool oneYear = years.Count == 1 && years[0] != 0;

            var parts = new List<string>();
            foreach (var range in Items) {
                bool sameMonth = range.From != null && range.To != null && ActivityCalendarItemHelper.GetMonth(range) != 0
                                 && ActivityCalendarItemHelper.GetYear(range) != 0;
                string text;
                if (range.Type == ActivityCalendarItemType.SingleDate) {
                    text = DateToString(range.From, !oneYear);
                } else {
                    text = "";
                    if (range.From != null) {
                        text += "с " + (sameMonth ? range.From.Day.ToString() : DateToString(range.From, !oneYear));
                    }
                    if (range.To != null) {
                        text += (text.Length > 0 ? " " : "") + "по " + DateToString(range.To, !oneYear);
                    }
                    if (range.Type == ActivityCalendarItemType.EveryDay) {
                        text = "ежедневно " + text;
                    }
                }
                parts.Add(text);
            }
            string result = string.Join(", ", parts);
            if (oneYear) {
                result += " " + years[0];
            }
            return result;
        }

        private static string DateToString(DateItem date, bool withYear)
        {
            string text = date.Day.ToString();
            if (date.HasMonth) {
                text += " " + DateHelper.GetMonthNameGenitive(date.Month);
            }
            if (withYear && date.HasYear) {
                text += " " + date.Year;
            }
            return text;
        }
    }
}
