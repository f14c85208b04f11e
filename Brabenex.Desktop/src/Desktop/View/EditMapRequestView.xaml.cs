using System.Windows.Controls;

namespace Brabenex.Desktop.View
{
    /// <summary>
    /// Interaction logic for EditMapRequestView.xaml
    /// </summary>
    public partial class EditMapRequestView : UserControl
    {
        public EditMapRequestView()
        {
            InitializeComponent();
        }
    }
}
