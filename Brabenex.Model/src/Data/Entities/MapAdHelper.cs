/*
 * Works out where a map ad should be pinned, and at what building height, from the ad's company
 * office or activity place. When no anchor can be found, the ad's DisplayMode is set to None as a
 * side effect.
 */
using System.Linq;
using Brabenex.Geom;

namespace Brabenex.Model.Data.Entities
{
    public static class MapAdHelper
    {
        public static void GetAnchor(this IMapAd ad, out Point anchor, out double height)
        {
            if (ad.CompanyOffice != null) {
                var building = ad.CompanyOffice.CertainBuilding;
                if (building == null) {
                    // Without a certain building, the office's address must have exactly one
                    // building with a shown house number; zero or several leave the anchor null
                    // and the height 0.
                    if (ad.CompanyOffice.Address.Buildings.Where(bd => !bd.HideHouseNo).Count() != 1) {
                        ad.DisplayMode = MapAdDisplayMode.None;
                        anchor = null;
                        height = 0;
                        return;
                    } else {
                        building = ad.CompanyOffice.Address.Buildings.Where(bd => !bd.HideHouseNo).Single();
                    }
                }

                anchor = building.LabelCenter;
                height = building.Height;
            } else if (ad.ActivityPlace != null) {
                if (ad.ActivityPlace.Building != null) {
                    anchor = ad.ActivityPlace.Building.LabelCenter;
                    height = ad.ActivityPlace.Building.Height;
                } else {
                    anchor = ad.ActivityPlace.Point;
                    // A bare map point has no building, so its height is 0.
                    height = 0;
                }

            }
            else {
                ad.DisplayMode = MapAdDisplayMode.None;
                // DisplayMode is set before throwing, so the ad stays hidden even if the caller
                // catches the exception.
                throw new System.InvalidOperationException("Невозможно определить точку привязки баннера");
            }
        }
    }
}
