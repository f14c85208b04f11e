/*
 * Turns a public transport route into a departure label naming the stop of its route stop with
 * Index 1, or null when the route has no departure time; ConvertBack always returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Converters;
using System.Linq;
using Brabenex.Model.Data.Entities;

namespace Brabenex.View
{
	public class PTRouteToDepartureTimeLabelConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var route = (IPTRoute)value;
			if (!string.IsNullOrEmpty(route.DepartureTime))
				return "Время отправления от ост. \"" +
					route.RouteStops.FirstOrDefault(rs => rs.Index == 1).Stop.Name +
					"\"";
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion
	}
}
