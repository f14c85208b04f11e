namespace Brabenex.Desktop.Stat
{
    /// <summary>
    /// Определяет, как часто можно писать событие.
    /// </summary>
    public interface IStatEventFixTypeProvider
    {
        /// <summary>
        /// Возвращает, как часто можно писать событие.
        /// </summary>
        /// <param name="ev">Объект события.</param>
        EventFixType GetEventFixType(StatEvent ev);
    }
}
