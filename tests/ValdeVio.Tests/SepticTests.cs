/*
 * Drives the septic report screens through TestPhone commands and checks what the server stores in
 * the end. The flow goes from company sign-in to filling and validating the report, then
 * submitting it with photos, GPS and a signature. Saved jobs live in the Barrel cache under keys
 * containing "STPIRPostData". The "Last_Login" preference decides whether tapping LWH opens the
 * login page or goes straight to the report. Tests clear that preference or the saved keys first,
 * because both persist between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xunit;

namespace ValdeVio.Tests
{
    public class SepticTests
    {
        /// <summary>
        /// One shared client reads the server's stored reports and uploaded photos directly,
        /// bypassing the app.
        /// </summary>
        static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// Signs in from the main page as a septic company and returns the report it opens.
        /// </summary>
        static string Report(params string[] then)
        {
            // Clearing Last_Login makes LWH open the login page instead of a remembered report;
            // the caller's commands then run after a successful sign-in.
            TestPhone.Home();
            Preferences.Set("Last_Login", null);
            return TestPhone.Do(new[] { "tap LWH", "pick STPIRCompanyList Harbor", "type Password harbor2024", "tap Log In >>" }.Concat(then).ToArray());
        }

        static string[] SavedKeys()
        {
            return Barrel.Current.GetKeys().Where(k => k.Contains("STPIRPostData")).ToArray();
        }

        /// <summary>
        /// Walks through each login failure in turn: no company chosen marks the picker red, then
        /// an empty password gets an inline message, then a wrong password returns to the main page
        /// with an alert.
        /// </summary>
        [Fact]
        public void CompanyLogsInAndALaterTapOpensItsReport()
        {
            TestPhone.Home();
            Preferences.Set("Last_Login", null);
            var screen = TestPhone.Do("tap LWH", "tap Log In >>");
            Assert.Contains("STPIRCompanyList: {Select Company Name} (red)", screen);
            screen = TestPhone.Do("pick STPIRCompanyList Harbor", "tap Log In >>");
            Assert.Contains("Password: <Password cannot be empty!>", screen);
            screen = TestPhone.Do("type Password redwood77", "tap Log In >>");
            Assert.StartsWith("== MainPage ==", screen);
            Assert.Contains("ALERT Password Check: No Match", screen);
            screen = TestPhone.Do("tap LWH", "pick STPIRCompanyList Harbor", "type Password harbor2024", "tap Log In >>");
            Assert.StartsWith("== SubmitSepticReportPage ==", screen);
            Assert.Contains("CompanyNameLabel: Harbor Septic Pumping", screen);
            // After a successful login, Last_Login is kept, so a later tap of LWH skips sign-in
            // and back still leads to the login page.
            TestPhone.Home();
            Assert.Contains("CompanyNameLabel: Harbor Septic Pumping", TestPhone.Do("tap LWH"));
            Assert.StartsWith("== STPIRLoginPage ==", TestPhone.Do("back"));
        }

        [Fact]
        public void ALoginOfACompanyNoLongerListedLeavesTheCompanyToChoose()
        {
            TestPhone.Home();
            // A remembered login whose company ID is not in the server's list is not honoured, so
            // the login page opens.
            Preferences.Set("Last_Login", JsonConvert.SerializeObject(new { STPIRCompany_ID = 99, Name = "Gone Pumping", LoggedInDate = DateTime.Now }));
            Assert.StartsWith("== STPIRLoginPage ==", TestPhone.Do("tap LWH"));
        }

        [Fact]
        public async System.Threading.Tasks.Task ReportWithPhotosAndSignatureReachesTheServer()
        {
            // The same temporary file serves as each photo, so every stored photo can be compared
            // byte for byte against it.
            var photo = Path.GetTempFileName();
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 0xFF, 0xD9 });
            // "photo none" after the four photo taps makes sure later steps add no new image.
            // "position none" before the GPS tap checks that a missing position leaves both
            // coordinates at zero.
            Report("pick WorkCategories Step 5", "photo " + photo, "tap TankCameraButton", "tap TankLibraryButtonTwo",
                "tap LeachPhoto1Button_Tapped", "tap LeachCameraButtonTwo", "photo none", "pick WorkCategories Step 1",
                "pick reasonForPumping Inedible Grease Septic", "type DateInspection 2025-03-04", "type APN 12345678",
                "type BusinessName Taqueria", "type jobStreet 1 Main St", "pick jobCity Felton", "type jobZipCode 95018",
                "type requestorFirstName Ann", "type requestorLastName Lee", "type requestorEmail ann@example.com",
                "pick propertyUsePicker Restaurant", "pick sludgeDisposalLocation Watsonville", "pick septicTankGallonsPumped 1000",
                "pick septicTankSize 1500", "pick condOfTank Acceptable", "position none", "tap TankGPSButton");
            var screen = TestPhone.Do("screen");
            Assert.Contains("TankGPSLat: <0>", screen);
            Assert.Contains("TankGPSLong: <0>", screen);
            // With a position set, the GPS tap fills latitude and longitude. After a successful
            // submit the reason picker returns to its placeholder.
            screen = TestPhone.Do("position 37.05 -122.07", "tap TankGPSButton", "type employeeName Bo", "sign", "tap Submit Report");
            Assert.Contains("ALERT Uploading...: Successfully completed.", screen);
            Assert.Contains("reasonForPumping: {Reason for Pumping}", screen);

            // Picks the latest report with this business name, so earlier runs with the same data
            // do not interfere.
            var report = JArray.Parse(await http.GetStringAsync(TestPhone.Services + "/appservices/api/TalbeLia/STPIRReports"))
                .Last(r => (string)r["businessname"] == "Taqueria");
            // Shows the reformatting done on the way out: a yyyy-MM-dd inspection date arrives as
            // MM-dd-yyyy and "12345678" arrives as "123-456-78".
            Assert.Equal(("Harbor Septic Pumping", "Inedible Grease Septic", "03-04-2025", "123-456-78", "Felton", "37.05", "-122.07", "Bo"),
                ((string)report["pumpingcompany"], (string)report["reasonforpumping"], (string)report["dateinspection"], (string)report["apn"],
                (string)report["jobcity"], (string)report["gpstanklat"], (string)report["gpstanklong"], (string)report["employeename"]));
            var photos = "/appservices/TalbeLia_UploadedPhotos/";
            foreach (var field in new[] { "tankphoto", "tankphototwo", "leachphoto", "leachphototwo" })
                Assert.Equal(File.ReadAllBytes(photo), await http.GetByteArrayAsync(TestPhone.Services + photos + report[field]));
            // Only the first four bytes are compared, enough to show the drawn signature is stored
            // as a PNG.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, (await http.GetByteArrayAsync(TestPhone.Services + photos + report["employeesignatureimage"])).Take(4));
        }

        [Fact]
        public void SavedJobOpensLoadsAndDeletes()
        {
            // Removes earlier saved jobs so the later Single and Empty checks see only this test's
            // key.
            foreach (var key in SavedKeys())
                Barrel.Current.Empty(key);
            var screen = Report("pick reasonForPumping Routine Maintenance", "type jobStreet 5 Elm St", "pick jobCity Aptos", "type jobZipCode 95003",
                "pick jobSiteOwnerPicker Yes", "type propertyOwnerFirstName Ann", "type propertyOwnerLastName Lee", "pick requestorOwnerPicker Yes");
            // Answering Yes to the owner pickers copies the job address into the owner fields and
            // the owner name into the requestor fields.
            Assert.Contains("propertyOwnerStreet: <5 Elm St>", screen);
            Assert.Contains("propertyOwnerCity: <Aptos>", screen);
            Assert.Contains("propertyOwnerZipCode: <95003>", screen);
            Assert.Contains("requestorLastName: <Lee>", screen);
            // An empty job name leaves SetJobName open with an error and saves nothing.
            screen = TestPhone.Do("tap Save Job", "type JobName", "tap Accept Name");
            Assert.StartsWith("== SetJobName ==", screen);
            Assert.Contains("ALERT Error: Please enter a Job Name.", screen);
            screen = TestPhone.Do("type JobName Elm", "tap Accept Name");
            // After saving, the label shows the job name and the saved-job picker lists it.
            Assert.Contains("CompanyNameLabel: Elm", screen);
            Assert.Contains("SavedData: {Open or Delete a Saved Job} of: Elm", screen);
            Assert.Contains("ALERT Save: Data saved locally.", screen);
            Assert.Equal("Elm", Barrel.Current.Get<SavedSTPIRModel>(SavedKeys().Single()).JobName);

            Assert.StartsWith("== STPIRPopupPage ==", TestPhone.Do("pick SavedData Elm"));
            // Cancel on the popup closes it without deleting the job.
            screen = TestPhone.Do("tap Cancel");
            Assert.StartsWith("== SubmitSepticReportPage ==", screen);
            Assert.Single(SavedKeys());
            // Saving again before loading must not add a second key. Loading then restores the
            // picker and text fields.
            screen = TestPhone.Do("tap Save Job", "tap Accept Name", "pick SavedData Elm", "tap Load Data");
            Assert.Contains("reasonForPumping: {Routine Maintenance}", screen);
            Assert.Contains("requestorFirstName: <Ann>", screen);
            Assert.Contains("propertyOwnerZipCode: <95003>", screen);
            // Deleting the only job brings back the company name and hides the saved-job picker,
            // since no jobs are left to list.
            screen = TestPhone.Do("pick SavedData Elm", "tap Delete Data");
            Assert.Contains("ALERT Success: Deleting the data.", screen);
            Assert.Contains("CompanyNameLabel: Harbor Septic Pumping", screen);
            Assert.DoesNotContain("SavedData:", screen);
            Assert.Empty(SavedKeys());
        }

        [Fact]
        public async System.Threading.Tasks.Task OutOfCountyJobIsSentWithTheDateItWasSavedWith()
        {
            Report("pick reasonForPumping Out Of County", "type DateInspection 2025-05-09", "pick sludgeDisposalLocation Watsonville",
                "pick septicTankGallonsPumped 500", "type employeeName Cy", "tap Save Job", "type JobName County", "tap Accept Name");
            TestPhone.Home();
            // A fresh report fills the inspection date with today's date, so the saved date can be
            // told apart once the job is loaded.
            Assert.Contains("DateInspection: [" + DateTime.Today.ToString("MM/dd/yyyy") + "]", TestPhone.Do("tap LWH"));
            var screen = TestPhone.Do("pick SavedData County", "tap Load Data");
            Assert.Contains("DateInspection: [05/09/2025]", screen);
            screen = TestPhone.Do("sign", "tap Submit Report");
            Assert.Contains("ALERT Uploading...: Successfully completed.", screen);

            // Takes the last report without filtering, assuming this submission is the newest on
            // the server.
            var report = JArray.Parse(await http.GetStringAsync(TestPhone.Services + "/appservices/api/TalbeLia/STPIRReports")).Last();
            Assert.Equal(("Out Of County", "05-09-2025", "Cy"), ((string)report["reasonforpumping"], (string)report["dateinspection"], (string)report["employeename"]));
        }

        [Theory]
        [InlineData("Chemical Toilet", "septicTankGallonsPumped signaturePhotoImage", "APN lastPumpedDate TankGPSButton")]
        [InlineData("Out Of County", "septicTankGallonsPumped signaturePhotoImage", "APN BusinessName propertyUsePicker")]
        [InlineData("Inedible Grease Septic", "BusinessName septicTankSize TankGPSButton tankPhotoImage", "lastPumpedDate leachFieldPhotoImage WaterGPSButton")]
        [InlineData("Inedible Grease Sewer", "BusinessName requestorEmail signaturePhotoImage", "septicTankSize TankGPSButton tankPhotoImage")]
        [InlineData("Sale Inspection", "lastPumpedDate propertyOccupiedPicker jobSiteOwnerPicker", "BusinessName requestorOwnerPicker")]
        [InlineData("Routine Maintenance", "lastPumpedDate requestorOwnerPicker septicTankSystemType", "BusinessName reasonForPumpingOther")]
        [InlineData("Other", "reasonForPumpingOther lastPumpedDate", "BusinessName")]
        public void ReasonForPumpingShowsItsSections(string reason, string shown, string hidden)
        {
            // Each field line on the screen dump starts with a newline and two spaces, then an
            // optional "[" or "(" before the name. The pattern matches that start, so a name is
            // found only as a field and not inside another field's value.
            var screen = Report("pick reasonForPumping " + reason);
            foreach (var name in shown.Split(' '))
                Assert.Matches("\n  [[(]?" + name + ": ", screen);
            foreach (var name in hidden.Split(' '))
                Assert.DoesNotMatch("\n  [[(]?" + name + ": ", screen);
        }

        [Theory]
        [InlineData("Step 1 Error: Reason for pumping cannot be empty!")]
        [InlineData("Step 1 Error: Reason for pumping other cannot be empty!", "pick reasonForPumping Other")]
        [InlineData("Step 6 Error: Employee name signature cannot be empty!", "pick reasonForPumping Chemical Toilet", "pick sludgeDisposalLocation Watsonville", "pick septicTankGallonsPumped 500")]
        [InlineData("Step 1 Error: Sludge Disposal Location cannot be empty!", "pick reasonForPumping Out Of County", "pick septicTankGallonsPumped 500")]
        [InlineData("Step 1 Error: Requestor Email is not formatted correctly!", "pick reasonForPumping Inedible Grease Sewer", "type APN 1", "type BusinessName B",
            "type jobStreet S", "pick jobCity Aptos", "type jobZipCode 9", "type requestorFirstName F", "type requestorLastName L", "type requestorEmail bad@")]
        [InlineData("Step 4 Error: Septic Tank GPS Notes cannot be empty!", "pick reasonForPumping Inedible Grease Septic", "type APN 1", "type BusinessName B",
            "type jobStreet S", "pick jobCity Aptos", "type jobZipCode 9", "type requestorFirstName F", "type requestorLastName L", "type requestorEmail a@b.com",
            "pick propertyUsePicker Commercial", "pick sludgeDisposalLocation Watsonville", "pick septicTankGallonsPumped 500", "pick septicTankSize 750", "pick condOfTank Acceptable")]
        [InlineData("Step 1 Error: Last Pumped Date must be like this: 01/01/2023", "pick reasonForPumping Sale Inspection", "type lastPumpedDate 31/31/2023")]
        [InlineData("Step 1 Error: Property Owner First Name cannot be empty!", "pick reasonForPumping System Failure", "type lastPumpedDate 01/15/2024",
            "type APN 1", "type jobStreet S", "pick jobCity Aptos", "type jobZipCode 9")]
        public void SubmitStopsAtTheFirstMissingFieldOfTheReason(string alert, params string[] commands)
        {
            // Submit is appended after the field commands. Validation keeps the page open and
            // raises an alert; only the last alert is compared, with its six-character "ALERT "
            // prefix removed.
            var screen = Report(commands.Append("tap Submit Report").ToArray());
            Assert.StartsWith("== SubmitSepticReportPage ==", screen);
            Assert.Equal(alert, screen.Split('\n').Last(l => l.StartsWith("ALERT ")).Substring(6));
        }

        [Theory]
        [InlineData("12345678", "123-456-78")]
        [InlineData("1234567890", "123-456-78 90")]
        [InlineData("123-456-78", "123-456-78")]
        [InlineData("1234567", "1234567")]
        public void ApnGetsItsDashes(string typed, string sent)
        {
            // Eight digits get dashes after the third and sixth digit, ten digits also get a space
            // before the last two, and an already dashed value is kept. Seven digits are returned
            // unchanged.
            Assert.Equal(sent, SubmitSepticReportPage.GetAPNWithDashes(typed));
        }

        [Theory]
        [InlineData(5, "SubmitSepticReportPage")]
        [InlineData(10070, "SubmitSepticReportPage")]
        [InlineData(10090, "STPIRLoginPage")]
        public void ALoginOpensTheReportForAWeek(int minutesAgo, string page)
        {
            TestPhone.Home();
            // A week is 7 × 24 × 60 = 10080 minutes, so 10070 minutes ago still opens the report
            // while 10090 sends the user back to login.
            Preferences.Set("Last_Login", JsonConvert.SerializeObject(new { STPIRCompany_ID = 2, Name = "Redwood Tank Service", LoggedInDate = DateTime.Now.AddMinutes(-minutesAgo) }));
            var screen = TestPhone.Do("tap LWH");
            Assert.StartsWith("== " + page + " ==", screen);
            // The stored login is cleared exactly when it has expired.
            Assert.Equal(page == "STPIRLoginPage", Preferences.Get("Last_Login", null) == null);
            if (page != "STPIRLoginPage")
                Assert.Contains("CompanyNameLabel: Redwood Tank Service", screen);
        }

        [Fact]
        public void SavedJobsTakeTheLowestFreeKeyAndKeepItWhenSavedAgain()
        {
            foreach (var key in SavedKeys())
                Barrel.Current.Empty(key);
            // Job A takes key _1 and B takes _2. Resaving B as B2 keeps _2, and after A is
            // deleted, C takes the freed _1 rather than _3.
            Report("tap Save Job", "type JobName A", "tap Accept Name");
            TestPhone.Home();
            TestPhone.Do("tap LWH", "tap Save Job", "type JobName B", "tap Accept Name");
            Assert.Equal(new[] { "STPIRPostDataJobName_1", "STPIRPostDataJobName_2" }, SavedKeys());
            TestPhone.Do("tap Save Job", "type JobName B2", "tap Accept Name");
            Assert.Equal("B2", Barrel.Current.Get<SavedSTPIRModel>("STPIRPostDataJobName_2").JobName);
            TestPhone.Do("pick SavedData A", "tap Delete Data", "tap Save Job", "type JobName C", "tap Accept Name");
            Assert.Equal("C", Barrel.Current.Get<SavedSTPIRModel>("STPIRPostDataJobName_1").JobName);
            Assert.Equal(2, SavedKeys().Length);
            // Returns to the main page so the next test does not start on the report.
            TestPhone.Home();
        }
    }
}
