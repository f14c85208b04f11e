/*
 * Identifies a key object kind, stored in a single byte.
 */
namespace Brabenex.Desktop.Stat
{
    public enum KeyObjectType : byte
    {
        Company = 1,
        Activity = 2
    }
}
