/*
 * Covers the main page's link list, issues of one type shown as map pins and as a list, and the
 * status search by e-mail. Expected values come from the same RestService the app uses, or from
 * images embedded in the app. Outcomes are read from the screen dump, from Phone.Alerts, or from
 * map graphics read in Phone.Run.
 */
using System.IO;
using System.Linq;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using Launcher;
using Xamarin.Forms.Platform.Android;
using Xunit;
using MapView = Esri.ArcGISRuntime.Xamarin.Forms.MapView;

namespace ValdeVio.Tests
{
    /// <summary>
    /// The main page's links, reported issues on the map and as a list, and status by e-mail.
    /// </summary>
    public class ViewIssuesTests
    {
        [Fact]
        public void ALinkOpensInTheBrowserAndOneWithoutAddressShowsAnAlert()
        {
            TestPhone.Home();
            TestPhone.Do("select LinkList Library");
            Assert.Equal("https://library.county.example/catalog", Xamarin.Essentials.Launcher.Opened.Last().ToString());
            TestPhone.Do("select LinkList Emergency");
            // A link without an address opens nothing and raises an alert instead.
            Assert.Contains("URL is empty", Phone.Alerts.Last());
        }

        [Fact]
        public void PinsShowEachIssueOfATypeAndATappedPinOpensItsDetail()
        {
            TestPhone.Home();
            var screen = TestPhone.Do("tap View Reported Issues", "pick IssueByTypeList Pothole");
            // The pin count must equal the number of issues the service returns for type 3.
            Assert.Contains("pins: " + new RestService().GetIssuesByTypeListDataAsync("3").Result.Count, screen);
            // A map tap at an issue's coordinates opens that issue's detail popup.
            screen = TestPhone.Do("map 36.9474 -121.7801");
            Assert.StartsWith("== DetailPopupPage ==", screen);
            Assert.Contains("Resolved", screen);
            Assert.Contains("TalbeLia_UploadedPhotos/seed_issue_4.png", screen);
            screen = TestPhone.Do("tap Close", "tap OnItemTappedViewList");
            Assert.Contains("{Pothole}", screen);
            // A list row shows the photo path, submission date and status, separated by " | ".
            Assert.Contains("TalbeLia_UploadedPhotos/missing.png | Submission Date: | 2024-04-02 07:55 | Status: | In Progress", screen);
            Assert.StartsWith("== IssueByTypeListPage ==", TestPhone.Do("back", "tap OnItemTappedViewList"));
            TestPhone.Do("pick IssueByTypeList Weed");
            // A type with no issues gives an alert.
            Assert.Equal("No results: No results found", Phone.Alerts.Last());
            Assert.Contains("IssueByTypeMapPage", TestPhone.Do("tap OnBackButtonClicked").Split('\n')[0]);
        }

        [Fact]
        public void EachPinsImageFollowsItsIssuesStatus()
        {
            TestPhone.Home();
            TestPhone.Do("tap View Reported Issues", "pick IssueByTypeList Pothole");
            // Builds a lookup from latitude to pin images; a lookup is used because several pins
            // may share a latitude.
            var pins = Phone.Run(() => ((MapView)Screen.Find("MyMapView")).GraphicsOverlays.Single().Graphics
                .ToLookup(g => ((MapPoint)g.Geometry).Y, g => ((PictureMarkerSymbol)g.Symbol).Image));
            // Reads an embedded dot image so its bytes can be compared with the pin symbols.
            byte[] Dot(string name)
            {
                using (var stream = typeof(App).Assembly.GetManifestResourceStream("ValdeVio.Images." + name))
                using (var bytes = new MemoryStream())
                {
                    stream.CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
            var issues = new RestService().GetIssuesByTypeListDataAsync("3").Result.Where(i => i.ID <= 5);
            var expected = new System.Collections.Generic.Dictionary<string, string> { ["Submitted"] = "red-dot.png", ["Received"] = "orange-dot.png", ["In Progress"] = "yellow-dot.png", ["Resolved"] = "green-dot.png", ["Closed"] = "ltblue-dot.png" };
            foreach (var issue in issues)
                Assert.Contains(Dot(expected[issue.Status]), pins[(double)issue.Latitude]);
        }

        [Fact]
        public void StatusByEmailListsThatEmailsIssues()
        {
            TestPhone.Home();
            var screen = TestPhone.Do("tap Check Issue Status", "type userEmail pat.rivera@example.com", "tap Search by Email");
            Assert.Contains("seed_issue_1.png | Submission Date: | 2024-05-02 09:14 | Status: | Submitted", screen);
            // An address with no issues gives a "No results" alert rather than an empty list.
            TestPhone.Do("type userEmail nobody@example.com", "tap Search by Email");
            Assert.Equal("No results: No results found", Phone.Alerts.Last());
        }
    }
}
