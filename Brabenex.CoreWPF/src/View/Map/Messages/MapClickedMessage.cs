/*
 * Carries a map click position and a double-click flag. Handled is settable so that the first
 * recipient that acts on the click can claim it.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;

namespace Brabenex.View.Map.Messages
{
	public class MapClickedMessage
	{
		public Point Pos { get; private set; }
		public bool DoubleClick { get; private set; }
		public bool Handled { get; set; }

		public MapClickedMessage(Point pos, bool doubleClick = false) {
			Pos = pos;
			DoubleClick = doubleClick;
		}
	}
}
