/*
 * Describes one report server: its upload address, whether it is local, and whether it is enabled.
 */
namespace Brabenex.Desktop.Stat
{
    public class StatServerInfo
    {
        public string UploadUrl { get; set; }
        public bool IsLocal { get; set; }
        public bool IsEnabled { get; set; }
    }
}
