/*
 * Parses free-form schedule text written in Russian into an ActivityCalendar, or yields null when
 * any part cannot be read. The text can list days, ranges of days, month names and years. The
 * constructor trims the input and runs the private TryParse loop, which walks the string with one
 * cursor, index. Each TryParse* helper anchors its regex at that cursor and advances it only on a
 * match, so the helpers are tried in a fixed order and a failed helper consumes nothing. Month and
 * year words are applied to the items already collected, and ApplyCurrentYear runs at the end if
 * the calendar can still take a year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model
{
    public class ActivityCalendarParser
    {
        #region Public Methods and Operators

        /// <summary>
        /// Returns the parsed calendar, or null for null, empty, whitespace-only or unreadable
        /// input.
        /// </summary>
        public static ActivityCalendar TryParse(string input)
        {
            return new ActivityCalendarParser(input).Result;
        }

        public static bool IsValid(string input)
        {
            return TryParse(input) != null;
        }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Null or empty input leaves Result null without parsing. Other input is trimmed first, so
        /// whitespace-only text reaches TryParse as an empty string and also gives null.
        /// </summary>
        public ActivityCalendarParser(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                this.Result = null;
            }
            else
            {
                this.input = input.Trim();
                this.Result = this.TryParse();
            }
        }

        #endregion

        #region Public Properties

        public ActivityCalendar Result { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the separator between two dates: a hyphen or en dash means a continuous range
        /// (1-5), while two or three dots (1..5, 1...5) mean every day of the span. Group 2 is the
        /// inner alternation because TryParsePattern wraps every pattern in an extra group.
        /// </summary>
        private System.Nullable<ActivityCalendarItemType> TryParseRangeDivider()
        {
            Match match = this.TryParsePattern(@"\s*(\.\.\.?|\-|\u2013)\s*");
            if (match.Success)
            {
                if (match.Groups[2].Value == "-" || match.Groups[2].Value == "–")
                {
                    return ActivityCalendarItemType.ContinuedDateRange;
                }

                return ActivityCalendarItemType.EveryDay;
            }

            return null;
        }

        /// <summary>
        /// Reads D, D.MM or D.MM.YY(YY), leaving month and year at 0 when they are absent. Groups
        /// are shifted by the wrapping group: 2 is the day, 4 the month, 6 the year. Two-digit
        /// years get 2000 added, so 5.03.21 gives day 5, month 3, year 2021, the same as 5.03.2021.
        /// Range checks are left to DateItem.IsValid, which the caller tests.
        /// </summary>
        private ActivityCalendar.DateItem TryParseDateItem(bool eatMonthName = true, bool eatYear = true)
        {
            Match match = this.TryParsePattern(@"\s*\b(\d?\d)(\.(\d\d)(\.((\d\d)?\d\d))?)?\b\s*");
            if (match.Success)
            {
                int day = int.Parse(match.Groups[2].Value);
                int month = 0;
                int year = 0;
                if (match.Groups[3].Success)
                {
                    month = int.Parse(match.Groups[4].Value);
                }
                if (match.Groups[5].Success)
                {
                    year = int.Parse(match.Groups[6].Value);
                    if (year < 100)
                    {
                        year += 2000;
                    }
                }
                return new ActivityCalendar.DateItem(day, month, year);
            }
            return null;
        }

        /// <summary>
        /// Each pass reads one entry: an optional prefix, a first date, a divider or closing word,
        /// a second date, then an optional month name, year and comma or semicolon. Any malformed
        /// piece returns null for the whole input rather than being skipped. Example: "с 5 по 10
        /// мая" gives prefix ContinuedDateRange, date 5, closing word, date 10, one
        /// ContinuedDateRange item, then month 5 applied.
        /// </summary>
        private ActivityCalendar TryParse()
        {
            if (this.input.Length == 0)
            {
                return null;
            }

            ActivityCalendar result = new ActivityCalendar();

            while (true)
            {
                System.Nullable<ActivityCalendarItemType> rangePrefix1 = this.TryParseRangePrefix1();
                ActivityCalendar.DateItem dateItem1 = this.TryParseDateItem();
                if (dateItem1 != null && !dateItem1.IsValid)
                {
                    return null;
                }

                bool rangePrefix2 = false;
                System.Nullable<ActivityCalendarItemType> rangeDivider;
                // With a prefix, the range kind comes from the prefix and a closing word may
                // follow. Without one, a plain divider decides the kind.
                if (!rangePrefix1.HasValue)
                {
                    rangeDivider = this.TryParseRangeDivider();
                }
                else
                {
                    rangePrefix2 = this.TryParseRangePrefix2();
                    rangeDivider = rangePrefix1;
                }

                // Nothing readable at the cursor ends the loop; whatever is left must be
                // whitespace, or the input is rejected below.
                if (!rangeDivider.HasValue && dateItem1 == null)
                {
                    break;
                }

                ActivityCalendar.DateItem dateItem2 = this.TryParseDateItem(dateItem1 != null ? dateItem1.HasMonth : true, dateItem1 != null ? dateItem1.HasYear : true);
                // A closing word promises a second date, so its absence rejects the input.
                if (rangePrefix2 && dateItem2 == null)
                {
                    return null;
                }
                if (dateItem2 != null && !dateItem2.IsValid)
                {
                    return null;
                }
                if (dateItem1 == null && dateItem2 == null)
                {
                    return null;
                }

                // Two dates with nothing between them, as in "5 7", are rejected; listing single
                // days needs a comma or semicolon.
                if (dateItem1 != null && dateItem2 != null && !rangeDivider.HasValue)
                {
                    return null;
                }

                ActivityCalendar.DateRange dateRange = null;
                // A lone date with no divider becomes a one-day range. Every other case, including
                // a prefixed range with only its first date, goes through the typed constructor
                // and is judged by DateRange.IsValid.
                if (dateItem1 != null && dateItem2 == null && !rangeDivider.HasValue)
                {
                    dateRange = new ActivityCalendar.DateRange(dateItem1);
                }
                else
                {
                    dateRange = new ActivityCalendar.DateRange(rangeDivider.Value, dateItem1, dateItem2);
                }
                if (!dateRange.IsValid)
                {
                    return null;
                }

                result.Items.Add(dateRange);

                // A month word after an entry is applied through the calendar. If CanApplyMonth
                // refuses it, the whole input is rejected.
                System.Nullable<int> month = this.TryParseMonth();
                if (month.HasValue)
                {
                    if (!result.CanApplyMonth)
                    {
                        return null;
                    }
                    result.ApplyMonth(month.Value);
                }

                // Only four-digit years 2000–2099 are read; a refusal by CanApplyYear rejects the
                // input.
                System.Nullable<int> year = this.TryParseYear();
                if (year.HasValue)
                {
                    if (!result.CanApplyYear)
                    {
                        return null;
                    }
                    result.ApplyYear(year.Value);
                }

                // The separator is optional and its result is ignored; without one, the next pass
                // starts right at the cursor.
                this.TryParsePattern(@"\s*(,|;)\s*");
            }

            // Trailing text that no helper consumed makes the input invalid.
            if (!this.TryParsePattern(@"\s*$").Success)
            {
                return null;
            }

            // If CanApplyYear still holds after all explicit years, the current year is applied,
            // and the final IsValid check decides the result.
            if (result.CanApplyYear)
            {
                result.ApplyCurrentYear();
            }

            if (result.IsValid)
            {
                return result;
            }

            return null;
        }

        private System.Nullable<ActivityCalendarItemType> TryParseRangePrefix1()
        {
            // Matches an optional daily phrase, optional period or starting words, and a required
            // from-word. Group 2 succeeds only when the daily phrase is present, which selects
            // EveryDay; otherwise the range is ContinuedDateRange.
            Match match = this.TryParsePattern(@"\s*\b((ежедн(е(в(но?)?)?)?|каждый день)(\s+|,\s*))?(в период\s+)?(начиная\s+)?(с|c|от)\b\s*");
            if (match.Success)
            {
                if (match.Groups[2].Success)
                {
                    return ActivityCalendarItemType.EveryDay;
                }
                else
                {
                    return ActivityCalendarItemType.ContinuedDateRange;
                }
            }
            return null;
        }

        /// <summary>
        /// Consumes a closing word or dash after a prefixed first date; the caller needs only
        /// whether it succeeded.
        /// </summary>
        private bool TryParseRangePrefix2()
        {
            return this.TryParsePattern(@"\s*(\b(до|по)\b|-|\u2013)\s*").Success;
        }

        private System.Nullable<int> TryParseMonth()
        {
            // Accepts month names from three letters up to the full word in either grammatical
            // form, ignoring case. The first three letters of the match select the number 1–12,
            // and an unlisted prefix throws.
            Match match = this.TryParsePattern(@"\s*\b(янв(а(р(я|ь)?)?)?|фев(р(а(л(я|ь)?)?)?)?|мар(та?)?|апр(е(л(я|ь)?)?)?|ма(я|й)|июн(я|ь)?|июл(я|ь)?|авг(у(с(та??)?)?)?|сен(т(я(б(р(я|ь)?)?)?)?)?|окт(я(б(р(ь|я)?)?)?)?|ноя(б(р(я|ь)?)?)?|дек(а(б(р(я|ь)?)?)?)?)\b\s*");
            if (match.Success)
            {
                switch (match.Groups[1].Value.Substring(0, 3).ToLowerInvariant())
                {
                    case "янв":
                        return 1;

                    case "фев":
                        return 2;

                    case "мар":
                        return 3;

                    case "апр":
                        return 4;

                    case "мая":
                    case "май":
                        return 5;

                    case "июн":
                        return 6;

                    case "июл":
                        return 7;

                    case "авг":
                        return 8;

                    case "сен":
                        return 9;

                    case "окт":
                        return 10;

                    case "ноя":
                        return 11;

                    case "дек":
                        return 12;

                    default:
                        throw new Exception("Wrong month name parsed");
                }
            }

            return null;
        }

        private System.Nullable<int> TryParseYear()
        {
            // Has no leading \s*, since the date or month pattern before it has already eaten the
            // whitespace; \b keeps 2021 from matching inside a longer number.
            Match match = this.TryParsePattern(@"\b20\d\d\b");
            if (match.Success)
            {
                return int.Parse(match.Value);
            }
            return null;
        }

        private void ForgetIndex()
        {
            this.indexStack.Pop();
        }

        private void RestoreIndex()
        {
            this.index = this.indexStack.Pop();
        }

        /// <summary>
        /// Anchors the pattern at the cursor by prefixing ^ and wrapping it in a group, which
        /// shifts every inner group number by one. A new Regex is built on each call. On success
        /// the cursor moves past the match; on failure it stays put.
        /// </summary>
        private Match TryParsePattern(string pattern, RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline)
        {
            Regex regex = new Regex(@"^(" + pattern + ")", options);
            Match match = regex.Match(input.Substring(this.index));

            if (match.Success)
            {
                this.index += match.Length;
            }
            return match;
        }

        /// <summary>
        /// Saves the cursor for backtracking. Each StoreIndex must be paired with exactly one
        /// RestoreIndex, which rewinds, or ForgetIndex, which keeps the progress, or the stack
        /// drifts.
        /// </summary>
        private void StoreIndex()
        {
            this.indexStack.Push(this.index);
        }

        /// <summary>
        /// Reads items separated by a pattern, rewinding any separator that is not followed by an
        /// item. With certainQuantity the count must match exactly; without it an empty list fails.
        /// Either failure rewinds to the start and returns null.
        /// </summary>
        private List<T> TryParseSeparatedItems<T>(Func<T> parseMethod, string separatorPattern, int? certainQuantity = null) where T : class
        {
            this.StoreIndex();
            List<T> items = new List<T>();
            T item = parseMethod();
            if (item != null)
            {
                items.Add(item);
                while (item != null)
                {
                    item = null;
                    this.StoreIndex();
                    if (this.TryParsePattern(separatorPattern).Success)
                    {
                        item = parseMethod();
                        if (item != null)
                        {
                            items.Add(item);
                        }
                    }

                    if (item != null)
                    {
                        this.ForgetIndex();
                    }
                    else
                    {
                        this.RestoreIndex();
                    }
                }
            }

            if (certainQuantity.HasValue || !items.Any())
            {
                if (items.Count != certainQuantity)
                {
                    this.RestoreIndex();
                    return null;
                }
            }

            this.ForgetIndex();
            return items;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Trimmed text, set only for non-empty input.
        /// </summary>
        private string input;

        /// <summary>
        /// Cursor into input; every helper reads from here.
        /// </summary>
        private int index;

        private Stack<int> indexStack = new Stack<int>();

        #endregion
    }
}
