/*
 * Formats a distance in metres for the ruler: zero or negative gives "0", under 1000 gives whole
 * metres, and larger values give kilometres with fewer decimals as the number grows.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Brabenex.View.Map
{
  public class RulerDistanceConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var d = (double)value;

      if (d <= 0)
        return "0";

      if (d < 1000)
        return Math.Round(d).ToString() + " м";

      d = d/1000;

      // Decimals are 2 minus the integer part of log10, with a minimum of 0: 1.234 gives 1.23,
      // 12.34 gives 12.3, and 123.4 gives 123 km.
      return Math.Round(d, Math.Max(0, 2 - (int)Math.Log10(d))) + " км";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
