/*
 * Declares a source for the local event file's path.
 */
namespace Brabenex.Desktop.Stat
{
    public interface IStatEventLocalFilePathProvider
    {
        string GetFilePath();
    }
}
