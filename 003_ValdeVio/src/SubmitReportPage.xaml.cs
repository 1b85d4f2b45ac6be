using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitReportPage : ContentPage
    {
        private MapLoc mloc = new MapLoc();

        public SubmitReportPage(MapLoc ml)
        {
            InitializeComponent();
            // Closes the popup that was open when this page was created.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);

            // Picked photos and the default image are written into this same MapLoc. A reused
            // instance carries its photo into later reports.
            mloc = ml;
            BindingContext = ml;
            NavigationPage.SetHasNavigationBar(this, false);
            CameraButton.Clicked += CameraButton_Clicked;
            LibraryButton.Clicked += LibraryButton_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private async void OnBackButtonClicked(object sender, EventArgs e)
        {
            // Returns when no event args are supplied, so only a real tap goes back.
            if (e == null)
                return;

            await Navigation.PushAsync(new ReportIssuePage());
        }

        private async void CameraButton_Clicked(object sender, EventArgs e)
        {
            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());

            if (photo != null)
            {
                using (MemoryStream s = new MemoryStream())
                {
                    // The bytes are copied into memory before encoding, so the upload carries
                    // base64 text rather than a stream. A new photo replaces any earlier one.
                    photo.GetStream().CopyTo(s);
                    photo.GetStream().Dispose();
                    mloc.imageDate64bit = System.Convert.ToBase64String(s.ToArray());
                }
                // The preview opens a fresh stream from the media file each time the image loads,
                // because the stream above was already consumed.
                PhotoImage.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });
            }
        }

        private async void LibraryButton_Clicked(object sender, EventArgs e)
        {
            var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions());

            if (photo != null)
            {
                using (MemoryStream s = new MemoryStream())
                {
                    photo.GetStream().CopyTo(s);
                    photo.GetStream().Dispose();
                    mloc.imageDate64bit = System.Convert.ToBase64String(s.ToArray());
                }
                PhotoImage.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. The error text is written
        /// into the field itself, so that field is no longer empty. A second tap therefore passes
        /// its empty check, and for email the text then fails the format check.
        /// </summary>
        private async void OkaySubmitIt(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(submitterName.Text))
            {
                submitterName.Text = "Name cannot be empty!";
                submitterName.TextColor = Xamarin.Forms.Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(submitterEmail.Text))
            {
                submitterEmail.Text = "Email cannot be empty!";
                submitterEmail.TextColor = Xamarin.Forms.Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(submitterPhone.Text))
            {
                submitterPhone.Text = "Phone cannot be empty!";
                submitterPhone.TextColor = Xamarin.Forms.Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(submitterDescription.Text))
            {
                submitterDescription.Text = "Description cannot be empty!";
                submitterDescription.TextColor = Xamarin.Forms.Color.Red;
                return;
            }

            // The format check runs only after the email is known to be non-empty. The timeout
            // makes a pathological input throw RegexMatchTimeoutException after 250 ms. That throw
            // happens outside the try block below.
            if (!System.Text.RegularExpressions.Regex.IsMatch(submitterEmail.Text,                
                @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
            {
                submitterEmail.Text = "Email is InValid!";
                submitterEmail.TextColor = Xamarin.Forms.Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(submitterAddress.Text))
            {
                // A blank address is sent as "Not Supplied", and the field shows that text
                // afterward.
                submitterAddress.Text = "Not Supplied";
            }

            // With no camera or library photo, the embedded NoImage.jpg is sent instead, so Photo
            // is never empty in the upload.
            if (string.IsNullOrEmpty(mloc.imageDate64bit))
            {
                var assembly = typeof(SubmitReportPage).GetTypeInfo().Assembly;
                using (Stream stream = assembly.GetManifestResourceStream("ValdeVio.Images.NoImage.jpg"))
                {
                    Int32 length = Convert.ToInt32(stream.Length);
                    byte[] buffer = new byte[length];
                    // A single Read call is trusted to fill the whole buffer. The length is cast
                    // to Int32, so a resource over 2 GB would overflow Convert.ToInt32.
                    stream.Read(buffer, 0, length);
                    mloc.imageDate64bit = System.Convert.ToBase64String(buffer);
                }
            }

            Issue iss = new Issue
            {
                IssueTypeID = Convert.ToInt32(mloc.issueTypeID),
                Name = submitterName.Text,
                Email = submitterEmail.Text,
                Phone = submitterPhone.Text,
                Address = submitterAddress.Text,
                Description = submitterDescription.Text,
                Location = mloc.Location,
                Latitude = mloc.Latitude,
                Longitude = mloc.Longitude,
                Photo = mloc.imageDate64bit,
                District = mloc.District
            };

            try
            {
                var bb = new BusyPopupPage();
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(bb, true);

                string answer = await App.CConnectManager.SubmitIssueWithPhotoDataAsync(iss);

                // The busy popup is popped only on success. If the upload throws, it stays pushed
                // while the error alert shows.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);

                // Alerts go through the parent page, which must be a Page or the cast throws.
                await ((Page)this.Parent).DisplayAlert("Uploading...", answer, "OK");
                await Navigation.PushAsync(new ReportIssuePage());
            }

            catch (Exception)
            {
                await ((Page)this.Parent).DisplayAlert("Error In Upload", "Something went wrong. Please try again.", "OK");
            }
        }
    }
}
