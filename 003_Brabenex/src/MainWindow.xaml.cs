using System.ComponentModel;
using System.Windows;
using Brabenex.Desktop.ViewModel;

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
    }
}
