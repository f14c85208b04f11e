/*
 * Moves the map centre and the resolution in straight lines from start to target over a fixed 0.5
 * s; ZoomViewportTo uses it for small zoom changes to targets already in view.
 */
using System;
using System.Windows;
using Brabenex.ViewModel.Map;

namespace Brabenex.View.Map
{
  public class MapViewportLinearPanAnimation : MapViewportAnimationBase
  {
    protected override void AdjustViewport(MapViewport viewport, double progress)
    {
      double xFrom = FromMapCenter.X, yFrom = FromMapCenter.Y;
      double xTo = TargetMapCenter.X, yTo = TargetMapCenter.Y;

      double resFrom = MapViewport.ZoomToResolution(FromZoom);
      double resTo = MapViewport.ZoomToResolution(TargetZoom);

      viewport.MapCenter = new Geom.Point((1 - progress) * xFrom + progress * xTo, (1 - progress) * yFrom + progress * yTo);
      // Resolution, not zoom, is interpolated, so halfway through it is the mean of the two
      // resolutions.
      viewport.Resolution = resFrom * (1 - progress) + progress * resTo;
    }

    protected override void InitializeDurationAndParameters()
    {
      Duration = TimeSpan.FromSeconds(0.5);
    }

    protected override Freezable CreateInstanceCore()
    {
      return new MapViewportLinearPanAnimation();
    }
  }
}
