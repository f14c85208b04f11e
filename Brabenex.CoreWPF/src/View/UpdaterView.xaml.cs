using System.Windows.Controls;

namespace Brabenex.View
{
	/// <summary>
	/// Interaction logic for UpdaterView.xaml: the program update download (AppUpdaterViewModel).
	/// </summary>
	public partial class UpdaterView : UserControl
	{
		public UpdaterView()
		{
			InitializeComponent();
		}
	}
}
