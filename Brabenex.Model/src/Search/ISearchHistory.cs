/*
 * Generic navigable history: an item list, a current position, and moves back, forward or to an
 * index.
 */
using System.Collections.Generic;

namespace Brabenex.Model.Search
{
	public interface ISearchHistory<T> where T : class
	{
		IList<T> Items { get; }
		int CurrentIndex { get; }
		T CurrentItem { get; }

		void AddItem(T item);
		void GoBackward();
		void GoForward();
		void MoveToIndex(int index);
	}
}
