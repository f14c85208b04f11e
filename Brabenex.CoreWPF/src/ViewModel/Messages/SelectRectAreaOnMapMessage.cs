/*
 * Immutable holder for one Extents value given to the constructor.
 */
using System.Windows;
using Brabenex.Geom;

namespace Brabenex.ViewModel.Messages
{
    public class SelectRectAreaOnMapMessage
    {
        public Extents Extents { get; private set; }

        public SelectRectAreaOnMapMessage(Extents extents)
        {
            Extents = extents;
        }
    }
}
