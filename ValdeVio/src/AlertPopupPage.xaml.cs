/*
 * Popup that shows an AlertModel's title, body and link. The link label is hidden when URL is null
 * or empty, and a tap on it opens the URL in the system's preferred browser view. The close
 * handler pops the top popup off the Rg.Plugins.Popup stack.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    /// <summary>
    /// A message with an optional link that opens in the browser.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPopupPage : PopupPage
    {
        readonly AlertModel alert;

        public AlertPopupPage(AlertModel alert)
        {
            this.alert = alert;
            // InitializeComponent creates the named labels, so it must run before they are filled.
            InitializeComponent();
            AlertTitle.Text = alert.Title;
            AlertBody.Text = alert.Body;
            AlertLink.Text = alert.URL;
            AlertLink.IsVisible = !string.IsNullOrEmpty(alert.URL);
        }

        async void OnLinkTapped(object sender, EventArgs e)
        {
            await Browser.OpenAsync(alert.URL, BrowserLaunchMode.SystemPreferred);
        }

        async void OkayCloseIt(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
