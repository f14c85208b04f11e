/*
 * Maps a StatEventType value to a new, empty event object of the matching class. Each call returns
 * a separate instance whose properties keep their defaults, so callers fill them in afterward.
 * Every member of StatEventType has a case, and any other value gives null.
 */
namespace Brabenex.Desktop.Stat
{
    /// <summary>
    /// Creates stat event instances by event type.
    /// </summary>
    public static class StatEventByTypeFactory
    {
        /// <summary>
        /// Get instance of StatEvent base on StatEventType.
        /// </summary>
        /// <param name="type">Stat event type</param>
        /// <returns>Stat event instance</returns>
        public static StatEvent GetNewStatEvent(StatEventType type)
        {
            // Each case returns a new object, so callers never share an instance between events.
            switch (type)
            {
                case StatEventType.ChmArticleImpression:
                    return new ChmArticleImpressionStatEvent();
                case StatEventType.EmailClick:
                    return new EmailClickStatEvent();
                case StatEventType.KeyObjectExpanded:
                    return new KeyObjectExpandedStatEvent();
                case StatEventType.MapAdImpression:
                    return new MapAdImpressionStatEvent();
                case StatEventType.RubricExpanded:
                    return new RubricExpandedStatEvent();
                case StatEventType.ShowHiddenContacts:
                    return new ShowHiddenContactsStatEvent();
                case StatEventType.ZoomToOffice:
                    return new ZoomToOfficeStatEvent();
                case StatEventType.ProgramStarted:
                    return new ProgramStartedStatEvent();
                case StatEventType.DataUpdated:
                    return new DataUpdatedStatEvent();
                case StatEventType.NewDataPack:
                    return new NewDataPackStatEvent();
                case StatEventType.StartupAdImpression:
                    return new StartupAdImpressionStatEvent();
                case StatEventType.StartupAdClick:
                    return new StartupAdClickStatEvent();
                // Values outside the listed types, such as 0 or the unused 11–13, produce null,
                // and callers must check for it.
                default:
                    return null;
            }
        }
    }
}
