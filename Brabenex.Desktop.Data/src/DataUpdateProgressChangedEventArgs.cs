using System.ComponentModel;

namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Предоставляет данные для события <see cref="DataUpdater.ProgressChanged"/>.
    /// </summary>
    public class DataUpdateProgressChangedEventArgs : ProgressChangedEventArgs
    {
        /// <summary>
        /// Получает состояние процесса обновления данных.
        /// </summary>
        public DataUpdaterProgressState State { get; private set; }

        /// <summary>
        /// Текущий сервер.
        /// </summary>
        public UpdateServerSettings CurrentServer { get; private set; }

        /// <summary>
        /// Инициализирует новый экземпляр класса 
        /// <see cref="DataUpdateProgressChangedEventArgs"/>.
        /// </summary>
        /// <param name="state">Состояние процесса обновления данных.</param>
        /// <param name="currentServer">Текущий сервер.</param>
        /// <param name="downloadSize">Размер всех файлов обновления.</param>
        /// <param name="progressPercentage">Прогресс обновления данных.</param>
        public DataUpdateProgressChangedEventArgs(
            DataUpdaterProgressState state,
            UpdateServerSettings currentServer,
            int downloadSize,
            int progressPercentage) :
            base(progressPercentage, null)
        {
            // The base receives progressPercentage unchanged and a null user state. DownloadSize
            // is the total size of all update files, not an amount of progress, and it stays fixed
            // for the whole download. All three setters are private, so the values never change
            // after construction.
            State = state;
            CurrentServer = currentServer;
            DownloadSize = downloadSize;
        }

        /// <summary>
        /// Размер данных, которые скачиваются с сервера.
        /// </summary>
        public int DownloadSize { get; private set; }
    }
}
