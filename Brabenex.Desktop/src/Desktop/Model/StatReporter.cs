/*
 * One second after construction, a timer fires once. It copies the pack fields from storage while
 * holding a lock on the storage object, the same lock StatManager takes. If at least one start is
 * counted, a BackgroundWorker posts the data to each server in turn. The first 200 OK response
 * stops the loop and calls IStatManager.Reset to begin a new pack. The two built-in servers are
 * replaced when appSettings has desktopStatServers. Every failure is swallowed, which leaves the
 * pack unreset. Dispose disposes only the timer.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Timers;
using Brabenex.Desktop.Data;
using Brabenex.Model.Connection;

namespace Brabenex.Desktop.Model {
    class StatReporter : IDisposable {
        IStatPackStorage storage;
        Timer timer;
        /// <summary>
        /// Tried in array order; IsLocal chooses the request timeout.
        /// </summary>
        RemoteServerInfo[] servers;
        IStatManager statManager;

        public StatReporter(IStatPackStorage storage, IStatManager statManager) {
            this.storage = storage;
            this.statManager = statManager;
            servers = new RemoteServerInfo[]{
                new RemoteServerInfo("http://api.primary-stats.example/api", true),
                new RemoteServerInfo("http://api.backup-stats.example/api", false)
            };
            // The appSettings key desktopStatServers (URLs separated by ';', the first local) replaces these.
            var urls = ConfigurationManager.AppSettings["desktopStatServers"];
            // For example, "a;b" gives server a as local and server b as not local.
            if (urls != null)
                servers = urls.Split(';').Select((url, i) => new RemoteServerInfo(url, i == 0)).ToArray();

            //Wait for a second before trying to connect
            timer = new Timer(1000);
            timer.Elapsed += (s, e) => {
                // Elapsed is raised on a thread-pool thread, and AutoReset is on by default, so
                // stopping here makes the report run only once rather than every second.
                timer.Stop();
                this.ReportStat();
            };
            timer.Start();
        }

        private void ReportStat() {
            var data = new PushDesktopStatRequestData {
                DesktopVersion = VersionInfo.Version
            };
            // Locking storage, as StatManager does, keeps the four fields consistent with one
            // another.
            lock (this.storage) {
                data.PackId = this.storage.PackId;
                data.UserId = this.storage.UserId;
                data.StatPackFromUserDate = this.storage.StatPackRecordStarted;
                data.TimesStarted = this.storage.TimesStarted;
            }
            // Nothing is sent when no start has been counted, for example right after Reset set
            // the count to 0.
            if (data.TimesStarted <= 0) {
                return;
            }

            var bgWorker = new BackgroundWorker();
            bgWorker.DoWork += (s, e) => {
                //Notify stat
                foreach (var server in this.servers) {
                    try {
                        var req = (HttpWebRequest)WebRequest.Create(server.Url + "/stat/DesktopReport");
                        // Timeouts in milliseconds: 15 s for the local server, 30 s for the
                        // others.
                        req.Timeout = server.IsLocal ? 15000 : 30000;
                        req.Method = "POST";
                        using (var stream = req.GetRequestStream()) {
                            using (var writer = new BinaryWriter(stream)) {
                                data.Write(writer);
                            }
                        }
                        // GetResponse throws WebException for error status codes, so those
                        // failures reach the catch block and the next server is tried.
                        using (var resp = (HttpWebResponse)req.GetResponse()) {
                            if (resp.StatusCode == HttpStatusCode.OK) {
                                //if we successfully posted stats, reset our stat pack
                                this.statManager.Reset();
                                // Only the first server that accepts the data receives it.
                                break;
                            }
                        }
                    }
                    catch (Exception) {
                        //try next server
                    }
                }
            };
            bgWorker.RunWorkerAsync();
        }


        #region IDisposable Members
        public void Dispose() {
            // A post that is already running on the worker is not stopped.
            this.timer.Dispose();
        }
        #endregion
    }
}
