/*
 * Builds the sample city as DataRecord objects, placing every point by its metres from a fixed
 * centre and turning that into map coordinates through At. Line, Rect and Building turn lists of
 * east/north offsets into vertex arrays and building polygons. Activity and Contact fill in the
 * fields the sample leaves empty. Records returns a new list on each call, so tests can add
 * records and write their own data file. The public ids and names are what the tests compare
 * against, so a changed record must keep them in step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Brabenex.Data.Packaging;
using Brabenex.Desktop.Data;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;
using Brabenex.Tests.Data;
using Point = Brabenex.Geom.Point;

namespace Brabenex.Tests.DesktopModel
{
    /// <summary>
    /// The sample city shipped as Brabenex.Desktop.Model/data.dat (DatabaseTests.WriteShippedData
    /// writes it again): three streets by a river, five buildings, four companies, four activities
    /// and bus 5, a few hundred metres around Lon, Lat. Places are given in metres east and north of
    /// that centre (At). Buildings are listed north to south, the order the map paints them in.
    /// </summary>
    public static class SampleCity
    {
        /// <summary>
        /// Lon is the east coordinate and comes first in the Point that At projects.
        /// </summary>
        public const double Lon = 150.80, Lat = 59.56;
        /// <summary>
        /// The same value DataFiles supplies; DatabaseTests compares it with db.LastUpdated.
        /// </summary>
        public static readonly DateTime LastUpdated = DataFiles.SnapshotDate;

        /// <summary>
        /// Ids start at 1 throughout, and 0 in a record means no link: Building gives the shed
        /// address 0, and Contact leaves unused owners at 0.
        /// </summary>
        public const int LeninaId = 1, SovetskayaId = 2, NaberezhnayaId = 3;
        /// <summary>
        /// An address value is the street name, a comma and the house number, for example Lenina +
        /// ", 3".
        /// </summary>
        public const string Lenina = "проспект Ленина", Sovetskaya = "Советская улица", Naberezhnaya = "Набережная улица";
        /// <summary>Roads: Lenina west and east (FourLane), Sovetskaya (TwoLane), Naberezhnaya (OneLaneTwoLine), a service road with no street (OneLaneOneLine).</summary>
        public const int LeninaWestRoadId = 1, LeninaEastRoadId = 2, SovetskayaRoadId = 3, NaberezhnayaRoadId = 4, ServiceRoadId = 5;

        /// <summary>Addresses: Lenina 1, Lenina 3, Sovetskaya 10, Naberezhnaya 2.</summary>
        public const int Lenina1Id = 1, Lenina3Id = 2, Sovetskaya10Id = 3, Naberezhnaya2Id = 4;
        /// <summary>Buildings, each at the address of the same id; ShedId has no address.</summary>
        public const int Lenina1BuildingId = 1, TradeCentreId = 2, Sovetskaya10BuildingId = 3, CultureHouseId = 4, ShedId = 5;
        /// <summary>
        /// Only these two buildings are named; the others get Building's empty default name.
        /// </summary>
        public const string TradeCentre = "ТЦ Радуга", CultureHouse = "Дом культуры «Маяк»";
        /// <summary>
        /// The same point as the TradeCentre record's centre and label, east -45 and north 35.
        /// </summary>
        public static readonly Point TradeCentreCentre = At(-45, 35);

        /// <summary>
        /// Company rubric ids; the activity rubrics have their own ids 1 to 3, written inline in
        /// Records.
        /// </summary>
        public const int CafeRubricId = 1, RestaurantRubricId = 2, PharmacyRubricId = 3, BankRubricId = 4, CultureRubricId = 5;
        /// <summary>
        /// Company ids; office ids 1 to 5 are written inline in Records, and contacts with officeId
        /// 2 and 3 belong to Zdorovye's two offices.
        /// </summary>
        public const int RomashkaId = 1, ZdorovyeId = 2, BankId = 3, MayakId = 4;
        public const string Romashka = "Ромашка", Zdorovye = "Здоровье", Bank = "Северный банк", Mayak = "Маяк";
        /// <summary>
        /// Both start with "22-33", so a phone search for "22-33" finds Romashka and the bank. It
        /// finds no office or activity phone, since those start "22-70" and "22-80".
        /// </summary>
        public const string RomashkaPhone = "22-33-44", BankPhone = "22-33-55";

        /// <summary>
        /// Concert is Paid with MinAge 6, Exhibition is Free with no MinAge, Exercise is Free with
        /// 14, ChessClub is Free with 10.
        /// </summary>
        public const int ConcertId = 1, ExhibitionId = 2, ExerciseId = 3, ChessClubId = 4;
        public const string Concert = "Концерт духового оркестра", Exhibition = "Выставка картин", Exercise = "Утренняя зарядка", ChessClub = "Шахматный клуб";

        /// <summary>
        /// The fence is the only outline whose last vertex repeats its first, closing the ring
        /// around the park.
        /// </summary>
        public const int ForestId = 1, RiverId = 2, ParkId = 3, PondId = 4, LawnId = 5, FenceId = 6;
        public const string Forest = "Берёзовая роща";

        /// <summary>
        /// Listed in route order, which PTRouteStopRecord.Index 1 to 3 follows.
        /// </summary>
        public const int StopLeninaId = 1, StopStoreId = 2, StopEmbankmentId = 3;
        public const string StopLenina = "Площадь Ленина", StopStore = "Универмаг", StopEmbankment = "Набережная";
        /// <summary>
        /// SearchTests finds this route master by the query "автобус 5".
        /// </summary>
        public const string RouteRef = "5";

        /// <summary>
        /// Converts metres east and north of the centre to a lon/lat point, then to native map
        /// coordinates. One degree of latitude counts as 111300 m and one of longitude as 56400 m,
        /// about 111300 × cos 59.56°, so both axes have roughly the same scale here. Example:
        /// At(-45, 35) gives lon 150.80 − 45/56400 ≈ 150.799202 and lat 59.56 + 35/111300 ≈
        /// 59.560314 before projection.
        /// </summary>
        public static Point At(double east, double north)
        {
            return Projection.LonlatToNative(new Point(Lon + east / 56400.0, Lat + north / 111300.0));
        }

        /// <summary>
        /// Reads the arguments as east, north pairs: Line(-220, 0, 0, 0) gives two points.
        /// </summary>
        private static Point[] Line(params double[] en)
        {
            // en.Length / 2 rounds down, so an odd trailing value is dropped.
            return Enumerable.Range(0, en.Length / 2).Select(i => At(en[2 * i], en[2 * i + 1])).ToArray();
        }

        /// <summary>
        /// Returns the four corners of an axis-aligned rectangle centred on east, north.
        /// </summary>
        private static Point[] Rect(double east, double north, double width, double depth)
        {
            // Halves the size so the rectangle is centred: Rect(-45, 35, 50, 30) has w 25 and d
            // 15, giving east -70 to -20 and north 20 to 50.
            double w = width / 2, d = depth / 2;
            // Corners run south-west, south-east, north-east, north-west, counter-clockwise,
            // without repeating the first point at the end.
            return Line(east - w, north - d, east + w, north - d, east + w, north + d, east - w, north + d);
        }

        /// <summary>
        /// Builds a rectangular building with its label at the rectangle's centre and its name
        /// defaulting to empty.
        /// </summary>
        private static BuildingRecord Building(int id, double east, double north, double width, double depth, float floors, string name = "")
        {
            // The shed gets address 0. Every other building takes the address whose id equals its
            // own, for example TradeCentreId 2 with Lenina3Id 2 and CultureHouseId 4 with
            // Naberezhnaya2Id 4.
            return new BuildingRecord { BuildingId = id, AddressId = id == ShedId ? 0 : id, Geom = new Polygon(Rect(east, north, width, depth)), LabelCenter = At(east, north), Floors = floors, Name = name };
        }

        /// <summary>
        /// minAge may be null, as it is for the exhibition; every activity is created with
        /// ShowAvailability set to true.
        /// </summary>
        private static ActivityRecord Activity(int id, string name, ActivityAvailability availability, int? minAge)
        {
            // Each text field gets an empty string instead of being left null.
            return new ActivityRecord { ActivityId = id, Name = name, Availability = availability, ShowAvailability = true, MinAge = minAge, TimeDetails = "", TicketAndPriceDetails = "", SpecialRequirements = "", Details = "", FreeKeywords = "", PaidKeywords = "" };
        }

        /// <summary>
        /// Callers set just one of companyId, officeId and activityId; the other two stay 0.
        /// </summary>
        private static ContactRecord Contact(int id, ContactType type, string value, int companyId = 0, int officeId = 0, int activityId = 0)
        {
            // The contact type is stored as the enum's int value.
            return new ContactRecord { ContactId = id, ContactType = (int)type, Value = value, Description = "", CompanyId = companyId, OfficeId = officeId, ActivityId = activityId };
        }

        /// <summary>
        /// Makes a white PNG of the given size; each ad record repeats that width and height beside
        /// the bytes.
        /// </summary>
        private static byte[] BlankPng(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var output = new MemoryStream()) {
                // A new Bitmap starts fully transparent, so clearing it to white makes the image
                // opaque.
                graphics.Clear(Color.White);
                bitmap.Save(output, ImageFormat.Png);
                // The bytes are read after Save and before the using blocks dispose the stream.
                return output.ToArray();
            }
        }

        /// <summary>
        /// Returns a new list on each call, so a test can add records and write its own data file.
        /// Any record that another record refers to appears earlier in the list, for example
        /// streets before roads, stops before route stops, and offices before the contacts and ad
        /// that name them. Unset links stay 0: the service road has no street, and Zdorovye's
        /// offices have no certain building, so those offices are found by address only.
        /// </summary>
        public static List<DataRecord> Records()
        {
            // The layout in metres: Lenina runs along north 0 and is split at the Sovetskaya
            // crossing into a west road (east -220 to 0) and an east road (0 to 220). Sovetskaya
            // runs along east 0 from north 160 to -150. Naberezhnaya runs along north -150, north
            // of the river, which lies between north -170 and -200. The service road runs north
            // from Naberezhnaya at east 90 and ends at north -130, the south edge of the culture
            // house. The route uses only the west Lenina road and Sovetskaya.
            return new List<DataRecord> {
                new StreetRecord { StreetId = LeninaId, Name = Lenina },
                new StreetRecord { StreetId = SovetskayaId, Name = Sovetskaya },
                new StreetRecord { StreetId = NaberezhnayaId, Name = Naberezhnaya },
                new RoadRecord { RoadId = LeninaWestRoadId, StreetId = LeninaId, Vertices = Line(-220, 0, 0, 0), RoadType = RoadType.FourLane },
                new RoadRecord { RoadId = LeninaEastRoadId, StreetId = LeninaId, Vertices = Line(0, 0, 220, 0), RoadType = RoadType.FourLane },
                new RoadRecord { RoadId = SovetskayaRoadId, StreetId = SovetskayaId, Vertices = Line(0, 160, 0, 0, 0, -150), RoadType = RoadType.TwoLane },
                new RoadRecord { RoadId = NaberezhnayaRoadId, StreetId = NaberezhnayaId, Vertices = Line(-220, -150, 220, -150), RoadType = RoadType.OneLaneTwoLine },
                new RoadRecord { RoadId = ServiceRoadId, Vertices = Line(90, -150, 90, -130), RoadType = RoadType.OneLaneOneLine },
                new AddressRecord { AddressId = Lenina1Id, StreetId = LeninaId, HouseNo = "1" },
                new AddressRecord { AddressId = Lenina3Id, StreetId = LeninaId, HouseNo = "3" },
                new AddressRecord { AddressId = Sovetskaya10Id, StreetId = SovetskayaId, HouseNo = "10" },
                new AddressRecord { AddressId = Naberezhnaya2Id, StreetId = NaberezhnayaId, HouseNo = "2" },
                Building(Sovetskaya10BuildingId, 40, 90, 30, 40, 9),
                Building(ShedId, 150, 40, 15, 10, 1),
                Building(Lenina1BuildingId, -110, 35, 40, 25, 5),
                Building(TradeCentreId, -45, 35, 50, 30, 3, TradeCentre),
                Building(CultureHouseId, 90, -115, 50, 30, 2, CultureHouse),
                new RubricCategoryRecord { CategoryId = 1, Name = "Еда", Keywords = "питание" },
                new RubricCategoryRecord { CategoryId = 2, Name = "Услуги", Keywords = "" },
                new RubricCategoryRecord { CategoryId = 3, Name = "Культура", Keywords = "досуг" },
                new RubricRecord { RubricId = CafeRubricId, Name = "Кафе", Keywords = "кофе", CategoryId = 1 },
                new RubricRecord { RubricId = RestaurantRubricId, Name = "Рестораны", Keywords = "", CategoryId = 1 },
                new RubricRecord { RubricId = PharmacyRubricId, Name = "Аптеки", Keywords = "лекарства", CategoryId = 2 },
                new RubricRecord { RubricId = BankRubricId, Name = "Банки", Keywords = "кредит", CategoryId = 2 },
                new RubricRecord { RubricId = CultureRubricId, Name = "Дома культуры", Keywords = "", CategoryId = 3 },
                new CompanyRecord { CompanyId = RomashkaId, Name = Romashka, ShowOnStartup = true, Keywords = "кофейня", AdText = "", AdSubTitle = "" },
                new CompanyRecord { CompanyId = ZdorovyeId, Name = Zdorovye, Keywords = "аптека", AdText = "", AdSubTitle = "" },
                new CompanyRecord { CompanyId = BankId, Name = Bank, Keywords = "", AdText = "", AdSubTitle = "" },
                new CompanyRecord { CompanyId = MayakId, Name = Mayak, Keywords = "", AdText = "", AdSubTitle = "" },
                new CompanyOfficeRecord { CompanyOfficeId = 1, CompanyId = RomashkaId, AddressId = Lenina3Id, CertainBuildingId = TradeCentreId, Name = "", ServiceHours = "10-22", OfficeLocation = "2 этаж" },
                new CompanyOfficeRecord { CompanyOfficeId = 2, CompanyId = ZdorovyeId, AddressId = Lenina1Id, Name = "Аптека на Ленина", ServiceHours = "8-20", OfficeLocation = "" },
                new CompanyOfficeRecord { CompanyOfficeId = 3, CompanyId = ZdorovyeId, AddressId = Sovetskaya10Id, Name = "Аптека на Советской", ServiceHours = "9-21", OfficeLocation = "" },
                new CompanyOfficeRecord { CompanyOfficeId = 4, CompanyId = BankId, AddressId = Sovetskaya10Id, CertainBuildingId = Sovetskaya10BuildingId, Name = "", ServiceHours = "9-18", OfficeLocation = "" },
                new CompanyOfficeRecord { CompanyOfficeId = 5, CompanyId = MayakId, AddressId = Naberezhnaya2Id, CertainBuildingId = CultureHouseId, Name = "", ServiceHours = "10-20", OfficeLocation = "" },
                new CompanyRubricRecord { CompanyId = RomashkaId, RubricId = CafeRubricId, Index = 1 },
                new CompanyRubricRecord { CompanyId = RomashkaId, RubricId = RestaurantRubricId, Index = 2 },
                new CompanyRubricRecord { CompanyId = ZdorovyeId, RubricId = PharmacyRubricId, Index = 1 },
                new CompanyRubricRecord { CompanyId = BankId, RubricId = BankRubricId, Index = 1 },
                new CompanyRubricRecord { CompanyId = MayakId, RubricId = CultureRubricId, Index = 1 },
                new MapObjectRecord { MapObjectId = ForestId, MapObjectType = (int)MapObjectType.Forest, Name = Forest, Vertices = Line(-220, 80, -130, 80, -130, 160, -220, 160) },
                new MapObjectRecord { MapObjectId = RiverId, MapObjectType = (int)MapObjectType.River, Name = "Светлая", Vertices = Line(-250, -170, 250, -170, 250, -200, -250, -200) },
                new MapObjectRecord { MapObjectId = ParkId, MapObjectType = (int)MapObjectType.Park, Name = "Городской парк", Vertices = Line(130, -20, 210, -20, 210, -110, 130, -110) },
                new MapObjectRecord { MapObjectId = PondId, MapObjectType = (int)MapObjectType.Water, Name = "Пруд", Vertices = Line(150, -50, 180, -50, 185, -65, 170, -80, 150, -70) },
                new MapObjectRecord { MapObjectId = LawnId, MapObjectType = (int)MapObjectType.Grass, Name = "", Vertices = Line(-200, -20, -20, -20, -20, -120, -200, -120) },
                new MapObjectRecord { MapObjectId = FenceId, MapObjectType = (int)MapObjectType.Fence, Name = "", Vertices = Line(125, -15, 215, -15, 215, -115, 125, -115, 125, -15) },
                new ActivityRubricRecord { RubricId = 1, Name = "Концерты", Keywords = "музыка" },
                new ActivityRubricRecord { RubricId = 2, Name = "Выставки", Keywords = "" },
                new ActivityRubricRecord { RubricId = 3, Name = "Спорт", Keywords = "" },
                Activity(ConcertId, Concert, ActivityAvailability.Paid, 6),
                Activity(ExhibitionId, Exhibition, ActivityAvailability.Free, null),
                Activity(ExerciseId, Exercise, ActivityAvailability.Free, 14),
                Activity(ChessClubId, ChessClub, ActivityAvailability.Free, 10),
                new ActivityRubricLinkRecord { ActivityId = ConcertId, RubricId = 1 },
                new ActivityRubricLinkRecord { ActivityId = ExhibitionId, RubricId = 2 },
                new ActivityRubricLinkRecord { ActivityId = ExerciseId, RubricId = 3 },
                new ActivityRubricLinkRecord { ActivityId = ChessClubId, RubricId = 3 },
                new ActivityPlaceRecord { ActivityPlaceId = 1, ActivityId = ConcertId, BuildingId = CultureHouseId },
                new ActivityPlaceRecord { ActivityPlaceId = 2, ActivityId = ExhibitionId, BuildingId = TradeCentreId },
                new ActivityPlaceRecord { ActivityPlaceId = 3, ActivityId = ExerciseId, Point = At(170, -30), PointDescription = "у входа в парк" },
                new ActivityPlaceRecord { ActivityPlaceId = 4, ActivityId = ChessClubId, BuildingId = CultureHouseId },
                new ActivityCalendarItemRecord { ActivityCalendarItemId = 1, ActivityId = ConcertId, Type = ActivityCalendarItemType.SingleDate, DateFrom = new DateTime(2030, 6, 12) },
                new ActivityCalendarItemRecord { ActivityCalendarItemId = 2, ActivityId = ExhibitionId, Type = ActivityCalendarItemType.ContinuedDateRange, DateFrom = new DateTime(2030, 5, 1), DateTo = new DateTime(2030, 5, 31) },
                new ActivityCalendarItemRecord { ActivityCalendarItemId = 3, ActivityId = ExerciseId, Type = ActivityCalendarItemType.EveryDay, DateFrom = new DateTime(2030, 6, 1), DateTo = new DateTime(2030, 8, 31) },
                // open-ended, so it is always among the upcoming activities and in every date window
                new ActivityCalendarItemRecord { ActivityCalendarItemId = 4, ActivityId = ChessClubId, Type = ActivityCalendarItemType.EveryDay, DateFrom = new DateTime(2020, 1, 1) },
                new ActivityCompanyRecord { ActivityId = ConcertId, CompanyId = MayakId, CompanyRole = ActivityCompanyRole.Organizer },
                new ActivityCompanyRecord { ActivityId = ConcertId, CompanyId = RomashkaId, CompanyRole = ActivityCompanyRole.Sponsor },
                new ActivityCompanyRecord { ActivityId = ExhibitionId, CompanyId = MayakId, CompanyRole = ActivityCompanyRole.Organizer },
                new ActivityCompanyRecord { ActivityId = ExerciseId, CompanyId = RomashkaId, CompanyRole = ActivityCompanyRole.Organizer },
                new ActivityCompanyRecord { ActivityId = ChessClubId, CompanyId = MayakId, CompanyRole = ActivityCompanyRole.Organizer },
                Contact(1, ContactType.Phone, RomashkaPhone, companyId: RomashkaId),
                Contact(2, ContactType.Email, "cafe@romashka.example", companyId: RomashkaId),
                Contact(3, ContactType.Website, "www.romashka.example", companyId: RomashkaId),
                Contact(4, ContactType.Phone, "22-70-01", officeId: 2),
                Contact(5, ContactType.Phone, "22-70-02", officeId: 3),
                Contact(6, ContactType.Phone, BankPhone, companyId: BankId),
                Contact(7, ContactType.Website, "www.mayak.example", companyId: MayakId),
                Contact(8, ContactType.Phone, "22-80-81", activityId: ConcertId),
                new MapAdRecord { MapAdId = 1, ImageData = BlankPng(120, 40), ImageWidth = 120, ImageHeight = 40, DisplayMode = MapAdDisplayMode.Always, CompanyOfficeId = 1 },
                new MapAdRecord { MapAdId = 2, ImageData = BlankPng(120, 40), ImageWidth = 120, ImageHeight = 40, DisplayMode = MapAdDisplayMode.Always, ActivityPlaceId = 1 },
                new MapAdSlideRecord { MapAdSlideId = 1, Index = 1, ControlId = "Image", ImageData = BlankPng(200, 100), ImageWidth = 200, ImageHeight = 100, CompanyId = RomashkaId, Url = "" },
                new PTRouteMasterRecord { RouteMasterId = 1, Ref = RouteRef, Details = "Автобус" },
                new PTRouteRecord { RouteId = 1, RouteMasterId = 1, DepartureTime = "6:30", Index = 1 },
                new PTRouteSegmentRecord { RouteSegmentId = 1, RouteId = 1, Index = 1, RoadId = LeninaWestRoadId },
                new PTRouteSegmentRecord { RouteSegmentId = 2, RouteId = 1, Index = 2, RoadId = SovetskayaRoadId },
                new PTStopRecord { StopId = StopLeninaId, Name = StopLenina, Location = At(-160, -12) },
                new PTStopRecord { StopId = StopStoreId, Name = StopStore, Location = At(-45, -12) },
                new PTStopRecord { StopId = StopEmbankmentId, Name = StopEmbankment, Location = At(12, -140) },
                new PTRouteStopRecord { RouteStopId = 1, RouteId = 1, Index = 1, StopId = StopLeninaId },
                new PTRouteStopRecord { RouteStopId = 2, RouteId = 1, Index = 2, StopId = StopStoreId },
                new PTRouteStopRecord { RouteStopId = 3, RouteId = 1, Index = 3, StopId = StopEmbankmentId },
                new StartupAdRecord { StartupAdId = 1, Index = 1, ImageData = BlankPng(320, 120), ImageWidth = 320, ImageHeight = 120, CompanyId = RomashkaId, Url = "", IsVisible = true },
            };
        }
    }
}
