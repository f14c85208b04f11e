using System;
using System.Collections.Generic;
using System.ComponentModel;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
    /// <summary>
    /// Реализует историю поиска
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SearchHistory<T> : ISearchHistory<T> where T : class
    {
        /// <summary>
        /// Oldest entries are dropped once the history holds more than 25 items.
        /// </summary>
        public const int MaxSearchItemCount = 25;

        private readonly List<T> items;
        /// <summary>
        /// -1 means no current item; CurrentItem then returns null.
        /// </summary>
        private int currentItemIndex = -1;

        internal SearchHistory()
        {
            items = new List<T>();
        }

        #region Implementation of ISearchHistory<T>

        /// <summary>
        /// Возвращает коллекцию элементов истории
        /// </summary>
        public IList<T> Items { get { return items; } }

        /// <summary>
        /// Возвращает индекс текущего элемента в коллекции <see cref="Items"/>
        /// </summary>
        public int CurrentIndex { get { return currentItemIndex; } }

        /// <summary>
        /// Возвращает текущий элемент истории
        /// </summary>
        public T CurrentItem { get { return ((currentItemIndex < 0) ? null : items[currentItemIndex]); } }

        /// <summary>
        /// Добавляет новый элемент в историю
        /// </summary>
        public void AddItem(T item)
        {
            // Adding the item already current does nothing, so re-running the same query does not
            // grow the history. item must not be null.
            if (item.Equals(CurrentItem))
                return;

            // Adding after going back discards all forward entries, as in browser history.
            for (int i = items.Count - 1; i > currentItemIndex; i--)
                items.RemoveAt(i);

            items.Add(item);
            currentItemIndex++;

            // Trimming the oldest entry shifts every index, so the current index is decremented to
            // keep pointing at the same item.
            if (items.Count > MaxSearchItemCount)
            {
                items.RemoveAt(0);
                currentItemIndex--;
            }

            RaisePropertyChanged("CurrentItem");
            RaisePropertyChanged("CurrentIndex");
        }

        /// <summary>
        /// Выполняет переход к указанному элементу истории.
        /// </summary>
        public void MoveToIndex(int index)
        {
            // Out-of-range indices are ignored silently, and no change event is raised.
            if (currentItemIndex == index)
                return;

            if (index < 0 || index >= items.Count)
                return;

            currentItemIndex = index;

            RaisePropertyChanged("CurrentItem");
            RaisePropertyChanged("CurrentIndex");
        }


        /// <summary>
        /// Выполняет переход к предыдущему элементу в истории
        /// </summary>
        public void GoBackward()
        {
            if (currentItemIndex > 0)
            {
                currentItemIndex--;

                RaisePropertyChanged("CurrentItem");
                RaisePropertyChanged("CurrentIndex");
            }
        }

        /// <summary>
        /// Выполняет переход к следующему элементу в истории
        /// </summary>
        public void GoForward()
        {
            if (currentItemIndex < items.Count - 1)
            {
                currentItemIndex++;

                RaisePropertyChanged("CurrentItem");
                RaisePropertyChanged("CurrentIndex");
            }
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Срабатывает при изменении значения свойства объекта
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }

    /// <summary>
    /// Реализует историю поиска компаний
    /// </summary>
    public class CompanySearchHistory : SearchHistory<CompanySearchQueryInfo>, ICompanySearchHistory { }

    /// <summary>
    /// Реализует историю поиска мероприятий
    /// </summary>
    public class ActivitySearchHistory : SearchHistory<ActivitySearchQueryInfo>, IActivitySearchHistory { }

    /// <summary>
    /// Реализует историю поиска маршрутов
    /// </summary>
    public class RouteSearchHistory : SearchHistory<RouteSearchQueryInfo>, IRouteSearchHistory { }
}
