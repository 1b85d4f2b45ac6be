/*
 * Checks app start-up and navigation. The main activity must show the main page and subscribe to
 * the "general" topic. Back buttons must land on the right page with the expected stack depth.
 * Every page and popup named in Pages must open on the phone. Make supplies sample models for
 * pages whose constructors need arguments and builds the rest by reflection.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ValdeVio.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainActivityShowsTheMainPageWithTheCountysLinks()
        {
            TestPhone.Home();
            var screen = TestPhone.Do("screen");
            Assert.StartsWith("== MainPage ==", screen);
            Assert.Contains("Pay Property Taxes", screen);
            Assert.Contains("general", Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.SubscribedTopics);
        }
    

        /// <summary>
        /// The eighteen page and popup type names run through EveryPageAndPopupOpensOnThePhone,
        /// each expected to become the screen title.
        /// </summary>
        public static TheoryData<string> Pages => new TheoryData<string>
        {
            "MainPage", "ReportIssuePage", "ReportIssueMapPage", "IssueByTypeMapPage", "IssueByTypeListPage", "CheckStatusPage", "STPIRLoginPage",
            "SubmitReportPage", "SubmitReportPageDSF", "SubmitReportPageBikePed", "SubmitReportPageSyringe", "SubmitSepticReportPage",
            "BusyPopupPage", "AlertPopupPage", "MapPopupPage", "DetailPopupPage", "STPIRPopupPage", "SetJobName",
        };

        static Page Make(string name)
        {
            // Sample arguments shared by the pages that need an issue location or a company.
            var loc = new MapLoc { issueTypeID = 3, issueTypeName = "Pothole" };
            var company = new STPIRCompanyModel { STPIRCompany_ID = 1, Name = "Harbor Septic Pumping" };
            switch (name)
            {
                case "ReportIssueMapPage": return new ReportIssueMapPage(loc);
                case "IssueByTypeMapPage": return new IssueByTypeMapPage("Pothole");
                case "IssueByTypeListPage": return new IssueByTypeListPage("Pothole");
                case "STPIRLoginPage": return new STPIRLoginPage();
                case "SubmitReportPage": return new SubmitReportPage(loc);
                case "SubmitReportPageDSF": return new SubmitReportPageDSF(loc);
                case "SubmitReportPageBikePed": return new SubmitReportPageBikePed(loc);
                case "SubmitReportPageSyringe": return new SubmitReportPageSyringe(loc);
                case "SubmitSepticReportPage": return new SubmitSepticReportPage(new STPIRModel(), company, "");
                case "AlertPopupPage": return new AlertPopupPage(new AlertModel { Title = "Title", Body = "Body", URL = "http://example.com" });
                case "MapPopupPage": return new MapPopupPage(loc);
                case "DetailPopupPage": return new DetailPopupPage(new IssuesList { Status = "Submitted" }, "Pothole");
                case "STPIRPopupPage": return new STPIRPopupPage("job", "Harbor Septic Pumping", "harbor@example.com");
                case "SetJobName": return new ValdeVio.Views.SetJobName(new SavedSTPIRModel(), company);
                // Parameterless pages are found by name in the App assembly under the ValdeVio
                // namespace. SetJobName sits in ValdeVio.Views, so it needs its own case.
                default: return (Page)Activator.CreateInstance(typeof(App).Assembly.GetType("ValdeVio." + name));
            }
        }

        [Theory]
        [InlineData("tap Report Issues", "MainPage", 1)]
        [InlineData("tap Report Issues|select ReportCountyWideIssueTypeList Pothole", "ReportIssuePage", 2)]
        [InlineData("tap Report Issues|select ReportCountyWideIssueTypeList Pothole|map 36.9646 -121.9841|tap Report Issue", "ReportIssuePage", 2)]
        [InlineData("tap View Reported Issues", "MainPage", 1)]
        [InlineData("tap View Reported Issues|pick IssueByTypeList Pothole|tap OnItemTappedViewList|pick IssueByTypeList Weed", "IssueByTypeMapPage", 2)]
        [InlineData("tap Check Issue Status", "MainPage", 1)]
        [InlineData("tap LWH|pick STPIRCompanyList Harbor|type Password harbor2024|tap Log In >>", "MainPage", 1)]
        public void EachBackButtonLeadsToItsPageAndKeepsNoPageTwice(string commands, string page, int pages)
        {
            TestPhone.Home();
            Xamarin.Essentials.Preferences.Set("Last_Login", null);
            // The steps are separated by "|" and the back button is always tapped last. The stack
            // count then shows that going back did not leave a page pushed twice; for example,
            // going back from the report issue page leaves one page.
            var screen = TestPhone.Do(commands.Split('|').Append("tap OnBackButtonClicked").ToArray());
            Assert.StartsWith("== " + page + " ==", screen);
            Assert.Equal(pages, Phone.Run(() => Application.Current.MainPage.Navigation.NavigationStack.Count));
        }

        [Theory]
        [MemberData(nameof(Pages))]
        public void EveryPageAndPopupOpensOnThePhone(string name)
        {
            TestPhone.Home();
            Phone.Run(() =>
            {
                var page = Make(name);
                // Popups are shown through the popup service rather than the navigation stack.
                if (page is PopupPage popup)
                    PopupNavigation.Instance.PushAsync(popup);
                else
                    Application.Current.MainPage.Navigation.PushAsync(page);
            });
            // The dump's first line has the form "== Name ==", so trimming "=" and spaces leaves
            // the page's name.
            Assert.Equal(name, TestPhone.Do("screen").Split('\n')[0].Trim('=', ' '));
            TestPhone.Home();
        }
    }
}
