/*
 * Lists addresses and streets, looks up an address by street and house number, and adds new ones.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data.Repositories
{
	public interface IAddressesRepository
	{
		IEnumerable<IAddress> GetAddresses(IncludeChildren includeChildren = null);
		IAddress GetAddress(IStreet street, string houseNo);
		IEnumerable<IStreet> GetStreets();

		IAddress AddNewAddress(IStreet street, string houseNo);
	}
}
