/*
 * Places an IPTStop on an IPTRoute at a given Index.
 */
using System;

namespace Brabenex.Model.Data.Entities
{
	public interface IPTRouteStop : IEquatable<IPTRouteStop>
	{        
		IPTStop Stop { get; }
		IPTRoute Route { get; }
		int Index { get; }
	}
}
