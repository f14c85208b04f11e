/*
 * Wraps the local event file as an exclusively opened stream. Lock opens it with no sharing and
 * reports failure as false, and Unlock closes it. Clear, MoveToStart and MoveToEnd need the lock
 * and throw InvalidOperationException without it. GetReader and GetWriter wrap the stream that
 * Lock opened, so they belong between Lock and Unlock.
 */
using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    public class StatEventLocalFile: IStatEventLocalFile
    {
        private FileStream file;
        private string path;

        public StatEventLocalFile(IStatEventLocalFilePathProvider filenameProvider)
        {
            path = filenameProvider.GetFilePath();
        }

        public bool IsLocked { get; private set; }

        public bool Lock()
        {
            // A second Lock while the file is held returns false and leaves the open stream in
            // place.
            if (IsLocked) return false;
            try
            {
                // FileShare.None keeps other handles out until Unlock; any open failure, such as
                // the file being held elsewhere, returns false instead of throwing.
                file = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            } catch (Exception)
            {
                return false;
            }
            IsLocked = true;
            return true;
        }

        public void Unlock()
        {
            if (IsLocked)
            {
                file.Dispose();
                file = null;
                IsLocked = false;
            }
        }

        public void Clear()
        {
            CheckLocked();
            file.SetLength(0);
        }

        public bool GetIsEmpty()
        {
            if (IsLocked)
            {
                return file.Length == 0;
            }
            // If the lock cannot be taken, it reports the file as not empty. The temporary lock is
            // released in finally even when reading Length throws.
            if (!Lock()) return false;
            bool res;
            try
            {
                res = file.Length == 0;
            } finally
            {
                Unlock();
            }
            return res;
        }

        public void MoveToEnd()
        {
            CheckLocked();
            file.Seek(0, SeekOrigin.End);
        }

        private void CheckLocked()
        {
            if (!IsLocked) throw new InvalidOperationException("File must be locked");
        }

        public void MoveToStart()
        {
            CheckLocked();
            file.Seek(0, SeekOrigin.Begin);
        }

        public BinaryReader GetReader()
        {
            return new BinaryReader(file);
        }

        public BinaryWriter GetWriter()
        {
            return new BinaryWriter(file);
        }
    }
}
