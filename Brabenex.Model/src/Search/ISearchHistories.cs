namespace Brabenex.Model.Search
{
	/// <summary>
	/// История поиска компаний
	/// </summary>
	public interface ICompanySearchHistory : ISearchHistory<CompanySearchQueryInfo>
	{
	}

	/// <summary>
	/// История поиска мероприятий
	/// </summary>
	public interface IActivitySearchHistory : ISearchHistory<ActivitySearchQueryInfo>
	{
	}

	/// <summary>
	/// История поиска маршрутов
	/// </summary>
	public interface IRouteSearchHistory : ISearchHistory<RouteSearchQueryInfo>
	{
	}
}
