namespace Brabenex.Desktop.Model {
    /// <summary>
    /// Reset begins a new pack; LogStartup counts a start.
    /// </summary>
    interface IStatManager {
        //Start a new stat pack
        void Reset();
        //Log startup in a pack
        void LogStartup();
    }
}
