/*
 * A route stop placed at screen coordinates, with change notification so its icon can follow the
 * map.
 */
using Brabenex.Model.Data.Entities;
using System.ComponentModel;

namespace Brabenex.ViewModel
{
    public interface IMapPTStopIconViewModel : INotifyPropertyChanged
    {
        IPTRouteStop RouteStop { get; }
        double ScreenX { get; }
        double ScreenY { get; }
        bool IsSelected { get; } 
    }
}
