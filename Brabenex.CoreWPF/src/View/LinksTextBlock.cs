/*
 * Shows a sequence of items as hyperlinks in a wrapping text block, optionally after a prefix
 * inline and separated by divider text. Setting Items or Prefix, or a change in an observable
 * Items collection, rebuilds all inlines through UpdateInlines. Each link runs
 * NavigateToItemCommand with its item as parameter. When the first menu header is set, each link
 * also gets a two-entry context menu that runs ItemContextMenuCommand1 and ItemContextMenuCommand2
 * with the same item.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Brabenex.Model.Data;

namespace Brabenex.View
{
	public class LinksTextBlock : TextBlock
	{
		public LinksTextBlock()
		{
			TextWrapping = TextWrapping.Wrap;
		}

		public static readonly DependencyProperty ItemContextMenuProperty =
			DependencyProperty.Register(
				"ItemContextMenu",
				typeof(ContextMenu),
				typeof(LinksTextBlock),
				new UIPropertyMetadata());

		/// <summary>
		/// Plain properties that are read only while inlines are rebuilt, so a new header appears
		/// after the next rebuild; a non-null first header turns the per-link context menu on.
		/// </summary>
		public string ItemContextMenuCommand1Header { get; set; }
		public string ItemContextMenuCommand2Header { get; set; }

		public ContextMenu ItemContextMenu
		{
			get { return (ContextMenu)GetValue(ItemContextMenuProperty); }
			set { SetValue(ItemContextMenuProperty, value); }
		}

		public static readonly DependencyProperty NavigateToItemCommandProperty =
			DependencyProperty.Register(
				"NavigateToItemCommand",
				typeof(ICommand),
				typeof(LinksTextBlock),
				new UIPropertyMetadata());

		public ICommand NavigateToItemCommand
		{
			get { return (ICommand)GetValue(NavigateToItemCommandProperty); }
			set { SetValue(NavigateToItemCommandProperty, value); }
		}

		public static readonly DependencyProperty ItemContextMenuCommand1Property =
			DependencyProperty.Register(
				"ItemContextMenuCommand1",
				typeof(ICommand),
				typeof(LinksTextBlock),
				new UIPropertyMetadata());

		public ICommand ItemContextMenuCommand1
		{
			get { return (ICommand)GetValue(ItemContextMenuCommand1Property); }
			set { SetValue(ItemContextMenuCommand1Property, value); }
		}

		public static readonly DependencyProperty ItemContextMenuCommand2Property =
			DependencyProperty.Register(
				"ItemContextMenuCommand2",
				typeof(ICommand),
				typeof(LinksTextBlock),
				new UIPropertyMetadata());

		public ICommand ItemContextMenuCommand2
		{
			get { return (ICommand)GetValue(ItemContextMenuCommand2Property); }
			set { SetValue(ItemContextMenuCommand2Property, value); }
		}

		public static readonly DependencyProperty DividerProperty =
			DependencyProperty.Register(
				"Divider",
				typeof(string),
				typeof(LinksTextBlock),
				new UIPropertyMetadata(", "));

		public string Divider
		{
			get { return (string)GetValue(DividerProperty); }
			set { SetValue(DividerProperty, value); }
		}

		public static readonly DependencyProperty PrefixProperty =
			DependencyProperty.Register(
				"Prefix",
				typeof(Inline),
				typeof(LinksTextBlock),
				new UIPropertyMetadata((d, e) => ((LinksTextBlock)d).UpdateInlines()));

		public Inline Prefix
		{
			get { return (Inline)GetValue(PrefixProperty); }
			set { SetValue(PrefixProperty, value); }
		}

		public static readonly DependencyProperty ItemsProperty =
			DependencyProperty.Register(
				"Items",
				typeof(IEnumerable),
				typeof(LinksTextBlock),
				new UIPropertyMetadata(
					(d, e) =>
					{
						var ltb = (LinksTextBlock)d;
						// Rebuilds first, then moves the CollectionChanged handler from the old
						// collection to the new one, so only the current collection triggers
						// rebuilds.
						ltb.UpdateInlines();
						if (e.OldValue is INotifyCollectionChanged)
							((INotifyCollectionChanged)e.OldValue).CollectionChanged -= ltb.ItemsCollectionChanged;
						if (e.NewValue is INotifyCollectionChanged)
							((INotifyCollectionChanged)e.NewValue).CollectionChanged += ltb.ItemsCollectionChanged;
					}));

		public IEnumerable Items
		{
			get { return (IEnumerable)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}

		void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateInlines();
		}

		void UpdateInlines()
		{
			// Clearing first makes each call a full rebuild rather than an append, with Prefix
			// added again at the start.
			Inlines.Clear();
			if (Prefix != null)
				Inlines.Add(Prefix);
			if (Items != null)
			{
				var firstItem = true;
				foreach (var item in Items)
				{
					// The divider goes before every link but the first: with the default divider,
					// items A, B and C render as "A, B, C"; a null or empty divider adds nothing.
					if (!firstItem && !string.IsNullOrEmpty(Divider))
						Inlines.Add(new Run(Divider));
					var hl = new Hyperlink(new Run(item is INamed ? ((INamed)item).Name : item.ToString()));
					// Binding to this control rather than copying the value lets a later change of
					// NavigateToItemCommand reach links that are already built.
					hl.SetBinding(
						Hyperlink.CommandProperty,
						new Binding("NavigateToItemCommand") { Source = this, Mode = BindingMode.OneWay });
					if (ItemContextMenuCommand1Header != null)
					{
						hl.ContextMenu = new ContextMenu();
						var mi1 = new MenuItem { Header = ItemContextMenuCommand1Header, CommandParameter = item };
						mi1.SetBinding(
							MenuItem.CommandProperty,
							new Binding("ItemContextMenuCommand1") { Source = this, Mode = BindingMode.OneWay });
						hl.ContextMenu.Items.Add(mi1);
						// The second entry is added whenever the first is, even if its header is
						// null.
						var mi2 = new MenuItem { Header = ItemContextMenuCommand2Header, CommandParameter = item };
						mi2.SetBinding(
							MenuItem.CommandProperty,
							new Binding("ItemContextMenuCommand2") { Source = this, Mode = BindingMode.OneWay });
						hl.ContextMenu.Items.Add(mi2);
					}
					hl.CommandParameter = item;
					Inlines.Add(hl);
					firstItem = false;
				}
			}
		}
	}
}
