/*
 * The current map view: its size, center, zoom and resolution, with conversions between map
 * coordinates and screen points in both directions. Change notification lets overlays recompute
 * their screen positions, as RulerTestViewModel does.
 */
using System.Windows;
using System.ComponentModel;
using Brabenex.Geom;

namespace Brabenex.ViewModel.Map
{
    public interface IMapViewport : INotifyPropertyChanged
    {
        double Width { get; }
        double Height { get; }
        Brabenex.Geom.Point MapCenter { get; }
        double Zoom { get; }
        double Resolution { get; }

        Extents GetExtents();
        Rect GetScreenRect();
        System.Windows.Point MapToScreen(double x, double y, double h = 0);
        System.Windows.Point MapToScreen(Brabenex.Geom.Point coord, double h = 0);
        Brabenex.Geom.Point ScreenToMap(double x, double y);
        Brabenex.Geom.Point ScreenToMap(System.Windows.Point point);
    }
}
