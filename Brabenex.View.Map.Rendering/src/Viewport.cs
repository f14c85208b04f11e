using System;
using System.Drawing;
using Brabenex.Geom;
using Point = Brabenex.Geom.Point;

namespace Brabenex.View.Map.Rendering
{
    /// <summary>
    /// The GDI+ twin of the WPF MapViewport: Resolution is screen pixels per map unit, MapCenter
    /// sits at the middle of the Width by Height screen area, and map y and screen y grow the same
    /// way.
    /// </summary>
    public class Viewport
    {
        public float Width;
        public float Height;
        public Point MapCenter = new Point(0, 0);
        public float Resolution;

        /// <summary>
        /// Each zoom step doubles the resolution; zoom 0 gives 1 / 156543.0339 pixels per map unit.
        /// </summary>
        public float Zoom
        {
            get { return ResolutionToZoom(Resolution); }
            set { Resolution = (float)(Math.Pow(2, value) / 156543.0339); }
        }

        public static float ResolutionToZoom(float resolution)
        {
            return (float)Math.Log(resolution * 156543.0339, 2);
        }

        /// <summary>
        /// From here on the graphics takes map units. scale enlarges the whole picture, for a
        /// bitmap scale times the viewport's size.
        /// </summary>
        public void ApplyTransform(Graphics gr, float scale)
        {
            gr.ScaleTransform(scale, scale);
            gr.TranslateTransform(Width / 2, Height / 2);
            gr.ScaleTransform(Resolution, Resolution);
            gr.TranslateTransform((float)-MapCenter.X, (float)-MapCenter.Y);
        }

        public Extents GetExtents()
        {
            double halfWidth = Width / 2 / Resolution, halfHeight = Height / 2 / Resolution;
            return new Extents(MapCenter.X - halfWidth, MapCenter.Y - halfHeight,
                MapCenter.X + halfWidth, MapCenter.Y + halfHeight);
        }

        public RectangleF GetScreenRect()
        {
            return new RectangleF(0, 0, Width, Height);
        }

        public PointF MapToScreen(Point point)
        {
            return new PointF((float)((point.X - MapCenter.X) * Resolution + Width / 2),
                (float)((point.Y - MapCenter.Y) * Resolution + Height / 2));
        }
    }
}
