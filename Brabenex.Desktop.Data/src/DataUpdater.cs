/*
 * Runs a data update in the background and reports back on the caller's context. UpdateAsync
 * copies the local database state and the enabled servers into fields, then starts
 * UpdaterThreadStart through a delegate's BeginInvoke. The worker tries the servers in order: it
 * fetches the update index, compares versions, selects the packs and the building sort index that
 * are missing locally, downloads each into memory, checks its size and MD5 hash, and only then
 * writes it to disk. Progress and completion are posted through the AsyncOperation created in
 * UpdateAsync. isRunning blocks a second UpdateAsync until completion has been delivered, and
 * cancellationPending is polled between steps and after every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Brabenex.Data.Packaging;
using Brabenex.Diagnostics;

namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Представляет методы и свойства менеджера,
    /// управляющего обновлением данных в клиентском приложении-навигаторе.
    /// </summary>
    public class DataUpdater : IDataUpdater
    {
        /// <summary>
        /// Chunk size for each Read from a response stream; every chunk read produces one progress
        /// report.
        /// </summary>
        const int TransferBufferSize = 4096;

        /// <summary>
        /// Shared by all instances of the class and used only in DownloadPack to hash downloaded
        /// data before comparing it with the hash from the index.
        /// </summary>
        static readonly MD5 md5 = MD5.Create();

        readonly IUpdaterService updaterService;
        readonly ILogger logger;

        /// <summary>
        /// Bound to UpdaterThreadStart and started with BeginInvoke in UpdateAsync, so the whole
        /// update runs off the calling thread.
        /// </summary>
        readonly UpdaterThreadStartDelegate threadStart;
        readonly SendOrPostCallback operationCompleted;
        readonly SendOrPostCallback progressReporter;

        /// <summary>
        /// Set in UpdateAsync and cleared only in AsyncOperationCompleted, so the busy state lasts
        /// until the completion callback has actually run.
        /// </summary>
        bool isRunning;
        /// <summary>
        /// Written by CancelAsync and read by the worker, which checks it after each network step
        /// and each chunk read.
        /// </summary>
        bool cancellationPending;
        /// <summary>
        /// Created anew for each run; it stays null before the first run, and ReportProgress then
        /// calls the handler directly.
        /// </summary>
        AsyncOperation asyncOperation;

        /// <summary>
        /// These fields hold the arguments of the current run and are read by the worker thread for
        /// its whole duration.
        /// </summary>
        string appVersion;
        int snapshotId;
        int currentUpdateNo;
        string updPacksPath;
        List<UpdateServerSettings> servers;


        /// <summary>
        /// Возникает при завершении обновления данных.
        /// </summary>
        public event EventHandler<DataUpdateCompletedEventArgs> UpdateCompleted;

        /// <summary>
        /// Возникает при изменении прогресса.
        /// </summary>
        public event EventHandler<DataUpdateProgressChangedEventArgs> ProgressChanged;


        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// <see cref="DataUpdater"/>.
        /// </summary>
        /// <param name="updaterService">Служба получения обновлений.</param>
        /// <param name="logger">Бработчик исключений и журнализации событий.</param>
        public DataUpdater(IUpdaterService updaterService, ILogger logger)
        {
            threadStart = new UpdaterThreadStartDelegate(this.UpdaterThreadStart);
            operationCompleted = new SendOrPostCallback(AsyncOperationCompleted);
            progressReporter = new SendOrPostCallback(ProgressReporter);

            this.updaterService = updaterService;
            this.logger = logger;
        }

        /// <summary>
        /// Запускает обновление данных.
        /// </summary>
        /// <param name="appVersion">Версия приложения.</param>
        /// <param name="dbInfo">Информация о локальной базе данных.</param>
        /// <param name="serversToUse">Сервера для обновления.</param>
        public void UpdateAsync(string appVersion, ILocalDatabaseInfo dbInfo, IEnumerable<UpdateServerSettings> serversToUse)
        {
            if (isRunning)
                throw new InvalidOperationException("DataUpdater is busy");

            this.appVersion = appVersion;
            this.snapshotId = dbInfo.SnapshotId;
            this.currentUpdateNo = dbInfo.UpdateNo;
            this.updPacksPath = dbInfo.UpdPacksPath;
            // ToList fixes the server list at call time. If no server is enabled, the worker loop
            // does nothing and the run ends as Error.
            this.servers = serversToUse.Where(s => s.IsEnabled).ToList();

            isRunning = true;
            cancellationPending = false;

            // CreateOperation captures the current synchronization context, so progress and
            // completion handlers run on that context when the caller has one.
            asyncOperation = AsyncOperationManager.CreateOperation(null);

            threadStart.BeginInvoke(this, null, null);
        }

        /// <summary>
        /// Отменяет обновление данных.
        /// </summary>
        public void CancelAsync()
        {
            // Only raises the flag. Once the worker sees it, the run ends as Canceled whatever
            // outcome had already been recorded.
            cancellationPending = true;
        }

        /// <summary>
        /// Проверяет, выполняется ли обновление данных.
        /// </summary>
        public bool IsBusy
        {
            get { return isRunning; }
        }

        #region Event raisers

        void AsyncOperationCompleted(object arg)
        {
            // Both flags are cleared before UpdateCompleted is raised, so a handler may start a
            // new update.
            isRunning = false;
            cancellationPending = false;

            if (UpdateCompleted != null)
                UpdateCompleted(this, (DataUpdateCompletedEventArgs)arg);
        }

        void ProgressReporter(object arg)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, (DataUpdateProgressChangedEventArgs)arg);
        }

        #endregion

        delegate void UpdaterThreadStartDelegate(object argument);
        #region Worker thread code

        void UpdaterThreadStart(object argument)
        {
            // Stays null only if no server produced an outcome; in that case it becomes Error when
            // completion is posted.
            DataUpdateResultType? resultType = null;
            try
            {
                logger.Debug("Обновление данных начато, текущий снимок - {0}", snapshotId);

                // A break ends the whole run with a final outcome, and a continue moves on to the
                // next server after a failure. When every server fails, the last server's Error
                // remains.
                foreach (var server in servers)
                {
                    try
                    {
                        logger.Log(LogMessageType.Info, "Попытка обновления с {0}", server.Url);

                        // Получим информацию об обновлениях
                        ReportProgress(DataUpdaterProgressState.DownloadingIndex, server, 0, 0);
                        var updInfo = updaterService.GetUpdatesInfo(server.Url);
                        logger.Debug("С сервера {0} загружена информация об обновлениях", server.Url);

                        if (cancellationPending)
                            break;

                        // Проверим, что существует новая версия продукта
                        ReportProgress(DataUpdaterProgressState.CheckingUpdates, server, 0, 0);

                        // Version throws on a malformed string; the outer catch handles it, which
                        // ends the run as Error without trying further servers. For example, app
                        // "2.1" against installer "2.2" compares below zero, so the result is
                        // NeedNewSWVersion.
                        var currentVersion = new Version(appVersion);
                        var lastInstallerVersion = new Version(updInfo.LastInstallerVersion);
                        if (currentVersion.CompareTo(lastInstallerVersion) < 0)
                        {
                            logger.Debug("Текущая версия программы меньше версии, размещенной на сервере обновлений", server.Url);

                            resultType = DataUpdateResultType.NeedNewSWVersion;
                            break;
                        }

                        // Есть ли обновления для текущего снимка
                        var currentSnapshotUpdInfo = updInfo.DataSnapshotsInfo
                            .Where(si => si.SnapshotId == snapshotId)
                            .SingleOrDefault();
                        // SingleOrDefault gives null when the index has no entry for this
                        // snapshot, and that is treated as nothing to update. Two entries with the
                        // same id make it throw, which the outer catch handles.
                        if (currentSnapshotUpdInfo == null)
                        {
                            resultType = DataUpdateResultType.NotNeeded;
                            break;
                        }

                        // Пакеты, которые необходимо загрузить
                        var updPacksToDownload = currentSnapshotUpdInfo
                            .UpdatePackages
                            .Where(pack => !IsPackAvailableLocally(pack))
                            .ToList();

                        if (cancellationPending)
                            break;

                        // Файлы, которые необходимо загрузить (пакеты + bsi)
                        var filesToDownload = updPacksToDownload
                            .Select(p => Path.GetFileName(DataSnapshotLoader.GetUpdatePackFilename("\\", snapshotId, p.UpdateNo)))
                            .ToList();

                        // The building sort index is stored next to the update packs, under
                        // updPacksPath.
                        var bsiFilename = DataSnapshotLoader.GetBuildingSortedIndexFilename(updPacksPath, snapshotId);
                        bool bsiMissing = false;
                        // BsiSize of zero means the server has no sort index for this snapshot, so
                        // no local check or download is done.
                        if (currentSnapshotUpdInfo.BsiSize > 0)
                        {
                            bsiMissing = !DataSnapshotLoader.CheckFile(bsiFilename, currentSnapshotUpdInfo.BsiSize, currentSnapshotUpdInfo.BsiHash);
                            if (cancellationPending)
                                break;

                            if (bsiMissing)
                                filesToDownload.Add(Path.GetFileName(bsiFilename));
                        }

                        // Pack names are built with a placeholder directory and reduced to bare
                        // file names; here they serve only for logging.
                        if (filesToDownload.Any())
                            logger.Log(LogMessageType.Info, "Файлы для загрузки: " + String.Join(", ", filesToDownload.ToArray()));
                        else
                            logger.Log(LogMessageType.Info, "Обновление не требуется");

                        // NotNeeded when every listed pack already passes the local check and the
                        // sort index is either valid or not offered.
                        if (!updPacksToDownload.Any() && !bsiMissing)
                        {
                            resultType = DataUpdateResultType.NotNeeded;
                            break;
                        }

                        // One total serves as the denominator for all progress: packs of 300000
                        // and 200000 bytes plus a 100000-byte sort index give 600000.
                        int totalDownloadSize = updPacksToDownload.Sum(pack => pack.Size);
                        int filesToDownloadCount = updPacksToDownload.Count;
                        if (bsiMissing)
                        {
                            totalDownloadSize += currentSnapshotUpdInfo.BsiSize;
                            filesToDownloadCount++;
                        }

                        ReportProgress(DataUpdaterProgressState.DownloadingPackages, server, totalDownloadSize, 0);

                        int totalBytesDownloaded = 0;
                        // The byte counter is passed by ref so the packs and the sort index fill
                        // one shared progress scale.
                        var updPacksOk = DownloadUpdPacks(server, updPacksToDownload, totalDownloadSize, ref totalBytesDownloaded);
                        if (cancellationPending)
                            break;

                        // On failure the run moves to the next server. Packs saved so far stay on
                        // disk, and the next server's pass skips them because the list of needed
                        // packs is rebuilt from the local check.
                        if (!updPacksOk)
                        {
                            resultType = DataUpdateResultType.Error;
                            continue;
                        }

                        if (bsiMissing)
                        {
                            bool bsiOk;
                            // The sort index is fetched only after every pack has succeeded, and
                            // it continues the same byte counter.
                            using (var inputStream = updaterService.GetBuildingSortIndexStream(server.Url, snapshotId))
                            {
                                bsiOk = DownloadPack(inputStream, currentSnapshotUpdInfo.BsiSize, currentSnapshotUpdInfo.BsiHash, totalDownloadSize, ref totalBytesDownloaded, bsiFilename, server);
                            }

                            if (cancellationPending)
                                break;

                            if (!bsiOk)
                            {
                                resultType = DataUpdateResultType.Error;
                                continue;
                            }
                        }

                        // The index is saved locally only after all files have been downloaded and
                        // verified from this server.
                        var updInfoPath = DataSnapshotLoader.GetUpdInfoPath(updPacksPath);
                        XmlSerializer<DataUpdatesInfo>.Serialize(updInfo, updInfoPath);

                        // тут может быть ошибка, если удастся одно, а не удастс другое,
                        // то мы будем знать не полную картину о положении дел

                        logger.Log(LogMessageType.Info, "Обновление успешно завершено");

                        resultType = DataUpdateResultType.Success;
                        break;
                    }
                    catch (WebException ex)
                    {
                        // A network error affects only this server; the loop goes on with the next
                        // one.
                        resultType = DataUpdateResultType.Error;
                        logger.Log(LogMessageType.Warning, "Ошибка: {0}", ex.Message);
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception stops the whole run, so servers not yet tried are skipped.
                resultType = DataUpdateResultType.Error;
                logger.Log(LogMessageType.Warning, "Ошибка: {0}", ex.Message);
            }

            // Cancellation overrides every other outcome, including Success when the flag was set
            // just before this point.
            if (cancellationPending)
                resultType = DataUpdateResultType.Canceled;

            var completedEventArgs = new DataUpdateCompletedEventArgs(resultType ?? DataUpdateResultType.Error);
            // Ends the AsyncOperation and runs AsyncOperationCompleted on the captured context,
            // which clears the busy state.
            asyncOperation.PostOperationCompleted(operationCompleted, completedEventArgs);
        }

        /// <summary>
        /// A pack counts as present when CheckFile accepts the cached file against the size and
        /// hash from the index.
        /// </summary>
        bool IsPackAvailableLocally(DataUpdatePackageInfo pack)
        {
            // Проверяем, имеется ли пакет в локальном кеше и правилен ли он
            var filename = DataSnapshotLoader.GetUpdatePackFilename(updPacksPath, snapshotId, pack.UpdateNo);
            return DataSnapshotLoader.CheckFile(filename, pack.Size, pack.Hash);
        }

        /// <summary>
        /// Stops at the first pack that fails and returns false; earlier packs in the list are
        /// already saved.
        /// </summary>
        bool DownloadUpdPacks(UpdateServerSettings server, IEnumerable<DataUpdatePackageInfo> packsToDownload, int totalDownloadSize, ref int totalBytesDownloaded)
        {
            foreach (var pack in packsToDownload)
            {
                var saveAsFn = DataSnapshotLoader.GetUpdatePackFilename(updPacksPath, snapshotId, pack.UpdateNo);
                using (var responseStream = updaterService.GetUpdatePackageStream(server.Url, snapshotId, pack.UpdateNo))
                {
                    if (!DownloadPack(responseStream, pack.Size, pack.Hash, totalDownloadSize, ref totalBytesDownloaded, saveAsFn, server))
                    {
                        if (!cancellationPending)
                            logger.Debug("Загрузка файла {0} не удалась", Path.GetFileName(saveAsFn));
                        else
                            logger.Debug("Загрузка файла {0} отменена", Path.GetFileName(saveAsFn));

                        return false;
                    }

                    logger.Debug("Файл {0} успешно загружен и сохранен", Path.GetFileName(saveAsFn));
                }
            }
            return true;
        }

        bool DownloadPack(Stream responseStream, int packSize, byte[] packHash, int totalDownloadSize, ref int totalBytesDownloaded, string saveAsFn, UpdateServerSettings server)
        {
            var buffer = new byte[TransferBufferSize];
            // The whole file is collected in memory first, so an interrupted or corrupted transfer
            // never overwrites a file on disk.
            var ms = new MemoryStream(packSize);
            int packBytesDownloaded = 0;
            do
            {
                // Read may return fewer bytes than requested; the loop runs until at least
                // packSize bytes have arrived or the stream returns zero.
                int bytesRead = responseStream.Read(buffer, 0, TransferBufferSize);
                if (cancellationPending)
                    return false;
                if (bytesRead <= 0)
                    break;
                ms.Write(buffer, 0, bytesRead);
                totalBytesDownloaded += bytesRead;
                packBytesDownloaded += bytesRead;
                // The 100L makes the multiplication use long, avoiding int overflow for large
                // totals; 450000 of 600000 bytes gives 75.
                ReportProgress(DataUpdaterProgressState.DownloadingPackages,
                    server, totalDownloadSize, (int)(totalBytesDownloaded * 100L / totalDownloadSize));
            }
            while (packBytesDownloaded < packSize);

            // A stream that ends before the declared size is rejected without hashing.
            if (packBytesDownloaded != packSize)
                return false;

            // Проверяем хэш
            ms.Position = 0;
            // The position is reset to 0 beforehand so the hash covers everything written to the
            // memory stream.
            if (md5.ComputeHash(ms).SequenceEqual(packHash))
            {
                // Используем кешированную информацию, записываем файл
                if (!SaveFile(saveAsFn, ms))
                    return false;
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Returns false and logs the error instead of throwing, so a failed write counts as a
        /// failed download.
        /// </summary>
        bool SaveFile(string path, MemoryStream srcStream)
        {
            bool fileSaved = false;
            try
            {
                EnsureDirectoryForFileExists(path);
                using (var fs = File.Create(path))
                {
                    // GetBuffer can return an array longer than the data, so only Length bytes are
                    // written.
                    fs.Write(srcStream.GetBuffer(), 0, (int)srcStream.Length);
                }

                fileSaved = true;
            }
            catch (Exception ex)
            {
                logger.Log(LogMessageType.Error, "Ошибка при сохранении файла {0}: {1}", path, ex.Message);
            }
            return fileSaved;
        }

        static void EnsureDirectoryForFileExists(string path)
        {
            var directory = Path.GetDirectoryName(path);
            // CreateDirectory also creates any missing parent directories.
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }

        void ReportProgress(DataUpdaterProgressState state, UpdateServerSettings currentServer, int downloadSize, int progressPercentage)
        {
            var changedEventArgs = new DataUpdateProgressChangedEventArgs(state, currentServer, downloadSize, progressPercentage);

            // Without an operation, that is before the first UpdateAsync, the handler is called
            // synchronously on the current thread.
            if (asyncOperation != null)
                asyncOperation.Post(progressReporter, changedEventArgs);
            else
                progressReporter(changedEventArgs);
        }

        #endregion //вспомогательные методы для UpdaterThreadStart
        /// <summary>
        /// Получает, была ли запрошена отмена операции.
        /// </summary>
        /// <value>
        /// <c>true</c>, если была запрошена отмена операции, иначе -
        /// <c>false</c>.
        /// </value>
        public bool CancelationPending
        {
            // Exposes the same flag the worker polls, so it can be read while a run is in
            // progress.
            get { return cancellationPending; }
        }

        /// <summary>
        /// Получает обработчика исключений, который используется менеджером.
        /// </summary>
        /// <value>Обработчик исключений.</value>
        public ILogger Logger
        {
            get { return logger; }
        }
    }
}
