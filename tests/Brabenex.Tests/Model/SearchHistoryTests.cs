/*
 * Covers the search history cursor: items are kept in order, GoBackward and GoForward move the
 * current position, and AddItem puts the new query after the cursor and makes it current.
 */
using Brabenex.Model.Search;
using Xunit;

namespace Brabenex.Tests.Model
{
    public class SearchHistoryTests
    {
        [Fact]
        public void BackAndForwardMoveTheCursorAndAddingDropsForwardItems()
        {
            var history = new CompanySearchHistory();
            var a = new CompanySearchQueryInfo(CompanySearchQueryType.Text, "a");
            var b = new CompanySearchQueryInfo(CompanySearchQueryType.Text, "b");
            var c = new CompanySearchQueryInfo(CompanySearchQueryType.Text, "c");
            history.AddItem(a);
            history.AddItem(b);
            // A new query equal in type and text to the current one is not added again, so the
            // count stays at 2.
            history.AddItem(new CompanySearchQueryInfo(CompanySearchQueryType.Text, "b"));
            Assert.Equal(2, history.Items.Count);

            history.GoBackward();
            // The second step back is already at the first item and leaves the cursor there.
            history.GoBackward();
            Assert.Same(a, history.CurrentItem);
            history.GoForward();
            Assert.Same(b, history.CurrentItem);

            history.GoBackward();
            // Adding while the cursor is at a discards b, which lay ahead of it, and moves the
            // cursor onto the new item.
            history.AddItem(c);
            Assert.Equal(new[] { a, c }, history.Items);
            Assert.Equal(1, history.CurrentIndex);
        }

        [Fact]
        public void OldestItemIsDroppedPastTheLimit()
        {
            var history = new RouteSearchHistory();
            // The loop adds one more than the limit, '0' up to the limit, so '0', the oldest, is
            // the one dropped.
            for (int i = 0; i <= SearchHistory<RouteSearchQueryInfo>.MaxSearchItemCount; i++) {
                history.AddItem(new RouteSearchQueryInfo(RouteSearchQueryType.StopName, i.ToString(), null));
            }
            Assert.Equal(SearchHistory<RouteSearchQueryInfo>.MaxSearchItemCount, history.Items.Count);
            Assert.Equal("1", history.Items[0].Data);
            Assert.Same(history.Items[history.Items.Count - 1], history.CurrentItem);
        }
    }
}
