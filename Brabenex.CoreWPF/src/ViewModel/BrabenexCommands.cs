/*
 * Declares two routed commands, each created once in the static constructor with this type as its
 * owner, so any view can bind to and handle them.
 */
using System.Windows.Input;
using System.Windows;

namespace Brabenex.ViewModel
{
    public static class BrabenexCommands
    {
        public static RoutedCommand ZoomMapToObject { get; private set; }
        public static RoutedCommand EditCompany { get; private set; }

        static BrabenexCommands()
        {
            ZoomMapToObject = new RoutedCommand("ZoomMapToObject", typeof(BrabenexCommands));
            EditCompany = new RoutedCommand("EditCompany", typeof(BrabenexCommands));
        }
    }
}
