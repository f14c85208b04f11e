/*
 * Returns visible startup ads as an indexable list ordered by Index.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data.Repositories
{
	public interface IStartupAdRepo
	{
		IList<IStartupAd> GetVisibleStartupAdsOrderedByIndex();
	}
}
