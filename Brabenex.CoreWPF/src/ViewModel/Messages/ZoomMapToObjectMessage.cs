/*
 * Immutable request carrying a map object and a zoom mode that defaults to Normal.
 */
using System;
using Brabenex.Model.Data.Entities;

namespace Brabenex.ViewModel.Messages
{
    public class ZoomMapToObjectMessage
    {
        public object MapObject { get; private set; }
        public ZoomMapToObjectMode Mode { get; private set; }

        public ZoomMapToObjectMessage(object mapObject, ZoomMapToObjectMode mode = ZoomMapToObjectMode.Normal)
        {
            // Null is rejected here, so MapObject is never null.
            if (mapObject == null)
                throw new ArgumentNullException("mapObject");

            MapObject = mapObject;
            Mode = mode;
        }
    }
}
