/*
 * Contract for a map screen's view model. The view reports viewport changes through
 * ResizeViewport, ShiftViewport, Scale and AdjustZoom, and passes clicks and double-clicks on map
 * objects to the two Handle methods. In return the view model exposes bindable collections of
 * icons, popups, ads and selected objects, along with the ruler, rectangle area selection and
 * route master layers. A map location request is carried by RequestMapLocationMsg, reported by
 * IsRequestingMapLocation and cancelled by command. Zoom is read-only on Viewport but settable
 * here through ViewportZoom, and ZoomViewportTo is an event raised with arguments defined by
 * MapViewModelBase.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Data.Entities;
using Brabenex.ViewModel.Messages;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Brabenex.View.Map.Rendering;

namespace Brabenex.ViewModel.Map
{
    interface IMapViewModelBase
    {
        void Activate();
        void AdjustZoom(double delta, Point fixedPoint);
        RelayCommand CancelRequestMapLocationCommand { get; }
        RelayCommand CloseMapAdsCommand { get; }
        void HandleMapObjectDoubleClick(IMapObject mapObject, Point mousePos);
        void HandleQueryMapObject(IMapObject mapObject, Point mousePos);
        bool IsRequestingMapLocation { get; }
        bool IsRulerActive { get; set; }
        ObservableCollection<MapPopupContainerViewModel> MapAds { get; }
        bool MapAdsVisible { get; }
        ICachedMapData MapData { get; }
        ObservableCollection<MapIconViewModel> MapIcons { get; }
        ObservableCollection<MapIconViewModel> MapNeedCheckOnPlaceIcons { get; }
        ObservableCollection<MapPopupContainerViewModel> MapPopups { get; }
        IMapPTRouteMasterViewModel PTRouteMaster { get; }
        RelayCommand PublicMapCommand { get; }
        bool PublicMapCommandEnabled { get; }
        string PublicMapCommandText { get; }
        MapRectAreaSelectionViewModel RectAreaSelection { get; }
        RequestMapLocationMessage RequestMapLocationMsg { get; set; }
        void ResizeViewport(double width, double height);
        RulerViewModel Ruler { get; }
        bool SavedPointVisible { get; }
        double SavedPointX { get; }
        double SavedPointY { get; }
        void Scale(double scale, Point center);
        ObservableCollection<IMapObject> SelectedMapObjects { get; }
        RelayCommand<object> SelectRequestedObjectCommand { get; }
        void ShiftViewport(Vector vector);
        RelayCommand ShowOnGoogleMapsCommand { get; }
        IMapViewport Viewport { get; }
        double ViewportZoom { get; set; }

        event EventHandler<MapViewModelBase.ZoomViewportToEventArgs> ZoomViewportTo;
    }
}
