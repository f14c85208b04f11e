/*
 * Desktop map view model that adds a feedback command and stat logging to MapViewModelBase.
 * CorrectPlaceOnMapCommand sends a RequestMapLocationMessage asking the user to pick a building or
 * place on the map, then opens the matching feedback form. The command is published as the base
 * class's PublicMapCommand. When the base gives no popup, popups fall back to content that
 * ViewModelLocator builds for buildings, streets and stops. Ad impressions and zooms to company
 * offices are logged through IStatEventLogger.
 */
using System;
using Brabenex.Desktop.Stat;
using Brabenex.Geom;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Feedback;
using Brabenex.Model.Search;
using Brabenex.View.Map.Rendering;
using Brabenex.ViewModel;
using Brabenex.ViewModel.Map;
using Brabenex.ViewModel.Messages;
using GalaSoft.MvvmLight.Command;

namespace Brabenex.Desktop.ViewModel.Map {
    /// <summary>
    /// A separate MapViewModel for desktop to include IFeedbackUIManager capabilities
    /// </summary>
    class MapViewModel : MapViewModelBase {
        private IFeedbackUIManager feedbackUIManager;
        private IStatEventLogger statEventLogger;
        public RelayCommand CorrectPlaceOnMapCommand { get; private set; }

        public MapViewModel(ICachedMapData mapData, ICompanySearch companySearch,
            IDataService dataService, IFeedbackUIManager feedbackUIManager, IMapViewport viewport,
            IStatEventLogger statEventLogger, IMapPTRouteMasterViewModel ptRouteMaster, Brabenex.Model.PT.IPTRouteModel routeModel)
            : base(mapData, companySearch, dataService, viewport, ptRouteMaster, routeModel) {
            this.feedbackUIManager = feedbackUIManager;
            this.statEventLogger = statEventLogger;

            // The command can run only while RequestMapLocationMsg is null, that is, while no
            // location request is pending, so two requests never overlap.
            this.CorrectPlaceOnMapCommand = new RelayCommand(
                () => this.MessengerInstance.Send(new RequestMapLocationMessage(this, null, "Выберите здание или место на карте, где требуются исправления", true, false,
                    //when map location has been chosen
                    delegate(object mapObject) {
                        // The callback checks for a building first and then a Point. Any other
                        // object, including null, opens no form.
                        if (mapObject is IBuilding) {
                            this.feedbackUIManager.ShowEditBuildingRequestForm((IBuilding)mapObject);
                        }
                        else if (mapObject is Point) {
                            this.feedbackUIManager.ShowEditMapRequestForm((Point)mapObject);
                        }
                    }
                    )),
                () => this.RequestMapLocationMsg == null//can execute only if we aren't asking user to choose a map location
                );

            //Re-evaluate command state if RequestMapLocationMsg changes
            this.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e) {
                // A null or empty PropertyName means every property changed, so the command is
                // rechecked in that case as well.
                if (e.PropertyName == "RequestMapLocationMsg" || String.IsNullOrEmpty(e.PropertyName)) {
                    this.CorrectPlaceOnMapCommand.RaiseCanExecuteChanged();
                }
            };

            // Exposes the command and its caption through the base class's public map command
            // slot.
            this.PublicMapCommand = CorrectPlaceOnMapCommand;
            this.PublicMapCommandText = "Сообщить об ошибке на карте";
        }

        /// <summary>
        /// The base popup is tried first, so it takes priority over the fallbacks below.
        /// </summary>
        protected override MapObjectPopupContentViewModel GetPopupContent(object mapObject) {
            MapObjectPopupContentViewModel popupContent = base.GetPopupContent(mapObject);

            if (popupContent != null) {
                return popupContent;
            }

            // If an object implements several of these interfaces, building wins, then street,
            // then stop.
            if (mapObject is IBuilding) {
                return ViewModelLocator.NewBuildingPopupContent((IBuilding)mapObject);
            }
            if (mapObject is IStreet) {
                return ViewModelLocator.NewStreetPopupContent((IStreet)mapObject);
            }
            if (mapObject is IPTStop) {
                return ViewModelLocator.NewPTStopPopupContent((IPTStop)mapObject);
            }            
            // Returns null when nothing matched, so no popup content is produced.
            return null;
        }

        protected override void OnMapAdImpression(IMapAd ad) {
            // Expects the ad's office and that office's company to be set; a null in either chain
            // throws here.
            var statEvt = new MapAdImpressionStatEvent {
                CompanyId = ad.CompanyOffice.Company.CompanyId,
                OfficeId = ad.CompanyOffice.CompanyOfficeId
            };
            this.statEventLogger.LogStatEvent(statEvt);
        }

        protected override void ZoomToObject(ZoomMapToObjectMessage msg) {
            // The base zoom always runs first. A stat event is logged only when the object is a
            // company office.
            base.ZoomToObject(msg);
            if (msg.MapObject is ICompanyOffice) {
                var office = (ICompanyOffice)msg.MapObject;
                var statEvt = new ZoomToOfficeStatEvent {
                    CompanyId = office.Company.CompanyId,
                    CompanyOfficeId = office.CompanyOfficeId
                };
                this.statEventLogger.LogStatEvent(statEvt);
            }
        }
    }
}
