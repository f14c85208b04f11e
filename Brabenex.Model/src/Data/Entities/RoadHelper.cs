/*
 * Ranks two roads for sorting by looking up a fixed integer weight for each road's RoadType in a
 * static table and comparing the two weights.
 */
using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities
{
    /// <summary>
    /// Orders roads by importance, primary roads ranking highest.
    /// </summary>
    public class RoadHelper
    {
        /// <summary>
        /// A higher number means a more important road. Several types share a weight, so Primary
        /// and FourLane (both 9) compare as equal.
        /// </summary>
        static Dictionary<RoadType, int> roadTypeOrder = new Dictionary<RoadType, int>
        {
            { RoadType.MotorWay, 10 },
            { RoadType.Primary, 9 },
            { RoadType.FourLane, 9 },
            { RoadType.Secondary, 8 },
            { RoadType.TwoLane, 8 },
            { RoadType.Tertiary, 7 },
            { RoadType.OneLaneTwoLine, 7 },
            { RoadType.Residential, 6 },
            { RoadType.OneLaneOneLine, 6 },
            { RoadType.Default, 5 },
            { RoadType.Unknown, 5 },
            { RoadType.Unclassified, 5 },
            { RoadType.LivingStreet, 4 },
            { RoadType.Service, 3 },
            { RoadType.BusRoute, 3 },
            { RoadType.TramTrack, 2 },
            { RoadType.Track, 2 },
            { RoadType.Pedestrian, 1 },
            { RoadType.PedestrianWay, 1 },
            { RoadType.Footway, 1 },
            { RoadType.Cycleway, 1 }
        };

        /// <summary>
        /// Returns a negative value when r1 has the lower weight, so an ascending sort puts the
        /// least important roads first. For example, Footway (1) against MotorWay (10) gives a
        /// negative result. Equal weights return 0, with no further tie-break.
        /// </summary>
        public static int Compare(IRoad r1, IRoad r2)
        {
            // A road type missing from the table throws KeyNotFoundException.
            return Comparer<int>.Default.Compare(roadTypeOrder[r1.RoadType], roadTypeOrder[r2.RoadType]);
        }
    }
}
