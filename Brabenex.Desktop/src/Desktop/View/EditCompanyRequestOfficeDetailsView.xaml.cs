using System.Windows.Controls;

namespace Brabenex.Desktop.View
{
    /// <summary>
    /// Interaction logic for EditCompanyRequestOfficeDetailsView.xaml
    /// </summary>
    public partial class EditCompanyRequestOfficeDetailsView : UserControl
    {
        public EditCompanyRequestOfficeDetailsView()
        {
            // Loads the XAML layout; this view has no code-behind logic.
            InitializeComponent();
        }
    }
}
