/*
 * Settable IActivityRubric for design-time data. Equals compares references, so two rubrics with
 * the same RubricId and Name still differ.
 */
namespace Brabenex.Model.Data.Entities.SampleData
{
    /// <summary>
    /// Design-time activity rubric.
    /// </summary>
    public class ActivityRubric : IActivityRubric
    {
        public int RubricId { get; set; }
        public string Name { get; set; }
        public string Keywords { get; set; }

        public bool Equals(IActivityRubric other)
        {
            return this == other;
        }
    }
}
