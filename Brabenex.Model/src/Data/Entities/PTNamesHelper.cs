/*
 * Produces display names for public-transport route masters, which use their Ref, and for routes.
 * A closed route gets a fixed label; any other route joins the names of its first and last stops
 * by Index with a dash.
 */
using System.Linq;

namespace Brabenex.Model.Data.Entities
{
    public class PTNamesHelper
    {
        public static string GetRouteMasterName(IPTRouteMaster routeMaster)
        {
            return routeMaster.Ref;
        }

        public static string GetRouteName(IPTRoute route)
        {
            if (route.IsClosed) {
                return "Кольцевой маршрут";
            } else {
                // First throws on a route with no stops.
                var first = route.RouteStops.OrderBy(s => s.Index).First().Stop;
                var last = route.RouteStops.OrderBy(s => s.Index).Last().Stop;

                return string.Format("{0} – {1}", first.Name, last.Name);
            }
        }
    }
}
