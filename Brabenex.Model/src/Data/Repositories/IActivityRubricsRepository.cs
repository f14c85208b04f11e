/*
 * Reads activity rubrics, either all or only those with activities, or one rubric by id.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data.Repositories
{
	public interface IActivityRubricsRepository
	{
		IEnumerable<IActivityRubric> GetRubrics(bool onlyWithActivities);
		IActivityRubric GetRubricById(int rubricId);
	}
}
