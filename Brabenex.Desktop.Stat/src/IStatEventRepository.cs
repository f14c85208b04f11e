/*
 * Declares event buffering with flushing, plus the flush-lock, read, clear and unlock sequence
 * StatEventManager uses for each upload.
 */
using System;
using System.Collections.Generic;

namespace Brabenex.Desktop.Stat
{
    public interface IStatEventRepository
    {
        bool IsFileLocked { get; }

        void AddEvent(StatEvent ev);
        event EventHandler EventAdded;

        bool Flush();
        bool HasAnyEvents { get; }

        bool FlushAndLockFile();
        IEnumerable<StatEvent> GetSavedEvents();
        void ClearFile();
        void UnlockFile();
    }
}
