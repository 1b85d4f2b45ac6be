/*
 * Collects a problem report for a map location that was passed in, validates the form, and uploads
 * it as an Issue. The MapLoc given to the constructor is shared state: both photo handlers write a
 * base64 image into it, and OkaySubmitIt reads that image along with its location fields.
 * OkaySubmitIt checks the fields in a fixed order, stops at the first failure, fills in defaults,
 * and shows a busy popup while the upload runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ValdeVio.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitReportPageDSF : ContentPage
    {
        /// <summary>
        /// Replaced by the constructor argument. The photo handlers store the chosen image here,
        /// and the submit handler reads it back.
        /// </summary>
        MapLoc mloc = new MapLoc();
        public SubmitReportPageDSF(MapLoc ml)
        {
            InitializeComponent();
            // Closes the topmost popup without awaiting it, so the page is built while that popup
            // closes.
            PopupNavigation.Instance.PopAsync(true);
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

        async void OnBackButtonClicked(object sender, EventArgs e)
        {
            
            // A call with null event args does nothing. Otherwise the stack must hold at least two
            // pages for the removal below.
            if(e == null)
            {
                return;
            }

            // Back to the report page: the map page under this form goes too.
            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            await Navigation.PopAsync();
        }


        async void CameraButton_Clicked(object sender, EventArgs e)
        {
            MediaFile photo;
            try
            {
                // Default capture options. The catch below returns before the preview or the
                // stored image is touched.
                photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
            }
            catch (Exception ex)
            {
                // No camera, or no permission to use it.
                await ((Page)Parent).DisplayAlert("Camera", ex.Message, "OK");
                return;
            }
            // A null result leaves both the earlier image and its preview unchanged.
            if (photo != null)
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    using (Stream stream = photo.GetStream())
                        stream.CopyTo(memory);
                    // Overwrites any image taken or picked earlier, so only the latest one is
                    // submitted.
                    mloc.imageData64bit = System.Convert.ToBase64String(memory.ToArray());
                }
                // The factory calls photo.GetStream() again each time the image loads, rather than
                // reusing the copied bytes.
                PhotoImage.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });
            }
        }
        async void LibraryButton_Clicked(object sender, EventArgs e)
        {
            // Works the same way as the camera path but has no try/catch, so an exception here is
            // not turned into an alert.
            var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions());
            if (photo != null)
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    using (Stream stream = photo.GetStream())
                        stream.CopyTo(memory);
                    mloc.imageData64bit = System.Convert.ToBase64String(memory.ToArray());
                }
                PhotoImage.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });
            }
        }

        async void OkaySubmitIt(object sender, EventArgs e)
        {

            // Checks run in order: name, email, phone, the three pickers, description, then email
            // format. Each tap flags only the first failure.
            if (string.IsNullOrEmpty(submitterName.Text))
            {
                // The error shows as the empty field's placeholder, so the field stays empty and a
                // second tap stops here again; the same holds for email, phone and description.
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
            // SelectedIndex -1 means nothing is chosen, and the picker's title turns red.
            if(ARMPicker.SelectedIndex == -1)
            {
                ARMPicker.TitleColor = Color.Red;
                return;
            }
            if (AFPicker.SelectedIndex == -1)
            {
                AFPicker.TitleColor = Color.Red;
                return;
            }
            if (AOIPicker.SelectedIndex == -1)
            {
                AOIPicker.TitleColor = Color.Red;
                return;
            }
            if (string.IsNullOrEmpty(submitterDescription.Text))
            {
                submitterDescription.Placeholder = "Description cannot be empty!";
                submitterDescription.PlaceholderColor = Color.Red;
                return;
            }


            // Case-insensitive match. The 250 ms timeout caps how long the regex may run on a long
            // input.
            if (!System.Text.RegularExpressions.Regex.IsMatch(submitterEmail.Text,
            @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))

            {
                // The typed address is replaced by this message, shown in red.
                submitterEmail.Text = "Email is InValid!";
                submitterEmail.TextColor = Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(submitterAddress.Text))
            {
                // The default is written into the field itself, so the Issue below carries it.
                submitterAddress.Text = "Not Supplied";
            }
            // With no photo taken or picked, the embedded resource NoImage.jpg is encoded instead,
            // so Photo is never empty.
            if (string.IsNullOrEmpty(mloc.imageData64bit))
            {
                var assembly = GetType().GetTypeInfo().Assembly;
                using (var stream = assembly.GetManifestResourceStream(@"ValdeVio.Images.NoImage.jpg"))
                {
                    var len = stream.Length;
                    byte[] bytes = new byte[len];
                    stream.Read(bytes, 0, (int)len);
                    mloc.imageData64bit = System.Convert.ToBase64String(bytes);
                }

            }
            // The picker choices are appended to the description. For example, "Pipe burst" with
            // Yes, No, Yes gives "Pipe burst----------Maintenance:Yes, Failure:No, Ongoing:Yes".
            Issue iss = new Issue
            {
                IssueTypeID = System.Convert.ToInt32(mloc.issueTypeID),
                Name = submitterName.Text,
                Email = submitterEmail.Text,
                Phone = submitterPhone.Text,
                Address = submitterAddress.Text,
                Description = submitterDescription.Text  + "----------Maintenance:" + ARMPicker.SelectedItem + ", Failure:" + AFPicker.SelectedItem + ", Ongoing:" + AOIPicker.SelectedItem,
                Location = mloc.Location,
                Latitude = mloc.Latitude,
                Longitude = mloc.Longitude,
                Photo = mloc.imageData64bit,
                District = mloc.District

            };

            try
            {
                await PopupNavigation.Instance.PushAsync(new BusyPopupPage(), true);
                // If the upload throws, the catch below pops the busy popup before its alert.
                string answer = await App.CConnectManager.SubmitIssueWithPhotoDataAsync(iss);
                await PopupNavigation.Instance.PopAsync(true);
                await ((Page)Parent).DisplayAlert("Uploading...", answer, "OK");
                // On success a new ReportIssuePage is pushed on top of this form instead of
                // popping back.
                await Navigation.PushAsync(new ReportIssuePage());
                
                
            }
            catch(Exception)
            {
                // The popup is popped only if one is still open, so a failure that happens after
                // the success pop does not pop again.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync(true);
                await ((Page)Parent).DisplayAlert("Error In Upload", "Something went wrong. Please try again.", "OK");
            }

        }



    }
}
