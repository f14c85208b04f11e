using System.Windows;

namespace Brabenex.View
{
	/// <summary>
	/// Interaction logic for StartupAdWindow.xaml: the startup ad (StartupAdViewModel).
	/// </summary>
	public partial class StartupAdWindow : Window
	{
		public StartupAdWindow()
		{
			InitializeComponent();
		}
	}
}
