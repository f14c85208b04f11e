namespace Brabenex.Desktop {
    /// <summary>
    /// AppId is used in web requests; Version is sent with stats and is the LastNewVersion default.
    /// </summary>
    public static class VersionInfo {
        /// <summary>
        /// A string identifying the app in web requests
        /// </summary>
        public const string AppId = "Brabenex.Desktop";
        /// <summary>
        /// App version
        /// </summary>
        public const string Version = "1.1.3";
    }
}
