/*
 * States an events uploader can report, by numeric code.
 */
namespace Brabenex.Desktop.Stat
{
    public enum StatEventsUploaderState
    {
        Idle = 0,
        Connecting = 1,
        Connected = 2,
        Uploading = 3,
        Error = 4
    }
}
