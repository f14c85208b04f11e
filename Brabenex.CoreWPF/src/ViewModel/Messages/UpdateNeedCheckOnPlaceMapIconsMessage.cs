using System.Windows;
using Brabenex.Geom;

namespace Brabenex.ViewModel.Messages
{
    /// <summary>
    /// Carries a visibility flag for the map icons of offices that need an on-site check.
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
