/*
 * Lifecycle states reported by StatEventManager through its State property.
 */
namespace Brabenex.Desktop.Stat
{
    public enum StatEventManagerState
    {
        Inactive,
        Idle,
        Uploading,
        Error
    }
}
