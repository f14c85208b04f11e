namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Состояние перебора серверов.
    /// </summary>
    public enum DataUpdaterProgressState
    {
        /// <summary>
        /// Загрузка файла с информацией об обновлениях.
        /// </summary>
        DownloadingIndex,

        /// <summary>
        /// Проверка наличия обновлений.
        /// </summary>
        CheckingUpdates,

        /// <summary>
        /// Загрузка пакетов обновлений.
        /// </summary>
        DownloadingPackages
    }
}
