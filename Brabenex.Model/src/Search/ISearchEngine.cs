/*
 * Text search over a cache that can be marked outdated and rebuilt, with CacheIsOutdatedChanged
 * for watching that flag.
 */
using System;
using System.Collections.Generic;

namespace Brabenex.Model.Search
{
	public interface ISearchEngine
	{
		event EventHandler CacheIsOutdatedChanged;

		bool CacheIsOutdated { get; }
		void MarkCacheOutdated();
		void UpdateCache();

		IList<SearchItem> Search(string searchText, RequestObjectType objectTypes,
			SearchSettings settings = null);
	}
}
