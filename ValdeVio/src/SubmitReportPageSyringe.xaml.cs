/*
 * Builds and sends a syringe report for one map location. The MapLoc passed to the constructor
 * supplies the location, district and issue type, and is also the page's binding context. The
 * camera and library handlers store the chosen photo on it as base64. OkaySubmitIt validates the
 * form fields and both pickers, and falls back to an embedded placeholder image when no photo was
 * chosen. It then wraps everything in an Issue and uploads it through App.CConnectManager behind a
 * busy popup.
 */
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.IO;
using Plugin.InputKit.Shared.Controls;
using Rg.Plugins.Popup.Services;

namespace ValdeVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SubmitReportPageSyringe : ContentPage
    {

        /// <summary>
        /// Holds the location and issue type read at submit time, plus the base64 photo written by
        /// the photo handlers; the constructor replaces this default with its argument.
        /// </summary>
        MapLoc mloc = new MapLoc();
        public SubmitReportPageSyringe(MapLoc ml)
        {
            InitializeComponent();

            // Closes the top popup as the page is built; the call is not awaited, so construction
            // goes on while it animates away.
            PopupNavigation.Instance.PopAsync(true);

            mloc = ml;
            // Binds the XAML to the same MapLoc object that the handlers read and write.
            BindingContext = ml;
            NavigationPage.SetHasNavigationBar(this, false);

            CameraButton.Clicked += CameraButton_Clicked;
            LibraryButton.Clicked += LibraryButton_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }


        async void OnBackButtonClicked(object sender, EventArgs e)
        {
            // A call with null event args does nothing, so no page is removed.
            if (e == null)
                return;

            // Back to the report page: the map page under this form goes too.
            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            // With the stack [Report, Map, this], removing index Count-2 leaves [Report, this],
            // and this pop returns to Report; the stack must hold at least two pages.
            await Navigation.PopAsync();
        }

        private async void CameraButton_Clicked(object sender, EventArgs e)
        {
            MediaFile photo;
            try
            {
                // The media plugin returns null when the user cancels, which the null check below
                // skips.
                photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
            }
            catch (Exception ex)
            {
                // No camera, or no permission to use it.
                await ((Page)Parent).DisplayAlert("Camera", ex.Message, "OK");
                return;
            }

            if (photo != null)
            {
                // The whole file is copied into memory so it can be base64-encoded at once; a
                // later photo replaces the earlier one on mloc.
                using (MemoryStream memory = new MemoryStream())
                {
                    using (Stream stream = photo.GetStream())
                        stream.CopyTo(memory);
                    mloc.imageData64bit = Convert.ToBase64String(memory.ToArray());
                }

                // The preview opens a fresh stream from the file whenever the image asks for one,
                // since the stream above is already disposed.
                PhotoImage.Source = ImageSource.FromStream(() => { return photo.GetStream(); });
            }
        }

        private async void LibraryButton_Clicked(object sender, EventArgs e)
        {
            // Returns null if the user backs out of the picker, leaving any earlier photo in
            // place.
            MediaFile photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions());

            if (photo != null)
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    using (Stream stream = photo.GetStream())
                        stream.CopyTo(memory);
                    // Same encoding as the camera path, so submit cannot tell the two sources
                    // apart.
                    mloc.imageData64bit = Convert.ToBase64String(memory.ToArray());
                }

                PhotoImage.Source = ImageSource.FromStream(() => { return photo.GetStream(); });
            }
        }

        public async void SSProgmLink_Tapped(object sender, EventArgs e)
        {
            string url = "https://www.health-agency.example/HSAHome/HSADivisions/PublicHealth/SyringeServicesProgram.aspx";

            try
            {
                // Any failure to open the page is caught below and the tap simply does nothing.
                await Xamarin.Essentials.Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                // An unexpected error occured. No browser may be installed on the device.
            }
        }

        public async void KioskLocLink_Tapped(object sender, EventArgs e)
        {
            string url = "https://www.health-agency.example/Portals/7/Pdfs/SSP/Public%20Sharps%20Disposal%20Kiosks.pdf?ver=20210325";

            try
            {
                // Opens the PDF in the system-preferred browser; failures are swallowed as in the
                // link above.
                await Xamarin.Essentials.Browser.OpenAsync(new Uri(url), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                // An unexpected error occured. No browser may be installed on the device.
            }
        }

        async void OkaySubmitIt(object sender, EventArgs e)
        {
            // Checks run in order and stop at the first failure, so each tap marks only one field;
            // an empty entry shows a red placeholder instead of text.
            if (string.IsNullOrEmpty(submitterName.Text))
            {
                submitterName.Placeholder = "Name cannot be empty!";
                submitterName.PlaceholderColor = Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(submitterEmail.Text))
            {
                submitterEmail.Placeholder = "Email cannot be empty!";
                submitterEmail.PlaceholderColor = Color.Red;
                return;
            }
            if (string.IsNullOrEmpty(submitterPhone.Text))
            {
                submitterPhone.Placeholder = "Phone cannot be empty!";
                submitterPhone.PlaceholderColor = Color.Red;
                return;
            }
            if (string.IsNullOrEmpty(submitterDescription.Text))
            {
                submitterDescription.Placeholder = "Description cannot be empty!";
                submitterDescription.PlaceholderColor = Color.Red;
                return;
            }
            // SelectedIndex -1 means nothing is chosen; the picker title turns red.
            if (TrashTypePicker.SelectedIndex == -1)
            {
                TrashTypePicker.TitleColor = Color.Red;
                return;
            }
            if (LitterPickedUpPicker.SelectedIndex == -1)
            {
                LitterPickedUpPicker.TitleColor = Color.Red;
                return;
            }

            // Runs only once the email is non-empty; matching ignores case and times out after 250
            // ms.
            if (!Regex.IsMatch(submitterEmail.Text,
                @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                        RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
            {
                // The entry text itself is replaced by the message, so the user must clear it
                // before retyping.
                submitterEmail.Text = "Email is InValid!";
                submitterEmail.TextColor = Color.Red;
                return;
            }

            // Without a photo, the embedded NoImage resource is sent instead, so Photo is never
            // empty.
            if (string.IsNullOrEmpty(mloc.imageData64bit))
            {
                using (Stream stream = GetType().GetTypeInfo().Assembly.GetManifestResourceStream("ValdeVio.Images.NoImage.jpg"))
                {
                    long length = stream.Length;

                    byte[] imgbyte = new byte[length];

                    stream.Read(imgbyte, 0, (int)length);

                    mloc.imageData64bit = Convert.ToBase64String(imgbyte);

                }
            }

            // IssueTypeID is converted from the MapLoc value, and Address is fixed because the
            // form has no address field.
            Issue iss = new Issue
            {
                IssueTypeID = Convert.ToInt32(mloc.issueTypeID),
                Name = submitterName.Text,
                Email = submitterEmail.Text,
                Phone = submitterPhone.Text,
                Address = "Not Supplied",
                Description = submitterDescription.Text,
                Location = mloc.Location,
                Latitude = mloc.Latitude,
                Longitude = mloc.Longitude,
                Photo = mloc.imageData64bit,
                District = mloc.District
            };


            try
            {
                // The busy popup covers the upload and is popped as soon as the answer arrives,
                // before the alert.
                await PopupNavigation.Instance.PushAsync(new BusyPopupPage(), true);
                // The two picker selections travel as strings beside the Issue; both are non-null
                // because of the index checks above.
                string answer = await App.CConnectManager.SubmitIssueWithPhotoDataSyringeAsync(iss, TrashTypePicker.SelectedItem.ToString(), LitterPickedUpPicker.SelectedItem.ToString());
                await PopupNavigation.Instance.PopAsync(true);
                await ((Page)Parent).DisplayAlert("Uploading...", answer, "OK");
                // After the alert, a new ReportIssuePage is pushed on top of this one rather than
                // popping back.
                await Navigation.PushAsync(new ReportIssuePage());
            }
            catch (Exception ex)
            {
                // The failure can occur before the popup was pushed or after it was popped, so it
                // is popped only when the stack is non-empty.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync(true);
                await ((Page)Parent).DisplayAlert("Error In Upload", "Something went wrong. Please try again.", "OK");
            }
        }


    }
}
