/*
 * Declares a rubric with name, leaf name, keywords and a settable category.
 */
using System;

namespace Brabenex.Model.Data.Entities
{
	public interface IRubric : INamed, IEquatable<IRubric>
	{
		int RubricId { get; }
		string Name { get; set; }
		string LeafName { get; }
		string Keywords { get; set; }
		IRubricCategory Category { get; set; }
	}
}
