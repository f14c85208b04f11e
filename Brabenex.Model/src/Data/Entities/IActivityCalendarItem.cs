using System;

namespace Brabenex.Model.Data.Entities
{
	/// <summary>
	/// One date or date range of an activity; SortIndex orders the items by date.
	/// </summary>
	public interface IActivityCalendarItem
	{
		ActivityCalendarItemType Type { get; }
		DateTime? DateFrom { get; }
		DateTime? DateTo { get; }
		int SortIndex { get; }
	}

	/// <summary>
	/// Stored as a byte. A single date has DateFrom only; a range may leave either end open.
	/// </summary>
	public enum ActivityCalendarItemType : byte
	{
		SingleDate = 0,
		ContinuedDateRange = 1,
		EveryDay = 2
	}
}
