/*
 * View model for one activity entry. The constructor derives name-sorted rubrics, organizers and
 * sponsors split by company role, a date helper text and a calendar string. It also builds a
 * command that starts a rubric search naming this activity as referer. Setting IsExpanded to true
 * announces the activity over the messenger. The prefix and availability properties choose Russian
 * labels by count or value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using Brabenex.Model.Data.Entities;
using System.Diagnostics;
using System.Windows;
using Brabenex.ViewModel.Messages;

namespace Brabenex.ViewModel
{
	public class ActivityItemViewModel : ViewModelBase, IActivityItemViewModel
	{
		readonly object parent;
		readonly IActivity activity;
		readonly GalaSoft.MvvmLight.Command.RelayCommand<IActivityRubric> navigateToRubricCommand;
		readonly IEnumerable<IActivityRubric> rubricsSorted;
		readonly ContactsViewModel contacts;
		readonly IEnumerable<ICompany> organizers, sponsors;
		readonly string calendarString;
		readonly string dateTextHelper;

		public ActivityItemViewModel(object parent, IActivity activity, bool isExpanded, bool hidePhones,
			Model.Search.IActivitySearch search)
		{
			this.parent = parent;
			this.activity = activity;
			// OrderBy is deferred, so RubricsSorted re-sorts activity.Rubrics each time it is
			// enumerated rather than keeping a snapshot.
			rubricsSorted = activity.Rubrics.OrderBy(r => r.Name);
			contacts = new ContactsViewModel(activity, activity.Contacts, hidePhones);
			dateTextHelper = Model.Data.Entities.ActivityHelper.GetDateTextHelper(activity);
			// The organizer and sponsor queries are also deferred, filtering ActivityCompanies by
			// role on each enumeration.
			organizers = activity.ActivityCompanies.Where(ac => ac.CompanyRole == ActivityCompanyRole.Organizer).
				Select(ac => ac.Company).OrderBy(c => c.Name);
			sponsors = activity.ActivityCompanies.Where(ac => ac.CompanyRole == ActivityCompanyRole.Sponsor).
				Select(ac => ac.Company).OrderBy(c => c.Name);
			// Calendar items are put in SortIndex order before conversion, and the resulting
			// string is computed only once, here.
			calendarString = Model.ActivityCalendar.FromEntities(activity.CalendarItems.OrderBy(ci => ci.SortIndex)).ToString();

			// keepTargetAlive is set so the command keeps its closure over search and this
			// activity alive instead of holding it weakly.
			navigateToRubricCommand = new GalaSoft.MvvmLight.Command.RelayCommand<IActivityRubric>(rubric => {
				search.FindActivitiesByRubric(rubric, new Model.Search.SearchQueryRefererInfo(Model.Search.SearchQueryRefererType.Activity, this.activity));
			}, keepTargetAlive: true);
			// This goes through the setter, so constructing with isExpanded true sends
			// ActivityExpandedMessage during construction.
			IsExpanded = isExpanded;
		}

		public IActivity Activity { get { return activity; } }

		bool isExpanded;
		public bool IsExpanded {
			get { return isExpanded; }
			set
			{
				Set(() => IsExpanded, ref isExpanded, value);
				// The check reads the field after Set, so the message is sent on every assignment
				// of true, even when the value was already true.
				if (isExpanded) {
					base.MessengerInstance.Send<ActivityExpandedMessage>(new ActivityExpandedMessage { Activity = this.activity });
				}
			}
		}

		public object Parent { get { return parent; } }

		public RelayCommand<IActivityRubric> NavigateToRubricCommand { get { return navigateToRubricCommand; } }

		public IEnumerable<IActivityRubric> RubricsSorted { get { return rubricsSorted; } }

		public ContactsViewModel Contacts { get { return contacts; } }

		public IEnumerable<ICompany> Organizers { get { return organizers; } }

		public IEnumerable<ICompany> Sponsors { get { return sponsors; } }

		/// <summary>
		/// Values other than Free and Paid yield null.
		/// </summary>
		public static string GetAvailabilityString(ActivityAvailability avail)
		{
			switch (avail) {
				case ActivityAvailability.Free:
					return "свободно";
				case ActivityAvailability.Paid:
					return "платно";
			}
			return null;
		}

		public string AvailabilityString { get { return GetAvailabilityString(Activity.Availability); } }

		public string DateTextHelper { get { return dateTextHelper; } }

		/// <summary>
		/// Zero or one place gives the singular prefix; two or more give the plural.
		/// </summary>
		public string PlacesPrefix { get { return Activity.Places.Count() <= 1 ? "Место: " : "Места: "; } }
		/// <summary>
		/// Count() re-runs the deferred organizer query on every read.
		/// </summary>
		public string OrganizersPrefix { get { return Organizers.Count() <= 1 ? "Проводит: " : "Проводят: "; } }

		public string CalendarString { get { return calendarString; } }
	}
}
