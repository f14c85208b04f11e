/*
 * Builds a display name for an activity place. It uses the building's BestDisplayId plus the point
 * description in parentheses; failing that, the description with a note that a map point exists;
 * failing that, the point's coordinates as text.
 */
namespace Brabenex.Model.Data.Entities
{
    public static class ActivityPlaceHelper
    {
        public static string GetName(IActivityPlace place)
        {
            string name = null;
            if (place.Building != null) {
                name = place.Building.BestDisplayId;
                if (!string.IsNullOrEmpty(place.PointDescription)) {
                    name += " (" + place.PointDescription + ")";
                }
            } else if (!string.IsNullOrEmpty(place.PointDescription)) {
                name = place.PointDescription;
                if (place.Point != null) {
                    name += " (точка на карте)";
                }
            } else {
                name = "Координаты: " + Geom.Projection.NativePointToString(place.Point);
            }
            return name;
        }
    }
}
