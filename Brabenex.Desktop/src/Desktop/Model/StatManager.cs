using System;

namespace Brabenex.Desktop.Model {
    /// <summary>
    /// Counts starts in the current stat pack, which StatReporter uploads and then resets.
    /// </summary>
    class StatManager : IStatManager {
        IStatPackStorage storage;
        IAppRestarter appRestarter;


        public StatManager(IStatPackStorage storage, IAppRestarter appRestarter) {
            this.appRestarter = appRestarter;
            this.storage = storage;
        }


        public void Reset() {
            // The lock is on the storage object, the same one StatReporter locks, so resets and
            // counter updates do not interleave.
            lock (this.storage) {
                this.storage.PackId = Guid.NewGuid();
                this.storage.TimesStarted = 0;
            }
        }


        public void LogStartup() {
            //We think that we have already logged the startup if app was just restarted
            //This is not a precise measurement but our data will be unique enough anyway
            //because besides app restarts user start counter is always set to 1
            //(on stat dispatch)
            if (this.appRestarter.IsRestarted) {
                // A restarted app skips the count, so one user session counts only once.
                return;
            }

            lock (this.storage) {
                int counter = this.storage.TimesStarted;
                this.storage.TimesStarted = counter + 1;
                //If user just started the app resetting starts counter whilst posting
                //statistics info left current stat pack record date unaltered,
                //we want to set it up right even if it is his first run towards
                //next stat pack
                if (counter == 0) {
                    // The first start in a new pack records when that pack began.
                    this.storage.StatPackRecordStarted = DateTime.Now;
                }
            }
        }
    }
}
