/*
 * Animates a MapViewport-typed property by altering the origin viewport in place instead of
 * interpolating between two values. GetCurrentValue eases the clock progress and passes it to the
 * subclass AdjustViewport. Subclasses set Duration and precompute their state in
 * InitializeDurationAndParameters, which runs while the storyboard builds its frozen copy, after
 * the start and target values have been copied.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Brabenex.ViewModel.Map;

namespace Brabenex.View.Map
{
  public abstract class MapViewportAnimationBase : AnimationTimeline
  {
    /// <summary>
    /// Dependency properties carry their values into the frozen copy the storyboard makes of this
    /// timeline.
    /// </summary>
    public static readonly DependencyProperty FromMapCenterProperty = DependencyProperty.Register("FromMapCenter", typeof(Geom.Point), typeof(MapViewportAnimationBase), new UIPropertyMetadata());
    public static readonly DependencyProperty FromZoomProperty = DependencyProperty.Register("FromZoom", typeof(double), typeof(MapViewportAnimationBase), new UIPropertyMetadata());

    public static readonly DependencyProperty TargetMapCenterProperty = DependencyProperty.Register("TargetMapCenter", typeof(Geom.Point), typeof(MapViewportAnimationBase), new UIPropertyMetadata());
    public static readonly DependencyProperty TargetZoomProperty = DependencyProperty.Register("TargetZoom", typeof(double), typeof(MapViewportAnimationBase), new UIPropertyMetadata());

    protected abstract void AdjustViewport(MapViewport viewport, double progress);

    #region Dependency properties

    public Geom.Point FromMapCenter { get { return (Geom.Point)GetValue(FromMapCenterProperty); } set { SetValue(FromMapCenterProperty, value); } }
    public double FromZoom { get { return (double)GetValue(FromZoomProperty); } set { SetValue(FromZoomProperty, value); } }

    public Geom.Point TargetMapCenter { get { return (Geom.Point)GetValue(TargetMapCenterProperty); } set { SetValue(TargetMapCenterProperty, value); } }
    public double TargetZoom { get { return (double)GetValue(TargetZoomProperty); } set { SetValue(TargetZoomProperty, value); } }

    #endregion

    /// <summary>
    /// Returns the same MapViewport instance it was given after changing it, or null when the
    /// origin is not a MapViewport or the clock has no progress.
    /// </summary>
    public sealed override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
    {
      var target = defaultOriginValue as MapViewport;

      if (target == null || !animationClock.CurrentProgress.HasValue)
        return null;

      double progress = animationClock.CurrentProgress.Value;
      // Cube root: progress 0.125 becomes 0.5, and 0.5 becomes about 0.79.
      progress = Math.Pow(progress, 1d/3);  // Быстрое начало и плавное замедление к концу

      AdjustViewport(target, progress);

      return target;
    }

    protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable)
    {
      // The base call copies the property values first, so the initialisation below can read them.
      base.GetCurrentValueAsFrozenCore(sourceFreezable);

      // Инициализируем параметры и длительность после установки всех значений
      InitializeDurationAndParameters();
    }

    protected virtual void InitializeDurationAndParameters()
    {
      // Default length for subclasses that do not override this.
      Duration = TimeSpan.FromSeconds(1);
    }

    public override Type TargetPropertyType
    {
      get { return typeof(MapViewport); }
    }
  }
}
