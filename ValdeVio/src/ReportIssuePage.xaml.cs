/*
 * Fetches issue types each time the page appears, splits them by their countywide flag into two
 * list views, and handles navigation. Picking a type pushes a map page seeded with that type's
 * icon, ID and name, while the report item pushes a type map page with an empty string.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;

namespace ValdeVio
{
    public partial class ReportIssuePage : ContentPage
    {
        public ReportIssuePage()
        {
            InitializeComponent();
            // With the bar hidden, OnBackButtonClicked is the page's own way back.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, so returning from a pushed page reloads and rebinds
            // both lists.
            var IssueTypesListData = await App.CConnectManager.GetReportIssueTypesListDataAsync();

            List <IssueTypesList> CountyIssueTypeList = new List<IssueTypesList>();

            List<IssueTypesList> CountyWideIssueTypeList = new List<IssueTypesList>();

            foreach (var item in IssueTypesListData)
            {

                // Each item lands in exactly one list: flagged items are countywide, all others
                // county-only.
                if (item.IsCountywideJurisdiction)
                {
                    CountyWideIssueTypeList.Add(item);
                }
                else
                {
                    CountyIssueTypeList.Add(item);
                }

            }



            ReportCountyOnlyIssueTypeList.ItemsSource = CountyIssueTypeList;

            ReportCountyWideIssueTypeList.ItemsSource = CountyWideIssueTypeList;

        }

        async void OnBackButtonClicked(object sender, EventArgs e)
        {
            if (e == null)
                return;

            // Back to the main page, the root of the stack.
            await Navigation.PopToRootAsync();

        }


        async void OnItemSelectedIssueTypeList(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            // The cast relies on both list views being bound to IssueTypesList items, as set in
            // OnAppearing.
            MapLoc loc = new MapLoc() { IconFile = ((IssueTypesList)e.SelectedItem).IconFile, issueTypeID = ((IssueTypesList)e.SelectedItem).ID, issueTypeName = ((IssueTypesList)e.SelectedItem).IssueType };

            await Navigation.PushAsync(new ReportIssueMapPage(loc));
        }

        async void OnItemTappedViewReport(object sender, EventArgs e)
        {
            if (e == null)
                return;

            await Navigation.PushAsync(new IssueByTypeMapPage(""));
        }


    }
}
