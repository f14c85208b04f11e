/*
 * Immutable holder for one WPF Rect value set by the constructor.
 */
using System.Windows;

namespace Brabenex.ViewModel.Messages
{
    public class ShiftMapToIncludeRectMessage
    {
        public Rect Rect { get; private set; }

        public ShiftMapToIncludeRectMessage(Rect rect)
        {
            Rect = rect;
        }
    }
}
