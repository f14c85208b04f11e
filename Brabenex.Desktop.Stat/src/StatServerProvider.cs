/*
 * Tracks the current report server in the enabled list and steps through it in a circle for
 * StatEventManager's upload rounds. The list is reloaded whenever the list provider signals a
 * change.
 */
namespace Brabenex.Desktop.Stat
{
    public class StatServerProvider : IStatServerProvider
    {
        private StatServerInfo[] servers;
        private int currentIndex;

        public StatServerProvider(IStatServerListProvider serverListProvider)
        {
            servers = serverListProvider.GetStatServers(true);
            serverListProvider.StatServerListChanged += (s, e) =>
            {
                servers = serverListProvider.GetStatServers(true);
                // A reload restarts at the first server, since the old index may not fit the new
                // list.
                currentIndex = 0;
            };
        }

        public StatServerInfo GetCurrentServer()
        {
            // Returns null when no server is available.
            return servers.Length > 0 ? servers[currentIndex] : null;
        }

        public StatServerInfo MoveToNextEnabledServer()
        {
            // Wraps around: with two servers the index goes 0, 1, 0, which lets the upload loop
            // detect its return to the first server.
            currentIndex = (currentIndex + 1) % servers.Length;

            return GetCurrentServer();
        }
    }
}
