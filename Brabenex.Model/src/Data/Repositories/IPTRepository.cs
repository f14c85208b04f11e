using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data.Repositories
{
	/// <summary>
	/// Public transport data access, working by stops, stop names and route masters.
	/// </summary>
	public interface IPTRepository
	{
		IEnumerable<IPTStop> GetStops();
		IEnumerable<IPTRouteMaster> GetRoutesByStop(IPTStop stop);
		/// <summary>
		/// The includeStops flag chooses whether route stops are loaded together with the routes.
		/// </summary>
		IEnumerable<IPTRouteMaster> GetRoutes(bool includeStops);
		/// <summary>
		/// Returns a fully loaded copy of a route master that may have been loaded only partly.
		/// </summary>
		IPTRouteMaster GetFullRouteMaster(IPTRouteMaster originalRouteMaster);
		IEnumerable<IPTRouteMaster> GetRoutesByStopName(string stopName);
		IEnumerable<IPTStop> GetStopsByName(string stopName);
		IPTRouteMaster GetRouteMaster(IPTRouteMaster routeMaster);
	}
}
