/*
 * Shows a popup for one saved septic report draft held in the MonkeyCache barrel and lets the user
 * open or delete it. The constructor keeps the draft id and the company details, and shows the id
 * on the page. LoadData and DeleteData both call FindMyBarrelIndex first to turn that id into a
 * barrel key. The key is either the id itself or a JobName key whose stored JobName matches the
 * id. Loading turns the stored entry into an STPIRModel and pushes SubmitSepticReportPage, while
 * deleting empties the key and pushes a blank report with the company filled in. Every path then
 * closes the popup, including on failure.
 */
using MonkeyCache;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class STPIRPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Holds a barrel key or a job name, and FindMyBarrelIndex compares it with both keys and
        /// stored JobName values.
        /// </summary>
        string SavedDataId = "";
        /// <summary>
        /// The company name and email are used only by DeleteData, to fill in the company on the
        /// new blank report.
        /// </summary>
        string CompName = "";
        string CompEmail = "";
        /// <summary>
        /// id is the barrel key or JobName of the draft to act on. companyName and companyEmail
        /// prefill the company on a new blank report after a delete.
        /// </summary>
        public STPIRPopupPage(string id, string companyName, string companyEmail)
        {
            SavedDataId = id;
            CompName = companyName;
            CompEmail = companyEmail;
            InitializeComponent();
            // Selection is a XAML element, so this line must come after InitializeComponent, which
            // creates it.
            Selection.Text = id;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        void OkayCloseIt(object sender, EventArgs e)
        {
            // Clearing the id leaves no draft selected, and the popup closes without loading or
            // deleting anything.
            SavedDataId = "";
            PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Returns the first active key containing STPIRPostData that either equals SavedDataId or
        /// is a JobName key whose stored JobName equals SavedDataId. It returns null if no key
        /// matches. For example, the id "Smith" matches a JobName key whose saved model has JobName
        /// "Smith".
        /// </summary>
        string FindMyBarrelIndex()
        {
            foreach (var key in Barrel.Current.GetKeys(CacheState.Active))
            {
                if (key.Contains("STPIRPostData"))
                {
                    if (key == SavedDataId)
                    {
                        return key;
                    }
                    else if (key.Contains("STPIRPostDataJobName"))
                    {
                        if (Barrel.Current.Exists(key))
                        {
                            var savedJob = Barrel.Current.Get<SavedSTPIRModel>(key);
                            if (savedJob.JobName == SavedDataId)
                            {
                                return key;
                            }
                        }
                    }
                }
            }
            return null;
        }

        async void LoadData(object sender, EventArgs e)
        {
            try
            {
                STPIRModel sm = new STPIRModel();
                string index = FindMyBarrelIndex();
                // JobName starts as the key itself and is replaced by the stored job name only for
                // JobName keys, and it is passed on to SubmitSepticReportPage.
                string JobName = index;
                // If the entry has expired, the lookup is skipped and the block below still opens
                // the report page with the blank STPIRModel created above.
                if (Barrel.Current.IsExpired(index) == false)
                {
                    if (Barrel.Current.Exists(index))
                    {
                        if (index.Contains("STPIRPostDataJobName"))
                        {
                            var savedJob = Barrel.Current.Get<SavedSTPIRModel>(index);
                            // Serializing the saved model and deserializing it as an STPIRModel
                            // copies its values across by property name, because Newtonsoft
                            // matches JSON properties to the properties of the target type.
                            sm = JsonConvert.DeserializeObject<STPIRModel>(JsonConvert.SerializeObject(savedJob));
                            JobName = savedJob.JobName;
                        }
                        else
                        {
                            sm = Barrel.Current.Get<STPIRModel>(index);
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Sorry", "Failed to find the job:" + SavedDataId, "OK");
                        await PopupNavigation.Instance.PopAsync();
                        return;
                    }
                }
                {
                    // This runs for any found or expired entry, and the company comes from the
                    // loaded report rather than from the constructor values.
                    STPIRCompanyModel scm = new STPIRCompanyModel();
                    scm.Name = sm.PumpingCompany;
                    scm.Email = sm.PumpingCompanyEmail;
                    await Navigation.PushAsync(new SubmitSepticReportPage(sm, scm, JobName));
                    await PopupNavigation.Instance.PopAsync();
                }
            }
            catch
            {
                // Any exception thrown while loading, including from the barrel calls, ends up
                // here, and the popup still closes.
                await DisplayAlert("Error", "Loading the data", "OK");
                await PopupNavigation.Instance.PopAsync();
            }
        }

        async void DeleteData(object sender, EventArgs e)
        {
            try
            {
                STPIRCompanyModel scm = new STPIRCompanyModel();
                scm.Name = CompName;
                scm.Email = CompEmail;
                string index = FindMyBarrelIndex();
                // Removes the matched entry from the barrel before the blank report opens.
                Barrel.Current.Empty(index);
                await DisplayAlert("Success", "Deleting the data.", "OK");
                // The new report starts from an empty STPIRModel and an empty job name, and only
                // the company is carried over.
                await Navigation.PushAsync(new SubmitSepticReportPage(new STPIRModel(), scm, ""));
                await PopupNavigation.Instance.PopAsync();
            }
            catch
            {
                await DisplayAlert("Error", "Deleting the data.", "OK");
                await PopupNavigation.Instance.PopAsync();
            }
        }

        // Invoked when appearing animation is ended
        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }

        // Invoked when appearing animation is begin
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        // Invoked when disappearing animation is ended
        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }

        // Invoked when disappearing animation is begin
        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }

        /// <summary>
        /// These async animation hooks, like the ones above, only pass through to the popup base
        /// class.
        /// </summary>
        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }

        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }

        // Invoked on hardware back button clicking
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        // Invoked on background click (tap on the background if CloseWhenBackgroundIsClicked is true (default))
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }
    }
}
