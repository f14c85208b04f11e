/*
 * Numeric event type codes; StatEventByTypeFactory maps each one to an event class.
 */
namespace Brabenex.Desktop.Stat
{
    public enum StatEventType
    {
        MapAdImpression = 1,
        ChmArticleImpression = 2,
        RubricExpanded = 3,
        ZoomToOffice = 4,
        ShowHiddenContacts = 5,
        EmailClick = 6,
        KeyObjectExpanded = 7,
        ProgramStarted = 8,
        DataUpdated = 9,
        NewDataPack = 10,
        /// <summary>
        /// Values 11 to 13 are not defined, so new types must avoid reusing existing numbers.
        /// </summary>
        StartupAdImpression = 14,
        StartupAdClick = 15,
    }
}
