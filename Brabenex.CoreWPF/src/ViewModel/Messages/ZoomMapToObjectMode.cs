/*
 * Modes for showing a map object: Normal, popup only or zoom only.
 */
namespace Brabenex.ViewModel.Messages
{
    public enum ZoomMapToObjectMode
    {
        Normal,
        PopupOnly,
        ZoomOnly
    }
}
