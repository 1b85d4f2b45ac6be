/*
 * Exercises the app's RestService client against the test server started by TestPhone.Start. The
 * tests cover reading lists, submitting an issue and finding it again, reverse geocoding,
 * jurisdiction and sewer lookups, keeping a refused submission in the local cache, and falling
 * back when the server cannot be reached.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MonkeyCache;
using MonkeyCache.FileStore;
using Xunit;

namespace ValdeVio.Tests
{
    /// <summary>
    /// The app's own client against the server stand-in.
    /// </summary>
    public class RestServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own client, created
        /// after TestPhone.Start has run.
        /// </summary>
        readonly RestService rest;

        public RestServiceTests()
        {
            TestPhone.Start();
            rest = new RestService();
        }

        /// <summary>
        /// Builds a complete issue that differs only by e-mail and type, so a test can find its own
        /// submission by e-mail; type 3 is the type the list tests read back.
        /// </summary>
        static Issue NewIssue(string email, int type = 3)
        {
            return new Issue
            {
                IssueTypeID = type, Name = "Rest Test", Email = email, Phone = "555-0100", Address = "Not Supplied", District = "1",
                Location = "2900 PORTOLA DR", Latitude = 36.9646m, Longitude = -121.9841m, Description = "Rest test", Photo = Convert.ToBase64String(new byte[] { 1, 2, 3 })
            };
        }

        [Fact]
        public async Task ListsComeFromTheServer()
        {
            // Checks one entry from each of two lists so the test holds even if the server adds
            // more entries.
            Assert.Contains(await rest.GetIssueTypesListDataAsync(), t => t.ID == 11 && t.IsCountywideJurisdiction);
            Assert.Contains(await rest.GetSTPIRCompanyListAsync(), c => c.Name == "Harbor Septic Pumping");
            // Counts only IDs up to 5, so issues added by other tests do not change the expected
            // count of five.
            Assert.Equal(5, (await rest.GetIssuesByTypeListDataAsync("3")).Count(i => i.ID <= 5));
        }

        [Fact]
        public async Task ASubmittedIssueComesBackInTheListsAsSubmitted()
        {
            Assert.Equal("Successfully completed.", await rest.SubmitIssueWithPhotoDataAsync(NewIssue("rest.list@example.com")));
            // Assert.Single fails if this e-mail was used before, so the address must belong to
            // this test alone.
            var mine = Assert.Single(await rest.GetIssuesListbyEmailDataAsync("rest.list@example.com"));
            Assert.Equal("Submitted", mine.Status);
            // The uploaded base64 photo comes back as a stored name beginning with "issue_" rather
            // than as the data that was sent.
            Assert.Contains(await rest.GetIssuesByTypeListDataAsync("3"), i => i.ID == mine.ID && i.Photo.StartsWith("issue_"));
        }

        [Theory]
        [InlineData("36.974117", "-122.030796", "701 OCEAN ST, SANTA CRUZ, CA, 95060")]
        [InlineData("36.70", "-122.20", "Unable to find address for the specified location.")]
        public async Task ReverseGeocodeFindsTheNearestAddress(string lat, string lng, string address)
        {
            Assert.Equal(address, await rest.GetGISReverseGeoCodeServiceDataAsync(lat, lng));
        }

        [Theory]
        [InlineData("36.9646", "-121.9841", "CountyMaintainedRoad,1")]
        [InlineData("36.9105", "-121.757", "CITY OF WATSONVILLE,4")]
        [InlineData("36.70", "-122.20", "")]
        public async Task JurisdictionIsTheFirstPolygonHoldingThePoint(string lat, string lng, string agencyAndDistrict)
        {
            // The lookup returns agency then district, joined here with a comma; a point in no
            // polygon gives an empty sequence and so an empty string.
            Assert.Equal(agencyAndDistrict, string.Join(",", await rest.GetgisCountyMainRdsDataAsync(lat, lng)));
        }

        [Theory]
        [InlineData("36.978", "-121.985", false)]
        [InlineData("36.974117", "-122.030796", true)]
        public async Task SewerIsReportedOutsideTheSanitationDistricts(string lat, string lng, bool sewer)
        {
            Assert.Equal(sewer, await rest.GetGISSanitationServiceDataAsync(lat, lng));
        }

        [Fact]
        public async Task ARefusedSubmissionIsKeptOnTheDevice()
        {
            // Type 999 makes the server refuse the issue, which sends the client down its
            // save-locally path.
            var answer = await rest.SubmitIssueWithPhotoDataAsync(NewIssue("rest.refused@example.com", type: 999));
            Assert.StartsWith("Unable to upload data.Data saved locally.", answer);
            // Finds the cached copy by key prefix and e-mail, then empties it, so a later run
            // still sees exactly one match.
            var key = Barrel.Current.GetKeys(CacheState.Active).Single(k => k.StartsWith("MYSCCPostData_") && Barrel.Current.Get<Issue>(k).Email == "rest.refused@example.com");
            Barrel.Current.Empty(key);
        }

        [Fact]
        public async Task AnUnreachableServerGivesEmptyListsAndTheDefaultAddress()
        {
            // The URLs are static and shared by all tests, so they are saved here and restored in
            // finally even if an assertion throws.
            var (service, project) = (Constants.serviceURL, Constants.GISGeometryServiceURL);
            // Port 9 on the loopback address is used because nothing is expected to answer there.
            Constants.serviceURL = "http://127.0.0.1:9/appservices/";
            Constants.GISGeometryServiceURL = "http://127.0.0.1:9/project?";
            try
            {
                Assert.Empty(await rest.GetMobilesitesListDataAsync());
                Assert.Equal("Unable to find address for the specified location.", await rest.GetGISReverseGeoCodeServiceDataAsync("36.974117", "-122.030796"));
            }
            finally
            {
                (Constants.serviceURL, Constants.GISGeometryServiceURL) = (service, project);
            }
        }
    }
}
