/*
 * Buffers statistics events through a repository and sends them to report servers, driven by two
 * timers. The flush timer, and the Nth event raised through the repository's EventAdded, call
 * Flush to save buffered events. The upload timer calls BeginUpload, which starts at most one
 * background UploadAsync at a time. An upload flushes and locks the file, sends its contents to
 * the current server, and moves down the server list until one accepts, clearing the file on
 * success. Consecutive failures stop each timer, and the state becomes Inactive once both are
 * stopped.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Brabenex.Model;
using Timer = System.Timers.Timer;

namespace Brabenex.Desktop.Stat
{
    public class StatEventManager : IStatEventManager
    {
        /// <summary>
        /// Ten consecutive false results from repo.Flush stop the flush timer; any successful flush
        /// resets the count.
        /// </summary>
        private const int FailedFlushAttemptsBeforeStop = 10;
        /// <summary>
        /// Three consecutive failed upload rounds stop the upload timer; only a round whose events
        /// a server accepts resets the count.
        /// </summary>
        private const int FailedUploadAttemptsBeforeStop = 3;
        
        private readonly IStatServerProvider serverProvider;
        private readonly IStatEventRepository repo;
        private readonly IStatEventUploader uploader;
        private readonly IDesktopUserIdProvider userIdProvider;
        private readonly IAppInfo appInfo;

        private int failedFlushAttempts;
        private int failedUploadAttempts;
        /// <summary>
        /// Counts EventAdded notifications since the last Flush and is compared against
        /// FlushOnNthEvent.
        /// </summary>
        private int eventsSinceFlush;
        private Timer flushTimer;
        private Timer uploadTimer;
        /// <summary>
        /// The running or most recent upload; StopAsync awaits it after cancelling.
        /// </summary>
        private Task<bool> uploadTask;
        private CancellationTokenSource cancellationSource;
        private readonly object uploadSync = new object();

        public int FlushOnNthEvent { get; set; }
        public int FlushInterval { get; set; }
        public int UploadInterval { get; set; }
        public StatEventManagerState State { get; private set; }

        public StatEventManager(IStatEventRepository repo, IStatEventUploader uploader, IStatServerProvider serverProvider, IDesktopUserIdProvider userIdProvider, IAppInfo appInfo)
        {
            this.repo = repo;
            this.uploader = uploader;
            this.serverProvider = serverProvider;
            this.userIdProvider = userIdProvider;
            this.appInfo = appInfo;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so Flush and BeginUpload
            // can run at the same time as the caller's code.
            flushTimer = new Timer();
            flushTimer.Elapsed += (s, e) => Flush();
            uploadTimer = new Timer();
            uploadTimer.Elapsed += (s, e) => BeginUpload();
            // The Nth event added since the last flush flushes at once; 0 leaves it to the timer.
            repo.EventAdded += (s, e) => { if (FlushOnNthEvent > 0 && ++eventsSinceFlush >= FlushOnNthEvent) Flush(); };

            State = StatEventManagerState.Inactive;
        }

        private void BeginUpload()
        {
            lock (uploadSync)
            {
                // A tick is skipped while an earlier upload is running, including one whose task
                // has not yet set the state.
                if (State == StatEventManagerState.Uploading || (uploadTask != null && !uploadTask.IsCompleted))
                    return;

                // Each upload gets its own token source, so StopAsync cancels the running task.
                cancellationSource = new CancellationTokenSource();
                uploadTask = UploadAsync(cancellationSource.Token);
            }
        }

        /// <summary>
        /// Runs one upload round on a pool thread. It returns true when the file was empty or a
        /// server accepted its events, and false on cancellation or failure; errors become false
        /// and are not thrown from the task.
        /// </summary>
        private Task<bool> UploadAsync(CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                if (State == StatEventManagerState.Uploading)
                    return false;
                
                State = StatEventManagerState.Uploading;

                try
                {
                    // Servers are compared by reference, since StatServerInfo does not override
                    // Equals. Example with servers A and B, A current: A fails, move to B; B
                    // fails, move to A, which equals the first, so the loop ends and the throw
                    // below marks an Error. After a success on B, B stays current for the next
                    // round.
                    var firstServer = serverProvider.GetCurrentServer();
                    var currentServer = firstServer;
                    var first = true;
                    
                    while (first || !currentServer.Equals(firstServer))
                    {
                        first = false;
                        
                        // The file stays flushed and locked through read, upload and clear; the
                        // finally below unlocks it on every exit, including before the next server
                        // is tried.
                        if (repo.FlushAndLockFile())
                        {
                            try
                            {
                                var events = repo.GetSavedEvents().ToList();
                                // An empty file counts as success without contacting any server,
                                // and it leaves failedUploadAttempts unchanged.
                                if (events.Count > 0)
                                {
                                    if (uploader.Upload(currentServer, userIdProvider.UserId, appInfo.Version, events, cancellationToken))
                                    {
                                        repo.ClearFile();
                                        State = StatEventManagerState.Idle;

                                        failedUploadAttempts = 0;
                                        
                                        return true;
                                    }
                                }
                                else
                                {
                                    State = StatEventManagerState.Idle;
                                    return true;
                                }
                            }
                            finally
                            {
                                repo.UnlockFile();
                            }
                        }
                        else
                        {
                            // A failed pre-upload flush ends the round without trying other
                            // servers and counts as a failed upload.
                            throw new Exception("Failed to Flush just before upload");
                        }

                        currentServer = serverProvider.MoveToNextEnabledServer();
                    }

                    throw new Exception("Unable to upload stat data to any configured report server");
                }
                catch (OperationCanceledException)
                {
                    State = StatEventManagerState.Idle;
                    return false;
                }
                catch (Exception)
                {
                    State = StatEventManagerState.Error;

                    // After this the state is Error or Inactive, so calling Start again restarts
                    // both timers.
                    if (++failedUploadAttempts >= FailedUploadAttemptsBeforeStop)
                    {
                        uploadTimer.Stop();

                        if (!flushTimer.Enabled)
                            State = StatEventManagerState.Inactive;
                    }
                    
                    return false;
                }
            });
        }

        /// <summary>
        /// Called by the flush timer, by the Nth added event and twice by StopAsync.
        /// </summary>
        private void Flush()
        {
            // Reset before flushing, so events added during the flush count toward the next
            // threshold.
            eventsSinceFlush = 0;
            if (repo.Flush())
            {
                failedFlushAttempts = 0;
            }
            else
            {
                ++failedFlushAttempts;
            }

            // Once this threshold is reached the flush timer stays stopped, but Nth-event flushes
            // from EventAdded still call repo.Flush.
            if (failedFlushAttempts >= FailedFlushAttemptsBeforeStop)
            {
                flushTimer.Stop();
                
                if (!uploadTimer.Enabled)
                    State = StatEventManagerState.Inactive;
            }
        }

        /// <summary>
        /// Takes effect only from Inactive or Error; in Idle or Uploading it does nothing. The
        /// intervals are read only here, in milliseconds, and Timer.Interval requires a value above
        /// zero.
        /// </summary>
        public void Start(bool beginUpload)
        {
            if (State == StatEventManagerState.Inactive || State == StatEventManagerState.Error)
            {
                flushTimer.Interval = FlushInterval;
                uploadTimer.Interval = UploadInterval;

                flushTimer.Start();
                uploadTimer.Start();

                State = StatEventManagerState.Idle;

                // With beginUpload set, saved events are sent at once instead of after a full
                // UploadInterval.
                if (beginUpload)
                    BeginUpload();
            }
        }

        /// <summary>
        /// The timers are stopped first so ticks start no new work. The first Flush saves buffered
        /// events before the running upload is cancelled, and the second saves any events added
        /// while awaiting it.
        /// </summary>
        public async Task StopAsync()
        {
            flushTimer.Stop();
            uploadTimer.Stop();
            
            Flush();
            
            // The await does not throw, because UploadAsync turns cancellation and errors into a
            // false result.
            if (cancellationSource != null)
            {
                cancellationSource.Cancel();
                await uploadTask;
                cancellationSource = null;
                uploadTask = null;
            }
            
            Flush();

            State = StatEventManagerState.Inactive;
        }
    }
}
