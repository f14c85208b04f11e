/*
 * A map view model that turns messages, search results and pointer input into selection, popups,
 * icons, placed ads and zoom requests for a map view. Most navigation ends in RaiseZoomViewportTo,
 * which only raises the ZoomViewportTo event; the view does the actual move and may then run a
 * Done callback that opens a popup. Direct pan, zoom and resize calls change the shared
 * MapViewport themselves and then push it back inside MapData.Bounds. Ads are loaded once the
 * viewport first has a size, filtered against the last company search, and re-placed around open
 * popups whenever the view or the popups change. A pending map location request changes what a
 * click does until a callback runs or the request is cancelled.
 */
namespace Brabenex.ViewModel.Map {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Media;
	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.Command;
	using GalaSoft.MvvmLight.Messaging;
	using Brabenex.Geom;
	using Brabenex.Model.Data;
	using Brabenex.Model.Data.Entities;
	using Brabenex.Model.PT;
	using Brabenex.Model.Search;
	using Brabenex.ViewModel.Messages;
	using Brabenex.View.Map.Rendering;
	using Point = Brabenex.Geom.Point;
	using Vector = Brabenex.Geom.Vector;

	/// <summary>
	/// Base map view model: handles messages and search events, keeps the popup, icon and ad
	/// collections, and leaves popup content, activation and ad impressions to subclasses.
	/// </summary>
	public class MapViewModelBase : ViewModelBase, IMapViewModelBase {
		/// <summary>
		/// Starts true so ads can show before any search. CloseMapAdsCommand sets it false, and
		/// each new search result sets it true again.
		/// </summary>
		private bool mapAdsVisible = true;

		public MapViewModelBase(ICachedMapData mapData, ICompanySearch companySearch, IDataService dataService, IMapViewport viewport, 
			IMapPTRouteMasterViewModel ptRouteMaster, IPTRouteModel routeModel) {
			this.MapData = mapData;
			this.companySearch = companySearch;
			this.dataService = dataService;
			// The cast requires the concrete MapViewport; any other IMapViewport implementation
			// throws InvalidCastException here. The view model then sets the viewport's start zoom
			// and centre itself.
			this.viewport = (MapViewport)viewport;
			this.viewport.Zoom = 13;
			// The start centre is given in lon/lat degrees and converted to the native map
			// projection, the unit all map-space code here uses.
			this.viewport.MapCenter = Projection.LonlatToNative(new Point(150.804, 59.5585));
			RectAreaSelection = new MapRectAreaSelectionViewModel(viewport);
			PTRouteMaster = ptRouteMaster;
			// This handler loads the ads when the viewport first gets a size, so the subscription
			// must exist before the view sizes the viewport.
			this.viewport.PropertyChanged += this.HandleViewportPropertyChanged;
			this.MessengerInstance.Register<RequestMapLocationMessage>(this, this.HandleRequestMapLocationMessage);
			this.MessengerInstance.Register<NewCompanySearchResultMessage>(this, this.HandleNewCompanySearchResultMessage);
			this.MessengerInstance.Register<UpdateNeedCheckOnPlaceMapIconsMessage>(this, delegate(UpdateNeedCheckOnPlaceMapIconsMessage msg) {
				this.UpdateNeedCheckOnPlaceMapIcons(msg.IsVisible);
			});
			this.MessengerInstance.Register<UpdateMapAdsMessage>(this, delegate(UpdateMapAdsMessage msg) {
				this.UpdateAds(msg.Requery);
			});
			this.MessengerInstance.Register<SelectRectAreaOnMapMessage>(this, delegate(SelectRectAreaOnMapMessage msg) {
				this.ShowRectArea(msg.Extents);
			});			
			// Executable only while a location request in popup mode is active. The
			// RequestMapLocationMsg setter raises CanExecuteChanged so bound popup buttons update.
			this.SelectRequestedObjectCommand = new RelayCommand<object>(this.SelectRequestedObject, (obj) => {
				return this.requestMapLocationMsg != null && this.requestMapLocationMsg.ShowPopup;
			}, keepTargetAlive: true);
			this.SelectedMapObjects = new ObservableCollection<IMapObject>();
			this.MapPopups = new ObservableCollection<MapPopupContainerViewModel>();
			this.MapIcons = new ObservableCollection<MapIconViewModel>();
			this.MapNeedCheckOnPlaceIcons = new ObservableCollection<MapIconViewModel>();
			this.Ruler = new RulerViewModel(viewport);
			this.MapAds = new ObservableCollection<MapPopupContainerViewModel>();
			// The same command object serves as PublicMapCommand. Subclasses can swap it through
			// the protected setter.
			this.ShowOnGoogleMapsCommand = new RelayCommand(this.ShowOnGoogleMapsCommandExecute);
			this.PublicMapCommand = this.ShowOnGoogleMapsCommand;
			this.PublicMapCommandText = "Открыть в Google Maps";
			this.CancelRequestMapLocationCommand = new RelayCommand(() => {
				this.CancelMapLocationRequest();
			}, keepTargetAlive: true);
			MessengerInstance.Register<ZoomMapToObjectMessage>(this, msg => {
				Activate();
				ZoomToObject(msg);
			});
			MessengerInstance.Register<ShiftMapToIncludeRectMessage>(this, msg => {
				ShiftMapToIncludeRect(msg.Rect);
			});
			MessengerInstance.Register<ShowStreetBuildingsMessage>(this, msg => {
				ShowStreetBuildings(msg.Street);
			});
			MessengerInstance.Register<ZoomMapToBuildingsMessage>(this, msg => {
				ZoomToBuildings(msg.Buildings);
			});
			// Moving to a company shows its office, or the buildings of all its offices.
			MessengerInstance.Register<MoveToCompanyMessage>(this, msg => {
				if (msg.Office != null) {
					ZoomToCompanyOffice(msg.Office, ZoomMapToObjectMode.Normal);
				} else {
					ZoomToBuildings(msg.Company.Offices.SelectMany(o => o.CertainBuilding != null ? new[] { o.CertainBuilding }
						: o.Address != null ? o.Address.Buildings : Enumerable.Empty<IBuilding>()));
				}
			});
			// Keeps the last query and its companies so ad filtering can use them later. A new
			// result also makes ads visible again after the user closed them, then re-places them
			// without reloading.
			this.companySearch.NewSearchResult += delegate(object sender, CompanySearchResultEventArgs e) {
				lastCompanyQueryInfo = e.Query;
				lastCompanyQueryCompanies = this.companySearch.Companies;
				MapAdsVisible = true;
				UpdateAds();
			};
			// Seeds the filter state from whatever search is already current, so ads placed before
			// the first new result use it too.
			lastCompanyQueryInfo = this.companySearch.History.CurrentItem;
			lastCompanyQueryCompanies = this.companySearch.Companies;
			// Any change of the selected route closes the open popups. Only when a route is still
			// selected does the map activate and fit its extents, capped at zoom 16.5.
			routeModel.RouteSelectionChanged += delegate(object sender, RouteSelectionChangedEventArgs e) {
				ClosePopups();
				if (routeModel.SelectedRouteMaster != null) {
					Activate();
					Extents extents = routeModel.GetRouteMasterExtents();
					extents.Inflate(MaxZoom);
					Point newCenter = extents.Center();
					double newZoom = GetZoomToIncludeExtents(extents, 17.0 - 0.5);
					RaiseZoomViewportTo(newCenter, newZoom);
				}
			};
			// Removes each ad container and hides the ads. UpdateAds then returns early until a
			// new search result sets MapAdsVisible again.
			this.CloseMapAdsCommand = new RelayCommand(() => {
				foreach (var popup in this.MapAds.ToList())
					this.MapAds.Remove(popup);
				this.MapAdsVisible = false;
			}, () => MapAdsVisible, keepTargetAlive: true);
		}

