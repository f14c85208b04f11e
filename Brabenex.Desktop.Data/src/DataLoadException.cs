using System;

namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Исключение, возбуждаемое при ошибках в процессе
    /// загрузки и инициализации данных.
    /// </summary>
    public class DataLoadException : Exception
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// <see cref="DataLoadException"/>.
        /// </summary>
        /// <param name="internalMsg">Внутреннее сообщение об ошибке.</param>
        public DataLoadException(String internalMsg)
            : base(internalMsg)
        {
        }
    }
}
