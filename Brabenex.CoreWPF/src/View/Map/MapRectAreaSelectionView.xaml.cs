/*
 * Closes the bound MapRectAreaSelectionViewModel when the right mouse button is pressed on the
 * rectangle; with any other DataContext the press is left alone.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Brabenex.ViewModel.Map;

namespace Brabenex.View.Map
{
    /// <summary>
    /// Interaction logic for MapRectAreaSelectionView.xaml
    /// </summary>
    public partial class MapRectAreaSelectionView : UserControl
    {
        public MapRectAreaSelectionView()
        {
            InitializeComponent();
        }

        private void RectangleMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var selectionViewModel = DataContext as MapRectAreaSelectionViewModel;
            if (selectionViewModel!=null)
            {
                selectionViewModel.Close();
                // Marking it handled keeps the press from bubbling further up the element tree.
                e.Handled = true;
            }
        }
    }
}
