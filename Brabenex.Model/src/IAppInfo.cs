namespace Brabenex.Model
{
    /// <summary>
    /// The program's id and version, as sent to the servers.
    /// </summary>
    public interface IAppInfo
    {
        string AppId { get; }
        string Version { get; }
    }
}
