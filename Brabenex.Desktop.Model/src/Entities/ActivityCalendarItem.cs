/*
 * Plain data holder for one calendar entry of an activity: its type, an optional start and end
 * date, and a sort index.
 */
using System;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class ActivityCalendarItem : IActivityCalendarItem
    {
        public ActivityCalendarItemType Type { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public int SortIndex { get; set; }
    }
}
