/*
 * Base for a search text box with a drop-down list of suggestions, driven by keyboard and mouse
 * handlers in the view. Typing into TextPattern rebuilds Items from the derived class's
 * GetItemsByTextPattern and highlights the first entry as SelectedItem. SelectedItem is the
 * highlighted row, while FocusedItem is the row whose value has been copied into the text box. The
 * text typed before focusing began is kept in preservedTextPattern and is put back when focus is
 * cleared. textIsChangedByCode marks text written by this code so that it does not start a new
 * search. Enter or a click passes the chosen item to ItemSelected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Brabenex.Model.Search;


namespace Brabenex.ViewModel {
  public abstract class SearchBoxViewModelBase : GalaSoft.MvvmLight.ViewModelBase {

    public SearchBoxViewModelBase()
    {
      Items = new ObservableCollection<SearchBoxItemViewModel>();
    }

    /// <summary>
    /// The view pushes the scroll offset and viewport size here. HandleKeyDown compares them with
    /// item indexes for page moves.
    /// </summary>
    public double VertScrollBarValue {
      private get { return vertScrollBarValue; }
      set { vertScrollBarValue = value; }
    }
    public double VertScrollBarViewportSize {
      private get { return vertScrollBarViewportSize; }
      set { vertScrollBarViewportSize = value; }
    }
    private double vertScrollBarValue;
    private double vertScrollBarViewportSize;
    private string textPattern;
    private string preservedTextPattern;
    private SearchBoxItemViewModel selectedItem;
    private SearchBoxItemViewModel focusedItem;

    protected abstract IEnumerable<SearchItem> GetItemsByTextPattern(string textPattern);

    protected abstract void ItemSelected(SearchItem item);

    public ObservableCollection<SearchBoxItemViewModel> Items { get; private set; }

    protected string PreservedTextPattern { get { return preservedTextPattern; } }

    public bool TextIsChangedByCode { get { return textIsChangedByCode; } }
    protected bool textIsChangedByCode;

    public bool DontOpenPopup { get { return dontOpenPopup; } }
    protected bool dontOpenPopup;

    public SearchBoxItemViewModel FocusedItem {
      get { return focusedItem; }
      set
      {
        if (focusedItem != value)
        {
          // Only the step from no focus to some focus saves the pattern, so moving focus between
          // rows keeps the text the user originally typed.
          if (focusedItem == null)
            // запоминаем поисковый запрос перед началом выбора засвеченного элемента
            preservedTextPattern = textPattern;
          else
            focusedItem.IsFocused = false;
          // Clearing focus restores the saved text. The flag set around it keeps the TextPattern
          // setter from calling UpdateItems, so the list stays as it is.
          if (value == null)
          {
            // в случае, когда не осталось ни одного выбранного элемента
            textIsChangedByCode = true;
            try
            {
              // возвращем исходный запрос
              TextPattern = preservedTextPattern;
            }
            finally
            {
              textIsChangedByCode = false;
            }
          }
          else
          {
            textIsChangedByCode = true;
            try
            {
              // заменяем текст элемента на искомое значение
              if (value.Type == SearchItem.ItemType.Activities || value.Type == SearchItem.ItemType.Companies)
                // в случае перечня элементов берем текст поискового запроса
                TextPattern = value.Item.Keyword;
              else
                // а с остальных берем их значение
                TextPattern = value.ValueText;
            }
            finally
            {
              textIsChangedByCode = false;
            }
            value.IsFocused = true;
          }
          focusedItem = value;
          RaisePropertyChanged(() => FocusedItem);
        }
      }
    }

    public SearchBoxItemViewModel SelectedItem {
      get { return selectedItem; }
      set
      {
        if (selectedItem != value)
        {
          if (selectedItem != null)
            selectedItem.IsSelected = false;
          selectedItem = value;
          if (selectedItem != null)
            selectedItem.IsSelected = true;
          RaisePropertyChanged(() => SelectedItem);
        }
      }
    }

    public string TextPattern {
      get { return textPattern; }
      set
      {
        if (textPattern != value)
        {
          textPattern = value;
          RaisePropertyChanged(() => TextPattern);
          // Text set while textIsChangedByCode is true only raises the notification; any other
          // change rebuilds the list.
          if (!textIsChangedByCode)
            UpdateItems();
        }
      }
    }

    private void UpdateItems()
    {
      // Clearing a focused item writes the preserved text through TextPattern. The newly typed
      // text is therefore saved first and written back to the field directly, without another
      // notification.
      var oldTextPattern = textPattern;
      // сбрасываем выбранный элемент
      FocusedItem = null;
      // не даем сбросить искомый текст при сбросе выбранного элемента
      textPattern = oldTextPattern;
      SelectedItem = null;
      Items.Clear();
      // выбираем все элементы по новому запросу
      foreach (var item in GetItemsByTextPattern(textPattern))
        Items.Add(new SearchBoxItemViewModel(item));
      // засвечиваем первый элемент
      if (Items.Count > 0)
        SelectedItem = Items[0];
    }

    /// <summary>
    /// Returns -1 when nothing is focused.
    /// </summary>
    public int GetFocusedItemIndex()
    {
      return Items.IndexOf(FocusedItem);
    }

    public void HandleKeyDown(KeyEventArgs e)
    {
      // Enter prefers the focused row over the highlighted one. With neither, HandleMouseUpOnItem
      // does nothing.
      if (e.Key == Key.Return)
      {
        // выбираем элемент по Enter
        var item = FocusedItem;
        if (item == null)
          item = SelectedItem;
        HandleMouseUpOnItem(item);
      }
      else if (Items.Count > 0)
      {
        // The index is -1 when nothing is highlighted, and Down then moves it to 0.
        var index = Items.IndexOf(SelectedItem);
        // сдвиг на один элемент
        if (e.Key == Key.Down)
        {
          // && binds tighter than ||. Down on the top row before anything is focused, or on the
          // last row, focuses the highlighted row instead of moving. With 3 items and row 0
          // highlighted, the first Down copies row 0's text and the next Down moves to row 1.
          if (FocusedItem == null && SelectedItem == Items[0] || SelectedItem == Items[Items.Count - 1])
            FocusedItem = SelectedItem;
          else 
            index++;
          e.Handled = true;
        }
        else if (e.Key == Key.Up)
        {
          // Up on the first row while a row is focused clears focus, which brings back the typed
          // text.
          if (index == 0 && FocusedItem != null)
            FocusedItem = null;
          else if (index > 0)
            index--;
          e.Handled = true;
        }
          // сдвиг на страницу
        else if (e.Key == Key.Next)
        {
          // For Page Down, when the highlighted row is the last visible one it jumps a viewport
          // minus one, clamped to the last item; otherwise it goes to the last visible row. With
          // offset 0 and viewport 10, index 3 becomes 9, and 9 becomes 18 before clamping.
          if (FocusedItem == null && SelectedItem == Items[0] || SelectedItem == Items[Items.Count - 1])
            FocusedItem = SelectedItem;
          else if ((double)index == VertScrollBarValue + VertScrollBarViewportSize - 1)
          {
            index += ((int)VertScrollBarViewportSize - 1);
            if (index > Items.Count - 1)
              index = Items.Count - 1;
          }
          else
            index = (int)(VertScrollBarValue + VertScrollBarViewportSize - 1);
          e.Handled = true;
        }
        else if (e.Key == Key.Prior)
        {
          // For Page Up, from the first visible row it moves up a full viewport, clamped to 0;
          // otherwise it goes to the first visible row. With offset 5 and viewport 10, index 8
          // becomes 5, and 5 becomes 0.
          if (index == 0 && FocusedItem != null)
          {
            FocusedItem = null;
            e.Handled = true;
          }
          else if (index > 0)
            if ((double)index == VertScrollBarValue)
            {
              index -= (int)VertScrollBarViewportSize;
              if (index < 0)
                index = 0;
            }
            else
              index = (int)VertScrollBarValue;
          e.Handled = true;
        }
        // засвечивание нового элемента
        if (index != Items.IndexOf(SelectedItem))
        {
          // Every keyboard move both highlights and focuses the new row, which copies its text
          // into the box.
          SelectedItem = Items[index];
          FocusedItem = SelectedItem;
        }
      }
    }

    public void HandleMouseMoveOverItem(SearchBoxItemViewModel item)
    {
      SelectedItem = item;
    }

    public void HandleMouseUpOnItem(SearchBoxItemViewModel item)
    {
      // List rows (Companies, Activities) clear focus, restoring the typed text, instead of
      // copying placeholder text. The item reaches ItemSelected in both cases.
      if (item != null)
      {
        // засвечивание нового элемента
        if ((item.Type != SearchItem.ItemType.Companies) && (item.Type != SearchItem.ItemType.Activities)) {
          FocusedItem = item;
        } else {
          FocusedItem = null;
        }
        ItemSelected(item.Item);
      }
    }

    /// <summary>
    /// Empty hook for derived classes.
    /// </summary>
    public virtual void OnLostFocus() { }
  }
}
