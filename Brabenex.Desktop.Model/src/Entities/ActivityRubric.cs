/*
 * Holds a rubric of activities with its name, keywords and the activities filed under it; Equals
 * compares references, so two rubrics with the same RubricId are different objects to it.
 */
using System.Collections.Generic;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class ActivityRubric : IActivityRubric, INamed
    {
        public int RubricId { get; set; }
        public string Name { get; set; }
        public string Keywords { get; set; }
        public List<IActivity> Activities { get; set; }

        #region Interface implementations
        public bool Equals(IActivityRubric other)
        {
            return this == other;
        }
        #endregion
    }
}
