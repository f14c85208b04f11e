/*
 * Turns month numbers and dates into Russian text, with the month name in the genitive case so
 * that it reads correctly after a day number.
 */
using System;

namespace Brabenex.Model.Data
{
    public class DateHelper
    {
        public static string GetMonthNameGenitive(int month)
        {
            switch (month) {
                case 1: return "января";
                case 2: return "февраля";
                case 3: return "марта";
                case 4: return "апреля";
                case 5: return "мая";
                case 6: return "июня";
                case 7: return "июля";
                case 8: return "августа";
                case 9: return "сентября";
                case 10: return "октября";
                case 11: return "ноября";
                case 12: return "декабря";
                // Only 1 to 12 have names; GetDescriptiveDate never reaches this, because
                // DateTime.Month is always in that range.
                default: throw new ArgumentOutOfRangeException("month");
            }
        }

        public static string GetDescriptiveDate(DateTime date)
        {
            // Day, month name and year are joined by single spaces, so day 5 of month 3 comes out
            // as "5 марта" followed by the year.
            return string.Format("{0} {1} {2}", date.Day, GetMonthNameGenitive(date.Month), date.Year);
        }
    }
}
