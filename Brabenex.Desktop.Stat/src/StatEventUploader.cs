/*
 * Posts a batch of events to one report server over HTTP and reports whether the server answered
 * 200 OK. It builds a StatReportRequestData from the user id, app version and events, and writes
 * it in binary into the request body with the injected serializer. Network and HTTP errors become
 * false, so StatEventManager can try the next server. Cancellation propagates as an exception.
 */
using System.Net;
using System.IO;
using System;
using System.Collections.Generic;
using System.Threading;
using Brabenex.Model.Connection;

namespace Brabenex.Desktop.Stat
{
    public class StatEventUploader : IStatEventUploader
    {
        private readonly IStatEventSerializer eventSerializer;
        private readonly IConnectionTimeoutSettings timeoutSettings;
        
        public StatEventUploader(IStatEventSerializer eventSerializer, IConnectionTimeoutSettings timeoutSettings)
        {
            this.eventSerializer = eventSerializer;
            this.timeoutSettings = timeoutSettings;
        }
        
        public bool Upload(StatServerInfo server, Guid userId, string appVersion, List<StatEvent> events, CancellationToken cancellationToken)
        {
            // Local servers get the local connection timeout and others get the remote one;
            // WebRequest.Timeout is in milliseconds.
            var timeout = server.IsLocal ? timeoutSettings.LocalConnectionTimeout : timeoutSettings.RemoteConnectionTimeout;
            
            var request = WebRequest.Create(server.UploadUrl);
            request.Method = "POST";
            request.Timeout = timeout;
            
            try
            {
                var data = new StatReportRequestData
                {
                    AppVersion = appVersion,
                    UserId = userId,
                    Events = events
                };

                // Disposing the request stream ends the body before GetResponse waits for the
                // reply.
                using (var stream = request.GetRequestStream())
                {
                    var writer = new BinaryWriter(stream);
                    data.Write(writer, eventSerializer, cancellationToken);
                }
                
                // A cancel during or right after serialization throws OperationCanceledException,
                // which is not caught here and reaches the caller.
                cancellationToken.ThrowIfCancellationRequested();
                
                // HttpWebRequest throws WebException for error statuses, timeouts and connection
                // failures, which the catch turns into false.
                using (var response = (HttpWebResponse) request.GetResponse())
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
