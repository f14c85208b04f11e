/*
 * Plain implementation of IActivity for design-time data. Every member is an auto-property with no
 * checks, so lists and strings stay null until assigned, and the interface's read-only lists can
 * be set here.
 */
using System;
using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities.SampleData
{
    /// <summary>
    /// Design-time activity with settable members.
    /// </summary>
    public class Activity : IActivity
    {
        public int ActivityId { get; set; }
        public string Name { get; set; }
        public IEnumerable<IActivityCompany> ActivityCompanies { get; set; }
        public ActivityAvailability Availability { get; set; }
        public bool ShowAvailability { get; set; }
        public int? MinAge { get; set; }
        public IEnumerable<IActivityCalendarItem> CalendarItems { get; set; }
        public IEnumerable<IActivityRubric> Rubrics { get; set; }
        public IEnumerable<IContact> Contacts { get; set; }
        public IEnumerable<IActivityPlace> Places { get; set; }
        public IEnumerable<IActivityChangeLogItem> ChangeLogItems { get; set; }
        public string TimeDetails { get; set; }
        public string TicketAndPriceDetails { get; set; }
        public string SpecialRequirements { get; set; }
        public string Details { get; set; }
        public string FreeKeywords { get; set; }
        public string PaidKeywords { get; set; }
        public byte[] ImageInNavigator { get; set; }
        public byte[] ChmArticle { get; set; }
        public bool PopupChmArticleOnExpand { get; set; }

        /// <summary>
        /// This only compares references: two Activity objects with the same ActivityId are not
        /// equal, and Equals(null) is false. Neither operand type defines its own ==, so this ==
        /// other compares references.
        /// </summary>
        public bool Equals(IActivity other)
        {
            return this == other;
        }
    }
}
