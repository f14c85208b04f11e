/*
 * Wraps popup content and places it at a map anchor and height projected through the viewport. The
 * constructor copies the content's resizability and default rect, and relays the content's Visible
 * changes. Viewport changes re-raise the rounded anchor screen coordinates and, on a zoom or
 * all-property change, Visible. Moved records whether the rect was last set by Move, as opposed to
 * the ContentRect setter or ShiftRect. Close detaches from the viewport and raises Closed for its
 * handlers.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight;
using Brabenex.Geom;
using Brabenex.View.Map.Rendering;

namespace Brabenex.ViewModel.Map
{
    public class MapPopupContainerViewModel : ViewModelBase
    {
        /// <summary>
        /// This value is replaced in the constructor by the content's default rect.
        /// </summary>
        private Rect contentRect = new Rect(10, -135, 190, 110);

        public IMapViewport Viewport { get; private set; }
        public MapObjectPopupContentViewModel Popup { get; private set; }
        public Geom.Point Anchor { get; private set; }
        public double AnchorHeight { get; private set; }
        public bool Moved { get; private set; }

        /// <summary>
        /// Move keeps the size and changes only the position, marking the rect as moved.
        /// </summary>
        public void Move(System.Windows.Point newPosition)
        {
            contentRect = new Rect(newPosition, contentRect.Size);
            Moved = true;
            RaisePropertyChanged(() => ContentRect);
        }

        public Rect ContentRect
        {
            get { return contentRect; }
            set
            {
                contentRect = value;
                // Any assignment through this setter clears Moved, including the constructor's
                // default rect and ShiftRect.
                Moved = false;
                RaisePropertyChanged(() => ContentRect);
            }
        }

        public bool IsResizable { get; private set; }

        public Thickness OuterBorderThickness { get; private set; }
        public Thickness InnerBorderThickness { get; private set; }

        public MapPopupContainerViewModel(MapObjectPopupContentViewModel popupViewModel, Geom.Point anchor, double anchorHeight, IMapViewport viewport, bool isClosable = true, bool affectViewportOnPopup = true)
        {
            Popup = popupViewModel;
            IsClosable = isClosable;
            AffectViewportOnPopup = affectViewportOnPopup;
            Popup.PropertyChanged += (s, e) =>
                {
                    // Only Visible is forwarded from the content; its other property changes are
                    // ignored here.
                    if (e.PropertyName == "Visible")
                        RaisePropertyChanged(() => Visible);
                };
            // The anchor is copied into a new point rather than held as the caller's instance.
            Anchor = new Geom.Point(anchor.X, anchor.Y);
            AnchorHeight = anchorHeight;
            Viewport = viewport;
            Viewport.PropertyChanged += ViewportPropertyChanged;
            IsResizable = popupViewModel.IsResizable;
            ContentRect = popupViewModel.GetDefaultContentRect();
            // Resizable popups get a 3-pixel outer border, and fixed ones get 2.
            OuterBorderThickness = new Thickness(IsResizable ? 3 : 2);
            InnerBorderThickness = new Thickness(1);
        }

        private void ViewportPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => AnchorScreenX);
            RaisePropertyChanged(() => AnchorScreenY);
            // A null or empty name means every viewport property changed, so Visible is re-raised
            // in that case as well as on zoom.
            if (String.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Zoom")
                RaisePropertyChanged(()=>Visible);
        }

        public double AnchorScreenX
        {
            get
            {
                // Screen coordinates are rounded to whole pixels; Math.Round rounds halves to
                // even, so 100.5 gives 100 and 101.5 gives 102.
                return Math.Round(Viewport.MapToScreen(Anchor, AnchorHeight).X);
            }
        }

        public double AnchorScreenY
        {
            get
            {
                return Math.Round(Viewport.MapToScreen(Anchor, AnchorHeight).Y);
            }
        }

        public bool Visible
        {
            get { return Popup.Visible; }
        }

        public bool IsClosable{ get; private set; }

        public void Close()
        {
            // Stops following the viewport and raises Closed; removal from the map is left to the
            // handlers.
            Viewport.PropertyChanged -= ViewportPropertyChanged;
            if (Closed != null)
                Closed(this, new EventArgs());
        }

        public event EventHandler Closed;

        public void ShiftRect(System.Windows.Vector vector)
        {
            // Rect is a struct, so a copy is offset and assigned back; offsetting the property's
            // value in place would change only a copy and raise no notification.
            var rect = ContentRect;
            rect.Offset(vector);
            ContentRect = rect;
        }

        public bool AffectViewportOnPopup { get; private set; }
    }
}
