/*
 * Kinds of company search query, numbered implicitly from Rubric at 0.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
	public enum CompanySearchQueryType
	{
		Rubric,
		Phone,
		Street,
		Address,
		Company,
		CompanyOffice,
		Building,
		Text,
		Start,
		Auto,
		NearestTo,
		Favorite
	}
}
