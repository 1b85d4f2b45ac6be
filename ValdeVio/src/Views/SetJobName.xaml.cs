using System;
using Newtonsoft.Json;
using MonkeyCache;
using MonkeyCache.FileStore;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using ValdeVio.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetJobName : PopupPage
    {
        public SavedSTPIRModel MyJob { get; set; }
        public STPIRCompanyModel MyCompany { get; set; }

        public SetJobName(SavedSTPIRModel model, STPIRCompanyModel myCompany)
        {
            InitializeComponent();
            MyJob = model;
            BindingContext = model;
            MyCompany = myCompany;
            JobName.Text = model.JobName;
        }

        /// <summary>
        /// Changes the Job Name for the current job, saves it locally and opens the report page.
        /// </summary>
        /// <param name="sender">The object invoking this event.</param>
        /// <param name="e">The Event Arguments passed into the invoking object.</param>
        private async void OnAcceptName(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(JobName.Text))
            {
                //save previous job name in case the barrel index is based on it
                var barrelIndex = Helpers.Helper.FindMyBarrelIndex(MyJob.JobName);
                // The old name is kept because the save branch below only reuses the key when the
                // old name was itself the key.
                var originalName = MyJob.JobName;
                MyJob.JobName = JobName.Text;
                // The popup is closed before the busy popup opens, so the two never stack.
                await PopupNavigation.Instance.PopAsync(true);

                //show the busy popup so the user knows what's happening
                await PopupNavigation.Instance.PushAsync(new BusyPopupPage(), true);

                //convert the job to the version needed to serialize into our DB
                var job = JsonConvert.DeserializeObject<STPIRModel>(JsonConvert.SerializeObject(MyJob));

                //if the Barrel already has a key (in other words, we've already saved this job), empty it so we can save our current data.
                if (!string.IsNullOrEmpty(barrelIndex) && Barrel.Current.Exists(barrelIndex))
                    Barrel.Current.Empty(barrelIndex);

                //if the barrel index is just the STPIRPostData_ default value and our saved name
                //happens to be the same as that, add the job to the Barrel with an added expiration
                //period of 30 days, otherwise, save it under a job name key.
                if (!string.IsNullOrEmpty(barrelIndex) && originalName == barrelIndex && barrelIndex.Contains("STPIRPostData_"))
                {
                    Barrel.Current.Add(barrelIndex, job, TimeSpan.FromDays(30));
                }
                else
                {
                    //build the next free barrelKey.
                    var nextKey = Helpers.Helper.GetNextValidBarrelKey();

                    //use the new key unless we already have a job name key
                    var indIndex = string.IsNullOrEmpty(barrelIndex) || !barrelIndex.Contains("STPIRPostDataJobName") ? nextKey : barrelIndex;

                    //add the savedjob to the Barrel with an added expiration period of 30 days
                    Barrel.Current.Add(indIndex, MyJob, TimeSpan.FromDays(30));
                }

                // The report page only opens when the root is a NavigationPage; otherwise the job
                // is still saved and the alert still shows.
                if (Application.Current.MainPage is NavigationPage mainNav)
                {
                    await mainNav.PushAsync(new SubmitSepticReportPage(job, MyCompany, MyJob.JobName));
                }

                //close the busy popup
                await PopupNavigation.Instance.PopAsync(true);
                await Application.Current.MainPage.DisplayAlert("Save", "Data saved locally.", "OK");
            }
            else
            {
                // Not awaited, so the handler returns while the alert is still showing.
                DisplayAlert("Error", "Please enter a Job Name.", "OK");
            }
        }
    }
}
