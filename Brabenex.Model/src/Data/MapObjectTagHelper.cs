/*
 * Answers tag lookups for map objects. Buildings and roads get their own tag sets, and any other
 * object gets "type" and "label"; unknown tags or a null object give null.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data
{
    public static class MapObjectTagHelper
    {
        public static string GetTagValue(IMapObject mapObject, string tag)
        {
            // Buildings and roads are tested before the generic case, so they never answer "type".
            var building = mapObject as IBuilding;
            if (building != null) {
                switch (tag) {
                    case "building": return "yes";
                    case "floors": return building.Height.ToString();
                    // The label is the house number unless the building has no address or
                    // HideHouseNo is set.
                    case "label": return (building.Address != null && !building.HideHouseNo) ? building.Address.HouseNo : null;
                }
                return null;
            }

            var road = mapObject as IRoad;
            if (road != null) {
                switch (tag) {
                    // The enum name is lowercased to form the value.
                    case "highway": return road.RoadType.ToString().ToLower();
                    case "label": return road.Street != null ? road.Street.Name : null;
                }
                return null;
            }

            if (mapObject != null) {
                switch (tag) {
                    case "type": return mapObject.Type.ToString().ToLower();
                    case "label": return (!string.IsNullOrEmpty(mapObject.Name)) ? mapObject.Name : null;
                }
                return null;
            }

            return null;
        }
    }
}
