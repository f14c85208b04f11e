/*
 * Abstracts server access: fetching the updates description, and streams for an installer, an
 * update package or a building sort index.
 */
using System.IO;

namespace Brabenex.Desktop.Data
{
    public interface IUpdaterService
    {
        DataUpdatesInfo GetUpdatesInfo(string serverUrl);

        Stream GetInstallerStream(string serverUrl, string version);

        Stream GetUpdatePackageStream(string serverUrl, int snapshotId, int updateNo);

        Stream GetBuildingSortIndexStream(string serverUrl, int snapshotId);
    }
}
