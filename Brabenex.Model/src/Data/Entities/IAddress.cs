using System;
using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities
{
	/// <summary>
	/// A street address; Value is the text shown for it.
	/// </summary>
	public interface IAddress : IEquatable<IAddress>
	{
		IStreet Street { get; }
		string HouseNo { get; }
		string Value { get; }
		IStreet CrossingStreet { get; }
		IEnumerable<IBuilding> Buildings { get; }
		int BuildingCount { get; }
	}
}
