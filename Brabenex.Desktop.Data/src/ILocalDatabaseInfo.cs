/*
 * Exposes the local snapshot ID, applied update number, timestamp and package folder.
 */
using System;

namespace Brabenex.Desktop.Data
{
    public interface ILocalDatabaseInfo
    {
        int SnapshotId { get; }

        int UpdateNo { get; }

        DateTime LastUpdated { get; }

        string UpdPacksPath { get; }
    }
}
