/*
 * Looks up the issues filed under the email the user types and shows them in a list. Before
 * binding, each issue's photo name is turned into a full URL under the service's uploaded-photos
 * folder. Empty results and any exception show the same alert on the parent page.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckStatusPage : ContentPage
    {
        public CheckStatusPage()
        {
            InitializeComponent();
            // With the navigation bar hidden, OnBackButtonClicked gives the way back to the root
            // page.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        async void OnBackButtonClicked(object sender, EventArgs e)
        {
            if (e == null) { return; }
            await Navigation.PopToRootAsync();
        }

        async void OkaySubmitIt(object sender, EventArgs e)
        {
            try
            {
                List<IssuesList> data_issues = await App.CConnectManager.GetIssuesListbyEmailDataAsync(userEmail.Text);

                if (data_issues.Count > 0)
                {
                    foreach (IssuesList i in data_issues)
                    {
                        if (!string.IsNullOrEmpty(i.Photo))
                        {
                            // For example, a photo "a.jpg" becomes serviceURL +
                            // "TalbeLia_UploadedPhotos/a.jpg"; a null or empty photo uses
                            // missing.png instead.
                            i.Photo = Constants.serviceURL + "TalbeLia_UploadedPhotos/" + i.Photo;
                        } else
                        {
                            i.Photo = Constants.serviceURL + "TalbeLia_UploadedPhotos/missing.png";
                        }

                    }
                    // The list is only replaced when results exist, so an empty search leaves the
                    // earlier list on screen.
                    IssuesListbyEmail.ItemsSource = data_issues;
                } else { await ((Page)Parent).DisplayAlert("No results", "No results found", "OK"); }
            }
            catch (Exception)
            {
                await ((Page)Parent).DisplayAlert("No results", "No results found", "OK");

            }
        }     
    }   

}
