/*
 * Carries the criteria for filtering activities: rubrics, a paid or free flag, a minimum-age range
 * and a From–To date period. They can be set one by one or all at once through the full
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data
{
    public class ActivitiesQueryFilterParams
    {
        public IEnumerable<IActivityRubric> Rubrics { get; set; }
        public bool? IsPaid { get; set; }
        public int? MinAgeFrom { get; set; }
        public int? MinAgeTo { get; set; }

        public DateTime From { get; set; }
        public DateTime To { get; set; }

        /// <summary>
        /// Leaves Rubrics and the nullable filters null, and From and To at default(DateTime),
        /// which equals DateTime.MinValue.
        /// </summary>
        public ActivitiesQueryFilterParams()
        {
        }

        public ActivitiesQueryFilterParams(IEnumerable<IActivityRubric> rubrics, bool? isPaid, int? minAgeFrom, int? minAgeTo, DateTime from, DateTime to)
        {
            Rubrics = rubrics;
            IsPaid = isPaid;
            MinAgeFrom = minAgeFrom;
            MinAgeTo = minAgeTo;
            From = from;
            To = to;
        }
    }
}
