using System.Windows.Controls;

namespace Brabenex.Desktop.View
{
    /// <summary>
    /// Interaction logic for EditCompanyRequestView.xaml
    /// </summary>
    public partial class EditCompanyRequestView : UserControl
    {
        public EditCompanyRequestView()
        {
            InitializeComponent();
        }
    }
}
