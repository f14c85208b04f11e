/*
 * Declares the activity contract and its byte-backed availability enum. The related lists
 * (companies, dates, rubrics, contacts, places, change log) can only be read through the
 * interface. Name, texts, keywords, age limit, flags and the two byte-array fields can also be
 * set. Equality comes from IEquatable, so each implementation decides when two activities are
 * equal.
 */
using System;
using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities
{
	/// <summary>
	/// An event or activity with its dates, places, companies, rubrics and contacts.
	/// </summary>
	public interface IActivity : IEquatable<IActivity>
	{
		int ActivityId { get; }
		string Name { get; set; }
		IEnumerable<IActivityCompany> ActivityCompanies { get; }
		ActivityAvailability Availability { get; set; }
		bool ShowAvailability { get; set; }
		int? MinAge { get; set; }
		IEnumerable<IActivityCalendarItem> CalendarItems { get; }
		IEnumerable<IActivityRubric> Rubrics { get; }
		IEnumerable<IContact> Contacts { get; }
		IEnumerable<IActivityPlace> Places { get; }
		IEnumerable<IActivityChangeLogItem> ChangeLogItems { get; }
		string TimeDetails { get; set; }
		string TicketAndPriceDetails { get; set; }
		string SpecialRequirements { get; set; }
		string Details { get; set; }
		string FreeKeywords { get; set; }
		string PaidKeywords { get; set; }
		byte[] ImageInNavigator { get; set; }
		byte[] ChmArticle { get; set; }
		bool PopupChmArticleOnExpand { get; set; }
	}

	/// <summary>
	/// Stored as a byte.
	/// </summary>
	public enum ActivityAvailability : byte
	{
		/// <summary>
		/// The explicit values are the stored bytes, so they must stay fixed for existing data to
		/// keep its meaning.
		/// </summary>
		Free = 0,
		Paid = 1
	}
}
