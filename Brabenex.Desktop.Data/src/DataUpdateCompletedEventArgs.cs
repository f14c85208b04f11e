using System.ComponentModel;

namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Предоставляет данные для событий, связанных с компонентом
    /// <see cref="DataUpdater"/>, результат обработки которого можно представить 
    /// как <see cref="DataUpdateResultType"/>.
    /// </summary>
    public class DataUpdateCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Получает тип результата обновления.
        /// </summary>
        /// <value>Тип результата обновления.</value>
        public DataUpdateResultType ResultType { get; private set; }

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// <see cref="DataUpdateCompletedEventArgs"/>.
        /// </summary>
        /// <param name="resultType">Тип результата обновления.</param>
        public DataUpdateCompletedEventArgs(DataUpdateResultType resultType) :
            base(null, resultType == DataUpdateResultType.Canceled, null)
        {
            // Cancelled is true only for Canceled, and Error is always null, so any other failure
            // shows up only through ResultType.
            ResultType = resultType;
        }
    }
}
