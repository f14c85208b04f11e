/*
 * One route drawn on the map as a collection of points, with a selection flag.
 */
using Brabenex.Model.Data.Entities;
using System.Windows.Media;

namespace Brabenex.ViewModel
{
    public interface IMapPTRouteViewModel
    {
        IPTRoute Route { get; }
        bool IsSelected { get; }
        PointCollection Points { get; }
    }
}
