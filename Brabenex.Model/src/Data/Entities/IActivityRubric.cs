using System;

namespace Brabenex.Model.Data.Entities
{
	/// <summary>
	/// A rubric that activities are filed under.
	/// </summary>
	public interface IActivityRubric : IEquatable<IActivityRubric>
	{
		int RubricId { get; }
		string Name { get; set; }
		string Keywords { get; set; }
	}
}
