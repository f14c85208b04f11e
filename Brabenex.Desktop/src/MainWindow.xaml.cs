using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Brabenex.Desktop.ViewModel;
using Brabenex.UIVisualization;

namespace Brabenex.Desktop
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            ((MainViewModel)DataContext).OnClosing();
        }

        /// <summary>
        /// A navigator asks to be activated when its search has new results; its tab comes forward.
        /// </summary>
        private void NavigatorDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var tab = (TabItem)sender;
            ((INotifyActivate)e.NewValue).Activated += (s, a) => tab.IsSelected = true;
        }
    }
}
