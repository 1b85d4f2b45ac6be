/*
 * Bootstraps the app: names the MonkeyCache store, licenses and starts the ArcGIS runtime, builds
 * one shared data manager and shows the main page inside a navigation stack. On start it
 * subscribes to Firebase push events and listens for connectivity changes. When internet access
 * returns, the handler scans the cache by key pattern, counts each kind of pending submission, and
 * resubmits each one through the shared manager, clearing cache entries as it goes. The cache
 * therefore serves as an offline queue that other code fills with keys such as "STPIRPostData_0"
 * and that this class drains.
 */
using System.Collections.Generic;
using MonkeyCache;
using MonkeyCache.FileStore;
using ValdeVio.Models;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValdeVio
{
    public partial class App : Application
    {                            

        /// <summary>
        /// Static so any page can reach the one manager built in the constructor, and only App can
        /// replace it.
        /// </summary>
        public static CConnectDataManager CConnectManager { get; private set; }
        
        public App()
        {
            // MonkeyCache needs ApplicationId set before Barrel.Current is first used, because it
            // decides where the file store lives, so this runs first.
            Barrel.ApplicationId = "MySCCCountyData";

            // The license is set before Initialize so the runtime starts with it applied.
            Esri.ArcGISRuntime.ArcGISRuntimeEnvironment.SetLicense("YOUR_ARCGIS_RUNTIME_LICENSE_KEY");
            Esri.ArcGISRuntime.ArcGISRuntimeEnvironment.Initialize();
            
            CConnectManager = new CConnectDataManager(new RestService());

            // Set last, after the manager exists, so the first page can already use
            // CConnectManager.
            MainPage = new NavigationPage(new MainPage());
        }

        protected override void OnStart()
        {
            //Connection Status
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // Joins the "general" topic so that messages sent to that topic reach this device.
            CrossFirebasePushNotification.Current.Subscribe("general");
            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
            };
            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                
            };

            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                foreach (var data in p.Data)
                {
                }
                if (!string.IsNullOrEmpty(p.Identifier))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                    });
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) => 
            {
                if (!string.IsNullOrEmpty(p.Identifier))
                {
                    foreach (var data in p.Data)
                    {
                    }
                    
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {
            };
        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Runs on every connectivity change but acts only when the new state has internet access,
        /// and ignores every other state. The submissions below are awaited one after another.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            //Check for any pending records, save in json in barrel and resubmit when connection is available
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                //Used to check how many records are in cache
                var stpirCntr = 0;
                var jobStpirCntr = 0;
                var issueCntr = 0;
                var pedBikeCntr = 0;
                var syringeCntr = 0;

                List<string> jobsTorem = new List<string>();

                // Only active entries are counted. Job keys are also collected by name, because
                // they are later read and removed by key rather than by index.
                foreach (var k in Barrel.Current.GetKeys(CacheState.Active))
                {
                    // This test comes first because job keys also contain "STPIRPostData", and the
                    // else keeps them out of stpirCntr. For example, one key "STPIRPostData_0" and
                    // one key containing "STPIRPostDataJobName" leave stpirCntr at 1 and
                    // jobStpirCntr at 1.
                    if (k.Contains("STPIRPostDataJobName"))
                    {
                        jobStpirCntr++;
                        jobsTorem.Add(k);
                    }
                    else if (k.Contains("STPIRPostData"))
                    {
                        stpirCntr++;
                    }

                    if (k.Contains("MYSCCPostData"))
                    {
                        issueCntr++;
                    }

                    if (k.Contains("PEDBIKEPostData"))
                    {
                        pedBikeCntr++;
                    }

                    if (k.Contains("SYRINGEPostData"))
                    {
                        syringeCntr++;
                    }
                }

                //Check if stpir values have been saved and should resubmit
                if (stpirCntr > 0)
                {
                    // Keys are rebuilt from indexes 0 to count minus one, so a stpirCntr of 3
                    // fetches "STPIRPostData_0", "STPIRPostData_1" and "STPIRPostData_2".
                    for (int i = 0; i < stpirCntr; i++)
                    {
                        var submitVals =
                            Barrel.Current.Get<STPIRModel>("STPIRPostData_" + i.ToString());

                        // Emptied before sending: a failed submission keeps the report itself.
                        Barrel.Current.Empty("STPIRPostData_" + i.ToString());
                        await CConnectManager.SubmitSTPIRWithPhotoDataAsync(submitVals, "");
                    }
                }

                if (jobStpirCntr > 0)
                {
                    foreach (var v in jobsTorem)
                    {                        
                        // Existence is checked again because the key was listed earlier and may
                        // have been emptied or may have expired since.
                        if (Barrel.Current.Exists(v))
                        {
                            //Get values on barrel to check for savedstpir and submit on new thread
                            var savedJob = Barrel.Current.Get<SavedSTPIRModel>(v);
                            
                            // A JSON round trip turns the saved job record into an STPIRModel.
                            // Newtonsoft copies the properties whose names match and drops the
                            // rest, and the job name is passed separately.
                            var savedJobJson = JsonConvert.SerializeObject(savedJob);

                            var usedStpirModel = JsonConvert.DeserializeObject<STPIRModel>(savedJobJson);

                            // A job entry is emptied only when the response text contains
                            // "Success". Otherwise it stays cached for the next reconnection.
                            if ((await CConnectManager.SubmitSTPIRWithPhotoDataAsync(usedStpirModel, savedJob.JobName)).Contains("Success"))
                            {
                                //Check if save was successful and remove barrel values
                                Barrel.Current.Empty(v);
                            }
                        }
                    }
                }

                //Check if legacy issues have been saved and should resubmit
                if (issueCntr > 0)
                {
                    // Uses the same index scheme as the STPIR loop, with the "MYSCCPostData_"
                    // prefix and the issue submission call.
                    for (int i = 0; i < issueCntr; i++)
                    {
                        var submitVals =
                            Barrel.Current.Get<Issue>("MYSCCPostData_" + i.ToString());

                        Barrel.Current.Empty("MYSCCPostData_" + i.ToString());
                        await CConnectManager.SubmitIssueWithPhotoDataAsync(submitVals);
                    }
                }

                //Check if pedestrian bicyle issues have been saved and should resubmit
                if (pedBikeCntr > 0)
                {
                    // Pedestrian and bicycle reports reuse the Issue model and the same submission
                    // call; only the key prefix differs.
                    for (int i = 0; i < pedBikeCntr; i++)
                    {
                        var submitVals =
                            Barrel.Current.Get<Issue>("PEDBIKEPostData_" + i.ToString());

                        Barrel.Current.Empty("PEDBIKEPostData_" + i.ToString());
                        await CConnectManager.SubmitIssueWithPhotoDataAsync(submitVals);
                    }
                }

                //Check if syringe issues have been saved and should resubmit
                if (syringeCntr > 0)
                {
                    // Syringe reports follow the same pattern with the "SYRINGEPostData_" prefix.
                    for (int i = 0; i < syringeCntr; i++)
                    {
                        var submitVals =
                            Barrel.Current.Get<Issue>("SYRINGEPostData_" + i.ToString());

                        Barrel.Current.Empty("SYRINGEPostData_" + i.ToString());
                        await CConnectManager.SubmitIssueWithPhotoDataAsync(submitVals);
                    }
                }
            }
        }
    }
}
