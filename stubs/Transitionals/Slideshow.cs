// Stand-in for the Transitionals WPF slideshow, which no package registry serves: a selector that
// shows its selected item through ItemTemplate, advances on a timer and fades each new slide in.
// Only the members the map ad slider uses.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using Transitionals.Transitions;

namespace Transitionals.Controls
{
    public class Slideshow : Selector
    {
        private readonly DispatcherTimer timer = new DispatcherTimer();
        private ContentPresenter presenter;

        public Slideshow()
        {
            var factory = new FrameworkElementFactory(typeof(ContentPresenter));
            factory.SetBinding(ContentPresenter.ContentProperty, new Binding("SelectedItem") { RelativeSource = RelativeSource.TemplatedParent });
            factory.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("ItemTemplate") { RelativeSource = RelativeSource.TemplatedParent });
            factory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((s, e) => presenter = (ContentPresenter)s));
            Template = new ControlTemplate(typeof(Slideshow)) { VisualTree = factory };
            timer.Tick += (s, e) => TransitionNext();
            Unloaded += (s, e) => timer.Stop();
            Loaded += (s, e) => UpdateTimer();
        }

        /// <summary>
        /// TransitionNext wraps from the last slide to the first.
        /// </summary>
        public bool IsContinuous { get; set; }

        public bool AutoAdvance
        {
            get { return autoAdvance; }
            set
            {
                autoAdvance = value;
                UpdateTimer();
            }
        }
        private bool autoAdvance;

        public TimeSpan AutoAdvanceDuration
        {
            get { return timer.Interval; }
            set { timer.Interval = value; }
        }

        public FadeTransition Transition { get; set; }

        public void TransitionNext()
        {
            if (Items.Count == 0) {
                return;
            }
            if (SelectedIndex < Items.Count - 1) {
                SelectedIndex++;
            } else if (IsContinuous) {
                SelectedIndex = 0;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (Transition != null && presenter != null) {
                Transition.Apply(presenter);
            }
            UpdateTimer();
        }

        private void UpdateTimer()
        {
            timer.Stop();
            if (autoAdvance && IsLoaded) {
                timer.Start();
            }
        }
    }
}
