/*
 * Each test builds a snapshot stream with DataFiles and may write update packs, a building sorted
 * index and updInfo.xml into a per-instance UpdPacks folder. It then constructs a
 * DataSnapshotLoader on that stream and folder and checks its Data tables, header, ActualDate,
 * BuildingIndices and UpdatesLoadError. With a valid updInfo.xml the loader applies the listed
 * packs in order. The damaged-pack cases show that one bad pack makes it discard every update, not
 * just the bad one, and log a single error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brabenex.Desktop.Data;
using Brabenex.Diagnostics;
using Brabenex.Geom;
using Xunit;

namespace Brabenex.Tests.Data
{
    public class DataSnapshotLoaderTests : IDisposable
    {
        /// <summary>
        /// A fresh random folder per test instance; nothing is created until a test writes into it.
        /// Dispose strips the trailing slash again to find the random parent.
        /// </summary>
        private readonly string updPacks = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "UpdPacks") + "/";

        public void Dispose()
        {
            // Removes the random parent, not only UpdPacks; it may not exist if the test wrote
            // nothing.
            var root = Path.GetDirectoryName(updPacks.TrimEnd('/'));
            if (Directory.Exists(root)) {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void SnapshotRoundTripsEveryRecordType()
        {
            Directory.CreateDirectory(updPacks);
            var records = DataFiles.Records();
            // With no updInfo.xml in the folder the loader applies no packs and reports no error.
            var loader = new DataSnapshotLoader(DataFiles.Snapshot(records), updPacks, new ListLogger());

            // The sample must hold one distinct type per entry in ProcessingSequence, so a record
            // type added to the reader fails here until Records covers it.
            Assert.Equal(ClientDataSnapshotReader.ProcessingSequence.Length, records.Select(r => r.GetType()).Distinct().Count());
            foreach (var record in records) {
                // Looks each record up by type and key and relies on record Equals to compare all
                // fields.
                Assert.Equal(record, loader.Data[record.GetType()][record.Key]);
            }
            // Equal totals show that the loader holds no records beyond those looked up.
            Assert.Equal(records.Count, loader.Data.Values.Sum(d => d.Count));
            Assert.Equal(1, loader.Header.SnapshotId);
            Assert.Equal(0, loader.Header.UpdateNo);
            Assert.Equal(DataFiles.SnapshotDate, loader.ActualDate);
            // Without a sorted index file, buildings are indexed in snapshot order: 2, then 1.
            Assert.Equal(new[] { 2, 1 }, loader.BuildingIndices);
            Assert.False(loader.UpdatesLoadError);
        }

        /// <summary>
        /// Header-only pack for snapshot 1. The day of the month in LastUpdated is updateNo, so
        /// updateNo must be a valid day, and ActualDate comes from the last applied pack.
        /// </summary>
        private static ClientDataUpdPack Pack(int updateNo)
        {
            var pack = new ClientDataUpdPack();
            pack.Header.SnapshotId = 1;
            pack.Header.UpdateNo = updateNo;
            pack.Header.LastUpdated = new DateTime(2024, 2, updateNo);
            return pack;
        }

        [Fact]
        public void UpdatePackDeletesWithCascadesUpdatesAndAdds()
        {
            var pack = Pack(1);
            // Deleting company 1 and activity 1 must cascade to their offices, rubric links,
            // places, calendar items, company links and contacts, as the emptied list checks.
            pack.DeletedRecords.Add(new DeleteItemRecord { ItemType = DataItemType.Company, ItemKey = 1 });
            pack.DeletedRecords.Add(new DeleteItemRecord { ItemType = DataItemType.Activity, ItemKey = 1 });
            // ImageIsNotChanged keeps the snapshot's image bytes while MinZoom comes from the new
            // record.
            pack.UpdatedRecords.Add(new UpdateItemRecord { ItemType = DataItemType.MapAd, ImageIsNotChanged = true, Item = new MapAdRecord { MapAdId = 1, MinZoom = 2 } });
            pack.AddedRecords.Add(new AddItemRecord { ItemType = DataItemType.Street, Item = new StreetRecord { StreetId = 2, Name = "Новая" } });
            var info = DataFiles.WritePack(updPacks, pack, 1);
            // Written before WriteUpdInfo so that it is listed; the loader then uses its order 1,
            // 2 in place of the snapshot's 2, 1.
            SortedBuildingsIndexFile.Write(DataSnapshotLoader.GetBuildingSortedIndexFilename(updPacks, 1), new List<int> { 1, 2 });
            DataFiles.WriteUpdInfo(updPacks, info);

            var loader = new DataSnapshotLoader(DataFiles.Snapshot(DataFiles.Records()), updPacks, new ListLogger());

            Assert.False(loader.UpdatesLoadError);
            Assert.Equal(1, loader.Header.UpdateNo);
            Assert.Equal(new DateTime(2024, 2, 1), loader.ActualDate);
            // Contacts empty fully: contact 1 goes with the company, contact 2 with the office
            // that goes with the company, and contact 3 with the activity.
            var emptied = new[] { typeof(CompanyRecord), typeof(CompanyOfficeRecord), typeof(CompanyRubricRecord), typeof(ContactRecord),
                typeof(ActivityRecord), typeof(ActivityPlaceRecord), typeof(ActivityCalendarItemRecord), typeof(ActivityCompanyRecord), typeof(ActivityRubricLinkRecord) };
            Assert.All(emptied, t => Assert.Empty(loader.Data[t]));
            var ad = (MapAdRecord)loader.Data[typeof(MapAdRecord)][1];
            Assert.Equal(new byte[] { 5, 6 }, ad.ImageData);
            Assert.Equal(2, ad.MinZoom);
            Assert.Equal("Новая", ((StreetRecord)loader.Data[typeof(StreetRecord)][2]).Name);
            Assert.Equal(new[] { 1, 2 }, loader.BuildingIndices);
        }

        [Fact]
        public void PackReadFromAStreamKeepsItsHeader()
        {
            var output = new MemoryStream();
            Pack(1).Write(output);
            output.Position = 0;

            // A header-only pack survives Write and the stream constructor, and counts as empty.
            var pack = new ClientDataUpdPack(output);

            Assert.Equal(1, pack.Header.UpdateNo);
            Assert.True(pack.IsEmpty);
        }

        [Fact]
        public void UpdatePackKeepsAContactWithoutOwner()
        {
            var records = DataFiles.Records();
            // A contact with no company, office or activity; applying a pack must not remove it.
            records.Add(new ContactRecord { ContactId = 4, ContactType = 1, Value = "22-33-46", Description = "" });
            // Even a header-only pack moves UpdateNo to 1, which shows the pack was applied.
            DataFiles.WriteUpdInfo(updPacks, DataFiles.WritePack(updPacks, Pack(1), 1));

            var loader = new DataSnapshotLoader(DataFiles.Snapshot(records), updPacks, new ListLogger());

            Assert.False(loader.UpdatesLoadError);
            Assert.Equal(1, loader.Header.UpdateNo);
            Assert.Equal(4, loader.Data[typeof(ContactRecord)].Count);
        }

        [Fact]
        public void BuildingsEqualAtSinglePrecisionShareAHashCode()
        {
            var a = new BuildingRecord { BuildingId = 1, Geom = new Polygon(new[] { new Point(0.1, 0.1), new Point(1.1, 0.1), new Point(1.1, 1.1) }), Name = "" };
            // The two differ by 1e-12 in one coordinate, far below single precision. Equals treats
            // them as equal, so GetHashCode must match too, or the HashSet lookup fails.
            var b = new BuildingRecord { BuildingId = 1, Geom = new Polygon(new[] { new Point(0.1 + 1e-12, 0.1), new Point(1.1, 0.1), new Point(1.1, 1.1) }), Name = "" };

            Assert.Equal(a, b);
            Assert.Contains(b, new HashSet<BuildingRecord> { a });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DamagedPackLeavesTheBareSnapshot(bool wrongUpdateNo)
        {
            var first = Pack(1);
            first.DeletedRecords.Add(new DeleteItemRecord { ItemType = DataItemType.Company, ItemKey = 1 });
            // Pack 1 is valid. Pack 2 is written as file 2 but broken, either by a header UpdateNo
            // of 3 or by a wrong listed hash.
            var info = new[] { DataFiles.WritePack(updPacks, first, 1), DataFiles.WritePack(updPacks, Pack(wrongUpdateNo ? 3 : 2), 2) };
            if (!wrongUpdateNo) {
                // Flipping the low bit of the first hash byte leaves the size right and the MD5
                // wrong.
                info[1].Hash[0] ^= 1;
            }
            DataFiles.WriteUpdInfo(updPacks, info);
            var logger = new ListLogger();

            var loader = new DataSnapshotLoader(DataFiles.Snapshot(DataFiles.Records()), updPacks, logger);

            Assert.True(loader.UpdatesLoadError);
            // Single: one error message in all, not one per pack.
            Assert.Equal(LogMessageType.Error, logger.Types.Single());
            Assert.Equal(0, loader.Header.UpdateNo);
            // Pack 1's delete of company 1 is rolled back too, so the company and all three
            // contacts remain.
            Assert.Single(loader.Data[typeof(CompanyRecord)]);
            Assert.Equal(3, loader.Data[typeof(ContactRecord)].Count);
        }
    }
}
