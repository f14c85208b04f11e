/*
 * Declares access to report servers and a notification when their list changes.
 */
using System;

namespace Brabenex.Desktop.Stat
{
    public interface IStatServerListProvider
    {
        StatServerInfo[] GetStatServers(bool enabledOnly);
        event EventHandler StatServerListChanged;
    }
}
