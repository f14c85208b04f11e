/*
 * Numbers the server data kinds from 1 upward, each member one higher than the last (StartupAd is
 * 25), so inserting or reordering members shifts the values of all later ones.
 */
namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Серверный тип данных.
    /// </summary>
    public enum DataItemType
    {
        ActivityCalendarItem = 1,
        ActivityCompany,
        ActivityPlace,
        Activity,
        ActivityRubricLink,
        ActivityRubric,
        Address,
        Building,
        CompanyOffice,
        Company,
        CompanyRubric,
        Contact,
        MapObject,
        Road,
        RubricCategory,
        Rubric,
        Street,
        MapAd,
        MapAdSlide,
        PTRoute,
        PTRouteMaster,
        PTStop,
        PTRouteSegment,
        PTRouteStop,
        StartupAd
    }
}
