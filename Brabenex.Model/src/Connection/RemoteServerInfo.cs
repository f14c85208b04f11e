namespace Brabenex.Model.Connection
{
    /// <summary>
    /// A server's base URL, and whether it is on the local network.
    /// </summary>
    public class RemoteServerInfo
    {
        public RemoteServerInfo(string url, bool isLocal)
        {
            Url = url;
            IsLocal = isLocal;
        }

        public string Url { get; private set; }
        public bool IsLocal { get; private set; }
    }
}
