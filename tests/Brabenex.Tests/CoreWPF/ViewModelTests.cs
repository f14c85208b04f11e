/*
 * Runs view models and the map viewport against a Database that each test gets afresh, since xUnit
 * makes a new class instance per test, and takes the sample city's names, ids and points through
 * the static using. The viewport test turns points to the screen and back, shifts the view and
 * fits it to the data bounds. The company test feeds a building search into a navigator and checks
 * which offices and phones show, and the message sent when phones are shown. The others check an
 * activity's texts, the order in which startup ads go round, and how external links are wrapped.
 */
using System;
using System.IO;
using System.Linq;
using Brabenex.Desktop.Data;
using Brabenex.Desktop.Model;
using Brabenex.Model;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;
using Brabenex.Tests.Data;
using Brabenex.ViewModel;
using Brabenex.ViewModel.Map;
using Brabenex.ViewModel.Messages;
using GalaSoft.MvvmLight.Messaging;
using Xunit;
using static Brabenex.Tests.DesktopModel.SampleCity;

namespace Brabenex.Tests.CoreWPF
{
    public class ViewModelTests
    {
        private readonly Database db = new Database(new ListLogger());
        private static readonly Geom.Point StopLeninaPoint = At(-160, -12);

        [Fact]
        public void ViewportMapsScreenBackAndForthAndFitsTheDataBounds()
        {
            var viewport = new MapViewport { Width = 800, Height = 600, Zoom = 16, MapCenter = TradeCentreCentre };
            // The view is centred on TradeCentreCentre, so that point lands in the middle of the
            // 800 by 600 area.
            Assert.Equal(new System.Windows.Point(400, 300), viewport.MapToScreen(TradeCentreCentre));
            var screen = viewport.MapToScreen(StopLeninaPoint);
            var back = viewport.ScreenToMap(screen);
            // The round trip is compared to six decimal places, as going to the screen and back
            // leaves rounding in the doubles.
            Assert.Equal(StopLeninaPoint.X, back.X, 6);
            Assert.Equal(StopLeninaPoint.Y, back.Y, 6);
            // A raised point moves up the screen by six map units a floor.
            Assert.Equal(screen.Y - 6 * 2 * viewport.Resolution, viewport.MapToScreen(StopLeninaPoint, 2).Y, 6);

            // The shift is in screen pixels, so the centre moves by 100 / Resolution map units
            // along X.
            viewport.Shift(new System.Windows.Vector(100, 0));
            Assert.Equal(TradeCentreCentre.X + 100 / viewport.Resolution, viewport.MapCenter.X, 6);

            viewport.ZoomToExtent(db.Bounds);
            var shown = viewport.GetExtents();
            // The fitted view holds both corners of the bounds and matches them exactly in width
            // or in height; the other side keeps the slack left by the 800 by 600 aspect.
            Assert.True(shown.Contains(new Geom.Point(db.Bounds.XMin, db.Bounds.YMin)) && shown.Contains(new Geom.Point(db.Bounds.XMax, db.Bounds.YMax)));
            Assert.True(Math.Abs(shown.Width - db.Bounds.Width) < 1e-6 || Math.Abs(shown.Height - db.Bounds.Height) < 1e-6);
            Assert.Equal(viewport.Zoom, viewport.GetZoomByExtent(db.Bounds), 6);
        }

        [Fact]
        public void CompanyCardsShowOfficesInContextFirstAndHidePhonesUntilAsked()
        {
            var companySearch = new CompanySearch(db);
            var navigator = new CompaniesNavigatorViewModelBase(true, companySearch, new ActivitySearch(db));
            var building = db.Buildings.Single(b => b.BuildingId == Sovetskaya10BuildingId);

            // The navigator was built over companySearch, so this search alone fills its
            // Companies.
            companySearch.FindCompaniesByBuilding(building, null);

            // Sorting the names makes the check hold whatever order the search returns.
            Assert.Equal(new[] { Zdorovye, Bank }, navigator.Companies.Select(c => c.Company.Name).OrderBy(n => n));
            var pharmacy = navigator.Companies.Single(c => c.Company.Name == Zdorovye);
            Assert.True(pharmacy.HasOtherOffices);
            Assert.Equal(new[] { "Аптека на Советской" }, pharmacy.Offices.Select(o => o.Office.Name));
            // One office is listed at first, two after ShowAllOfficesCommand, and one again after
            // HideAllOfficesCommand.
            pharmacy.ShowAllOfficesCommand.Execute(null);
            Assert.Equal(2, pharmacy.Offices.Count());
            // Phones shown in an office stay shown when the office list is rebound.
            pharmacy.Offices.First().Contacts.ShowPhonesCommand.Execute(null);
            pharmacy.HideAllOfficesCommand.Execute(null);
            Assert.False(pharmacy.Offices.Single().Contacts.ArePhonesHidden);

            HiddenContactsAreShownMessage shown = null;
            // Messenger.Default is shared by the whole process, so the handler is tied to this
            // test instance and removed before the last checks; shown keeps only the latest
            // message.
            Messenger.Default.Register<HiddenContactsAreShownMessage>(this, m => shown = m);
            var contacts = navigator.Companies.Single(c => c.Company.Name == Bank).Contacts;
            Assert.True(contacts.ArePhonesHidden);
            // While hidden, only the start of the first phone shows, ended with "...".
            Assert.Equal("22-33...", contacts.FirstPhonePart);
            contacts.ShowPhonesCommand.Execute(null);
            Assert.False(contacts.ArePhonesHidden);
            Assert.Equal(BankId, shown.ObjectId);

            // An activity's contacts name the activity.
            var concert = new ActivityItemViewModel(null, db.ActivitiesRepo.GetActivityById(ConcertId), false, true, new ActivitySearch(db));
            // This message replaces the bank's in shown and carries the concert's id with
            // IsCompany false.
            concert.Contacts.ShowPhonesCommand.Execute(null);
            Messenger.Default.Unregister(this);
            Assert.False(shown.IsCompany);
            Assert.Equal(ConcertId, shown.ObjectId);
        }

