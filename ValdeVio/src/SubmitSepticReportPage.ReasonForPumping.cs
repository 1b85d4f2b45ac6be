using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;

using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Xamarin.Forms;

using MonkeyCache.FileStore;

using Newtonsoft.Json;

using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.InputKit.Shared.Controls;

using Rg.Plugins.Popup.Pages;

using SignaturePad.Forms;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    public partial class SubmitSepticReportPage : ContentPage
    {
        /// <summary>
        /// Runs each time the reason-for-pumping picker changes. It shows or hides every section of
        /// the form so that only the fields for the chosen reason are visible. Each branch sets
        /// visibility outright instead of toggling it, because a control keeps whatever the
        /// previous selection left. A control that a branch does not set stays as the last
        /// selection left it. A new section therefore needs an explicit value in every branch
        /// below.
        /// </summary>
        void Handle_SelectedIndexChangedReasonForPumping(object sender, System.EventArgs e)
		{
            // A null or empty selection only hides the "Other" text stack. Every other section
            // keeps the visibility from the previous selection, or from the layout defaults if
            // nothing was chosen yet.
            if (string.IsNullOrEmpty(reasonForPumping.SelectedItem?.ToString()))
			{
                reasonForPumpingOtherStack.IsVisible = false;
			}
            else
			{
                // These comparisons are exact and case-sensitive against the picker's item text.
                // Renaming a picker item without updating the matching string here sends that
                // reason to the final else branch, which gives it the full inspection layout.
                if (reasonForPumping.SelectedItem.ToString() == "Chemical Toilet" || reasonForPumping.SelectedItem.ToString() == "Out Of County")
				{
                    lastPumpedDateStack.IsVisible = false;


                    APNStack.IsVisible = false; // APN Stack 

                    BusinessNameStack.IsVisible = false; // Business Name Stack
                    JobStreetStack.IsVisible = false; // Jobsite Street Stack
                    JobCityStack.IsVisible = false; // Jobsite City Stack
                    JobZipCodeStack.IsVisible = false; // Jobsite Zip Code Stack

                    JobSiteOwnerPickerStack.IsVisible = false; // Jobsite Owner Stack

                    PropertyOwnerFirstNameStack.IsVisible = false; // Owner First Name Stack
                    PropertyOwnerLastNameStack.IsVisible = false; // Owner Last Name Stack
                    PropertyOwnerStreetStack.IsVisible = false; // Owner Street Stack
                    PropertyOwnerCityStack.IsVisible = false; // Owner City Stack
                    PropertyOwnerStateStack.IsVisible = false; // Owner State Stack
                    PropertyOwnerZipCodeStack.IsVisible = false; // Owner Zip Code Stack

                    RequestorOwnerPickerStack.IsVisible = false; // Requestor Owner Stack

                    RequestorFirstNameStack.IsVisible = false; // Requestor First Name Stack
                    RequestorLastNameStack.IsVisible = false; // Requestor Last Name Stack
                    RequestorEmailStack.IsVisible = false; // Requestor Email Stack

                    PropertyUsePickerStack.IsVisible = false; // Property Use Stack
                    PropertyOccupiedPickerStack.IsVisible = false; // Property Occupied Stack



                    SepticTankSystemTypeStack.IsVisible = false; // Septic Tank System Type Stack
                    SepticTankSystemNumStack.IsVisible = false; // Number of Septic Tanks (num)
                    SepticTankNumberStack.IsVisible = false;
                    // SepticTankStack and SepticTankNumberStack are kept opposite in every branch.
                    // The short layouts show SepticTankStack, and the Sale Inspection and default
                    // layouts show the tank-number stack instead.
                    SepticTankStack.IsVisible = true;

                    SepticTankUseStack.IsVisible = false; // Septic Tank Use (kitchen/other use) Stack

                    BothCompartmentsPumpedStackStack.IsVisible = false; // Both Compartments Pumped or Pumped from one Stack


                    bothCompartmentsPumpedStack.IsVisible = false;
                    FlowMeterGalsStack.IsVisible = false; // Gallons Pumped From Flow Meter Stack
                    // Gallons pumped is entered by hand here, since the flow meter stack is hidden
                    // in this branch.
                    SepticTankGallonsPumpedStack.IsVisible = true; // Septic Tank Gallons Pumped Stack


                    OperationalLevelStack.IsVisible = false; // Operational Level Pumped Stack



                    SepticTankTypeStack.IsVisible = false; // Septic Tank Type Stack

                    septicTankTypeOtherStack.IsVisible = false; // Septic Tank Type if Other Stack



                    SepticTankSizeStack.IsVisible = false; // Size of Septic Tank Stack


                    septicTankSizeOtherStack.IsVisible = false; // Other Stack



                    SepticTankDepthStack.IsVisible = false; // Septic Tank Depth Stack


                    CondOfTankStackStack.IsVisible = false; // Condition of Tank Stack


                    condOfTankStack.IsVisible = false; // CondOfTank Notes Stack

                    CondSepticEllsTeesStackStack.IsVisible = false; // Condition of Effluent Ells and FIlter Tees Stack

                    condSepticEllsTeesStack.IsVisible = false; // CondSepticEllsTees Notes Stack
                    CondTankTopLidsStackStack.IsVisible = false; // Condition of Tank Top and Lids Stack


                    condTankTopLidsStack.IsVisible = false; // CondTankTopLids Notes Stack
                    CondTankSideBottomStackStack.IsVisible = false; // Condition of Tank Side and Bottom Stack


                    condTankSideBottomStack.IsVisible = false; // CondTankSideBottom Notes Stack
                    CondBafflesStackStack.IsVisible = false; // Condition of Baffles Stack


                    condBafflesStack.IsVisible = false; // CondBaffles Notes Stack


                    LeachStack.IsVisible = false; // Leaching System Components Stack


                    LeachRisersPresentStackStack.IsVisible = false; // Leach Risers Present Stack


                    LeachingSystemFlowTestDoneStackStack.IsVisible = false; // Leaching System Flow Test Done Stack


                    LeachingSystemFlowbackWhilePumpingStack.IsVisible = false; // Leaching System Flowback While Pumping Stack
                    LeachingSystemFlowbackWhilePumpingStackLine.IsVisible = false; // Keyboard Hide Line


                    LeachingSystemSignsSurfacingEffluentStackStack.IsVisible = false; // Leaching System Signs of Surfacing Effluent Stack


                    LeachingSystemSeparateGreywaterDischargeStackStack.IsVisible = false; // Leaching System Separate Greywater Discharges Stack


                    LeachingSystemComponentNotesStack.IsVisible = false; // Leaching System Notes Stack


                    LocationStack.IsVisible = false; // Location Stack



                    SystemLocationDescriptionStack.IsVisible = false; // System Location Description Stack


                    MozzyPrezStack.IsVisible = false; // Mosquito Fish Present Stack
                    MozzyPrezStackLine.IsVisible = false; // Mosquito Fish Present Stack Line


                    TankGPSButtonLabel.IsVisible = false; // Tank Access Lid GPS Button Label
                    TankGPSButton.IsVisible = false; // Tank Access Lid GPS Button
                    TankGPSLat.IsVisible = false; // Tank GPS Lat
                    TankGPSLong.IsVisible = false; // Tank GPS Long
                    TankGPSLine.IsVisible = false; // Tank GPS Line Stack


                    LeachStartGPSLabel.IsVisible = false; // Leach Start GPS Button Label
                    LeachStartGPSButton.IsVisible = false; // Leach Start GPS Button
                    LeachGPSLatStart.IsVisible = false; // Leach GPS Lat
                    LeachGPSLongStart.IsVisible = false; // Leach GPS Long
                    LeachStartGPSLine.IsVisible = false; // Leach Start GPS Line Stack




                    LeachEndGPSLabel.IsVisible = false; // Leach End GPS Button Label
                    LeachEndGPSButton.IsVisible = false; // Leach EndGPS Button
                    LeachGPSLatEnd.IsVisible = false; // Leach GPS Lat
                    LeachGPSLongEnd.IsVisible = false; // Leach GPS Long
                    LeachEndGPSLine.IsVisible = false; // Leach End GPS Line Stack


                    WaterGPSLabel.IsVisible = false; // Water Line GPS Button Label
                    WaterGPSButton.IsVisible = false; // Water Line GPS Button
                    WaterGPSLat.IsVisible = false; // Water GPS Lat
                    WaterGPSLong.IsVisible = false; // Water GPS Long


                    PhotoStack.IsVisible = false; // Photo Stack

                    TankPhotoLabelOne.IsVisible = false; // Tank Photo One Label
                    TankPhotoLabelTwo.IsVisible = false; // Tank Photo Two Label
                    TankPhoto.IsVisible = false; // Tank Photo One Button
                    tankPhotoImage.IsVisible = false; // Tank Photo One Image
                    TankPhotoTwo.IsVisible = false; // Tank Photo Two Button
                    tankPhotoImageTwo.IsVisible = false; // Tank Photo Two Image



                    // PhotoStack and the individual tank and leach photo controls are set
                    // separately. A branch can hide PhotoStack while still showing the photo
                    // buttons and images, as Sale Inspection and the default branch do.
                    PhotoStackLine.IsVisible = false; // Top Keyboard


                    LeachPhotoLabelOne.IsVisible = false; // Leach Photo One Label
                    LeachPhotoLabelTwo.IsVisible = false; // Leach Photo Two Label
                    LeachPhoto.IsVisible = false; // Leach Photo One Button
                    leachFieldPhotoImage.IsVisible = false; // Leach Photo One Image
                    LeachPhotoTwo.IsVisible = false; // Leach Photo Two Button
                    leachFieldPhotoImageTwo.IsVisible = false; // Leach Photo Two Image


                    // The signature pad is shown only for the Chemical Toilet, Out Of County and
                    // both grease reasons. Sale Inspection and the default branch hide it.
                    SignatureStack.IsVisible = true; // Signature Pad Page



                }
                else if (reasonForPumping.SelectedItem.ToString() == "Inedible Grease Septic")
				{
                    // The last-pumped date is shown only for Sale Inspection and the default
                    // branch.
                    lastPumpedDateStack.IsVisible = false;


                    APNStack.IsVisible = true; // APN Stack 

                    BusinessNameStack.IsVisible = true; // Business Name Stack
                    JobStreetStack.IsVisible = true; // Jobsite Street Stack
                    JobCityStack.IsVisible = true; // Jobsite City Stack
                    JobZipCodeStack.IsVisible = true; // Jobsite Zip Code Stack

                    JobSiteOwnerPickerStack.IsVisible = false; // Jobsite Owner Stack

                    PropertyOwnerFirstNameStack.IsVisible = false; // Owner First Name Stack
                    PropertyOwnerLastNameStack.IsVisible = false; // Owner Last Name Stack
                    PropertyOwnerStreetStack.IsVisible = false; // Owner Street Stack
                    PropertyOwnerCityStack.IsVisible = false; // Owner City Stack
                    PropertyOwnerStateStack.IsVisible = false; // Owner State Stack
                    PropertyOwnerZipCodeStack.IsVisible = false; // Owner Zip Code Stack

                    RequestorOwnerPickerStack.IsVisible = false; // Requestor Owner Stack

                    RequestorFirstNameStack.IsVisible = true; // Requestor First Name Stack
                    RequestorLastNameStack.IsVisible = true; // Requestor Last Name Stack
                    RequestorEmailStack.IsVisible = true; // Requestor Email Stack

                    PropertyUsePickerStack.IsVisible = true; // Property Use Stack
                    // Occupancy is asked only for the residential layouts, meaning Sale Inspection
                    // and the default branch. The grease reasons show property use without it.
                    PropertyOccupiedPickerStack.IsVisible = false; // Property Occupied Stack



                    SepticTankSystemTypeStack.IsVisible = false; // Septic Tank System Type Stack
                    SepticTankSystemNumStack.IsVisible = false; // Number of Septic Tanks (num)
                    SepticTankNumberStack.IsVisible = false;
                    SepticTankStack.IsVisible = true;

                    SepticTankUseStack.IsVisible = false; // Septic Tank Use (kitchen/other use) Stack

                    BothCompartmentsPumpedStackStack.IsVisible = false; // Both Compartments Pumped or Pumped from one Stack


                    bothCompartmentsPumpedStack.IsVisible = false;
                    FlowMeterGalsStack.IsVisible = false; // Gallons Pumped From Flow Meter Stack
                    SepticTankGallonsPumpedStack.IsVisible = true; // Septic Tank Gallons Pumped Stack


                    OperationalLevelStack.IsVisible = false; // Operational Level Pumped Stack



                    SepticTankTypeStack.IsVisible = false; // Septic Tank Type Stack

                    septicTankTypeOtherStack.IsVisible = false; // Septic Tank Type if Other Stack



                    SepticTankSizeStack.IsVisible = true; // Size of Septic Tank Stack


                    septicTankSizeOtherStack.IsVisible = false; // Other Stack



                    SepticTankDepthStack.IsVisible = false; // Septic Tank Depth Stack


                    // In this branch only the overall tank condition picker is shown. The ells and
                    // tees, top and lids, side and bottom, and baffles condition stacks stay
                    // hidden.
                    CondOfTankStackStack.IsVisible = true; // Condition of Tank Stack


                    // The condition notes stacks are hidden in the short and grease branches. Sale
                    // Inspection and the default branch do not set them, so they keep their last
                    // value when switching to those layouts.
                    condOfTankStack.IsVisible = false; // CondOfTank Notes Stack

                    CondSepticEllsTeesStackStack.IsVisible = false; // Condition of Effluent Ells and FIlter Tees Stack

                    condSepticEllsTeesStack.IsVisible = false; // CondSepticEllsTees Notes Stack
                    CondTankTopLidsStackStack.IsVisible = false; // Condition of Tank Top and Lids Stack


                    condTankTopLidsStack.IsVisible = false; // CondTankTopLids Notes Stack
                    CondTankSideBottomStackStack.IsVisible = false; // Condition of Tank Side and Bottom Stack


                    condTankSideBottomStack.IsVisible = false; // CondTankSideBottom Notes Stack
                    CondBafflesStackStack.IsVisible = false; // Condition of Baffles Stack


                    condBafflesStack.IsVisible = false; // CondBaffles Notes Stack


                    LeachStack.IsVisible = false; // Leaching System Components Stack


                    LeachRisersPresentStackStack.IsVisible = false; // Leach Risers Present Stack


                    LeachingSystemFlowTestDoneStackStack.IsVisible = false; // Leaching System Flow Test Done Stack


                    LeachingSystemFlowbackWhilePumpingStack.IsVisible = false; // Leaching System Flowback While Pumping Stack
                    LeachingSystemFlowbackWhilePumpingStackLine.IsVisible = false; // Keyboard Hide Line


                    LeachingSystemSignsSurfacingEffluentStackStack.IsVisible = false; // Leaching System Signs of Surfacing Effluent Stack


                    LeachingSystemSeparateGreywaterDischargeStackStack.IsVisible = false; // Leaching System Separate Greywater Discharges Stack


                    LeachingSystemComponentNotesStack.IsVisible = false; // Leaching System Notes Stack


                    // LocationStack is visible only for Inedible Grease Septic. Every other branch
                    // hides it.
                    LocationStack.IsVisible = true; // Location Stack



                    SystemLocationDescriptionStack.IsVisible = false; // System Location Description Stack


                    MozzyPrezStack.IsVisible = false; // Mosquito Fish Present Stack
                    MozzyPrezStackLine.IsVisible = false; // Mosquito Fish Present Stack Line


                    TankGPSButtonLabel.IsVisible = true; // Tank Access Lid GPS Button Label
                    TankGPSButton.IsVisible = true; // Tank Access Lid GPS Button
                    TankGPSLat.IsVisible = true; // Tank GPS Lat
                    TankGPSLong.IsVisible = true; // Tank GPS Long
                    TankGPSLine.IsVisible = true; // Tank GPS Line Stack


                    LeachStartGPSLabel.IsVisible = false; // Leach Start GPS Button Label
                    LeachStartGPSButton.IsVisible = false; // Leach Start GPS Button
                    LeachGPSLatStart.IsVisible = false; // Leach GPS Lat
                    LeachGPSLongStart.IsVisible = false; // Leach GPS Long
                    LeachStartGPSLine.IsVisible = false; // Leach Start GPS Line Stack




                    LeachEndGPSLabel.IsVisible = false; // Leach End GPS Button Label
                    LeachEndGPSButton.IsVisible = false; // Leach EndGPS Button
                    LeachGPSLatEnd.IsVisible = false; // Leach GPS Lat
                    LeachGPSLongEnd.IsVisible = false; // Leach GPS Long
                    LeachEndGPSLine.IsVisible = false; // Leach End GPS Line Stack


                    WaterGPSLabel.IsVisible = false; // Water Line GPS Button Label
                    WaterGPSButton.IsVisible = false; // Water Line GPS Button
                    WaterGPSLat.IsVisible = false; // Water GPS Lat
                    WaterGPSLong.IsVisible = false; // Water GPS Long


                    PhotoStack.IsVisible = true; // Photo Stack

                    TankPhotoLabelOne.IsVisible = true; // Tank Photo One Label
                    TankPhotoLabelTwo.IsVisible = true; // Tank Photo Two Label
                    TankPhoto.IsVisible = true; // Tank Photo One Button
                    tankPhotoImage.IsVisible = true; // Tank Photo One Image
                    TankPhotoTwo.IsVisible = true; // Tank Photo Two Button
                    tankPhotoImageTwo.IsVisible = true; // Tank Photo Two Image



                    PhotoStackLine.IsVisible = true; // Top Keyboard


                    LeachPhotoLabelOne.IsVisible = false; // Leach Photo One Label
                    LeachPhotoLabelTwo.IsVisible = false; // Leach Photo Two Label
                    LeachPhoto.IsVisible = false; // Leach Photo One Button
                    leachFieldPhotoImage.IsVisible = false; // Leach Photo One Image
                    LeachPhotoTwo.IsVisible = false; // Leach Photo Two Button
                    leachFieldPhotoImageTwo.IsVisible = false; // Leach Photo Two Image


                    SignatureStack.IsVisible = true; // Signature Pad Page





                }
                else if (reasonForPumping.SelectedItem.ToString() == "Inedible Grease Sewer")
				{
                    lastPumpedDateStack.IsVisible = false;


                    APNStack.IsVisible = true; // APN Stack 

                    BusinessNameStack.IsVisible = true; // Business Name Stack
                    JobStreetStack.IsVisible = true; // Jobsite Street Stack
                    JobCityStack.IsVisible = true; // Jobsite City Stack
                    JobZipCodeStack.IsVisible = true; // Jobsite Zip Code Stack

                    JobSiteOwnerPickerStack.IsVisible = false; // Jobsite Owner Stack

                    PropertyOwnerFirstNameStack.IsVisible = false; // Owner First Name Stack
                    PropertyOwnerLastNameStack.IsVisible = false; // Owner Last Name Stack
                    PropertyOwnerStreetStack.IsVisible = false; // Owner Street Stack
                    PropertyOwnerCityStack.IsVisible = false; // Owner City Stack
                    PropertyOwnerStateStack.IsVisible = false; // Owner State Stack
                    PropertyOwnerZipCodeStack.IsVisible = false; // Owner Zip Code Stack

                    RequestorOwnerPickerStack.IsVisible = false; // Requestor Owner Stack

                    RequestorFirstNameStack.IsVisible = true; // Requestor First Name Stack
                    RequestorLastNameStack.IsVisible = true; // Requestor Last Name Stack
                    RequestorEmailStack.IsVisible = true; // Requestor Email Stack

                    PropertyUsePickerStack.IsVisible = true; // Property Use Stack
                    PropertyOccupiedPickerStack.IsVisible = false; // Property Occupied Stack



                    SepticTankSystemTypeStack.IsVisible = false; // Septic Tank System Type Stack
                    SepticTankSystemNumStack.IsVisible = false; // Number of Septic Tanks (num)
                    SepticTankNumberStack.IsVisible = false;
                    SepticTankStack.IsVisible = true;

                    SepticTankUseStack.IsVisible = false; // Septic Tank Use (kitchen/other use) Stack


                    BothCompartmentsPumpedStackStack.IsVisible = false; // Both Compartments Pumped or Pumped from one Stack


                    bothCompartmentsPumpedStack.IsVisible = false;
                    FlowMeterGalsStack.IsVisible = false; // Gallons Pumped From Flow Meter Stack
                    SepticTankGallonsPumpedStack.IsVisible = true; // Septic Tank Gallons Pumped Stack


                    OperationalLevelStack.IsVisible = false; // Operational Level Pumped Stack



                    SepticTankTypeStack.IsVisible = false; // Septic Tank Type Stack

                    septicTankTypeOtherStack.IsVisible = false; // Septic Tank Type if Other Stack



                    SepticTankSizeStack.IsVisible = false; // Size of Septic Tank Stack


                    septicTankSizeOtherStack.IsVisible = false; // Other Stack



                    SepticTankDepthStack.IsVisible = false; // Septic Tank Depth Stack


                    CondOfTankStackStack.IsVisible = false; // Condition of Tank Stack


                    condOfTankStack.IsVisible = false; // CondOfTank Notes Stack

                    CondSepticEllsTeesStackStack.IsVisible = false; // Condition of Effluent Ells and FIlter Tees Stack

                    condSepticEllsTeesStack.IsVisible = false; // CondSepticEllsTees Notes Stack
                    CondTankTopLidsStackStack.IsVisible = false; // Condition of Tank Top and Lids Stack


                    condTankTopLidsStack.IsVisible = false; // CondTankTopLids Notes Stack
                    CondTankSideBottomStackStack.IsVisible = false; // Condition of Tank Side and Bottom Stack


                    condTankSideBottomStack.IsVisible = false; // CondTankSideBottom Notes Stack
                    CondBafflesStackStack.IsVisible = false; // Condition of Baffles Stack


                    condBafflesStack.IsVisible = false; // CondBaffles Notes Stack


                    LeachStack.IsVisible = false; // Leaching System Components Stack


                    LeachRisersPresentStackStack.IsVisible = false; // Leach Risers Present Stack


                    LeachingSystemFlowTestDoneStackStack.IsVisible = false; // Leaching System Flow Test Done Stack


                    LeachingSystemFlowbackWhilePumpingStack.IsVisible = false; // Leaching System Flowback While Pumping Stack
                    LeachingSystemFlowbackWhilePumpingStackLine.IsVisible = false; // Keyboard Hide Line

                    LeachingSystemSignsSurfacingEffluentStackStack.IsVisible = false; // Leaching System Signs of Surfacing Effluent Stack


                    LeachingSystemSeparateGreywaterDischargeStackStack.IsVisible = false; // Leaching System Separate Greywater Discharges Stack


                    LeachingSystemComponentNotesStack.IsVisible = false; // Leaching System Notes Stack


                    LocationStack.IsVisible = false; // Location Stack



                    SystemLocationDescriptionStack.IsVisible = false; // System Location Description Stack


                    MozzyPrezStack.IsVisible = false; // Mosquito Fish Present Stack
                    MozzyPrezStackLine.IsVisible = false; // Mosquito Fish Present Stack Line


                    TankGPSButtonLabel.IsVisible = false; // Tank Access Lid GPS Button Label
                    TankGPSButton.IsVisible = false; // Tank Access Lid GPS Button
                    TankGPSLat.IsVisible = false; // Tank GPS Lat
                    TankGPSLong.IsVisible = false; // Tank GPS Long
                    TankGPSLine.IsVisible = false; // Tank GPS Line Stack


                    LeachStartGPSLabel.IsVisible = false; // Leach Start GPS Button Label
                    LeachStartGPSButton.IsVisible = false; // Leach Start GPS Button
                    LeachGPSLatStart.IsVisible = false; // Leach GPS Lat
                    LeachGPSLongStart.IsVisible = false; // Leach GPS Long
                    LeachStartGPSLine.IsVisible = false; // Leach Start GPS Line Stack




                    LeachEndGPSLabel.IsVisible = false; // Leach End GPS Button Label
                    LeachEndGPSButton.IsVisible = false; // Leach EndGPS Button
                    LeachGPSLatEnd.IsVisible = false; // Leach GPS Lat
                    LeachGPSLongEnd.IsVisible = false; // Leach GPS Long
                    LeachEndGPSLine.IsVisible = false; // Leach End GPS Line Stack


                    WaterGPSLabel.IsVisible = false; // Water Line GPS Button Label
                    WaterGPSButton.IsVisible = false; // Water Line GPS Button
                    WaterGPSLat.IsVisible = false; // Water GPS Lat
                    WaterGPSLong.IsVisible = false; // Water GPS Long


                    PhotoStack.IsVisible = false; // Photo Stack

                    TankPhotoLabelOne.IsVisible = false; // Tank Photo One Label
                    TankPhotoLabelTwo.IsVisible = false; // Tank Photo Two Label
                    TankPhoto.IsVisible = false; // Tank Photo One Button
                    tankPhotoImage.IsVisible = false; // Tank Photo One Image
                    TankPhotoTwo.IsVisible = false; // Tank Photo Two Button
                    tankPhotoImageTwo.IsVisible = false; // Tank Photo Two Image



                    PhotoStackLine.IsVisible = false; // Top Keyboard


                    LeachPhotoLabelOne.IsVisible = false; // Leach Photo One Label
                    LeachPhotoLabelTwo.IsVisible = false; // Leach Photo Two Label
                    LeachPhoto.IsVisible = false; // Leach Photo One Button
                    leachFieldPhotoImage.IsVisible = false; // Leach Photo One Image
                    LeachPhotoTwo.IsVisible = false; // Leach Photo Two Button
                    leachFieldPhotoImageTwo.IsVisible = false; // Leach Photo Two Image


                    SignatureStack.IsVisible = true; // Signature Pad Page




                }
                else if (reasonForPumping.SelectedItem.ToString() == "Sale Inspection")
				{
                    lastPumpedDateStack.IsVisible = true;


                    APNStack.IsVisible = true; // APN Stack 

                    BusinessNameStack.IsVisible = false; // Business Name Stack
                    JobStreetStack.IsVisible = true; // Jobsite Street Stack
                    JobCityStack.IsVisible = true; // Jobsite City Stack
                    JobZipCodeStack.IsVisible = true; // Jobsite Zip Code Stack

                    JobSiteOwnerPickerStack.IsVisible = true; // Jobsite Owner Stack

                    PropertyOwnerFirstNameStack.IsVisible = true; // Owner First Name Stack
                    PropertyOwnerLastNameStack.IsVisible = true; // Owner Last Name Stack
                    PropertyOwnerStreetStack.IsVisible = true; // Owner Street Stack
                    PropertyOwnerCityStack.IsVisible = true; // Owner City Stack
                    PropertyOwnerStateStack.IsVisible = true; // Owner State Stack
                    PropertyOwnerZipCodeStack.IsVisible = true; // Owner Zip Code Stack

                    RequestorOwnerPickerStack.IsVisible = false; // Requestor Owner Stack

                    RequestorFirstNameStack.IsVisible = true; // Requestor First Name Stack
                    RequestorLastNameStack.IsVisible = true; // Requestor Last Name Stack
                    RequestorEmailStack.IsVisible = true; // Requestor Email Stack

                    PropertyUsePickerStack.IsVisible = true; // Property Use Stack
                    PropertyOccupiedPickerStack.IsVisible = true; // Property Occupied Stack



                    SepticTankSystemTypeStack.IsVisible = true; // Septic Tank System Type Stack
                    SepticTankSystemNumStack.IsVisible = true; // Number of Septic Tanks (num)
                    SepticTankNumberStack.IsVisible = true;
                    // SepticTankGallonsPumpedStack and septicTankSizeOtherStack are not set in
                    // this branch or the default branch. They keep the visibility from the
                    // previous selection.
                    SepticTankStack.IsVisible = false;

                    SepticTankUseStack.IsVisible = true; // Septic Tank Use (kitchen/other use) Stack

                    BothCompartmentsPumpedStackStack.IsVisible = true; // Both Compartments Pumped or Pumped from one Stack


                    // bothCompartmentsPumpedStack is hidden in every branch, including those that
                    // show BothCompartmentsPumpedStackStack.
                    bothCompartmentsPumpedStack.IsVisible = false;
                    OperationalLevelStack.IsVisible = true; // Operational Level Pumped Stack
                    FlowMeterGalsStack.IsVisible = true; // Gallons Pumped From Flow Meter Stack



                    SepticTankSizeStack.IsVisible = true; // Size of Septic Tank Stack



                    SepticTankTypeStack.IsVisible = true; // Septic Tank Type Stack

                    septicTankTypeOtherStack.IsVisible = false; // Septic Tank Type if Other Stack



                    SepticTankDepthStack.IsVisible = true; // Septic Tank Depth Stack


                    CondOfTankStackStack.IsVisible = true; // Condition of Tank Stack

                    CondSepticEllsTeesStackStack.IsVisible = true; // Condition of Effluent Ells and FIlter Tees Stack

                    CondTankTopLidsStackStack.IsVisible = true; // Condition of Tank Top and Lids Stack

                    CondTankSideBottomStackStack.IsVisible = true; // Condition of Tank Side and Bottom Stack

                    CondBafflesStackStack.IsVisible = true; // Condition of Baffles Stack


                    // LeachStack is hidden in every branch, while the individual leaching system
                    // stacks below are set per reason.
                    LeachStack.IsVisible = false; // Leaching System Components Stack


                    LeachRisersPresentStackStack.IsVisible = true; // Leach Risers Present Stack


                    LeachingSystemFlowTestDoneStackStack.IsVisible = true; // Leaching System Flow Test Done Stack


                    LeachingSystemFlowbackWhilePumpingStack.IsVisible = true; // Leaching System Flowback While Pumping Stack
                    LeachingSystemFlowbackWhilePumpingStackLine.IsVisible = true; // Keyboard Hide Line


                    LeachingSystemSignsSurfacingEffluentStackStack.IsVisible = true; // Leaching System Signs of Surfacing Effluent Stack


                    LeachingSystemSeparateGreywaterDischargeStackStack.IsVisible = true; // Leaching System Separate Greywater Discharges Stack


                    LeachingSystemComponentNotesStack.IsVisible = true; // Leaching System Notes Stack


                    LocationStack.IsVisible = false; // Location Stack



                    SystemLocationDescriptionStack.IsVisible = true; // System Location Description Stack


                    MozzyPrezStack.IsVisible = true; // Mosquito Fish Present Stack
                    MozzyPrezStackLine.IsVisible = true; // Mosquito Fish Present Stack Line


                    TankGPSButtonLabel.IsVisible = true; // Tank Access Lid GPS Button Label
                    TankGPSButton.IsVisible = true; // Tank Access Lid GPS Button
                    TankGPSLat.IsVisible = true; // Tank GPS Lat
                    TankGPSLong.IsVisible = true; // Tank GPS Long
                    TankGPSLine.IsVisible = true; // Tank GPS Line Stack


                    LeachStartGPSLabel.IsVisible = true; // Leach Start GPS Button Label
                    LeachStartGPSButton.IsVisible = true; // Leach Start GPS Button
                    LeachGPSLatStart.IsVisible = true; // Leach GPS Lat
                    LeachGPSLongStart.IsVisible = true; // Leach GPS Long
                    LeachStartGPSLine.IsVisible = true; // Leach Start GPS Line Stack




                    LeachEndGPSLabel.IsVisible = true; // Leach End GPS Button Label
                    LeachEndGPSButton.IsVisible = true; // Leach EndGPS Button
                    LeachGPSLatEnd.IsVisible = true; // Leach GPS Lat
                    LeachGPSLongEnd.IsVisible = true; // Leach GPS Long
                    LeachEndGPSLine.IsVisible = true; // Leach End GPS Line Stack


                    WaterGPSLabel.IsVisible = true; // Water Line GPS Button Label
                    WaterGPSButton.IsVisible = true; // Water Line GPS Button
                    WaterGPSLat.IsVisible = true; // Water GPS Lat
                    WaterGPSLong.IsVisible = true; // Water GPS Long


                    PhotoStack.IsVisible = false; // Photo Stack

                    TankPhotoLabelOne.IsVisible = true; // Tank Photo One Label
                    TankPhotoLabelTwo.IsVisible = true; // Tank Photo Two Label
                    TankPhoto.IsVisible = true; // Tank Photo One Button
                    tankPhotoImage.IsVisible = true; // Tank Photo One Image
                    TankPhotoTwo.IsVisible = true; // Tank Photo Two Button
                    tankPhotoImageTwo.IsVisible = true; // Tank Photo Two Image



                    PhotoStackLine.IsVisible = true; // Top Keyboard


                    LeachPhotoLabelOne.IsVisible = true; // Leach Photo One Label
                    LeachPhotoLabelTwo.IsVisible = true; // Leach Photo Two Label
                    LeachPhoto.IsVisible = true; // Leach Photo One Button
                    leachFieldPhotoImage.IsVisible = true; // Leach Photo One Image
                    LeachPhotoTwo.IsVisible = true; // Leach Photo Two Button
                    leachFieldPhotoImageTwo.IsVisible = true; // Leach Photo Two Image


                    SignatureStack.IsVisible = false; // Signature Pad Page





                }
                else
				{
                    lastPumpedDateStack.IsVisible = true;


                    APNStack.IsVisible = true; // APN Stack 

                    BusinessNameStack.IsVisible = false; // Business Name Stack

                    JobStreetStack.IsVisible = true; // Jobsite Street Stack
                    JobCityStack.IsVisible = true; // Jobsite City Stack
                    JobZipCodeStack.IsVisible = true; // Jobsite Zip Code Stack

                    JobSiteOwnerPickerStack.IsVisible = true; // Jobsite Owner Stack

                    PropertyOwnerFirstNameStack.IsVisible = true; // Owner First Name Stack
                    PropertyOwnerLastNameStack.IsVisible = true; // Owner Last Name Stack
                    PropertyOwnerStreetStack.IsVisible = true; // Owner Street Stack
                    PropertyOwnerCityStack.IsVisible = true; // Owner City Stack
                    PropertyOwnerStateStack.IsVisible = true; // Owner State Stack
                    PropertyOwnerZipCodeStack.IsVisible = true; // Owner Zip Code Stack

                    // The requestor-owner picker is visible only in this branch.
                    RequestorOwnerPickerStack.IsVisible = true; // Requestor Owner Stack

                    RequestorFirstNameStack.IsVisible = true; // Requestor First Name Stack
                    RequestorLastNameStack.IsVisible = true; // Requestor Last Name Stack
                    RequestorEmailStack.IsVisible = true; // Requestor Email Stack

                    PropertyUsePickerStack.IsVisible = true; // Property Use Stack
                    PropertyOccupiedPickerStack.IsVisible = true; // Property Occupied Stack



                    SepticTankSystemTypeStack.IsVisible = true; // Septic Tank System Type Stack
                    SepticTankSystemNumStack.IsVisible = true; // Number of Septic Tanks (num)
                    SepticTankNumberStack.IsVisible = true;
                    SepticTankStack.IsVisible = false;

                    SepticTankUseStack.IsVisible = true; // Septic Tank Use (kitchen/other use) Stack

                    BothCompartmentsPumpedStackStack.IsVisible = true; // Both Compartments Pumped or Pumped from one Stack


                    bothCompartmentsPumpedStack.IsVisible = false;
                    OperationalLevelStack.IsVisible = true; // Operational Level Pumped Stack
                    // Here the flow meter stack is hidden, while Sale Inspection shows it.
                    FlowMeterGalsStack.IsVisible = false; // Gallons Pumped From Flow Meter Stack


                    SepticTankSizeStack.IsVisible = true; // Size of Septic Tank Stack



                    SepticTankTypeStack.IsVisible = true; // Septic Tank Type Stack

                    septicTankTypeOtherStack.IsVisible = false; // Septic Tank Type if Other Stack



                    SepticTankDepthStack.IsVisible = true; // Septic Tank Depth Stack


                    CondOfTankStackStack.IsVisible = true; // Condition of Tank Stack

                    CondSepticEllsTeesStackStack.IsVisible = true; // Condition of Effluent Ells and FIlter Tees Stack

                    CondTankTopLidsStackStack.IsVisible = true; // Condition of Tank Top and Lids Stack

                    CondTankSideBottomStackStack.IsVisible = true; // Condition of Tank Side and Bottom Stack

                    CondBafflesStackStack.IsVisible = true; // Condition of Baffles Stack


                    LeachStack.IsVisible = false; // Leaching System Components Stack


                    LeachRisersPresentStackStack.IsVisible = true; // Leach Risers Present Stack


                    LeachingSystemFlowTestDoneStackStack.IsVisible = true; // Leaching System Flow Test Done Stack


                    LeachingSystemFlowbackWhilePumpingStack.IsVisible = true; // Leaching System Flowback While Pumping Stack
                    LeachingSystemFlowbackWhilePumpingStackLine.IsVisible = true; // Keyboard Hide Line

                    LeachingSystemSignsSurfacingEffluentStackStack.IsVisible = true; // Leaching System Signs of Surfacing Effluent Stack


                    LeachingSystemSeparateGreywaterDischargeStackStack.IsVisible = true; // Leaching System Separate Greywater Discharges Stack


                    LeachingSystemComponentNotesStack.IsVisible = true; // Leaching System Notes Stack


                    LocationStack.IsVisible = false; // Location Stack



                    SystemLocationDescriptionStack.IsVisible = true; // System Location Description Stack


                    MozzyPrezStack.IsVisible = true; // Mosquito Fish Present Stack
                    MozzyPrezStackLine.IsVisible = true; // Mosquito Fish Present Stack Line


                    TankGPSButtonLabel.IsVisible = true; // Tank Access Lid GPS Button Label
                    TankGPSButton.IsVisible = true; // Tank Access Lid GPS Button
                    TankGPSLat.IsVisible = true; // Tank GPS Lat
                    TankGPSLong.IsVisible = true; // Tank GPS Long
                    TankGPSLine.IsVisible = true; // Tank GPS Line Stack


                    LeachStartGPSLabel.IsVisible = true; // Leach Start GPS Button Label
                    LeachStartGPSButton.IsVisible = true; // Leach Start GPS Button
                    LeachGPSLatStart.IsVisible = true; // Leach GPS Lat
                    LeachGPSLongStart.IsVisible = true; // Leach GPS Long
                    LeachStartGPSLine.IsVisible = true; // Leach Start GPS Line Stack




                    LeachEndGPSLabel.IsVisible = true; // Leach End GPS Button Label
                    LeachEndGPSButton.IsVisible = true; // Leach EndGPS Button
                    LeachGPSLatEnd.IsVisible = true; // Leach GPS Lat
                    LeachGPSLongEnd.IsVisible = true; // Leach GPS Long
                    LeachEndGPSLine.IsVisible = true; // Leach End GPS Line Stack


                    WaterGPSLabel.IsVisible = true; // Water Line GPS Button Label
                    WaterGPSButton.IsVisible = true; // Water Line GPS Button
                    WaterGPSLat.IsVisible = true; // Water GPS Lat
                    WaterGPSLong.IsVisible = true; // Water GPS Long


                    PhotoStack.IsVisible = false; // Photo Stack

                    TankPhotoLabelOne.IsVisible = true; // Tank Photo One Label
                    TankPhotoLabelTwo.IsVisible = true; // Tank Photo Two Label
                    TankPhoto.IsVisible = true; // Tank Photo One Button
                    tankPhotoImage.IsVisible = true; // Tank Photo One Image
                    TankPhotoTwo.IsVisible = true; // Tank Photo Two Button
                    tankPhotoImageTwo.IsVisible = true; // Tank Photo Two Image



                    PhotoStackLine.IsVisible = true; // Top Keyboard


                    LeachPhotoLabelOne.IsVisible = true; // Leach Photo One Label
                    LeachPhotoLabelTwo.IsVisible = true; // Leach Photo Two Label
                    LeachPhoto.IsVisible = true; // Leach Photo One Button
                    leachFieldPhotoImage.IsVisible = true; // Leach Photo One Image
                    LeachPhotoTwo.IsVisible = true; // Leach Photo Two Button
                    leachFieldPhotoImageTwo.IsVisible = true; // Leach Photo Two Image


                    SignatureStack.IsVisible = false; // Signature Pad Page





                }


                // This check runs after the layout branches. "Other" therefore gets the default
                // layout from the else branch plus its free-text stack. Any reason other than
                // "Other" hides the stack again, so text typed for "Other" stays in the field but
                // is no longer shown.
                if (reasonForPumping.SelectedItem.ToString() == "Other")
				{
                    // Visible only while "Other" is the selected reason.
                    reasonForPumpingOtherStack.IsVisible = true;
				}
				else
				{
                    reasonForPumpingOtherStack.IsVisible = false;
				}
            }
		}
    }
}
