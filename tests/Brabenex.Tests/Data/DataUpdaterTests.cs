/*
 * Runs DataUpdater against a StubServer that serves a folder of packs written by DataFiles, then
 * loads what was downloaded to show that it can be used. Update blocks until UpdateCompleted fires
 * or 30 seconds pass, so every call waits for the asynchronous update to end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Brabenex.Desktop.Data;
using Brabenex.Stubs;
using Xunit;

namespace Brabenex.Tests.Data
{
    public class DataUpdaterTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// A local database at snapshot 1, update 0, so a pack 1 on the server counts as new;
        /// UpdPacksPath is where downloads land. ServerJobsTests reuses it.
        /// </summary>
        internal class LocalDatabase : ILocalDatabaseInfo
        {
            public int SnapshotId { get { return 1; } }
            public int UpdateNo { get { return 0; } }
            public DateTime LastUpdated { get { return DataFiles.SnapshotDate; } }
            public string UpdPacksPath { get; set; }
        }

        private DataUpdateResultType Update(string appVersion, string url)
        {
            var updater = new DataUpdater(new UpdaterService(), new ListLogger());
            var done = new ManualResetEventSlim();
            // NotConfigured only holds the place until the event sets the real result; a timeout
            // fails the assertion first.
            DataUpdateResultType result = DataUpdateResultType.NotConfigured;
            updater.UpdateCompleted += (s, e) => { result = e.ResultType; done.Set(); };
            updater.UpdateAsync(appVersion, new LocalDatabase { UpdPacksPath = Path.Combine(root, "UpdPacks") + "/" }, new[] { new UpdateServerSettings { Url = url } });
            Assert.True(done.Wait(30000), appVersion + " " + url);
            Assert.False(updater.IsBusy);
            return result;
        }

        [Fact]
        public void DownloadsPacksAndBsiForTheNextStart()
        {
            var served = Path.Combine(root, "server") + "/";
            var pack = new ClientDataUpdPack();
            pack.Header.SnapshotId = 1;
            pack.Header.UpdateNo = 1;
            pack.AddedRecords.Add(new AddItemRecord { ItemType = DataItemType.Street, Item = new StreetRecord { StreetId = 2, Name = "Новая" } });
            var info = DataFiles.WritePack(served, pack, 1);
            // Served beside the pack and written before updInfo.xml so that it is listed; the
            // loader then reports its order 1, 2.
            SortedBuildingsIndexFile.Write(DataSnapshotLoader.GetBuildingSortedIndexFilename(served, 1), new List<int> { 1, 2 });
            DataFiles.WriteUpdInfo(served, info);
            string url;
            using (var server = new StubServer(served)) {
                url = server.Url + "/";
                Assert.Equal(DataUpdateResultType.Success, Update("1.0", url));

                var loader = new DataSnapshotLoader(DataFiles.Snapshot(DataFiles.Records()), Path.Combine(root, "UpdPacks") + "/", new ListLogger());
                Assert.Equal(1, loader.Header.UpdateNo);
                Assert.Equal(new[] { 1, 2 }, loader.BuildingIndices);

                // Everything is already downloaded, so a second run finds nothing to do.
                Assert.Equal(DataUpdateResultType.NotNeeded, Update("1.0", url));
                // An app older than the installer version 1.0 in updInfo.xml is told to update
                // itself first.
                Assert.Equal(DataUpdateResultType.NeedNewSWVersion, Update("0.9", url));
            }
            // Once the server is disposed, the same URL ends in Error instead of throwing.
            Assert.Equal(DataUpdateResultType.Error, Update("1.0", url));
        }
    }
}
