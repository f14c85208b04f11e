/*
 * Identifies the application kind an event came from, by numeric code.
 */
namespace Brabenex.Desktop.Stat
{
    public enum StatEventSourceApp
    {
        Unknown = 0,
        Desktop = 1,
        Android = 2
    }
}
