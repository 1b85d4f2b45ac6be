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
        MapLoc mloc = new MapLoc();
        public SubmitReportPageDSF(MapLoc ml)
        {
            InitializeComponent();
            // Closes the popup that was open when this page was created.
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
            
            // Tapping the back image pushes a new ReportIssuePage rather than popping this one.
            if(e == null)
            {
                return;
            }

            await Navigation.PushAsync(new ReportIssuePage());
        }


        async void CameraButton_Clicked(object sender, EventArgs e)
        {
            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
            if (photo != null)
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    // The bytes are copied once for the Base64 upload; the preview below reopens
                    // the file through its own GetStream call each time it loads.
                    photo.GetStream().CopyTo(memory);
                    photo.GetStream().Dispose();
                    mloc.imageDate64bit = System.Convert.ToBase64String(memory.ToArray());
                }
                PhotoImage.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });
            }
        }
        async void LibraryButton_Clicked(object sender, EventArgs e)
        {
            var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions());
            if (photo != null)
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    photo.GetStream().CopyTo(memory);
                    photo.GetStream().Dispose();
                    mloc.imageDate64bit = System.Convert.ToBase64String(memory.ToArray());
                }
                PhotoImage.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });
            }
        }

        async void OkaySubmitIt(object sender, EventArgs e)
        {

            if (string.IsNullOrEmpty(submitterName.Text))
            {
                // The error text is written into the field itself, so a second tap passes this
                // check and sends the message as the name; the same holds for email, phone and
                // description.
                submitterName.Text = "Name cannot be empty!";
                submitterName.TextColor = Color.Red;
                return;
            }
            if (string.IsNullOrEmpty(submitterEmail.Text))
            {
                submitterEmail.Text = "Email cannot be empty!";
                submitterEmail.TextColor = Color.Red;
                return;
            }
            if (string.IsNullOrEmpty(submitterPhone.Text))
            {
                submitterPhone.Text = "Phone cannot be empty!";
                submitterPhone.TextColor = Color.Red;
                return;
            }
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
                submitterDescription.Text = "Description cannot be empty!";
                submitterDescription.TextColor = Color.Red;
                return;
            }


            // The pattern accepts either a quoted local part or a dotted one that starts and ends
            // with a letter or digit, then either a bracketed IPv4 literal or a dotted domain. The
            // 250 ms timeout makes IsMatch throw RegexMatchTimeoutException instead of hanging on
            // a pathological input; that throw happens outside the try below.
            if (!System.Text.RegularExpressions.Regex.IsMatch(submitterEmail.Text,
            @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))

            {
                submitterEmail.Text = "Email is InValid!";
                submitterEmail.TextColor = Color.Red;
                return;
            }

            if (string.IsNullOrEmpty(submitterAddress.Text))
            {
                submitterAddress.Text = "Not Supplied";
            }
            // When no photo was taken or picked, the embedded NoImage.jpg is sent instead, so
            // Photo is never empty on upload.
            if (string.IsNullOrEmpty(mloc.imageDate64bit))
            {
                var assembly = GetType().GetTypeInfo().Assembly;
                using (var stream = assembly.GetManifestResourceStream(@"ValdeVio.Images.NoImage.jpg"))
                {
                    var len = stream.Length;
                    byte[] bytes = new byte[len];
                    // A single Read call is trusted to fill the whole buffer; the length is cast
                    // to int, so a resource over 2 GB would not fit.
                    stream.Read(bytes, 0, (int)len);
                    mloc.imageDate64bit = System.Convert.ToBase64String(bytes);
                }

            }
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
                Photo = mloc.imageDate64bit,
                District = mloc.District

            };

            try
            {
                await PopupNavigation.Instance.PushAsync(new BusyPopupPage(), true);
                // The busy popup is popped only on success; on failure it stays open behind the
                // error alert.
                string answer = await App.CConnectManager.SubmitIssueWithPhotoDataAsync(iss);
                await PopupNavigation.Instance.PopAsync(true);
                // Alerts are shown through the parent page, so this page must be hosted inside
                // one.
                await ((Page)Parent).DisplayAlert("Uploading...", answer, "OK");
                await Navigation.PushAsync(new ReportIssuePage());
                
                
            }
            catch(Exception)
            {
                    
                await ((Page)Parent).DisplayAlert("Error In Upload", "Something went wrong. Please try again.", "OK");
            }

        }



    }
}
