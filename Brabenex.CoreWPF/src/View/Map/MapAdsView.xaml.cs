using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
namespace Brabenex.View.Map
{
    /// <summary>
    /// Interaction logic for MapAdsView.xaml
    /// </summary>
    public partial class MapAdsView : UserControl
    {
        public MapAdsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts above ordinary items' z-order; each hover takes the next value, so the
        /// last-hovered ad is always on top. The counter is per view instance and never reset.
        /// </summary>
        int ZIndexOnHover = 1000;

        private void AdMouseEnter(object sender, MouseEventArgs e)
        {
            // Сделаем элемент поверх всех остальных при наведении на него. Для этого надо получить его ContentPresenter
            DependencyObject visualTreeObj = VisualTreeHelper.GetParent(sender as DependencyObject);
            // Walks up from the hovered element to the first ContentPresenter, the item container
            // whose ZIndex the items panel reads; setting it on the element itself would not
            // reorder siblings.
            while(visualTreeObj != null)
            {
                ContentPresenter cp = visualTreeObj as ContentPresenter;
                if (cp != null)
                {
                    Panel.SetZIndex(cp, this.ZIndexOnHover++);
                    break;
                }
                visualTreeObj = VisualTreeHelper.GetParent(visualTreeObj);
            }
        }

    }
}
