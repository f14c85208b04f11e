/*
 * Declares sending a batch of events to one server and reporting success as a boolean.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Brabenex.Desktop.Stat
{
    public interface IStatEventUploader
    {
        bool Upload(StatServerInfo server, Guid userId, string appVersion, List<StatEvent> events, CancellationToken cancellationToken);
    }
}
