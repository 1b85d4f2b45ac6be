/*
 * Shows a picker of issue types and a list of the issues of the chosen type, starting from the
 * type name handed to the constructor. On appearing it loads all types, selects the one whose name
 * matches, fetches that type's issues, turns each photo file name into a full address under the
 * service's upload folder and binds the result. Picking another type repeats the fetch and
 * rewrite, or shows an alert when nothing comes back or the call fails. The type name field links
 * these steps to the back button, which opens a map page for the current type.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueByTypeListPage : ContentPage
    {
        /// <summary>
        /// Compared against IssueType when the page appears, and overwritten by the picker, so the
        /// back button reopens the map for the last type picked.
        /// </summary>
        string selectedIssueTypeOption = "";

        List<IssuesList> ilist = new List<IssuesList>();

        public IssueByTypeListPage(string selectedIssueTypeOptionParam)
        {
            selectedIssueTypeOption = selectedIssueTypeOptionParam;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var issueTypesListPage = await App.CConnectManager.GetIssueTypesListDataAsync();
            IssueByTypeList.ItemsSource = issueTypesListPage;
            // If several types share the same name, the last match decides both the picker
            // selection and the issues fetched.
            for (int x = 0; x < issueTypesListPage.Count; x++)
            {
                if (issueTypesListPage[x].IssueType == selectedIssueTypeOption)
                {
                    IssueByTypeList.SelectedIndex = x;
                    ilist = await App.CConnectManager.GetIssuesByTypeListDataAsync(issueTypesListPage[x].ID.ToString());
                }

            }

          
            // A stored Photo is a bare file name, so "a.jpg" becomes Constants.serviceURL +
            // "TalbeLia_UploadedPhotos/a.jpg". Null or empty values point to missing.png in the
            // same folder instead.
            foreach (IssuesList item in ilist)
            {
                try
                {
                    if (string.IsNullOrEmpty(item.Photo))
                    {
                        item.Photo = Constants.serviceURL +
               "TalbeLia_UploadedPhotos/missing.png";
                    }
                    else
                    {
                        item.Photo = Constants.serviceURL +
               "TalbeLia_UploadedPhotos/" + item.Photo;
                    }
                }
                catch (Exception err)
                {
                    item.Photo = Constants.serviceURL +
              "TalbeLia_UploadedPhotos/missing.png";
                }
            }
            IssuesListbyType.ItemsSource = ilist;
        }

        async void OnBackButtonClicked(object sender, EventArgs e)
        {
            if (e == null) return;
            // The map page under this list gives way to a new one for the type picked here.
            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            // The page two below the top of the stack must exist before it is removed. This page
            // is removed only after the new map page has been pushed.
            await Navigation.PushAsync(new IssueByTypeMapPage(selectedIssueTypeOption));
            Navigation.RemovePage(this);
        }

      

        async void Handle_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedTypePicker = (sender as Picker);
            // SelectedItem is null when the picker has no selection, and returning here keeps the
            // casts below from running on it.
            if (selectedTypePicker.SelectedItem == null)
                return;

            selectedIssueTypeOption = ((IssueTypesList)(selectedTypePicker.SelectedItem)).IssueType;
            try
            {
                ilist = await App.CConnectManager.GetIssuesByTypeListDataAsync(Convert.ToString(((IssueTypesList)(selectedTypePicker.SelectedItem)).ID));
                // On an empty result the previously bound issues stay on screen, and only the
                // alert is shown.
                if (ilist.Count > 0)
                {
                    foreach (IssuesList item in ilist)
                    {
                        if (!string.IsNullOrEmpty(item.Photo))
                        {
                            item.Photo = Constants.serviceURL 
                + "TalbeLia_UploadedPhotos/" + item.Photo;
                        }
                        else
                        {
                            item.Photo = Constants.serviceURL +
               "TalbeLia_UploadedPhotos/missing.png";
                        }
                    }

                    IssuesListbyType.ItemsSource = ilist;



                }
                else
                {
                    await ((Page)Parent).DisplayAlert("No results", "No results found", "OK");
                }
            }
            catch (Exception err)
            {
                // Any failure in the fetch or the photo rewrite shows the same message as an empty
                // result.
                await ((Page)Parent).DisplayAlert("No results", "No results found", "OK");
            }

        }
    }
}
