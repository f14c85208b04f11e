/*
 * Creates a map user control that does nothing beyond loading its XAML layout.
 */
namespace Brabenex.View.Map {
	public partial class MapPopupsView : System.Windows.Controls.UserControl {

		public MapPopupsView()
		{
			this.InitializeComponent();
		}
	}
}
