/*
 * Street entity whose only member is a settable Name.
 */
using System;

namespace Brabenex.Model.Data.Entities
{
	public interface IStreet : IEquatable<IStreet>
	{
		string Name { get; set; }        
	}
}
