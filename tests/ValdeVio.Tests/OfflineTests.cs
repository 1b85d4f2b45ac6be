using System;
using System.Linq;
using System.Net.Http;
using MonkeyCache;
using MonkeyCache.FileStore;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ValdeVio.Tests
{
    /// <summary>
    /// Reports made with no network are kept on the device and sent when the network returns.
    /// </summary>
    public class OfflineTests : IDisposable
    {
        public OfflineTests()
        {
            TestPhone.Home();
            // Emptying every listed key makes the key numbering start afresh for each test; the
            // exact key lists asserted below depend on it.
            Barrel.Current.Empty(Barrel.Current.GetKeys().ToArray());
            TestPhone.Do("network off");
        }

        public void Dispose()
        {
            TestPhone.Do("network on");
        }

        /// <summary>
        /// Only active keys count, so a report whose entry has expired no longer shows as kept.
        /// </summary>
        static string[] Kept(string prefix) => Barrel.Current.GetKeys(CacheState.Active).Where(k => k.StartsWith(prefix)).ToArray();

        static Issue NewIssue(string email) => new Issue
        {
            IssueTypeID = 20, Name = "Off Line", Email = email, Phone = "555-0101", Address = "Not Supplied", District = "2",
            Location = "4700 SOQUEL DR", Latitude = 36.9916m, Longitude = -121.9449m, Description = "Kept offline", Photo = Convert.ToBase64String(new byte[] { 9, 9, 9 })
        };

        static STPIRModel NewSepticReport(string company)
        {
            var report = new STPIRModel();
            // Every property of STPIRModel is set by reflection, so each must be a writable
            // string: names containing Image get a small Base64 picture, all others x.
            foreach (var field in typeof(STPIRModel).GetProperties())
                field.SetValue(report, field.Name.Contains("Image") ? Convert.ToBase64String(new byte[] { 1, 2 }) : "x");
            report.PumpingCompany = company;
            return report;
        }

        /// <summary>
        /// Exactly one match is required, which is why each test uses emails of its own; Result
        /// blocks the calling thread until the server answers.
        /// </summary>
        static bool OnServer(string email) => new RestService().GetIssuesListbyEmailDataAsync(email).Result.Count == 1;

        [Fact]
        public void AnIssueFromTheFormIsKeptThenSent()
        {
            var screen = TestPhone.Do("tap Report Issues", "select ReportCountyWideIssueTypeList Pothole", "map 36.9916 -121.9449", "tap Report Issue",
                "type submitterName Off Line", "type submitterEmail form.offline@example.com", "type submitterPhone 555-0101", "type submitterDescription Kept", "tap Submit Report");
            Assert.StartsWith("Uploading...: Unable to upload data.Data saved locally.", Phone.Alerts.Last());
            // The first issue kept under a prefix takes index 0.
            Assert.Equal(new[] { "MYSCCPostData_0" }, Kept("MYSCCPostData"));
            TestPhone.Do("network on");
            Assert.True(TestPhone.Eventually(() => OnServer("form.offline@example.com")));
            Assert.Empty(Kept("MYSCCPostData"));
        }

        [Theory]
        [InlineData("PEDBIKEPostData")]
        [InlineData("SYRINGEPostData")]
        public void KeptIssuesAreNumberedInOrderThenAllSent(string prefix)
        {
            var manager = App.CConnectManager;
            // Both prefixes number the same way: two submissions with the network off are kept as
            // _0 then _1, in the order made.
            foreach (var n in new[] { 1, 2 })
            {
                var issue = NewIssue(prefix + n + "@example.com");
                var answer = prefix == "PEDBIKEPostData" ? manager.SubmitIssueWithPhotoDataPedBikeAsync(issue, "Curb", "High", "Yes").Result : manager.SubmitIssueWithPhotoDataSyringeAsync(issue, "Needle", "No").Result;
                Assert.StartsWith("Unable to upload data.Data saved locally.", answer);
            }
            Assert.Equal(new[] { prefix + "_0", prefix + "_1" }, Kept(prefix));
            TestPhone.Do("network on");
            Assert.True(TestPhone.Eventually(() => OnServer(prefix + "1@example.com") && OnServer(prefix + "2@example.com")));
            Assert.Empty(Kept(prefix));
        }

        [Fact]
        public void AReportKeptAfterAnEarlierOneExpiredOverwritesNoWaitingReport()
        {
            var manager = App.CConnectManager;
            foreach (var email in new[] { "expired@example.com", "waiting@example.com" })
                manager.SubmitIssueWithPhotoDataAsync(NewIssue(email)).Wait();
            // Re-adding entry 0 with an expiry one day in the past marks it expired, which frees
            // its slot while entry 1 still waits.
            Barrel.Current.Add("MYSCCPostData_0", Barrel.Current.Get<Issue>("MYSCCPostData_0"), TimeSpan.FromDays(-1));
            manager.SubmitIssueWithPhotoDataAsync(NewIssue("later@example.com")).Wait();
            // The expired email must be gone and waiting@ must survive beside later@, so the new
            // report may not land on the waiting key.
            Assert.Equal(new[] { "later@example.com", "waiting@example.com" }, Kept("MYSCCPostData").Select(k => Barrel.Current.Get<Issue>(k).Email));
            TestPhone.Do("network on");
            Assert.True(TestPhone.Eventually(() => OnServer("waiting@example.com") && OnServer("later@example.com")));
        }

        [Fact]
        public void ASepticJobIsKeptUnderTheLowestFreeKeyResentUnderItsOwnKeyThenSent()
        {
            var manager = App.CConnectManager;
            manager.SubmitSTPIRWithPhotoDataAsync(NewSepticReport("Offline One")).Wait();
            manager.SubmitSTPIRWithPhotoDataAsync(NewSepticReport("Offline Two")).Wait();
            // Septic jobs are numbered from 1, not 0.
            Assert.Equal(new[] { "STPIRPostDataJobName_1", "STPIRPostDataJobName_2" }, Kept("STPIRPostData"));
            // Passing an existing key overwrites that job in place, so the count stays at two.
            manager.SubmitSTPIRWithPhotoDataAsync(NewSepticReport("Offline One again"), "STPIRPostDataJobName_1").Wait();
            Assert.Equal("Offline One again", Barrel.Current.Get<SavedSTPIRModel>("STPIRPostDataJobName_1").PumpingCompany);
            Assert.Equal(2, Kept("STPIRPostData").Length);
            TestPhone.Do("network on");
            var reports = new HttpClient();
            // The server's report list is read only once the barrel holds no STPIR keys, that is
            // after both jobs were sent.
            Assert.True(TestPhone.Eventually(() => Kept("STPIRPostData").Length == 0));
            var stored = reports.GetStringAsync(TestPhone.Services + "/appservices/api/TalbeLia/STPIRReports").Result;
            Assert.Contains("Offline One again", stored);
            Assert.Contains("Offline Two", stored);
        }
    }
}
