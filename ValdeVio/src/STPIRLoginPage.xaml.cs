/*
 * Loads the company list, checks the password typed for the chosen company against that company's
 * stored password, and opens the septic report page. A nonzero company ID given to the constructor
 * that matches a loaded company makes OnAppearing fill the picker title and password and go
 * straight to the report page behind a busy popup. A successful manual login stores the selected
 * company as JSON under "Last_Login" in preferences before navigating, while a mismatch shows an
 * alert and pushes the main page.
 */
using System;
using System.Collections.Generic;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Plugin.InputKit.Shared.Controls;
using Xamarin.Essentials;

namespace ValdeVio
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class STPIRLoginPage : ContentPage
    {
        /// <summary>
        /// Zero means no preselected company; any other value starts the automatic login once, when
        /// it matches a loaded company.
        /// </summary>
        private int startUpCmId;
        private List<STPIRCompanyModel> scmList = new List<STPIRCompanyModel>();

        public STPIRLoginPage(int startUpCmId = 0)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            this.startUpCmId = startUpCmId;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Reloaded each time the page appears, so the picker shows the current list after
            // returning here.
            scmList = await App.CConnectManager.GetSTPIRCompanyListAsync();

            STPIRCompanyList.ItemsSource = scmList;

            if (startUpCmId != 0 && scmList.Exists(m => m.STPIRCompany_ID == startUpCmId))
            {
                STPIRCompanyModel cm = scmList.Find(m => m.STPIRCompany_ID == startUpCmId);
                // Used once, so coming back to this page leaves the company to choose.
                startUpCmId = 0;

                STPIRCompanyList.Title = cm.Name;
                Password.Text = cm.Password;

                // The busy popup is pushed before and popped after the page push, covering the
                // report page's construction.
                await PopupNavigation.Instance.PushAsync(new BusyPopupPage(), true);
                await Navigation.PushAsync(new SubmitSepticReportPage(new STPIRModel(), cm, ""));
                await PopupNavigation.Instance.PopAsync();
            }
        }
        async void OkaySubmitIt(System.Object sender, System.EventArgs e)
        {
            if (STPIRCompanyList.SelectedIndex == -1)
            {
                STPIRCompanyList.TitleColor = Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(Password.Text))
            {
                Password.Text = "Password cannot be empty!";
                Password.TextColor = Color.Red;
                return;
            }

            // String Equals here is ordinal, so letter case must match exactly.
            if (!((STPIRCompanyModel)STPIRCompanyList.SelectedItem).Password.Equals(Password.Text))
            {
                await ((Page)this.Parent).DisplayAlert("Password Check", "No Match", "OK");
                await Navigation.PushAsync(new MainPage());
            }
            else
            {
                // Invoked with null event args, the handler neither saves the login nor navigates.
                if (e == null) return;
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(new LoggedInCompanyModel((STPIRCompanyModel)STPIRCompanyList.SelectedItem));
                Preferences.Set("Last_Login", json);

                await Navigation.PushAsync(new SubmitSepticReportPage(new STPIRModel(), (STPIRCompanyModel)STPIRCompanyList.SelectedItem, ""));
            }
        }
        async void OnBackButtonClicked(System.Object sender, System.EventArgs e)
        {
            if (e == null) return;
            await Navigation.PopToRootAsync();
        }
    }
}
