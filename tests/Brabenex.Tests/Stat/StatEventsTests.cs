/*
 * Drives the statistics pipeline end to end: StatEventLogger drops repeats that its fix types
 * reject and passes the rest to StatEventRepository, which holds them until it flushes them to a
 * local file; StatEventManager runs flushing and uploading, and StatEventUploader posts reports to
 * a StubServer that stores each report as a file. The test class itself supplies the user id, app
 * info and timeouts. xUnit creates a new instance for each test, so every test gets its own temp
 * folder, server and user id, and Dispose removes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brabenex.Desktop.Stat;
using Brabenex.Model;
using Brabenex.Model.Connection;
using Brabenex.Stubs;
using Xunit;

namespace Brabenex.Tests.Stat
{
    public class StatEventsTests : IDisposable, IDesktopUserIdProvider, IAppInfo, IConnectionTimeoutSettings
    {
        // App.config's statReportServers names this port first and a closed one second.
        private const int StubPort = 18741;
        private const string ReportPath = "api/Stat/PostReport";

        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly StubServer server;
        private readonly StatEventLocalFilePathProvider path;
        private readonly StatEventSerializer serializer = new StatEventSerializer();
        private readonly StatEventRepository repo;
        private readonly StatEventLogger logger;
        private readonly StatServerProvider servers = new StatServerProvider(new StatServerListProvider());
        private readonly StatEventManager manager;
        private readonly EmailClickStatEvent click = new EmailClickStatEvent { ObjectType = KeyObjectType.Company, ObjectId = 7, Email = "a@b.example" };

        public Guid UserId { get; } = Guid.NewGuid();
        public string AppId { get { return "Brabenex.Desktop"; } }
        public string Version { get { return "2.5.300"; } }
        public int LocalConnectionTimeout { get { return 5000; } }
        public int RemoteConnectionTimeout { get { return 5000; } }

        public StatEventsTests()
        {
            // The stub listens on StubPort and keeps what it receives under folder.
            server = new StubServer(folder, StubPort);
            path = new StatEventLocalFilePathProvider(this);
            repo = new StatEventRepository(new StatEventLocalFile(path), serializer);
            logger = new StatEventLogger(repo, new StatEventFixTypeProvider());
            // Hour-long intervals keep the timers from firing during a test, so flushes and
            // uploads come only from Start(true), FlushOnNthEvent or StopAsync.
            manager = new StatEventManager(repo, new StatEventUploader(serializer, this), servers, this, this) {
                FlushInterval = 3600000, UploadInterval = 3600000
            };
        }

        public void Dispose()
        {
            server.Dispose();
            // The local event file is deleted through its own path, and the stub's folder is
            // deleted along with everything under it.
            File.Delete(path.GetFilePath());
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void LoggedEventsAreSavedAndUploaded()
        {
            var started = new ProgramStartedStatEvent { IsRestarted = true };
            logger.LogStatEvent(started);
            logger.LogStatEvent(click);
            Upload();

            // Exactly one report arrives, carrying this class's user id and version and both
            // events in logging order; after the upload, nothing remains saved locally.
            var report = Reports().Single();
            Assert.Equal(UserId, report.UserId);
            Assert.Equal("2.5.300", report.AppVersion);
            Assert.Equal(new StatEvent[] { started, click }, report.Events);
            Assert.Empty(Saved());
        }

        [Fact]
        public void FixTypesDropRepeats()
        {
            var added = 0;
            repo.EventAdded += (s, e) => added++;
            logger.LogStatEvent(new ProgramStartedStatEvent());
            logger.LogStatEvent(new ProgramStartedStatEvent());
            // The second ProgramStartedStatEvent is dropped before it reaches the repository, so
            // EventAdded fires only once.
            Assert.Equal(1, added);

            var at = new DateTime(2024, 5, 1, 12, 0, 0);
            foreach (var minutes in new[] { 0, 5, 11 })
                logger.LogStatEvent(new EmailClickStatEvent { ObjectId = 7, Email = "a@b.example", When = at.AddMinutes(minutes) });
            // Of three clicks on the same object and email at 0, 5 and 11 minutes, two are added,
            // which brings the count from 1 to 3.
            Assert.Equal(3, added);
        }

        [Fact]
        public void UnreachableServerKeepsEventsForTheNext()
        {
            // The round starts at the second URL, where nothing listens, and wraps to the stub.
            servers.MoveToNextEnabledServer();
            logger.LogStatEvent(click);
            Upload();

            // The report still arrives exactly once, and the event does not stay in the local
            // file.
            Assert.Equal(new StatEvent[] { click }, Reports().Single().Events);
            Assert.Empty(Saved());
        }

        [Fact]
        public void NthEventFlushesWithoutTimer()
        {
            manager.FlushOnNthEvent = 2;
            logger.LogStatEvent(new NewDataPackStatEvent { PackId = Guid.NewGuid() });
            // With FlushOnNthEvent at 2, the first event stays in memory and the second one writes
            // both to the file.
            Assert.Empty(Saved());
            logger.LogStatEvent(new NewDataPackStatEvent { PackId = Guid.NewGuid() });
            Assert.Equal(2, Saved().Count);
        }

        [Fact]
        public void SavedExpansionKeepsPriority()
        {
            var expanded = new KeyObjectExpandedStatEvent { ObjectType = KeyObjectType.Company, ObjectId = 7, Priority = 8, HasBanner = true };
            repo.AddEvent(expanded);
            Assert.True(repo.Flush());
            // The event read back from the file must equal the one added, so Priority and
            // HasBanner survive saving.
            Assert.Equal(new StatEvent[] { expanded }, Saved());
        }

        [Fact]
        public async Task StopFlushesWhatIsLeft()
        {
            // Start(false) begins without an upload, so StopAsync alone puts the click into the
            // file.
            manager.Start(false);
            logger.LogStatEvent(click);
            await manager.StopAsync();
            Assert.Equal(new StatEvent[] { click }, Saved());
        }

        /// <summary>
        /// Starts with an upload, waits until the stub has a report and the upload is over, stops.
        /// </summary>
        private void Upload()
        {
            manager.Start(true);
            // Polls every 50 ms for at most 200 rounds, about 10 seconds, and ends early once the
            // report folder exists and the manager is Idle, so the upload has finished and not
            // merely begun.
            for (var i = 0; i < 200 && !(Directory.Exists(server.ReceivedFolder(ReportPath)) && manager.State == StatEventManagerState.Idle); i++)
                Thread.Sleep(50);
            manager.StopAsync().Wait();
        }

        private List<StatReportRequestData> Reports()
        {
            // Each file in the stub's folder for the report path is one report, read back with the
            // same serializer the uploader used.
            return Directory.GetFiles(server.ReceivedFolder(ReportPath)).Select(file => {
                var report = new StatReportRequestData();
                using (var reader = new BinaryReader(File.OpenRead(file)))
                    report.Read(reader, serializer);
                return report;
            }).ToList();
        }

        /// <summary>
        /// The events in the local file, read through a repository of its own.
        /// </summary>
        private List<StatEvent> Saved()
        {
            var saved = new StatEventRepository(new StatEventLocalFile(path), serializer);
            // The second repository must flush and lock the file before reading; the finally
            // unlocks it even if reading throws, so later calls can lock it again.
            Assert.True(saved.FlushAndLockFile());
            try {
                return saved.GetSavedEvents().ToList();
            } finally {
                saved.UnlockFile();
            }
        }
    }
}
