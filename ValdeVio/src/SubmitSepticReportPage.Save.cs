/*
 * Turns the septic report form into an STPIRModel, wraps it with a job name and opens a SetJobName
 * popup with the result. OkaySaveIt reads every picker and entry on the page and maps blank or
 * unselected controls to fixed fallbacks. It folds five repair pickers into "Yes"/"No" flags and
 * encodes the four site photos and the drawn signature as base64 strings. When a photo or the
 * signature is missing, DefaultImage supplies an embedded placeholder picture instead.
 * GetAPNWithDashes puts a parcel number into dashed groups before it goes into the model.
 */
using ValdeVio.Helpers;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using System;
using System.IO;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    public partial class SubmitSepticReportPage : ContentPage
    {
        /// <summary>
        /// Async void event handler, so the caller cannot await it or see its exceptions; only
        /// failures inside the try block reach the alert below.
        /// </summary>
        private async void OkaySaveIt(object sender, EventArgs e)
        {
            // Stays empty unless the signature pad has strokes; the empty value later selects the
            // placeholder image.
            string EmployeeSigImageData64bit = "";

            // Each repair flag starts as "No" and becomes "Yes" only when its picker has a
            // selection whose text contains "Yes"; no selection or any other option leaves "No".
            string tankRepairs = "No";
            string ellsTeesRepairs = "No";
            string tankTopLidsRepairs = "No";
            string tankSideBottomRepairs = "No";
            string bafflesRepairs = "No";

            // The SelectedIndex test comes first so SelectedItem is never read when nothing is
            // picked. The match is a substring test, so an option reading "Yes, partially" would
            // also give "Yes".
            if (TankRepairsCompleted.SelectedIndex != -1 && TankRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
            {
                tankRepairs = "Yes";
            }
            if (SepticEllsTeesRepairsCompleted.SelectedIndex != -1 && SepticEllsTeesRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
            {
                ellsTeesRepairs = "Yes";
            }
            if (TankTopLidsRepairsCompleted.SelectedIndex != -1 && TankTopLidsRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
            {
                tankTopLidsRepairs = "Yes";
            }
            if (TankSideBottomRepairsCompleted.SelectedIndex != -1 && TankSideBottomRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
            {
                tankSideBottomRepairs = "Yes";
            }
            if (BafflesRepairsCompleted.SelectedIndex != -1 && BafflesRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
            {
                bafflesRepairs = "Yes";
            }

            // Building the model, reading the signature and opening the popup all share this
            // handler, so a bad date, a failed stream read or a popup error all end in the same
            // generic alert.
            try
            {
                // Dates go through ToShortDateString with '/' swapped for '-', so their layout
                // follows the device culture. LastPumpedDate is parsed from free text, and text
                // DateTime.Parse rejects throws into the catch. Blank BusinessName, JobCity,
                // MozzyPrez and FlowMeterGals become a single space, while most other blanks
                // become "". JobState is fixed to "CA", and PropertyOwnerState defaults to "CA".
                // The requestor address and two leaching fields are always "". JobStreet,
                // JobZipCode, the requestor names and email, and EmployeeName are copied without
                // any fallback.
                var stpirModel = new STPIRModel
                {
                    PumpingCompany = STPIRcm.Name,
                    PumpingCompanyEmail = STPIRcm.Email,
                    DateInspection = DateInspection.Date.ToShortDateString().Replace('/', '-'),
                    LastPumpedDate = string.IsNullOrEmpty(lastPumpedDate.Text) ? "" : DateTime.Parse(lastPumpedDate.Text).ToShortDateString().Replace('/', '-'),
                    APN = string.IsNullOrEmpty(APN.Text) ? "" : GetAPNWithDashes(APN.Text),
                    BusinessName = string.IsNullOrEmpty(BusinessName.Text) ? " " : BusinessName.Text,
                    JobStreet = jobStreet.Text,
                    JobCity = jobCity.SelectedIndex == -1 ? " " : jobCity.SelectedItem.ToString(),
                    JobState = "CA",
                    JobZipCode = jobZipCode.Text,
                    PropertyOwnerFirstName = string.IsNullOrEmpty(propertyOwnerFirstName.Text) ? "" : propertyOwnerFirstName.Text,
                    PropertyOwnerLastName = string.IsNullOrEmpty(propertyOwnerLastName.Text) ? "" : propertyOwnerLastName.Text,
                    PropertyOwnerStreet = string.IsNullOrEmpty(propertyOwnerStreet.Text) ? "" : propertyOwnerStreet.Text,
                    PropertyOwnerCity = string.IsNullOrEmpty(propertyOwnerCity.Text) ? "" : propertyOwnerCity.Text,
                    PropertyOwnerState = propertyOwnerStatePicker.SelectedIndex == -1 ? "CA" : propertyOwnerStatePicker.SelectedItem.ToString(),
                    PropertyOwnerZipCode = string.IsNullOrEmpty(propertyOwnerZipCode.Text) ? "" : propertyOwnerZipCode.Text,
                    RequestorFirstName = requestorFirstName.Text,
                    RequestorLastName = requestorLastName.Text,
                    RequestorEmail = requestorEmail.Text,
                    RequestorStreet = "",
                    RequestorCity = "",
                    RequestorState = "",
                    RequestorZipCode = "",
                    ReasonForPumping = reasonForPumping.SelectedIndex == -1 ? "" : reasonForPumping.SelectedItem.ToString(),
                    ReasonForPumpingOther = string.IsNullOrEmpty(reasonForPumpingOther.Text) ? "" : reasonForPumpingOther.Text,
                    PropertyUse = propertyUsePicker.SelectedIndex == -1 ? "" : propertyUsePicker.SelectedItem.ToString(),
                    PropertyUseOther = string.IsNullOrEmpty(propertyUseOther.Text) ? "" : propertyUseOther.Text,
                    PropertyOccupied = propertyOccupiedPicker.SelectedIndex == -1 ? "" : propertyOccupiedPicker.SelectedItem.ToString(),
                    SludgeDisposalLocation = sludgeDisposalLocation.SelectedIndex == -1 ? "" : sludgeDisposalLocation.SelectedItem.ToString(),
                    SepticTankNumber = septicTankNumber.SelectedIndex == -1 ? "" : septicTankNumber.SelectedItem.ToString(),
                    SepticTankDepth = string.IsNullOrEmpty(septicTankDepth.Text) ? "" : septicTankDepth.Text,
                    SepticTankUse = septicTankUse.SelectedIndex == -1 ? "" : septicTankUse.SelectedItem.ToString(),
                    SepticTankSystemType = septicTankSystemType.SelectedIndex == -1 ? "" : septicTankSystemType.SelectedItem.ToString(),
                    SepticTankSystemNum = septicTankSystemNum.SelectedIndex == -1 ? "" : septicTankSystemNum.SelectedItem.ToString(),
                    SepticTankSize = septicTankSize.SelectedIndex == -1 ? "" : septicTankSize.SelectedItem.ToString(),
                    SepticTankSizeOther = string.IsNullOrEmpty(septicTankSizeOther.Text) ? "" : septicTankSizeOther.Text,
                    SepticTankGallonsPumped = septicTankGallonsPumped.SelectedIndex == -1 ? "" : septicTankGallonsPumped.SelectedItem.ToString(),
                    SepticTankGallonsPumpedOther = string.IsNullOrEmpty(septicTankGallonsPumpedOther.Text) ? "" : septicTankGallonsPumpedOther.Text,
                    BothCompartmentsPumped = bothCompartmentsPumped.SelectedIndex == -1 ? "" : bothCompartmentsPumped.SelectedItem.ToString(),
                    ReasonBothNotPumped = string.IsNullOrEmpty(reasonBothNotPumped.Text) ? "" : reasonBothNotPumped.Text,
                    SepticTankType = septicTankType.SelectedIndex == -1 ? "" : septicTankType.SelectedItem.ToString(),
                    SepticTankTypeOther = string.IsNullOrEmpty(septicTankTypeOther.Text) ? "" : septicTankTypeOther.Text,
                    CondOfTank = condOfTank.SelectedIndex == -1 ? "" : condOfTank.SelectedItem.ToString(),
                    CondOfTankRepairsRecomm = string.IsNullOrEmpty(condOfTankRepairsRecomm.Text) ? "" : condOfTankRepairsRecomm.Text,
                    CondOfTankRepairsRecommCompleted = tankRepairs,
                    CondSepticEllsTees = condSepticEllsTees.SelectedIndex == -1 ? "" : condSepticEllsTees.SelectedItem.ToString(),
                    CondSepticEllsTeesRepairsRecomm = string.IsNullOrEmpty(condSepticEllsTeesRepairsRecomm.Text) ? "" : condSepticEllsTeesRepairsRecomm.Text,
                    CondSepticEllsTeesRepairsRecommCompleted = ellsTeesRepairs,
                    CondTankTopLids = condTankTopLids.SelectedIndex == -1 ? "" : condTankTopLids.SelectedItem.ToString(),
                    CondTankTopLidsRepairsRecomm = string.IsNullOrEmpty(condOfTankTopLidsRepairsRecomm.Text) ? "" : condOfTankTopLidsRepairsRecomm.Text,
                    CondTankTopLidsRepairsRecommCompleted = tankTopLidsRepairs,
                    CondTankSideBottom = condTankSideBottom.SelectedIndex == -1 ? "" : condTankSideBottom.SelectedItem.ToString(),
                    CondTankSideBottomRepairsRecomm = string.IsNullOrEmpty(condTankSideBottomRepairsRecomm.Text) ? "" : condTankSideBottomRepairsRecomm.Text,
                    CondTankSideBottomRepairsRecommCompleted = tankSideBottomRepairs,
                    CondBaffles = condBaffles.SelectedIndex == -1 ? "" : condBaffles.SelectedItem.ToString(),
                    CondBafflesRepairsRecomm = string.IsNullOrEmpty(condBafflesRepairsRecomm.Text) ? "" : condBafflesRepairsRecomm.Text,
                    CondBafflesRepairsRecommCompleted = bafflesRepairs,
                    OperationalLevel = operationalLevel.SelectedIndex == -1 ? "" : operationalLevel.SelectedItem.ToString(),

                    LeachingSystemPresentPastHigh = "",
                    LeachingSystemFlowTestDone = leachingSystemFlowTestDone.SelectedIndex == -1 ? "" : leachingSystemFlowTestDone.SelectedItem.ToString(),
                    LeachingSystemFlowTestTime = leachingSystemFlowTestTime.SelectedIndex == -1 ? "" : leachingSystemFlowTestTime.SelectedItem.ToString(),
                    LeachingSystemFlowTestTimeOther = string.IsNullOrEmpty(leachingSystemFlowTestTimeOther.Text) ? "" : leachingSystemFlowTestTimeOther.Text,
                    LeachingSystemFlowTestWaterAmount = "",

                    LeachingSystemFlowbackWhilePumping = leachingSystemFlowbackWhilePumping.SelectedIndex == -1 ? "" : leachingSystemFlowbackWhilePumping.SelectedItem.ToString(),
                    LeachingSystemSignsSurfacingEffluent = leachingSystemSignsSurfacingEffluent.SelectedIndex == -1 ? "" : leachingSystemSignsSurfacingEffluent.SelectedItem.ToString(),
                    LeachingSystemSignsSurfacingEffluentLocation = string.IsNullOrEmpty(leachingSystemSignsSurfacingEffluentLocation.Text) ? "" : leachingSystemSignsSurfacingEffluentLocation.Text,
                    LeachingSystemSeparateGreywaterDischarge = leachingSystemSeparateGreywaterDischarge.SelectedIndex == -1 ? "" : leachingSystemSeparateGreywaterDischarge.SelectedItem.ToString(),

                    LeachingSystemSeparateGreywaterDischargeLocation = string.IsNullOrEmpty(leachingSystemSeparateGreywaterDischargeLocation.Text)
                        ? ""
                        : leachingSystemSeparateGreywaterDischargeLocation.Text,

                    LeachingSystemComponentNotes = string.IsNullOrEmpty(leachingSystemComponentNotes.Text)
                        ? ""
                        : leachingSystemComponentNotes.Text,
                    
                    LeachRisersPresent = leachriserspresent.SelectedIndex == -1 ? "" : leachriserspresent.SelectedItem.ToString(),
                    LeachRisersWaterLevel = string.IsNullOrEmpty(leachriserswaterlevel.Text) ? "" : leachriserswaterlevel.Text,

                    SystemLocationDescription = string.IsNullOrEmpty(systemLocationDescription.Text) ? "" : systemLocationDescription.Text,
                    GPSTankLat = string.IsNullOrEmpty(TankGPSLat.Text) ? "" : TankGPSLat.Text,
                    GPSTankLong = string.IsNullOrEmpty(TankGPSLong.Text) ? "" : TankGPSLong.Text,
                    GPSLeachBeginningLat = string.IsNullOrEmpty(LeachGPSLatStart.Text) ? "" : LeachGPSLatStart.Text,
                    GPSLeachBeginningLong = string.IsNullOrEmpty(LeachGPSLongStart.Text) ? "" : LeachGPSLongStart.Text,
                    GPSLeachEndLat = string.IsNullOrEmpty(LeachGPSLatEnd.Text) ? "" : LeachGPSLatEnd.Text,
                    GPSLeachEndLong = string.IsNullOrEmpty(LeachGPSLongEnd.Text) ? "" : LeachGPSLongEnd.Text,

                    WaterGPSLat = string.IsNullOrEmpty(WaterGPSLat.Text) ? "" : WaterGPSLat.Text,
                    WaterGPSLong = string.IsNullOrEmpty(WaterGPSLong.Text) ? "" : WaterGPSLong.Text,

                    STPIRtankImage = string.IsNullOrEmpty(Tank_imageData64bit) ? DefaultImage() : Tank_imageData64bit,
                    STPIRtankImageTwo = string.IsNullOrEmpty(Tank_imageTwoData64bit) ? DefaultImage() : Tank_imageTwoData64bit,
                    STPIRleachImage = string.IsNullOrEmpty(Leach_imageData64bit) ? DefaultImage() : Leach_imageData64bit,
                    STPIRleachImageTwo = string.IsNullOrEmpty(Leach_imageTwoData64bit) ? DefaultImage() : Leach_imageTwoData64bit,

                    EmployeeName = employeeName.Text,
                    MozzyPrez = mozzyPrez.SelectedIndex == -1 ? " " : mozzyPrez.SelectedItem.ToString(),
                    FlowMeterGals = string.IsNullOrEmpty(flowMeterGals.Text) ? " " : flowMeterGals.Text,
                  
                };

                //Determine which signature image is implemented in the form.
                if (!signaturePhotoImage.IsBlank)
                {
                    // The pad is rendered to PNG only when it has strokes; the using block
                    // disposes the stream once its bytes are read.
                    using (System.IO.Stream stream = await signaturePhotoImage.GetImageStreamAsync(SignatureImageFormat.Png)) { 

                        // The buffer is sized to the whole stream length, filled, and then
                        // base64-encoded to match the format of the photo fields.
                        long length = stream.Length;
                        Byte[] streamByteArray = new Byte[length];
                        stream.Read(streamByteArray, 0, (int)length);
                        EmployeeSigImageData64bit = System.Convert.ToBase64String(streamByteArray);
                    }
                }

                // Set after the initializer because the signature needs an await, which an object
                // initializer cannot contain.
                stpirModel.EmployeeSignatureImage = string.IsNullOrEmpty(EmployeeSigImageData64bit) ? DefaultImage() : EmployeeSigImageData64bit;

                // A new key is fetched on every save, even when BarrelIndex already holds a name
                // and the key goes unused.
                var nextBarrel = Helper.GetNextValidBarrelKey();

                // A non-empty BarrelIndex is kept as the job name; only a null or empty one takes
                // the next barrel key.
                var jobName = string.IsNullOrEmpty(BarrelIndex) ? nextBarrel : BarrelIndex;
                // The saved model is built from the finished stpirModel, so every field, including
                // the signature, must be set before this point.
                var stpirModelWithName = new SavedSTPIRModel(stpirModel)
                {
                    JobName = jobName
                };
           
                // The method stores nothing itself. The model and STPIRcm are passed to the popup,
                // and the handler ends after the push completes.
                await PopupNavigation.Instance.PushAsync(new ValdeVio.Views.SetJobName(stpirModelWithName,STPIRcm));
            }
            catch (Exception)
            {
                // The exception is discarded, so the user sees only the generic message below.
                // The alert is shown through the parent page, so this page must be hosted inside a
                // Page when saving.
                await ((Page)Parent).DisplayAlert("Error In Saving", "Something went wrong. Please try again.", "OK");
            }
        }

        /// <summary>
        /// Returns the embedded resource "ValdeVio.Images.NoImage.jpg" as a base64 string. The
        /// resource name follows the assembly's default namespace and the folder path, so renaming
        /// either changes it.
        /// </summary>
        public string DefaultImage()
        {
            string base64String = "";
            // The assembly is found through the runtime type of this page, and it has to be the
            // assembly that embeds the placeholder picture.
            var assembly = GetType().GetTypeInfo().Assembly;
            // GetManifestResourceStream returns null for an unknown resource name, and
            // stream.Length would then throw a NullReferenceException. This happens inside
            // OkaySaveIt's try block and ends in the generic alert.
            using (Stream stream = assembly.GetManifestResourceStream("ValdeVio.Images.NoImage.jpg"))
            {

                long length = stream.Length;
                Byte[] streamByteArray = new Byte[length];
                stream.Read(streamByteArray, 0, (int)length);
                // The resource is read again on every call, so one save can read it up to five
                // times, once for each missing photo or signature.
                base64String = System.Convert.ToBase64String(streamByteArray);
            }
            return base64String;
        }

        /// <summary>
        /// Formats a parcel number as three, three and two characters separated by dashes, with any
        /// remaining characters appended after a space. The caller passes only non-empty text, and
        /// a null parcel would throw here.
        /// </summary>
        public static string GetAPNWithDashes(string parcel)
        {
            // Returns the text unchanged only when it fails int parsing and already has a dash, as
            // with "123-456-78". Text without a dash is formatted even when it is not numeric, so
            // "ABC12345" becomes "ABC-123-45".
            if (!IsNumeric(parcel) && parcel.Contains("-"))
            {
                return parcel;
            }
            // Text shorter than eight characters skips both branches and is returned as typed, so
            // "12345" stays "12345".
            var apnString = parcel;
            // Exactly eight characters: "12345678" becomes "123-456-78".
            if(parcel.Length == 8)
            {
                apnString = $"{parcel.Substring(0, 3)}-{parcel.Substring(3, 3)}-{parcel.Substring(6, 2)}";
            }
            // More than eight characters: "1234567890" becomes "123-456-78 90", with everything
            // past the eighth character kept after the space.
            if (parcel.Length > 8)
            {
                apnString = $"{parcel.Substring(0, 3)}-{parcel.Substring(3, 3)}-{parcel.Substring(6, 2)}" + " " + parcel.Substring(8); //Add the apn number plus the other parameters
            }
            return apnString;
        }

        /// <summary>
        /// Tests the text with int.TryParse under the current culture. A value is numeric here only
        /// if it fits in the Int32 range, so a ten-digit parcel such as "1234567890" counts as
        /// non-numeric.
        /// </summary>
        static bool IsNumeric(string value)
        {
            // The discard ignores the parsed number, because only the success flag decides the
            // early return in GetAPNWithDashes.
            return int.TryParse(value, out _);
        }

    }
}
