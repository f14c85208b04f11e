/*
 * Map layer for a route master: its routes, their stop icons and the stroke thickness used to draw
 * them.
 */
using System.Collections.Generic;

namespace Brabenex.ViewModel
{
    public interface IMapPTRouteMasterViewModel
    {
        IEnumerable<IMapPTRouteViewModel> Routes { get; }
        IEnumerable<IMapPTStopIconViewModel> StopIcons { get; }
        double StrokeThickness { get; }
    }
}
