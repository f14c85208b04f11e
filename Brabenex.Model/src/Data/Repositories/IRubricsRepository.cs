/*
 * Reads rubrics, either only those with companies or filtered by an ICompanyFilter, single rubrics
 * by id, and categories by id.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data.Repositories
{
	public interface IRubricsRepository
	{
		IEnumerable<IRubric> GetRubrics(bool onlyWithCompanies, IncludeChildren includeChildren = null);
		IEnumerable<IRubric> GetRubricsFilteredByCompanies(ICompanyFilter companyFilter, IncludeChildren includeChildren = null);
		IRubric GetRubricById(int rubricId, IncludeChildren includeChildren = null);
		IRubricCategory GetCategoryById(int categoryId);
	}
}
