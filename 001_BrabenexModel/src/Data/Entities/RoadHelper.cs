using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities
{
    /// <summary>
    /// Orders roads by importance, primary roads ranking highest.
    /// </summary>
    public class RoadHelper
    {
        static Dictionary<RoadType, int> roadTypeOrder = new Dictionary<RoadType, int>
        {
            { RoadType.Primary, 9 },
            { RoadType.Secondary, 8 },
            { RoadType.Tertiary, 7 },
            { RoadType.Residential, 6 },
            { RoadType.Default, 5 },
            { RoadType.LivingStreet, 4 },
            { RoadType.Service, 3 },
            { RoadType.Track, 2 },
            { RoadType.Pedestrian, 1 }
        };

        public static int Compare(IRoad r1, IRoad r2)
        {
            // A road type missing from the table throws KeyNotFoundException.
            return Comparer<int>.Default.Compare(roadTypeOrder[r1.RoadType], roadTypeOrder[r2.RoadType]);
        }
    }
}
