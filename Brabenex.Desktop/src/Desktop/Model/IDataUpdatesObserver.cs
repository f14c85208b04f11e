using System;

namespace Brabenex.Desktop.Model {
    /// <summary>
    /// Must check whether mobile database was updated
    /// instead of map and directory data
    /// and update last data snapshot date registry option
    /// </summary>
    public interface IDataUpdatesObserver {
        /// <summary>
        /// Whether an update for mobile database appeared since last application start
        /// </summary>
        /// <value>
        /// <c>true</c> if [was data updated]; otherwise, <c>false</c>.
        /// </value>
        bool WasDataUpdated { get; }
        /// <summary>
        /// Date and time when data updates were last applied
        /// </summary>
        DateTime LastDataUpdate { get; }
    }
}
