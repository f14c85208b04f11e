namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Описывает настройки для сервера обновлять.
    /// </summary>
    public class UpdateServerSettings
    {
        /// <summary>
        /// Адрес сервера.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Определяет, выполнять ли обновления через
        /// этот сервер или нет.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Указывает, что сервер находится в сети Интернет.
        /// </summary>
        public bool IsOverInternet { get; set; } = true;
    }
}
