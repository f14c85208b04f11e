using System;

namespace Brabenex.Model
{
    /// <summary>
    /// What the last check for a new program version found, and the date of the data it ran on.
    /// </summary>
    public interface INewVersionCheckInfo
    {
        string LastNewVersion { get; set; }
        DateTime LastNewVersionCheckDate { get; set; }
        DateTime LastDataSnapshotDate { get; set; }
    }
}
