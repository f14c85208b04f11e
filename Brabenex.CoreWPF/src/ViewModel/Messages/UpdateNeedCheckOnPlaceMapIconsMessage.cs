using System.Windows;
using Brabenex.Geom;

namespace Brabenex.ViewModel.Messages
{
    /// <summary>
    /// Carries a visibility flag for the map icons that are checked when placed.
    /// </summary>
    public class UpdateNeedCheckOnPlaceMapIconsMessage
    {
        public bool IsVisible { get; private set; }

        public UpdateNeedCheckOnPlaceMapIconsMessage(bool isVisible)
        {
            IsVisible = isVisible;
        }
    }
}
