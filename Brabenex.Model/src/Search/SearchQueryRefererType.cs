/*
 * Where a search query came from; members are implicit, with Default being 0.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
	public enum SearchQueryRefererType
	{
		Default,
		Search,
		Company,
		Activity,
		MapAd,
		MapAdSlide,
		CompanyRubricNavigator,
		BuildingPopup,
		ActivityRubricNavigator,
		Special,
		StartupAd,
		HotItem,
		Branch,
	}
}
