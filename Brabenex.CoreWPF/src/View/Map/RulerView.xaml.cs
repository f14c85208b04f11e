/*
 * Ruler overlay that claims unhandled map clicks while its ruler view model is active. A single
 * click adds a node at the click point, and a double click runs the reset command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Brabenex.ViewModel.Map;
using System.Windows.Ink;
using GalaSoft.MvvmLight.Messaging;
using Brabenex.View.Map.Messages;
using Brabenex.ViewModel;

namespace Brabenex.View.Map
{
	public partial class RulerView : UserControl
	{
		public RulerView()
		{
			InitializeComponent();
			Messenger.Default.Register<MapClickedMessage>(this, msg => {
				if (!msg.Handled) {
					var rvm = DataContext as IRulerViewModel;
					if (rvm != null && rvm.IsActive) {
						if (msg.DoubleClick)
							rvm.ResetCommand.Execute(null);
						else
							rvm.AddNewNode(msg.Pos);
						msg.Handled = true;
					}
				}
			});
		}

		/// <summary>
		/// Makes the ruler's last node follow the pointer, using coordinates relative to this view.
		/// </summary>
		private void Grid_MouseMove(object sender, MouseEventArgs e) {
			(DataContext as IRulerViewModel).SetLastNodePosition(e.GetPosition(this));
		}
	}
}
