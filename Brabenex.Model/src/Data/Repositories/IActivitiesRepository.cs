/*
 * Declares activity queries and edits: lookups by building, street, address, rubric, phone,
 * company, ids or a filter, plus creating and removing activities, rubrics, contacts, companies,
 * calendar items and places. Most queries take an optional IncludeChildren that is null when
 * omitted.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data;
using Brabenex.Geom;

namespace Brabenex.Model.Data.Repositories
{
	public interface IActivitiesRepository
	{
		IEnumerable<IActivity> GetActivities(IncludeChildren includeChildren = null);
		IEnumerable<IActivity> GetActivitiesFiltered(ActivitiesQueryFilterParams filteredParams);
		IEnumerable<IActivity> GetActivitiesByBuilding(IBuilding building, IncludeChildren includeChildren = null);
		/// <summary>
		/// Returns only a count for a building, unlike GetActivitiesByBuilding, and takes no
		/// IncludeChildren.
		/// </summary>
		int GetActivitiesCountByBuilding(IBuilding building);
		IEnumerable<IActivity> GetActivitiesByStreet(IStreet street, IncludeChildren includeChildren = null);
		IEnumerable<IActivity> GetActivitiesByAddress(IAddress address, IncludeChildren includeChildren = null);
		IEnumerable<IActivity> GetActivitiesByRubric(IActivityRubric rubric, IncludeChildren includeChildren = null);
		IEnumerable<IActivity> GetActivitiesByPhone(string phone, IncludeChildren includeChildren = null);
		/// <summary>
		/// The role is nullable but has no default, so callers must pass it explicitly, possibly as
		/// null.
		/// </summary>
		IEnumerable<IActivity> GetActivitiesByCompany(ICompany company, ActivityCompanyRole? role, IncludeChildren includeChildren = null);
		IEnumerable<IActivity> GetStartupActivities(IncludeChildren includeChildren = null);
		IEnumerable<IActivity> GetActivitiesByIds(IEnumerable<int> ids, IncludeChildren includeChildren = null);

		IActivity AddNewActivity();
		IActivity GetActivityById(int activityId, IncludeChildren includeChildren = null);
		void RemoveRubric(IActivity activity, IActivityRubric rubric);
		void AddRubric(IActivity activity, IActivityRubric rubric);
		void RemoveContact(IContact contact);
		IContact AddNewActivityContact(IActivity activity);
		void RemoveActivity(IActivity activity);
		void AddCompany(IActivity activity, ICompany company, ActivityCompanyRole role);
		void RemoveCompany(IActivity activity, IActivityCompany actCompany);
		/// <summary>
		/// Both date bounds are nullable, and the caller supplies sortIndex for the new item.
		/// </summary>
		void AddCalendarItem(IActivity activity, ActivityCalendarItemType type, System.DateTime? from, System.DateTime? to, int sortIndex);
		void ClearCalendarItems(IActivity activity);
		void RemovePlace(IActivityPlace place);
		/// <summary>
		/// AddNewPlace has two overloads: one anchors the place to an IBuilding, the other to a
		/// geometric Point.
		/// </summary>
		IActivityPlace AddNewPlace(IActivity activity, IBuilding building);
		IActivityPlace AddNewPlace(IActivity activity, Point point);
	}    
}
