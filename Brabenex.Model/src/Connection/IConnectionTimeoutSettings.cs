namespace Brabenex.Model.Connection
{
    /// <summary>
    /// Timeouts in milliseconds for servers on the local network and on the Internet.
    /// </summary>
    public interface IConnectionTimeoutSettings
    {
        int LocalConnectionTimeout { get; }
        int RemoteConnectionTimeout { get; }
    }
}
