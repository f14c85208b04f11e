/*
 * Renders map data into a GDI+ bitmap and shows it as the source of a WPF image. Changes to the
 * bound map data, the viewport, the selection or the render flags only raise a dirty level and
 * call InvalidateVisual. OnRender then does the single piece of work that level needs: rebuild the
 * bitmap, redraw into it, or copy its pixels into a WriteableBitmap. When the viewport shrinks and
 * no redraw is pending, the existing bitmap is cropped around its centre instead of being redrawn.
 * The renderer is rebuilt whenever the map data is replaced or reports an update.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Imaging;

using Brabenex.View.Map.Rendering;
using Brabenex.ViewModel.Map;
using Brabenex.Diagnostics;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.PT;

namespace Brabenex.View.Map {
    public class MapImage : System.Windows.Controls.Image {
        private Bitmap bitmap;
        private MapRenderer renderer;
        /// <summary>
        /// Private copy of the bound IMapViewport, with zoom and size narrowed to float; the
        /// renderer, the bitmap size and the crop logic all read this copy rather than the public
        /// Viewport property.
        /// </summary>
        private Viewport viewport;
        private RenderState renderState;

        /// <summary>
        /// The values are ordered so that each higher level includes the work of every lower one;
        /// InvalidateImage and the resize path both rely on comparing levels with &lt; and &lt;=.
        /// </summary>
        private enum DirtyStatus {
            Clean, NeedUpdateImageSource, NeedUpdate, NeedRecreate
        }
        private DirtyStatus dirtyStatus;
        private const PixelFormat bitmapFormat = PixelFormat.Format32bppArgb;
        /// <summary>
        /// Bgra32 has the same in-memory byte order as GDI+ Format32bppArgb on little-endian
        /// machines, so locked pixels are copied across without conversion.
        /// </summary>
        private static System.Windows.Media.PixelFormat bitmapFormatWPF
            = System.Windows.Media.PixelFormats.Bgra32;
        
        private MapRendererSettings renderSettings = MapRendererSettings.Default;

        public MapImage() {
            viewport = new Viewport();
            renderState = new RenderState();
            renderState.Antialiasing = true;
            renderState.ForceFlatBuildings = false;
            dirtyStatus = DirtyStatus.Clean;
        }

        public static readonly DependencyProperty MapDataProperty =
            DependencyProperty.Register("MapData", typeof(ICachedMapData), typeof(MapImage),
                    new UIPropertyMetadata(null, new PropertyChangedCallback(MapDataChanged)));

        public ICachedMapData MapData {
            get { return (ICachedMapData)GetValue(MapDataProperty); }
            set { SetValue(MapDataProperty, value); }
        }

        /// <summary>
        /// The renderer is null whenever data or settings are missing; UpdateImage then skips
        /// drawing but still pushes the current bitmap to the image source.
        /// </summary>
        private void TryRecreateRenderer() {
            if (MapData != null && renderSettings != null) {
                renderer = new MapRenderer(MapData, renderSettings,
                        ServiceLocator.Get<IPTRouteModel>());
            } else {
                renderer = null;
            }
            InvalidateImage(DirtyStatus.NeedUpdate);
        }

        private static void MapDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            MapImage mapImage = (MapImage)d;
            mapImage.TryRecreateRenderer();
            // The handler is removed from the old data so that a replaced data object can no
            // longer rebuild this control's renderer.
            if (e.OldValue != null)
                ((ICachedMapData)e.OldValue).Updated -= mapImage.MapDataUpdated;
            if (mapImage.MapData != null) {
                // The handler that rebuilds the renderer when the data reports an update is moved
                // from the old data to the new one, so only the current data drives it.
                mapImage.MapData.Updated += mapImage.MapDataUpdated;
            }
        }

        private void MapDataUpdated(object sender, EventArgs e) {
            TryRecreateRenderer();
        }

        public static readonly DependencyProperty ViewportProperty =
            DependencyProperty.Register("Viewport", typeof(IMapViewport), typeof(MapImage),
                    new UIPropertyMetadata(null, new PropertyChangedCallback(ViewportChanged)));

        public IMapViewport Viewport {
            get { return (IMapViewport)GetValue(ViewportProperty); }
            set { SetValue(ViewportProperty, value); }
        }

        public IMapRenderer Renderer {
            get { return renderer; }
        }

        private static void RenderSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            MapImage mapImage = (MapImage)d;
            mapImage.TryRecreateRenderer();
        }

        private static void ViewportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            MapImage mapImage = (MapImage)d;
            if (e.OldValue != null)
                ((IMapViewport)e.OldValue).PropertyChanged -= mapImage.ViewportPropertyChanged;
            if (e.NewValue != null) {
                ((IMapViewport)e.NewValue).PropertyChanged += mapImage.ViewportPropertyChanged;
                // Passing an empty property name makes the handler copy zoom, centre and size in
                // one go, so a newly bound viewport is applied in full at once.
                mapImage.ViewportPropertyChanged(mapImage.Viewport, new PropertyChangedEventArgs(string.Empty));
            }
        }

        private void ViewportPropertyChanged(object sender, PropertyChangedEventArgs e) {
            IMapViewport mapViewport = (IMapViewport)sender;
            // A null or empty name is taken to mean that every property changed.
            bool updateAll = string.IsNullOrEmpty(e.PropertyName);
            if (updateAll || e.PropertyName == "Zoom") {
                viewport.Zoom = (float)mapViewport.Zoom;
                InvalidateImage(DirtyStatus.NeedUpdate);
            }
            if (updateAll || e.PropertyName == "MapCenter") {
                viewport.MapCenter = mapViewport.MapCenter;
                InvalidateImage(DirtyStatus.NeedUpdate);
            }
            if (updateAll || e.PropertyName == "Width" || e.PropertyName == "Height") {
                double oldWidth = viewport.Width, oldHeight = viewport.Height;
                viewport.Width = (float)mapViewport.Width;
                viewport.Height = (float)mapViewport.Height;
                // Cropping is used only when neither dimension grew and nothing more than a source
                // copy is pending; if a redraw is already due, cropping would be wasted work, so
                // the level is raised to a full rebuild.
                if (viewport.Width <= oldWidth && viewport.Height <= oldHeight
                        && dirtyStatus <= DirtyStatus.NeedUpdateImageSource) {
                    int width = (int)viewport.Width, height = (int)viewport.Height;
                    // Example: width shrinks from 101 to 98, a difference of 3, so cropX is 1;
                    // because the difference is odd, the spare pixel goes to the left on alternate
                    // odd shrinks, which keeps the map centred across repeated resizes.
                    int cropX = (int)((oldWidth - viewport.Width) / 2);
                    if (((int)(oldWidth - viewport.Width)) % 2 > 0) {
                        if (cropBalanceLeft) cropX++;
                        cropBalanceLeft = !cropBalanceLeft;
                    }
                    int cropY = (int)((oldHeight - viewport.Height) / 2);
                    if (((int)(oldHeight - viewport.Height)) % 2 > 0) {
                        if (cropBalanceTop) cropY++;
                        cropBalanceTop = !cropBalanceTop;
                    }
                    Rectangle cropRect = new Rectangle(cropX, cropY, width, height);
                    CropBitmap(cropRect);
                } else {
                    InvalidateImage(DirtyStatus.NeedRecreate);
                }
            }
        }

        // http://stackoverflow.com/a/1240736
        private bool cropBalanceLeft;
        /// <summary>
        /// Each flag flips on every odd shrink along its axis and decides which side loses the
        /// spare pixel next time.
        /// </summary>
        private bool cropBalanceTop;

        /// <summary>
        /// The level is only ever raised here and is reset only in OnRender, so several changes
        /// before a frame lead to a single InvalidateVisual and one pass of the heaviest work they
        /// require.
        /// </summary>
        private void InvalidateImage(DirtyStatus minDirtyStatus) {
            if (dirtyStatus < minDirtyStatus) {
                dirtyStatus = minDirtyStatus;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// The selection is replaced rather than extended; passing null clears it.
        /// </summary>
        public void SelectMapObjects(IEnumerable<IMapObject> mapObjects) {
            renderState.SelectedMapObjects.Clear();
            if (mapObjects != null)
                renderState.SelectedMapObjects.AddRange(mapObjects);
            InvalidateImage(DirtyStatus.NeedUpdate);
        }

        private void CropBitmap(Rectangle cropRect) {
            WorkTimeCounter.BeginFrame("CropBitmap");
            // A zero or negative size frees the bitmap; UpdateImageSource then returns early, so
            // the last image source stays on screen.
            if (cropRect.Width <= 0 || cropRect.Height <= 0) {
                if (bitmap != null)
                    bitmap.Dispose();
                bitmap = null;
            } else {
                // The cropped region is copied into a new bitmap before the old one is disposed.
                Bitmap newBitmap = bitmap.Clone(cropRect, bitmap.PixelFormat);
                if (bitmap != null)
                    bitmap.Dispose();
                bitmap = newBitmap;
            }
            InvalidateImage(DirtyStatus.NeedUpdateImageSource);
            WorkTimeCounter.EndFrame("CropBitmap");
        }

        private void RecreateBitmap() {
            WorkTimeCounter.BeginFrame("RecreateBitmap");
            if (bitmap != null) {
                bitmap.Dispose();
                bitmap = null;
            }
            // Fractional sizes are truncated, so a size under one pixel leaves no bitmap at all.
            int width = (int)viewport.Width, height = (int)viewport.Height;
            if (width > 0 && height > 0) {
                bitmap = new Bitmap(width, height, bitmapFormat);
                UpdateImage();
            }
            WorkTimeCounter.EndFrame("RecreateBitmap");
        }

        public bool Antialiasing {
            get { return renderState.Antialiasing; }
            set {
                if (renderState.Antialiasing != value) {
                    renderState.Antialiasing = value;
                    // Only switching antialiasing on requests a redraw; switching it off just
                    // updates the state, which takes effect at the next redraw caused by something
                    // else.
                    if (value) {
                        InvalidateImage(DirtyStatus.NeedUpdate);
                    }
                }
            }
        }

        public bool ForceHideLabels {
            get { return renderState.ForceHideLabels; }
            set {
                if (renderState.ForceHideLabels != value) {
                    renderState.ForceHideLabels = value;
                    // Here the condition is reversed: only clearing the flag requests a redraw,
                    // and setting it waits for the next one.
                    if (!value)
                        InvalidateImage(DirtyStatus.NeedUpdate);
                }
            }
        }

        public bool ForceDrawLabelsOnly {
            get { return renderState.ForceDrawLabelsOnly; }
            set {
                if (renderState.ForceDrawLabelsOnly != value) {
                    renderState.ForceDrawLabelsOnly = value;
                    if (!value)
                        InvalidateImage(DirtyStatus.NeedUpdate);
                }
            }
        }

        public bool ForceFlatBuildings {
            get { return renderState.ForceFlatBuildings; }
            set {
                if (renderState.ForceFlatBuildings != value) {
                    renderState.ForceFlatBuildings = value;
                    if (!value)
                        InvalidateImage(DirtyStatus.NeedUpdate);
                }
            }
        }

        /// <summary>
        /// Draws the map into the bitmap and then copies the result to the image source.
        /// </summary>
        private void UpdateImage() {
            WorkTimeCounter.BeginFrame("Render");
            if (renderer != null && bitmap != null) {
                using (Graphics g = Graphics.FromImage(bitmap)) {
                    RectangleF rect = viewport.GetScreenRect();
                    // With bounds, the bitmap is cleared to transparent, the bounds are outlined
                    // in gray, and drawing is clipped to the visible part of the bounds; without
                    // bounds, the bitmap is not cleared before rendering.
                    if (MapData.Bounds.HasValue) {
                        g.Clear(Color.Transparent);
                        PointF ptMin = viewport.MapToScreen(new Geom.Point(
                                    MapData.Bounds.XMin, MapData.Bounds.YMin));
                        PointF ptMax = viewport.MapToScreen(new Geom.Point(
                                    MapData.Bounds.XMax, MapData.Bounds.YMax));
                        RectangleF boundsRect = new RectangleF(ptMin.X, ptMin.Y,
                                ptMax.X - ptMin.X, ptMax.Y - ptMin.Y);
                        using (Pen pen = new Pen(Color.Gray, 3)) {
                            g.DrawRectangle(pen, boundsRect.X, boundsRect.Y,
                                    boundsRect.Width + 1, boundsRect.Height + 1);
                        }
                        // If the bounds lie entirely off screen, the intersection is empty and the
                        // renderer draws nothing.
                        rect = RectangleF.Intersect(rect, boundsRect);
                    }
                    g.Clip = new Region(rect);
                    renderer.Render(g, viewport, renderState, 1f);
                }
            }

            UpdateImageSource();
            WorkTimeCounter.EndFrame("Render");
        }

        protected override void OnRender(System.Windows.Media.DrawingContext dc) {
            // The cases chain together: RecreateBitmap calls UpdateImage, which calls
            // UpdateImageSource.
            switch (dirtyStatus) {
                case DirtyStatus.NeedRecreate:
                    RecreateBitmap();
                    break;
                case DirtyStatus.NeedUpdate:
                    UpdateImage();
                    break;
                case DirtyStatus.NeedUpdateImageSource:
                    UpdateImageSource();
                    break;
            }
            dirtyStatus = DirtyStatus.Clean;
            base.OnRender(dc);
        }

        private void UpdateImageSource() {
            if (bitmap == null) {
                return;
            }
            WorkTimeCounter.BeginFrame("UpdateImageSource");
            WriteableBitmap writeableBitmap = Source as WriteableBitmap;
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0,
                        bitmap.Width, bitmap.Height),
                    ImageLockMode.ReadOnly, bitmapFormat);
            try {
                // The current WriteableBitmap is reused while its size and stride match; the
                // stride check matters because WritePixels copies rows at the source stride.
                if (writeableBitmap == null || writeableBitmap.Width != bitmapData.Width
                        || writeableBitmap.Height != bitmapData.Height
                        || bitmapData.Stride != writeableBitmap.BackBufferStride) {
                    writeableBitmap = new WriteableBitmap(bitmapData.Width, bitmapData.Height,
                            bitmap.HorizontalResolution, bitmap.VerticalResolution,
                            bitmapFormatWPF, null);
                }
                System.Windows.Int32Rect rect = new System.Windows.Int32Rect(
                        0, 0, bitmapData.Width, bitmapData.Height);
                // The buffer size is Height times Stride; for example, a 200×100 bitmap at 4 bytes
                // per pixel has a stride of 800 and takes 80,000 bytes.
                writeableBitmap.WritePixels(rect, bitmapData.Scan0,
                        bitmapData.Height * bitmapData.Stride, bitmapData.Stride);
            } finally {
                bitmap.UnlockBits(bitmapData);
            }
            // Source is reassigned only for a new bitmap; a reused WriteableBitmap updates in
            // place.
            if (!object.ReferenceEquals(Source, writeableBitmap))
                Source = writeableBitmap;
            WorkTimeCounter.EndFrame("UpdateImageSource");
        }

        /// <summary>
        /// Changes only the private viewport copy and redraws immediately, bypassing the dirty
        /// level; the next Zoom change from the bound viewport overwrites it.
        /// </summary>
        public void ZoomIn() {
            viewport.Zoom += 1;
            UpdateImage();
        }

        public IMapObject QueryMapObject(System.Windows.Point point) {
            if (renderer != null) {
                IMapObject hit = renderer.QueryMapObject(
                        Viewport.ScreenToMap(point), renderState, viewport, null);
                // When the hit is the only selected object, the query is repeated with that object
                // excluded, so clicking the same spot again reaches whatever lies beneath it.
                if (hit != null && renderState.SelectedMapObjects.Count == 1
                        && renderState.SelectedMapObjects[0].Equals(hit)) {
                    IMapObject hitUnderHit = renderer.QueryMapObject(
                            Viewport.ScreenToMap(point), renderState, viewport, hit);
                    if (hitUnderHit != null) hit = hitUnderHit;
                }
                return hit;
            } else {
                return null;
            }
        }
    }
}
