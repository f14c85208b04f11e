/*
 * Lets a view model ask the window showing it to close, with a result.
 */
using System;

namespace Brabenex.UIVisualization
{
    public interface INotifyClose
    {
        event EventHandler<CloseDialogEventArgs> Closed;
    }
}
