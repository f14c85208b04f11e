namespace Brabenex.Desktop.Stat
{
    /// <summary>
    /// How often an event of a given kind may be recorded.
    /// </summary>
    public enum EventFixType
    {
        /// <summary>
        /// Нет ограничений на запись события.
        /// </summary>
        EachTime,

        /// <summary>
        /// Событие записывается один раз в сессию.
        /// </summary>
        OncePerSession,

        /// <summary>
        /// Событие можно записать один раз в рамках 10-минутного интервала.
        /// </summary>
        OncePer10MinInterval
    }
}
