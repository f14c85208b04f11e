/*
 * Rubric category with a read-only id, name and keywords.
 */
using System;

namespace Brabenex.Model.Data.Entities
{
	public interface IRubricCategory : IEquatable<IRubricCategory>
	{
		int CategoryId { get; }
		string Name { get; set; }
		string Keywords { get; set; }    
	}
}
