/*
 * Collects a report for a map location (name, email, phone, description, optional address and a
 * photo from the camera or library) and uploads it. The MapLoc passed to the constructor supplies
 * the issue type, location, coordinates and district, and also holds the photo as a Base64 string
 * that both photo handlers write and OkaySubmitIt reads. Submitting validates the fields in order,
 * falls back to an embedded image when no photo was chosen, builds an Issue and sends it through
 * App.CConnectManager while a busy popup is shown. On success the server's answer is shown and
 * ReportIssuePage is pushed.
 */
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
        /// <summary>
        /// Replaced by the constructor argument, so photo data written here lands on the caller's
        /// MapLoc object.
        /// </summary>
        private MapLoc mloc = new MapLoc();

        public SubmitReportPage(MapLoc ml)
        {
            InitializeComponent();
            // Closes the topmost popup without awaiting, so the constructor carries on while it
            // animates away.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);

            mloc = ml;
            // Binding to the same MapLoc lets the XAML show its location fields.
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
            // A null event argument ends the handler without navigating.
            if (e == null)
                return;

            // Back to the report page: the map page under this form goes too.
            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            await Navigation.PopAsync();
        }

        private async void CameraButton_Clicked(object sender, EventArgs e)
        {
            MediaFile photo;
            try
            {
                // Default options are used; any failure to open the camera goes to the catch,
                // which shows the message and keeps any earlier photo.
                photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
            }
            catch (Exception ex)
            {
                // No camera, or no permission to use it.
                await ((Page)this.Parent).DisplayAlert("Camera", ex.Message, "OK");
                return;
            }

            // A null result stores nothing and leaves the previous image and data untouched.
            if (photo != null)
            {
                using (MemoryStream s = new MemoryStream())
                {
                    using (Stream stream = photo.GetStream())
                        stream.CopyTo(s);
                    // The whole photo is buffered and encoded, replacing any earlier photo, so the
                    // last capture or pick is the one submitted.
                    mloc.imageData64bit = System.Convert.ToBase64String(s.ToArray());
                }
                // The factory reopens the photo stream each time the image loads, rather than
                // reusing the consumed one above.
                PhotoImage.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });
            }
        }

        private async void LibraryButton_Clicked(object sender, EventArgs e)
        {
            // Unlike the camera path, exceptions from picking are not caught here.
            var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions());

            if (photo != null)
            {
                using (MemoryStream s = new MemoryStream())
                {
                    using (Stream stream = photo.GetStream())
                        stream.CopyTo(s);
                    mloc.imageData64bit = System.Convert.ToBase64String(s.ToArray());
                }
                PhotoImage.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. An empty field shows the error
        /// as its red placeholder and stays empty, so a second tap stops there again; an invalid
        /// email is replaced by the error text, which fails the format check again.
        /// </summary>
        private async void OkaySubmitIt(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(submitterName.Text))
            {
                submitterName.Placeholder = "Name cannot be empty!";
                submitterName.PlaceholderColor = Xamarin.Forms.Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(submitterEmail.Text))
            {
                submitterEmail.Placeholder = "Email cannot be empty!";
                submitterEmail.PlaceholderColor = Xamarin.Forms.Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(submitterPhone.Text))
            {
                submitterPhone.Placeholder = "Phone cannot be empty!";
                submitterPhone.PlaceholderColor = Xamarin.Forms.Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(submitterDescription.Text))
            {
                submitterDescription.Placeholder = "Description cannot be empty!";
                submitterDescription.PlaceholderColor = Xamarin.Forms.Color.Red;
                return;
            }

            // Runs only once the email is known to be non-empty; matching is case-insensitive and
            // limited to 250 ms.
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
                // The fallback text is written into the field itself and is what the Issue sends.
                submitterAddress.Text = "Not Supplied";
            }

            // With no photo chosen, the embedded NoImage.jpg resource is encoded instead, so Photo
            // is never sent empty.
            if (string.IsNullOrEmpty(mloc.imageData64bit))
            {
                var assembly = typeof(SubmitReportPage).GetTypeInfo().Assembly;
                using (Stream stream = assembly.GetManifestResourceStream("ValdeVio.Images.NoImage.jpg"))
                {
                    // The buffer is sized to the full resource length.
                    Int32 length = Convert.ToInt32(stream.Length);
                    byte[] buffer = new byte[length];
                    stream.Read(buffer, 0, length);
                    mloc.imageData64bit = System.Convert.ToBase64String(buffer);
                }
            }

            // issueTypeID goes through Convert.ToInt32; the rest is copied from the fields and
            // MapLoc as they stand.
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
                Photo = mloc.imageData64bit,
                District = mloc.District
            };

            try
            {
                // The busy popup stays on screen for the whole upload.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new BusyPopupPage(), true);

                // The returned string is shown to the user as the upload result.
                string answer = await App.CConnectManager.SubmitIssueWithPhotoDataAsync(iss);

                // If the upload throws, the catch below pops the busy popup before its alert.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);

                await ((Page)this.Parent).DisplayAlert("Uploading...", answer, "OK");
                // Runs only after the alert is dismissed, opening a fresh report page.
                await Navigation.PushAsync(new ReportIssuePage());
            }

            catch (Exception)
            {
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                await ((Page)this.Parent).DisplayAlert("Error In Upload", "Something went wrong. Please try again.", "OK");
            }
        }
    }
}
