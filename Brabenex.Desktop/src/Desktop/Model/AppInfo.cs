/*
 * Supplies IAppInfo with the AppId and Version constants from VersionInfo, which are fixed at
 * compile time.
 */
using Brabenex.Model;

namespace Brabenex.Desktop.Model {
    class AppInfo : IAppInfo {
        public string AppId {
            get {
                return VersionInfo.AppId;
            }
        }
        public string Version {
            get {
                return VersionInfo.Version;
            }
        }
    }
}
