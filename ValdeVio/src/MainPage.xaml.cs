/*
 * Code-behind for the home page. It hides the navigation bar, fills the link list each time the
 * page appears while a busy popup covers the wait, opens the chosen link in the system browser,
 * and sends the buttons and tapped items on to other pages. The septic button first checks a saved
 * login in Preferences and passes its company id on only while that login is still recent.
 */
using ValdeVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// The popup is pushed before the list request is awaited and is popped only after the
        /// result has been assigned to the list.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await PopupNavigation.Instance.PushAsync(new BusyPopupPage());
            LinkList.ItemsSource = await App.CConnectManager.GetMobilesitesListAsync();
            await PopupNavigation.Instance.PopAsync();
        }

        void OnItemSelectedLinkList(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (MobilesitesList)e.SelectedItem;
            if (item == null)
                return;

            // A null or empty URL shows an alert instead of opening anything.
            if (!string.IsNullOrEmpty(item.URL))
                Launcher.OpenAsync(new Uri(item.URL));
            else
                DisplayAlert("Error", $"The {item.Title} URL is empty. Please contact Lakeview Parish Webmaster.", "OK");
        }

        async void OnSepticButtonClicked(object sender, EventArgs e)
        {
            if (e == null) return; // has been set to null, do not 'process' tapped event

            var loginSTPIRCompanyId = 0;
            // Holds JSON with LoggedInDate and STPIRCompany_ID. The null default means there is no
            // saved login.
            var lastLogin = Preferences.Get("Last_Login", null);
            if (!string.IsNullOrEmpty(lastLogin))
            {
                // Any failure in parsing or reading these fields is swallowed, so the id stays 0.
                try
                {
                    var oLastLogin = JsonConvert.DeserializeObject<JObject>(lastLogin);
                    var loggedInDate = oLastLogin.GetValue("LoggedInDate").ToObject<DateTime>();
                    // For example, a login 90 seconds ago gives 1.5 minutes. Inside the limit its
                    // company id is reused; otherwise the stale entry is cleared so it is not read
                    // again.
                    var mins = (DateTime.Now - loggedInDate).TotalSeconds / 60;
                    if (mins < Constants.MaxMinutesMobileLoginAllowed)
                        loginSTPIRCompanyId = oLastLogin.GetValue("STPIRCompany_ID").ToObject<int>(); 
                    else
                        Preferences.Set("Last_Login", null);

                }
                catch (Exception)
                {
                }
            }
            // Gets 0 when there is no usable recent login.
            await Navigation.PushAsync(new STPIRLoginPage(loginSTPIRCompanyId));
        }

        async void OnItemTappedViewReport(object sender, EventArgs e)
        {
            if (e == null) return; // has been set to null, do not 'process' tapped event
            await Navigation.PushAsync(new IssueByTypeMapPage(""));
        }

        async void OnItemTappedReport(object sender, EventArgs e)
        {
            if (e == null) return; // has been set to null, do not 'process' tapped event

            await Navigation.PushAsync(new ReportIssuePage());
        }

        async void OnItemTappedCheckReport(object sender, EventArgs e)
        {
            if (e == null) return; // has been set to null, do not 'process' tapped event

            await Navigation.PushAsync(new CheckStatusPage());
        }
    }
}
