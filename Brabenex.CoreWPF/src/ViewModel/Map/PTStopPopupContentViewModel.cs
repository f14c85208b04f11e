/*
 * Supplies a map popup for one stop, with the count of routes the data session returns for it and
 * a command that starts a route search by that stop.
 */
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;

namespace Brabenex.ViewModel.Map
{
  public class PTStopPopupContentViewModel : MapObjectPopupContentViewModel
  {
    public int RouteCount 
    { get; private set; }

    public IPTStop Stop
    { get; private set; }

    public RelayCommand FindRoutesByStopCommand
    { get; private set; }

    public PTStopPopupContentViewModel(IPTStop stop, IRouteSearch routeSearch, IDataService dataService)
    {
      Stop = stop;

      using (var session = dataService.NewSession())
        RouteCount = session.PTRepo.GetRoutesByStop(stop).Count();

      FindRoutesByStopCommand = new RelayCommand(() =>
        routeSearch.FindRoutesByStop(Stop), keepTargetAlive: true
      );
    }

    public override object MapObject
    {
      get { return Stop; }
    }

    public override System.Windows.Rect GetDefaultContentRect()
    {
      var height = 66;
      var width = 192;
      // With height 66 the box starts at x = -68 + 4 = -64 and y = -66 - 29 = -95, spans 192 by
      // 66, and so lies wholly above the origin.
      return new Rect(-68 + 4, -height - 29, width, height);
    }
  }
}
