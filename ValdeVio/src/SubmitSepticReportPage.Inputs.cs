/*
 * Handles the inputs of a septic report form page. Picker handlers show or hide a follow-up stack
 * when one trigger answer is chosen. Photo buttons take or pick a small photo, store it as a
 * base64 string field and show it in a matching Image. GPS buttons fetch one location into the
 * shared Latitude and Longitude, then copy that pair into their own entries. Other pickers copy
 * owner names or job-site address fields across. GetCurrentLocation creates cts each time it runs,
 * and OnDisappearing cancels the latest one, so leaving the page ends a pending fetch.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using Xamarin.Essentials;
using System.Threading;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;

namespace ValdeVio
{
    public partial class SubmitSepticReportPage : ContentPage
    {
        // On Page Appearing
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        // On Page Disappearing
        protected override void OnDisappearing()
        {
            // cts is only assigned in GetCurrentLocation, so it stays null until a GPS button has
            // been used. Cancelling a fetch still in flight makes GetLocationAsync throw; the
            // general catch there sets 0,0, and the awaiting GPS handler then writes "0" into its
            // entries.
            if (cts != null && !cts.IsCancellationRequested)
            {
                cts.Cancel();
            }

            base.OnDisappearing();
        }

        // On Back Button Clicked
        private async void OnBackButtonClicked(object sender, EventArgs e)
        {
            // Back to the main page, the root of the stack.
            if (e == null) { return; }

            // PopToRootAsync removes every page above the root, not only this one, so any pages
            // pushed between the root and this form are dropped too.
            await Navigation.PopToRootAsync();
        }

        // Picker -- PropertyUse -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedPropertyUsePicker(object sender, EventArgs e)
        {
            // Each picker handler below has this shape. The follow-up stack is shown only when the
            // chosen text equals the trigger word exactly (ordinal, case-sensitive); empty text or
            // any other answer hides it. Here the trigger is "Other", so choosing "Other" and then
            // another size hides the extra entry again.
            if (string.IsNullOrEmpty(propertyUsePicker.SelectedItem.ToString())) { propertyUseOtherStack.IsVisible = false; }
            else if (propertyUsePicker.SelectedItem.ToString() == "Other") { propertyUseOtherStack.IsVisible = true; }
            else { propertyUseOtherStack.IsVisible = false; }
        }

        // Picker -- septicTankGallonsPumped -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedsepticTankGallonsPumped(object sender, EventArgs e)
        {
            // Same shape as above, with "Other" as the trigger for the gallons pumped entry.
            if (string.IsNullOrEmpty(septicTankGallonsPumped.SelectedItem.ToString())) { septicTankGallonsPumpedOtherStack.IsVisible = false; }
            else if (septicTankGallonsPumped.SelectedItem.ToString() == "Other") { septicTankGallonsPumpedOtherStack.IsVisible = true; }
            else { septicTankGallonsPumpedOtherStack.IsVisible = false; }
        }

        // Picker -- septicTankType -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedsepticTankType(object sender, EventArgs e)
        {
            // Same shape, with "Other" as the trigger.
            if (string.IsNullOrEmpty(septicTankType.SelectedItem.ToString())) { septicTankTypeOtherStack.IsVisible = false; }
            else if (septicTankType.SelectedItem.ToString() == "Other") { septicTankTypeOtherStack.IsVisible = true; }
            else { septicTankTypeOtherStack.IsVisible = false; }
        }

        // Picker -- septicTankSize -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedsepticTankSize(object sender, EventArgs e)
        {
            // Same shape, with "Other" as the trigger.
            if (string.IsNullOrEmpty(septicTankSize.SelectedItem.ToString())) { septicTankSizeOtherStack.IsVisible = false; }
            else if (septicTankSize.SelectedItem.ToString() == "Other") { septicTankSizeOtherStack.IsVisible = true; }
            else { septicTankSizeOtherStack.IsVisible = false; }
        }

        // Picker -- condOfTank -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedcondOfTank(object sender, EventArgs e)
        {
            // For the condition pickers the trigger is "Unacceptable"; any other rating hides the
            // stack.
            if (string.IsNullOrEmpty(condOfTank.SelectedItem.ToString())) { condOfTankStack.IsVisible = false; }
            else if (condOfTank.SelectedItem.ToString() == "Unacceptable") { condOfTankStack.IsVisible = true; }
            else { condOfTankStack.IsVisible = false; }
        }

        // Picker -- condSepticEllsTees -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedcondSepticEllsTees(object sender, EventArgs e)
        {
            // Same shape, with "Unacceptable" as the trigger.
            if (string.IsNullOrEmpty(condSepticEllsTees.SelectedItem.ToString())) { condSepticEllsTeesStack.IsVisible = false; }
            else if (condSepticEllsTees.SelectedItem.ToString() == "Unacceptable") { condSepticEllsTeesStack.IsVisible = true; }
            else { condSepticEllsTeesStack.IsVisible = false; }
        }

        // Picker -- condTankTopLids -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedcondTankTopLids(object sender, EventArgs e)
        {
            // Same shape, with "Unacceptable" as the trigger.
            if (string.IsNullOrEmpty(condTankTopLids.SelectedItem.ToString())) { condTankTopLidsStack.IsVisible = false; }
            else if (condTankTopLids.SelectedItem.ToString() == "Unacceptable") { condTankTopLidsStack.IsVisible = true; }
            else { condTankTopLidsStack.IsVisible = false; }
        }

        // Picker -- condTankSideBottom -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedcondTankSideBottom(object sender, EventArgs e)
        {
            // Same shape, with "Unacceptable" as the trigger.
            if (string.IsNullOrEmpty(condTankSideBottom.SelectedItem.ToString())) { condTankSideBottomStack.IsVisible = false; }
            else if (condTankSideBottom.SelectedItem.ToString() == "Unacceptable") { condTankSideBottomStack.IsVisible = true; }
            else { condTankSideBottomStack.IsVisible = false; }
        }

        // Picker -- condBaffles -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedcondBaffles(object sender, EventArgs e)
        {
            // Same shape, with "Unacceptable" as the trigger.
            if (string.IsNullOrEmpty(condBaffles.SelectedItem.ToString())) { condBafflesStack.IsVisible = false; }
            else if (condBaffles.SelectedItem.ToString() == "Unacceptable") { condBafflesStack.IsVisible = true; }
            else { condBafflesStack.IsVisible = false; }
        }

        // Picker -- leachriserspresent -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedleachriserspresent(object sender, EventArgs e)
        {
            // Here the trigger is "Yes"; "No" or any other answer hides the stack.
            if (string.IsNullOrEmpty(leachriserspresent.SelectedItem.ToString())) { leachriserspresentStack.IsVisible = false; }
            else if (leachriserspresent.SelectedItem.ToString() == "Yes") { leachriserspresentStack.IsVisible = true; }
            else { leachriserspresentStack.IsVisible = false; }
        }

        // Picker -- leachingSystemFlowTestDone -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedleachingSystemFlowTestDone(object sender, EventArgs e)
        {
            // Same shape, with "Yes" as the trigger.
            if (string.IsNullOrEmpty(leachingSystemFlowTestDone.SelectedItem.ToString())) { leachingSystemFlowTestDoneStack.IsVisible = false; }
            else if (leachingSystemFlowTestDone.SelectedItem.ToString() == "Yes") { leachingSystemFlowTestDoneStack.IsVisible = true; }
            else { leachingSystemFlowTestDoneStack.IsVisible = false; }
        }

        // Picker -- leachingSystemFlowTestTime -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedleachingSystemFlowTestTime(object sender, EventArgs e)
        {
            // Same shape, with "Other" as the trigger.
            if (string.IsNullOrEmpty(leachingSystemFlowTestTime.SelectedItem.ToString())) { leachingSystemFlowTestTimeStack.IsVisible = false; }
            else if (leachingSystemFlowTestTime.SelectedItem.ToString() == "Other") { leachingSystemFlowTestTimeStack.IsVisible = true; }
            else { leachingSystemFlowTestTimeStack.IsVisible = false; }
        }

        // Picker -- BothCompartmentsPumped -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedbothCompartmentsPumped(object sender, EventArgs e)
        {
            // Reversed trigger: the stack is shown for "No", and hidden when the answer is "Yes".
            if (string.IsNullOrEmpty(bothCompartmentsPumped.SelectedItem.ToString())) { bothCompartmentsPumpedStack.IsVisible = false; }
            else if (bothCompartmentsPumped.SelectedItem.ToString() == "No") { bothCompartmentsPumpedStack.IsVisible = true; }
            else { bothCompartmentsPumpedStack.IsVisible = false; }
        }

        // Picker -- leachingSystemSeparateGreywaterDischarge -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedleachingSystemSeparateGreywaterDischarge(object sender, EventArgs e)
        {
            // Same shape, with "Yes" as the trigger.
            if (string.IsNullOrEmpty(leachingSystemSeparateGreywaterDischarge.SelectedItem.ToString())) { leachingSystemSeparateGreywaterDischargeStack.IsVisible = false; }
            else if (leachingSystemSeparateGreywaterDischarge.SelectedItem.ToString() == "Yes") { leachingSystemSeparateGreywaterDischargeStack.IsVisible = true; }
            else { leachingSystemSeparateGreywaterDischargeStack.IsVisible = false; }
        }

        // Picker -- leachingSystemSignsSurfacingEffluent -- Handle_SelectedIndexChanged
        private void Handle_SelectedIndexChangedleachingSystemSignsSurfacingEffluent(object sender, EventArgs e)
        {
            // Same shape, with "Yes" as the trigger.
            if (string.IsNullOrEmpty(leachingSystemSignsSurfacingEffluent.SelectedItem.ToString())) { leachingSystemSignsSurfacingEffluentStack.IsVisible = false; }
            else if (leachingSystemSignsSurfacingEffluent.SelectedItem.ToString() == "Yes") { leachingSystemSignsSurfacingEffluentStack.IsVisible = true; }
            else { leachingSystemSignsSurfacingEffluentStack.IsVisible = false; }
        }

        // Set Photo Data
        private void SetPhotoData(MediaFile photo, PhotoId destination)
        {
            // A null photo comes back when nothing was taken or picked. Returning here leaves the
            // earlier field and image for that slot unchanged.
            if (photo == null) { return; }

            // Any exception while reading or converting is caught and dropped. In that case the
            // slot keeps its previous value and nothing is shown to the user.
            try
            {
                using (Stream photoStream = photo.GetStream())
                {
                    string image64bit;

                    using (MemoryStream memory = new MemoryStream())
                    {
                        // The whole photo is copied into memory first, because ToBase64String
                        // needs a byte array. Base64 length is 4 × ceil(n / 3), so a 30,000-byte
                        // photo becomes a 40,000-character string.
                        photoStream.CopyTo(memory);
                        image64bit = Convert.ToBase64String(memory.ToArray());
                    }
                    
                    // Each PhotoId fills one string field and one Image. The field holds the data
                    // for the report, and the Image only displays it.
                    switch(destination)
                    {
                        case PhotoId.TankPhoto1:
                            {
                                Tank_imageData64bit = image64bit;
                                // The factory lambda decodes the stored string each time the image
                                // asks for a stream. It captures image64bit, not photoStream,
                                // which is disposed when the using block ends.
                                tankPhotoImage.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(image64bit)));
                                break;
                            }
                        case PhotoId.TankPhoto2:
                            {
                                Tank_imageTwoData64bit = image64bit;
                                tankPhotoImageTwo.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(image64bit)));
                                break;
                            }
                        case PhotoId.LeachPhoto1:
                            {
                                Leach_imageData64bit = image64bit;
                                leachFieldPhotoImage.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(image64bit)));
                                break;
                            }
                        case PhotoId.LeachPhoto2:
                            {
                                Leach_imageTwoData64bit = image64bit;
                                leachFieldPhotoImageTwo.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(image64bit)));
                                break;
                            }
                        // An unlisted PhotoId stores and shows nothing.
                        default: { break; }
                    }

                }
            }
            catch (Exception) { }
        }

        // Take Photo - Camera
        private async void GetCameraPhoto(PhotoId photoId)
        {
            try
            {
                // PhotoSize.Small has the plugin shrink the photo before it is returned, which
                // keeps the base64 string short. If the user cancels, the result is null and
                // SetPhotoData returns.
                var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { PhotoSize = PhotoSize.Small });

                SetPhotoData(photo, photoId);
            }
            catch (Exception ex)
            {
                // No camera, or no permission to use it.
                await ((Page)Parent).DisplayAlert("Camera", ex.Message, "OK");
            }
        }

        private async void TankCameraButton_Clicked(object sender, EventArgs e)
        {
            // Not awaited; GetCameraPhoto is async void, so it runs on its own and shows its own
            // errors.
            GetCameraPhoto(PhotoId.TankPhoto1);
        }

        /// <summary>
        /// Same as above, for the second tank photo slot.
        /// </summary>
        private async void TankCameraButtonTwo_Clicked(object sender, EventArgs e)
        {
            GetCameraPhoto(PhotoId.TankPhoto2);
        }

        /// <summary>
        /// Same call, for the first leach field photo slot.
        /// </summary>
        private async void LeachCameraButton_Clicked(object sender, EventArgs e)
        {
            GetCameraPhoto(PhotoId.LeachPhoto1);
        }

        /// <summary>
        /// Same call, for the second leach field photo slot.
        /// </summary>
        private async void LeachCameraButtonTwo_Clicked(object sender, EventArgs e)
        {
            GetCameraPhoto(PhotoId.LeachPhoto2);
        }

        // Take Photo - Library
        private async Task GetLibraryPhoto(PhotoId photoId)
        {
            // Unlike GetCameraPhoto, this method has no catch. The handlers below do not await the
            // returned Task, so an exception from the picker stays inside that Task and no alert
            // appears.
            var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Small });

            SetPhotoData(photo, photoId);
        }

        // Take Tank Photo - Library
        private async void TankLibraryButton_Clicked(object sender, EventArgs e)
        {
            // The call is not awaited, so the handler returns at once while the picker is still
            // open.
            GetLibraryPhoto(PhotoId.TankPhoto1);
        }

        // Take Tank Photo - Library
        private async void TankLibraryButtonTwo_Clicked(object sender, EventArgs e)
        {
            GetLibraryPhoto(PhotoId.TankPhoto2);
        }


        // Take Leach Photo - Library
        private async void LeachLibraryButton_Clicked(object sender, EventArgs e)
        {
            GetLibraryPhoto(PhotoId.LeachPhoto1);
        }

        // Take Leach Photo - Library
        private async void LeachLibraryButtonTwo_Clicked(object sender, EventArgs e)
        {
            GetLibraryPhoto(PhotoId.LeachPhoto2);
        }

        // Get GPS Location
        async Task GetCurrentLocation()
        {
            // This logs the values left over from the previous fetch, since nothing has been
            // fetched yet in this call.
            Console.WriteLine($"GetCurrentLocation - Latitude: {Latitude}, Longitude: {Longitude}");

            try
            {
                // The request asks for best accuracy and allows up to 10 seconds for a fix.
                var request = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(10));
                // Each call replaces cts with a new source. OnDisappearing can therefore cancel
                // only the most recent fetch.
                cts = new CancellationTokenSource();

                // After this await, Latitude and Longitude are always set: either to the fix or to
                // 0,0.
                var location = await Geolocation.GetLocationAsync(request, cts.Token);

                // A null result means no fix, and reads as 0,0 like the failures below, not as an
                // earlier button's place.
                if (location != null)
                {
                    Latitude = location.Latitude;
                    Longitude = location.Longitude;
                }
                else
                {
                    Latitude = 0;
                    Longitude = 0;
                }

            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Every catch branch does the same thing: it sets 0,0 and logs the exception. The
                // branches differ only in the exception type they match.
                Latitude = 0;
                Longitude = 0;
                Console.WriteLine(fnsEx);
            }
            catch (FeatureNotEnabledException fneEx)
            {
                Latitude = 0;
                Longitude = 0;
                Console.WriteLine(fneEx);
            }
            catch (PermissionException pEx)
            {
                Latitude = 0;
                Longitude = 0;
                Console.WriteLine(pEx);
            }
            catch (Exception ex)
            {
                // This branch also catches the exception thrown when OnDisappearing cancels cts
                // during a fetch.
                Latitude = 0;
                Longitude = 0;
                Console.WriteLine(ex);
            }

        }

        /// <summary>
        /// The handler reads the shared fields right after its own awaited fetch, and 0,0 shows as
        /// "0". ToString uses the current culture, so 41.5 may appear as "41,5" in some locales.
        /// </summary>
        private async void tankGPSUpdate(object sender, EventArgs e)
        {
            await GetCurrentLocation();
            TankGPSLat.Text = Latitude.ToString();
            TankGPSLong.Text = Longitude.ToString();
        }

        /// <summary>
        /// Same steps as above; the fix goes into the leach start entries.
        /// </summary>
        private async void leachStartGPSUpdate(object sender, EventArgs e)
        {
            await GetCurrentLocation();
            LeachGPSLatStart.Text = Latitude.ToString();
            LeachGPSLongStart.Text = Longitude.ToString();
        }

        /// <summary>
        /// Same steps; the fix goes into the leach end entries.
        /// </summary>
        private async void leachEndGPSUpdate(object sender, EventArgs e)
        {
            await GetCurrentLocation();
            LeachGPSLatEnd.Text = Latitude.ToString();
            LeachGPSLongEnd.Text = Longitude.ToString();
        }

        /// <summary>
        /// Same steps; the fix goes into the water entries.
        /// </summary>
        private async void waterGPSUpdate(object sender, EventArgs e)
        {
            await GetCurrentLocation();
            WaterGPSLat.Text = Latitude.ToString();
            WaterGPSLong.Text = Longitude.ToString();
        }

        private void Handle_PickerROSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;

            // The -1 check skips a cleared picker, whose SelectedItem is null. Choosing "No" later
            // does not undo names that were already copied.
            if (picker.SelectedIndex != -1 && picker.SelectedItem.ToString().Equals("Yes"))
            {
                // Names are copied once, as they are at this moment. Editing the owner names
                // afterwards does not update the requestor fields.
                requestorFirstName.Text = propertyOwnerFirstName.Text;
                requestorLastName.Text = propertyOwnerLastName.Text;
            }
        }

        private void Handle_PickerJobOwnerSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;

            if (picker.SelectedIndex != -1 && picker.SelectedItem.ToString().Equals("Yes"))
            {
                propertyOwnerStreet.Text = jobStreet.Text;
                // With no job city chosen, ?. yields null, so the owner city text is cleared
                // rather than left as it was.
                propertyOwnerCity.Text = jobCity.SelectedItem?.ToString();
                propertyOwnerZipCode.Text = jobZipCode.Text;
            }
        }

        private void Handle_PickerJobCitySelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;

            // ?. treats an unanswered job-owner picker as not "Yes". Together with
            // Handle_PickerJobOwnerSelectedIndexChanged, this keeps the owner city following the
            // job city whichever of the two pickers changes last.
            if (picker.SelectedIndex != -1 && jobSiteOwnerPicker.SelectedItem?.ToString() == "Yes")
            {
                // A city choice is copied to the owner city only while the job-owner picker says
                // "Yes", so an owner city typed for another place stays.
                propertyOwnerCity.Text = jobCity.SelectedItem.ToString();
            }
        }
    }
}
