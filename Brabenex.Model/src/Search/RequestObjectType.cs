/*
 * Flags of searchable object kinds; Company | Address is 5, and All sets the low 16 bits.
 */
using System;

namespace Brabenex.Model.Search
{
	[Flags]
	public enum RequestObjectType
	{
		None = 0,
		Company = 1,
		Rubric = 2,
		Address = 4,
		Street = 8,
		Activity = 16,
		ActivityRubric = 32,
		PTStopsWithName = 64,
		RouteMaster = 128,

		All = 0xFFFF,
	}
}
