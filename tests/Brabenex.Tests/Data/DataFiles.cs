/*
 * Builds the sample data and on-disk files that the loader, updater and program tests read.
 * Records returns a linked set of records. Snapshot serialises any record list into a client
 * snapshot stream in the reader's type order. WritePack and WriteUpdInfo lay out update packs and
 * the updInfo.xml that lists them under one folder, and the infos WritePack returns are meant to
 * be passed on to WriteUpdInfo. A building sorted index file must be written before WriteUpdInfo
 * runs for it to be listed. ListLogger keeps only the type of each logged message so tests can
 * count errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Brabenex.Data.Packaging;
using Brabenex.Desktop.Data;
using Brabenex.Diagnostics;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Tests.Data
{
    /// <summary>
    /// Records of every snapshot type, linked to company 1 and activity 1, and the files made of them.
    /// </summary>
    static class DataFiles
    {
        /// <summary>
        /// Written into the snapshot header and returned by DataUpdaterTests.LocalDatabase; one
        /// fixed value keeps ActualDate comparisons exact.
        /// </summary>
        public static readonly DateTime SnapshotDate = new DateTime(2024, 1, 10, 12, 0, 0);

        /// <summary>
        /// Returns a new list on each call, so a test may add to it freely. Ids cross-reference:
        /// the road and the address use street 1, the office and activity place point at building
        /// 2, and the three contacts belong to the company, the office and the activity. Those
        /// links are what cascade deletes act on in the loader tests. Building 2 is listed before
        /// building 1, and the snapshot keeps that order, which the loader reports back as
        /// BuildingIndices 2, 1.
        /// </summary>
        public static List<DataRecord> Records()
        {
            // Shared by the road, the map object and both buildings' polygons.
            var square = new[] { new Point(0.1, 0.1), new Point(1.1, 0.1), new Point(1.1, 1.1) };
            return new List<DataRecord> {
                new StreetRecord { StreetId = 1, Name = "Ленина" },
                new RoadRecord { RoadId = 1, StreetId = 1, Vertices = square, RoadType = RoadType.Primary },
                new AddressRecord { AddressId = 1, StreetId = 1, HouseNo = "5а" },
                new BuildingRecord { BuildingId = 2, AddressId = 1, BuildingType = 3, Geom = new Polygon(square), LabelCenter = new Point(0.3, 0.7), Floors = 5, Name = "ТЦ" },
                new BuildingRecord { BuildingId = 1, Geom = new Polygon(square), Name = "", HideHouseNo = true },
                new RubricCategoryRecord { CategoryId = 1, Name = "Еда", Keywords = "" },
                new RubricRecord { RubricId = 1, Name = "Кафе", Keywords = "кофе", CategoryId = 1 },
                new CompanyRecord { CompanyId = 1, Name = "Ромашка", Keywords = "", AdText = "", AdSubTitle = "", ImageInNavigator = new byte[] { 1, 2 }, ChmArticle = new byte[] { 3 } },
                new CompanyOfficeRecord { CompanyOfficeId = 1, CompanyId = 1, AddressId = 1, CertainBuildingId = 2, Name = "", ServiceHours = "9-18", OfficeLocation = "" },
                new CompanyRubricRecord { CompanyId = 1, RubricId = 1, Index = 2 },
                new MapObjectRecord { MapObjectId = 1, MapObjectType = 2, Name = "Парк", Vertices = square },
                new ActivityRubricRecord { RubricId = 1, Name = "Концерты", Keywords = "" },
                new ActivityRecord { ActivityId = 1, Name = "Концерт", MinAge = 12, TimeDetails = "19:00", TicketAndPriceDetails = "", SpecialRequirements = "", Details = "", FreeKeywords = "", PaidKeywords = "", ImageInNavigator = new byte[] { 4 } },
                new ActivityRubricLinkRecord { ActivityId = 1, RubricId = 1 },
                new ActivityPlaceRecord { ActivityPlaceId = 1, ActivityId = 1, BuildingId = 2, Point = new Point(0.5, 0.25), PointDescription = "" },
                new ActivityCalendarItemRecord { ActivityCalendarItemId = 1, ActivityId = 1, Type = ActivityCalendarItemType.ContinuedDateRange, DateFrom = new DateTime(2024, 5, 1), DateTo = new DateTime(2024, 5, 3) },
                new ActivityCalendarItemRecord { ActivityCalendarItemId = 2, ActivityId = 1, Type = ActivityCalendarItemType.EveryDay, DateFrom = new DateTime(2024, 6, 1), DateTo = new DateTime(2024, 6, 30), SortIndex = 1 },
                new ActivityCompanyRecord { ActivityId = 1, CompanyId = 1, CompanyRole = ActivityCompanyRole.Sponsor },
                new ContactRecord { ContactId = 1, ContactType = 1, Value = "22-33-44", Description = "", CompanyId = 1 },
                new ContactRecord { ContactId = 2, ContactType = 1, Value = "22-33-45", Description = "", OfficeId = 1 },
                new ContactRecord { ContactId = 3, ContactType = 2, Value = "a@b.example", Description = "", ActivityId = 1 },
                new MapAdRecord { MapAdId = 1, ImageData = new byte[] { 5, 6 }, ImageWidth = 10, ImageHeight = 20, MinZoom = 0.5, CompanyOfficeId = 1 },
                new MapAdSlideRecord { MapAdSlideId = 1, ControlId = "Image", ImageData = new byte[] { 7 }, ImageWidth = 3, ImageHeight = 4, CompanyId = 1, Url = "" },
                new PTRouteMasterRecord { RouteMasterId = 1, Ref = "5", Details = "" },
                new PTRouteRecord { RouteId = 1, RouteMasterId = 1, DepartureTime = "6:00", Index = 1 },
                new PTRouteSegmentRecord { RouteSegmentId = 1, RouteId = 1, RoadId = 1, IsBackward = true },
                new PTStopRecord { StopId = 1, Name = "Центр", Location = new Point(3.3, 4.4) },
                new PTRouteStopRecord { RouteStopId = 1, RouteId = 1, Index = 1, StopId = 1 },
                new StartupAdRecord { StartupAdId = 1, Url = "http://example.org", IsVisible = true, ExpireDate = new DateTime(2030, 1, 1) },
            };
        }

        /// <summary>
        /// Writes the header, then for each type in the reader's ProcessingSequence a count
        /// followed by that type's records, so the stream has the layout the reader walks. A type
        /// with no records still gets a zero count, and a record whose exact type is not in the
        /// sequence is not written at all.
        /// </summary>
        public static MemoryStream Snapshot(IEnumerable<DataRecord> records)
        {
            var output = new MemoryStream();
            var writer = new ClientDataSnapshotWriter(output);
            // SnapshotId 1 is the id that WritePack and WriteUpdInfo also use, so their packs
            // apply to this snapshot.
            writer.WriteHeader(new ClientSnapshotHeaderRecord { SnapshotId = 1, LastUpdated = SnapshotDate });
            foreach (var type in ClientDataSnapshotReader.ProcessingSequence) {
                // Matches the exact runtime type, not is-a, so a subclass record is never written
                // under its base type.
                var ofType = records.Where(r => r.GetType() == type).ToList();
                writer.BeginWriteRecords(type, ofType.Count);
                ofType.ForEach(writer.WriteRecord);
            }
            writer.EnsureDone();
            // Rewinds so the loader reads from the start without seeking.
            output.Position = 0;
            return output;
        }

        /// <summary>
        /// Writes the records as the data.dat beside the program, which Database reads before the
        /// embedded one; the caller deletes the file whose path this returns.
        /// </summary>
        public static string WriteBesideProgram(IEnumerable<DataRecord> records)
        {
            // The directory of the running executable, taken from the first command-line argument;
            // under a test runner that is the runner's directory.
            var dataFile = Path.Combine(Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]), "data.dat");
            // Overwrites any data.dat already there.
            File.WriteAllBytes(dataFile, Snapshot(records).ToArray());
            return dataFile;
        }

        /// <summary>
        /// Writes the pack as u{updateNo}.dat of snapshot 1 under folder and describes it for updInfo.xml.
        /// </summary>
        public static DataUpdatePackageInfo WritePack(string folder, ClientDataUpdPack pack, int updateNo)
        {
            // Uses the loader's own naming for pack files, so the loader and updater find the
            // file; the snapshot id is 1 whatever the pack header says.
            var path = DataSnapshotLoader.GetUpdatePackFilename(folder, 1, updateNo);
            // The pack path may lie in a folder that does not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var output = File.Create(path)) {
                pack.Write(output);
            }
            // Size and MD5 are taken from the file as written, after the using block has closed
            // it, so they match the bytes the loader later checks.
            var data = File.ReadAllBytes(path);
            return new DataUpdatePackageInfo { UpdateNo = updateNo, Size = data.Length, Hash = MD5.Create().ComputeHash(data) };
        }

        /// <summary>
        /// Writes updInfo.xml for snapshot 1 with the given packs in the order passed.
        /// </summary>
        public static void WriteUpdInfo(string folder, params DataUpdatePackageInfo[] packs)
        {
            var snapshot = new DataSnapshotUpdateInfo { SnapshotId = 1, UpdatePackages = packs.ToList() };
            var bsi = DataSnapshotLoader.GetBuildingSortedIndexFilename(folder, 1);
            // The building sorted index is listed only if its file already exists, so callers
            // write it first.
            if (File.Exists(bsi)) {
                snapshot.BsiSize = (int)new FileInfo(bsi).Length;
                snapshot.BsiHash = MD5.Create().ComputeHash(File.ReadAllBytes(bsi));
            }
            // Installer version 1.0 is what app versions are compared against: in
            // DataUpdaterTests, 1.0 is up to date and 0.9 gets NeedNewSWVersion.
            var info = new DataUpdatesInfo { LastInstallerVersion = "1.0", DataSnapshotsInfo = new List<DataSnapshotUpdateInfo> { snapshot } };
            XmlSerializer<DataUpdatesInfo>.Serialize(info, DataSnapshotLoader.GetUpdInfoPath(folder));
        }
    }

    /// <summary>
    /// Records the type of each Log call in call order and ignores the text and arguments; Debug
    /// calls record nothing, so Types counts only Log messages.
    /// </summary>
    class ListLogger : ILogger
    {
        public readonly List<LogMessageType> Types = new List<LogMessageType>();

        public void Log(LogMessageType type, string format, params object[] args)
        {
            Types.Add(type);
        }

        public void Debug(string format, params object[] args)
        {
        }
    }
}
