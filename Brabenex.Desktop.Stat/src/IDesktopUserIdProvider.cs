/*
 * Supplies the user id that StatEventManager sends with each upload.
 */
using System;

namespace Brabenex.Desktop.Stat
{
    public interface IDesktopUserIdProvider
    {
        Guid UserId { get; }
    }
}
