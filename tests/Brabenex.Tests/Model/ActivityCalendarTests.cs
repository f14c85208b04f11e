/*
 * Exercises the activity calendar: ActivityCalendarParser.TryParse turns Russian date text into
 * typed items with date bounds, ActivityCalendar.FromEntities(...).ToString() writes items back as
 * text, and ActivityHelper checks an activity's dates against a period or describes them relative
 * to today. Tests that omit the year or count days from today read DateTime.Today, so their
 * expected values are built from it rather than fixed.
 */
using System;
using System.Linq;
using Brabenex.Model;
using Brabenex.Model.Data.Entities;
using Xunit;

namespace Brabenex.Tests.Model
{
    public class ActivityCalendarTests
    {
        [Fact]
        public void SingleDateAndMonthAppliedToSeveralDays()
        {
            // '5 марта 2030' is 5 March 2030; the second spelling checks that a capitalised month
            // name parses the same way.
            var single = ActivityCalendarParser.TryParse("5 марта 2030");
            var range = Assert.Single(single.Items);
            Assert.Equal(ActivityCalendarItemType.SingleDate, range.Type);
            Assert.Equal(new DateTime(2030, 3, 5), range.DateFrom);
            Assert.Equal(new DateTime(2030, 3, 5), Assert.Single(ActivityCalendarParser.TryParse("5 Марта 2030").Items).DateFrom);

            // A comma list of days sharing one month and year gives one item per day, in text
            // order.
            var several = ActivityCalendarParser.TryParse("5, 6 апреля 2030");
            Assert.Equal(new[] { new DateTime(2030, 4, 5), new DateTime(2030, 4, 6) }, several.Items.Select(i => i.DateFrom.Value));
        }

        [Fact]
        public void RangesTakeTheirTypeFromPrefixOrDivider()
        {
            // 'с … по' (from … to) makes a ContinuedDateRange, and a dash in place of 'по' gives
            // the same end date.
            var continued = Assert.Single(ActivityCalendarParser.TryParse("с 5 по 10 марта 2030").Items);
            Assert.Equal(ActivityCalendarItemType.ContinuedDateRange, continued.Type);
            Assert.Equal(new DateTime(2030, 3, 5), continued.DateFrom);
            Assert.Equal(new DateTime(2030, 3, 10), continued.DateTo);
            var dashed = Assert.Single(ActivityCalendarParser.TryParse("с 5 - 10 марта 2030").Items);
            Assert.Equal(new DateTime(2030, 3, 10), dashed.DateTo);

            // The ellipsis divider makes an EveryDay range, here from 1 to 5 June.
            var everyDay = Assert.Single(ActivityCalendarParser.TryParse("1...5.06.2030").Items);
            Assert.Equal(ActivityCalendarItemType.EveryDay, everyDay.Type);
            Assert.Equal(new DateTime(2030, 6, 1), everyDay.DateFrom);
            Assert.Equal(new DateTime(2030, 6, 5), everyDay.DateTo);
        }

        [Fact]
        public void RangeWithoutStartIsWithinAPeriodBeforeItsEnd()
        {
            // A range whose start is null is open backward, so 1 March, before its 10 March end,
            // falls within it and 11 March does not.
            var activity = new Brabenex.Model.Data.Entities.SampleData.Activity {
                CalendarItems = new[] { new ActivityCalendar.DateRange(ActivityCalendarItemType.ContinuedDateRange, null, new ActivityCalendar.DateItem(10, 3, 2030)) }
            };
            Assert.True(ActivityHelper.IsWithinDatePeriod(activity, new DateTime(2030, 3, 1), new DateTime(2030, 3, 1)));
            Assert.False(ActivityHelper.IsWithinDatePeriod(activity, new DateTime(2030, 3, 11), new DateTime(2030, 3, 11)));
        }

        [Fact]
        public void MissingYearIsTheCurrentOne()
        {
            var item = Assert.Single(ActivityCalendarParser.TryParse("12.07").Items);
            Assert.Equal(new DateTime(DateTime.Today.Year, 7, 12), item.DateFrom);
        }

        /// <summary>
        /// Each case yields null rather than an exception: an impossible day, two months and no
        /// year, an end before its start, and a word that is not a date.
        /// </summary>
        [Theory]
        [InlineData("31 февраля 2030")]
        [InlineData("5 марта апреля")]
        [InlineData("с 10 по 5 марта 2030")]
        [InlineData("завтра")]
        public void InvalidTextGivesNull(string text)
        {
            Assert.Null(ActivityCalendarParser.TryParse(text));
        }

        [Fact]
        public void CalendarTextNamesTheSharedYearOnce()
        {
            // Both items fall in 2030, so the year is written once, after the last item; in the
            // second case the range crosses years, so each end keeps its own year.
            var parsed = ActivityCalendarParser.TryParse("5 марта 2030, с 10 по 12 апреля 2030");
            var text = ActivityCalendar.FromEntities(parsed.Items).ToString();
            Assert.Equal("5 марта, с 10 по 12 апреля 2030", text);

            var everyDay = ActivityCalendar.FromEntities(ActivityCalendarParser.TryParse("ежедневно с 30.12.2030 по 2.01.2031").Items);
            Assert.Equal("ежедневно с 30 декабря 2030 по 2 января 2031", everyDay.ToString());
        }

        [Fact]
        public void DateTextCountsDaysFromToday()
        {
            // Ten days ahead, about 1.43 weeks, is written as 1.5 weeks; the comma swap lets the
            // check pass whichever decimal separator the culture uses.
            Assert.Equal("завтра", DateText(DateTime.Today.AddDays(1)));
            Assert.Equal("через 1.5 недели", DateText(DateTime.Today.AddDays(10)).Replace(',', '.'));
            var past = DateTime.Today.AddDays(-60);
            Assert.Equal("проходило " + past.Day + " " + Brabenex.Model.Data.DateHelper.GetMonthNameGenitive(past.Month), DateText(past));
        }

        /// <summary>
        /// Wraps one date in a single-date activity so GetDateTextHelper can be checked for any
        /// day.
        /// </summary>
        private static string DateText(DateTime date)
        {
            var activity = new Brabenex.Model.Data.Entities.SampleData.Activity {
                CalendarItems = new[] { new ActivityCalendar.DateRange(new ActivityCalendar.DateItem(date.Day, date.Month, date.Year)) }
            };
            return ActivityHelper.GetDateTextHelper(activity);
        }
    }
}
