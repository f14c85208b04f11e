namespace Brabenex.Desktop.Stat
{
    /// <summary>
    /// Numeric values are stored with events, so they must not change.
    /// </summary>
    public enum RubricExpandedSourceType
    {
        Company = 1,
        Search = 3,
        CompanyRubricNavigator = 10,
        Navigator = 17
    }
}
