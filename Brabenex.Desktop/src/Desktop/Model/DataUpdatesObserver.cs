using System;
using Brabenex.Desktop.Data;
using Brabenex.Model;

namespace Brabenex.Desktop.Model {
    /// <summary>
    /// Implements a singleton object representing information about updates of our mobile database
    /// </summary>
    public class DataUpdatesObserver : IDataUpdatesObserver {
        /// <summary>
        /// Whether an update for mobile database appeared since last application start
        /// </summary>
        public bool WasDataUpdated { get; private set; }


        /// <summary>
        /// Date and time when data updates were last applied
        /// </summary>
        public DateTime LastDataUpdate { get; private set; }


        /// <summary>
        /// Syncs the stored snapshot date with the database's last update time, and flags an update
        /// only when that time is newer than the stored one.
        /// </summary>
        public DataUpdatesObserver(ILocalDatabaseInfo dbInfo, INewVersionCheckInfo versionCheckInfo) {
            this.LastDataUpdate = dbInfo.LastUpdated;
            // A negative result means the database is newer than the stored date; a positive one
            // means the stored date is ahead; zero leaves the stored date as it is.
            int snapshotDateComparedToLastUpdate = versionCheckInfo.LastDataSnapshotDate.CompareTo(LastDataUpdate);
            //Update last fetched data timestamp in registry
            //and remember whether version updates were noticed
            if (snapshotDateComparedToLastUpdate < 0) {
                //We haven't performed app launch since the moment we fetched data,
                //update happened since last application launch
                versionCheckInfo.LastDataSnapshotDate = this.LastDataUpdate;
                // Only a newer database counts as an update; a stored date that is ahead is reset
                // without raising the flag.
                this.WasDataUpdated = true;
            } else if (snapshotDateComparedToLastUpdate > 0) {
                //We haven't noticed previous data update since last app run,
                //so we should update date stamp in registry
                versionCheckInfo.LastDataSnapshotDate = this.LastDataUpdate;
            }
        }
    }
}
