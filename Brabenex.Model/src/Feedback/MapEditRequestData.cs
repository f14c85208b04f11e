/*
 * Feedback request to change the map at a building, giving a point as longitude and latitude, an
 * edit type and details.
 */
using System;

namespace Brabenex.Model.Feedback
{
    [Serializable]
    public class MapEditRequestData : FeedbackRequestData
    {
        public Int32 BuildingId { get; set; }

        public Double Lon { get; set; }
        public Double Lat { get; set; }

        public MapEditRequestType Type { get; set; }

        public String Details { get; set; }
    }
}
