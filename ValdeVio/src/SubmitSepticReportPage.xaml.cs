/*
 * A six-step septic report form page. The constructor copies four base64 photo strings from the
 * passed model, binds that model to the page, previews any photos already present, and fills a
 * list of saved drafts from keys in the MonkeyCache barrel. Picking a step in WorkCategories makes
 * exactly one of six section stacks visible. Picking a saved entry opens a popup built from that
 * entry's text and the company's name and email, which the constructor stores in STPIRcm.
 */
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    public partial class SubmitSepticReportPage : ContentPage
    {
        /// <summary>
        /// Set from the constructor's barrelIndex argument; when that argument is non-empty it also
        /// replaces the company name shown in the label.
        /// </summary>
        public string BarrelIndex { get; set; }
        public string CompanyName { get; set; }
        public ObservableCollection<string> Items { get; set; }
        public ObservableCollection<string> SavedItems { get; set; }
        /// <summary>
        /// These four base64 strings are assigned only in the constructor, each copied from the
        /// matching image property of the passed model.
        /// </summary>
        public string Tank_imageData64bit { get; private set; }
        public string Tank_imageTwoData64bit { get; private set; }
        public string Leach_imageData64bit { get; private set; }
        public string Leach_imageTwoData64bit { get; private set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        System.Threading.CancellationTokenSource cts;

        /// <summary>
        /// This starts as an empty model and is replaced by the constructor's scm argument, so the
        /// popup handler reads the caller's Name and Email.
        /// </summary>
        STPIRCompanyModel STPIRcm = new STPIRCompanyModel();

        public SubmitSepticReportPage(STPIRModel sm, STPIRCompanyModel scm, string barrelIndex = "")
        {
            SavedItems = new ObservableCollection<string>();
            Items = new ObservableCollection<string>
                {
                    "Step 1: Job Info",
                    "Step 2: Septic Tank Info",
                    "Step 3: Leach Field Info",
                    "Step 4: Location Info",
                    "Step 5: Photos",
                    "Step 6: Signature",
                };
            // For example, barrelIndex "" shows scm.Name, while barrelIndex "A7" shows "A7" in
            // place of the company name.
            CompanyName = string.IsNullOrEmpty(barrelIndex) ? scm.Name : barrelIndex;
            Tank_imageData64bit = sm.STPIRtankImage;
            Tank_imageTwoData64bit = sm.STPIRtankImageTwo;
            Leach_imageData64bit = sm.STPIRleachImage;
            Leach_imageTwoData64bit = sm.STPIRleachImageTwo;

            // Named XAML elements are assigned inside InitializeComponent, so the handler wiring,
            // the label text and the image previews below must come after this call.
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            //buttons for taking picutres
            TankCameraButton.Clicked += TankCameraButton_Clicked;
            TankLibraryButton.Clicked += TankLibraryButton_Clicked;
            TankCameraButtonTwo.Clicked += TankCameraButtonTwo_Clicked;
            TankLibraryButtonTwo.Clicked += TankLibraryButtonTwo_Clicked;

            LeachCameraButton.Clicked += LeachCameraButton_Clicked;
            LeachLibraryButton.Clicked += LeachLibraryButton_Clicked;
            LeachCameraButtonTwo.Clicked += LeachCameraButtonTwo_Clicked;
            LeachLibraryButtonTwo.Clicked += LeachLibraryButtonTwo_Clicked;

            //Set the label for the Company
            CompanyNameLabel.Text = CompanyName;
            STPIRcm = scm;

            // The page binds to the caller's model itself, so edits made through bindings change
            // that same object.
            BindingContext = sm;
            BarrelIndex = barrelIndex;

            if (!String.IsNullOrEmpty(sm.STPIRtankImage))
            {
                // The base64 decode runs inside the stream lambda, so it happens when the image
                // source asks for the stream, not at this line.
                tankPhotoImage.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(sm.STPIRtankImage)));
            }
            if (!String.IsNullOrEmpty(sm.STPIRtankImageTwo))
            {
                tankPhotoImageTwo.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(sm.STPIRtankImageTwo)));
            }
            if (!String.IsNullOrEmpty(sm.STPIRleachImage))
            {
                leachFieldPhotoImage.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(sm.STPIRleachImage)));
            }
            if (!String.IsNullOrEmpty(sm.STPIRleachImageTwo))
            {
                leachFieldPhotoImageTwo.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(sm.STPIRleachImageTwo)));
            }

            // Counts matching keys whose handling did not throw, including job-name keys that load
            // as null. For example, two good keys and one corrupt key give a count of 2.
            int count = 0;
            foreach (var key in Barrel.Current.GetKeys())
            {
                // This is a substring test, so job-name keys also pass it and are then split off
                // by the inner check.
                if (key.Contains("STPIRPostData"))
                {
                    //First check for valid model in each key
                    try
                    {
                        if (key.Contains("STPIRPostDataJobName"))
                        {
                            if (Barrel.Current.Exists(key))
                            {
                                // Deserializing into SavedSTPIRModel can throw for malformed data,
                                // which sends control to the catch below.
                                var j = Barrel.Current.Get<SavedSTPIRModel>(key);
                                if (j != null)
                                {
                                    SavedItems.Add(j.JobName);
                                }
                            }
                        }
                        else
                        {
                            // Any other matching key is listed by its raw key text, not by a job
                            // name.
                            SavedItems.Add(key);
                        }
                        count++;
                    }
                    catch (Exception)
                    {
                        //if keys are bad then delete them
                        Barrel.Current.Empty(key);
                    }
                }
            }

            // Hides the saved-drafts list when no key was counted.
            if (count == 0)
            {
                SavedData.IsVisible = false;
            }
            else
            {
                SavedData.IsVisible = true;
            }

            // Because the source is an ObservableCollection, later additions to SavedItems would
            // also appear in the list.
            SavedData.ItemsSource = SavedItems;

            GetCurrentLocation();
        }

        async void Handle_LorD_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The popup receives whatever text the list shows, which is either a job name or a raw
            // barrel key, together with the stored company's name and email.
            await PopupNavigation.Instance.PushAsync(new STPIRPopupPage(SavedData.SelectedItem.ToString(), STPIRcm.Name, STPIRcm.Email));
        }

        void Handle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(WorkCategories.SelectedItem.ToString()))
                return;

            // Each case label must match an entry in Items character for character. An entry that
            // matches no label falls to the default case and shows the job stack.
            switch (WorkCategories.SelectedItem.ToString())
            {
                case "Step 1: Job Info":
                    JobStack.IsVisible = true;
                    SepticTankStack.IsVisible = false;
                    LeachStack.IsVisible = false;
                    LocationStack.IsVisible = false;
                    PhotoStack.IsVisible = false;
                    SignatureStack.IsVisible = false;
                    break;
                case "Step 2: Septic Tank Info":
                    JobStack.IsVisible = false;
                    SepticTankStack.IsVisible = true;
                    LeachStack.IsVisible = false;
                    LocationStack.IsVisible = false;
                    PhotoStack.IsVisible = false;
                    SignatureStack.IsVisible = false;
                    break;
                case "Step 3: Leach Field Info":
                    JobStack.IsVisible = false;
                    SepticTankStack.IsVisible = false;
                    LeachStack.IsVisible = true;
                    LocationStack.IsVisible = false;
                    PhotoStack.IsVisible = false;
                    SignatureStack.IsVisible = false;
                    break;
                case "Step 4: Location Info":
                    JobStack.IsVisible = false;
                    SepticTankStack.IsVisible = false;
                    LeachStack.IsVisible = false;
                    LocationStack.IsVisible = true;
                    PhotoStack.IsVisible = false;
                    SignatureStack.IsVisible = false;
                    break;
                case "Step 5: Photos":
                    JobStack.IsVisible = false;
                    SepticTankStack.IsVisible = false;
                    LeachStack.IsVisible = false;
                    LocationStack.IsVisible = false;
                    PhotoStack.IsVisible = true;
                    SignatureStack.IsVisible = false;
                    break;
                case "Step 6: Signature":
                    JobStack.IsVisible = false;
                    SepticTankStack.IsVisible = false;
                    LeachStack.IsVisible = false;
                    LocationStack.IsVisible = false;
                    PhotoStack.IsVisible = false;
                    SignatureStack.IsVisible = true;
                    break;
                // The default case shows the same layout as step 1, so the form falls back to the
                // first section.
                default:
                    JobStack.IsVisible = true;
                    SepticTankStack.IsVisible = false;
                    LeachStack.IsVisible = false;
                    LocationStack.IsVisible = false;
                    PhotoStack.IsVisible = false;
                    SignatureStack.IsVisible = false;
                    break;
            }
        }
    }
}
