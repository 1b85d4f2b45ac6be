/*
 * Popup bound to one IssuesList, with the type label passed in separately and the photo loaded
 * from the server's upload folder; closing pops the top popup.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    /// <summary>
    /// One reported issue: its type, status, date, place and photo.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPopupPage : PopupPage
    {
        public DetailPopupPage(IssuesList issue, string issueType)
        {
            InitializeComponent();
            BindingContext = issue;
            IssueTypeLabel.Text = issueType;
            // For example, Photo "a.jpg" gives serviceURL + "TalbeLia_UploadedPhotos/a.jpg", and a
            // null or empty Photo gives missing.png from the same folder.
            PhotoImage.Source = Constants.serviceURL + "TalbeLia_UploadedPhotos/" + (string.IsNullOrEmpty(issue.Photo) ? "missing.png" : issue.Photo);
        }

        async void OkayCloseIt(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
