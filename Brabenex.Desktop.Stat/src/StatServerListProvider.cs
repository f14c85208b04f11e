/*
 * Builds the list of report servers, either from the statReportServers application setting or from
 * two built-in entries. Each entry records an upload URL, whether it is local, which selects the
 * uploader's timeout, and whether it is enabled. StatServerProvider reads this list at
 * construction and again when StatServerListChanged is raised.
 */
using System;
using System.Configuration;
using System.Linq;

namespace Brabenex.Desktop.Stat
{
    public class StatServerListProvider : IStatServerListProvider
    {
        public StatServerInfo[] GetStatServers(bool enabledOnly)
        {
            // The appSettings key statReportServers (upload URLs separated by ';', the first local) replaces the servers below.
            var urls = ConfigurationManager.AppSettings["statReportServers"];
            if (urls != null)
                return urls.Split(';').Select((url, i) => new StatServerInfo { UploadUrl = url, IsLocal = i == 0, IsEnabled = true }).ToArray();
            // Without the setting, two built-in servers are returned, a local one first and then a
            // remote one.
            return new []
                   {
                       new StatServerInfo
                       {
                           UploadUrl = "http://api.statsone.example/api/Stat/PostReport",
                           IsLocal = true,
                           IsEnabled = true
                       },
                       new StatServerInfo
                       {
                           UploadUrl = "http://api.statstwo.example/api/Stat/PostReport",
                           IsLocal = false,
                           IsEnabled = true
                       }
                   };
        }

        /// <summary>
        /// StatServerProvider reloads its list and resets its position when this is raised.
        /// </summary>
        public event EventHandler StatServerListChanged;

        private void RaiseStatServerListChanged()
        {
            StatServerListChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
