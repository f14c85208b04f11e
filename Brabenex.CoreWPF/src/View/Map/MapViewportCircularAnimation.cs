/*
 * Moves the viewport along a circular arc in a plane of ground distance against height, where
 * height is vPix divided by resolution. Parameters fits a circle through the start and end points
 * and works out its start and end angles and a clamped duration. AdjustViewport turns the eased
 * progress into an angle and maps the point on the circle back to a map centre and a resolution.
 */
using System;
using System.Windows;
using Brabenex.Geom;
using Brabenex.ViewModel.Map;
using Point = Brabenex.Geom.Point;

namespace Brabenex.View.Map
{
  public class MapViewportCircularAnimation : MapViewportAnimationBase
  {
    private struct Parameters
    {
      /// <summary>
      /// Converts a resolution to a height, h = vPix / resolution, and back.
      /// </summary>
      public const double vPix = 700.0;
      private const double minDuration = 0.3;
      private const double maxDuration = 5.0;
      public const double k = 700.0;

      public double aStart, aEnd, r;
      public double h1, h2, hMin, d;
      public double x1, y1, x2, y2;
      public double duration;

      public Parameters(Point fromMapCenter, double fromZoom, Point targetMapCenter, double targetZoom)
      {
        // A zero start centre or zoom throws, while a zero target falls back to the start values.
        if (fromMapCenter.IsZero)
          throw new ArgumentNullException("fromMapCenter");
        if (fromZoom == 0)
          throw new ArgumentException("fromZoom");

        if (targetMapCenter.IsZero)
          targetMapCenter = fromMapCenter;
        if (targetZoom == 0)
          targetZoom = fromZoom;

        d = fromMapCenter.DistanceTo(targetMapCenter);
        x1 = fromMapCenter.X; y1 = fromMapCenter.Y;
        x2 = targetMapCenter.X; y2 = targetMapCenter.Y;

        h1 = vPix / MapViewport.ZoomToResolution(fromZoom);
        h2 = vPix / MapViewport.ZoomToResolution(targetZoom);
        var hD = Math.Abs(h1 - h2);
        hMin = Math.Min(h1, h2);

        // Shifts of 0.01 or less get NaN markers and a 1 ms duration instead of an arc.
        if (d > 0.01)
        {
          // Radius of the circle through both endpoints; for d = 4 and hD = 2, r = (4 + 16) / 8 =
          // 2.5.
          r = (hD * hD + d * d) / 2 / d;  // Радиус круга, дуга которого даст анимацию
          // When h1 > h2 the arc runs from atan2(hD, r - d) down to 0; in the example this is
          // atan2(2, -1.5), about 2.21 rad.
          if (h1 > h2)
          {
            aStart = Math.Atan2(hD, r - d);
            aEnd = 0.0;
          }
          else
          {
            aStart = Math.PI;
            aEnd = Math.Atan2(hD, d - r);
          }

          var cs = d - r;
          if (cs > r) cs = r;
          var s1 = ((Math.PI * r * r/4) + (cs/2) * Math.Sqrt(r*r - cs*cs) + ((r*r/2) * Math.Asin(cs/r)))/d;

          // The arc length r times the angle span is scaled by vPix / (hMin + s1) and divided by
          // k, then clamped to 0.3 to 5 s.
          duration = vPix / (hMin + s1) * r * (aStart - aEnd) / k;

          if (duration < minDuration) duration = minDuration;
          if (duration > maxDuration) duration = maxDuration;
        }
        else
        {
          r = double.NaN;
          aStart = double.NaN;
          aEnd = double.NaN;
          duration = 0.001;
        }
      }
    }

    private Parameters p;

    protected override Freezable CreateInstanceCore()
    {
      return new MapViewportCircularAnimation();
    }

    protected override void InitializeDurationAndParameters()
    {
      // With unset start values, p keeps its default and AdjustViewport leaves the viewport
      // unchanged.
      if (FromZoom != 0 && !FromMapCenter.IsZero)
      {
        p = new Parameters(FromMapCenter, FromZoom, TargetMapCenter, TargetZoom);
        Duration = TimeSpan.FromSeconds(p.duration);
      }
      else
        Duration = TimeSpan.FromSeconds(0.1);
    }

    protected override void AdjustViewport(MapViewport viewport, double progress)
    {
      if (p.Equals(new Parameters()) || p.duration == 0.0)
        return;
      // Without an arc (the NaN markers) the viewport goes straight to the target.
      if (double.IsNaN(p.r))
      {
        viewport.MapCenter = new Point(p.x2, p.y2);
        viewport.Resolution = Parameters.vPix/p.h2;
        return;
      }

      // The angle moves linearly with the eased progress.
      var at = p.aStart + progress * (p.aEnd - p.aStart);
      var bt = p.r * Math.Cos(at);  // От oy
      // ct is the distance along the line from start to target; dividing it by d gives the
      // fraction applied to both axes.
      var ct = p.h1 >= p.h2 ? bt + p.d - p.r : bt + p.r;  // Координата по направлению единичного отрезка

      viewport.MapCenter = new Point(p.x1 + (p.x2 - p.x1) * ct/p.d, p.y1 + (p.y2 - p.y1) * ct/p.d);
      var at2 = p.r * Math.Sin(at);
      // The height hMin + r·sin(at) is turned back into a resolution.
      viewport.Resolution = Parameters.vPix/(p.hMin + at2);
    }
  }
}
