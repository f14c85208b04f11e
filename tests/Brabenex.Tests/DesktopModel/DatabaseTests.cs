/*
 * Checks that a Database built with just a ListLogger holds the sample city that
 * SampleCity.Records describes, with its records linked into objects. One test writes an extra
 * data file beside the program and checks that a newly built Database loads it. Another keeps the
 * shipped data file byte-equal to a fresh snapshot of those records.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Brabenex.Desktop.Data;
using Brabenex.Desktop.Model;
using Brabenex.Desktop.Model.Entities;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data.Repositories;
using Brabenex.Tests.Data;
using Xunit;
using static Brabenex.Tests.DesktopModel.SampleCity;

namespace Brabenex.Tests.DesktopModel
{
    public class DatabaseTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own Database; in
        /// LoadsAnAddressWithNoStreet this one is built before the extra file exists.
        /// </summary>
        private readonly Database db = new Database(new ListLogger());

        [Fact]
        public void LinksTheShippedCity()
        {
            Assert.Equal(LastUpdated, db.LastUpdated);
            // The order is streets, roads, addresses, companies, rubrics, map objects, activities,
            // stops, and each count matches SampleCity's records; for example there are five
            // RubricRecord entries but only three rubric categories.
            Assert.Equal(new[] { 3, 5, 4, 4, 5, 6, 4, 3 }, new[] { db.Streets.Count, db.Roads.Count, db.Addresses.Count, db.Companies.Count, db.Rubrics.Count, db.MapObjects.Count, db.Activities.Count, db.PTStops.Count });
            // The records list these north to south; Lenina1 and TradeCentre both sit at north 35
            // and keep their list order.
            Assert.Equal(new[] { Sovetskaya10BuildingId, ShedId, Lenina1BuildingId, TradeCentreId, CultureHouseId }, db.Buildings.Select(b => b.BuildingId));
            // The address text is the street name, a comma and the house number.
            Assert.Equal(Lenina + ", 3", ((IMapDataRepository)db).GetBuilding(TradeCentreId).Address.Value);

            var romashka = (Company)db.CompaniesRepo.GetCompanyById(RomashkaId);
            Assert.Equal(TradeCentre, romashka.Offices.Single().CertainBuilding.Name);
            // Rubrics follow CompanyRubricRecord.Index 1 then 2; contacts follow contact ids 1 to
            // 3.
            Assert.Equal(new[] { "Кафе", "Рестораны" }, romashka.CompanyRubrics.Select(r => r.Rubric.Name));
            Assert.Equal(new[] { ContactType.Phone, ContactType.Email, ContactType.Website }, romashka.Contacts.Select(c => c.ContactType).ToArray());
            // Zdorovye has offices 2 and 3, neither tied to a certain building.
            Assert.Equal(2, db.CompaniesRepo.GetCompanyById(ZdorovyeId).Offices.Count());

            var route = db.PTRoutes.Single();
            Assert.Equal(new[] { StopLenina, StopStore, StopEmbankment }, route.RouteStops.Select(rs => rs.Stop.Name));
            // Joins the first and last stop names with an en dash.
            Assert.Equal(StopLenina + " – " + StopEmbankment, route.Name);
            // Segments in Index order: the west Lenina road, then Sovetskaya; the east Lenina road
            // is not part of the route.
            Assert.Equal(new[] { LeninaWestRoadId, SovetskayaRoadId }, route.RouteSegments.Select(s => ((IMapObject)s.Road).MapObjectId));

            var concertPlace = (ActivityPlace)db.ActivitiesRepo.GetActivityById(ConcertId).Places.Single();
            // Same, not Equal: map ad 2 must point at the very ActivityPlace object the concert
            // holds.
            Assert.Same(concertPlace, db.MapAds.Single(ad => ad.ActivityPlace != null).ActivityPlace);
            Assert.NotNull(concertPlace.MapAd);
            Assert.Equal(RomashkaId, db.GetVisibleStartupAdsOrderedByIndex().Single().CompanyId);
        }

        [Fact]
        public void LoadsAnAddressWithNoStreet()
        {
            var records = Records();
            // Id 5 is one past the last sample address, and StreetId stays unset, so the value is
            // the house number alone.
            records.Add(new AddressRecord { AddressId = Naberezhnaya2Id + 1, HouseNo = "7" });
            var dataFile = DataFiles.WriteBesideProgram(records);
            try {
                // Built after the file is written, so it sees the extra record, which the field db
                // does not.
                var loaded = new Database(new ListLogger());
                Assert.Equal("7", loaded.Addresses.Single(a => a.Street == null).Value);
            } finally {
                // Deleted in finally, so a failed assertion does not leave the file in place for
                // later Database instances.
                File.Delete(dataFile);
            }
        }

        /// <summary>
        /// The shipped Brabenex.Desktop.Model/data.dat is what SampleCity writes.
        /// BRABENEX_WRITE_DATA=1 dotnet test Brabenex.sln --filter WriteShippedData writes it again;
        /// the next build embeds it.
        /// </summary>
        [Fact]
        public void WriteShippedData()
        {
            var written = DataFiles.Snapshot(Records()).ToArray();
            // Only when the variable is "1" is the shipped file overwritten; otherwise the test
            // fails as soon as Records() stops matching the shipped bytes.
            if (Environment.GetEnvironmentVariable("BRABENEX_WRITE_DATA") == "1")
                File.WriteAllBytes(ShippedDataPath(), written);
            Assert.Equal(written, File.ReadAllBytes(ShippedDataPath()));
        }

        private static string ShippedDataPath([CallerFilePath] string source = "")
        {
            // CallerFilePath supplies this source file's path at compile time. Three ".." steps
            // climb from DesktopModel through Brabenex.Tests and tests to the folder holding
            // Brabenex.Desktop.Model. The source tree must therefore exist where the test runs.
            return Path.Combine(Path.GetDirectoryName(source), "..", "..", "..", "Brabenex.Desktop.Model", "data.dat");
        }
    }
}
