/*
 * Lists the kinds of activity search query; no values are explicit, so Rubric is 0.
 */
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data;

namespace Brabenex.Model.Search
{
	public enum ActivitySearchQueryType
	{
		Rubric,
		Phone,
		Street,
		Address,
		CompanyOrganized,
		CompanySponsored,
		Activity,
		Building,
		Text,
		Start,
		Filtered,
		Favorite,
		Similar
	}
}
