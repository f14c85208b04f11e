/*
 * Reads buildings, named buildings, roads and other map objects, answers whether a street has
 * buildings, and manages map ads per office.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data.Repositories
{
	public interface IMapDataRepository
	{
		IEnumerable<IBuilding> GetBuildings(IncludeChildren includeChildren = null);
		IEnumerable<IBuilding> GetNamedBuildings(IncludeChildren includeChildren = null);
		IEnumerable<IRoad> GetRoads(IncludeChildren includeChildren = null);
		IEnumerable<IMapAd> GetMapAds();
		IBuilding GetBuilding(int id);
		IEnumerable<IMapObject> GetMapObjects();
		bool IsStreetHasAnyBuildings(IStreet street);
		IMapAd GetMapAdByOffice(ICompanyOffice office);
		/// <summary>
		/// AddMapAd takes an IMapAd, such as one returned by CreateMapAd.
		/// </summary>
		IMapAd CreateMapAd();
		void AddMapAd(IMapAd mapAd);
		void RemoveMapAd(IMapAd mapAd);
	}    
}
