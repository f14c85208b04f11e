/*
 * Loads a data snapshot, either a data.dat file beside the executable or a copy embedded in the
 * assembly, and turns its record collections into a linked, in-memory entity graph. One object
 * serves as the session, the data service and most repository interfaces. The constructor builds
 * the loader and hands it to PopulateWithData. PopulateWithData walks the record types in
 * dependency order, writing many new entities back onto their records so later passes can resolve
 * ids, then fills the public lists and id indexes and sorts the lists. NewSession and most
 * repository getters return this same object, so all callers share one graph. Members that would
 * change data either throw NotSupportedException or have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brabenex.Desktop.Data;
using Brabenex.Desktop.Model.Entities;
using Brabenex.Diagnostics;
using Brabenex.Geom;
using Brabenex.Model;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data.Repositories;
using Brabenex.View.Map.Rendering;

namespace Brabenex.Desktop.Model {
	/// <summary>
	/// All state is filled once in the constructor and then exposed through a mix of public and
	/// explicit interface members.
	/// </summary>
	public class Database : ISession, IDisposable, IDataService, IAddressesRepository, IMapDataRepository, IRubricsRepository, IActivityRubricsRepository, ICachedMapData, ILocalDatabaseInfo, IMapAdSlidesRepository, IPTRepository, IStartupAdRepo {
		/// <summary>
		/// The same comparer is used for sorting in SortData and for both Distinct and OrderBy in
		/// the PT queries, so route masters share one ordering and one notion of equality.
		/// </summary>
		private PTRouteMasterComparer routeMasterComparer = new PTRouteMasterComparer();

		public Database(ILogger logger)
		{
			// Times the whole load, from the bounds setup through PopulateWithData.
			WorkTimeCounter.Start("Database init");

			// The bounds are fixed and do not depend on the snapshot: two longitude/latitude
			// corners are projected to native map coordinates, and the extents span both.
			var a = Projection.LonlatToNative(new Point(150.6496, 59.6487));
			var b = Projection.LonlatToNative(new Point(150.9897, 59.5137));
			this.Bounds = new Extents(new[] { a, b });

			try {
				// Element 0 of the command-line arguments is the program path. Its directory plus
				// a trailing backslash is the base for data.dat and for the update-pack folder.
				var applicationpath = System.IO.Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]) + @"\";

				string pathname = applicationpath + "data.dat";
				string pathupdpacks = applicationpath + "UpdPacks\\";
				// This is set in both branches below, because both loaders receive the same
				// update-pack folder.
				this.UpdPacksPath = pathupdpacks;

				// A data.dat file next to the executable takes priority over the copy embedded in
				// the assembly.
				if (File.Exists(pathname)) {
					// The stream is disposed as soon as the loader's constructor returns, so
					// everything later read from DataIndex must already be in memory by then.
					using (var file = File.OpenRead(pathname))
						this.DataIndex = new DataSnapshotLoader(file, pathupdpacks, logger);
				}
				else {
					// This is the fallback to the snapshot stored as a manifest resource.
					// GetManifestResourceStream returns null when no resource has that name, and
					// that case is turned into a FileNotFoundException.
					using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Brabenex.Desktop.data.dat")) {
						if (stream != null)
							this.DataIndex = new DataSnapshotLoader(stream, pathupdpacks, logger);
						else
							throw new FileNotFoundException("Не найден файл с данными");
					}
			}

				// The flag is false because no handler can have subscribed to DataUpdated while
				// the constructor is still running.
				this.PopulateWithData(this.DataIndex, false);

				// These three values are copied out so they stay available after ReleaseDataIndex
				// drops the loader.
				this.LastUpdated = this.DataIndex.ActualDate;
				this.SnapshotId = this.DataIndex.Header.SnapshotId;
				this.UpdateNo = this.DataIndex.Header.UpdateNo;
			}
			catch (Exception ex) {
				// Any failure inside the try is wrapped in a DataFileException built from the
				// original exception. That includes the missing-file case, a failed lookup in
				// PopulateWithData and a duplicate index key.
				throw new DataFileException(ex);
			}

			WorkTimeCounter.Stop("Database init");
		}

		/// <summary>
		/// Drops this object's reference to the loader. The entity lists, the indexes and the
		/// copied header values stay usable, but DataIndex is null afterwards.
		/// </summary>
		public void ReleaseDataIndex()
		{
			this.DataIndex = null;
		}

		#region IDataService

		/// <summary>
		/// Every session is this same object. Disposing a session runs the empty Dispose, so it has
		/// no effect on other callers.
		/// </summary>
		ISession IDataService.NewSession()
		{
			return this;
		}

		private ICompaniesRepository companiesRepo;

		/// <summary>
		/// Created on first access with this object as its source and then cached, so later reads
		/// return the same repository.
		/// </summary>
		public ICompaniesRepository CompaniesRepo {
			get {
				if (this.companiesRepo == null) {
					this.companiesRepo = new CompaniesRepository(this);
				}
				return this.companiesRepo;
			}
		}

		/// <summary>
		/// Addresses, map data, rubrics, PT data and startup ads are served directly by this
		/// object's own interface implementations.
		/// </summary>
		public IAddressesRepository AddressesRepo {
			get { return this; }
		}

		public IMapDataRepository MapDataRepo {
			get { return this; }
		}
		
		public IRubricsRepository RubricsRepo {
			get { return this; }
		}

		public IPTRepository PTRepo {
			get { return this; }
		}

		public IStartupAdRepo StartupAdRepo {
			get { return this; }
		}

		private IActivitiesRepository activitiesRepo;

		/// <summary>
		/// Created lazily and cached in the same way as CompaniesRepo.
		/// </summary>
		public IActivitiesRepository ActivitiesRepo {
			get {
				if (this.activitiesRepo == null) {
					this.activitiesRepo = new ActivitiesRepository(this);
				}
				return this.activitiesRepo;
			}
		}

		public IActivityRubricsRepository ActivityRubricsRepo {
			get { return this; }
		}

		#endregion

		#region Local properties

		public int SnapshotId { get; private set; }
		public int UpdateNo { get; private set; }
		public DateTime LastUpdated { get; private set; }
		public string UpdPacksPath { get; private set; }

		public Extents Bounds { get; private set; }

		/// <summary>
		/// The public lists are filled by PopulateWithData and are handed out directly by the
		/// repository methods, not copied. Some of them are then sorted by SortData.
		/// </summary>
		public List<IRubricCategory> RubricCategories { get; private set; }

		public List<IRubric> Rubrics { get; private set; }

		public List<ICompany> Companies { get; private set; }
		/// <summary>
		/// Keyed by CompanyId, it resolves company ids for offices, rubric links, activity links,
		/// contacts and slides. SortedList.Add throws when the snapshot contains a duplicate id.
		/// </summary>
		internal SortedList<int, ICompany> CompanyIndex;

		public List<IStreet> Streets { get; private set; }

		public List<IRoad> Roads { get; private set; }

		public List<IBuilding> Buildings { get; private set; }

		public List<IAddress> Addresses { get; private set; }

		public List<IMapObject> MapObjects { get; private set; }

		/// <summary>
		/// Keyed by BuildingId, it backs GetBuilding and resolves building ids for offices and
		/// activity places. Its values are the same objects that appear in Buildings.
		/// </summary>
		private SortedList<int, IBuilding> buildingIndex;

		public List<IActivity> Activities { get; private set; }
		/// <summary>
		/// Keyed by ActivityId, it resolves activity ids in the rubric-link, place, calendar,
		/// company, contact and slide passes.
		/// </summary>
		internal SortedList<int, IActivity> ActivityIndex;

		public List<IActivityRubric> ActivityRubrics { get; private set; }

		/// <summary>
		/// Keyed by RubricId, it backs IActivityRubricsRepository.GetRubricById and the
		/// activity-rubric link pass.
		/// </summary>
		private SortedList<int, IActivityRubric> activityRubricIndex;

		public List<IMapAd> MapAds { get; private set; }

		public List<IMapAdSlide> MapAdSlides { get; private set; }

		public List<IPTStop> PTStops { get; private set; }

		public List<IPTRouteMaster> PTRouteMasters { get; private set; }

		public List<IPTRoute> PTRoutes { get; private set; }

		public List<IStartupAd> StartupAds { get; private set; }

		#endregion

		/// <summary>
		/// Inside this class it is read only during construction, and it is null after
		/// ReleaseDataIndex.
		/// </summary>
		internal DataSnapshotLoader DataIndex { get; private set; }

		/// <summary>
		/// Raised only by PopulateWithData when fireUpdatedEvent is true. ICachedMapData.Updated is
		/// a separate event.
		/// </summary>
		public event EventHandler DataUpdated;

		/// <summary>
		/// Sorts in place with string.Compare, which is culture-sensitive and puts null names
		/// before non-null ones. List.Sort is not stable, so items with equal keys may end in any
		/// order. Rubrics sort by LeafName rather than Name. Buildings, map objects, activities, PT
		/// stops, PT routes, map ads, slides and startup ads keep snapshot order.
		/// </summary>
		private void SortData()
		{
			RubricCategories.Sort((a, b) => string.Compare(a.Name, b.Name));
			Rubrics.Sort((a, b) => string.Compare(a.LeafName, b.LeafName));
			Companies.Sort((a, b) => string.Compare(a.Name, b.Name));
			Streets.Sort((a, b) => string.Compare(a.Name, b.Name));
			Roads.Sort(RoadHelper.Compare);
			Addresses.Sort(AddressHelper.Compare);
			ActivityRubrics.Sort((a, b) => string.Compare(a.Name, b.Name));
			PTRouteMasters.Sort(routeMasterComparer);
		}

		/// <summary>
		/// The passes run in dependency order: each pass only looks up entities built by earlier
		/// passes, so moving a pass above one it reads from breaks the build. Many record types get
		/// their new entity stored on the record (record.Street, record.Address, record.Office and
		/// so on). A later pass turns a foreign key into an entity by indexing the record
		/// collection with the id and reading that property. Where a link is optional, an id of 0
		/// or less yields null.
		/// </summary>
		private void PopulateWithData(ClientSnapshotDataIndex dataIndex, bool fireUpdatedEvent)
		{
			// building dictionaries
			var streetCollection = dataIndex.Data[typeof(StreetRecord)];

			Streets = new List<IStreet>(streetCollection.Count);
			foreach (StreetRecord record in streetCollection.Values) {
				IStreet street = new Street {
					Name = record.Name,
					Addresses = new List<IAddress>(),
					Roads = new List<IRoad>()
				};
				record.Street = street;
				this.Streets.Add(street);
			}

			var roadCollection = dataIndex.Data[typeof(RoadRecord)];

			Roads = new List<IRoad>(roadCollection.Count);
			foreach (RoadRecord record in roadCollection.Values) {
				// For example, a road record with StreetId 0 gets a null Street and is kept only
				// in Roads. With StreetId 7 it is linked to street 7's entity and also appended to
				// that street's Roads.
				var street = record.StreetId > 0 ? (Street)((StreetRecord)streetCollection[record.StreetId]).Street : null;
				var road = new Road {
					RoadId = record.RoadId,
					Street = street,
					RoadType = record.RoadType,
					Geom = new LineString(record.Vertices)
				};
				record.Road = road;
				Roads.Add(road);
				if (street != null) {
					street.Roads.Add(road);
				}
			}

			var addressCollection = dataIndex.Data[typeof(AddressRecord)];

			Addresses = new List<IAddress>(addressCollection.Count);
			foreach (AddressRecord record in addressCollection.Values) {
				var street = record.StreetId > 0 ? (Street)((StreetRecord)streetCollection[record.StreetId]).Street : null;
				// Only the main street receives the address in its Addresses; the crossing street
				// holds no back-link.
				var crossingStreet = record.CrossingStreetId > 0 ? (Street)((StreetRecord)streetCollection[record.CrossingStreetId]).Street : null;
				var address = new Address {
					Street = street,
					HouseNo = record.HouseNo,
					CrossingStreet = crossingStreet,
					Buildings = new List<IBuilding>(),
					CompanyOffices = new List<ICompanyOffice>()
				};
				this.Addresses.Add(address);
				record.Address = address;
				if (street != null) {
					street.Addresses.Add(address);
				}
			}

			var buildingCollection = dataIndex.Data[typeof(BuildingRecord)];
			// Buildings go into the id index first, and the public Buildings list is built
			// afterwards in a different order.
			this.buildingIndex = new SortedList<int, IBuilding>(buildingCollection.Count);

			foreach (BuildingRecord record in buildingCollection.Values) {
				var address = record.AddressId > 0 ? (Address)((AddressRecord)addressCollection[record.AddressId]).Address : null;
				var building = new Building {
					Address = address,
					CertainCompanyOffices = new List<ICompanyOffice>(),
					LabelCenter = record.LabelCenter,
					Height = record.Floors,
					Geom = record.Geom,
					Name = record.Name,
					BuildingId = record.BuildingId,
					HideHouseNo = record.HideHouseNo
				};
				this.buildingIndex.Add(record.BuildingId, building);
				if (address != null) {
					address.Buildings.Add(building);
				}
			}

			Buildings = new List<IBuilding>(buildingCollection.Count);

			// Buildings follows the order given by BuildingIndices, not the record collection, and
			// SortData leaves it untouched. Each entry must be a BuildingId present in
			// buildingIndex, or the indexer throws KeyNotFoundException.
			foreach (int i in dataIndex.BuildingIndices) {
				Buildings.Add(this.buildingIndex[i]);
			}


			var rubricCategoryCollection = dataIndex.Data[typeof(RubricCategoryRecord)];
			RubricCategories = new List<IRubricCategory>(rubricCategoryCollection.Count);
			foreach (RubricCategoryRecord record in rubricCategoryCollection.Values) {
				var category = new RubricCategory {
					Name = record.Name,
					Keywords = record.Keywords,
					Rubrics = new List<IRubric>()
				};
				RubricCategories.Add(category);
				record.Category = category;
			}

			var rubricCollection = dataIndex.Data[typeof(RubricRecord)];
			Rubrics = new List<IRubric>(rubricCollection.Count);
			foreach (RubricRecord record in rubricCollection.Values) {
				// CategoryId is not checked against 0 here, so every rubric record is resolved
				// through its category record.
				var category = (RubricCategory)((RubricCategoryRecord)rubricCategoryCollection[record.CategoryId]).Category;
				var rubric = new Rubric {
					RubricId = record.RubricId,
					Name = record.Name,
					Keywords = record.Keywords,
					Category = category,
					Companies = new List<ICompany>()
				};
				Rubrics.Add(rubric);
				category.Rubrics.Add(rubric);
				record.Rubric = rubric;
			}

			var companyCollection = dataIndex.Data[typeof(CompanyRecord)];

			Companies = new List<ICompany>(companyCollection.Count);
			CompanyIndex = new SortedList<int, ICompany>(companyCollection.Count);

			foreach (CompanyRecord record in companyCollection.Values) {
				var company = new Company {
					CompanyId = record.CompanyId,
					Name = record.Name,
					ShowOnStartup = record.ShowOnStartup,
					ImageInNavigator = record.ImageInNavigator,
					ChmArticle = record.ChmArticle,
					PopupChmArticleOnExpand = record.PopupChmArticleOnExpand,
					Keywords = record.Keywords,
					IsPrivateService = record.IsPrivateService,
					RaiseToTopInNav = record.RaiseToTopInNav,
					AdText = record.AdText,
					HighlightAdText = record.HighlightAdText,
					AdSubTitle = record.AdSubTitle,
					Offices = new List<ICompanyOffice>(),
					CompanyRubrics = new List<ICompanyRubric>(),
					Contacts = new List<IContact>(),
					CompanyActivities = new List<IActivityCompany>()
				};
				this.CompanyIndex.Add(record.CompanyId, company);
				Companies.Add(company);
			}

			var officeCollection = dataIndex.Data[typeof(CompanyOfficeRecord)];
			foreach (CompanyOfficeRecord record in officeCollection.Values) {
				// CompanyId is looked up without a check. A positive CertainBuildingId that is not
				// in buildingIndex throws KeyNotFoundException.
				var company = (Company)CompanyIndex[record.CompanyId];
				var address = record.AddressId > 0 ? (Address)((AddressRecord)addressCollection[record.AddressId]).Address : null;
				var certainBuilding = record.CertainBuildingId > 0 ? (Building)buildingIndex[record.CertainBuildingId] : null;
				var office = new CompanyOffice {
					CompanyOfficeId = record.CompanyOfficeId,
					Company = company,
					Address = address,
					CertainBuilding = certainBuilding,
					OfficeLocation = record.OfficeLocation,
					Name = record.Name,
					ServiceHours = record.ServiceHours,
					Contacts = new List<IContact>()
				};
				// Stored so the contact and map-ad passes below can reach the office by
				// CompanyOfficeId.
				record.Office = office;
				company.Offices.Add(office);
				if (address != null) {
					address.CompanyOffices.Add(office);
				}
				if (certainBuilding != null) {
					certainBuilding.CertainCompanyOffices.Add(office);
				}
			}

			var crCollection = dataIndex.Data[typeof(CompanyRubricRecord)];
			foreach (CompanyRubricRecord record in crCollection.Values) {
				var company = (Company)CompanyIndex[record.CompanyId];
				var rubric = (Rubric)((RubricRecord)rubricCollection[record.RubricId]).Rubric;
				var cr = new CompanyRubric {
					Index = record.Index,
					Company = company,
					Rubric = rubric
				};
				// The link object keeps Index, but the rubric side only receives the company
				// itself. A company linked to the same rubric twice therefore appears twice in
				// rubric.Companies.
				company.CompanyRubrics.Add(cr);
				rubric.Companies.Add(company);
			}

			var mapObjCollection = dataIndex.Data[typeof(MapObjectRecord)];

			MapObjects = new List<IMapObject>(mapObjCollection.Count);

			foreach (MapObjectRecord record in mapObjCollection.Values) {
				var mapObject = new MapObject {
					MapObjectId = record.MapObjectId,
					Name = record.Name,
					Type = (MapObjectType)record.MapObjectType
				};
				// The two stop types get a LineString built from the vertices, and every other
				// type value gets a Polygon.
				if (mapObject.Type == MapObjectType.PTStop || mapObject.Type == MapObjectType.WatercraftStop)
					mapObject.Geom = new LineString(record.Vertices);
				else
					mapObject.Geom = new Polygon(record.Vertices);
				MapObjects.Add(mapObject);
			}

			var activityRubricsCollection = dataIndex.Data[typeof(ActivityRubricRecord)];
			ActivityRubrics = new List<IActivityRubric>(activityRubricsCollection.Count);
			activityRubricIndex = new SortedList<int, IActivityRubric>(activityRubricsCollection.Count);
			foreach (ActivityRubricRecord record in activityRubricsCollection.Values) {
				var rubric = new ActivityRubric {
					RubricId = record.RubricId,
					Name = record.Name,
					Keywords = record.Keywords,
					Activities = new List<IActivity>()
				};
				activityRubricIndex.Add(record.RubricId, rubric);
				ActivityRubrics.Add(rubric);
			}

			var activityCollection = dataIndex.Data[typeof(ActivityRecord)];
			this.ActivityIndex = new SortedList<int, IActivity>(activityCollection.Count);
			Activities = new List<IActivity>(activityCollection.Count);
			foreach (ActivityRecord record in activityCollection.Values) {
				var activity = new Activity {
					ActivityId = record.ActivityId,
					Availability = record.Availability,
					Details = record.Details,
					FreeKeywords = record.FreeKeywords,
					ImageInNavigator = record.ImageInNavigator,
					MinAge = record.MinAge,
					Name = record.Name,
					PaidKeywords = record.PaidKeywords,
					ShowAvailability = record.ShowAvailability,
					SpecialRequirements = record.SpecialRequirements,
					TicketAndPriceDetails = record.TicketAndPriceDetails,
					TimeDetails = record.TimeDetails,
					CalendarItems = new List<IActivityCalendarItem>(),
					ActivityCompanies = new List<IActivityCompany>(),
					Contacts = new List<IContact>(),
					Places = new List<IActivityPlace>(),
					Rubrics = new List<IActivityRubric>()
				};
				this.ActivityIndex.Add(record.ActivityId, activity);
				Activities.Add(activity);
			}

			// Links are many-to-many: each link record adds the rubric to the activity and the
			// activity to the rubric.
			var activityRubricLinkCollection = dataIndex.Data[typeof(ActivityRubricLinkRecord)];
			foreach (ActivityRubricLinkRecord record in activityRubricLinkCollection.Values) {
				var activity = (Activity)this.ActivityIndex[record.ActivityId];
				var rubric = (ActivityRubric)this.activityRubricIndex[record.RubricId];
				activity.Rubrics.Add(rubric);
				rubric.Activities.Add(activity);
			}

			var activityPlaceCollection = dataIndex.Data[typeof(ActivityPlaceRecord)];
			foreach (ActivityPlaceRecord record in activityPlaceCollection.Values) {
				var activity = (Activity)this.ActivityIndex[record.ActivityId];
				var building = record.BuildingId > 0 ? this.buildingIndex[record.BuildingId] : null;

				// Assigning to record.Place lets the map-ad pass find this place by
				// ActivityPlaceId.
				activity.Places.Add(record.Place = new ActivityPlace { Building = (Building)building, Point = record.Point, PointDescription = record.PointDescription });
			}

			var activityCalendarItemCollection = dataIndex.Data[typeof(ActivityCalendarItemRecord)];
			foreach (ActivityCalendarItemRecord record in activityCalendarItemCollection.Values) {
				var activity = (Activity)this.ActivityIndex[record.ActivityId];
				// Calendar items are appended in record order; SortIndex is carried over but not
				// applied here.
				activity.CalendarItems.Add(new ActivityCalendarItem { Type = record.Type, DateFrom = record.DateFrom, DateTo = record.DateTo, SortIndex = record.SortIndex});
			}

			var activityCompanyCollection = dataIndex.Data[typeof(ActivityCompanyRecord)];
			foreach (ActivityCompanyRecord record in activityCompanyCollection.Values) {
				var activity = (Activity)this.ActivityIndex[record.ActivityId];
				var company = (Company)this.CompanyIndex[record.CompanyId];
				var activityCompany = new ActivityCompany {
					Company = company,
					Activity = activity,
					CompanyRole = record.CompanyRole
				};
				activity.ActivityCompanies.Add(activityCompany);
				company.CompanyActivities.Add(activityCompany);
			}

			var contactCollection = dataIndex.Data[typeof(ContactRecord)];
			// One contact record can point at a company, an office and an activity at once. The
			// same Contact object is then added to each of them.
			foreach (ContactRecord record in contactCollection.Values) {
				var company = record.CompanyId > 0 ? (Company)this.CompanyIndex[record.CompanyId] : null;
				var office = record.OfficeId > 0 ? (CompanyOffice)((CompanyOfficeRecord)officeCollection[record.OfficeId]).Office : null;
				var activity = record.ActivityId > 0 ? (Activity)this.ActivityIndex[record.ActivityId] : null;
				var contact = new Contact {
					ContactType = (ContactType)record.ContactType,
					Description = record.Description,
					Value = record.Value
				};
				if (company != null) {
					company.Contacts.Add(contact);
				}
				if (office != null) {
					office.Contacts.Add(contact);
				}
				if (activity != null) {
					activity.Contacts.Add(contact);
				}
			}

			var mapAdsCollection = dataIndex.Data[typeof(MapAdRecord)];
			MapAds = new List<IMapAd>(mapAdsCollection.Count);
			foreach (MapAdRecord record in mapAdsCollection.Values) {
				// Offices and activity places must already be built, which is why this pass comes
				// after both of them.
				var office = record.CompanyOfficeId > 0 ? (CompanyOffice)((CompanyOfficeRecord)officeCollection[record.CompanyOfficeId]).Office : null;
				var activityPlace = record.ActivityPlaceId > 0 ? (ActivityPlace)((ActivityPlaceRecord)activityPlaceCollection[record.ActivityPlaceId]).Place : null;
				var mapAd = new MapAd {
					ActivityPlace = activityPlace,
					CompanyOffice = office,
					DisplayMode = record.DisplayMode,
					ImageData = record.ImageData,
					ImageWidth = record.ImageWidth,
					ImageHeight = record.ImageHeight,
					MinZoom = record.MinZoom
				};
				MapAds.Add(mapAd);
				if (office != null) {
					// Each office and each activity place holds a single MapAd, so if two ad
					// records point at the same one, the later record in collection order wins.
					office.MapAd = mapAd;
				}
				if (activityPlace != null) {
					activityPlace.MapAd = mapAd;
				}
			}

			var mapAdSlideCollection = dataIndex.Data[typeof(MapAdSlideRecord)];
			MapAdSlides = new List<IMapAdSlide>(mapAdSlideCollection.Count);
			foreach (MapAdSlideRecord record in mapAdSlideCollection.Values) {
				var company = record.CompanyId > 0 ? (Company)this.CompanyIndex[record.CompanyId] : null;
				var activity = record.ActivityId > 0 ? (Activity)this.ActivityIndex[record.ActivityId] : null;

				var slide = new MapAdSlide {
					MapAdSlideId = record.MapAdSlideId,
					Index = record.Index,
					ControlId = record.ControlId,
					ImageData = record.ImageData,
					ImageWidth = record.ImageWidth,
					ImageHeight = record.ImageHeight,
					Activity = activity,
					Company = company,
					Url = record.Url,
				};
				MapAdSlides.Add(slide);
			}

			var ptStopCollection = dataIndex.Data[typeof(PTStopRecord)];
			PTStops = new List<IPTStop>(ptStopCollection.Count);
			foreach (PTStopRecord record in ptStopCollection.Values) {
				var stop = new PTStop {
					Location = record.Location,
					Name = record.Name,
					StopId = record.StopId,
					RouteStops = new List<IPTRouteStop>()
				};
				// Stored so route-stop records can find the stop entity by StopId.
				record.Stop = stop;
				PTStops.Add(stop);
			}

			var ptRouteMasterCollection = dataIndex.Data[typeof(PTRouteMasterRecord)];
			PTRouteMasters = new List<IPTRouteMaster>(ptRouteMasterCollection.Count);
			foreach (PTRouteMasterRecord record in ptRouteMasterCollection.Values) {
				var routeMaster = new PTRouteMaster {
					Ref = record.Ref,
					Routes = new List<IPTRoute>(),
					Details = record.Details
				};
				record.RouteMaster = routeMaster;
				PTRouteMasters.Add(routeMaster);
			}
			var ptRouteCollection = dataIndex.Data[typeof(PTRouteRecord)];
			PTRoutes = new List<IPTRoute>();
			foreach (PTRouteRecord record in ptRouteCollection.Values) {
				// RouteMasterId is not checked against 0. Each route is appended to its master's
				// Routes in record order, and routes within a master are not sorted.
				var masterRoute = (PTRouteMaster)((PTRouteMasterRecord)ptRouteMasterCollection[record.RouteMasterId]).RouteMaster;
				var route = new PTRoute {
					RouteMaster = masterRoute,
					IsClosed = record.IsClosed,
					RouteSegments = new List<IPTRouteSegment>(),
					RouteStops = new List<IPTRouteStop>(),
					DepartureTime = record.DepartureTime,
					Index = record.Index
				};
				masterRoute.Routes.Add(route);
				record.Route = route;
				PTRoutes.Add(route);
			}

			var ptRouteSegmCollection = dataIndex.Data[typeof(PTRouteSegmentRecord)];
			foreach (PTRouteSegmentRecord record in ptRouteSegmCollection.Values) {
				var route = (PTRoute)((PTRouteRecord)ptRouteCollection[record.RouteId]).Route;
				// Segments point at Road entities from the road pass at the top. They are appended
				// in record order, and Index is only stored.
				var road = ((RoadRecord)roadCollection[record.RoadId]).Road;
				var segment = new PTRouteSegment {
					Index = record.Index,
					IsBackward = record.IsBackward,
					Road = road
				};
				route.RouteSegments.Add(segment);
			}

			var ptRouteStopCollection = dataIndex.Data[typeof(PTRouteStopRecord)];
			foreach (PTRouteStopRecord record in ptRouteStopCollection.Values) {
				var route = (PTRoute)((PTRouteRecord)ptRouteCollection[record.RouteId]).Route;
				var stop = (PTStop)((PTStopRecord)ptStopCollection[record.StopId]).Stop;
				var routeStop = new PTRouteStop {
					Index = record.Index,
					Route = route,
					Stop = stop
				};
				// Route stops are linked both ways, so GetRoutesByStop can go from a stop to its
				// routes.
				route.RouteStops.Add(routeStop);
				stop.RouteStops.Add(routeStop);
			}

			StartupAds = new List<IStartupAd>();
			var startupAdsCollection = dataIndex.Data[typeof(StartupAdRecord)];
			foreach (StartupAdRecord record in startupAdsCollection.Values) {
				// Startup ads keep plain ids instead of entity references, and an id of 0 or less
				// becomes null.
				var companyId = record.CompanyId > 0 ? (int?)record.CompanyId : null;
				var activityId = record.ActivityId > 0 ? (int?)record.ActivityId : null;
				var startupAd = new StartupAd {
					StartupAdId = record.StartupAdId,
					Index = record.Index,
					ImageData = record.ImageData,
					ImageWidth = record.ImageWidth,
					ImageHeight = record.ImageHeight,
					ActivityId = activityId,
					CompanyId = companyId,
					Url = record.Url,
					IsVisible = record.IsVisible,
					UrlDestType = record.UrlDestType,
					ExpireDate = record.ExpireDate
				};
				
				StartupAds.Add(startupAd);
			}

			// Sorting runs after all links are made. Per-entity lists such as street.Addresses
			// keep record order.
			this.SortData();

			if (fireUpdatedEvent && this.DataUpdated != null) {
				DataUpdated(this, EventArgs.Empty);
			}

		}

		#region IAddressesRepository

		IEnumerable<IAddress> IAddressesRepository.GetAddresses(IncludeChildren includeChildren)
		{
			// Returns the internal list itself, already sorted by SortData; child collections are
			// populated in memory.
			return this.Addresses;
		}

		IEnumerable<IStreet> IAddressesRepository.GetStreets()
		{
			return this.Streets;
		}

		IAddress IAddressesRepository.GetAddress(IStreet street, string houseNo)
		{
			// Scans the street's own addresses linearly using ordinal string equality and returns
			// the first match, or null if there is none. The cast requires the concrete Street
			// type built here.
			foreach (var address in ((Street)street).Addresses) {
				if (address.HouseNo == houseNo) {
					return address;
				}
			}
			return null;
		}

		IAddress IAddressesRepository.AddNewAddress(IStreet street, string houseNo)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IMapDataRepository

		IEnumerable<IBuilding> IMapDataRepository.GetBuildings(IncludeChildren includeChildren)
		{
			return this.Buildings;
		}

		IEnumerable<IBuilding> IMapDataRepository.GetNamedBuildings(IncludeChildren includeChildren)
		{
			// The filter is lazy: it runs each time the result is enumerated, over the list as it
			// is at that moment.
			return this.Buildings.Where(b => !string.IsNullOrEmpty(b.Name));
		}

		IEnumerable<IRoad> IMapDataRepository.GetRoads(IncludeChildren includeChildren)
		{
			return this.Roads;
		}

		IEnumerable<IMapObject> IMapDataRepository.GetMapObjects()
		{
			return this.MapObjects;
		}

		IEnumerable<IMapAd> IMapDataRepository.GetMapAds()
		{
			return this.MapAds;
		}

		IMapAd IMapDataRepository.GetMapAdByOffice(ICompanyOffice office)
		{
			// Reads the back-link set by the map-ad pass; it is null when no ad record pointed at
			// this office.
			return ((CompanyOffice)office).MapAd;
		}

		IMapAd IMapDataRepository.CreateMapAd()
		{
			throw new NotSupportedException();
		}

		void IMapDataRepository.AddMapAd(IMapAd mapAd)
		{
			throw new NotSupportedException();
		}

		void IMapDataRepository.RemoveMapAd(IMapAd mapAd)
		{
			throw new NotSupportedException();
		}

		bool IMapDataRepository.IsStreetHasAnyBuildings(IStreet street)
		{
			// Returns true at the first address with at least one building. A street with no
			// addresses yields false.
			foreach (var address in ((street as Street).Addresses)) {
				if (address.BuildingCount > 0) {
					return true;
				}
			}
			return false;
		}

		IBuilding IMapDataRepository.GetBuilding(int id)
		{
			// The SortedList indexer throws KeyNotFoundException for an unknown id rather than
			// returning null.
			return this.buildingIndex[id];
		}

		#endregion

		#region IActivityRubricsRepository

		IEnumerable<IActivityRubric> IActivityRubricsRepository.GetRubrics(bool onlyWithActivities)
		{
			return this.ActivityRubrics;
		}

		IActivityRubric IActivityRubricsRepository.GetRubricById(int rubricId)
		{
			// An unknown id throws KeyNotFoundException, just as GetBuilding does.
			return this.activityRubricIndex[rubricId];
		}

		#endregion

		#region IPTRepository

		public IEnumerable<IPTStop> GetStops()
		{
			return this.PTStops;
		}

		#endregion

		#region ICachedMapData

		void ICachedMapData.UpdateBuilding(IBuilding building)
		{
		}

		private event EventHandler CachedMapDataUpdated;

		/// <summary>
		/// Explicit accessors route ICachedMapData.Updated to a private event, kept apart from the
		/// public DataUpdated.
		/// </summary>
		event EventHandler ICachedMapData.Updated {
			add {
				CachedMapDataUpdated += value;
			}
			remove {
				CachedMapDataUpdated -= value;
			}
		}

		/// <summary>
		/// Raises Updated synchronously for the current subscribers. Nothing is reloaded, because
		/// the cached properties return the live lists.
		/// </summary>
		void ICachedMapData.Update()
		{
			if (CachedMapDataUpdated != null) {
				CachedMapDataUpdated(this, EventArgs.Empty);
			}
		}

		IEnumerable<IBuilding> ICachedMapData.Buildings {
			get { return this.Buildings; }
		}

		IEnumerable<IMapObject> ICachedMapData.MapObjects {
			get { return this.MapObjects; }
		}

		IList<IRoad> ICachedMapData.Roads {
			get { return this.Roads; }
		}

		IEnumerable<IPTStop> ICachedMapData.PTStops {
			get { return this.PTStops; }
		}

		#endregion

		#region IRubricsRepository

		IEnumerable<IRubric> IRubricsRepository.GetRubrics(bool onlyWithCompanies, IncludeChildren includeChildren)
		{
			// Orders by category name, then by rubric name, which differs from SortData's LeafName
			// order. OrderBy is stable, so rubrics with equal names keep their list order.
			return this.Rubrics.OrderBy(r => r.Category.Name).ThenBy(r => r.Name);
		}

		IEnumerable<IRubric> IRubricsRepository.GetRubricsFilteredByCompanies(ICompanyFilter companyFilter, IncludeChildren includeChildren)
		{
			throw new NotSupportedException();
		}

		IRubric IRubricsRepository.GetRubricById(int rubricId, IncludeChildren includeChildren)
		{
			throw new NotSupportedException();
		}

		IRubricCategory IRubricsRepository.GetCategoryById(int categoryId)
		{
			throw new NotSupportedException();
		}

		

		#endregion


		#region ISession

		/// <summary>
		/// Always false: nothing can be changed through this session, and Save throws.
		/// </summary>
		bool ISession.HasChanges { get { return false; } }

		void ISession.Attach(object entity) { }

		void ISession.OpenConnection() { }

		void ISession.Save()
		{
			throw new NotSupportedException();
		}

		IMapAdSlidesRepository ISession.MapAdSlidesRepo {
			get { return this; }
		}

		#endregion

		void IDisposable.Dispose() { }



		#region IMapAdSlidesRepository

		IMapAdSlide IMapAdSlidesRepository.CreateSlide()
		{
			throw new NotSupportedException();
		}

		void IMapAdSlidesRepository.AddSlide(IMapAdSlide slide)
		{
			throw new NotSupportedException();
		}

		void IMapAdSlidesRepository.RemoveSlide(IMapAdSlide slide)
		{
			throw new NotSupportedException();
		}

		IEnumerable<IMapAdSlide> IMapAdSlidesRepository.GetSlides()
		{
			return this.MapAdSlides;
		}

		#endregion

		#region IPTRepository Members


		public IEnumerable<IPTRouteMaster> GetRoutesByStop(IPTStop stop)
		{
			// For example, a stop served by the outbound and return routes of the same master
			// yields that master once, because Distinct uses routeMasterComparer for equality. The
			// result is then ordered by the same comparer.
			return (from rs in ((PTStop)stop).RouteStops
					select rs.Route.RouteMaster).Distinct(routeMasterComparer).OrderBy(rs => rs, routeMasterComparer);
		}

		/// <summary>
		/// includeStops is ignored. The whole graph, stops included, is always loaded.
		/// </summary>
		public IEnumerable<IPTRouteMaster> GetRoutes(bool includeStops)
		{
			// Yields a freshly ordered sequence; PTRouteMasters itself was already sorted by the
			// same comparer in SortData.
			return this.PTRouteMasters.OrderBy(rs => rs, routeMasterComparer);
		}

		public IPTRouteMaster GetFullRouteMaster(IPTRouteMaster originalRouteMaster)
		{
			// There is nothing further to load, so the same object comes back.
			return originalRouteMaster;
		}

		public IEnumerable<IPTRouteMaster> GetRoutesByStopName(string stopName)
		{
			// Stop names are matched with exact, case-sensitive string equality. A master
			// qualifies when any of its routes has a stop with that name.
			return (from rm in this.PTRouteMasters
					where rm.Routes.Any(r => r.RouteStops.Any(rs => rs.Stop.Name == stopName))
					select rm).Distinct(routeMasterComparer).OrderBy(rs => rs, routeMasterComparer);
		}

		public IEnumerable<IPTStop> GetStopsByName(string stopName)
		{
			return from s in this.PTStops where s.Name == stopName select s;
		}

		public IPTRouteMaster GetRouteMaster(IPTRouteMaster routeMaster)
		{
			return routeMaster;
		}

		#endregion

		#region IStartupAdRepo

		public IList<IStartupAd> GetVisibleStartupAdsOrderedByIndex()
		{
			var today = DateTime.Today;

			// ExpireDate is compared with today's midnight. An ad expiring tomorrow at 00:00 still
			// shows today, one expiring today at 00:00 is already hidden, and a null ExpireDate
			// never expires. ToList returns a new list on each call.
			return (from x in this.StartupAds
					where x.IsPublished && x.IsVisible && (x.ExpireDate == null || today < x.ExpireDate)
					orderby x.Index
					select x).ToList();
		}

		#endregion
	}
}
