/*
 * Builds the in-memory client database by reading a base snapshot from a stream into one sorted
 * list per record type, keyed by record key, and then layering locally stored update packages over
 * it. Before any package is applied, each one listed in updInfo.xml for this snapshot, plus the
 * optional building sort index, is checked against its listed size and MD5. Packages are replayed
 * in ascending update number; each applies deletions with cascades, then replacements, then
 * additions, and advances the header. If anything throws along the way, all tables are discarded,
 * the base snapshot is read again from the start of the stream, and UpdatesLoadError is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Brabenex.Data.Packaging;
using Brabenex.Diagnostics;

namespace Brabenex.Desktop.Data
{
    public class DataSnapshotLoader : ClientSnapshotDataIndex
    {
        /// <summary>
        /// One MD5 instance reused by every CheckFile call.
        /// </summary>
        private static readonly MD5 md5 = MD5.Create();

        /// <summary>
        /// Record types in the order the snapshot stores them; ReadSnapshot reads tables in exactly
        /// this order, and the count presizes the Data dictionary.
        /// </summary>
        private static readonly Type[] types = ClientDataSnapshotReader.ProcessingSequence;

        /// <summary>
        /// Building keys in the order they appear in the snapshot, an order the sorted list does
        /// not keep; replaced wholesale by the sort index file when the updates supply one.
        /// </summary>
        private List<int> buildingIndices;

        public override List<int> BuildingIndices
        {
            get { return buildingIndices; }
        }

        public ClientSnapshotHeaderRecord Header { get; private set; }
        /// <summary>
        /// True when the package set failed its checks or applying it threw; in both cases the
        /// loaded data is the bare snapshot.
        /// </summary>
        public bool UpdatesLoadError { get; private set; }

        /// <summary>
        /// The input stream must be seekable, because the fallback path rewinds it and reads it a
        /// second time.
        /// </summary>
        public DataSnapshotLoader(Stream input, string updPacksPath, ILogger logger)
        {
            Data = new Dictionary<Type, SortedList<object, DataRecord>>(types.Length);

            ReadSnapshot(input);

            try
            {
                UpdatesLoadError = !ApplyUpdates(updPacksPath, logger);
            }
            catch (Exception ex)
            {
                logger.Log(LogMessageType.Error, "Ошибка при загрузке пакетов обновлений: {0}", ex.Message);
                UpdatesLoadError = true;
                // Packages applied before the failure may already have changed the tables, so the
                // tables are rebuilt from scratch rather than patched back.
                Data = new Dictionary<Type, SortedList<object, DataRecord>>(types.Length);
                input.Seek(0, SeekOrigin.Begin);
                ReadSnapshot(input);
            }
        }

        private bool ApplyUpdates(string updPacksPath, ILogger logger)
        {
            int snapshotId = Header.SnapshotId;
            // With no updates description there is nothing to apply, and that counts as success.
            if (!File.Exists(GetUpdInfoPath(updPacksPath)))
            {
                return true;
            }
            var updInfo = XmlSerializer<DataUpdatesInfo>.Deserialize(GetUpdInfoPath(updPacksPath));
            // SingleOrDefault throws if this snapshot is listed twice; the constructor catches
            // that and reloads the base snapshot.
            var snapshotInfo = updInfo.DataSnapshotsInfo.SingleOrDefault(sn => sn.SnapshotId == snapshotId);

            if (snapshotInfo == null)
            {
                return true;
            }

            // Every package is verified before any is applied, so a corrupt set leaves the data
            // untouched.
            if (!snapshotInfo.UpdatePackages.All(
                pack => CheckFile(
                    GetUpdatePackFilename(updPacksPath, snapshotId, pack.UpdateNo),
                    pack.Size,
                    pack.Hash)))
            {
                logger.Log(LogMessageType.Error, "Локальный набор обновлений поврежден, загружены только данные базового снимка");
                return false;
            }

            // A zero BsiSize means this snapshot has no building sort index to check or load.
            var needBsi = snapshotInfo.BsiSize > 0;

            if (needBsi && !CheckFile(GetBuildingSortedIndexFilename(updPacksPath, snapshotId), snapshotInfo.BsiSize, snapshotInfo.BsiHash))
            {
                logger.Log(LogMessageType.Error, "Локальный набор обновлений поврежден, загружены только данные базового снимка");
                return false;
            }

            // The ascending order matters because ApplyUpdate requires each package to be exactly
            // one past the header's current UpdateNo. For example, a header at 2 accepts packages
            // 3, 4 and 5 in turn, but if 4 is missing, package 5 throws.
            foreach (var pack in snapshotInfo.UpdatePackages.OrderBy(p => p.UpdateNo))
            {
                using (FileStream input = File.OpenRead(GetUpdatePackFilename(updPacksPath, snapshotId, pack.UpdateNo)))
                {
                    ApplyUpdate(input);
                }
            }
            if (needBsi)
            {
                var bsiPath = GetBuildingSortedIndexFilename(updPacksPath, snapshotId);
                // The index file replaces the building order that ReadSnapshot captured.
                buildingIndices = SortedBuildingsIndexFile.Read(bsiPath);
            }


            return true;
        }

        /// <summary>
        /// The length is compared first, so an absent or wrongly sized file is rejected without
        /// hashing; otherwise the whole file is hashed and compared byte by byte with the expected
        /// digest.
        /// </summary>
        public static bool CheckFile(string path, int size, byte[] hash)
        {
            var info = new FileInfo(path);
            if (!info.Exists || info.Length != size)
            {
                return false;
            }
            using (var package = File.OpenRead(path))
            {
                return md5.ComputeHash(package).SequenceEqual(hash);
            }
        }

        /// <summary>
        /// Applies one package in a fixed order: deletions and their cascades, then replacements,
        /// then additions, and the header last. A failed check or lookup throws with the tables
        /// partly changed, which the constructor handles by reloading.
        /// </summary>
        private void ApplyUpdate(Stream input)
        {
            var upd = new ClientDataUpdPackReader(input);

            var updHeader = (ClientUpdPackHeaderRecord)upd.ReadHeader();
            // The package must belong to this snapshot and directly follow the update already
            // applied.
            if (updHeader.SnapshotId != Header.SnapshotId || updHeader.UpdateNo != Header.UpdateNo + 1)
            {
                throw new Exception("Ошибка при загрузке данных");
            }

            upd.BeginReadRecords<DeleteItemRecord>();

            // Only these three owner types are tracked, because the cascades below start from
            // them.
            var deletedKeys = new Dictionary<Type, HashSet<int>>
                {
                    { typeof(CompanyRecord), new HashSet<int>() },
                    { typeof(ActivityRecord), new HashSet<int>() },
                    { typeof(CompanyOfficeRecord), new HashSet<int>() }
                };

            foreach (var del in upd.ReadRecords<DeleteItemRecord>())
            {
                var type = del.GetRecordType();
                // Data[type] throws for a type outside the processing sequence; removing a key
                // that is not there is silently ignored.
                Data[type].Remove(del.ItemKey);

                if (deletedKeys.ContainsKey(type))
                {
                    // The unboxing cast requires these owner types to have int keys.
                    deletedKeys[type].Add((int)del.ItemKey);
                }
            }

            // Offices of deleted companies are removed too, and their IDs join the deleted-office
            // set so the contact pass below also drops those offices' contacts; this is why
            // offices are handled before contacts.
            var companyOfficeData = Data[typeof(CompanyOfficeRecord)];
            // Walking backwards keeps the indices of unvisited entries valid across RemoveAt.
            for (int i = companyOfficeData.Count - 1; i >= 0; i--)
            {
                var cor = (CompanyOfficeRecord)companyOfficeData.Values[i];
                if (deletedKeys[typeof(CompanyRecord)].Contains(cor.CompanyId))
                {
                    companyOfficeData.RemoveAt(i);
                    deletedKeys[typeof(CompanyOfficeRecord)].Add(cor.CompanyOfficeId);
                }
            }

            var contactData = Data[typeof(ContactRecord)];
            for (int i = contactData.Count - 1; i >= 0; i--)
            {
                var con = (ContactRecord)contactData.Values[i];
                Type type = null;
                int id = 0;
                // A contact's owner is its first positive ID in the order company, activity,
                // office. For example, CompanyId 0 with ActivityId 7 checks only activity 7, and a
                // contact with no positive ID is kept.
                if (con.CompanyId > 0)
                {
                    type = typeof(CompanyRecord);
                    id = con.CompanyId;
                }
                else if (con.ActivityId > 0)
                {
                    type = typeof(ActivityRecord);
                    id = con.ActivityId;
                }
                else if (con.OfficeId > 0)
                {
                    type = typeof(CompanyOfficeRecord);
                    id = con.OfficeId;
                }
                if (type != null && deletedKeys[type].Contains(id))
                {
                    contactData.RemoveAt(i);
                }
            }

            var companyRubricData = Data[typeof(CompanyRubricRecord)];
            for (int i = companyRubricData.Count - 1; i >= 0; i--)
            {
                var crr = (CompanyRubricRecord)companyRubricData.Values[i];
                if (deletedKeys[typeof(CompanyRecord)].Contains(crr.CompanyId))
                {
                    companyRubricData.RemoveAt(i);
                }
            }

            var deletedActivityKeys = deletedKeys[typeof(ActivityRecord)];

            // The four activity-dependent tables are scanned only when at least one activity was
            // deleted.
            if (deletedActivityKeys.Any())
            {
                var activityDependentData = Data[typeof(ActivityPlaceRecord)];
                for (int i = activityDependentData.Count - 1; i >= 0; i--)
                {
                    var record = (ActivityPlaceRecord)activityDependentData.Values[i];
                    if (deletedActivityKeys.Contains(record.ActivityId))
                    {
                        activityDependentData.RemoveAt(i);
                    }
                }
                activityDependentData = Data[typeof(ActivityCompanyRecord)];
                for (int i = activityDependentData.Count - 1; i >= 0; i--)
                {
                    var record = (ActivityCompanyRecord)activityDependentData.Values[i];
                    if (deletedActivityKeys.Contains(record.ActivityId))
                    {
                        activityDependentData.RemoveAt(i);
                    }
                }
                activityDependentData = Data[typeof(ActivityCalendarItemRecord)];
                for (int i = activityDependentData.Count - 1; i >= 0; i--)
                {
                    var record = (ActivityCalendarItemRecord)activityDependentData.Values[i];
                    if (deletedActivityKeys.Contains(record.ActivityId))
                    {
                        activityDependentData.RemoveAt(i);
                    }
                }
                activityDependentData = Data[typeof(ActivityRubricLinkRecord)];
                for (int i = activityDependentData.Count - 1; i >= 0; i--)
                {
                    var record = (ActivityRubricLinkRecord)activityDependentData.Values[i];
                    if (deletedActivityKeys.Contains(record.ActivityId))
                    {
                        activityDependentData.RemoveAt(i);
                    }
                }
            }

            // Updates replace whole records; the flags mark heavy fields the package leaves out,
            // which are first copied over from the stored record.
            upd.BeginReadRecords<UpdateItemRecord>();
            foreach (var item in upd.ReadRecords<UpdateItemRecord>())
            {
                var type = item.GetRecordType();

                // When a flag is set, the stored record must exist, otherwise the lookup throws.
                if (type == typeof(CompanyRecord) && item.ImageIsNotChanged)
                {
                    var c = (CompanyRecord)Data[type][item.Item.Key];
                    ((CompanyRecord)item.Item).ImageInNavigator = c.ImageInNavigator;
                }
                else if (type == typeof(ActivityRecord) && item.ImageIsNotChanged)
                {
                    var c = (ActivityRecord)Data[type][item.Item.Key];
                    ((ActivityRecord)item.Item).ImageInNavigator = c.ImageInNavigator;
                }
                else if (type == typeof(MapAdRecord) && item.ImageIsNotChanged)
                {
                    var old = (MapAdRecord)Data[type][item.Item.Key];
                    var cur = (MapAdRecord)item.Item;
                    cur.ImageData = old.ImageData;
                    cur.ImageHeight = old.ImageHeight;
                    cur.ImageWidth = old.ImageWidth;
                }
                else if (type == typeof(StartupAdRecord) && item.ImageIsNotChanged)
                {
                    var old = (StartupAdRecord)Data[type][item.Item.Key];
                    var cur = (StartupAdRecord)item.Item;
                    cur.ImageData = old.ImageData;
                    cur.ImageHeight = old.ImageHeight;
                    cur.ImageWidth = old.ImageWidth;
                }
                else if (type == typeof(MapAdSlideRecord) && item.ImageIsNotChanged)
                {
                    var old = (MapAdSlideRecord)Data[type][item.Item.Key];
                    var cur = (MapAdSlideRecord)item.Item;
                    cur.ImageData = old.ImageData;
                    cur.ImageHeight = old.ImageHeight;
                    cur.ImageWidth = old.ImageWidth;
                }

                // The article flag is checked independently of the image flag, so a record can
                // keep both its old image and its old article.
                if (type == typeof(CompanyRecord) && item.ChmArticleIsNotChanged)
                {
                    var c = (CompanyRecord)Data[type][item.Item.Key];
                    ((CompanyRecord)item.Item).ChmArticle = c.ChmArticle;
                }
                else if (type == typeof(ActivityRecord) && item.ChmArticleIsNotChanged)
                {
                    var c = (ActivityRecord)Data[type][item.Item.Key];
                    ((ActivityRecord)item.Item).ChmArticle = c.ChmArticle;
                }

                // The indexer replaces the existing entry, or adds a new one if the key is absent.
                Data[type][item.Item.Key] = item.Item;
            }

            upd.BeginReadRecords<AddItemRecord>();
            foreach (var add in upd.ReadRecords<AddItemRecord>())
            {
                var type = add.GetRecordType();
                // Add throws on a key that is already present, which sends the whole load to the
                // fallback.
                Data[type].Add(add.Item.Key, add.Item);
            }

            // The header is advanced last, so the next package's continuity check sees this update
            // number.
            Header.UpdateNo = updHeader.UpdateNo;
            Header.LastUpdated = updHeader.LastUpdated;
        }

        /// <summary>
        /// Путь к файлу с информацией об обновлениях.
        /// </summary>
        /// <param name="basePath">Путь к базовой папке.</param>
        public static string GetUpdInfoPath(string basePath)
        {
            return Path.Combine(basePath, "updInfo.xml");
        }

        /// <summary>
        /// Путь к папке со снимком.
        /// </summary>
        /// <param name="basePath">Путь к папке-хранилищу.</param>
        /// <param name="snapshotId">Идентификатор снимка.</param>
        public static string GetSnapshotPath(string basePath, int snapshotId)
        {
            // A separator is added only when the base is non-empty and lacks one, followed by the
            // zero-padded folder. For example, store and 12 give store\s0012\, while IDs above
            // 9999 simply get more digits.
            var path = new StringBuilder(basePath);
            if (path.Length > 0 && path[path.Length - 1] != Path.DirectorySeparatorChar)
            {
                path.Append(Path.DirectorySeparatorChar);
            }
            path.Append(string.Format(@"s{0:0000}\", snapshotId));
            return path.ToString();
        }

        /// <summary>
        /// Полный путь к файлу со снимком.
        /// </summary>
        /// <param name="basePath">Путь к папке-хранилищу.</param>
        /// <param name="snapshotId">Идентификатор снимка.</param>
        public static string GetSnapshotFilename(string basePath, int snapshotId)
        {
            return string.Concat(GetSnapshotPath(basePath, snapshotId), "data.dat");
        }

        /// <summary>
        /// Полный путь к файлу локального пакета обновлений.
        /// </summary>
        /// <param name="basePath">Путь к папке-хранилищу.</param>
        /// <param name="snapshotId">Идентификатор снимка-родителя.</param>
        /// <param name="updateNo">Номер обновления в рамках снимка.</param>
        public static string GetUpdatePackFilename(string basePath, int snapshotId, int updateNo)
        {
            return string.Format("{0}u{1:0000}.dat", GetSnapshotPath(basePath, snapshotId), updateNo);
        }

        /// <summary>
        /// Полный путь к файлу индекса сортировки списка зданий.
        /// </summary>
        /// <param name="basePath">Путь к папке-хранилищу.</param>
        /// <param name="snapshotId">Идентификатор снимка-родителя.</param>
        public static string GetBuildingSortedIndexFilename(string basePath, int snapshotId)
        {
            return string.Concat(GetSnapshotPath(basePath, snapshotId), "bsi.dat");
        }

        /// <summary>
        /// Tables are read in the processing sequence. Each table's announced count presizes its
        /// list, and a duplicate key within a table throws from Add.
        /// </summary>
        private void ReadSnapshot(Stream input)
        {
            var reader = new ClientDataSnapshotReader(input);

            Header = (ClientSnapshotHeaderRecord)reader.ReadHeader();

            foreach (var t in types)
            {
                int count = reader.BeginReadRecords(t);
                var d = new SortedList<object, DataRecord>(count);

                // Building keys are also collected in file order, because the sorted list will
                // reorder them by key.
                var buildings = t == typeof(BuildingRecord);
                if (buildings)
                {
                    buildingIndices = new List<int>(count);
                }
                Data.Add(t, d);

                foreach (var r in reader.ReadRecords(t))
                {
                    d.Add(r.Key, r);
                    if (buildings)
                    {
                        BuildingIndices.Add((int)r.Key);
                    }
                }
            }

            reader.EnsureDone();
        }

        /// <summary>
        /// Holds the timestamp of the last applied package, or the snapshot's own timestamp if no
        /// package was applied.
        /// </summary>
        public override DateTime ActualDate
        {
            get { return Header.LastUpdated; }
        }
    }
}
