/*
 * Animates the viewport like a thrown projectile: the map centre moves at constant speed while the
 * height, k1 divided by resolution, follows a gravity parabola from the start height to the end
 * height. The flight time is fixed by the distance, and the animation's Duration is that time
 * divided by k2.
 */
using System;
using System.Windows;
using Brabenex.Geom;
using Brabenex.ViewModel.Map;
using Point = Brabenex.Geom.Point;

namespace Brabenex.View.Map
{
  public class MapViewportParabolicAnimation : MapViewportAnimationBase
  {
    // Чтобы приблизительно как в GMap
    private const double k1 = 300;
    private const double k2 = 25;
    
    private struct TrajectoryMath
    {
      public const double g = 9.8;

      private double vh, h1;
      private Geom.Vector vxy;
      private Point xy1;

      public readonly double t;

      public TrajectoryMath(Geom.Point fromXY, Geom.Point toXY, double fromH, double toH)
      {
        xy1 = fromXY;
        h1 = fromH;

        var dh = toH - h1;

        var d = xy1.SquaredDistanceTo(toXY);
        // d is the squared distance. With dh = 0 and a distance of 9.8, t = (4 · 96.04 /
        // 96.04)^(1/4) ≈ 1.414.
        t = Math.Pow(4*(dh*dh + d) / g / g, 1.0/4.0);
        
        // A flight of zero time (same centre and height) keeps both speeds zero.
        vxy = t > 0 ? (toXY - xy1) / t : toXY - xy1;
        // This vertical speed makes h(t) equal toH: h1 + (dh/t + g·t/2)·t − g·t²/2 = h1 + dh.
        vh = t > 0 ? dh / t + g * t / 2 : 0;
      }

      public Point xy(double t)
      {
        return xy1 + vxy*t;
      }

      public double h(double t)
      {
        return h1 + vh*t - g*t*t/2;
      }
    }

    private TrajectoryMath trajectoryMath;

    protected override void InitializeDurationAndParameters()
    {
      trajectoryMath = new TrajectoryMath(FromMapCenter, TargetMapCenter, k1 / MapViewport.ZoomToResolution(FromZoom), k1 / MapViewport.ZoomToResolution(TargetZoom));
      // Example: t = 1.414 gives a duration of about 0.057 s.
      Duration = TimeSpan.FromSeconds(trajectoryMath.t / k2);
    }

    protected override void AdjustViewport(MapViewport viewport, double progress)
    {
      // Eased progress is scaled to flight time, so progress 1 lands exactly on the target.
      viewport.MapCenter = trajectoryMath.xy(progress*trajectoryMath.t);
      viewport.Resolution = k1 / trajectoryMath.h(progress*trajectoryMath.t);
    }

    protected override Freezable CreateInstanceCore()
    {
      return new MapViewportParabolicAnimation();
    }
  }
}
