/*
 * Holds one map node placed from a screen point and keeps its screen coordinates in step with the
 * viewport. SetNodeLocation converts the screen point to map coordinates, and every viewport
 * property change projects the node back to the screen.
 */
using Brabenex.Geom;
using System.Windows;
using Brabenex.ViewModel;
using Brabenex.ViewModel.Messages;

namespace Brabenex.ViewModel.Map
{
    public class RulerTestViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private IMapViewport viewport;

        public Brabenex.Geom.Point Node { get; set; }
        public bool IsActive { get; set; }
        public double ScreenX { get; private set; }
        public double ScreenY { get; private set; }

        public bool IsNodeSet
        {
            get { return Node != null; }
        }

        public RulerTestViewModel(IMapViewport viewport)
        {
            this.viewport = viewport;
            IsActive = true;

            viewport.PropertyChanged += (s, e) => UpdateScreenPoint();
        }

        private void UpdateScreenPoint()
        {
            if (IsNodeSet)
            {
                var screenPos = viewport.MapToScreen(Node);
                ScreenX = screenPos.X;
                ScreenY = screenPos.Y;
                // A null property name tells listeners that every property changed, which covers
                // ScreenX, ScreenY, Node and IsNodeSet in one call.
                RaisePropertyChanged((string)null);
            }
        }

        public void SetNodeLocation(System.Windows.Point point)
        {
            // Points are ignored while IsActive is false; IsActive starts as true.
            if(IsActive)
            {
                Node = viewport.ScreenToMap(point);
                UpdateScreenPoint();
            }
        }
    }
}
