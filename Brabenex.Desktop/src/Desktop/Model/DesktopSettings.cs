/*
 * Keeps desktop settings as values under the current user's Brabenex.Desktop registry key, using
 * RegistrySettings' GetValue and SetValue. Each read passes a default that is used when the value
 * is absent. The constructor loads UserId and PackId from 16-byte arrays, creating and saving a
 * new Guid for either one that is missing, so later runs reuse it. Dates are stored as ints
 * through EncodeDate and DecodeDate, which count seconds from baseYear. PackId is cached in a
 * field and written through on set, while the other properties call GetValue or SetValue on every
 * access.
 */
using System;
using Brabenex.Desktop.Stat;
using Brabenex.Model;
using Brabenex.Model.Connection;


namespace Brabenex.Desktop.Model {
    /// <summary>
    /// Represents some desktop-specific application settings
    /// Some settings are stored in our HKEY_CURRENT_USER registry key
    /// UserId is stored in a separate setting
    /// </summary>
    class DesktopSettings : RegistrySettings, 
        IContactSettings, IStatPackStorage,
        INewVersionCheckInfo,
        IDesktopUserIdProvider,
        IConnectionTimeoutSettings,
        ILastDisplayedStartupAdIndexStorage {
        const string regKey = @"HKEY_CURRENT_USER\Software\Brabenex\Brabenex.Desktop";
        /// <summary>
        /// Cached copy of PackId, set by the constructor and kept in step by the PackId setter.
        /// </summary>
        Guid packId;


        public Guid UserId { get; private set; }


        /// <summary>
        /// Constructs settings from defaults and registry values
        /// </summary>
        public DesktopSettings()
            : base(regKey) {

            //Get user id from a separate setting as it's different from other 
            //registry settings in that it is generated on-the-fly
            byte[] guid = GetValue<byte[]>("UserId", null);
            // No stored id yet: a fresh one is generated and saved at once, so every later run
            // gets the same UserId.
            if (guid == null) {
                UserId = Guid.NewGuid();
                SetValue("UserId", UserId.ToByteArray());
            }
            else {
                // new Guid throws ArgumentException if the stored array is not exactly 16 bytes
                // long.
                UserId = new Guid(guid);
            }

            // Same load-or-create pattern as UserId, but the result goes into the packId field
            // behind the PackId property.
            guid = GetValue<byte[]>("PackId", null);
            if (guid == null) {
                packId = Guid.NewGuid();
                SetValue("PackId", packId.ToByteArray());
            }
            else {
                packId = new Guid(guid);
            }
        }


        #region IContactSettings Members
        public string SenderEmail {
            get {
                return this.GetValue<string>("SenderEmail", null);
            }
            set {
                this.SetValue("SenderEmail", value);
            }
        }

        public string SenderPhone {
            get {
                return this.GetValue<string>("SenderPhone", null);
            }
            set {
                this.SetValue("SenderPhone", value);
            }
        }

        public string SenderDetails {
            get {
                return this.GetValue<string>("SenderDetails", null);
            }
            set {
                this.SetValue("SenderDetails", value);
            }
        }
        #endregion

        //Number of times app was started
        public int TimesStarted {
            get {
                // Reads 0 until a start has been stored.
                return GetValue("TimesStarted", 0);
            }
            set {
                SetValue("TimesStarted", value);
            }
        }


        public string LastNewVersion {
            get {
                // Until a value is stored, this returns the running version itself.
                return GetValue("LastNewVersion", VersionInfo.Version);
            }
            set {
                SetValue("LastNewVersion", value);
            }
        }


        public DateTime LastNewVersionCheckDate {
            get {
                // A stored 0, or no value at all, decodes to DateTime.MinValue.
                return DecodeDate(GetValue("LastNewVersionCheckDate", 0));
            }
            set {
                SetValue("LastNewVersionCheckDate",  EncodeDate(value));
            }
        }


        const int baseYear = 2012;
        /// <summary>
        /// Packs the date into an int: the seconds since the start of baseYear, read back as
        /// unsigned, so years 2012 to 2147 fit. For example, 2012-01-02 00:01:05 packs to 86465.
        /// </summary>
        private int EncodeDate(DateTime date) {
            // Ticks divided by TicksPerSecond drops any fraction of a second, and the date's Kind
            // is ignored, so a round trip loses sub-second precision.
            var seconds = (date - new DateTime(baseYear, 1, 1)).Ticks / TimeSpan.TicksPerSecond;
            // Any date out of that range is stored as 0, which reads back as DateTime.MinValue.
            if (seconds < 0 || seconds > uint.MaxValue) {
                return 0;
            }
            // Counts above int.MaxValue (dates from about 2080 on) wrap to negative ints here;
            // DecodeDate's uint cast turns them back.
            return (int)seconds;
        }

        public Guid PackId {
            get {
                return this.packId;
            }
            set {
                // The registry is written before the field, so if SetValue throws, the cached
                // packId keeps its old value.
                this.SetValue("PackId", value.ToByteArray());
                this.packId = value;
            }
        }

        private DateTime DecodeDate(int dateEncoded) {
            if (dateEncoded == 0) {
                return DateTime.MinValue;
            }
            // The uint cast restores the large counts that were stored as negative ints; for
            // example, -1 reads as 4294967295 seconds.
            return new DateTime(baseYear, 1, 1).AddSeconds((uint)dateEncoded);
        }

        public DateTime StatPackRecordStarted {
            get {
                return DecodeDate(GetValue("StatPackRecordStarted", 0));
            }
            set {
                SetValue("StatPackRecordStarted", EncodeDate(value));
            }
        }

        public DateTime LastDataSnapshotDate {
            get {
                return DecodeDate(GetValue("LastDataSnapshotDate", 0));
            }
            set {
                SetValue("LastDataSnapshotDate", EncodeDate(value));
            }
        }


        public int StatPackRecordStartedEncoded {
            // The same registry value as StatPackRecordStarted, returned raw as stored, without
            // decoding.
            get { return GetValue("StatPackRecordStarted", 0); }
        }


        public int RemoteConnectionTimeout {
            // Read-only here; 15000 is used when the registry has no value.
            get { return GetValue("RemoteConnectionTimeout", 15000); }
        }
        public int LocalConnectionTimeout {
            get { return GetValue("LocalConnectionTimeout", 8000); }
        }

        /// <summary>
        /// Explicit interface implementation, so it is reachable only through an
        /// ILastDisplayedStartupAdIndexStorage reference. When nothing is stored, it returns -1.
        /// </summary>
        int ILastDisplayedStartupAdIndexStorage.GetLastIndex() {
            return GetValue<int>("LastDisplayedStartupAdIndex", -1);
        }
        void ILastDisplayedStartupAdIndexStorage.SetLastIndex(int newIndex) {
            SetValue<int>("LastDisplayedStartupAdIndex", newIndex);
        }
    }
}
