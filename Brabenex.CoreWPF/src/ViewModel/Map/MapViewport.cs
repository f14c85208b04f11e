/*
 * Converts between map coordinates and screen pixels for a viewport. The viewport is described by
 * its pixel size, a map center drawn at the screen middle, and a resolution in pixels per map
 * unit. The setters notify bindings only when a value actually changes. Zoom is derived from
 * resolution on read, and ZoomToExtent, GetZoomByExtent and Shift all work by adjusting the center
 * or the resolution. Neither transform flips the y axis, so map y grows downward on screen. Every
 * conversion reads the current width, height, resolution and center fields directly.
 */
using System;
using System.ComponentModel;
using Brabenex.Geom;

namespace Brabenex.ViewModel.Map
{
    public class MapViewport: IMapViewport, INotifyPropertyChanged
    {
        private double width = 0;
        public double Width
        {
            get { return width; }
            set
            {
                // Comparing before assigning keeps bindings from being notified when a layout pass
                // reassigns the same size.
                if (width != value)
                {
                    width = value;
                    RaisePropertyChanged("Width");
                }
            }
        }

        private double height = 0;
        public double Height
        {
            get { return height; }
            set
            {
                if (height != value)
                {
                    height = value;
                    RaisePropertyChanged("Height");
                }
            }
        }

        /// <summary>
        /// 一个地图单位长度对应的屏幕像素数
        /// </summary>
        private double resolution = 0;
        /// <summary>
        /// 一个地图单位长度对应的屏幕像素数
        /// </summary>
        public double Resolution
        {
            get { return resolution; }
            set
            {
                if (resolution != value)
                {
                    resolution = value;
                    RaisePropertyChanged("Resolution");
                    // Zoom has no field of its own and is computed from resolution on read, so it
                    // must be announced here whenever resolution changes.
                    RaisePropertyChanged("Zoom");
                }
            }
        }

        private Point mapCenter = new Point(0, 0);
        public Point MapCenter
        {
            get { return mapCenter; }
            set
            {
                if (mapCenter != value)
                {
                    mapCenter = value;
                    RaisePropertyChanged("MapCenter");
                }
            }
        }

        public void ZoomToExtent(Extents extents)
        {
            MapCenter = extents.Center();
            // Compares aspect ratios to find the tighter axis. For example, an 800x400 viewport
            // (ratio 2) and a 100x100 extent (ratio 1) are limited by height, so resolution
            // becomes 400 / 100 = 4 and the 200-unit-wide view shows the whole extent with margins
            // at the sides.
            if ((width / height) > (extents.Width / extents.Height))
                Resolution = height / extents.Height;
            else
                Resolution = width / extents.Width;
        }

        public Extents GetExtents()
        {
            // The screen origin maps to the smallest x and y because y is not flipped. The far
            // corner adds the viewport size converted to map units.
            var left_top = ScreenToMap(0, 0);
            return new Extents(left_top.X, left_top.Y,
                left_top.X + width / resolution, left_top.Y + height / resolution);
        }

        public System.Windows.Rect GetScreenRect()
        {
            return new System.Windows.Rect(0, 0, width, height);
        }

        /// <summary>
        /// 地图坐标点转换为屏幕坐标点
        /// </summary>
        /// <param name="x">地图坐标点x</param>
        /// <param name="y">地图坐标点y</param>
        /// <returns>屏幕坐标点</returns>
        public System.Windows.Point MapToScreen(double x, double y, double h=0)
        {
            // Lowers y by six map units per unit of h before projecting, so a raised point is
            // drawn higher on screen. With h at its default of 0, this is the inverse of
            // ScreenToMap.
            y -= h * 6;
            double reso_inv = 1 / resolution;
            // Algebraically this is (x - center.X) * resolution + width / 2. For example, with
            // center.X 10, resolution 2 and width 800, x 15 gives 5 * 2 + 400 = 410.
            double scr_x = (x - mapCenter.X + width / 2 * reso_inv) * resolution;
            double scr_y = (y - mapCenter.Y + height / 2 * reso_inv) * resolution;
            return new System.Windows.Point(scr_x, scr_y);
        }

        /// <summary>
        /// 地图坐标点转换为屏幕坐标点
        /// </summary>
        /// <param name="coord">地图坐标点</param>
        /// <returns>屏幕坐标点</returns>
        public System.Windows.Point MapToScreen(Point coord, double h = 0)
        {
            return MapToScreen(coord.X, coord.Y, h);
        }

        /// <summary>
        /// 将屏幕线段长度转换为地图线段长度
        /// </summary>
        /// <param name="length">屏幕线段长度</param>
        /// <returns>地图线段长度</returns>
        public double ScreenToMap(double length)
        {
            return length / resolution;
        }

        /// <summary>
        /// 将地图线段长度转换为屏幕线段长度
        /// </summary>
        /// <param name="length">地图线段长度</param>
        /// <returns>屏幕线段长度</returns>
        public double MapToScreen(double length)
        {
            return length * resolution;
        }

        /// <summary>
        /// x, y 屏幕坐标转换为点地图点
        /// </summary>
        /// <param name="x">点x</param>
        /// <param name="y">点y</param>
        /// <returns>地图坐标点</returns>
        public Point ScreenToMap(double x, double y)
        {
            double reso_inv = 1 / resolution;
            // Takes the offset from the screen middle in pixels and scales it to map units. With
            // the same numbers, screen x 410 gives 10 + 10 / 2 = 15.
            double map_x = mapCenter.X + (x - width / 2) * reso_inv;
            double map_y = mapCenter.Y + (y - height / 2) * reso_inv;
            return new Point(map_x, map_y);
        }

        /// <summary>
        /// 屏幕坐标转换为点地图点
        /// </summary>
        /// <param name="point">屏幕坐标点</param>
        /// <returns>地图坐标点</returns>
        public Point ScreenToMap(System.Windows.Point point)
        {
            return ScreenToMap(point.X, point.Y);
        }

        #region 缩放

        public static double ZoomToResolution(double zoom)
        {
            // Exponential mapping: each increment of zoom doubles the resolution, and
            // ResolutionToZoom undoes it with a base-2 logarithm.
            return System.Math.Pow(2, zoom) / 156543.0339;
        }

        public static double ResolutionToZoom(double res)
        {
            return System.Math.Log(res * 156543.0339, 2);
        }

        public double Zoom
        {
            get { return ResolutionToZoom(resolution); }
            set
            {
                // Goes through the Resolution setter so the change check and both the Resolution
                // and Zoom notifications still happen.
                Resolution = ZoomToResolution(value);
            }
        }

        #endregion

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            // PropertyChanged is null when nothing has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        public double GetZoomByExtent(Extents extents)
        {
            // This local shadows the field. It uses the same fit as ZoomToExtent, but only returns
            // the zoom and leaves the viewport unchanged.
            double resolution;
            if ((width / height) > (extents.Width / extents.Height))
                resolution = height / extents.Height;
            else
                resolution = width / extents.Width;
            return ResolutionToZoom(resolution);
        }

        public void Shift(System.Windows.Vector vector)
        {
            // Divides the pixel vector by resolution to get map units. For example, resolution 4
            // and a vector of (8, 0) move the center 2 units along x. Assigning through MapCenter
            // raises its notification.
            MapCenter += new Vector(vector.X / resolution, vector.Y / resolution);
        }
    }
}
