using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using Brabenex.View;
using System.Windows.Interop;
using Brabenex.ViewModel;
using Brabenex.Model.Data.Entities;

namespace Brabenex.View
{
	/// <summary>
	/// Interaction logic for SearchBoxView.xaml
	/// </summary>
	public partial class SearchBoxView : UserControl
	{
		public static readonly DependencyProperty WatermarkProperty =
			DependencyProperty.Register(
				"Watermark",
				typeof(string),
				typeof(SearchBoxView),
				new UIPropertyMetadata("Введите рубрику, название организации, адрес, телефон или другие данные для быстрого поиска"));

		public string Watermark
		{
			get { return (string)GetValue(WatermarkProperty); }
			set { SetValue(WatermarkProperty, value); }
		}

		public static readonly DependencyProperty ShowIconProperty =
			DependencyProperty.Register(
				"ShowIcon",
				typeof(bool),
				typeof(SearchBoxView),
				new UIPropertyMetadata(true));

		public bool ShowIcon
		{
			get { return (bool)GetValue(ShowIconProperty); }
			set { SetValue(ShowIconProperty, value); }
		}

		/// <summary>
		/// Mirror the list's vertical scroll bar into the view model; the callback assumes
		/// DataContext is already a SearchBoxViewModelBase.
		/// </summary>
		public static readonly DependencyProperty VertScrollBarValueProperty =
			DependencyProperty.Register(
				"VertScrollBarValue",
				typeof(double),
				typeof(SearchBoxView),
				new UIPropertyMetadata((d, e) => ((SearchBoxView)d).VM.VertScrollBarValue = (double)e.NewValue));

		public static readonly DependencyProperty VertScrollBarViewportSizeProperty =
			DependencyProperty.Register(
				"VertScrollBarViewportSize",
				typeof(double),
				typeof(SearchBoxView),
				new UIPropertyMetadata((d, e) => ((SearchBoxView)d).VM.VertScrollBarViewportSize = (double)e.NewValue));


		public SearchBoxView()
		{
			InitializeComponent();
			// Чтобы можно было делать binding данных во всплывающий элемент, содержимое его перемещается в popup.
			// Но несмотря на то что мы забираем элемент из одного родителя, его свойство Parent не сбрасывается
			// прямолинейно, и если его не сбросить мы не сможем добавить его к новому родителю. 
			((Grid)popupContent.Parent).Children.Remove(popupContent);
			// Moved into the popup so it shares this control's DataContext for binding.
			popup.Child = popupContent;
			
			Loaded += TextBoxAutoComplete_Loaded;
		}

		private SearchBoxViewModelBase VM
		{
			get { return (SearchBoxViewModelBase)DataContext; }
		}

		void TextBoxAutoComplete_Loaded(object sender, RoutedEventArgs e)
		{
			// Run on Loaded because the owner window and the list template exist only then. Loaded
			// can fire more than once, so each handler is removed before it is added again.
			SetupHooks();
			BindScrollBarValuesToVM();
			if (VM != null)
			{
				VM.PropertyChanged -= ViewModel_PropertyChanged;
				VM.PropertyChanged += ViewModel_PropertyChanged;
			}
		}

		private void BindScrollBarValuesToVM()
		{
			// На VariableHeightListBox листборд и другие составляющие грузятся в ленивом режиме, поэтому нам это нам нужно,
			// чтобы не получить null. Но нужно учитывать, что после вызова следует поставить IsOpen = false, чтобы попап
			// не показывался при работе прочих функций.
			popup.IsOpen = true;
			// The brief open forces the popup's list template to be applied so the lookups below
			// find the parts.
			popup.IsOpen = false;

			// Relies on the ListBox template naming its border "Bd" with a ScrollViewer as the
			// direct child; another template makes these casts or lookups fail.
			var bd = (Border)listBox.Template.FindName("Bd", listBox);
			var sv = (ScrollViewer)bd.Child;
			var sb = (ScrollBar)sv.Template.FindName("PART_VerticalScrollBar", sv);
			SetBinding(VertScrollBarValueProperty,
				new Binding("Value") { Source = sb, Mode = BindingMode.OneWay });
			SetBinding(VertScrollBarViewportSizeProperty,
				new Binding("ViewportSize") { Source = sb, Mode = BindingMode.OneWay });
		}

		void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Keeps the item highlighted by keyboard or mouse visible in the list.
			if (e.PropertyName == "FocusedItem" && VM.FocusedItem != null)
				listBox.ScrollIntoView(VM.FocusedItem);
		}

