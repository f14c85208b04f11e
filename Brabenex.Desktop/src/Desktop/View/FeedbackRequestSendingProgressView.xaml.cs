using System.Windows.Controls;

namespace Brabenex.Desktop.View
{
    /// <summary>
    /// Interaction logic for FeedbackRequestSendingProgressView.xaml
    /// </summary>
    public partial class FeedbackRequestSendingProgressView : UserControl
    {
        public FeedbackRequestSendingProgressView()
        {
            // Loads the XAML layout; this view has no code-behind logic.
            InitializeComponent();
        }
    }
}
