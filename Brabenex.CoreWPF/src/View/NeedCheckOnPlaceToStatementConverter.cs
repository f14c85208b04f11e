using Brabenex.Model.Data.Entities;

namespace Brabenex.View
{
	/// <summary>
	/// Turns an on-site check status into a sentence for display.
	/// </summary>
	public class NeedCheckOnPlaceToStatementConverter : OneWayConverter<NeedCheckOnPlace, string>
	{
		/// <summary>
		/// Выполняет конвертирование для OneWay binding.
		/// </summary>
		/// <param name="source">Исходные данные.</param>
		/// <param name="parameter">Параметры конвертера.</param>
		/// <returns>Результат конвертации.</returns>
		public override string OnConvert(NeedCheckOnPlace source, string parameter)
		{
			switch (source)
			{
				case NeedCheckOnPlace.Yes: return "Желательна проверка на месте";
				case NeedCheckOnPlace.Required: return "Требуется проверка на месте";
				case NeedCheckOnPlace.Processing: return "Проверка на месте осуществляется";
				// Any other value, including the no-check state, yields null so the bound text
				// shows nothing.
				default: return null;
			}
		}
	}
}
