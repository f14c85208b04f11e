/*
 * Wraps a text Run so its displayed Text comes from two bindable dependency properties. BoundText
 * supplies the content, and Visible, which defaults to true, decides whether Text shows that
 * content or an empty string.
 */
using System.Windows;
using System.Windows.Documents;

namespace Brabenex.View
{
	public class BindableRun : Run
	{
		public static readonly DependencyProperty BoundTextProperty = DependencyProperty.Register("BoundText", typeof(string), typeof(BindableRun),
			new PropertyMetadata(onBoundTextChanged));

		private static void onBoundTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var run = (BindableRun)d;
			// Both change handlers rebuild Text from the two properties, so setting Visible back
			// to true restores the latest BoundText.
			run.Text = run.Visible ? (string)e.NewValue : "";
		}

		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(BindableRun), 
			new PropertyMetadata(true, onVisibleChanged));

		private static void onVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var run = (BindableRun)d;
			run.Text = ((bool)e.NewValue) ? run.BoundText : "";
		}

		public string BoundText
		{ 
			get { return (string)GetValue(BoundTextProperty); }
			set { this.SetValue(BoundTextProperty, value); }
		}

		public bool Visible
		{
			get { return (bool)GetValue(VisibleProperty); }
			set { this.SetValue(VisibleProperty, value); }
		}
	}
}
