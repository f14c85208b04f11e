/*
 * While the bound RulerTestViewModel reports IsActive, each mouse move passes the pointer
 * position, relative to this control, to its SetNodeLocation.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Brabenex.ViewModel.Map;

namespace Brabenex.View.Map
{
    /// <summary>
    /// Interaction logic for RulerTestView.xaml
    /// </summary>
    public partial class RulerTestView : UserControl
    {
        public RulerTestView()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Casts DataContext directly, so a DataContext of another type throws
        /// InvalidCastException.
        /// </summary>
        RulerTestViewModel Vm
        {
            get { return ((RulerTestViewModel) DataContext); }
        }
       
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (Vm.IsActive)
                Vm.SetNodeLocation(e.GetPosition(this));
        }
    }
}
