/*
 * Describes an updater that works in the background: UpdateAsync starts checking the given servers
 * against the local database, CancelAsync asks it to stop, and events report progress and
 * completion.
 */
using System.Collections.Generic;
using Brabenex.Diagnostics;

namespace Brabenex.Desktop.Data
{
    public interface IDataUpdater
    {
        event System.EventHandler<DataUpdateCompletedEventArgs> UpdateCompleted;

        event System.EventHandler<DataUpdateProgressChangedEventArgs> ProgressChanged;

        void UpdateAsync(string appVersion, ILocalDatabaseInfo dbInfo, IEnumerable<UpdateServerSettings> serversToUse);

        void CancelAsync();

        bool IsBusy { get; }

        ILogger Logger { get; }

        bool CancelationPending { get; }
    }
}