        [Fact]
        public void ActivityItemTexts()
        {
            var concert = new ActivityItemViewModel(null, db.ActivitiesRepo.GetActivityById(ConcertId), false, false, new ActivitySearch(db));
            // A one-off event names its day and a paid one reads "платно"; a recurring event names
            // its daily range and a free one reads "свободно".
            Assert.Equal("12 июня 2030", concert.CalendarString);
            Assert.Equal("платно", concert.AvailabilityString);
            Assert.Equal(new[] { Mayak }, concert.Organizers.Select(c => c.Name));
            Assert.Equal(new[] { Romashka }, concert.Sponsors.Select(c => c.Name));

            var exercise = new ActivityItemViewModel(null, db.ActivitiesRepo.GetActivityById(ExerciseId), false, false, new ActivitySearch(db));
            Assert.Equal("ежедневно с 1 июня по 31 августа 2030", exercise.CalendarString);
            Assert.Equal("свободно", exercise.AvailabilityString);
        }

        [Fact]
        public void StartupAdsGoRoundWhateverTheirIndexValues()
        {
            // Visible ads with Index 1, 2, 3 at positions 0, 1, 2, in a data.dat beside the program,
            // which Database reads before the embedded one.
            var records = Records();
            records.Add(new StartupAdRecord { StartupAdId = 2, Index = 2, CompanyId = BankId, Url = "", IsVisible = true });
            records.Add(new StartupAdRecord { StartupAdId = 3, Index = 3, CompanyId = MayakId, Url = "", IsVisible = true });
            var dataFile = DataFiles.WriteBesideProgram(records);
            try {
                var adsDb = new Database(new ListLogger());
                ILastDisplayedStartupAdIndexStorage storage = new DesktopSettings();
                // With last index 3 stored, the next ad wraps round to the first, id 1, then goes
                // 2, 3 and back to 1, as each new view model records the ad it shows.
                storage.SetLastIndex(3);
                // Select is lazy: the four view models are made only when Assert.Equal enumerates
                // them, still inside the try, while data.dat is there.
                var shown = Enumerable.Range(0, 4).Select(i => new StartupAdViewModel(adsDb, storage).Ad.StartupAdId);
                Assert.Equal(new[] { 1, 2, 3, 1 }, shown);
            } finally {
                // The file is removed even on failure, so a later Database reads only the embedded
                // data.
                File.Delete(dataFile);
            }
        }

        [Fact]
        public void ExternalLinksAreWrappedByDestination()
        {
            var wrapper = new ExternalUrlWrapper();
            var escaped = Uri.EscapeDataString("http://site.example/");
            Assert.Equal("http://redirect.example/extlink.php?url=" + escaped + "&src=test", wrapper.WrapExternalUrl("site.example", UrlDestType.Internet, "test"));
            Assert.Equal("http://ads-redirect.example/extlink.php?url=" + escaped + "&src=test", wrapper.WrapExternalUrl("site.example", UrlDestType.Ad, "test"));
            // A LocalNet link is only escaped, with no redirect.
            Assert.Equal(escaped, wrapper.WrapExternalUrl("site.example", UrlDestType.LocalNet, "test"));
            // A host that is not ASCII is turned to its punycode form before escaping.
            Assert.Contains(Uri.EscapeDataString("xn--80aswg.example"), wrapper.WrapExternalUrl("сайт.example", UrlDestType.Internet, "test"));
            // A link with no host gives null.
            Assert.Null(wrapper.WrapExternalUrl("http://", UrlDestType.Internet, "test"));
        }
    }
}
