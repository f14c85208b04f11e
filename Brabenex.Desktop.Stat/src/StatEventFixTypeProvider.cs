/*
 * Maps each event type to a recording rule for the logger: once per session, at most once per ten
 * minutes, or every time.
 */
namespace Brabenex.Desktop.Stat
{
    public class StatEventFixTypeProvider: IStatEventFixTypeProvider
    {
        public EventFixType GetEventFixType(StatEvent ev)
        {
            switch (ev.EventType)
            {
                case StatEventType.ChmArticleImpression:
                case StatEventType.DataUpdated:
                case StatEventType.ProgramStarted:
                    return EventFixType.OncePerSession;
                case StatEventType.EmailClick:
                case StatEventType.KeyObjectExpanded:
                case StatEventType.MapAdImpression:
                case StatEventType.RubricExpanded:
                case StatEventType.ShowHiddenContacts:
                case StatEventType.ZoomToOffice:
                    return EventFixType.OncePer10MinInterval;
                // Any type not listed, including StartupAdClick and NewDataPack, is recorded on
                // each call.
                default:
                    return EventFixType.EachTime;
            }
        }
    }
}