		/// <summary>
		/// Win32 non-client mouse-down codes: clicks on the title bar or frame do not raise WPF
		/// mouse events, so they are caught here.
		/// </summary>
		private const int WM_NCLBUTTONDOWN = 0xA1;
		private const int WM_NCRBUTTONDOWN = 0xA4;
		/// <summary>
		/// Устанавливает необходимые события и hook'и.
		/// </summary>
		void SetupHooks()
		{
			// No owner window exists in the designer.
			if (!ViewModelBase.IsInDesignModeStatic)
			{
				// Hook который отлавливает нажатия на элементы основного окна, и если они находятся вне popup'а -
				// скрывает его.
				Window parentWindow = Window.GetWindow(this);
				parentWindow.PreviewMouseDown -= OwnerWindowPreviewMouseDown;
				parentWindow.PreviewMouseDown += OwnerWindowPreviewMouseDown;
				parentWindow.Deactivated -= OwnerWindowDeactivated;
				parentWindow.Deactivated += OwnerWindowDeactivated;
				var wih = new WindowInteropHelper(parentWindow);
				var hwndSource = HwndSource.FromHwnd(wih.Handle);
				var hwndSourceHook = new HwndSourceHook(HookHandler);
				hwndSource.RemoveHook(hwndSourceHook);
				hwndSource.AddHook(hwndSourceHook);
			}
		}

		private IntPtr HookHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// The message is only observed; it still goes on to normal handling.
			handled = false;
			if (msg == WM_NCLBUTTONDOWN || msg == WM_NCRBUTTONDOWN)
				popup.IsOpen = false;
			return IntPtr.Zero;
		}

		void OwnerWindowDeactivated(object sender, EventArgs e)
		{
			popup.IsOpen = false;
		}

		void OwnerWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (popup != null && popup.IsOpen)
			{
				DependencyObject dpo = e.OriginalSource as DependencyObject;
				// Inlines are not in the visual tree, so climb their logical parents first to
				// reach a visual element.
				while (dpo is Inline && dpo != null)
					dpo = ((Inline)dpo).Parent;
				// Climb visuals until reaching this control, the popup content or the root; only
				// reaching the root counts as a click outside and closes the popup.
				for (; dpo != null && dpo != this && dpo != popupContent; dpo = VisualTreeHelper.GetParent(dpo)) ;
				if (dpo == null)
					popup.IsOpen = false;
			}
		}

		/// <summary>
		/// Обрабатывает >событие изменения текста в элеменете ввода >и принимает >решение открывать ли popup или закрывать.
		/// </summary>
		/// <param name="sender">Parameter not used.</param>
		/// <param name="e">Parameter not used.</param>
		void TextBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			if (popup != null)
			{
				// An empty box or no suggestions always closes the popup; otherwise it opens only
				// when the view model allows.
				if (string.IsNullOrEmpty(textBox.Text) || VM.Items.Count == 0)
					popup.IsOpen = false;
				else
				if (!VM.DontOpenPopup)
				{
					// Match the popup to the text box, 4 units wider.
					popup.Width = textBox.ActualWidth+4;
					popup.IsOpen = true;
				}

				// After text is set by code, move the caret to the end rather than leaving it
				// where it was.
				if (VM.TextIsChangedByCode)
				{
					textBox.SelectionStart = textBox.Text.Length;
				}
			}
		}

		/// <summary>
		/// Обрабатывает >нажатие клавиш в >элементе ввода >в попапе >и закрывает попап при нажатии Escape и Enter.
		/// </summary>
		/// <param name="sender">Parameter not used.</param>
		/// <param name="e">Parameter not used.</param>
		void TextBoxPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// While the popup is closed, only Return goes to the view model, so it can still run a
			// search.
			if (!popup.IsOpen && e.Key != Key.Return)
				return;

			VM.HandleKeyDown(e);

			// Escape and Return close the popup unless the view model already handled the key.
			if (e.Key == Key.Escape || e.Key == Key.Return)
				if (!e.Handled)
				{
					popup.IsOpen = false;
					e.Handled = true;
				}
		}

		void ListBoxPreviewMouseMove(object sender, MouseEventArgs e)
		{
			// Skip hover tracking while the mouse is captured, such as during a scroll-bar drag.
			if (Mouse.Captured != null)
				return;
			var pt = e.GetPosition(listBox);
			HitTestResult result = VisualTreeHelper.HitTest(listBox, pt);
			if (result == null)
				return;
			for (DependencyObject tmp = result.VisualHit; tmp != null; tmp = VisualTreeHelper.GetParent(tmp))
			{
				if (tmp is ListBoxItem)
				{
					// Assumes every list item's DataContext is a SearchBoxItemViewModel.
					VM.HandleMouseMoveOverItem((SearchBoxItemViewModel)((ListBoxItem)tmp).DataContext);
					break;
				}
			}
		}

		void TextBoxLostFocus(object sender, RoutedEventArgs e)
		{
			popup.IsOpen = false;
			VM.OnLostFocus();
		}

		void ListBoxMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ListBoxItem item = null;
			// A click on text starts at an Inline, which the visual tree cannot climb, so step
			// through its logical parents, nested inlines included, up to the text block.
			for (DependencyObject tmp = e.OriginalSource as DependencyObject; tmp != null; tmp = VisualTreeHelper.GetParent(tmp))
			{
				if (tmp is ListBoxItem)
				{
					item = (ListBoxItem)tmp;
					break;
				}
				else
					while (tmp is Inline)
						tmp = ((Inline)tmp).Parent;
			}

			if (item != null)
			{
				VM.HandleMouseUpOnItem((SearchBoxItemViewModel)item.DataContext);
				popup.IsOpen = false;
				// Selecting the text lets the next keystroke replace the chosen value.
				textBox.SelectAll();
			}
		}
	}
}
