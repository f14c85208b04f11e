namespace Brabenex.View
{
	public class ToStringConverter : OneWayConverter<object, string>
	{
		/// <summary>
		/// Выполняет конвертирование для OneWay binding.
		/// </summary>
		/// <param name="source">Исходные данные.</param>
		/// <param name="parameter">Параметры конвертера.</param>
		/// <value>Результат конвертации.</value>
		public override string OnConvert(object source, string parameter)
		{
			// Throws on a null source.
			return source.ToString();
		}
	}
}
