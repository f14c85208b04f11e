namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Тип результата обновления данных.
    /// </summary>
    public enum DataUpdateResultType
    {
        /// <summary>
        /// Обновление не назначено.
        /// </summary>
        NotConfigured = 0,

        /// <summary>
        /// Обновление не требуется.
        /// </summary>
        NotNeeded, 

        /// <summary>
        /// Требуется обновление версии программы.
        /// </summary>
        NeedNewSWVersion, 

        /// <summary>
        /// Обновление выполнено успешно.
        /// </summary>
        Success, 

        /// <summary>
        /// Обновление прервано.
        /// </summary>
        Canceled, 

        /// <summary>
        /// Ошибка при обновлении.
        /// </summary>
        Error
    }
}
