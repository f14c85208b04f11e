/*
 * Hosts a rotating ad slideshow whose slides come from a MapAdSliderViewModel found in the
 * DataContext. When the root first loads, it builds a Transitionals Slideshow and rebuilds it on
 * every SlidesUpdated event. The slider starts on a random slide, pauses while hovered, and can be
 * stepped with the back and next buttons. Mouse presses on the root are also matched against a
 * fixed left/right pattern that hides the panel once it is completed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Brabenex.Model.Data.Entities;
using Brabenex.ViewModel;

namespace Brabenex.View
{
	/// <summary>
	/// Interaction logic for MapAdSliderView.xaml
	/// </summary>
	public partial class MapAdSliderView : UserControl
	{
		private static System.Random rnd = new System.Random();
		private int combIndex = 0;
		/// <summary>
		/// This is the pattern to match. 0 is a left-only press and 1 a right-only press, giving
		/// three lefts, three rights, three lefts and three rights.
		/// </summary>
		private int[] comb = new int[]{0, 0, 0, 1, 1, 1, 0, 0, 0, 1, 1, 1};

		public MapAdSliderView()
		{
			InitializeComponent();
		}

		private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.ToString()));
			e.Handled = true;
		}

		private Transitionals.Controls.Slideshow slider;

		private void RecreateSlider(IList<IMapAdSlide> slides)
		{
			// The old slideshow is always removed first, so an empty slide list leaves no slider
			// at all.
			if (slider != null)
			{
				sliderRoot.Children.Remove(slider);
				slider = null;
			}
			if (slides.Any())
			{
				slider = new Transitionals.Controls.Slideshow()
				{
					IsContinuous = true,
					AutoAdvance = true,
					AutoAdvanceDuration = TimeSpan.FromSeconds(10),
					ItemTemplate = sliderRoot.Resources["sliderItemTemplate"] as DataTemplate,
					Transition = new Transitionals.Transitions.FadeTransition() { Duration = TimeSpan.FromSeconds(0.6) },
					Width = 252,
					Height = 37
				};
				foreach (var slide in slides) slider.Items.Add(slide);
				sliderRoot.Children.Insert(0, slider);
				slider.Loaded += new RoutedEventHandler(slider_Loaded);
			}
		}

		private void slider_Loaded(object sender, RoutedEventArgs e)
		{
			// Picks a random starting slide once the slider is loaded. The handler then detaches,
			// so later reloads keep the current slide.
			slider.SelectedIndex = rnd.Next(slider.Items.Count);
			slider.Loaded -= new RoutedEventHandler(slider_Loaded);
		}
		private void sliderRoot_Loaded(object sender, RoutedEventArgs e)
		{
			// Detaching first makes this setup run once, so SlidesUpdated is not subscribed again
			// if the root reloads.
			sliderRoot.Loaded -= new RoutedEventHandler(sliderRoot_Loaded);
			var vm = this.DataContext as MapAdSliderViewModel;
			if (vm != null)
			{
				RecreateSlider(vm.Slides);
				vm.SlidesUpdated += (s,e1) => RecreateSlider(vm.Slides);
			}
		}

		private void slider_MouseEnter(object sender, MouseEventArgs e)
		{
			if (slider != null) slider.AutoAdvance = false;
		}

		private void slider_MouseLeave(object sender, MouseEventArgs e)
		{
			if (slider != null) slider.AutoAdvance = true;
		}

		private void TransBackButtonClick(object sender, RoutedEventArgs e)
		{
			if (slider != null && slider.Items.Count > 0)
			{
				// Wraps from the first slide, or from no selection (-1), to the last slide.
				if (slider.SelectedIndex <= 0) slider.SelectedIndex = slider.Items.Count - 1;
				else slider.SelectedIndex--;
			}
		}

		private void TransNextButtonClick(object sender, RoutedEventArgs e)
		{
			if (slider != null) slider.TransitionNext();
		}

		private void SliderRootPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sliderRoot.Visibility != System.Windows.Visibility.Collapsed)
			{
				// -1 marks a press with both buttons or neither button down, which never matches
				// the pattern.
				int clickIndex = -1;
				if (e.MouseDevice.LeftButton == System.Windows.Input.MouseButtonState.Pressed && e.MouseDevice.RightButton != MouseButtonState.Pressed)
				{
					clickIndex = 0;
				}
				else
				{
					if (e.MouseDevice.LeftButton != MouseButtonState.Pressed && e.MouseDevice.RightButton == MouseButtonState.Pressed)
					{
						clickIndex = 1;
					}
				}
				// A mismatch resets progress without counting the current press. For example,
				// after three lefts a fourth left resets to 0, and the next left counts as step
				// one.
				if (comb[combIndex] == clickIndex)
				{
					combIndex++;
					if (combIndex >= comb.Length)
					{
						// Hidden keeps the layout space. The final press is marked handled so it
						// goes no further.
						sliderRoot.Visibility = System.Windows.Visibility.Hidden;
						e.Handled = true;
					}
				}
				else combIndex = 0;
			}
		}
	}
}
