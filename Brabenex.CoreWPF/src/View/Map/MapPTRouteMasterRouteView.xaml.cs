/*
 * Creates a map user control that only loads its XAML layout.
 */
namespace Brabenex.View.Map {
	public partial class MapPTRouteMasterRouteView : System.Windows.Controls.UserControl {

		public MapPTRouteMasterRouteView()
		{
			this.InitializeComponent();
		}
	}
}
