using System;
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
    

        public static TheoryData<string> Pages => new TheoryData<string>
        {
            "MainPage", "ReportIssuePage", "ReportIssueMapPage", "IssueByTypeMapPage", "IssueByTypeListPage", "CheckStatusPage", "STPIRLoginPage",
            "SubmitReportPage", "SubmitReportPageDSF", "SubmitReportPageBikePed", "SubmitReportPageSyringe", "SubmitSepticReportPage",
            "BusyPopupPage", "AlertPopupPage", "MapPopupPage", "DetailPopupPage", "STPIRPopupPage", "SetJobName",
        };

        static Page Make(string name)
        {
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
                default: return (Page)Activator.CreateInstance(typeof(App).Assembly.GetType("ValdeVio." + name));
            }
        }

        [Theory]
        [MemberData(nameof(Pages))]
        public void EveryPageAndPopupOpensOnThePhone(string name)
        {
            TestPhone.Home();
            Phone.Run(() =>
            {
                var page = Make(name);
                if (page is PopupPage popup)
                    PopupNavigation.Instance.PushAsync(popup);
                else
                    Application.Current.MainPage.Navigation.PushAsync(page);
            });
            Assert.Equal(name, TestPhone.Do("screen").Split('\n')[0].Trim('=', ' '));
            TestPhone.Home();
        }
    }
}
