/*
 * One-way WPF binding converter from a native map point to lon/lat through
 * Projection.NativeToLonlat.
 */
using System;
using System.Windows.Data;
using Brabenex.Geom;

namespace Brabenex.ViewModel.Map
{
    public class NativeToLonlatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Point)
            {
                var lonlat = Projection.NativeToLonlat((Point) value);

                // With a parameter, "lon" returns X, "lat" returns Y and any other text returns
                // null; with no parameter the whole converted point is returned.
                if (parameter != null)
                {
                    var str = parameter.ToString();
                    if (str == "lon")
                        return lonlat.X;
                    if (str == "lat")
                        return lonlat.Y;

                    return null;
                }

                return lonlat;
            }

            // Any value that is not a Point, null included, throws instead of returning a
            // fallback.
            throw new ArgumentException("NativeToLonlatConverter: source value must be of type Geom.Point");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
