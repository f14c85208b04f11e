/*
 * Fetches update resources from a server through WebRequest, using the same layout as the local
 * store: updInfo.xml at the root and one folder per snapshot, named by its four-digit zero-padded
 * ID. Each method first makes sure the server URL ends with a slash so the relative path can be
 * appended.
 */
using System;
using System.Net;
using System.IO;
using System.Xml.Serialization;

namespace Brabenex.Desktop.Data
{
    public class UpdaterService : IUpdaterService
    {
        public DataUpdatesInfo GetUpdatesInfo(string serverUrl)
        {
            if (!serverUrl.EndsWith("/"))
            {
                serverUrl += "/";
            }
            WebResponse response = WebRequest.Create(serverUrl + "updInfo.xml").GetResponse();
            Stream stream = response.GetResponseStream();

            var serializer = new XmlSerializer(typeof(DataUpdatesInfo));
            // The response is disposed only after the description has been fully deserialized from
            // its stream.
            using (response)
            {
                return (DataUpdatesInfo)serializer.Deserialize(stream);
            }
        }

        public Stream GetInstallerStream(string serverUrl, string version)
        {
            if (!serverUrl.EndsWith("/"))
            {
                serverUrl += "/";
            }
            WebResponse response = WebRequest.Create(serverUrl + "Brabenex.Desktop_Setup_" + version + ".exe").GetResponse();
            // The returned stream belongs to the caller, and closing it releases the underlying
            // response.
            return response.GetResponseStream();
        }

        public Stream GetUpdatePackageStream(string serverUrl, int snapshotId, int updateNo)
        {
            if (!serverUrl.EndsWith("/"))
            {
                serverUrl += "/";
            }
            // For example, snapshot 12 and update 3 request s0012/u0003.dat under the server root.
            WebResponse response = WebRequest.Create(serverUrl + string.Format("s{0:0000}/u{1:0000}.dat", snapshotId, updateNo)).GetResponse();
            return response.GetResponseStream();
        }

        public Stream GetBuildingSortIndexStream(string serverUrl, int snapshotId)
        {
            if (!serverUrl.EndsWith("/"))
            {
                serverUrl += "/";
            }
            WebResponse response = WebRequest.Create(serverUrl + string.Format("s{0:0000}/bsi.dat", snapshotId)).GetResponse();
            return response.GetResponseStream();
        }
    }
}
