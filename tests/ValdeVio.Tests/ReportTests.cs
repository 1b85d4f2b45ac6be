using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace ValdeVio.Tests
{
    public class ReportTests
    {
        static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// Points are written as latitude then longitude, separated by a space, the form that both
        /// the map command and the tests' own parsing of the two halves take.
        /// </summary>
        const string Road = "36.9646 -121.9841", Aptos = "36.968 -121.898", SantaCruz = "36.974117 -122.030796";
        const string Fill = "type submitterName Ann|type submitterEmail ann@example.org|type submitterPhone 555";

        /// <summary>
        /// Chooses the type on the report page, taps the map at the point, then runs the commands
        /// (separated by "|"); returns the screen they leave.
        /// </summary>
        static string Report(string type, string point, string then)
        {
            TestPhone.Home();
            // Drainage, Weed and Dead Deer sit on the county-only list; every other type is on the
            // county-wide one.
            var list = type == "Drainage" || type == "Weed" || type == "Dead Deer" ? "ReportCountyOnlyIssueTypeList" : "ReportCountyWideIssueTypeList";
            var commands = new[] { "tap Report Issues", $"select {list} {type}", "map " + point };
            // RemoveEmptyEntries lets then be empty or carry stray separators. For example,
            // Report("Weed", Aptos, "screen") runs tap Report Issues, select
            // ReportCountyOnlyIssueTypeList Weed, map 36.968 -121.898, then screen.
            return TestPhone.Do(commands.Concat(then.Split('|', StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        [Fact]
        public void ReportPageSplitsTheTypesAndItsViewButtonOpensTheIssuesMap()
        {
            TestPhone.Home();
            var page = TestPhone.Do("tap Report Issues");
            // The printout is cut where the county-only list begins: county-wide types come before
            // that name, county-only ones after it.
            var split = page.IndexOf("ReportCountyOnlyIssueTypeList");
            Assert.Contains("Syringe Litter", page.Substring(0, split));
            Assert.DoesNotContain("Weed Abatement", page.Substring(0, split));
            Assert.Contains("Weed Abatement", page.Substring(split));
            Assert.DoesNotContain("Pothole", page.Substring(split));
            Assert.StartsWith("== IssueByTypeMapPage ==", TestPhone.Do("tap OnItemTappedViewReport"));
        }

        [Fact]
        public void ReportMapTellsOfLocationUseStartsAtThePhoneAndOffersTheTappedPlace()
        {
            TestPhone.Home();
            // The position is removed once the map is open, so the centre shown can only be the
            // one taken when the page opened.
            var map = TestPhone.Do("position 37.035 -122.0575", "tap Report Issues", "select ReportCountyWideIssueTypeList Road Debris", "position none");
            Assert.StartsWith("== ReportIssueMapPage ==", map);
            Assert.Contains("ALERT Location Data Use", map);
            Assert.Contains("centre 37.03500,-122.05750", map);
            var popup = TestPhone.Do("map 37.035 -122.0575");
            Assert.StartsWith("== MapPopupPage ==\n  Road Debris\n  6200 GRAHAM HILL RD", popup);
            Assert.StartsWith("== SubmitReportPage ==", TestPhone.Do("tap Report Issue"));
        }

        [Theory]
        [InlineData("Pothole", Road, "Camera", "", "Deep hole")]
        [InlineData("Drainage", Aptos, "none", "pick ARMPicker Yes|pick AFPicker No|pick AOIPicker Yes", "Deep hole----------Maintenance:Yes, Failure:No, Ongoing:Yes")]
        [InlineData("Bike", Road, "Library", "pick HTPicker Pedestrian|pick PrioPicker Urgent|check Lighting problem|check Pavement cracks", "Deep hole -------- HType:Pedestrian, Priority:Urgent, Hazard:Lighting problem, Pavement cracks")]
        [InlineData("Bike", Road, "Library", "pick HTPicker Bike|pick PrioPicker Minor", "HType:Bike, Priority:Minor, Hazard:")]
        [InlineData("Syringe", SantaCruz, "Camera", "pick TrashTypePicker Sharps|pick LitterPickedUpPicker Yes", "Deep hole -------- Trash Type:Sharps Container, Litter Disposed by Reporter:Yes")]
        public async Task AReportSentFromEachFormReachesTheServerWithItsFieldsAndPhoto(string type, string point, string photo, string answers, string description)
        {
            // A small file named photo.jpg is the picture the device offers; when no photo is
            // taken, the server must hold the app's embedded NoImage.jpg instead.
            Directory.CreateDirectory(TestPhone.Root);
            var path = Path.Combine(TestPhone.Root, "photo.jpg");
            var bytes = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 0xFF, 0xD9 };
            File.WriteAllBytes(path, bytes);
            if (photo == "none")
                bytes = ReadAll(typeof(App).Assembly.GetManifestResourceStream("ValdeVio.Images.NoImage.jpg"));
            // A fresh email per run makes the server's IssuesByUser answer hold only this report,
            // which Single requires.
            var email = $"r{Guid.NewGuid():N}@example.org";
            // With a photo, the device is given the file, the Camera or Library button is tapped,
            // and photo none clears it again before submitting.
            var screen = Report(type, point, $"tap Report Issue|{Fill.Replace("ann@example.org", email)}|type submitterDescription Deep hole|{answers}"
                + (photo == "none" ? "|photo none" : $"|photo {path}|tap {photo}|photo none") + "|tap Submit Report");
            Assert.Contains("ALERT Uploading...: Successfully completed.", screen);
            Assert.StartsWith("== ReportIssuePage ==", screen);

            var issue = JsonDocument.Parse(await Http.GetStringAsync($"{TestPhone.Services}/appservices/api/TalbeLia/IssuesByUser/{email}")).RootElement.EnumerateArray().Single();
            Assert.StartsWith(type, issue.GetProperty("IssueType").GetString());
            Assert.Contains(description, issue.GetProperty("Description").GetString());
            // The coordinates must come back exactly as typed, parsed from the two halves of
            // point.
            Assert.Equal(double.Parse(point.Split(' ')[0]), issue.GetProperty("Latitude").GetDouble());
            Assert.Equal(double.Parse(point.Split(' ')[1]), issue.GetProperty("Longitude").GetDouble());
            Assert.False(string.IsNullOrEmpty(issue.GetProperty("Location").GetString()));
            // The Photo field names the uploaded file, whose bytes must equal what the device
            // supplied.
            Assert.Equal(bytes, await Http.GetByteArrayAsync($"{TestPhone.Services}/appservices/TalbeLia_UploadedPhotos/{issue.GetProperty("Photo").GetString()}"));
        }

        static byte[] ReadAll(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        [Fact]
        public void SearchMovesTheReportMapToTheGeocodersFirstMatch()
        {
            TestPhone.Home();
            var map = TestPhone.Do("tap Report Issues", "select ReportCountyWideIssueTypeList Pothole");
            // An empty search leaves the map centre where it was; typing an address moves it to
            // the geocoder's first match.
            Assert.Equal(Centre(map), Centre(TestPhone.Do("enter MySearchBar")));
            Assert.Contains("centre 36.97430,-122.03050", TestPhone.Do("type MySearchBar 701 Ocean", "enter MySearchBar"));
        }

        /// <summary>
        /// Takes the first printed line that mentions centre; First throws if the screen has none.
        /// </summary>
        static string Centre(string screen) => screen.Split('\n').First(line => line.Contains("centre"));

        [Theory]
        [InlineData("Pothole", "36.70 -122.20", "screen", "AlertTitle: Invalid Selection")] // outside the county
        [InlineData("Pothole", "36.9105 -121.757", "tap AlertLink", "City of Watsonville|OPENED http://cityofwatsonville.org")] // a road type in a city
        [InlineData("Pothole", "37.015 -122.012", "screen", "county maintained roads/areas only")] // a road type on another agency's road
        [InlineData("Dead Deer", Road, "screen", "== MapPopupPage")] // an unincorporated-only road type on a county road
        [InlineData("Sewer Spill", "36.978 -121.985", "screen", "== MapPopupPage")] // inside a sanitation district
        [InlineData("Sewer Spill", SantaCruz, "screen", "AlertLink: http://www.cityofsantacruz.com")] // a city outside the districts
        [InlineData("Sewer Spill", "36.975 -121.953", "screen", "== MapPopupPage")] // Capitola: no district lookup
        [InlineData("Weed", Aptos, "screen", "== MapPopupPage")] // an unincorporated-only type in the county
        [InlineData("Weed", "37.051 -122.015", "screen", "City of Scotts Valley")] // ... in a city
        [InlineData("Graffiti", SantaCruz, "back", "AlertTitle: City of Santa Cruz")] // the city's own page under the form popup
        public void TheTappedPlaceIsJudgedByItsAgencyAndTheType(string type, string point, string then, string expected)
        {
            // Every part of expected, split at |, must appear on the resulting screen. For
            // instance, the Watsonville row needs both the city name and the address opened after
            // tapping AlertLink.
            var screen = Report(type, point, then);
            foreach (var part in expected.Split('|'))
                Assert.Contains(part, screen);
        }

        [Theory]
        [InlineData("Pothole", Road, "type submitterEmail a@example.org|type submitterPhone 5|type submitterDescription d", "submitterName: <> (Name cannot be empty!) (red)")]
        [InlineData("Drainage", Aptos, "type submitterEmail a@example.org|type submitterPhone 5|pick ARMPicker Yes|pick AFPicker No|pick AOIPicker Yes|type submitterDescription d", "submitterName: <> (Name cannot be empty!) (red)")]
        [InlineData("Bike", Road, "type submitterEmail a@example.org|type submitterPhone 5|type submitterDescription d|pick HTPicker Bike|pick PrioPicker Minor", "submitterName: <> (Name cannot be empty!) (red)")]
        [InlineData("Pothole", Road, Fill + "|type submitterEmail ann@|type submitterDescription d", "submitterEmail: <Email is InValid!>")]
        [InlineData("Drainage", Aptos, Fill, "ARMPicker: {Area Require Maintenance?} (red)")]
        [InlineData("Bike", Road, Fill + "|type submitterDescription d|pick HTPicker Bike", "PrioPicker: {Select Priority} (red)")]
        [InlineData("Syringe", SantaCruz, Fill + "|pick TrashTypePicker Sharps|pick LitterPickedUpPicker No|tap Syringe Services Program|tap Disposal Kiosk Locations",
            "submitterDescription: <> (Description cannot be empty!) (red)|OPENED https://www.health-agency.example/HSAHome/|OPENED https://www.health-agency.example/Portals/7/")]
        public void EachFormStopsAtItsFirstUnmetCheck(string type, string point, string fill, string expected)
        {
            // Submit is tapped twice, and neither tap may start an upload; the screen must then
            // show the first unmet check.
            var screen = Report(type, point, "tap Report Issue|" + fill + "|tap Submit Report|tap Submit Report");
            Assert.DoesNotContain("ALERT Uploading", screen);
            // The syringe row also taps both help links, so the two addresses opened must appear
            // beside the description error.
            foreach (var part in expected.Split('|'))
                Assert.Contains(part, screen);
        }
    }
}
