/*
 * Links a company to one rubric at a settable Index position.
 */
using System;

namespace Brabenex.Model.Data.Entities
{
	public interface ICompanyRubric : IEquatable<ICompanyRubric>
	{
		int Index { get; set; }
		IRubric Rubric { get; }
	}
}
