/*
 * Wraps one search result for display in a search box list, adding selection and focus flags and
 * display texts. ValueText picks the display value from whichever member of the item matches its
 * Type, and TypeText gives a Russian label for that type; both are recomputed on every read.
 * IsFocused and IsSelected raise notifications only on an actual change. Each one also notifies
 * IsFocusedAndSelected, because that value is derived from both.
 */
using Brabenex.Model.Search;
using Brabenex.Geom;

namespace Brabenex.ViewModel {

  public class SearchBoxItemViewModel : GalaSoft.MvvmLight.ViewModelBase {

    public SearchBoxItemViewModel(SearchItem item)
    {
      this.item = item;
    }

    public SearchItem Item { get { return item; } }

    public bool IsFocused {
      get { return isFocused; }
      set
      {
        if (isFocused != value)
        {
          isFocused = value;
          RaisePropertyChanged(() => IsFocused);
          RaisePropertyChanged(() => IsFocusedAndSelected);
        }
      }
    }

    public bool IsSelected {
      get { return isSelected; }
      set
      {
        if (isSelected != value)
        {
          isSelected = value;
          RaisePropertyChanged(() => IsSelected);
          RaisePropertyChanged(() => IsFocusedAndSelected);
        }
      }
    }

    public bool IsFocusedAndSelected { get { return IsFocused && IsSelected; } }

    public string ValueText {
      get {
        var text = "";
        // Each case reads only the member that belongs to the type, so for a given Type only that
        // member of the item is accessed.
        switch (item.Type)
        {
          case SearchItem.ItemType.Address:
            text = item.Address.Value;
            break;
          case SearchItem.ItemType.Company:
            text = item.Company.Name;
            break;
          case SearchItem.ItemType.Rubric:
            text = item.Rubric.LeafName;
            break;
          case SearchItem.ItemType.ActivityRubric:
            text = item.ActivityRubric.Name;
            break;
          case SearchItem.ItemType.Activity:
            text = item.Activity.Name;
            break;
          case SearchItem.ItemType.Street:
            text = item.Street.Name;
            break;
          case SearchItem.ItemType.Building:
            // Buildings show BestDisplayId rather than a name.
            text = item.Building.BestDisplayId;
            break;
          case SearchItem.ItemType.Companies:
            // Companies and Activities rows stand for a whole result list and show fixed
            // placeholder text. SearchBoxViewModelBase puts the item's Keyword into the text box
            // for them instead.
            text = "<Показать все найденные организации>";
            break;
          case SearchItem.ItemType.Activities:
            text = "<Показать все найденные мероприятия>";
            break;
          case SearchItem.ItemType.MapPoint:
            // Map points and rectangles are formatted from native map coordinates by Projection.
            text = Projection.NativePointToString(item.MapPoint);
            break;
          case SearchItem.ItemType.MapRectArea:
            text = Projection.NativeExtentsToString(item.MapRectArea);
            break;
          case SearchItem.ItemType.PTStopsWithName:
            text = item.PTStopsWithName.Name;
            break;
          case SearchItem.ItemType.RouteMaster:
            text = item.RouteMaster.Name;
            break;
          default:
            // Any other type falls back to the search object's ToString.
            text = item.SearchObject.ToString();
            break;
        }
        return text;
      }
    }

    public string TypeText {
      get {
        switch (item.Type)
        {
          case SearchItem.ItemType.Rubric:
            return "рубрика организаций";
          case SearchItem.ItemType.Company:
            return "организация";
          case SearchItem.ItemType.ActivityRubric:
            return "рубрика мероприятий";
          case SearchItem.ItemType.Activity:
            return "мероприятие";
          case SearchItem.ItemType.Street:
            return "улица";
          case SearchItem.ItemType.Building:
            return "здание";
          case SearchItem.ItemType.Address:
            return "адрес";
          case SearchItem.ItemType.MapPoint:
            return "координаты";
          case SearchItem.ItemType.MapRectArea:
            return "область на карте";
          case SearchItem.ItemType.PTStopsWithName:
            return "остановка";
          case SearchItem.ItemType.RouteMaster:
            return "маршрутное такси";
          // элементы типа Companies и Activities не имеют текста типа элемента
          case SearchItem.ItemType.Companies:
          case SearchItem.ItemType.Activities:
            return "";
          default:
            // Types without a label here show the enum member name.
            return item.Type.ToString();
        }
      }
    }

    public SearchItem.ItemType Type { get { return item.Type; } }

    private bool isSelected;
    private bool isFocused;
    private readonly SearchItem item;

  }
}
