/*
 * Checks the septic report form when the user confirms submission and, if the check passes, turns
 * the form into a report record and uploads it. The selected reason for pumping picks one of five
 * sets of required fields. Each check marks the failing control in red, shows an alert through the
 * parent page and returns, so one tap reports at most one problem. The checks also fill locals
 * that the later record-building step reads: five repair-completed flags and the base64 signature.
 * Building the record reads every control whatever set was checked, using a single space for blank
 * entries, then shows a busy popup around the upload and opens a new page afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ValdeVio.Helpers;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SignaturePad.Forms;

namespace ValdeVio
{
    public partial class SubmitSepticReportPage : ContentPage
    {
        /// <summary>
        /// Event handler for the confirm action, so it is async void and its result is seen only
        /// through alerts, colors and navigation. The whole method is one long chain of early
        /// returns followed by a single try block. A maintainer adding a field must add its check
        /// to every branch that should require it, and its mapping to the record-building block,
        /// which runs for all branches alike. Validation needs no order between branches, but
        /// within a branch the first failing check wins.
        /// </summary>
        private async void OkaySubmitIt(object sender, EventArgs e)
        {
            // Stays empty until one of the signature-reading blocks runs. Every branch that can
            // fall through to the upload runs such a block, and each returns when the pad or its
            // stream is null. So when the record is built this holds the base64 text of the PNG
            // bytes that were read.
            string signatureResults = "";
            // The five repair-completed flags start as "No" and become "Yes" only inside the
            // branches that check repair conditions. The Septic branch can set only this first
            // flag. The two full-inspection branches can set all five. The Chemical and Sewer
            // branches set none, so their reports always carry "No" in all five.
            string CondOfTankRepairsRecommCompleted = "No";
            string CondSepticEllsTeesRecommCompleted = "No";
            string CondOfTankTopLidsRepairsRecommCompleted = "No";
            string CondTankSideBottomRecommCompleted = "No";
            string CondBafflesRepairsRecommCompleted = "No";
            // This must run first. Every later branch test calls SelectedItem.ToString() on this
            // picker, and with no selection SelectedItem is null, which would throw before any
            // alert could be shown. An index of -1 is how the picker reports that nothing is
            // selected.
            if (reasonForPumping.SelectedIndex == -1)
            {
                // Picker controls have no placeholder text, so a missing choice is marked by
                // turning the title red. Text entries are marked through PlaceholderColor instead,
                // which only shows while the entry is empty.
                reasonForPumping.TitleColor = Xamarin.Forms.Color.Red;
                await ((Page)Parent).DisplayAlert("Step 1 Error", "Reason for pumping cannot be empty!", "OK");
                return;
            }
            else if (reasonForPumping.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(reasonForPumpingOther.Text))
            {
                // Placeholder text shows only while an entry is empty, which is exactly the
                // failing case here, so the red hint is visible at once. The entry is required
                // only when the reason is exactly "Other". Any other reason leaves it optional,
                // and the record then stores a single space.
                reasonForPumpingOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                await ((Page)Parent).DisplayAlert("Step 1 Error", "Reason for pumping other cannot be empty!", "OK");
                return;
            }

            // The branches match on substrings and are tried in the order Chemical (with Out Of
            // County, which shows the same fields), Septic, Sewer. A reason containing more than
            // one of these words is validated only by the first matching branch.
            if (reasonForPumping.SelectedItem.ToString().Contains("Chemical") || reasonForPumping.SelectedItem.ToString() == "Out Of County")
            {
                // For reasons containing "Chemical", or exactly "Out Of County", only four things
                // are required: sludge disposal location, gallons pumped, the signature and the
                // employee name. Address, requestor and tank fields may stay blank. The record
                // step then writes a single space for each of them, or "CA" for the owner state.
                if (sludgeDisposalLocation.SelectedIndex == -1)
                {
                    sludgeDisposalLocation.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Sludge Disposal Location cannot be empty!", "OK");
                    return;
                }
                // Same pattern as the reason picker: first a selection is required, then the
                // free-text entry is required only when the choice is "Other". Both gallons fields
                // are sent, so a choice other than "Other" still carries any leftover text in
                // SepticTankGallonsPumpedOther.
                if (septicTankGallonsPumped.SelectedIndex == -1)
                {
                    septicTankGallonsPumped.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Gallons Pumped cannot be empty!", "OK");
                    return;
                }
                else if (septicTankGallonsPumped.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(septicTankGallonsPumpedOther.Text))
                {
                    septicTankGallonsPumpedOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Gallons Pumped other cannot be empty!", "OK");
                    return;
                }
                // signaturePhotoImage is checked for null before its stream is requested. A null
                // pad and a null stream both give the same alert, so the user sees one message for
                // both.
                if (signaturePhotoImage == null)
                {
                    await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name signature cannot be empty!", "OK");
                    return;
                }
                else
                {
                    // The pad's drawing is requested as PNG. The using block disposes the stream
                    // on every exit, including the early return when the stream is null.
                    using (Stream memorystreamSignature = await signaturePhotoImage.GetImageStreamAsync(SignatureImageFormat.Png))
                    {
                        // A null stream is handled like a missing pad: the same Step 6 alert, then
                        // return. The using statement accepts a null value without throwing.
                        if (memorystreamSignature == null)
                        {
                            await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name signature cannot be empty!", "OK");
                            return;
                        }
                        else
                        {
                            // The whole stream is read into one array sized from Length, then
                            // base64-encoded. Base64 yields 4 characters for every 3 bytes,
                            // rounded up. For example, 1000 PNG bytes become 4 × ceil(1000 / 3) =
                            // 1336 characters.
                            long lengthSignatureStream = memorystreamSignature.Length;
                            byte[] signatureBytes = new byte[lengthSignatureStream];
                            memorystreamSignature.Read(signatureBytes, 0, (int)lengthSignatureStream);
                            // This value stays in signatureResults and is copied unchanged into
                            // EmployeeSignatureImage when the record is built.
                            signatureResults = Convert.ToBase64String(signatureBytes);
                        }
                    }
                }
                // In this branch, and in the Septic and Sewer branches, the employee name is
                // checked after the signature. The two full-inspection branches check the name
                // first. When both are missing, the alert therefore differs by branch.
                if (string.IsNullOrEmpty(employeeName.Text))
                {
                    employeeName.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name cannot be empty!", "OK");
                    return;
                }
            }
            else if (reasonForPumping.SelectedItem.ToString().Contains("Septic"))
            {
                // The Septic branch first checks five job fields in one else-if chain: APN,
                // business name, street, city, then zip. Only the first gap found is reported.
                // Here the alert is awaited before the placeholder turns red, so the red mark
                // appears only after the alert is closed.
                if (string.IsNullOrEmpty(APN.Text))
                {
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "APN cannot be empty!", "OK");
                    APN.PlaceholderColor = Xamarin.Forms.Color.Red;
                    return;
                }
                else if (string.IsNullOrEmpty(BusinessName.Text))
                {
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Business Name cannot be empty!", "OK");
                    BusinessName.PlaceholderColor = Xamarin.Forms.Color.Red;
                    return;
                }
                else if (string.IsNullOrEmpty(jobStreet.Text))
                {
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Job Street cannot be empty!", "OK");
                    jobStreet.PlaceholderColor = Xamarin.Forms.Color.Red;
                    return;
                }
                else if (jobCity.SelectedIndex == -1)
                {
                    // The job city comes from a picker, so the test is on SelectedIndex rather
                    // than on text. The record step later reads SelectedItem only when the index
                    // is not -1.
                    jobCity.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Job City cannot be empty!", "OK");
                    return;
                }
                else if (string.IsNullOrEmpty(jobZipCode.Text))
                {
                    // The zip code is only checked for being non-empty. Its content and length are
                    // not checked here, so any text passes.
                    jobZipCode.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Job Zip Code cannot be empty!", "OK");
                    return;
                }

                // The requestor checks form their own chain, separate from the job-address chain
                // above. A zip-code failure returns before this point, so at most one of these
                // alerts shows per tap.
                if (string.IsNullOrEmpty(requestorFirstName.Text))
                {
                    requestorFirstName.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor First Name cannot be empty!", "OK");
                    return;
                }
                else if (string.IsNullOrEmpty(requestorLastName.Text))
                {
                    requestorLastName.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Last Name cannot be empty!", "OK");
                    return;
                }
                else if (string.IsNullOrEmpty(requestorEmail.Text))
                {
                    // An empty email gets its own message before the format test runs. The pattern
                    // match needs non-null text, and the earlier IsNullOrEmpty test guarantees it.
                    requestorEmail.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Email cannot be empty!", "OK");
                    return;
                }
                else if (!Regex.IsMatch(requestorEmail.Text, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                {
                    // Reached when the pattern above rejects the text. The pattern is anchored at
                    // both ends, so the whole entry must match, not just part of it. Matching
                    // ignores case and is limited to 250 milliseconds by the timeout argument. A
                    // failing address already has text, so the red placeholder set here does not
                    // show until the entry is cleared.
                    requestorEmail.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Email is not formatted correctly!", "OK");
                    return;
                }

                // Property use needs a choice, and the "Other" choice also needs the free-text
                // entry. Picker and entry are sent as separate fields, PropertyUse and
                // PropertyUseOther.
                if (propertyUsePicker.SelectedIndex == -1)
                {
                    propertyUsePicker.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Use cannot be empty!", "OK");
                    return;
                }
                else if (propertyUsePicker.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(propertyUseOther.Text))
                {
                    propertyUseOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Use Other cannot be empty!", "OK");
                    return;
                }
                // Every branch requires a sludge disposal location. That is why the record step
                // can call sludgeDisposalLocation.SelectedItem.ToString() without its usual index
                // check.
                if (sludgeDisposalLocation.SelectedIndex == -1)
                {
                    sludgeDisposalLocation.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Sludge Disposal Location cannot be empty!", "OK");
                    return;
                }
                // Gallons pumped is checked the same way as in the Chemical branch: a choice is
                // required, and "Other" also needs text.
                if (septicTankGallonsPumped.SelectedIndex == -1)
                {
                    septicTankGallonsPumped.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Gallons Pumped cannot be empty!", "OK");
                    return;
                }
                else if (septicTankGallonsPumped.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(septicTankGallonsPumpedOther.Text))
                {
                    septicTankGallonsPumpedOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Gallons Pumped other cannot be empty!", "OK");
                    return;
                }
                // Tank size is required in the Septic branch but not in the Chemical or Sewer
                // branches. There the record falls back to a single space.
                if (septicTankSize.SelectedIndex == -1)
                {
                    septicTankSize.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Size cannot be empty!", "OK");
                    return;
                }
                else if (septicTankSize.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(septicTankSizeOther.Text))
                {
                    septicTankSizeOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Size Other cannot be empty!", "OK");
                    return;
                }
                // The condition-of-tank chain has four links, and each is tried only if the ones
                // before it did not match. Take a condition other than "Acceptable": an empty
                // recommendation stops at link two; a filled one with no completion choice stops
                // at link three. "Acceptable" skips links two and three and goes straight to the
                // completion test.
                if (condOfTank.SelectedIndex == -1)
                {
                    condOfTank.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Tank cannot be empty!", "OK");
                    return;
                }
                else if (condOfTank.SelectedItem.ToString() != "Acceptable" && string.IsNullOrEmpty(condOfTankRepairsRecomm.Text))
                {
                    condOfTankRepairsRecomm.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Repairs Recommendation cannot be empty!", "OK");
                    return;
                }
                else if (condOfTank.SelectedItem.ToString() != "Acceptable" && TankRepairsCompleted.SelectedIndex == -1)
                {
                    TankRepairsCompleted.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Repairs Completed cannot be empty!", "OK");
                    return;
                }
                else if (TankRepairsCompleted.SelectedIndex != -1 && TankRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
                {
                    // Only this completion flag is set in the Septic branch; the other four stay
                    // "No". The test is Contains("Yes"), so any completion option whose text
                    // includes "Yes" counts. It runs only when none of the three checks above
                    // matched, so with an "Acceptable" condition a "Yes" still selected in the
                    // completion picker also sets the flag.
                    CondOfTankRepairsRecommCompleted = "Yes";
                }

                // Latitude and longitude are separate entries with the same alert text, so the
                // message does not say which one is empty. They are only checked for being
                // non-empty, not parsed as numbers.
                if (string.IsNullOrEmpty(TankGPSLat.Text))
                {
                    TankGPSLat.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 4 Error", "Septic Tank GPS Notes cannot be empty!", "OK");
                    return;
                }
                if (string.IsNullOrEmpty(TankGPSLong.Text))
                {
                    TankGPSLong.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 4 Error", "Septic Tank GPS Notes cannot be empty!", "OK");
                    return;
                }
                // Tank_imageData64bit is a page field that this method only reads. An empty or
                // null value means no tank photo, which blocks the Septic and both full-inspection
                // branches. The other branches let the record substitute DefaultImage().
                if (string.IsNullOrEmpty(Tank_imageData64bit))
                {
                    await ((Page)Parent).DisplayAlert("Step 5 Error", "Tank Photo cannot be empty!", "OK");
                    return;
                }
                // Same signature handling as the Chemical branch. Every branch that reaches the
                // upload fills signatureResults this way.
                if (signaturePhotoImage == null)
                {
                    await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name signature cannot be empty!", "OK");
                    return;
                }
                else
                {
                    // The stream is disposed when the using block ends, whether the code returns
                    // on a null stream or goes on to encode.
                    using (Stream memorystreamSignature = await signaturePhotoImage.GetImageStreamAsync(SignatureImageFormat.Png))
                    {
                        if (memorystreamSignature == null)
                        {
                            await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name signature cannot be empty!", "OK");
                            return;
                        }
                        else
                        {
                            // The bytes are read and encoded exactly as in the Chemical branch.
                            // The result replaces the empty starting value of signatureResults.
                            long lengthSignatureStream = memorystreamSignature.Length;
                            byte[] signatureBytes = new byte[lengthSignatureStream];
                            memorystreamSignature.Read(signatureBytes, 0, (int)lengthSignatureStream);
                            signatureResults = Convert.ToBase64String(signatureBytes);
                        }
                    }
                }
                // In this branch too the employee name comes last, after the signature has been
                // read.
                if (string.IsNullOrEmpty(employeeName.Text))
                {
                    employeeName.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name cannot be empty!", "OK");
                    return;
                }
            }
            else if (reasonForPumping.SelectedItem.ToString().Contains("Sewer"))
            {
                // The Sewer branch repeats the Septic identity, requestor, property-use, sludge
                // and gallons checks. It leaves out tank size, condition of tank, tank GPS and
                // tank photo. For a sewer reason those fields may stay blank, and the
                // repair-completed flags stay "No".
                if (string.IsNullOrEmpty(APN.Text))
                {
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "APN cannot be empty!", "OK");
                    APN.PlaceholderColor = Xamarin.Forms.Color.Red;
                    return;
                }
                else if (string.IsNullOrEmpty(BusinessName.Text))
                {
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Business Name cannot be empty!", "OK");
                    BusinessName.PlaceholderColor = Xamarin.Forms.Color.Red;
                    return;
                }
                else if (string.IsNullOrEmpty(jobStreet.Text))
                {
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Job Street cannot be empty!", "OK");
                    jobStreet.PlaceholderColor = Xamarin.Forms.Color.Red;
                    return;
                }
                else if (jobCity.SelectedIndex == -1)
                {
                    jobCity.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Job City cannot be empty!", "OK");
                    return;
                }
                else if (string.IsNullOrEmpty(jobZipCode.Text))
                {
                    jobZipCode.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Job Zip Code cannot be empty!", "OK");
                    return;
                }

                // The requestor name and email rules are the same as in the Septic branch:
                // non-empty first and last name, then a non-empty email that must match the
                // anchored pattern.
                if (string.IsNullOrEmpty(requestorFirstName.Text))
                {
                    requestorFirstName.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor First Name cannot be empty!", "OK");
                    return;
                }
                else if (string.IsNullOrEmpty(requestorLastName.Text))
                {
                    requestorLastName.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Last Name cannot be empty!", "OK");
                    return;
                }
                else if (string.IsNullOrEmpty(requestorEmail.Text))
                {
                    requestorEmail.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Email cannot be empty!", "OK");
                    return;
                }
                else if (!Regex.IsMatch(requestorEmail.Text, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                {
                    // Only reached when the email text is present but rejected by the 250
                    // millisecond, case-insensitive pattern match above.
                    requestorEmail.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Email is not formatted correctly!", "OK");
                    return;
                }

                // Property use and its "Other" text are required here as in the Septic branch,
                // before the sludge and gallons checks.
                if (propertyUsePicker.SelectedIndex == -1)
                {
                    propertyUsePicker.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Use cannot be empty!", "OK");
                    return;
                }
                else if (propertyUsePicker.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(propertyUseOther.Text))
                {
                    propertyUseOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Use Other cannot be empty!", "OK");
                    return;
                }
                // The sludge location is required here too, which keeps the unguarded SelectedItem
                // read in the record step valid for this branch.
                if (sludgeDisposalLocation.SelectedIndex == -1)
                {
                    sludgeDisposalLocation.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 1 Error", "Sludge Disposal Location cannot be empty!", "OK");
                    return;
                }
                // The gallons pumped choice and its "Other" text are the last field checks before
                // the signature in this branch.
                if (septicTankGallonsPumped.SelectedIndex == -1)
                {
                    septicTankGallonsPumped.TitleColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Gallons Pumped cannot be empty!", "OK");
                    return;
                }
                else if (septicTankGallonsPumped.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(septicTankGallonsPumpedOther.Text))
                {
                    septicTankGallonsPumpedOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Gallons Pumped other cannot be empty!", "OK");
                    return;
                }
                // The signature is read here, then the employee name is checked. Both are required
                // in every branch, so EmployeeName in the record is never empty.
                if (signaturePhotoImage == null)
                {
                    await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name signature cannot be empty!", "OK");
                    return;
                }
                else
                {
                    // The PNG stream is requested and disposed in the same way as in the branches
                    // above.
                    using (Stream memorystreamSignature = await signaturePhotoImage.GetImageStreamAsync(SignatureImageFormat.Png))
                    {
                        if (memorystreamSignature == null)
                        {
                            await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name signature cannot be empty!", "OK");
                            return;
                        }
                        else
                        {
                            // Reads the full stream into a byte array and keeps its base64 text
                            // for the record.
                            long lengthSignatureStream = memorystreamSignature.Length;
                            byte[] signatureBytes = new byte[lengthSignatureStream];
                            memorystreamSignature.Read(signatureBytes, 0, (int)lengthSignatureStream);
                            signatureResults = Convert.ToBase64String(signatureBytes);
                        }
                    }
                }
                // The last check in the Sewer branch. Passing it leads straight to building the
                // record.
                if (string.IsNullOrEmpty(employeeName.Text))
                {
                    employeeName.PlaceholderColor = Xamarin.Forms.Color.Red;
                    await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name cannot be empty!", "OK");
                    return;
                }
            }
            else
            {
                // Reasons that match none of the earlier tests reach this point, and that includes
                // "Other". Only an exact "Sale Inspection" takes the first sub-branch. Every other
                // reason takes the sub-branch that follows. The two apply nearly the same
                // full-inspection checks, but only "Sale Inspection" requires the flow meter
                // gallons.
                if (reasonForPumping.SelectedItem.ToString() == "Sale Inspection")
                {
                    // A last-pumped date is required only in the full-inspection branches. In the
                    // other branches it is optional, but if text is present it is still parsed
                    // when the record is built.
                    if (string.IsNullOrEmpty(lastPumpedDate.Text))
                    {
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Last Pumped Date cannot be empty!", "OK");
                        lastPumpedDate.PlaceholderColor = Xamarin.Forms.Color.Red;
                        return;
                    }
                    try
                    {
                        // The parse result is thrown away; the call only tests whether the text is
                        // a date. Convert.ToDateTime uses the current culture. Under a month-first
                        // culture "01/01/2023", the form shown in the alert, parses, while a month
                        // value of 13 would throw and show the format alert.
                        Convert.ToDateTime(lastPumpedDate.Text);
                    }
                    catch (Exception)
                    {
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Last Pumped Date must be like this: 01/01/2023", "OK");
                        // The entry already holds text at this point, so the placeholder would not
                        // show. The text itself is turned red instead. Nothing in this method
                        // turns it back.
                        lastPumpedDate.TextColor = Xamarin.Forms.Color.Red;
                        return;
                    }
                    // The full-inspection branches do not require a business name, unlike the
                    // Septic and Sewer branches. The chain here goes APN, street, city, zip.
                    if (string.IsNullOrEmpty(APN.Text))
                    {
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "APN cannot be empty!", "OK");
                        APN.PlaceholderColor = Xamarin.Forms.Color.Red;
                        return;
                    }
                    else if (string.IsNullOrEmpty(jobStreet.Text))
                    {
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Job Street cannot be empty!", "OK");
                        jobStreet.PlaceholderColor = Xamarin.Forms.Color.Red;
                        return;
                    }
                    else if (jobCity.SelectedIndex == -1)
                    {
                        jobCity.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Job City cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(jobZipCode.Text))
                    {
                        jobZipCode.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Job Zip Code cannot be empty!", "OK");
                        return;
                    }

                    // The property owner's full address is required only in the full-inspection
                    // branches. The owner state is a picker, checked through its index. When it is
                    // unselected in other branches, the record defaults the state to "CA".
                    if (string.IsNullOrEmpty(propertyOwnerFirstName.Text))
                    {
                        propertyOwnerFirstName.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner First Name cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(propertyOwnerLastName.Text))
                    {
                        propertyOwnerLastName.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner Last Name cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(propertyOwnerStreet.Text))
                    {
                        propertyOwnerStreet.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner Street cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(propertyOwnerCity.Text))
                    {
                        propertyOwnerCity.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner City cannot be empty!", "OK");
                        return;
                    }
                    else if (propertyOwnerStatePicker.SelectedIndex == -1)
                    {
                        propertyOwnerStatePicker.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner State cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(propertyOwnerZipCode.Text))
                    {
                        propertyOwnerZipCode.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner Zip Code cannot be empty!", "OK");
                        return;
                    }

                    // The requestor checks run after the owner checks, so an empty owner field is
                    // reported before any requestor problem.
                    if (string.IsNullOrEmpty(requestorFirstName.Text))
                    {
                        requestorFirstName.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor First Name cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(requestorLastName.Text))
                    {
                        requestorLastName.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Last Name cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(requestorEmail.Text))
                    {
                        requestorEmail.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Email cannot be empty!", "OK");
                        return;
                    }
                    else if (!Regex.IsMatch(requestorEmail.Text, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                    {
                        requestorEmail.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Email is not formatted correctly!", "OK");
                        return;
                    }

                    if (propertyUsePicker.SelectedIndex == -1)
                    {
                        propertyUsePicker.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Use cannot be empty!", "OK");
                        return;
                    }
                    else if (propertyUsePicker.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(propertyUseOther.Text))
                    {
                        propertyUseOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Use Other cannot be empty!", "OK");
                        return;
                    }
                    // Occupancy, system type, system number, tank number and sludge location are
                    // one else-if chain, so only the first missing choice is reported. All five
                    // are pickers, so each test is on SelectedIndex.
                    if (propertyOccupiedPicker.SelectedIndex == -1)
                    {
                        propertyOccupiedPicker.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Occupied cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankSystemType.SelectedIndex == -1)
                    {
                        septicTankSystemType.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "System Type cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankSystemNum.SelectedIndex == -1)
                    {
                        septicTankSystemNum.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "System Number cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankNumber.SelectedIndex == -1)
                    {
                        septicTankNumber.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Tank Number cannot be empty!", "OK");
                        return;
                    }
                    else if (sludgeDisposalLocation.SelectedIndex == -1)
                    {
                        sludgeDisposalLocation.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Sludge Disposal Location cannot be empty!", "OK");
                        return;
                    }
                    // Tank use is a picker required only in the full-inspection branches. In other
                    // branches the record stores a single space for it.
                    if (septicTankUse.SelectedIndex == -1)
                    {
                        septicTankUse.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Use cannot be empty!", "OK");
                        return;
                    }
                    // When both compartments were not pumped ("No"), the reason entry becomes
                    // required. Any other choice leaves it optional, and its text is still sent if
                    // present.
                    if (bothCompartmentsPumped.SelectedIndex == -1)
                    {
                        bothCompartmentsPumped.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Both Compartment Pumped cannot be empty!", "OK");
                        return;
                    }
                    else if (bothCompartmentsPumped.SelectedItem.ToString() == "No" && string.IsNullOrEmpty(reasonBothNotPumped.Text))
                    {
                        reasonBothNotPumped.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Reason Both Compartments Not Pumped cannot be empty!", "OK");
                        return;
                    }
                    // Gallons pumped and its "Other" text follow the same rule as in every other
                    // branch.
                    if (septicTankGallonsPumped.SelectedIndex == -1)
                    {
                        septicTankGallonsPumped.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Gallons Pumped cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankGallonsPumped.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(septicTankGallonsPumpedOther.Text))
                    {
                        septicTankGallonsPumpedOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Gallons Pumped other cannot be empty!", "OK");
                        return;
                    }
                    // The flow meter gallons entry is required only in the "Sale Inspection"
                    // branch. In the other full-inspection branch it is not checked at all. Its
                    // value reaches the record as typed, or as a single space when empty.
                    if (string.IsNullOrEmpty(flowMeterGals.Text))
                    {
                        flowMeterGals.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Flow Meter Gallons cannot be empty!", "OK");
                        return;
                    }
                    // Operational level, tank type with its "Other" text, and tank size with its
                    // "Other" text form one chain. A missing tank type is therefore reported
                    // before a missing tank size.
                    if (operationalLevel.SelectedIndex == -1)
                    {
                        operationalLevel.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Operational level cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankType.SelectedIndex == -1)
                    {
                        septicTankType.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Type cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankType.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(septicTankTypeOther.Text))
                    {
                        septicTankTypeOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Type Other cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankSize.SelectedIndex == -1)
                    {
                        septicTankSize.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Size cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankSize.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(septicTankSizeOther.Text))
                    {
                        septicTankSizeOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Size Other cannot be empty!", "OK");
                        return;
                    }
                    // Tank depth must be non-empty. It is free text and is sent as typed.
                    if (string.IsNullOrEmpty(septicTankDepth.Text))
                    {
                        septicTankDepth.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Septic Tank Depth cannot be empty!", "OK");
                        return;
                    }
                    // Same four-link condition chain as the Septic branch. Here it is the first of
                    // five such chains, one per tank part, each setting its own completion flag.
                    if (condOfTank.SelectedIndex == -1)
                    {
                        condOfTank.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Tank cannot be empty!", "OK");
                        return;
                    }
                    else if (condOfTank.SelectedItem.ToString() != "Acceptable" && string.IsNullOrEmpty(condOfTankRepairsRecomm.Text))
                    {
                        condOfTankRepairsRecomm.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Repairs Recommendation cannot be empty!", "OK");
                        return;
                    }
                    else if (condOfTank.SelectedItem.ToString() != "Acceptable" && TankRepairsCompleted.SelectedIndex == -1)
                    {
                        TankRepairsCompleted.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Repairs Completed cannot be empty!", "OK");
                        return;
                    }
                    else if (TankRepairsCompleted.SelectedIndex != -1 && TankRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
                    {
                        // Sets the tank repair flag as in the Septic branch. The four chains below
                        // do the same for their own parts.
                        CondOfTankRepairsRecommCompleted = "Yes";
                    }
                    // Ells and tees use the same rules: a condition other than "Acceptable" needs
                    // a recommendation and a completion choice, and a completion choice containing
                    // "Yes" sets CondSepticEllsTeesRecommCompleted.
                    if (condSepticEllsTees.SelectedIndex == -1)
                    {
                        condSepticEllsTees.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Septic Ells Tees cannot be empty!", "OK");
                        return;
                    }
                    else if (condSepticEllsTees.SelectedItem.ToString() != "Acceptable" && string.IsNullOrEmpty(condSepticEllsTeesRepairsRecomm.Text))
                    {
                        condSepticEllsTeesRepairsRecomm.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Septic Ells Tees Recommendation cannot be empty!", "OK");
                        return;
                    }
                    else if (condSepticEllsTees.SelectedItem.ToString() != "Acceptable" && SepticEllsTeesRepairsCompleted.SelectedIndex == -1)
                    {
                        SepticEllsTeesRepairsCompleted.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Septic Ells Tees Repairs Completed cannot be empty!", "OK");
                        return;
                    }
                    else if (SepticEllsTeesRepairsCompleted.SelectedIndex != -1 && SepticEllsTeesRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
                    {
                        // This local feeds the record field
                        // CondSepticEllsTeesRepairsRecommCompleted, whose name differs slightly
                        // from the local's.
                        CondSepticEllsTeesRecommCompleted = "Yes";
                    }
                    // Top lids follow the same chain. Note that the recommendation entry's name is
                    // condOfTankTopLidsRepairsRecomm, while the condition picker's is
                    // condTankTopLids.
                    if (condTankTopLids.SelectedIndex == -1)
                    {
                        condTankTopLids.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Tank Top Lid cannot be empty!", "OK");
                        return;
                    }
                    else if (condTankTopLids.SelectedItem.ToString() != "Acceptable" && string.IsNullOrEmpty(condOfTankTopLidsRepairsRecomm.Text))
                    {
                        condOfTankTopLidsRepairsRecomm.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Top Lid Recommendation cannot be empty!", "OK");
                        return;
                    }
                    else if (condTankTopLids.SelectedItem.ToString() != "Acceptable" && TankTopLidsRepairsCompleted.SelectedIndex == -1)
                    {
                        TankTopLidsRepairsCompleted.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Top Lid Repairs Completed cannot be empty!", "OK");
                        return;
                    }
                    else if (TankTopLidsRepairsCompleted.SelectedIndex != -1 && TankTopLidsRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
                    {
                        // Feeds CondTankTopLidsRepairsRecommCompleted in the record.
                        CondOfTankTopLidsRepairsRecommCompleted = "Yes";
                    }
                    // Sides and bottom follow the same four-link chain, with their own
                    // recommendation entry and completion picker.
                    if (condTankSideBottom.SelectedIndex == -1)
                    {
                        condTankSideBottom.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Tank Sides Bottoms cannot be empty!", "OK");
                        return;
                    }
                    else if (condTankSideBottom.SelectedItem.ToString() != "Acceptable" && string.IsNullOrEmpty(condTankSideBottomRepairsRecomm.Text))
                    {
                        condTankSideBottomRepairsRecomm.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Sides Bottoms Recommendation cannot be empty!", "OK");
                        return;
                    }
                    else if (condTankSideBottom.SelectedItem.ToString() != "Acceptable" && TankSideBottomRepairsCompleted.SelectedIndex == -1)
                    {
                        TankSideBottomRepairsCompleted.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Sides Bottoms Repairs Completed cannot be empty!", "OK");
                        return;
                    }
                    else if (TankSideBottomRepairsCompleted.SelectedIndex != -1 && TankSideBottomRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
                    {
                        // Feeds CondTankSideBottomRepairsRecommCompleted in the record.
                        CondTankSideBottomRecommCompleted = "Yes";
                    }
                    // Baffles are the last of the five tank-part chains. After this, the checks
                    // move to the leach system fields of step 3.
                    if (condBaffles.SelectedIndex == -1)
                    {
                        condBaffles.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Baffles cannot be empty!", "OK");
                        return;
                    }
                    else if (condBaffles.SelectedItem.ToString() != "Acceptable" && string.IsNullOrEmpty(condBafflesRepairsRecomm.Text))
                    {
                        condBafflesRepairsRecomm.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Baffles Recommendation cannot be empty!", "OK");
                        return;
                    }
                    else if (condBaffles.SelectedItem.ToString() != "Acceptable" && BafflesRepairsCompleted.SelectedIndex == -1)
                    {
                        BafflesRepairsCompleted.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Baffles Repairs Completed cannot be empty!", "OK");
                        return;
                    }
                    else if (BafflesRepairsCompleted.SelectedIndex != -1 && BafflesRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
                    {
                        // Feeds CondBafflesRepairsRecommCompleted. For any chain not passed
                        // through, its flag keeps the starting "No".
                        CondBafflesRepairsRecommCompleted = "Yes";
                    }

                    // Risers-present is required. An exact "Yes" also requires the water level
                    // entry; any other choice leaves that entry optional.
                    if (leachriserspresent.SelectedIndex == -1)
                    {
                        leachriserspresent.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Risers Present cannot be empty!", "OK");
                        return;
                    }
                    else if (leachriserspresent.SelectedItem.ToString() == "Yes" && string.IsNullOrEmpty(leachriserswaterlevel.Text))
                    {
                        leachriserswaterlevel.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Risers Water Level cannot be empty!", "OK");
                        return;
                    }
                    if (leachingSystemFlowTestDone.SelectedIndex == -1)
                    {
                        leachingSystemFlowTestDone.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flow Test cannot be empty!", "OK");
                        return;
                    }
                    if (leachingSystemFlowTestDone.SelectedIndex == -1)
                    {
                        leachingSystemFlowTestDone.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flow Test been done cannot be empty!", "OK");
                        return;
                    }
                    else if (leachingSystemFlowTestDone.SelectedItem.ToString() == "Yes")
                    {
                        // Reached only when the flow test was marked exactly "Yes". A test time
                        // must then be chosen, and the "Other" time needs free text. With any
                        // other answer, the time fields are optional and are sent as a single
                        // space when blank.
                        if (leachingSystemFlowTestTime.SelectedIndex == -1)
                        {
                            leachingSystemFlowTestTime.TitleColor = Xamarin.Forms.Color.Red;
                            await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flow Test time cannot be empty!", "OK");
                            return;
                        }
                        else if (leachingSystemFlowTestTime.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(leachingSystemFlowTestTimeOther.Text))
                        {
                            leachingSystemFlowTestTimeOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                            await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flow Test Other cannot be empty!", "OK");
                            return;
                        }
                    }

                    // The flowback answer is required, but no follow-up entry depends on it.
                    if (leachingSystemFlowbackWhilePumping.SelectedIndex == -1)
                    {
                        leachingSystemFlowbackWhilePumping.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flowback while pumping cannot be empty!", "OK");
                        return;
                    }
                    // A "Yes" for surfacing effluent makes the location entry required, in the
                    // same pattern as the risers and greywater questions.
                    if (leachingSystemSignsSurfacingEffluent.SelectedIndex == -1)
                    {
                        leachingSystemSignsSurfacingEffluent.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flowback time cannot be empty!", "OK");
                        return;
                    }
                    else if (leachingSystemSignsSurfacingEffluent.SelectedItem.ToString() == "Yes" && string.IsNullOrEmpty(leachingSystemSignsSurfacingEffluentLocation.Text))
                    {
                        leachingSystemSignsSurfacingEffluentLocation.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Effluent Location cannot be empty!", "OK");
                        return;
                    }
                    // A "Yes" for separate greywater discharge makes its location entry required.
                    if (leachingSystemSeparateGreywaterDischarge.SelectedIndex == -1)
                    {
                        leachingSystemSeparateGreywaterDischarge.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Seperate Greywater cannot be empty!", "OK");
                        return;
                    }
                    else if (leachingSystemSeparateGreywaterDischarge.SelectedItem.ToString() == "Yes" && string.IsNullOrEmpty(leachingSystemSeparateGreywaterDischargeLocation.Text))
                    {
                        leachingSystemSeparateGreywaterDischargeLocation.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Seperate Greywater Location cannot be empty!", "OK");
                        return;
                    }
                    // Both free-text notes, leach components and system location, must be
                    // non-empty. They are the last step 3 and step 4 text checks before the GPS
                    // fields.
                    if (string.IsNullOrEmpty(leachingSystemComponentNotes.Text))
                    {
                        leachingSystemComponentNotes.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Components Notes cannot be empty!", "OK");
                        return;
                    }
                    if (string.IsNullOrEmpty(systemLocationDescription.Text))
                    {
                        systemLocationDescription.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 4 Error", "Septic System Notes cannot be empty!", "OK");
                        return;
                    }
                    // Tank GPS is required. The leach and water GPS entries below are optional and
                    // are filled in instead of rejected.
                    if (string.IsNullOrEmpty(TankGPSLat.Text))
                    {
                        TankGPSLat.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 4 Error", "Septic Tank GPS Notes cannot be empty!", "OK");
                        return;
                    }
                    if (string.IsNullOrEmpty(TankGPSLong.Text))
                    {
                        TankGPSLong.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 4 Error", "Septic Tank GPS Notes cannot be empty!", "OK");
                        return;
                    }
                    // Empty leach and water GPS entries get "0" written into the entry itself, so
                    // the form shows the zero afterwards. The record then sends "0" for them. In
                    // the branches without this step, the same empty entries are sent as a single
                    // space. For example, a blank LeachGPSLatStart becomes "0" here but " " for a
                    // Septic reason.
                    if (string.IsNullOrEmpty(LeachGPSLatStart.Text))
                    {
                        LeachGPSLatStart.Text = "0";
                    }
                    if (string.IsNullOrEmpty(LeachGPSLongStart.Text))
                    {
                        LeachGPSLongStart.Text = "0";
                    }
                    if (string.IsNullOrEmpty(LeachGPSLatEnd.Text))
                    {
                        LeachGPSLatEnd.Text = "0";
                    }
                    if (string.IsNullOrEmpty(LeachGPSLongEnd.Text))
                    {
                        LeachGPSLongEnd.Text = "0";
                    }
                    if (string.IsNullOrEmpty(WaterGPSLat.Text))
                    {
                        WaterGPSLat.Text = "0";
                    }
                    if (string.IsNullOrEmpty(WaterGPSLong.Text))
                    {
                        WaterGPSLong.Text = "0";
                    }
                    // A tank photo is required. The second tank photo and both leach photos are
                    // not checked; DefaultImage() fills them when empty.
                    if (string.IsNullOrEmpty(Tank_imageData64bit))
                    {
                        await ((Page)Parent).DisplayAlert("Step 5 Error", "Tank Photo cannot be empty!", "OK");
                        return;
                    }
                    // In the full-inspection branches the employee name is checked before the
                    // signature, the reverse of the shorter branches.
                    if (string.IsNullOrEmpty(employeeName.Text))
                    {
                        employeeName.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name cannot be empty!", "OK");
                        return;
                    }
                    // The signature is read last in this branch. On success, validation is over
                    // and control goes to the record-building block.
                    if (signaturePhotoImage == null)
                    {
                        await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name signature cannot be empty!", "OK");
                        return;
                    }
                    else
                    {
                        // The stream is requested as PNG and disposed when the block ends, as in
                        // the other branches.
                        using (Stream memorystreamSignature = await signaturePhotoImage.GetImageStreamAsync(SignatureImageFormat.Png))
                        {
                            if (memorystreamSignature == null)
                            {
                                await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name signature cannot be empty!", "OK");
                                return;
                            }
                            else
                            {
                                // The byte array is sized from the stream length and filled in one
                                // Read call before encoding.
                                long lengthSignatureStream = memorystreamSignature.Length;
                                byte[] signatureBytes = new byte[lengthSignatureStream];
                                memorystreamSignature.Read(signatureBytes, 0, (int)lengthSignatureStream);
                                signatureResults = Convert.ToBase64String(signatureBytes);
                            }
                        }
                    }
                }
                else
                {
                    // Any reason that is not "Sale Inspection" and matched no earlier test arrives
                    // here. That includes "Other" and any option without the words Chemical,
                    // Septic or Sewer. These checks match the "Sale Inspection" set except that
                    // flow meter gallons are not required.
                    if (string.IsNullOrEmpty(lastPumpedDate.Text))
                    {
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Last Pumped Date cannot be empty!", "OK");
                        lastPumpedDate.PlaceholderColor = Xamarin.Forms.Color.Red;
                        return;
                    }
                    try
                    {
                        // Same parse-only test as above: only whether Convert.ToDateTime accepts
                        // the text under the current culture matters.
                        Convert.ToDateTime(lastPumpedDate.Text);
                    }
                    catch (Exception)
                    {
                        // The date text turns red because the entry is not empty and the
                        // placeholder cannot show.
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Last Pumped Date must be like this: 01/01/2023!", "OK");
                        lastPumpedDate.TextColor = Xamarin.Forms.Color.Red;
                        return;
                    }
                    // The job address chain is the same as in the "Sale Inspection" branch, with
                    // no business-name requirement.
                    if (string.IsNullOrEmpty(APN.Text))
                    {
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "APN cannot be empty!", "OK");
                        APN.PlaceholderColor = Xamarin.Forms.Color.Red;
                        return;
                    }
                    else if (string.IsNullOrEmpty(jobStreet.Text))
                    {
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Job Street cannot be empty!", "OK");
                        jobStreet.PlaceholderColor = Xamarin.Forms.Color.Red;
                        return;
                    }
                    else if (jobCity.SelectedIndex == -1)
                    {
                        jobCity.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Job City cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(jobZipCode.Text))
                    {
                        jobZipCode.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Job Zip Code cannot be empty!", "OK");
                        return;
                    }

                    // The owner address, including the state picker, is required here as in the
                    // "Sale Inspection" branch.
                    if (string.IsNullOrEmpty(propertyOwnerFirstName.Text))
                    {
                        propertyOwnerFirstName.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner First Name cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(propertyOwnerLastName.Text))
                    {
                        propertyOwnerLastName.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner Last Name cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(propertyOwnerStreet.Text))
                    {
                        propertyOwnerStreet.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner Street cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(propertyOwnerCity.Text))
                    {
                        propertyOwnerCity.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner City cannot be empty!", "OK");
                        return;
                    }
                    else if (propertyOwnerStatePicker.SelectedIndex == -1)
                    {
                        propertyOwnerStatePicker.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner State cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(propertyOwnerZipCode.Text))
                    {
                        propertyOwnerZipCode.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Owner Zip Code cannot be empty!", "OK");
                        return;
                    }

                    // The requestor checks are the same as in every branch that requires a
                    // requestor, including the anchored email pattern.
                    if (string.IsNullOrEmpty(requestorFirstName.Text))
                    {
                        requestorFirstName.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor First Name cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(requestorLastName.Text))
                    {
                        requestorLastName.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Last Name cannot be empty!", "OK");
                        return;
                    }
                    else if (string.IsNullOrEmpty(requestorEmail.Text))
                    {
                        requestorEmail.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Email cannot be empty!", "OK");
                        return;
                    }
                    else if (!Regex.IsMatch(requestorEmail.Text, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                    {
                        requestorEmail.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Requestor Email is not formatted correctly!", "OK");
                        return;
                    }

                    // Property use, then the occupancy and system chain, in the same order as the
                    // "Sale Inspection" branch.
                    if (propertyUsePicker.SelectedIndex == -1)
                    {
                        propertyUsePicker.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Use cannot be empty!", "OK");
                        return;
                    }
                    else if (propertyUsePicker.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(propertyUseOther.Text))
                    {
                        propertyUseOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Use Other cannot be empty!", "OK");
                        return;
                    }
                    if (propertyOccupiedPicker.SelectedIndex == -1)
                    {
                        propertyOccupiedPicker.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Property Occupied cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankSystemType.SelectedIndex == -1)
                    {
                        septicTankSystemType.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "System Type cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankSystemNum.SelectedIndex == -1)
                    {
                        septicTankSystemNum.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "System Number cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankNumber.SelectedIndex == -1)
                    {
                        septicTankNumber.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Tank Number cannot be empty!", "OK");
                        return;
                    }
                    else if (sludgeDisposalLocation.SelectedIndex == -1)
                    {
                        sludgeDisposalLocation.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 1 Error", "Sludge Disposal Location cannot be empty!", "OK");
                        return;
                    }
                    // The tank use picker is checked here, though its alert text names System
                    // Type.
                    if (septicTankUse.SelectedIndex == -1)
                    {
                        septicTankUse.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "System Type cannot be empty!", "OK");
                        return;
                    }
                    // A "No" for both compartments again requires the reason entry.
                    if (bothCompartmentsPumped.SelectedIndex == -1)
                    {
                        bothCompartmentsPumped.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Both Compartment Pumped cannot be empty!", "OK");
                        return;
                    }
                    else if (bothCompartmentsPumped.SelectedItem.ToString() == "No" && string.IsNullOrEmpty(reasonBothNotPumped.Text))
                    {
                        reasonBothNotPumped.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Reason Both Compartments Not Pumped cannot be empty!", "OK");
                        return;
                    }
                    // After gallons pumped this branch goes straight to operational level. It has
                    // no flow meter check in between, so an empty flow meter entry is sent as a
                    // single space.
                    if (septicTankGallonsPumped.SelectedIndex == -1)
                    {
                        septicTankGallonsPumped.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Gallons Pumped cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankGallonsPumped.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(septicTankGallonsPumpedOther.Text))
                    {
                        septicTankGallonsPumpedOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Gallons Pumped other cannot be empty!", "OK");
                        return;
                    }
                    // Operational level, tank type and tank size again form one else-if chain.
                    if (operationalLevel.SelectedIndex == -1)
                    {
                        operationalLevel.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Operational level cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankType.SelectedIndex == -1)
                    {
                        septicTankType.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Type cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankType.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(septicTankTypeOther.Text))
                    {
                        septicTankTypeOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Type Other cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankSize.SelectedIndex == -1)
                    {
                        septicTankSize.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Size cannot be empty!", "OK");
                        return;
                    }
                    else if (septicTankSize.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(septicTankSizeOther.Text))
                    {
                        septicTankSizeOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Size Other cannot be empty!", "OK");
                        return;
                    }
                    // Tank depth is required as in the "Sale Inspection" branch.
                    if (string.IsNullOrEmpty(septicTankDepth.Text))
                    {
                        septicTankDepth.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Septic Tank Depth cannot be empty!", "OK");
                        return;
                    }
                    // Start of the five tank-part chains, the same as in the "Sale Inspection"
                    // branch. Each can change only its own completion flag from "No" to "Yes".
                    if (condOfTank.SelectedIndex == -1)
                    {
                        condOfTank.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Tank cannot be empty!", "OK");
                        return;
                    }
                    else if (condOfTank.SelectedItem.ToString() != "Acceptable" && string.IsNullOrEmpty(condOfTankRepairsRecomm.Text))
                    {
                        condOfTankRepairsRecomm.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Repairs Recommendation cannot be empty!", "OK");
                        return;
                    }
                    else if (condOfTank.SelectedItem.ToString() != "Acceptable" && TankRepairsCompleted.SelectedIndex == -1)
                    {
                        TankRepairsCompleted.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Repairs Completed cannot be empty!", "OK");
                        return;
                    }
                    else if (TankRepairsCompleted.SelectedIndex != -1 && TankRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
                    {
                        CondOfTankRepairsRecommCompleted = "Yes";
                    }
                    // Ells and tees chain. It sets CondSepticEllsTeesRecommCompleted.
                    if (condSepticEllsTees.SelectedIndex == -1)
                    {
                        condSepticEllsTees.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Septic Ells Tees cannot be empty!", "OK");
                        return;
                    }
                    else if (condSepticEllsTees.SelectedItem.ToString() != "Acceptable" && string.IsNullOrEmpty(condSepticEllsTeesRepairsRecomm.Text))
                    {
                        condSepticEllsTeesRepairsRecomm.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Septic Ells Tees Recommendation cannot be empty!", "OK");
                        return;
                    }
                    else if (condSepticEllsTees.SelectedItem.ToString() != "Acceptable" && SepticEllsTeesRepairsCompleted.SelectedIndex == -1)
                    {
                        SepticEllsTeesRepairsCompleted.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Septic Ells Tees Repairs Completed cannot be empty!", "OK");
                        return;
                    }
                    else if (SepticEllsTeesRepairsCompleted.SelectedIndex != -1 && SepticEllsTeesRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
                    {
                        CondSepticEllsTeesRecommCompleted = "Yes";
                    }
                    // Top lids chain. It sets CondOfTankTopLidsRepairsRecommCompleted.
                    if (condTankTopLids.SelectedIndex == -1)
                    {
                        condTankTopLids.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Tank Top Lid cannot be empty!", "OK");
                        return;
                    }
                    else if (condTankTopLids.SelectedItem.ToString() != "Acceptable" && string.IsNullOrEmpty(condOfTankTopLidsRepairsRecomm.Text))
                    {
                        condOfTankTopLidsRepairsRecomm.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Top Lid Recommendation cannot be empty!", "OK");
                        return;
                    }
                    else if (condTankTopLids.SelectedItem.ToString() != "Acceptable" && TankTopLidsRepairsCompleted.SelectedIndex == -1)
                    {
                        TankTopLidsRepairsCompleted.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Top Lid Repairs Completed cannot be empty!", "OK");
                        return;
                    }
                    else if (TankTopLidsRepairsCompleted.SelectedIndex != -1 && TankTopLidsRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
                    {
                        CondOfTankTopLidsRepairsRecommCompleted = "Yes";
                    }
                    // Sides and bottom chain. It sets CondTankSideBottomRecommCompleted.
                    if (condTankSideBottom.SelectedIndex == -1)
                    {
                        condTankSideBottom.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Tank Sides Bottoms cannot be empty!", "OK");
                        return;
                    }
                    else if (condTankSideBottom.SelectedItem.ToString() != "Acceptable" && string.IsNullOrEmpty(condTankSideBottomRepairsRecomm.Text))
                    {
                        condTankSideBottomRepairsRecomm.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Sides Bottoms Recommendation cannot be empty!", "OK");
                        return;
                    }
                    else if (condTankSideBottom.SelectedItem.ToString() != "Acceptable" && TankSideBottomRepairsCompleted.SelectedIndex == -1)
                    {
                        TankSideBottomRepairsCompleted.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Sides Bottoms Repairs Completed cannot be empty!", "OK");
                        return;
                    }
                    else if (TankSideBottomRepairsCompleted.SelectedIndex != -1 && TankSideBottomRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
                    {
                        CondTankSideBottomRecommCompleted = "Yes";
                    }
                    // Baffles chain. It sets CondBafflesRepairsRecommCompleted.
                    if (condBaffles.SelectedIndex == -1)
                    {
                        condBaffles.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Baffles cannot be empty!", "OK");
                        return;
                    }
                    else if (condBaffles.SelectedItem.ToString() != "Acceptable" && string.IsNullOrEmpty(condBafflesRepairsRecomm.Text))
                    {
                        condBafflesRepairsRecomm.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Condition of Baffles Recommendation cannot be empty!", "OK");
                        return;
                    }
                    else if (condBaffles.SelectedItem.ToString() != "Acceptable" && BafflesRepairsCompleted.SelectedIndex == -1)
                    {
                        BafflesRepairsCompleted.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 2 Error", "Tank Baffles Repairs Completed cannot be empty!", "OK");
                        return;
                    }
                    else if (BafflesRepairsCompleted.SelectedIndex != -1 && BafflesRepairsCompleted.SelectedItem.ToString().Contains("Yes"))
                    {
                        CondBafflesRepairsRecommCompleted = "Yes";
                    }

                    // Leach risers, with the water level required for an exact "Yes".
                    if (leachriserspresent.SelectedIndex == -1)
                    {
                        leachriserspresent.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Risers Present cannot be empty!", "OK");
                        return;
                    }
                    else if (leachriserspresent.SelectedItem.ToString() == "Yes" && string.IsNullOrEmpty(leachriserswaterlevel.Text))
                    {
                        leachriserswaterlevel.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Risers Water Level cannot be empty!", "OK");
                        return;
                    }
                    if (leachingSystemFlowTestDone.SelectedIndex == -1)
                    {
                        leachingSystemFlowTestDone.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flow Test cannot be empty!", "OK");
                        return;
                    }
                    if (leachingSystemFlowTestDone.SelectedIndex == -1)
                    {
                        leachingSystemFlowTestDone.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flow Test been done cannot be empty!", "OK");
                        return;
                    }
                    else if (leachingSystemFlowTestDone.SelectedItem.ToString() == "Yes")
                    {
                        // Test time rules apply only after a "Yes" flow test answer, the same as
                        // in the "Sale Inspection" branch.
                        if (leachingSystemFlowTestTime.SelectedIndex == -1)
                        {
                            leachingSystemFlowTestTime.TitleColor = Xamarin.Forms.Color.Red;
                            await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flow Test time cannot be empty!", "OK");
                            return;
                        }
                        else if (leachingSystemFlowTestTime.SelectedItem.ToString() == "Other" && string.IsNullOrEmpty(leachingSystemFlowTestTimeOther.Text))
                        {
                            leachingSystemFlowTestTimeOther.PlaceholderColor = Xamarin.Forms.Color.Red;
                            await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flow Test Other cannot be empty!", "OK");
                            return;
                        }
                    }

                    // Flowback, surfacing effluent and greywater follow, each with its own
                    // location entry required on "Yes".
                    if (leachingSystemFlowbackWhilePumping.SelectedIndex == -1)
                    {
                        leachingSystemFlowbackWhilePumping.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flowback while pumping cannot be empty!", "OK");
                        return;
                    }
                    if (leachingSystemSignsSurfacingEffluent.SelectedIndex == -1)
                    {
                        leachingSystemSignsSurfacingEffluent.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Flowback time cannot be empty!", "OK");
                        return;
                    }
                    else if (leachingSystemSignsSurfacingEffluent.SelectedItem.ToString() == "Yes" && string.IsNullOrEmpty(leachingSystemSignsSurfacingEffluentLocation.Text))
                    {
                        leachingSystemSignsSurfacingEffluentLocation.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Effluent Location cannot be empty!", "OK");
                        return;
                    }
                    if (leachingSystemSeparateGreywaterDischarge.SelectedIndex == -1)
                    {
                        leachingSystemSeparateGreywaterDischarge.TitleColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Seperate Greywater cannot be empty!", "OK");
                        return;
                    }
                    else if (leachingSystemSeparateGreywaterDischarge.SelectedItem.ToString() == "Yes" && string.IsNullOrEmpty(leachingSystemSeparateGreywaterDischargeLocation.Text))
                    {
                        leachingSystemSeparateGreywaterDischargeLocation.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Seperate Greywater Location cannot be empty!", "OK");
                        return;
                    }
                    // The two required notes fields, then the tank GPS pair.
                    if (string.IsNullOrEmpty(leachingSystemComponentNotes.Text))
                    {
                        leachingSystemComponentNotes.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 3 Error", "Leach System Components Notes cannot be empty!", "OK");
                        return;
                    }
                    if (string.IsNullOrEmpty(systemLocationDescription.Text))
                    {
                        systemLocationDescription.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 4 Error", "Septic System Notes cannot be empty!", "OK");
                        return;
                    }
                    if (string.IsNullOrEmpty(TankGPSLat.Text))
                    {
                        TankGPSLat.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 4 Error", "Septic Tank GPS Notes cannot be empty!", "OK");
                        return;
                    }
                    if (string.IsNullOrEmpty(TankGPSLong.Text))
                    {
                        TankGPSLong.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 4 Error", "Septic Tank GPS Notes cannot be empty!", "OK");
                        return;
                    }
                    // Same "0" defaults for empty leach and water GPS entries as in the "Sale
                    // Inspection" branch. This changes the on-screen entries before upload.
                    if (string.IsNullOrEmpty(LeachGPSLatStart.Text))
                    {
                        LeachGPSLatStart.Text = "0";
                    }
                    if (string.IsNullOrEmpty(LeachGPSLongStart.Text))
                    {
                        LeachGPSLongStart.Text = "0";
                    }
                    if (string.IsNullOrEmpty(LeachGPSLatEnd.Text))
                    {
                        LeachGPSLatEnd.Text = "0";
                    }
                    if (string.IsNullOrEmpty(LeachGPSLongEnd.Text))
                    {
                        LeachGPSLongEnd.Text = "0";
                    }
                    if (string.IsNullOrEmpty(WaterGPSLat.Text))
                    {
                        WaterGPSLat.Text = "0";
                    }
                    if (string.IsNullOrEmpty(WaterGPSLong.Text))
                    {
                        WaterGPSLong.Text = "0";
                    }
                    // The tank photo is the only photo this branch requires.
                    if (string.IsNullOrEmpty(Tank_imageData64bit))
                    {
                        await ((Page)Parent).DisplayAlert("Step 5 Error", "Tank Photo cannot be empty!", "OK");
                        return;
                    }
                    // The employee name is checked before the signature here as well.
                    if (string.IsNullOrEmpty(employeeName.Text))
                    {
                        employeeName.PlaceholderColor = Xamarin.Forms.Color.Red;
                        await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name cannot be empty!", "OK");
                        return;
                    }
                    // The last check of this branch. It fills signatureResults or returns.
                    if (signaturePhotoImage == null)
                    {
                        await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name signature cannot be empty!", "OK");
                        return;
                    }
                    else
                    {
                        // The PNG stream is disposed at the end of the using block in every case.
                        using (Stream memorystreamSignature = await signaturePhotoImage.GetImageStreamAsync(SignatureImageFormat.Png))
                        {
                            if (memorystreamSignature == null)
                            {
                                await ((Page)Parent).DisplayAlert("Step 6 Error", "Employee name signature cannot be empty!", "OK");
                                return;
                            }
                            else
                            {
                                // Same read-and-encode steps as in the other four signature
                                // blocks.
                                long lengthSignatureStream = memorystreamSignature.Length;
                                byte[] signatureBytes = new byte[lengthSignatureStream];
                                memorystreamSignature.Read(signatureBytes, 0, (int)lengthSignatureStream);
                                signatureResults = Convert.ToBase64String(signatureBytes);
                            }
                        }
                    }
                }
            }

            // Only this block is covered by the catch below. The checks above run outside it. Any
            // exception from here on, while building the record or uploading, ends in the generic
            // error alert.
            try
            {
                // The record is filled from every control whatever branch was validated. So fields
                // that the branch did not require are still sent, with a single space for empty
                // text or no selection. For example, a Chemical report sends " " for APN and "CA"
                // for owner state.
                STPIRModel STPIRMdl = new STPIRModel();
                // The pumping company name and email come from the STPIRcm page field, not from
                // any form control.
                STPIRMdl.PumpingCompany = STPIRcm.Name;
                STPIRMdl.PumpingCompanyEmail = STPIRcm.Email;
                // ToShortDateString follows the current culture, and each slash is then replaced
                // by a dash. Under a culture whose short date is month/day/year, the digits come
                // out separated by dashes. A culture that uses dots keeps its dots.
                STPIRMdl.DateInspection = DateInspection.Date.ToShortDateString().Replace('/', '-');
                // Unlike the other fields, an empty last-pumped date becomes "", not a single
                // space. For Chemical, Septic and Sewer reasons the date was not checked, so text
                // that DateTime.Parse rejects throws here. The catch then shows the generic alert
                // rather than the date-format message.
                STPIRMdl.LastPumpedDate = string.IsNullOrEmpty(lastPumpedDate.Text) ? "" : DateTime.Parse(lastPumpedDate.Text).ToShortDateString().Replace('/', '-');
                // A non-empty APN is passed through GetAPNWithDashes before storing; an empty one
                // is stored as a single space.
                STPIRMdl.APN = string.IsNullOrEmpty(APN.Text) ? " " : GetAPNWithDashes(APN.Text);
                STPIRMdl.BusinessName = string.IsNullOrEmpty(BusinessName.Text) ? " " : BusinessName.Text;
                STPIRMdl.JobStreet = string.IsNullOrEmpty(jobStreet.Text) ? " " : jobStreet.Text;
                // The job city's index is checked before SelectedItem is read, because Chemical
                // reasons do not require a city.
                STPIRMdl.JobCity = jobCity.SelectedIndex == -1 ? " " : jobCity.SelectedItem.ToString();
                // The job state is always "CA"; no control feeds it.
                STPIRMdl.JobState = "CA";
                STPIRMdl.JobZipCode = string.IsNullOrEmpty(jobZipCode.Text) ? " " : jobZipCode.Text;
                STPIRMdl.PropertyOwnerFirstName = string.IsNullOrEmpty(propertyOwnerFirstName.Text) ? " " : propertyOwnerFirstName.Text;
                STPIRMdl.PropertyOwnerLastName = string.IsNullOrEmpty(propertyOwnerLastName.Text) ? " " : propertyOwnerLastName.Text;
                STPIRMdl.PropertyOwnerStreet = string.IsNullOrEmpty(propertyOwnerStreet.Text) ? " " : propertyOwnerStreet.Text;
                STPIRMdl.PropertyOwnerCity = string.IsNullOrEmpty(propertyOwnerCity.Text) ? " " : propertyOwnerCity.Text;
                // An unselected owner state becomes "CA" rather than the single space used for
                // other blank pickers.
                STPIRMdl.PropertyOwnerState = propertyOwnerStatePicker.SelectedIndex == -1 ? "CA" : propertyOwnerStatePicker.SelectedItem.ToString();
                STPIRMdl.PropertyOwnerZipCode = string.IsNullOrEmpty(propertyOwnerZipCode.Text) ? " " : propertyOwnerZipCode.Text;
                STPIRMdl.RequestorFirstName = string.IsNullOrEmpty(requestorFirstName.Text) ? " " : requestorFirstName.Text;
                STPIRMdl.RequestorLastName = string.IsNullOrEmpty(requestorLastName.Text) ? " " : requestorLastName.Text;
                STPIRMdl.RequestorEmail = string.IsNullOrEmpty(requestorEmail.Text) ? " " : requestorEmail.Text;
                // The four requestor address fields have no controls here and are always sent as a
                // single space.
                STPIRMdl.RequestorStreet = " ";
                STPIRMdl.RequestorCity = " ";
                STPIRMdl.RequestorState = " ";
                STPIRMdl.RequestorZipCode = " ";
                // Safe to read without an index check: the first check of the method returns when
                // nothing is selected.
                STPIRMdl.ReasonForPumping = reasonForPumping.SelectedItem.ToString();
                STPIRMdl.ReasonForPumpingOther = string.IsNullOrEmpty(reasonForPumpingOther.Text) ? " " : reasonForPumpingOther.Text;
                STPIRMdl.PropertyUse = propertyUsePicker.SelectedIndex == -1 ? " " : propertyUsePicker.SelectedItem.ToString();
                STPIRMdl.PropertyUseOther = string.IsNullOrEmpty(propertyUseOther.Text) ? " " : propertyUseOther.Text;
                STPIRMdl.PropertyOccupied = propertyOccupiedPicker.SelectedIndex == -1 ? " " : propertyOccupiedPicker.SelectedItem.ToString();
                // No index check is needed: every branch returns early when no sludge location is
                // chosen.
                STPIRMdl.SludgeDisposalLocation = sludgeDisposalLocation.SelectedItem.ToString();
                STPIRMdl.SepticTankNumber = septicTankNumber.SelectedIndex == -1 ? " " : septicTankNumber.SelectedItem.ToString();
                STPIRMdl.SepticTankSystemType = septicTankSystemType.SelectedIndex == -1 ? " " : septicTankSystemType.SelectedItem.ToString();
                STPIRMdl.SepticTankSystemNum = septicTankSystemNum.SelectedIndex == -1 ? " " : septicTankSystemNum.SelectedItem.ToString();
                STPIRMdl.SepticTankUse = septicTankUse.SelectedIndex == -1 ? " " : septicTankUse.SelectedItem.ToString();
                STPIRMdl.SepticTankSize = septicTankSize.SelectedIndex == -1 ? " " : septicTankSize.SelectedItem.ToString();
                STPIRMdl.SepticTankSizeOther = string.IsNullOrEmpty(septicTankSizeOther.Text) ? " " : septicTankSizeOther.Text;
                STPIRMdl.SepticTankDepth = string.IsNullOrEmpty(septicTankDepth.Text) ? " " : septicTankDepth.Text;
                STPIRMdl.SepticTankGallonsPumped = septicTankGallonsPumped.SelectedIndex == -1 ? " " : septicTankGallonsPumped.SelectedItem.ToString();
                STPIRMdl.SepticTankGallonsPumpedOther = string.IsNullOrEmpty(septicTankGallonsPumpedOther.Text) ? " " : septicTankGallonsPumpedOther.Text;
                STPIRMdl.BothCompartmentsPumped = bothCompartmentsPumped.SelectedIndex == -1 ? " " : bothCompartmentsPumped.SelectedItem.ToString();
                STPIRMdl.ReasonBothNotPumped = string.IsNullOrEmpty(reasonBothNotPumped.Text) ? " " : reasonBothNotPumped.Text;
                STPIRMdl.SepticTankType = septicTankType.SelectedIndex == -1 ? " " : septicTankType.SelectedItem.ToString();
                STPIRMdl.SepticTankTypeOther = string.IsNullOrEmpty(septicTankTypeOther.Text) ? " " : septicTankTypeOther.Text;
                STPIRMdl.CondOfTank = condOfTank.SelectedIndex == -1 ? " " : condOfTank.SelectedItem.ToString();
                STPIRMdl.CondOfTankRepairsRecomm = string.IsNullOrEmpty(condOfTankRepairsRecomm.Text) ? " " : condOfTankRepairsRecomm.Text;
                // Each completion field takes the "Yes"/"No" local set during validation, not a
                // picker value. A picker that was never checked therefore reports "No".
                STPIRMdl.CondOfTankRepairsRecommCompleted = CondOfTankRepairsRecommCompleted;
                STPIRMdl.CondSepticEllsTees = condSepticEllsTees.SelectedIndex == -1 ? " " : condSepticEllsTees.SelectedItem.ToString();
                STPIRMdl.CondSepticEllsTeesRepairsRecomm = string.IsNullOrEmpty(condSepticEllsTeesRepairsRecomm.Text) ? " " : condSepticEllsTeesRepairsRecomm.Text;
                STPIRMdl.CondSepticEllsTeesRepairsRecommCompleted = CondSepticEllsTeesRecommCompleted;
                STPIRMdl.CondTankTopLids = condTankTopLids.SelectedIndex == -1 ? " " : condTankTopLids.SelectedItem.ToString();
                STPIRMdl.CondTankTopLidsRepairsRecomm = string.IsNullOrEmpty(condOfTankTopLidsRepairsRecomm.Text) ? " " : condOfTankTopLidsRepairsRecomm.Text;
                STPIRMdl.CondTankTopLidsRepairsRecommCompleted = CondOfTankTopLidsRepairsRecommCompleted;
                STPIRMdl.CondTankSideBottom = condTankSideBottom.SelectedIndex == -1 ? " " : condTankSideBottom.SelectedItem.ToString();
                STPIRMdl.CondTankSideBottomRepairsRecomm = string.IsNullOrEmpty(condTankSideBottomRepairsRecomm.Text) ? " " : condTankSideBottomRepairsRecomm.Text;
                STPIRMdl.CondTankSideBottomRepairsRecommCompleted = CondTankSideBottomRecommCompleted;
                STPIRMdl.CondBaffles = condBaffles.SelectedIndex == -1 ? " " : condBaffles.SelectedItem.ToString();
                STPIRMdl.CondBafflesRepairsRecomm = string.IsNullOrEmpty(condBafflesRepairsRecomm.Text) ? " " : condBafflesRepairsRecomm.Text;
                STPIRMdl.CondBafflesRepairsRecommCompleted = CondBafflesRepairsRecommCompleted;
                STPIRMdl.OperationalLevel = operationalLevel.SelectedIndex == -1 ? " " : operationalLevel.SelectedItem.ToString();
                // These two leaching fields have no controls in this method and are always sent as
                // a single space.
                STPIRMdl.LeachingSystemPresentPastHigh = " ";
                STPIRMdl.LeachingSystemFlowTestDone = leachingSystemFlowTestDone.SelectedIndex == -1 ? " " : leachingSystemFlowTestDone.SelectedItem.ToString();
                STPIRMdl.LeachingSystemFlowTestTime = leachingSystemFlowTestTime.SelectedIndex == -1 ? " " : leachingSystemFlowTestTime.SelectedItem.ToString();
                STPIRMdl.LeachingSystemFlowTestTimeOther = string.IsNullOrEmpty(leachingSystemFlowTestTimeOther.Text) ? " " : leachingSystemFlowTestTimeOther.Text;
                // The flow test water amount has no control here and is always a single space.
                STPIRMdl.LeachingSystemFlowTestWaterAmount = " ";
                STPIRMdl.LeachingSystemFlowbackWhilePumping = leachingSystemFlowbackWhilePumping.SelectedIndex == -1 ? " " : leachingSystemFlowbackWhilePumping.SelectedItem.ToString();
                STPIRMdl.LeachingSystemSignsSurfacingEffluent = leachingSystemSignsSurfacingEffluent.SelectedIndex == -1 ? " " : leachingSystemSignsSurfacingEffluent.SelectedItem.ToString();
                STPIRMdl.LeachingSystemSignsSurfacingEffluentLocation = string.IsNullOrEmpty(leachingSystemSignsSurfacingEffluentLocation.Text) ? " " : leachingSystemSignsSurfacingEffluentLocation.Text;
                STPIRMdl.LeachingSystemSeparateGreywaterDischarge = leachingSystemSeparateGreywaterDischarge.SelectedIndex == -1 ? " " : leachingSystemSeparateGreywaterDischarge.SelectedItem.ToString();
                STPIRMdl.LeachingSystemSeparateGreywaterDischargeLocation = string.IsNullOrEmpty(leachingSystemSeparateGreywaterDischargeLocation.Text) ? " " : leachingSystemSeparateGreywaterDischargeLocation.Text;
                STPIRMdl.LeachingSystemComponentNotes = string.IsNullOrEmpty(leachingSystemComponentNotes.Text) ? " " : leachingSystemComponentNotes.Text;
                STPIRMdl.LeachRisersPresent = leachriserspresent.SelectedIndex == -1 ? " " : leachriserspresent.SelectedItem.ToString();
                STPIRMdl.LeachRisersWaterLevel = string.IsNullOrEmpty(leachriserswaterlevel.Text) ? " " : leachriserswaterlevel.Text;
                STPIRMdl.SystemLocationDescription = string.IsNullOrEmpty(systemLocationDescription.Text) ? " " : systemLocationDescription.Text;
                // The tank GPS values are sent as typed. In branches that require them they are
                // never empty here.
                STPIRMdl.GPSTankLat = string.IsNullOrEmpty(TankGPSLat.Text) ? " " : TankGPSLat.Text;
                STPIRMdl.GPSTankLong = string.IsNullOrEmpty(TankGPSLong.Text) ? " " : TankGPSLong.Text;
                // In the full-inspection branches these four leach GPS entries hold at least "0"
                // by now; in other branches empty ones become a single space.
                STPIRMdl.GPSLeachBeginningLat = string.IsNullOrEmpty(LeachGPSLatStart.Text) ? " " : LeachGPSLatStart.Text;
                STPIRMdl.GPSLeachBeginningLong = string.IsNullOrEmpty(LeachGPSLongStart.Text) ? " " : LeachGPSLongStart.Text;
                STPIRMdl.GPSLeachEndLat = string.IsNullOrEmpty(LeachGPSLatEnd.Text) ? " " : LeachGPSLatEnd.Text;
                STPIRMdl.GPSLeachEndLong = string.IsNullOrEmpty(LeachGPSLongEnd.Text) ? " " : LeachGPSLongEnd.Text;
                // The water GPS pair follows the same rule as the leach GPS pair.
                STPIRMdl.WaterGPSLat = string.IsNullOrEmpty(WaterGPSLat.Text) ? " " : WaterGPSLat.Text;
                STPIRMdl.WaterGPSLong = string.IsNullOrEmpty(WaterGPSLong.Text) ? " " : WaterGPSLong.Text;
                // Each of the four photos falls back to DefaultImage() when its base64 field is
                // empty. Only the first tank photo is required, and only by the Septic and
                // full-inspection branches.
                STPIRMdl.STPIRtankImage = string.IsNullOrEmpty(Tank_imageData64bit) ? DefaultImage() : Tank_imageData64bit;
                STPIRMdl.STPIRtankImageTwo = string.IsNullOrEmpty(Tank_imageTwoData64bit) ? DefaultImage() : Tank_imageTwoData64bit;
                STPIRMdl.STPIRleachImage = string.IsNullOrEmpty(Leach_imageData64bit) ? DefaultImage() : Leach_imageData64bit;
                STPIRMdl.STPIRleachImageTwo = string.IsNullOrEmpty(Leach_imageTwoData64bit) ? DefaultImage() : Leach_imageTwoData64bit;
                // Copied without a fallback. Every branch requires a non-empty employee name
                // before reaching this point.
                STPIRMdl.EmployeeName = employeeName.Text;
                // The base64 PNG signature read during validation.
                STPIRMdl.EmployeeSignatureImage = signatureResults;
                // This picker is not checked in any branch. With no selection, the field is sent
                // as "No".
                STPIRMdl.MozzyPrez = mozzyPrez.SelectedIndex == -1 ? "No" : mozzyPrez.SelectedItem.ToString();
                // Flow meter gallons are sent as typed, or as a single space when empty. Only the
                // "Sale Inspection" branch makes them required.
                STPIRMdl.FlowMeterGals = string.IsNullOrEmpty(flowMeterGals.Text) ? " " : flowMeterGals.Text;

                // The busy popup covers the upload. If the upload throws, the catch below pops it.
                await PopupNavigation.Instance.PushAsync(new BusyPopupPage());
                // A fresh key is requested before the choice is made. bk uses BarrelIndex whenever
                // that page field is non-empty, and the fresh key only otherwise.
                string key = Helper.GetNextValidBarrelKey();
                string bk = string.IsNullOrEmpty(BarrelIndex) ? key : BarrelIndex;
                // The upload returns a text answer that is shown to the user and also decides the
                // navigation below.
                string answer = await App.CConnectManager.SubmitSTPIRWithPhotoDataAsync(STPIRMdl, bk);
                // Closes the busy popup once the upload has returned, before the result alert, so
                // the alert is not hidden behind it.
                await PopupNavigation.Instance.PopAsync();

                // The server's answer is shown as given, under the title "Uploading...", whether
                // the upload succeeded or not.
                await ((Page)this.Parent).DisplayAlert("Uploading...", answer, "OK");
                // Success is decided by an ordinal, case-sensitive Contains("Success") on the
                // answer. An answer containing "Success" opens a page built from an empty
                // STPIRModel. Any other answer opens a page given the record just built, so the
                // entered values go to the new page. Both pages get STPIRcm and an empty third
                // argument.
                if (answer.Contains("Success"))
                    await Navigation.PushAsync(new SubmitSepticReportPage(new STPIRModel(), STPIRcm, ""));
                else
                    await Navigation.PushAsync(new SubmitSepticReportPage(STPIRMdl, STPIRcm, ""));
            }
            catch (Exception)
            {
                // Any exception here, whether from building the record (such as the date parse) or
                // from the upload, gives this generic alert, and the current page stays open with
                // its entries. A busy popup still shown is closed first.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync();
                // Shown after the popup check above. No details of the exception reach the user,
                // and no navigation happens.
                await ((Page)this.Parent).DisplayAlert("Error In Upload", "Something went wrong. Please try again.", "OK");
            }
        }
    }
}
