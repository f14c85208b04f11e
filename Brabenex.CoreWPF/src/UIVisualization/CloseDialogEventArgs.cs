/*
 * Event data that carries an optional dialog result when a view model asks its window to close.
 * Empty is a shared instance with no result.
 */
using System;

namespace Brabenex.UIVisualization
{
    public class CloseDialogEventArgs : EventArgs
    {
        public static readonly CloseDialogEventArgs Empty = new CloseDialogEventArgs();

        public bool? DialogResult{ get; private set; }

        public CloseDialogEventArgs(bool? dialogResult)
        {
            this.DialogResult = dialogResult;
        }

        private CloseDialogEventArgs()
        {
            this.DialogResult = null;
        }
    }
}
