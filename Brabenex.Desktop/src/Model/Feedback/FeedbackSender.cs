/*
 * Sends a feedback request on a BackgroundWorker in two steps. It first probes each configured
 * server's id.txt until one answers 200, then POSTs the serialized request to that server's
 * /fb/send. Progress is mapped to FeedbackSenderState values, and listeners hear about each change
 * through StateChanged. The callback receives true only when the POST returns 200. It receives
 * false on failure and is not called at all on cancellation. Starting a new send cancels any
 * running one, and the completion handler ignores workers that have been replaced.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;

namespace Brabenex.Model.Feedback
{
    internal class FeedbackSender : IFeedbackSender
    {
        /// <summary>
        /// IsLocal only picks the probe timeout: 15 s for a local server, 30 s for the others.
        /// </summary>
        private class FeedbackServerInfo
        {
            public string Url;
            public bool IsLocal;
        }

        /// <summary>
        /// Tried in array order. The static constructor replaces the whole list when the config key
        /// is present.
        /// </summary>
        private static FeedbackServerInfo[] servers = new FeedbackServerInfo[]
        {
            new FeedbackServerInfo { Url = "http://api.feedback-local.example/api", IsLocal = true },
            new FeedbackServerInfo { Url = "http://api.feedback.example/api", IsLocal = false }
        };

        static FeedbackSender()
        {
            // The appSettings key feedbackServers (URLs separated by ';', the first local) replaces these.
            var urls = ConfigurationManager.AppSettings["feedbackServers"];
            // For example, "a;b" gives server a as local with a 15 s probe, and server b as remote
            // with a 30 s probe.
            if (urls != null)
                servers = urls.Split(';').Select((url, i) => new FeedbackServerInfo { Url = url, IsLocal = i == 0 }).ToArray();
        }

        private BackgroundWorker bgWorker;
        private IFeedbackRequestSerializer serializer;
        /// <summary>
        /// The index of the last server that answered a probe. Later sends start probing there, so
        /// servers before it are not probed again by this instance.
        /// </summary>
        private int tryServersFromIndex = 0;

        public FeedbackSender(IFeedbackRequestSerializer serializer)
        {
            this.serializer = serializer;
        }

        public event EventHandler StateChanged;

        public void SendFeedbackRequest(FeedbackRequestData data, Action<SendFeedbackResult> callback)
        {
            // Only asks the previous worker to stop. Its completion is then ignored by the s ==
            // bgWorker check, because bgWorker has been replaced.
            CancelRequest();
            bgWorker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            UpdateState(FeedbackSenderState.ConnectingToServer);
            bgWorker.DoWork += (s, e) =>
                {
                    var w = s as BackgroundWorker;

                    FeedbackServerInfo serverInfo = null;

                    // try to find any available server
                    for (int i = tryServersFromIndex; i < servers.Length; ++i)
                    {
                        var server = servers[i];
                        var serverRequest = (HttpWebRequest)WebRequest.Create(server.Url + "/id.txt");
                        serverRequest.Timeout = server.IsLocal ? 15000 : 30000;
                        try
                        {
                            using (var serverResponse = (HttpWebResponse)serverRequest.GetResponse())
                            {
                                if (serverResponse.StatusCode == HttpStatusCode.OK)
                                {
                                    serverInfo = server;
                                    tryServersFromIndex = i;
                                    break;
                                }
                            }
                        }
                        catch // if some error
                        {
                        }
                        if (w.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    // With no reachable server, Result stays null, and the completion handler
                    // reports Error with a failed callback.
                    if (serverInfo == null)
                        return;
                    
                    // send plain data to server
                    w.ReportProgress(0, FeedbackSenderState.SendingData);
                    var feedbackRequest = WebRequest.Create(serverInfo.Url + "/fb/send");
                    feedbackRequest.Method = "POST";
                    feedbackRequest.ContentType = "text/xml";
                    // The request body is written and its stream closed before GetResponse, which
                    // sends the POST.
                    using (var fs = feedbackRequest.GetRequestStream())
                    {
                        // RequestDataType uses the runtime type of data, so a subclass is named
                        // rather than the declared FeedbackRequestData.
                        var requestModel = new FeedbackRequestModel
                        {
                            Generator = Brabenex.Desktop.VersionInfo.AppId,
                            GeneratorVersion = Brabenex.Desktop.VersionInfo.Version,
                            RequestDataType = data.GetType().Name,
                            Data = data
                        };
                        serializer.Serialize(fs, requestModel);
                    }
                    // An error status throws here, and the worker finishes with e.Error set, which
                    // leads to the Error state. Cancellation is checked only after the server has
                    // already replied.
                    using (var feedbackResponse = (HttpWebResponse)feedbackRequest.GetResponse())
                    {
                        if (w.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        else if (feedbackResponse.StatusCode == HttpStatusCode.OK)
                        {
                            // Only 200 sets Result. Any other success code, such as 204, leaves it
                            // null and is reported as a failure.
                            e.Result = true;
                        }
                    }
                };
            bgWorker.ProgressChanged += (s, e) =>
                {
                    UpdateState((FeedbackSenderState)e.UserState);
                };
            bgWorker.RunWorkerCompleted += (s, e) =>
                {
                    // Ignores a worker that has since been replaced by a newer SendFeedbackRequest
                    // call.
                    if (s == bgWorker)
                    {
                        // Result may be read only when the work neither failed nor was cancelled.
                        if (e.Error == null && !e.Cancelled && e.Result is bool && (bool)e.Result)
                        {
                            UpdateState(FeedbackSenderState.Done);
                            callback(new SendFeedbackResult(true));
                        }
                        else if (e.Cancelled)
                        {
                            // A cancelled send changes the state, but the callback is not invoked.
                            UpdateState(FeedbackSenderState.Canceled);
                        }
                        else
                        {
                            UpdateState(FeedbackSenderState.Error);
                            callback(new SendFeedbackResult(false));
                        }
                    }
                };
            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Does nothing when no worker exists or the worker has finished. CancelAsync only sets
        /// CancellationPending, which the work checks between probes and after the POST reply.
        /// </summary>
        public void CancelRequest()
        {
            if (bgWorker != null && bgWorker.IsBusy)
                bgWorker.CancelAsync();
        }

        public FeedbackSenderState State { get; private set; }

        private void UpdateState(FeedbackSenderState state)
        {
            // StateChanged fires only on a real change, so setting the same state twice raises it
            // once.
            if (State != state)
            {
                State = state;

                if (StateChanged != null)
                    StateChanged(this, EventArgs.Empty);
            }
        }
    }
}
