using System;
using System.Globalization;
using System.Windows.Data;

namespace Brabenex.View
{
	/// <summary>
	/// Базовый конвертер для OneWay binding: обратное преобразование не поддерживается.
	/// </summary>
	public abstract class OneWayConverter<TSource, TTarget> : IValueConverter
	{
		/// <summary>
		/// Выполняет конвертирование для OneWay binding.
		/// </summary>
		public abstract TTarget OnConvert(TSource source, string parameter);

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return OnConvert((TSource)value, parameter as string);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
