/*
 * Collects a bike or pedestrian hazard report and submits it. The constructor takes the MapLoc
 * built on the map page and binds the form to it. The camera and library handlers write the chosen
 * photo as Base64 into that same MapLoc. The checkboxes build a comma-separated hazard list in
 * Hazard. OkaySubmitIt checks the fields in a fixed order and stops at the first problem. It then
 * supplies an embedded placeholder photo if none was chosen, builds an Issue and uploads it
 * through App.CConnectManager together with the two picker choices and the hazard list, showing a
 * busy popup while it waits.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;

namespace ValdeVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitReportPageBikePed : ContentPage
    {

        /// <summary>
        /// Replaced in the constructor by the caller's MapLoc, so the photo handlers write into the
        /// object the previous page passed in, and submit reads location and photo from it.
        /// </summary>
        MapLoc mloc = new MapLoc();

        public SubmitReportPageBikePed(MapLoc ml)
        {
            InitializeComponent();

            // Closes the topmost popup, which is left open when this page is opened. A constructor
            // cannot await, so the pop may still be running after the constructor returns.
            PopupNavigation.Instance.PopAsync(true);

            mloc = ml;

            // Lets XAML bindings on this page read the location fields of the passed MapLoc.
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
            // The navigation below needs at least two pages on the stack; with only one, the index
            // is -1 and the lookup throws.
            if (e == null) return;

            // Back to the report page: the map page under this form goes too.
            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            await Navigation.PopAsync();
        }

        async void CameraButton_Clicked(System.Object sender, System.EventArgs e)
        {
            Plugin.Media.Abstractions.MediaFile photo;
            try
            {
                // Any exception shows an alert and ends the handler; a cancelled capture instead
                // returns null and is handled below.
                photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions());
            }
            catch (Exception ex)
            {
                // No camera, or no permission to use it.
                await ((Page)Parent).DisplayAlert("Camera", ex.Message, "OK");
                return;
            }
            if (photo != null)
            {
                // The photo stream is read fully into memory so it can be encoded, and each new
                // photo overwrites the previous Base64 data.
                using (MemoryStream s = new MemoryStream())
                {
                    using (Stream stream = photo.GetStream())
                        stream.CopyTo(s);
                    mloc.imageData64bit = Convert.ToBase64String(s.ToArray());
                }

                // The lambda opens a fresh stream each time the image loads, since the stream used
                // for encoding has already been read to its end and disposed.
                PhotoImage.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });

            }
        }
        /// <summary>
        /// Works like the camera handler, but with a photo picked from the library and without the
        /// alert on an exception. Both handlers write the same field, so the last photo chosen is
        /// the one submitted.
        /// </summary>
        async void LibraryButton_Clicked(System.Object sender, System.EventArgs e)
        {
            var photo = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions());
            if (photo != null)
            {
                using (MemoryStream s = new MemoryStream())
                {
                    using (Stream stream = photo.GetStream())
                        stream.CopyTo(s);
                    mloc.imageData64bit = Convert.ToBase64String(s.ToArray());
                }

                PhotoImage.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });

            }
        }

        /// <summary>
        /// Keeps Hazard in sync with the checkboxes. For example, checking A and then B gives "A,
        /// B". Unchecking B then removes ", B", leaving "A". Unchecking A in "A, B" instead removes
        /// "A" and trims the leading ", ", leaving "B".
        /// </summary>
        void checkbox_CheckChanged(object sender, EventArgs e)
        {
            Plugin.InputKit.Shared.Controls.CheckBox checkBox = (Plugin.InputKit.Shared.Controls.CheckBox)sender;

            if (checkBox.IsChecked)
            {

                // The first item is added without a separator.
                if (string.IsNullOrEmpty(Hazard.Text))
                {
                    Hazard.Text += checkBox.Text;
                    return;
                }

                if (!Hazard.Text.Contains(checkBox.Text))
                {
                    Hazard.Text += ", " + checkBox.Text;
                }
            }
            else
            {
                // Any item after the first was added with ", " in front of it, so it is removed
                // together with that separator.
                if (Hazard.Text.Contains(", " + checkBox.Text))
                {
                    Hazard.Text = Hazard.Text.Replace(", " + checkBox.Text, "");
                    return;
                }

                // Only the first item has no separator in front of it, so its own text is removed
                // here along with the separator that followed it.
                if (Hazard.Text.Contains(checkBox.Text))
                {
                    Hazard.Text = Hazard.Text.Replace(checkBox.Text, "").TrimStart(',', ' ');
                }
            }
        }

        /// <summary>
        /// Each check that fails marks only its own control red and returns, so one tap reports at
        /// most one problem. A placeholder message shows only while its field is empty.
        /// </summary>
        private async void OkaySubmitIt(object sender, EventArgs e)
        {
            //Null check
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
            // An index of -1 means no item has been selected.
            if (HTPicker.SelectedIndex == -1)
            {
                HTPicker.TitleColor = Color.Red;
                return;
            }
            if (PrioPicker.SelectedIndex == -1)
            {
                PrioPicker.TitleColor = Color.Red;
                return;
            }

            //EMAIL VALIDATION
            Regex regex = new Regex(@"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                        @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                        RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            // The pattern runs under a 250 ms limit; if the limit is exceeded, IsMatch throws
            // RegexMatchTimeoutException.
            if (!regex.IsMatch(submitterEmail.Text))
            {
                // The address the user typed is replaced by this message in the field itself.
                submitterEmail.Text = "Email is InValid!";
                submitterEmail.TextColor = Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(submitterAddress.Text))
            {
                // The fallback text is both shown in the field and sent as the address.
                submitterAddress.Text = "Not Supplied";
            }

            //Empty Image
            if (string.IsNullOrEmpty(mloc.imageData64bit))
            {
                // With no photo chosen, the embedded NoImage.jpg resource is encoded instead, so
                // Photo always carries image data.
                Assembly assembly = GetType().GetTypeInfo().Assembly;

                using (Stream stream = assembly.GetManifestResourceStream("ValdeVio.Images.NoImage.jpg"))
                {
                    long length = stream.Length;
                    byte[] arr = new byte[length];
                    stream.Read(arr, 0, (int)length);
                    mloc.imageData64bit = Convert.ToBase64String(arr);
                }
            }

            //CREATE ISSUE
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
            // The busy popup stays up until the server answer arrives.
            try
            {
                await PopupNavigation.Instance.PushAsync(new BusyPopupPage());

                // A null hazard list is sent as an empty string. The picker selections are sent as
                // their display strings.
                string answer = await App.CConnectManager.SubmitIssueWithPhotoDataPedBikeAsync(
                        iss, HTPicker.SelectedItem.ToString(), PrioPicker.SelectedItem.ToString(), Hazard.Text ?? "");

                await PopupNavigation.Instance.PopAsync(true);
                await ((Page)Parent).DisplayAlert("Uploading...", answer, "OK");
                // A new report page is pushed on top of the stack rather than popping back to an
                // earlier one.
                await Navigation.PushAsync(new ReportIssuePage());

            }
            catch (Exception)
            {
                // Pops only if a popup is still open, since the failure may come before the busy
                // popup was shown or after it was closed.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync(true);
                await ((Page)Parent).DisplayAlert("Error In Upload", "Something went wrong. Please try again.", "OK");
            }

        }




    }
}
