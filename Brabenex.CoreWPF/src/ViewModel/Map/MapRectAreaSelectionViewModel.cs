/*
 * Turns a map-space rectangular selection into a screen rectangle. Rect is recomputed from Extents
 * each time it is read, and it is re-raised on every Extents assignment and every viewport
 * property change. Close clears the selection by assigning empty extents.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using Brabenex.Geom;

namespace Brabenex.ViewModel.Map
{
    public class MapRectAreaSelectionViewModel : ViewModelBase
    {
        private IMapViewport viewport;
        private Extents extents;

        public MapRectAreaSelectionViewModel(IMapViewport viewport)
        {
            this.viewport = viewport;
            this.viewport.PropertyChanged += (s, e) => RaisePropertyChanged(()=>Rect);
        }

        public Extents Extents
        {
            get { return extents; }
            set { extents = value; RaisePropertyChanged(() => Rect); }
        }

        public Rect Rect
        {
            get
            {
                // Empty extents give a zero rect at the origin instead of projecting anything.
                if (extents.IsEmpty)
                    return new Rect(0, 0, 0, 0);

                var p1 = viewport.MapToScreen(extents.XMin, extents.YMin, 0);
                var p2 = viewport.MapToScreen(extents.XMax, extents.YMax, 0);

                // The two-point Rect constructor spans both corners in any order, so the size
                // stays non-negative even when screen y runs opposite to map y.
                return new Rect(p1, p2);
            }
        }

        public void Close()
        {
            Extents = Geom.Extents.Empty;
        }
    }
}
