/*
 * Code-behind for a map icon layer. A left click on an icon whose data context is a
 * MapIconViewModel with a building sends a popup-only zoom request through the default messenger.
 * Hovering an icon lifts its enclosing ContentPresenter above the other items.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Brabenex.ViewModel.Map;
using GalaSoft.MvvmLight.Messaging;
using Brabenex.ViewModel.Messages;

namespace Brabenex.View.Map
{
	public partial class MapNeedCheckOnPlaceIconsView : UserControl
	{
		public MapNeedCheckOnPlaceIconsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Each hover takes the next value and the counter only grows, so the most recently hovered
		/// icon's container gets the highest Z index.
		/// </summary>
		int ZIndexOnHover = 1000;
		void IconMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			MapIconViewModel vm = (sender as FrameworkElement).DataContext as MapIconViewModel;
			if (vm != null && vm.Building != null)
				GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new ZoomMapToObjectMessage(vm.Building, ZoomMapToObjectMode.PopupOnly));
			// The click is marked handled even when no message was sent.
			e.Handled = true;
		}
		private void IconMouseEnter(object sender, MouseEventArgs e) {
			for (DependencyObject parent = VisualTreeHelper.GetParent(sender as DependencyObject); parent != null; parent = VisualTreeHelper.GetParent(parent)) {
				ContentPresenter cp = parent as ContentPresenter;
				if (cp != null) {
					Panel.SetZIndex(cp, ZIndexOnHover++);
					break;
				}
			}
		}
	}
}
