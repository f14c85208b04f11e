/*
 * Lets a view model ask its non-modal window to come to the front.
 */
using System;

namespace Brabenex.UIVisualization
{
    public interface INotifyActivate
    {
        event EventHandler Activated;
    }
}
