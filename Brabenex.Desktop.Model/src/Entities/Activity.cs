/*
 * Holds an activity as a mutable in-memory object with list-typed collections, and meets the
 * IActivity contract by exposing those lists as sequences through explicit interface members.
 * Members in the not-used group return fixed values: null, true, an empty change log and a default
 * DateTime. Each setter in that group throws NotSupportedException. Equality is reference
 * identity, so two instances with the same ActivityId are not equal.
 */
using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class Activity : IActivity
    {
        public int ActivityId { get; set; }
        public string Name { get; set; }

        public List<IActivityCompany> ActivityCompanies { get; set; }
        public ActivityAvailability Availability { get; set; }
        public bool ShowAvailability { get; set; }
        public int? MinAge { get; set; }
        public List<IActivityCalendarItem> CalendarItems { get; set; }
        public List<IActivityRubric> Rubrics { get; set; }
        public List<IContact> Contacts { get; set; }
        public List<IActivityPlace> Places { get; set; }
        public string TimeDetails { get; set; }
        public string TicketAndPriceDetails { get; set; }
        public string SpecialRequirements { get; set; }
        public string Details { get; set; }
        public string FreeKeywords { get; set; }
        public string PaidKeywords { get; set; }

        public byte[] ImageInNavigator { get; set; }
        public byte[] ChmArticle { get; set; }
        public bool PopupChmArticleOnExpand { get; set; }

        #region Not used at Navigator
        public string OperatorComment { get { return null; } set { throw new NotSupportedException(); } }
        /// <summary>
        /// Yields nothing, so IActivity callers that enumerate the change log get an empty
        /// sequence, never null.
        /// </summary>
        IEnumerable<IActivityChangeLogItem> IActivity.ChangeLogItems
        {
            get
            {
                yield break;
            }
        }
        public bool SufficientData { get { return true; } set { throw new NotSupportedException(); } }
        public bool ReadyToPublish { get { return true; } set { throw new NotSupportedException(); } }
        public DateTime? CheckDate { get { return null; } set { throw new NotSupportedException(); } }
        /// <summary>
        /// Returns DateTime's default value (year 1, midnight), not the current time.
        /// </summary>
        public DateTime DateAdded { get { return new DateTime(); } }
        public string CreatorName { get { return null; } }
        #endregion

        #region Interface implementations
        public bool Equals(IActivity other)
        {
            return this == other;
        }

        /// <summary>
        /// The explicit getters return the stored lists themselves, so a list left null here
        /// reaches IActivity callers as null rather than as an empty sequence.
        /// </summary>
        IEnumerable<IActivityCompany> IActivity.ActivityCompanies
        {
            get { return ActivityCompanies; }
        }

        IEnumerable<IActivityCalendarItem> IActivity.CalendarItems
        {
            get { return CalendarItems; }
        }

        IEnumerable<IActivityRubric> IActivity.Rubrics
        {
            get { return Rubrics; }
        }

        IEnumerable<IContact> IActivity.Contacts
        {
            get { return Contacts; }
        }

        IEnumerable<IActivityPlace> IActivity.Places
        {
            get { return Places; }
        }
        #endregion
    }
}
