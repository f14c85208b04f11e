/*
 * Declares a single entry point for recording one statistics event.
 */
namespace Brabenex.Desktop.Stat
{
    public interface IStatEventLogger
    {
        void LogStatEvent(StatEvent ev);
    }
}
