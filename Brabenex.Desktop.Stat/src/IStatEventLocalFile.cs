/*
 * Declares locking, clearing, positioning, and reader and writer access for a local event file.
 */
using System.IO;
using System.Threading;

namespace Brabenex.Desktop.Stat
{
    public interface IStatEventLocalFile
    {
        bool IsLocked { get; }
        bool Lock();
        void Unlock();
        void Clear();
        bool GetIsEmpty();
        void MoveToEnd();
        void MoveToStart();
        BinaryReader GetReader();
        BinaryWriter GetWriter();
    }
}
