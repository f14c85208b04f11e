/*
 * Declares start, stop, state, and flush and upload timing settings for an event manager.
 */
using System.Threading.Tasks;
using Brabenex.Model;

namespace Brabenex.Desktop.Stat
{
    public interface IStatEventManager
    {
        StatEventManagerState State { get; }
        void Start(bool beginUpload);
        Task StopAsync();
        
        int FlushOnNthEvent { get; set; }
        int FlushInterval { get; set; }
        int UploadInterval { get; set; }
    }
}
