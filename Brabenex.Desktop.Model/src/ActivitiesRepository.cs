/*
 * Answers read-only activity queries from the in-memory Database. Each query starts from
 * db.Activities, db.ActivityIndex or a concrete entity's own activity list, filters with LINQ, and
 * most then order the result with ActivityHelper.CompareByNextClosestDate. GetActivities and
 * GetActivitiesByRubric sort shared lists in place, so every later reader of those lists sees that
 * order. Street lookup and every add or remove method throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data.Repositories;
using Brabenex.Geom;
using Brabenex.Desktop.Model.Entities;

namespace Brabenex.Desktop.Model
{
    /// <summary>
    /// Serves IActivitiesRepository queries from memory instead of a store, so every result
    /// reflects whatever the Database currently holds.
    /// </summary>
    public class ActivitiesRepository : IActivitiesRepository
    {
        /// <summary>
        /// The single data source for all queries; the constructor stores it as passed, with no
        /// checks.
        /// </summary>
        private Database db;

        public ActivitiesRepository(Database db)
        {
            this.db = db;
        }

        public IEnumerable<IActivity> GetActivitiesByCompany(ICompany company, ActivityCompanyRole? role, IncludeChildren includeChildren = null)
        {
            // Casts to the concrete Company, so other ICompany implementations throw
            // InvalidCastException; a null role keeps every company link.
            var filtered = ((Company)company).CompanyActivities.Where(ca => !role.HasValue || ca.CompanyRole == role);
            // Returned lazily and unsorted, unlike the other queries, so changes to
            // CompanyActivities before enumeration show up in the result.
            return filtered.Select(ac => ((Desktop.Model.Entities.ActivityCompany)ac).Activity);
        }

        public IEnumerable<IActivity> GetActivities(IncludeChildren includeChildren)
        {
            // Sorts the shared db.Activities list itself, not a copy, and returns that same list.
            db.Activities.Sort(ActivityHelper.CompareByNextClosestDate);
            return db.Activities;
        }

        public IEnumerable<IActivity> GetActivitiesByIds(IEnumerable<int> ids, IncludeChildren includeChildren = null)
        {

            // Each id is looked up in order, so a duplicate id yields the same activity twice
            // before sorting.
            var activities = ids.Select(id => db.ActivityIndex[id]).ToList();
            activities.Sort(ActivityHelper.CompareByNextClosestDate);

            return activities;
        }

        public IEnumerable<IActivity> GetActivitiesByBuilding(IBuilding building, IncludeChildren includeChildren = null)
        {
            // A place without a building still compares safely, since building.Equals receives
            // null; a null building argument throws instead.
            var activities = db.Activities.Where(a => a.Places.Any(p => building.Equals(p.Building))).ToList();
            activities.Sort(ActivityHelper.CompareByNextClosestDate);
            return activities;
        }

        public IEnumerable<IActivity> GetActivitiesByStreet(IStreet street, IncludeChildren includeChildren)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<IActivity> GetActivitiesByAddress(IAddress address, IncludeChildren includeChildren)
        {
            // The null checks skip places with no building or no address rather than failing on
            // them.
            var activities = db.Activities.Where(a =>
                a.Places.Any(p => p.Building != null && p.Building.Address != null && p.Building.Address.Equals(address))).ToList();
            activities.Sort(ActivityHelper.CompareByNextClosestDate);
            return activities;
        }      

        public IEnumerable<IActivity> GetActivitiesByRubric(IActivityRubric rubric, IncludeChildren includeChildren)
        {
            // Sorts the rubric's own Activities list in place and returns it, so the rubric keeps
            // the new order.
            var activities = ((ActivityRubric)rubric).Activities;
            activities.Sort(ActivityHelper.CompareByNextClosestDate);
            return activities;
        }

        public IEnumerable<IActivity> GetActivitiesByPhone(string phone, IncludeChildren includeChildren)
        {
            // Normalizes the input, then a phone contact matches when its SearchValue contains it
            // anywhere, so a partial number also matches.
            phone = ContactHelper.GetSearchValue(phone);
            var activities = db.Activities.Where(a => a.Contacts.Any(c => c.ContactType == ContactType.Phone && c.SearchValue.Contains(phone))).ToList();
            activities.Sort(ActivityHelper.CompareByNextClosestDate);
            return activities;
        }

        public IEnumerable<IActivity> GetStartupActivities(IncludeChildren includeChildren)
        {
            DateTime today = DateTime.Today;
            // Keeps activities with something still ahead: a single date today or later, a range
            // ending today or later, or a range with no end. With today the 10th, a range ending
            // the 9th is dropped.
            var activities = db.Activities.Where(a => a.CalendarItems.Any(dd => (dd.Type == ActivityCalendarItemType.SingleDate && dd.DateFrom >= today) ||
                ((dd.Type != ActivityCalendarItemType.SingleDate && dd.DateTo != null && dd.DateTo >= today) ||
                    (dd.Type != ActivityCalendarItemType.SingleDate && dd.DateTo == null))))
                .ToList();
            activities.Sort(ActivityHelper.CompareByNextClosestDate);
            return activities;
        }


        public IActivity GetActivityById(int activityId, IncludeChildren includeChildren = null)
        {
            return db.ActivityIndex[activityId];
        }

        public int GetActivitiesCountByBuilding(IBuilding building)
        {
            // Reruns the full building query, including its sort, just to count it.
            return GetActivitiesByBuilding(building).Count();
        }

        public IEnumerable<IActivity> GetActivitiesFiltered(ActivitiesQueryFilterParams filterParams)
        {
            // The filters below stack lazily and run only when ToList materializes them.
            IEnumerable<IActivity> filtered = db.Activities;

            if (filterParams.Rubrics != null)
            {
                // Filter by rubrics
                var rubricIds = filterParams.Rubrics.Select(r => r.RubricId).ToArray();
                // An activity passes when any of its rubrics is in the set; a non-null but empty
                // Rubrics list therefore excludes everything.
                filtered = filtered.Where(a => a.Rubrics.Any(r => rubricIds.Contains(r.RubricId)));
            }

            if (filterParams.IsPaid != null)
            {
                // Filter by paid
                var avail = filterParams.IsPaid.Value ? ActivityAvailability.Paid : ActivityAvailability.Free;
                filtered = filtered.Where(a => a.Availability == avail);
            }

            // A MinAgeFrom of zero counts as no filter, and activities with no MinAge fail the
            // comparison and are dropped.
            if (filterParams.MinAgeFrom != null && filterParams.MinAgeFrom > 0)
            {
                // Filter by min age - from
                var minAgeFrom = filterParams.MinAgeFrom.Value;
                filtered = filtered.Where(a => a.MinAge >= minAgeFrom);
            }

            if (filterParams.MinAgeTo != null)
            {
                // Filter by min age - to
                var minAgeTo = filterParams.MinAgeTo.Value;
                // Unlike the lower bound, activities with no MinAge are kept here.
                filtered = filtered.Where(a => a.MinAge == null || a.MinAge <= minAgeTo);
            }

            // Filter by date
            var from = filterParams.From;
            var to = filterParams.To;
            // Only a given bound filters: single-date items must fall inside the from–to window,
            // items with an end date must overlap it, and items without an end date always match.
            if (from > DateTime.MinValue || to < DateTime.MaxValue)
            {
                // Example: from 1 June to 30 June keeps a range of 20 May to 5 June, since it ends
                // after from and starts before to, but drops a single date of 1 July.
                filtered = filtered.Where(a => a.CalendarItems.Any(dd =>
                    ((dd.Type == ActivityCalendarItemType.SingleDate && from <= dd.DateFrom && to >= dd.DateFrom) ||
                    (dd.Type != ActivityCalendarItemType.SingleDate && dd.DateTo != null && from <= dd.DateTo && (dd.DateFrom == null || to >= dd.DateFrom)) ||
                    (dd.Type != ActivityCalendarItemType.SingleDate && dd.DateTo == null))));
            }

            List<IActivity> sorted = filtered.ToList();
            // Sorting is relative to From when it is set, otherwise to today, so the nearest dates
            // to the requested window come first.
            DateTime anchor = DateTime.Today;
            if (filterParams.From != DateTime.MinValue)
            {
                anchor = filterParams.From;
            }
            sorted.Sort((a1, a2) => ActivityHelper.CompareByNextClosestDate(a1, a2, anchor));
            return sorted;
        }

        /// <summary>
        /// Like the methods after it, adding is not supported by this in-memory repository, and
        /// callers get NotSupportedException.
        /// </summary>
        public IActivity AddNewActivity()
        {
            throw new NotSupportedException();
        }

        public void RemoveActivity(IActivity activity)
        {
            throw new NotSupportedException();
        }

        public void RemoveRubric(IActivity activity, IActivityRubric rubric)
        {
            throw new NotSupportedException();
        }

        public void AddRubric(IActivity activity, IActivityRubric rubric)
        {
            throw new NotSupportedException();
        }

        public void RemoveContact(IContact contact)
        {
            throw new NotSupportedException();
        }

        public IContact AddNewActivityContact(IActivity activity)
        {
            throw new NotSupportedException();
        }

        public void AddCompany(IActivity activity, ICompany company, ActivityCompanyRole role)
        {
            throw new NotSupportedException();
        }

        public void RemoveCompany(IActivity activity, IActivityCompany actCompany)
        {
            throw new NotSupportedException();
        }

        public void AddCalendarItem(IActivity activity, ActivityCalendarItemType type, DateTime? from, DateTime? to, int sortIndex)
        {
            throw new NotSupportedException();
        }

        public void ClearCalendarItems(IActivity activity)
        {
            throw new NotSupportedException();
        }

        public void RemovePlace(IActivityPlace place)
        {
            throw new NotSupportedException();
        }

        public IActivityPlace AddNewPlace(IActivity activity, IBuilding building)
        {
            throw new NotSupportedException();
        }

        public IActivityPlace AddNewPlace(IActivity activity, Point point)
        {
            throw new NotSupportedException();
        }
    }
}
