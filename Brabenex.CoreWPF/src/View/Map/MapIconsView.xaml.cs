/*
 * Handles mouse input on map icons. A left click on an icon whose view model has a building sends
 * a ZoomMapToObjectMessage in PopupOnly mode through the default MVVM Light messenger. Hovering an
 * icon lifts the ContentPresenter that holds it above the other icons.
 */
using System.Windows.Controls;
using Brabenex.ViewModel.Map;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Brabenex.ViewModel.Messages;
using System.Windows;
using System.Windows.Media;
namespace Brabenex.View.Map
{
    /// <summary>
    /// Interaction logic for MapIconsView.xaml
    /// </summary>
    public partial class MapIconsView : UserControl
    {
        public MapIconsView()
        {
            InitializeComponent();
        }

        void IconMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The DataContext may not be a MapIconViewModel, and the icon may have no building; in
            // either case no message is sent.
            MapIconViewModel icon = (sender as FrameworkElement).DataContext as MapIconViewModel;
            if (icon != null && icon.Building != null)
            {
                Messenger.Default.Send(new ZoomMapToObjectMessage(icon.Building, ZoomMapToObjectMode.PopupOnly));
            }
            // Marks the click handled even when no message was sent, so it does not bubble up to
            // the elements under the icon.
            e.Handled = true;
        }

        /// <summary>
        /// Hover counter shared by every icon in this control. Each hover takes the current value
        /// and then increments it, so the most recently hovered icon is always on top: the first
        /// hover gets 1000, the next 1001.
        /// </summary>
        int ZIndexOnHover = 1000;
        private void IconMouseEnter(object sender, MouseEventArgs e)
        {
            // Сделаем элемент поверх всех остальных при наведении на него. Для этого надо получить его ContentPresenter
            DependencyObject visualTreeObj = VisualTreeHelper.GetParent(sender as DependencyObject);
            // Walks up the visual tree to the nearest ContentPresenter. If there is none, nothing
            // changes.
            while(visualTreeObj != null)
            {
                ContentPresenter cp = visualTreeObj as ContentPresenter;
                if (cp != null)
                {
                    // Panel.ZIndex only orders direct children of a Panel, so it is set on the
                    // item container rather than on the sender.
                    Panel.SetZIndex(cp, ZIndexOnHover++);
                    break;
                }
                visualTreeObj = VisualTreeHelper.GetParent(visualTreeObj);
            }
        }
    }
}
