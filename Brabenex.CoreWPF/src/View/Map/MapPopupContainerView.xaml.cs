/*
 * Places a map popup's content box on a canvas and keeps it in step with the content rectangle of
 * its view model. A change to that rectangle either sets the ContentRect dependency property
 * directly or animates it. Every new value, including each animation frame, is grown by the border
 * thicknesses, has its position rounded, and is applied to the border and to the arrow base.
 * Pressing the inner border captures the mouse: a press that barely moves counts as a click, and a
 * longer movement shifts the view model's rectangle. Resize thumbs clip their deltas so the size
 * stays within fixed limits, then write a new rectangle to the view model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Messaging;
using Brabenex.ViewModel;
using Brabenex.ViewModel.Map;
using Brabenex.ViewModel.Messages;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Brabenex.View.Map {
    public partial class MapPopupContainerView : UserControl, INotifyPropertyChanged {
        

        /// <summary>
        /// True while the move storyboard runs; new presses are ignored so a drag cannot start
        /// against the animation.
        /// </summary>
        private bool isAnimating;
        /// <summary>
        /// None until a press captures the mouse, Down after capture, and Dragging once the pointer
        /// has moved at least dragThreshold away from the press point.
        /// </summary>
        private enum DragState {
            None,
            Down,
            Dragging

        }
        /// <summary>
        /// Holds the press point at first, then the last point a drag delta was taken from, in this
        /// control's coordinates.
        /// </summary>
        private Point startDragPoint;
        private DragState dragState = DragState.None;
        private double dragThreshold=2;

        /// <summary>
        /// Size limits enforced by the resize thumbs; they apply to the content rect without the
        /// borders.
        /// </summary>
        const double maxHeight = 500;
        const double maxWidth = 300;
        const double minHeight = 53;
        const double minWidth = 100;
        public MapPopupContainerView()
        {
            this.InitializeComponent();
            this.Loaded += MapPopupLoaded;
        }

        private void MapPopupLoaded(object sender, RoutedEventArgs e) {
            var mapPopup = (MapPopupContainerViewModel)this.DataContext;
            // Picks up the current rect at load time, since the subscription below only sees later
            // changes.
            ContentRect = mapPopup.ContentRect;
            mapPopup.PropertyChanged += (s, e1) => {
                // An empty property name means every property may have changed, so it is treated
                // like a ContentRect change.
                if (e1.PropertyName == "ContentRect" || String.IsNullOrEmpty(e1.PropertyName)) {
                    // Moves that the view model flags are animated. Any other change jumps straight to
                    // the new rect.
                    if (mapPopup.Moved) {
                        MoveContentRect(mapPopup.ContentRect);
                    } else {
                        ContentRect = mapPopup.ContentRect;
                    }
                }
            };
            // The content rect is moved by the anchor's screen position and padded by 15 on each
            // side before it is tested against the visible map.
            if (mapPopup.Visible && mapPopup.AffectViewportOnPopup) {
                var offset = mapPopup.Viewport.MapToScreen(mapPopup.Anchor);
                var rect = mapPopup.ContentRect;
                rect.Offset((Vector)offset);
                rect.Inflate(15, 15);
                if (mapPopup.Viewport.GetScreenRect().Contains(rect)) {
                    Messenger.Default.Send(new UpdateMapAdsMessage(false));
                } else {
                    // Otherwise the map is asked to scroll so the padded rect comes into view.
                    Messenger.Default.Send(new ShiftMapToIncludeRectMessage(rect));
                }
            }
            
        }

        /// <summary>
        /// The change callback fires for every new value, including each frame of the move
        /// animation, so the border layout follows the animation.
        /// </summary>
        public static readonly DependencyProperty ContentRectProperty = DependencyProperty.Register("ContentRect", typeof(Rect), typeof(MapPopupContainerView), new UIPropertyMetadata(new Rect(), new PropertyChangedCallback(ContentRectChanged)));

        public Rect ContentRect {
            get { return (Rect)GetValue(ContentRectProperty); }
            set { SetValue(ContentRectProperty, value); }
        }

        private static void ContentRectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((MapPopupContainerView)d).UpdateContainerRect((Rect)e.NewValue);
        }

        private void MoveContentRect(Rect rect) {
            // Animates from the current value to rect over 300 ms.
            var animation = new RectAnimation(rect, new TimeSpan(0, 0, 0, 0, 300));
            var sb = new Storyboard();
            sb.Children.Add(animation);
            Storyboard.SetTarget(sb, this);
            Storyboard.SetTargetProperty(sb,new PropertyPath("ContentRect"));
            // A running drag is dropped so mouse moves do not shift the rect while it animates.
            ReleaseDragCapture();
            isAnimating = true;
            // With Stop, the animated value is removed when the storyboard ends and the property
            // would fall back to its old base value; Completed sets the target as the base value
            // so the popup stays there.
            sb.FillBehavior = FillBehavior.Stop;
            sb.Completed +=(s,e)=> {
                ContentRect = rect;
                isAnimating = false;
            };
            sb.Begin();
        }

        private void UpdateContainerRect(Rect rect) {
            var popup = this.DataContext as MapPopupContainerViewModel;
            if (popup == null) {
                return;
            }
            // Grows the rect outward by the inner plus outer border on each side so the content
            // itself keeps the view model's rect; for example, borders of 1 and 2 on all sides
            // turn (10, 20, 100×50) into (7, 17, 106×56).
            rect.X -= popup.InnerBorderThickness.Left + popup.OuterBorderThickness.Left;
            rect.Y -= popup.InnerBorderThickness.Top + popup.OuterBorderThickness.Top;
            rect.Width += popup.InnerBorderThickness.Left + popup.InnerBorderThickness.Right + 
                popup.OuterBorderThickness.Left + popup.OuterBorderThickness.Right ;
            rect.Height += popup.InnerBorderThickness.Top + popup.InnerBorderThickness.Bottom + 
                popup.OuterBorderThickness.Top + popup.OuterBorderThickness.Bottom;
            // Only the position is rounded, which puts the border on whole units; width and height
            // stay fractional.
            rect.X =Math.Round(rect.X);
            rect.Y=Math.Round(rect.Y);
            contentRect.Rect = rect;
            Canvas.SetLeft(this.contentBorder, rect.X);
            Canvas.SetTop(this.contentBorder, rect.Y);

            contentBorder.Width = rect.Width;
            contentBorder.Height = rect.Height;

            
            // The arrow base is two points a distance r either side of the rect's centre, on the
            // line perpendicular to the direction from the coordinate origin; for example, rect
            // (-50, -100, 100×40) gives centre (0, -80), l 80, r 5, perp (-5, 0) and points (5,
            // -80) and (-5, -80).
            Point center = rect.TopLeft + new Vector(rect.Width, rect.Height) / 2;
            Vector dir = new Point() - center;
            double l = dir.Length;
            double r = Math.Min(rect.Width, rect.Height) / 8;
            Vector perp = new Vector(center.Y*r/l, -center.X * r / l);
            mapPopup.arrowSegment.Points = new PointCollection() {center - perp, center + perp};
            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name) {
            if(PropertyChanged!=null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private void ContentBorderMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (isAnimating) {
                return;
            }
            // Capture is requested before the state changes; if it fails, the press stays in None
            // and later moves and the release are ignored.
            startDragPoint = e.GetPosition(this);
            if (contentInnerBorder.CaptureMouse()) {
                dragState = DragState.Down;
            }
            e.Handled = true;
        }

        private void ContentBorderMouseMove(object sender, MouseEventArgs e) {
            if (contentInnerBorder.IsMouseCaptured) {
                var popup = this.DataContext as MapPopupContainerViewModel;
                if (popup != null) {
                    Point p = e.GetPosition(this);
                    if (dragState == DragState.Down) {
                        // Below two units of travel the press still counts as a click.
                        if ((p - startDragPoint).Length >= dragThreshold) {
                            dragState = DragState.Dragging;
                        }
                    }
                    if (dragState == DragState.Dragging) {
                        // The delta is taken from the last handled point, not the press point, so
                        // each move shifts the rect only by the new distance; for example, moves
                        // to 3 and then 5 units right of the press shift it by 3 and then 2.
                        popup.ShiftRect(p - startDragPoint);
                        startDragPoint = p;
                    }
                }
            }
            e.Handled = true;
        }

        private void ContentBorderMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (dragState != DragState.None) {
                // A release that never reached Dragging is reported to the popup as a click.
                if (dragState == DragState.Down) {
                    var popup = this.DataContext as MapPopupContainerViewModel;
                    if (popup != null) {
                        popup.Popup.Click();
                    }
                }
                ReleaseDragCapture();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Resets the drag state even when the mouse is not captured, and reports whether a capture
        /// was released.
        /// </summary>
        private bool ReleaseDragCapture() {
            dragState = DragState.None;
            if (contentInnerBorder.IsMouseCaptured) {
                contentInnerBorder.ReleaseMouseCapture();
                return true;
            }
            return false;
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e) {
            ((MapPopupContainerViewModel)this.DataContext).Close(); ;
        }

        /// <summary>
        /// The max test runs last, so if min exceeds max the result is max.
        /// </summary>
        private double ClipValue(double value, double min, double max) {
            if (value < min) {
                value = min;
            }
            if (value > max) {
                value = max;
            }
            return value;
        }

        private void ResizeThumbDragDelta(object sender, DragDeltaEventArgs e) {
            var thumb = ((Thumb)sender);
            double dt = 0, db = 0, dl = 0, dr = 0;
            var popup = (MapPopupContainerViewModel)this.DataContext;
            var h = popup.ContentRect.Height;
            var w = popup.ContentRect.Width;
            // Moving the top edge down by dt shrinks the height by dt, so dt is limited to h -
            // maxHeight through h - minHeight; with h at 200 that is -300 through 147. Thumbs
            // aligned neither top nor bottom leave the height unchanged.
            if (thumb.VerticalAlignment == VerticalAlignment.Top) {
                dt = ClipValue(e.VerticalChange,
                    min: h - maxHeight, max: h - minHeight);
            } else if(thumb.VerticalAlignment == VerticalAlignment.Bottom){
                 // Bottom growth db adds to the height, so it is limited to minHeight - h through
                 // maxHeight - h.
                 db = ClipValue(e.VerticalChange,
                  min: minHeight-h, max: maxHeight- h);

            }

            // The same limits apply to the width, with a left delta shrinking it and a right delta
            // growing it.
            if (thumb.HorizontalAlignment == HorizontalAlignment.Left) {
                dl = ClipValue(e.HorizontalChange,
                    min: w - maxWidth, max: w - minWidth);
            } else if(thumb.HorizontalAlignment == HorizontalAlignment.Right){
                dr = ClipValue(e.HorizontalChange,
                    min: minWidth-w, max: maxWidth-w);
            }
            // Top and left deltas move the origin and take the same amount off the size, so the
            // opposite edge stays in place.
            popup.ContentRect = new Rect(popup.ContentRect.Left + dl,
                popup.ContentRect.Top + dt,
                popup.ContentRect.Width - dl + dr,
                popup.ContentRect.Height - dt + db);
            e.Handled = true;
        }
    }
}
