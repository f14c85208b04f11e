using System.Collections.Generic;
using System.IO;

namespace Brabenex.Desktop.Stat {
  //this class acts as a combination of an in-memory cache and a storage file
  //it stores events in memory until specifically flushed to the file
  //process:
  //new events are added => stored in memory until events are flushed
  //events are flushed => stored in memory cache until file is unlocked
  public class StatEventRepository : IStatEventRepository {

    public event System.EventHandler EventAdded;
    
    IStatEventLocalFile file;
    List<StatEvent> eventCache;
    IStatEventSerializer serializer;
    
    public StatEventRepository(IStatEventLocalFile file, IStatEventSerializer serializer) {
      this.file = file;
      this.serializer = serializer;
      this.eventCache = new List<StatEvent>();
    }

    public bool IsFileLocked {
      get { return file.IsLocked; }
    }

    public void AddEvent(StatEvent ev) {
      lock (eventCache)
        eventCache.Add(ev);
      RaiseEventAdded();
    }

    void RaiseEventAdded() {
      if (EventAdded != null)
        EventAdded(this, System.EventArgs.Empty);
    }

    bool Flush(bool leaveLocked) {
      // With nothing cached nothing is written, but a lock is still taken when leaveLocked is set.
      if (eventCache.Count > 0) {
        if (!file.Lock())
          return false;
        try {
          BinaryWriter writer = file.GetWriter();

          if (file.GetIsEmpty()) {
            //new file, need to add events count first
            writer.Write(eventCache.Count);
          } else {
            // The old total is read first, then the position goes back to the start so the new
            // total overwrites it in place, then to the end so the events are appended after the
            // saved ones.
            int oldCount = file.GetReader().ReadInt32();
            file.MoveToStart();
            //update count at start of file
            writer.Write(oldCount + eventCache.Count);

            file.MoveToEnd();
          }

          foreach (StatEvent ev in eventCache) {
            serializer.Serialize(ev, writer);
          }

          // The cache is cleared only after every event has been serialized, so a throwing
          // serializer leaves the events in memory.
          eventCache.Clear();
        } catch {
          // A failed write unlocks the file even when leaveLocked is set, since callers unlock
          // only after a successful flush.
          file.Unlock();
          throw;
        } finally {
          if (!leaveLocked)
            file.Unlock();
        }
        return true;
      } else
        return (!leaveLocked || file.Lock());
    }

    public bool Flush() {
      lock (eventCache)
        return Flush(false);
    }

    public bool HasAnyEvents {
      get { return eventCache.Count > 0 || !file.GetIsEmpty(); }
    }

    public bool FlushAndLockFile() {
      lock (eventCache)
        return Flush(true);
    }


    /// <summary>
    /// Runs lazily, so the file is read only while the result is enumerated.
    /// </summary>
    public IEnumerable<StatEvent> GetSavedEvents() {
      if (file.GetIsEmpty())
        yield break;

      file.MoveToStart();
      BinaryReader reader = file.GetReader();
      int eventsCount = reader.ReadInt32();
      for (int i = 0; i < eventsCount; i ++) {
        yield return serializer.DeserializeStatEvent(reader);
      }
      
      //don't dispose the reader
    }

    public void ClearFile() {
      file.Clear();
    }


    public void UnlockFile() {
      file.Unlock();
    }
  }
}
