/*
 * Declares writing and reading single events with binary streams.
 */
using System.IO;

namespace Brabenex.Desktop.Stat
{
    public interface IStatEventSerializer
    {
        void Serialize(StatEvent ev, BinaryWriter writer);
        StatEvent DeserializeStatEvent(BinaryReader reader);
    }
}
