using System.Windows.Controls;

namespace Brabenex.View.Map
{
    /// <summary>
    /// Interaction logic for PTStopPopupContentView.xaml
    /// </summary>
    public partial class PTStopPopupContentView : UserControl
    {
        /// <summary>
        /// Has no logic of its own; the popup content comes entirely from the markup and the data
        /// context.
        /// </summary>
        public PTStopPopupContentView()
        {
            InitializeComponent();
        }
    }
}
