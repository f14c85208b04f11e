/*
 * Describes where an activity happens, by building, map point and point description, with an
 * optional map ad; Name is not stored but computed by ActivityPlaceHelper on every read.
 */
using Brabenex.Geom;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class ActivityPlace : IActivityPlace, INamed
    {
        public IBuilding Building { get; set; }
        public Point Point { get; set; }
        public string PointDescription { get; set; }
        public MapAd MapAd { get; set; }

        public string Name { get { return ActivityPlaceHelper.GetName(this); } }
    }
}
