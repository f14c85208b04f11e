using System.Windows;

namespace Brabenex.Desktop.View
{
    /// <summary>
    /// Interaction logic for ForceUpdateWindow.xaml
    /// </summary>
    public partial class ForceUpdateWindow : Window
    {
        public ForceUpdateWindow()
        {
            InitializeComponent();
        }
    }
}
