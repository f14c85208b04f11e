using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Brabenex.View
{
	public class BooleanToVisibilityConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The parameter is matched by substring, so "inverse hideMode" sets both flags.
			bool isInverse = false, isHideMode = false;
			// get mode from parameter (could contain inverse, hideMode or both)
			if (parameter != null)
			{
				string parString = parameter.ToString();
				if (parString.Contains("hideMode")) isHideMode = true;
				if (parString.Contains("inverse")) isInverse = true;
			}
			// define result, try different value types
			bool result;
			// Null, false, empty string, zero number and empty collection count as false; any
			// other object counts as true.
			if (value == null)
				result = false;
			else if (value is bool)
				result = (bool)value;
			else if (value is bool?)
			{
				bool? val = (bool?)value;
				result = val.HasValue ? val.Value : false;
			}
			else if (value is string)
				result = string.IsNullOrEmpty((string)value) ? false : true;
			else if (value is int)
				result = ((int)value == 0) ? false : true;
			else if (value is double)
				result = ((double)value == 0) ? false : true;
			else if (value is IEnumerable)
				result = ((IEnumerable)value).Cast<object>().Any() ? true : false;
			// value is a reference so it's true
			else result = true;

			// inverse if it's needed
			if (isInverse) result = !result;

			// return value depends on targetType
			if (targetType == typeof(Visibility))
				return result ? Visibility.Visible :
									isHideMode ? Visibility.Hidden : Visibility.Collapsed;
			else // targetType is bool
				return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
