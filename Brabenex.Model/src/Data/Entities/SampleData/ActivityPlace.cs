/*
 * Settable IActivityPlace for design-time data; Building and Point are independent, so either,
 * both or neither may be set.
 */
using Brabenex.Geom;

namespace Brabenex.Model.Data.Entities.SampleData
{
    /// <summary>
    /// Design-time activity place.
    /// </summary>
    public class ActivityPlace : IActivityPlace
    {
        public IBuilding Building { get; set; }
        public Point Point { get; set; }
        public string PointDescription { get; set; }
    }
}
