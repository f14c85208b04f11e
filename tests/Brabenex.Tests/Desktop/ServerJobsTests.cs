/*
 * Runs the program's network jobs, feedback sending, start statistics, version checks, an
 * installer download and data updates, against StubServer instances on fixed local ports. The test
 * class itself implements IFeedbackUIManager and IDialogService. Only the exclamation box and the
 * send-progress dialog do anything, and every other dialog call throws, so a job that opens one
 * fails its test. Where a job posts work to a SynchronizationContext, PostedQueue collects the
 * posts and the test runs them on its own thread. DesktopSettings persists: a new instance reads
 * back what another one saved.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Brabenex.Desktop;
using Brabenex.Desktop.Data;
using Brabenex.Desktop.Model;
using Brabenex.Desktop.ViewModel;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data.Entities.SampleData;
using Brabenex.Model.Feedback;
using Brabenex.Stubs;
using Brabenex.Tests.Data;
using Brabenex.UIVisualization;
using Brabenex.ViewModel;
using Xunit;

namespace Brabenex.Tests.Desktop
{
    /// <summary>
    /// The program's server jobs against the stub server, on the ports the test App.config names.
    /// The test stands in for the dialogs: FeedbackUIManager and WPFDialogService need
    /// ViewModelLocator and WPF, which do not run under Mono.
    /// </summary>
    public class ServerJobsTests : IDisposable, IFeedbackUIManager, IDialogService
    {
        /// <summary>
        /// One port per job, so each job's stub server answers only that job; VersionPort serves
        /// both the version check and the installer download.
        /// </summary>
        private const int FeedbackPort = 18743, StatPort = 18745, VersionPort = 18747, UpdatePort = 18749;
        /// <summary>
        /// Used in Check to reach the version checker's private servers field and callback.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Random temp folder that each stub server serves from and records received requests into;
        /// Dispose removes it only if a test created it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Shared with the code under test; new DesktopSettings instances show what was persisted.
        /// </summary>
        private readonly DesktopSettings settings = new DesktopSettings();
        /// <summary>
        /// The last message passed to ShowExclamationBox; null until one is shown.
        /// </summary>
        private string exclamation;

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void FeedbackRequestsAreSentAndTheSenderKeptOrForgotten()
        {
            // Keeps or clears the sender's email in settings according to SenderSaveLocally on
            // each request sent through it.
            var sender = new SenderDetailsManager(settings);
            // Existing offices are made through ViewModelLocator, whose kernel (DefaultModule)
            // cannot be built under Mono: the company has none, and its new office is made and
            // submitted as the office dialog would.
            var company = new Company { CompanyId = 7, Name = "Старое", CompanyRubrics = new ICompanyRubric[0], Contacts = new IContact[0], Offices = new ICompanyOffice[0] };
            // The empty CompanyName makes the first send fail validation.
            var edit = new EditCompanyRequestViewModel(company, this, this, sender, settings) { CompanyName = "", SenderEmail = "a@b.example", SenderSaveLocally = true };
            var office = new EditCompanyRequestOfficeDetailsViewModel(edit, null, this) { Address = "Ленина, 5" };
            // Submit validates the office, and it must pass before the office is added to the
            // request.
            Assert.True(office.Submit());
            edit.OfficesDetails.Add(office);
            // Native map coordinates of a lon/lat point; the map request must carry the same
            // longitude back.
            var point = Projection.LonlatToNative(new Point(150.8, 59.56));
            using (var server = new StubServer(folder, FeedbackPort)) {
                Directory.CreateDirectory(Path.Combine(folder, "api"));
                File.WriteAllText(Path.Combine(folder, "api", "id.txt"), "1");
                edit.SendRequestCommand.Execute(null);
                // The missing name is reported through the exclamation box and nothing reaches the
                // server's send folder.
                Assert.Equal("Введите название организации", exclamation);
                Assert.False(Directory.Exists(server.ReceivedFolder("api/fb/send")));

                edit.CompanyName = "Новое";
                edit.SendRequestCommand.Execute(null);
                // After a send with SenderSaveLocally true, a fresh settings instance reads the
                // email back.
                Assert.Equal("a@b.example", new DesktopSettings().SenderEmail);
                var map = new EditMapRequestViewModel(null, point, this, this, sender, settings) { RequestType = MapEditRequestType.AddBuilding, Details = "нет дома", SenderSaveLocally = false };
                map.SendCommand.Execute(null);
                // A send with SenderSaveLocally false clears the stored email, though the request
                // still carries it, as checked below.
                Assert.Null(new DesktopSettings().SenderEmail);

                // Ordered by file name, which the checks take as arrival order: the company
                // request first, the map request second.
                var sent = Directory.GetFiles(server.ReceivedFolder("api/fb/send")).OrderBy(f => f)
                    .Select(f => new FeedbackRequestSerializer().Deserialize(new MemoryStream(File.ReadAllBytes(f))).Data).ToArray();
                var companyRequest = Assert.IsType<EditCompanyRequestData>(sent[0]);
                Assert.Equal(7, companyRequest.CompanyId);
                Assert.Equal("Старое", companyRequest.OldCompanyName);
                // The details text holds the new name and the new office's address after an empty
                // old value, with the spacing the request builder writes.
                Assert.Contains("Новое название организации:  Новое", companyRequest.Details);
                Assert.Contains("Адрес:  => Ленина, 5", companyRequest.Details);
                Assert.Equal(settings.UserId, companyRequest.UserId);
                var mapRequest = Assert.IsType<MapEditRequestData>(sent[1]);
                Assert.Equal(MapEditRequestType.AddBuilding, mapRequest.Type);
                Assert.Equal("нет дома", mapRequest.Details);
                // Six decimals: the round trip through native coordinates only has to agree to
                // that.
                Assert.Equal(150.8, mapRequest.Lon, 6);
                Assert.Equal("a@b.example", mapRequest.SenderEmail);
                Assert.Equal(2, sent.Length);
            }
            // A send cancelled at once (no server answers now) ends cancelled instead of throwing.
            var progress = new FeedbackRequestSendingProgressViewModel(new MapEditRequestData(), new FeedbackSender(new FeedbackRequestSerializer()));
            // The send is cancelled before it can finish; the test waits up to 30 seconds for the
            // Canceled state.
            progress.CancelCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => progress.State == FeedbackSenderState.Canceled, 30000));
        }

        [Fact]
        public void AStartIsCountedAndReportedThenThePackIsReset()
        {
            var statManager = new StatManager(settings, new AppRestarter());
            // Reset starts a new statistics pack, so TimesStarted counts only this start.
            statManager.Reset();
            // One second of slack so the pack date, taken at Reset just before, falls in the range
            // checked below.
            var started = DateTime.Now.AddSeconds(-1);
            statManager.LogStartup();
            var packId = settings.PackId;
            var report = new PushDesktopStatRequestData();
            using (var server = new StubServer(folder, StatPort))
            using (new StatReporter(settings, statManager)) {
                // TimesStarted returning to 0 shows the reporter sent the report and reset the
                // pack on its own.
                Assert.True(SpinWait.SpinUntil(() => settings.TimesStarted == 0, 30000));
                // Single: exactly one report must have been sent.
                using (var reader = new BinaryReader(File.OpenRead(Directory.GetFiles(server.ReceivedFolder("api/stat/DesktopReport")).Single())))
                    report.Read(reader);
            }
            Assert.Equal(1, report.TimesStarted);
            Assert.Equal(packId, report.PackId);
            Assert.Equal(settings.UserId, report.UserId);
            Assert.InRange(report.StatPackFromUserDate, started, DateTime.Now);
            Assert.NotEqual(packId, settings.PackId);
        }

        [Fact]
        public void ANewerVersionIsOfferedAndTheSameIsNot()
        {
            using (new StubServer(folder, VersionPort)) {
                // When the server gives the program's own version, no update is offered.
                Assert.False(Check(VersionInfo.Version).UpdateAvailable);
                // A trailing line break in Version.txt is trimmed from NewVersion.
                var checker = Check("1.2.0\r\n");
                Assert.True(checker.UpdateAvailable);
                Assert.Equal("1.2.0", checker.NewVersion);
                Assert.True(checker.ServerInfo.IsLocal);
            }
            // The version found and today's check date stay in settings after the server is gone.
            Assert.Equal("1.2.0", settings.LastNewVersion);
            Assert.Equal(DateTime.Today, settings.LastNewVersionCheckDate);
        }

        [Fact]
        public void AnInstallerThatCannotBeReachedShowsTheError()
        {
            var old = SynchronizationContext.Current;
            var queue = new PostedQueue();
            // The view model completes through a posted callback; capturing it lets the test run
            // that callback after the download fails.
            SynchronizationContext.SetSynchronizationContext(queue);
            try {
                using (new StubServer(folder, VersionPort)) {
                    // missing.exe is not in the served folder, so the download fails.
                    var updater = new AppUpdaterViewModel("http://127.0.0.1:" + VersionPort + "/Brabenex.Desktop/missing.exe", false, this, new AppInfo());
                    // Takes the one posted completion within 30 seconds; running it sets IsError.
                    Assert.True(queue.Posted.TryTake(out var completed, 30000));
                    completed();
                    Assert.True(updater.IsError);
                }
            } finally {
                // Restores the old context so later code on this thread does not post into this
                // queue.
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }

        /// <summary>
        /// Writes Version.txt as the server's answer, then fetches it and hands it to the checker's
        /// callback by hand.
        /// </summary>
        private AppUpdateCheckerViewModel Check(string version)
        {
            Directory.CreateDirectory(Path.Combine(folder, "Brabenex.Desktop"));
            File.WriteAllText(Path.Combine(folder, "Brabenex.Desktop", "Version.txt"), version);
            var checker = new DesktopUpdateCheckerViewModel(this, new UpdaterViewModelFactory(), new AppInfo(), settings);
            // The checker's worker hands Version.txt over through Dispatcher.Invoke(Action,
            // DispatcherPriority), which Mono's WindowsBase lacks, so it fails here: the test reads
            // the first server the checker names and hands the answer to its callback.
            var server = ((AppUpdateCheckerViewModel.UpdateServerInfo[])typeof(AppUpdateCheckerViewModel).GetField("servers", Private).GetValue(checker))[0];
            var answer = new WebClient().DownloadString("http://" + server.Url + "/Version.txt");
            // Passes the downloaded text with null as the second argument, the same server info
            // and no other arguments.
            typeof(AppUpdateCheckerViewModel).GetMethod("HandleCheckUpdatesCallback", Private).Invoke(checker, new object[] { answer, null, server });
            return checker;
        }

        [Fact]
        public void DataUpdaterDownloadsNewPacks()
        {
            var served = Path.Combine(folder, "updates") + "/";
            var pack = new ClientDataUpdPack();
            pack.Header.SnapshotId = 1;
            pack.Header.UpdateNo = 1;
            // A header-only pack 1 is enough to be newer than the local update 0.
            DataFiles.WriteUpdInfo(served, DataFiles.WritePack(served, pack, 1));
            // The program's Database keeps UpdPacks beside the program (here the test host); this
            // database info keeps them in the test's folder.
            var db = new DataUpdaterTests.LocalDatabase { UpdPacksPath = Path.Combine(folder, "UpdPacks") + "/" };
            using (new StubServer(folder, UpdatePort)) {
                Assert.Equal(DataUpdateResultType.Success, Update(db).ResultType);
                // Success must leave pack 1 under the local UpdPacksPath, named as the loader
                // expects.
                Assert.True(File.Exists(DataSnapshotLoader.GetUpdatePackFilename(db.UpdPacksPath, 1, 1)));
            }
        }

        [Fact]
        public void SettingsDatesRoundTrip()
        {
            // A leap day and the last second of a far year must survive the settings store to the
            // second.
            foreach (var date in new[] { new DateTime(2024, 2, 29, 23, 59, 59), new DateTime(2100, 12, 31, 23, 59, 59) }) {
                settings.LastDataSnapshotDate = date;
                Assert.Equal(date, new DesktopSettings().LastDataSnapshotDate);
            }
        }

        /// <summary>
        /// Holds what the data updater posts until the test runs it, as the program's UI thread would.
        /// </summary>
        private class PostedQueue : SynchronizationContext
        {
            /// <summary>
            /// Posts are kept in order and run only when the test takes them; Send is not
            /// overridden.
            /// </summary>
            public readonly BlockingCollection<Action> Posted = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                // Binds the state so the test can run the callback with no arguments.
                Posted.Add(() => d(state));
            }
        }

        /// <summary>
        /// Runs DataUpdaterViewModel with its posts collected and run on the test thread until
        /// IsCompleted; each wait is limited to 30 seconds.
        /// </summary>
        private DataUpdaterViewModel Update(ILocalDatabaseInfo db)
        {
            var old = SynchronizationContext.Current;
            var queue = new PostedQueue();
            SynchronizationContext.SetSynchronizationContext(queue);
            try {
                var updater = new DataUpdaterViewModel(new DataUpdater(new UpdaterService(), new ListLogger()), db, new AppRestarter());
                while (!updater.IsCompleted) {
                    // A post that does not arrive within 30 seconds fails the test instead of
                    // hanging.
                    Assert.True(queue.Posted.TryTake(out var run, 30000));
                    try {
                        run();
                    } catch (TypeInitializationException) {
                        // Any result but Success then asks ForceUpdatesViewModel through
                        // ViewModelLocator, which cannot be built under Mono.
                    }
                }
                // Returned only once IsCompleted, so the caller reads a final ResultType.
                return updater;
            } finally {
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }

        // The progress dialog that FeedbackUIManager shows through ViewModelLocator: it sends and
        // closes when done, with what its close button returns.
        public bool ShowSendRequestProgressForm(FeedbackRequestData data)
        {
            // Waits up to 30 seconds for the background send to stop, not for a close click; a
            // timeout fails the test.
            var progress = new FeedbackRequestSendingProgressViewModel(data, new FeedbackSender(new FeedbackRequestSerializer()));
            Assert.True(SpinWait.SpinUntil(() => !progress.IsProcessing, 30000));
            return progress.IsSucceeded;
        }

        /// <summary>
        /// Only records the message for the validation checks to read.
        /// </summary>
        public void ShowExclamationBox(string message) => exclamation = message;
        /// <summary>
        /// The dialogs below are not expected in these tests, so a call to any of them throws and
        /// fails the test.
        /// </summary>
        public void ShowAddNewCompanyRequestForm(object buildingOrAddress = null) => throw new NotSupportedException();
        public void ShowEditCompanyRequestForm(ICompany company) => throw new NotSupportedException();
        public void ShowEditBuildingRequestForm(IBuilding building) => throw new NotSupportedException();
        public void ShowEditMapRequestForm(Point mapPoint) => throw new NotSupportedException();
        public void ShowEditActivityRequestForm(IActivity activity) => throw new NotSupportedException();
        public void Register(Type viewModelType, Func<object> viewFactoryMethod) => throw new NotSupportedException();
        public bool? ShowDialog(object viewModel, object ownerViewModel = null) => throw new NotSupportedException();
        public bool ShowConfirmBox(string message) => throw new NotSupportedException();
        public MsgBoxResult ShowYesNoCancelMsgBox(string message, string caption) => throw new NotSupportedException();
        public string ShowOpenFileDialog(string filter, string initialDirectory) => throw new NotSupportedException();
        public string ShowSaveFileDialog(string filter, string initialFilename) => throw new NotSupportedException();
        public void Show(object viewModel, object ownerViewModel = null) => throw new NotSupportedException();
        public bool AnyDialogOpenedFor<T>(out T firstVm) where T : class => throw new NotSupportedException();
    }
}
