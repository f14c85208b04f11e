// Stand-in for the Transitionals fade transition: fades the new slide in over Duration.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Transitionals.Transitions
{
    public class FadeTransition
    {
        public TimeSpan Duration { get; set; }

        public void Apply(UIElement element)
        {
            element.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, Duration));
        }
    }
}
