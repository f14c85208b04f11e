/*
 * Declares a cursor over report servers: the current one and a move to the next.
 */
namespace Brabenex.Desktop.Stat
{
    public interface IStatServerProvider
    {
        StatServerInfo GetCurrentServer();
        StatServerInfo MoveToNextEnabledServer();
    }
}