		/// <summary>
		/// Stores the selection rectangle before adding the margin, then frames it. Inflate
		/// receives 10% of the larger side, so a 2000 x 1000 area is inflated by 200.
		/// </summary>
		private void ShowRectArea(Extents extents) {
			RectAreaSelection.Extents = extents;
			extents.Inflate(extents.Width > extents.Height ? extents.Width * 0.1 : extents.Height * 0.1);
			Point newMapCenter = extents.Center();
			double newZoom = GetZoomToIncludeExtents(extents, 17.0 - 0.5);
			RaiseZoomViewportTo(newMapCenter, newZoom);
		}

		/// <summary>
		/// Rebuilds the marker set from the repository on every call. Hiding only clears it, and
		/// showing reloads all offices flagged for an on-place check.
		/// </summary>
		private void UpdateNeedCheckOnPlaceMapIcons(bool isVisible) {
			foreach (var icon in this.MapNeedCheckOnPlaceIcons.ToList()) {
				this.MapNeedCheckOnPlaceIcons.Remove(icon);
			}
			if (isVisible) {
				using (ISession session = this.dataService.NewSession()) {
					var offices = session.CompaniesRepo.GetNeedCheckOnPlaceOffices();
					// One icon per building. Several offices in the same building share one icon
					// through AddCompanyOffice instead of stacking markers.
					var iconsDic = new Dictionary<IBuilding, MapIconViewModel>();
					foreach (var office in offices) {
						IBuilding[] buildings = null;
						if (office.CertainBuilding != null) {
							buildings = new[] { office.CertainBuilding };
						} else if (office.Address != null) {
							// Address buildings with HideHouseNo are skipped. An office's explicit
							// CertainBuilding is always used.
							buildings = office.Address.Buildings.Where(b => !b.HideHouseNo).ToArray();
						}
						if (buildings != null) {
							foreach (var building in buildings) {
								MapIconViewModel mapIcon = null;
								if (!iconsDic.TryGetValue(building, out mapIcon)) {
									var iconPos = building.LabelCenter;
									mapIcon = new MapIconViewModel(building, iconPos, this.viewport);
									iconsDic.Add(building, mapIcon);
									this.MapNeedCheckOnPlaceIcons.Add(mapIcon);
								}
								mapIcon.AddCompanyOffice(office);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ad layout constants, in screen pixels. adPosDx0 = 12.5 is the gap beside the anchor,
		/// adPosDx = 122.5 is one default ad width plus that gap, and adPosDy = 62.5 is 1.25
		/// default heights.
		/// </summary>
		private static double defaultAdWidth = 110;
		private static double defaultAdHeight = 50;
		private static double adPosDx0 = 0.25 * defaultAdHeight;
		private static double adPosDx = defaultAdWidth + 0.25 * defaultAdHeight;
		private static double adPosDy = defaultAdHeight * 1.25;
		/// <summary>
		/// A margin added around each candidate rect while scoring, so neighbours keep a 4 px gap.
		/// It is removed again before the rect is returned.
		/// </summary>
		private static double adPosBorderWidth = 4;
		/// <summary>
		/// Candidate offsets from an ad's screen anchor, tried in this order. The first ten form a
		/// ring close to the anchor: above, below and level, right and left, at one and two rows.
		/// The last ten repeat that ring one ad width further out. Earlier entries win ties.
		/// </summary>
		private static List<System.Windows.Point> adPositions = new List<System.Windows.Point> { 
			new System.Windows.Point (adPosDx0      , -adPosDy), 
			new System.Windows.Point (adPosDx0      ,  adPosDy), 
			new System.Windows.Point (-adPosDx0     , -adPosDy), 
			new System.Windows.Point (-adPosDx0     ,  adPosDy), 
			new System.Windows.Point (-adPosDx0 * 1.5, 0), 
			new System.Windows.Point (adPosDx0  * 1.5, 0), 
			new System.Windows.Point (adPosDx0      , -2.0 * adPosDy), 
			new System.Windows.Point (adPosDx0      , +2.0 * adPosDy), 
			new System.Windows.Point (-adPosDx0     , -2.0 * adPosDy), 
			new System.Windows.Point (-adPosDx0     , +2.0 * adPosDy),
			new System.Windows.Point (adPosDx0 + adPosDx     , -adPosDy), 
			new System.Windows.Point (adPosDx0 + adPosDx     ,  adPosDy), 
			new System.Windows.Point (-adPosDx0 - adPosDx    , -adPosDy), 
			new System.Windows.Point (-adPosDx0 - adPosDx    ,  adPosDy), 
			new System.Windows.Point (-adPosDx0 * 1.5 - adPosDx, 0), 
			new System.Windows.Point (adPosDx0  * 1.5 + adPosDx, 0), 
			new System.Windows.Point (adPosDx0 + adPosDx     , -2.0 * adPosDy), 
			new System.Windows.Point (adPosDx0 + adPosDx     , +2.0 * adPosDy), 
			new System.Windows.Point (-adPosDx0 - adPosDx    , -2.0 * adPosDy), 
			new System.Windows.Point (-adPosDx0 - adPosDx    , +2.0 * adPosDy)
		};

		/// <summary>
		/// Overlap as a share of the smaller rect's area, so 1.0 means one rect lies entirely
		/// inside the other. For example, a 50x50 rect inside a 100x100 rect gives 2500 / 2500 = 1.
		/// Rounding to 5 places lets the callers' == 1.0 checks hold despite floating-point noise.
		/// </summary>
		private double GetRectIntersectRatio(Rect r1, Rect r2) {
			var minS = Math.Min(r1.Width * r1.Height, r2.Width * r2.Height);
			var intersectRect = Rect.Intersect(r1, r2);
			if (intersectRect.IsEmpty) {
				return 0.0;
			} else {
				return Math.Round(intersectRect.Width * intersectRect.Height / minS, 5);
			}
		}

		/// <summary>
		/// Ads without a map anchor get the screen origin (0,0), which UpdateAds tests against the
		/// screen rect like any other point.
		/// </summary>
		private System.Windows.Point GetAdScreenAnchor(IMapAd ad) {
			Point anchor; double height;
			MapAdHelper.GetAnchor(ad, out anchor, out height);
			if (anchor != null) {
				return this.viewport.MapToScreen(anchor, height);
			} else {
				return default(System.Windows.Point);
			}
		}

		/// <summary>
		/// Places ads greedily in input order. For each ad, every candidate offset gets a penalty,
		/// and the first zero-penalty candidate or else the lowest one is kept. Ads placed later
		/// therefore avoid the ones placed earlier, but not the reverse. The result maps each ad to
		/// a rect relative to its own anchor.
		/// </summary>
		private Dictionary<IMapAd, Rect> CalculateMapAdsPosition(IEnumerable<IMapAd> adsToDisplay) {
			var adsPos = new Dictionary<IMapAd, Rect>();
			foreach (IMapAd ad in adsToDisplay) {
				double minW = double.MaxValue;
				Rect minWRect = Rect.Empty;
				System.Windows.Point anchor = GetAdScreenAnchor(ad);
				var screenRect = viewport.GetScreenRect();
				foreach (System.Windows.Point pos in adPositions) {
					// The rect is centred vertically on the offset. For a left-hand offset it is
					// moved left by its full width so it ends at the offset. For example, a 100x40
					// ad at (12.5, -62.5) starts at anchor + (12.5, -82.5) and is 108x48 after the
					// border is added.
					System.Windows.Vector shift = new System.Windows.Vector(pos.X, pos.Y - ad.ImageHeight / 2);
					if (shift.X < 0) {
						shift.X -= ad.ImageWidth;
					}
					Rect rect = new Rect(anchor + shift, new Size(ad.ImageWidth, ad.ImageHeight));
					rect.Inflate(adPosBorderWidth, adPosBorderWidth);
					double w = 0.0, f;
					// Screen penalty: 0 when fully on screen. When fully off screen the ratio is 0
					// and f is 1, which becomes 1.5 so leaving the screen costs more than any
					// partial overlap.
					f = 1.0 - this.GetRectIntersectRatio(screenRect, rect);
					if (f == 1.0) {
						f *= 1.5;
					}
					w += f;
					// Each open popup adds 1.5 if this rect covers the popup's anchor, plus its
					// overlap ratio, scaled to 1.5 on full containment. ContentRect is relative to
					// the anchor, so it is offset to screen coordinates first.
					foreach (MapPopupContainerViewModel popup in MapPopups) {
						System.Windows.Point popupAnchor = viewport.MapToScreen(popup.Anchor, popup.AnchorHeight);
						if (rect.Contains(popupAnchor)) {
							w += 1.5;
						}

						Rect popupRect = popup.ContentRect;
						popupRect.Offset(new System.Windows.Vector(popupAnchor.X, popupAnchor.Y));
						popupRect.Inflate(3, 3);
						f = this.GetRectIntersectRatio(rect, popupRect);
						if (f == 1.0) {
							f *= 1.5;
						}
						w += f;
					}

					// Every ad shown in this pass adds 1.5 if its anchor is covered. Only ads
					// already placed, which are those in adsPos, add an overlap penalty.
					foreach (IMapAd ad1 in adsToDisplay) {
						System.Windows.Point ad1Anchor = GetAdScreenAnchor(ad1);
						if (rect.Contains(ad1Anchor)) {
							w += 1.5;
						}
						Rect ad1Rect;
						if (adsPos.TryGetValue(ad1, out ad1Rect)) {
							f = this.GetRectIntersectRatio(rect, ad1Rect);
							if (f == 1.0) {
								f *= 1.5;
							}
							w += f;
						}
					}
					// A zero-penalty spot is taken at once. Otherwise the strict < keeps the
					// earliest of equally good candidates.
					if (w == 0) {
						minWRect = rect;
						break;
					}
					if (w < minW) {
						minW = w;
						minWRect = rect;
					}
					
				}
				adsPos.Add(ad, minWRect);
			}
			// Removes the scoring border and turns the absolute screen rect into an offset from
			// the ad's anchor, the form MapAdViewModel and cont.Move receive.
			foreach (var ad in adsPos.Keys.ToList()) {
				var rect = adsPos[ad];
				rect.Inflate(-adPosBorderWidth, -adPosBorderWidth);
				var anchorPoint = GetAdScreenAnchor(ad);
				rect.Location = new System.Windows.Point(rect.Location.X - anchorPoint.X, rect.Location.Y - anchorPoint.Y);
				adsPos[ad] = rect;
			}
			return adsPos;
		}

		/// <summary>
		/// Ads shown Always show once the zoom reaches their MinZoom.
		/// Otherwise an ad needs a linked office and a current search that is not NearestTo. It
		/// then shows when its company is in the results or shares a rubric with all of them.
		/// WhenRubricIsShown also accepts a shared rubric category.
		/// </summary>
		private bool ShouldAdBeDisplayed(IMapAd ad, IEnumerable<IRubric> queriedRubrics, 
			IEnumerable<IRubricCategory> queriedRubricCategories) {
			if (ad.DisplayMode == MapAdDisplayMode.Always && this.viewport.Zoom >= ad.MinZoom) {
				return true;
			}
			// An Always ad below its MinZoom falls through to here and is rejected, because this
			// branch accepts only the Rubric and Category modes.
			if (ad.CompanyOffice != null && lastCompanyQueryInfo != null && lastCompanyQueryInfo.Type != CompanySearchQueryType.NearestTo) {
				if (ad.DisplayMode == MapAdDisplayMode.Rubric || ad.DisplayMode == MapAdDisplayMode.Category) {
					var company = ad.CompanyOffice.Company;
					if (lastCompanyQueryCompanies.Contains(company) || company.CompanyRubrics.Any(r => queriedRubrics.Contains(r.Rubric))
						|| (ad.DisplayMode == MapAdDisplayMode.Category && company.CompanyRubrics.Any(r => queriedRubricCategories.Contains(r.Rubric.Category)))) {
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Maps each building to its search-result icon so offices of many companies in one
		/// building share a marker. It is cleared together with MapIcons on each new result.
		/// </summary>
		private Dictionary<IBuilding, MapIconViewModel> mapIconsByBuilding = new Dictionary<IBuilding, MapIconViewModel>();

		public ObservableCollection<IMapObject> SelectedMapObjects { get; private set; }
		public ObservableCollection<MapPopupContainerViewModel> MapPopups { get; private set; }
		public ObservableCollection<MapPopupContainerViewModel> MapAds { get; private set; }
		public ObservableCollection<MapIconViewModel> MapIcons { get; private set; }
		public ObservableCollection<MapIconViewModel> MapNeedCheckOnPlaceIcons { get; private set; }

		public RulerViewModel Ruler { get; private set; }
		public IMapPTRouteMasterViewModel PTRouteMaster { get; private set; }

		/// <summary>
		/// Used by the popup button in popup-mode requests. Buildings are always accepted, and
		/// points only when the request allows them. After the callback runs the request ends, so a
		/// second click does nothing.
		/// </summary>
		private void SelectRequestedObject(object obj) {
			if (this.requestMapLocationMsg != null && requestMapLocationMsg.Callback != null) {
				if (obj is IBuilding || obj is Point && requestMapLocationMsg.AllowPoint) {
					requestMapLocationMsg.Callback(obj);
					this.CancelMapLocationRequest();
				}
			}
		}


		/// <summary>
		/// Hook called before the map moves for outside requests, for example to bring the map view
		/// forward. The base does nothing.
		/// </summary>
		public virtual void Activate() {

		}

		/// <summary>
		/// Only one request is active at a time: an earlier one is cancelled, and the ruler is
		/// switched off. A message with IsCancel therefore only cancels. In popup mode, already
		/// open building popups gain the select button.
		/// </summary>
		private void HandleRequestMapLocationMessage(RequestMapLocationMessage message) {
			if (this.requestMapLocationMsg != null) {
				this.CancelMapLocationRequest();
			}
			this.IsRulerActive = false;
			if (!message.IsCancel) {
				Activate();
				this.RequestMapLocationMsg = message;
				if (message.ShowPopup) {
					foreach (var popup in this.MapPopups.Select(c => c.Popup)) {
						if (popup is BuildingPopupContentViewModel) {
							popup.CanSelectRequestedObject = true;
						}
					}
				}
				if (message.InitialMapObject != null) {
					this.ZoomToObject(new ZoomMapToObjectMessage(message.InitialMapObject, ZoomMapToObjectMode.Normal));
				}
			}
		}

		/// <summary>
		/// Raised for every viewport property. The first time both sizes are positive, ads are
		/// loaded from the data service, and later size changes only re-place them. The saved
		/// point's screen position is re-announced on any change because pan and zoom move it.
		/// </summary>
		private void HandleViewportPropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (!this.viewportInitialized && this.viewport.Height > 0 && this.viewport.Width > 0) {
				this.viewportInitialized = true;
				this.UpdateAds(true);
			}
			if (e.PropertyName == "Zoom") {
				this.RaisePropertyChanged(() => this.ViewportZoom);
			}
			if (this.savedPoint != null) {
				this.RaisePropertyChanged(() => this.SavedPointX);
				this.RaisePropertyChanged(() => this.SavedPointY);
			}
		}

		/// <summary>
		/// Rebuilds the search-result icons from scratch: one icon per building, collecting every
		/// office of every company found there.
		/// </summary>
		private void HandleNewCompanySearchResultMessage(NewCompanySearchResultMessage msg) {
			foreach (var icon in this.MapIcons.ToList()) {
				MapIcons.Remove(icon);
			}
			this.mapIconsByBuilding.Clear();
			foreach (var company in msg.Companies) {
				foreach (var office in company.Offices) {
					IBuilding[] buildings = null;
					if (office.CertainBuilding != null) {
						buildings = new[] { office.CertainBuilding };
					} else if (office.Address != null) {
						buildings = office.Address.Buildings.Where(b => !b.HideHouseNo).ToArray();
					}
					if (buildings != null) {
						foreach (var building in buildings) {
							MapIconViewModel mapIcon = null;
							if (!this.mapIconsByBuilding.TryGetValue(building, out mapIcon)) {
								var iconPos = building.LabelCenter;
								mapIcon = new MapIconViewModel(building, iconPos, viewport);
								this.mapIconsByBuilding.Add(building, mapIcon);
								this.MapIcons.Add(mapIcon);
							}
							mapIcon.AddCompanyOffice(office);
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the select button from building popups only if this request had enabled it, then
		/// raises the related notifications through the property setter.
		/// </summary>
		private void CancelMapLocationRequest() {
			if (this.requestMapLocationMsg != null) {
				if (this.requestMapLocationMsg.ShowPopup) {
					foreach (var popup in this.MapPopups.Select(c => c.Popup)) {
						if (popup is BuildingPopupContentViewModel) {
							popup.CanSelectRequestedObject = false;
						}
					}
				}
				this.RequestMapLocationMsg = null;
			}
		}

		public RequestMapLocationMessage RequestMapLocationMsg {
			get {
				return this.requestMapLocationMsg;
			}
			// The command's can-execute and IsRequestingMapLocation both depend on this field, so
			// they are refreshed on every assignment.
			set {
				this.requestMapLocationMsg = value;
				this.RaisePropertyChanged(() => this.RequestMapLocationMsg);
				this.SelectRequestedObjectCommand.RaiseCanExecuteChanged();
				this.RaisePropertyChanged(() => this.IsRequestingMapLocation);
			}
		}

		public bool IsRulerActive {
			get {
				return this.Ruler.IsActive;
			}
			// Turning the ruler on ends any pending location request. The reverse, a new request
			// turning the ruler off, is done in HandleRequestMapLocationMessage.
			set {
				if (value && this.requestMapLocationMsg != null) {
					this.CancelMapLocationRequest();
				}
				this.Ruler.IsActive = value;
				this.RaisePropertyChanged(() => this.IsRulerActive);
			}
		}

		public bool IsRequestingMapLocation {
			get {
				return this.requestMapLocationMsg != null;
			}
		}

		/// <summary>
		/// During a location request a click can finish it. A building picked without popup mode is
		/// returned directly. When points are allowed, a click on anything but a building returns
		/// the map point under the mouse. In every other case, including a building in popup mode,
		/// the click falls through to normal selection and popup.
		/// </summary>
		public virtual void HandleQueryMapObject(IMapObject mapObject, System.Windows.Point mousePos) {
			if (this.requestMapLocationMsg != null) {
				if (mapObject is IBuilding && !this.requestMapLocationMsg.ShowPopup) {
					this.requestMapLocationMsg.Callback(mapObject);
					this.CancelMapLocationRequest();
					return;
				} else if (this.requestMapLocationMsg.AllowPoint && !(mapObject is IBuilding)) {
					this.requestMapLocationMsg.Callback(this.viewport.ScreenToMap(mousePos));
					this.CancelMapLocationRequest();
					return;
				}
			}
			if (mapObject != null) {
				this.SelectQueriedMapObject(mapObject, mousePos);
			}
		}

		/// <summary>
		/// A double-clicked building starts a company search only when it holds at least one
		/// company. A road with a street shows all buildings of that street through the messenger,
		/// which this class also handles.
		/// </summary>
		public virtual void HandleMapObjectDoubleClick(IMapObject mapObject, System.Windows.Point mousePos) {
			if (mapObject is IBuilding) {
				var building = (IBuilding)mapObject;
				using (var session = this.dataService.NewSession()) {
					if (session.CompaniesRepo.GetCompaniesCountByBuilding(building) > 0) {
						this.companySearch.FindCompaniesByBuilding(building, new SearchQueryRefererInfo(SearchQueryRefererType.BuildingPopup, building));
					}
				}
			} else if (mapObject is IRoad) {
				var street = ((IRoad)mapObject).Street;
				if (street != null) {
					this.MessengerInstance.Send(new ShowStreetBuildingsMessage(street));
				}
			}
		}

		/// <summary>
		/// Clicking an object that is already selected and already has a popup, for a road its
		/// street's popup, is ignored so the popup is not closed and reopened.
		/// </summary>
		private void SelectQueriedMapObject(IMapObject mapObject, System.Windows.Point mousePos) {
			if (this.SelectedMapObjects.Contains(mapObject)) {
				if (this.MapPopups.Select(p => p.Popup.MapObject).Any(o => o.Equals(mapObject) || (mapObject is IRoad && o.Equals(((IRoad)mapObject).Street)))) {
					return;
				}
			}
			this.SelectedMapObjects.Clear();
			this.ClosePopups();
			var popupAnchor = this.viewport.ScreenToMap(mousePos);
			if (mapObject != null) {
				// A road stands for its whole street: every road of the street is selected, and
				// the popup is attached to the point on the street nearest the click.
				if (mapObject is IRoad && ((IRoad)mapObject).Street != null) {
					var street = ((IRoad)mapObject).Street;
					foreach (var road in this.MapData.Roads) {
						if (street.Equals(road.Street)) {
							this.SelectedMapObjects.Add(road);
						}
					}
					popupAnchor = this.GetStreetClosestPointTo(street, popupAnchor);
					this.AddPopup(street, popupAnchor, 0);
				} else {
					this.SelectedMapObjects.Add(mapObject);
					if (mapObject is IBuilding) {
						this.AddPopup(mapObject, popupAnchor, 0);
					} else if (mapObject is IPTStop) {
						popupAnchor = ((IPTStop)mapObject).Location;
						this.AddPopup(mapObject, popupAnchor, 0);
					}
				}
			}
		}

		protected void ClosePopups() {
			foreach (var popup in this.MapPopups.ToList()) {
				this.MapPopups.Remove(popup);
			}
		}

		/// <summary>
		/// Dispatches on the object's runtime type in this order. Unknown types are ignored.
		/// Subclasses can override to handle more types.
		/// </summary>
		protected virtual void ZoomToObject(ZoomMapToObjectMessage msg) {
			object obj = msg.MapObject;
			if (obj is ICompanyOffice) {
				this.ZoomToCompanyOffice((ICompanyOffice)obj, msg.Mode);
			} else if (obj is IAddress) {
				this.ZoomToAddress((IAddress)obj, msg.Mode);
			} else if (obj is IBuilding) {
				this.ZoomToBuilding((IBuilding)obj, msg.Mode);
			} else if (obj is IStreet) {
				this.ZoomToStreet((IStreet)obj);
			} else if (obj is Point) {
				this.ZoomToMapPoint((Point)obj);
			} else if (obj is PTStopsWithName) {
				this.ZoomToStopsWithName((PTStopsWithName)obj);
			}
		}

		/// <summary>
		/// Selects and frames every stop sharing the name, with a 50-unit margin. If no stop is
		/// found the extents stay empty before the margin is applied.
		/// </summary>
		private void ZoomToStopsWithName(PTStopsWithName stopsWithName) {
			this.SelectedMapObjects.Clear();
			Extents extents = Extents.Empty;
			using (var session = dataService.NewSession()) {
				foreach (var stop in session.PTRepo.GetStopsByName(stopsWithName.Name)) {
					this.SelectedMapObjects.Add(stop);
					extents.ExtendToInclude(stop.Location);
				}
			}
			extents.Inflate(50);
			Point newMapCenter = extents.Center();
			double newZoom = GetZoomToIncludeExtents(extents, 17.0 - 0.5);
			if (newZoom > 17) {
				newZoom = 17;
			}
			RaiseZoomViewportTo(newMapCenter, newZoom);
		}

		/// <summary>
		/// Clears selection, popups and search icons, zooms to 17, and drops a building-less marker
		/// at the point once the view reports the move done.
		/// </summary>
		private void ZoomToMapPoint(Point point) {
			this.SelectedMapObjects.Clear();
			foreach (var popup in this.MapPopups.ToList()) {
				this.MapPopups.Remove(popup);
			}
			foreach (var icon in this.MapIcons.ToList()) {
				this.MapIcons.Remove(icon);
			}
			var targetCenter = point;
			this.RaiseZoomViewportTo(targetCenter, 17, () => {
				this.MapIcons.Add(new MapIconViewModel(null, targetCenter, this.viewport));
			});
		}

		private void ZoomToStreet(IStreet street) {
			this.SelectedMapObjects.Clear();
			// An existing popup for this street is kept, and in that case no new one is added
			// after the zoom.
			bool popupDisplayed = this.MapPopups.Any(p => p.Popup.MapObject == street);
			if (!popupDisplayed) {
				foreach (var popup in this.MapPopups.ToList()) {
					this.MapPopups.Remove(popup);
				}
			}
			Extents extents = new Extents();
			foreach (var road in this.MapData.Roads) {
				if (street.Equals(road.Street)) {
					this.SelectedMapObjects.Add(road);
					extents.ExtendToInclude(road.Geom);
				}
			}
			// A street with no loaded roads causes no movement and no popup.
			if (extents.IsEmpty) {
				return;
			}
			extents.Inflate(MaxZoom);
			Point newMapCenter = extents.Center();
			var newZoom = GetZoomToIncludeExtents(extents, 17.0 - 0.5);
			var popupAnchor = GetStreetClosestPointTo(street, newMapCenter);
			this.RaiseZoomViewportTo(newMapCenter, newZoom, delegate() {
				if (!popupDisplayed) {
					this.AddPopup(street, popupAnchor, 0);
				}
			});
		}

		/// <summary>
		/// Nearest point over all roads of the street, compared by squared distance. If no road
		/// matches, closestPoint stays at the zero point and the input point is returned unchanged.
		/// </summary>
		private Point GetStreetClosestPointTo(IStreet street, Point point) {
			double minDist = double.MaxValue;
			Point closestPoint = Point.Zero;
			foreach (var road in this.MapData.Roads) {
				if (street.Equals(road.Street)) {
					var pt = road.Geom.ClosestPointTo(point);
					double dist = point.SquaredDistanceTo(pt);
					if (dist < minDist) {
						minDist = dist;
						closestPoint = pt;
					}
				}
			}
			if (closestPoint.IsZero) {
				return point;
			}
			return closestPoint;
		}

		/// <summary>
		/// Pans by the smallest screen shift that brings the rect into view, without changing zoom.
		/// For right overflow the shift is capped by the room on the left. On an 800 px screen, a
		/// rect at 700..900 moves 100, and a rect at 100..1000 also moves only 100, so its left
		/// edge ends at the screen edge.
		/// </summary>
		private void ShiftMapToIncludeRect(Rect rect) {
			var screenRect = viewport.GetScreenRect();
			double dx = 0, dy = 0;
			if (rect.Left < screenRect.Left) {
				dx = rect.Left - screenRect.Left;
			} else if (rect.Right > screenRect.Right) {
				dx = Math.Min(rect.Right - screenRect.Right, rect.Left - screenRect.Left);
			}
			if (rect.Top < screenRect.Top) {
				dy = rect.Top - screenRect.Top;
			} else if (rect.Bottom > screenRect.Bottom) {
				dy = Math.Min(rect.Bottom - screenRect.Bottom, rect.Top - screenRect.Top);
			}
			if (dx != 0 || dy != 0) {
				var v = new Vector(viewport.ScreenToMap(dx), viewport.ScreenToMap(dy));
				var newCenter = Point.Add(viewport.MapCenter, v);
				RaiseZoomViewportTo(newCenter, viewport.Zoom);
			}
		}

		/// <summary>
		/// Selects every loaded building whose address lies on the street or names it as the
		/// crossing street, then frames them with a 30-unit margin, capped at zoom 16.5.
		/// </summary>
		private void ShowStreetBuildings(IStreet street) {			
			Extents extents = new Extents();
			this.SelectedMapObjects.Clear();
			foreach (var building in this.MapData.Buildings) {
				if (building.Address != null) {
					if (street.Equals(building.Address.Street) || street.Equals(building.Address.CrossingStreet)) {
						this.SelectedMapObjects.Add(building);
						extents.ExtendToInclude(building.Geom.Extents);
					}
				}
			}
			if (!extents.IsEmpty) {
				extents.Inflate(30);
				Point newMapCenter = extents.Center();
				var newZoom = GetZoomToIncludeExtents(extents, 17.0 - 0.5);
				RaiseZoomViewportTo(newMapCenter, newZoom);
			}
		}

		private void ZoomToBuildings(IEnumerable<IBuilding> buildings) {
			Extents extents = new Extents();
			this.SelectedMapObjects.Clear();
			foreach (var building in buildings) {
				this.SelectedMapObjects.Add(building);
				extents.ExtendToInclude(building.Geom.Extents);
			}
			if (!extents.IsEmpty) {
				extents.Inflate(30);
				Point newMapCenter = extents.Center();
				var newZoom = GetZoomToIncludeExtents(extents, 17.0 - 0.5);
				RaiseZoomViewportTo(newMapCenter, newZoom);
			}
		}

		public class ZoomViewportToEventArgs : EventArgs {
			public Point TargetMapCenter { get; private set; }
			public double TargetZoom { get; private set; }
			public Action Done { get; private set; }

			public ZoomViewportToEventArgs(Point targetMapCenter, double targetZoom, Action done) {
				this.TargetMapCenter = targetMapCenter;
				this.TargetZoom = targetZoom;
				this.Done = done;
			}
		}

		public event EventHandler<ZoomViewportToEventArgs> ZoomViewportTo;		

		/// <summary>
		/// Does nothing without a subscriber. A target centre outside known map bounds is also
		/// dropped, so the Done callback, and any popup it would open, never runs.
		/// </summary>
		private void RaiseZoomViewportTo(Point targetCenter, double targetZoom, Action done = null) {
			if (this.ZoomViewportTo != null) {
				if (!this.MapData.Bounds.HasValue || this.MapData.Bounds.Contains(targetCenter)) {
					this.ZoomViewportTo(this, new ZoomViewportToEventArgs(targetCenter, targetZoom, done));
				}
			}
		}

		private void ZoomToCompanyOffice(ICompanyOffice office, ZoomMapToObjectMode zoomMode) {
			if (office.CertainBuilding != null) {
				this.ZoomToBuilding(office.CertainBuilding, zoomMode);
			} else {
				this.ZoomToAddress(office.Address, zoomMode);
			}
		}

		/// <summary>
		/// A single building is handled as a building, with its popup. Several are selected and
		/// framed without a popup. An address with no buildings does nothing.
		/// </summary>
		private void ZoomToAddress(IAddress address, ZoomMapToObjectMode zoomMode) {
			if (address == null) {
				return;
			}
			var buildings = address.Buildings.ToList();
			var bCount = buildings.Count;
			if (bCount == 1) {
				this.ZoomToBuilding(buildings[0], zoomMode);
			} else if (bCount > 0) {
				this.SelectedMapObjects.Clear();
				Extents extents = new Extents();
				foreach (var building in buildings) {
					this.SelectedMapObjects.Add(building);
					extents.ExtendToInclude(building.Geom);
				}
				extents.Inflate(MaxZoom);
				Point newMapCenter = extents.Center();
				var newZoom = GetZoomToIncludeExtents(extents, 17.0 - 0.5);
				RaiseZoomViewportTo(newMapCenter, newZoom);
			}
		}

		/// <summary>
		/// Snaps the fitting zoom down to the 0.5 step so the extents stay fully visible, then caps
		/// it. For example, 15.8 becomes 15.5, and 17.3 becomes 17 and then the 16.5 cap.
		/// </summary>
		private double GetZoomToIncludeExtents(Extents extents, double maxZoom = 17.0 - 0.5) {
			return Math.Min(Math.Floor(viewport.GetZoomByExtent(extents) / ZoomStep) * ZoomStep, maxZoom);
		}

		/// <summary>
		/// PopupOnly opens the popup without moving. Other modes zoom to at least 16, keeping a
		/// deeper zoom, and then open the popup after the move unless the mode is ZoomOnly. An
		/// existing popup for the building is kept and never duplicated.
		/// </summary>
		private void ZoomToBuilding(IBuilding building, ZoomMapToObjectMode zoomMode) {
			this.SelectedMapObjects.Clear();
			this.SelectedMapObjects.Add(building);
			bool popupDisplayed = this.MapPopups.Any(p => building.Equals(p.Popup.MapObject));
			if (!popupDisplayed) {
				foreach (var popup in this.MapPopups.ToList()) {
					this.MapPopups.Remove(popup);
				}
			}
			var targetCenter = building.LabelCenter;
			if (zoomMode == ZoomMapToObjectMode.PopupOnly) {
				if (!popupDisplayed) {
					this.AddPopup(building, targetCenter, building.Height);
				}
			} else {
				var targetZoom = viewport.Zoom > 16.0 ? viewport.Zoom : 16.0;
				RaiseZoomViewportTo(targetCenter, targetZoom, () => {
					if (!popupDisplayed && zoomMode != ZoomMapToObjectMode.ZoomOnly) {
						this.AddPopup(building, targetCenter, building.Height);
					}
				});
			}
		}

		/// <summary>
		/// Nothing is added when GetPopupContent returns null, which the base class always does. A
		/// closed popup frees screen space, so ads are re-placed.
		/// </summary>
		private void AddPopup(object mapObject, Point targetCenter, double targetHeight) {
			MapObjectPopupContentViewModel popupContent = this.GetPopupContent(mapObject);
			if (popupContent != null) {
				var container = new MapPopupContainerViewModel(popupContent, targetCenter, targetHeight, viewport, true, true);
				container.Closed += delegate(object sender, EventArgs e) {
					this.MapPopups.Remove(container);
					UpdateAds();
				};
				if (popupContent.MapObject is IBuilding) {
					// A building popup opened during a popup-mode request gets the select button
					// at once.
					popupContent.CanSelectRequestedObject = (this.requestMapLocationMsg != null && this.requestMapLocationMsg.ShowPopup);
				}
				this.MapPopups.Add(container);
			}
		}

		protected virtual MapObjectPopupContentViewModel GetPopupContent(object mapObject) {
			return null;
		}


		public IMapViewport Viewport { get { return this.viewport; } }

		public ICachedMapData MapData { get; private set; }

		public RelayCommand ShowOnGoogleMapsCommand { get; private set; }

		public RelayCommand<object> SelectRequestedObjectCommand { get; private set; }

		public RelayCommand CancelRequestMapLocationCommand { get; private set; }
		public MapRectAreaSelectionViewModel RectAreaSelection { get; private set; }

		public RelayCommand CloseMapAdsCommand { get; private set; }
		public bool MapAdsVisible {
			get {
				return this.mapAdsVisible;
			}
			private set {
				this.Set(() => this.MapAdsVisible, ref this.mapAdsVisible, value);
				this.CloseMapAdsCommand.RaiseCanExecuteChanged();
			}
		}
		
		private RelayCommand publicMapCommand;
		public RelayCommand PublicMapCommand {
			get {
				return this.publicMapCommand;
			}
			// Moves the CanExecuteChanged subscription from the old command to the new one so
			// PublicMapCommandEnabled stays current.
			protected set {
				if (this.publicMapCommand != value) {
					if (this.publicMapCommand != null) {
						this.publicMapCommand.CanExecuteChanged -= this.HandlePublicMapCommandCanExecuteChanged;
					}
					if (value != null) {
						value.CanExecuteChanged += this.HandlePublicMapCommandCanExecuteChanged;
					}
					this.publicMapCommand = value;
					this.RaisePropertyChanged(() => this.PublicMapCommand);
					this.RaisePropertyChanged(() => this.PublicMapCommandEnabled);
				}
			}
		}

		private string publicMapCommandText;
		public string PublicMapCommandText {
			get {
				return this.publicMapCommandText;
			}
			protected set {
				this.Set(() => this.PublicMapCommandText, ref this.publicMapCommandText, value);
			}
		}

		public bool PublicMapCommandEnabled {
			get {
				return this.PublicMapCommand != null && this.PublicMapCommand.CanExecute(null);
			}
		}

		private void HandlePublicMapCommandCanExecuteChanged(object sender, EventArgs e) {
			this.RaisePropertyChanged(() => this.PublicMapCommandEnabled);
		}

		/// <summary>
		/// Setting the zoom directly bypasses the step and range clamps of AdjustZoom. Only the
		/// position is pushed back inside the bounds.
		/// </summary>
		public double ViewportZoom {
			get {
				return this.viewport.Zoom;
			}
			set {
				this.viewport.Zoom = value;
				this.ForceViewportToFitBounds();
			}
		}

		/// <summary>
		/// Ads loaded at the last requery, minus those with display mode None. It stays null until
		/// the viewport first gets a size, and until then UpdateAds places nothing.
		/// </summary>
		private IEnumerable<IMapAd> cachedAds;
		private CompanySearchQueryInfo lastCompanyQueryInfo;
		private IEnumerable<ICompany> lastCompanyQueryCompanies;
		private RequestMapLocationMessage requestMapLocationMsg;
		private ICompanySearch companySearch;
		private IDataService dataService;
		private bool viewportInitialized;


		/// <summary>
		/// Without requery, only the cached ads are filtered and re-placed. Ads already on the map
		/// are moved or removed, and only new ones get a container and count as an impression.
		/// </summary>
		private void UpdateAds(bool requery = false) {
			if (!this.MapAdsVisible) {
				return;
			}
			if (requery) {
				using (var session = this.dataService.NewSession()) {
					// The list is materialized while the session is open. The None filter is lazy
					// and runs again over that list on each enumeration.
					this.cachedAds = session.MapDataRepo.GetMapAds().ToList().Where(ad => ad.DisplayMode != MapAdDisplayMode.None);
				}
			}
			if (this.cachedAds != null) {
				var queriedRubrics = new List<IRubric>();
				// Keeps only the rubrics shared by every company found. For example, {a, b} and
				// {b, c} leave {b}, and the loop stops early once nothing is left.
				if (lastCompanyQueryCompanies.Any()) {
					queriedRubrics.AddRange(lastCompanyQueryCompanies.First().CompanyRubrics.Select(x => x.Rubric));
					foreach (var c in lastCompanyQueryCompanies.Skip(1)) {
						queriedRubrics.RemoveAll(r => !c.CompanyRubrics.Select(x => x.Rubric).Contains(r));
						if (!queriedRubrics.Any()) {
							break;
						}
					}
				}
				var queriedRubricCategories = queriedRubrics.Select(r => r.Category).Distinct();
				Rect screenRect = this.viewport.GetScreenRect();
				List<IMapAd> adsToDisplay = new List<IMapAd>();
				foreach (var ad in this.cachedAds) {
					var screenAnchor = this.GetAdScreenAnchor(ad);
					// Only ads whose anchor is on screen and that pass the search filter are
					// placed.
					if (screenRect.Contains(screenAnchor) && this.ShouldAdBeDisplayed(ad, queriedRubrics, queriedRubricCategories)) {
						adsToDisplay.Add(ad);
					}
				}
				var adsPosDict = CalculateMapAdsPosition(adsToDisplay);
				foreach (var cont in this.MapAds.ToList()) {
					var adVM = (MapAdViewModel)cont.Popup;
					if (!adsToDisplay.Contains(adVM.MapAd)) {
						this.MapAds.Remove(cont);
					} else {
						if (adsPosDict.ContainsKey(adVM.MapAd)) {
							cont.Move(adsPosDict[adVM.MapAd].Location);
						}
					}
					// Ads that already have a container are taken out of the list, so the loop
					// below creates containers only for new ones.
					adsToDisplay.Remove(adVM.MapAd);
				}
				foreach (var ad in adsToDisplay) {
					var popup = this.GetAdViewModel(ad, adsPosDict[ad]);
					Point anchor; double anchorHeight;
					MapAdHelper.GetAnchor(ad, out anchor, out anchorHeight);
					if (anchor != null) {
						var container = new MapPopupContainerViewModel(popup, anchor, anchorHeight, viewport, false, false);
						this.MapAds.Add(container);
					}
					// Called for every newly placed ad, including one whose container was skipped
					// because it has no anchor.
					this.OnMapAdImpression(ad);
				}
			}
		}

		protected virtual void OnMapAdImpression(IMapAd ad) {
		}

		private MapAdViewModel GetAdViewModel(IMapAd ad, Rect rect) {
			return new MapAdViewModel(ad, rect, this.companySearch);
		}

		/// <summary>
		/// The new size can expose space outside the map, so the view is refitted before ads are
		/// re-placed.
		/// </summary>
		public void ResizeViewport(double width, double height) {
			this.viewport.Width = width;
			this.viewport.Height = height;
			this.ForceViewportToFitBounds();
			this.UpdateAds();
		}

		/// <summary>
		/// Keeps the map point under center fixed while the resolution changes, by moving the
		/// centre by how far that point drifted.
		/// </summary>
		public void Scale(double scale, System.Windows.Point center) {
			var fixedPoint = this.viewport.ScreenToMap(center);
			this.viewport.Resolution *= scale;
			var newFixedPoint = this.viewport.ScreenToMap(center);
			this.viewport.MapCenter = Point.Add(this.viewport.MapCenter, Point.Subtract(fixedPoint, newFixedPoint));
			this.ForceViewportToFitBounds();
		}

		/// <summary>
		/// Zoom steps and limits for wheel zoom and fitting. MaxZoom is also passed as an extents
		/// margin in several zoom helpers.
		/// </summary>
		private const double ZoomStep = 0.5;
		private const double MinZoom = 12.0;
		private const double MaxZoom = 20.0;

		/// <summary>
		/// Moves by delta half-steps, snaps to the 0.5 grid and clamps to 12..20. From 13, a delta
		/// of 3 gives 14.5. The map point under fixedPoint stays under it, and ads are then
		/// re-placed.
		/// </summary>
		public void AdjustZoom(double delta, System.Windows.Point fixedPoint) {
			var newZoom = this.viewport.Zoom + delta * ZoomStep;
			newZoom = Math.Round(newZoom / ZoomStep) * ZoomStep;
			if (newZoom > MaxZoom) {
				newZoom = MaxZoom;
			}
			if (newZoom < MinZoom) {
				newZoom = MinZoom;
			}

			var oldFixedPoint = this.viewport.ScreenToMap(fixedPoint);
			this.viewport.Zoom = newZoom;
			var newFixedPoint = this.viewport.ScreenToMap(fixedPoint);
			this.viewport.MapCenter = Point.Add(this.viewport.MapCenter, Point.Subtract(oldFixedPoint, newFixedPoint));
			this.ForceViewportToFitBounds();
			this.OnViewportFixed();
		}


		/// <summary>
		/// Panning does not re-place ads. OnViewportFixed does that when it is called.
		/// </summary>
		public void ShiftViewport(System.Windows.Vector vector) {
			this.viewport.Shift(vector);
			this.ForceViewportToFitBounds();
		}

		private readonly MapViewport viewport;

		private static readonly Vector mapIconOffset = new Vector(0, -4);

		/// <summary>
		/// Per axis: if the view is larger than the map, it is centred on the map. Otherwise, an
		/// edge past the bounds is pulled back. For example, with map X in 0..1000, a view over
		/// 900..1100 is moved 100 left to 800..1000.
		/// </summary>
		private void ForceViewportToFitBounds() {
			if (this.MapData.Bounds.HasValue) {
				var viewportExtents = this.viewport.GetExtents();
				var mapExtents = this.MapData.Bounds;
				double dx = 0, dy = 0;
				if (viewportExtents.Width > mapExtents.Width) {
					dx = this.viewport.MapCenter.X - mapExtents.Center().X;
				} else if (viewportExtents.XMin < mapExtents.XMin) {
					dx = viewportExtents.XMin - mapExtents.XMin;
				} else if (viewportExtents.XMax > mapExtents.XMax) {
					dx = viewportExtents.XMax - mapExtents.XMax;
				}
				if (viewportExtents.Height > mapExtents.Height) {
					dy = this.viewport.MapCenter.Y - mapExtents.Center().Y;
				} else if (viewportExtents.YMin < mapExtents.YMin) {
					dy = viewportExtents.YMin - mapExtents.YMin;
				} else if (viewportExtents.YMax > mapExtents.YMax) {
					dy = viewportExtents.YMax - mapExtents.YMax;
				}
				if (dx != 0 || dy != 0) {
					this.viewport.MapCenter = this.viewport.MapCenter - new Vector(dx, dy);
				}
			}
		}

		/// <summary>
		/// The query takes latitude (Y) before longitude (X), rounded to 6 decimals. The invariant
		/// culture keeps a dot as the decimal separator whatever the user's locale.
		/// </summary>
		private void ShowOnGoogleMapsCommandExecute() {
			var lonLat = Projection.NativeToLonlat(this.viewport.MapCenter);
			var startInfo = new ProcessStartInfo(string.Format(CultureInfo.InvariantCulture, "http://maps.google.com/maps?ll={0},{1}&z={2}&t=h", Math.Round(lonLat.Y, 6), Math.Round(lonLat.X, 6), Math.Round(this.viewport.Zoom, 1)));
			Process.Start(startInfo);
		}

		private Point savedPoint;

		public bool SavedPointVisible {
			get {
				return this.savedPoint != null;
			}
		}

		public double SavedPointX {
			get {
				if (this.savedPoint != null) {
					return this.viewport.MapToScreen(this.savedPoint, 0).X;
				}
				return 0;
			}
		}

		public double SavedPointY {
			get {
				if (this.savedPoint != null) {
					return this.viewport.MapToScreen(this.savedPoint, 0).Y;
				}
				return 0;
			}
		}


		private System.Timers.Timer savedPointVisibleTimer;

		/// <summary>
		/// Shows a marker at the point for one second. A new point disposes the previous timer and
		/// starts its own. Elapsed is raised on a System.Timers.Timer thread, not the UI thread.
		/// </summary>
		internal void SetSavedPoint(Point point) {
			this.savedPoint = point;
			if (this.savedPoint != null) {
				if (this.savedPointVisibleTimer != null) {
					this.savedPointVisibleTimer.Dispose();
				}
				var timer = new System.Timers.Timer(1000);
				this.savedPointVisibleTimer = timer;
				this.savedPointVisibleTimer.Elapsed += delegate(object sender, System.Timers.ElapsedEventArgs e) {
					timer.Dispose();
					// Only the point this timer was started for is cleared; a newer point has its own
					// timer.
					if (System.Threading.Interlocked.CompareExchange(ref this.savedPoint, null, point) == point)
						this.RaisePropertyChanged(() => this.SavedPointVisible);
				};
				this.savedPointVisibleTimer.Start();
			}
			this.RaisePropertyChanged(() => this.SavedPointVisible);
			this.RaisePropertyChanged(() => this.SavedPointX);
			this.RaisePropertyChanged(() => this.SavedPointY);
		}

		internal void OnViewportFixed() {
			this.UpdateAds();
		}

	}
}
