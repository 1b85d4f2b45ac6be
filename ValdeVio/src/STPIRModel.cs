/*
 * Data holder for a septic tank pumping inspection report, with every field held as a string, plus
 * a subclass that adds a job name for copies kept on the device. The subclass's copy constructor
 * reads the property list of STPIRModel by reflection, so a field added to the base class is
 * carried over without touching that constructor. JobName is outside that list and never copied.
 */
namespace ValdeVio
{
    /// <summary>
    /// A septic tank pumping inspection report, as the septic page fills it and RestService sends it.
    /// </summary>
    public class STPIRModel
    {
        public string PumpingCompany { get; set; }
        public string PumpingCompanyEmail { get; set; }
        /// <summary>
        /// Dates are plain strings. Nothing here parses or checks them, so their format is whatever
        /// the page writes.
        /// </summary>
        public string DateInspection { get; set; }
        public string LastPumpedDate { get; set; }
        public string APN { get; set; }
        public string BusinessName { get; set; }
        public string JobStreet { get; set; }
        public string JobCity { get; set; }
        public string JobState { get; set; }
        public string JobZipCode { get; set; }
        public string PropertyOwnerFirstName { get; set; }
        public string PropertyOwnerLastName { get; set; }
        public string PropertyOwnerStreet { get; set; }
        public string PropertyOwnerCity { get; set; }
        public string PropertyOwnerState { get; set; }
        public string PropertyOwnerZipCode { get; set; }
        public string RequestorFirstName { get; set; }
        public string RequestorLastName { get; set; }
        public string RequestorEmail { get; set; }
        public string RequestorStreet { get; set; }
        public string RequestorCity { get; set; }
        public string RequestorState { get; set; }
        public string RequestorZipCode { get; set; }
        /// <summary>
        /// Each field ending in Other sits beside the field it goes with (ReasonForPumping,
        /// PropertyUse, SepticTankSize, SepticTankGallonsPumped, SepticTankType,
        /// LeachingSystemFlowTestTime). Nothing here ties a pair together, so the code that fills
        /// them must keep them consistent.
        /// </summary>
        public string ReasonForPumping { get; set; }
        public string ReasonForPumpingOther { get; set; }
        public string PropertyUse { get; set; }
        public string PropertyUseOther { get; set; }
        /// <summary>
        /// Question-like answers such as PropertyOccupied and BothCompartmentsPumped are strings,
        /// not bool, so any text the page stores passes through unchecked.
        /// </summary>
        public string PropertyOccupied { get; set; }
        public string SludgeDisposalLocation { get; set; }
        public string SepticTankNumber { get; set; }
        public string SepticTankSystemType { get; set; }
        public string SepticTankSystemNum { get; set; }
        public string SepticTankUse { get; set; }
        public string SepticTankSize { get; set; }
        public string SepticTankSizeOther { get; set; }
        public string SepticTankDepth { get; set; }
        public string SepticTankGallonsPumped { get; set; }
        public string SepticTankGallonsPumpedOther { get; set; }
        public string BothCompartmentsPumped { get; set; }
        public string ReasonBothNotPumped { get; set; }
        public string SepticTankType { get; set; }
        public string SepticTankTypeOther { get; set; }
        /// <summary>
        /// CondOfTank, CondSepticEllsTees, CondTankTopLids, CondTankSideBottom and CondBaffles each
        /// come with a RepairsRecomm and a RepairsRecommCompleted field. Adding another part means
        /// adding all three fields together.
        /// </summary>
        public string CondOfTank { get; set; }
        public string CondOfTankRepairsRecomm { get; set; }
        public string CondOfTankRepairsRecommCompleted { get; set; }
        public string CondSepticEllsTees { get; set; }
        public string CondSepticEllsTeesRepairsRecomm { get; set; }
        public string CondSepticEllsTeesRepairsRecommCompleted { get; set; }
        public string CondTankTopLids { get; set; }
        public string CondTankTopLidsRepairsRecomm { get; set; }
        public string CondTankTopLidsRepairsRecommCompleted { get; set; }
        public string CondTankSideBottom { get; set; }
        public string CondTankSideBottomRepairsRecomm { get; set; }
        public string CondTankSideBottomRepairsRecommCompleted { get; set; }
        public string CondBaffles { get; set; }
        public string CondBafflesRepairsRecomm { get; set; }
        public string CondBafflesRepairsRecommCompleted { get; set; }
        public string OperationalLevel { get; set; }
        public string LeachingSystemPresentPastHigh { get; set; }
        public string LeachingSystemFlowTestDone { get; set; }
        public string LeachingSystemFlowTestTime { get; set; }
        public string LeachingSystemFlowTestTimeOther { get; set; }
        public string LeachingSystemFlowTestWaterAmount { get; set; }
        public string LeachingSystemFlowbackWhilePumping { get; set; }
        public string LeachingSystemSignsSurfacingEffluent { get; set; }
        public string LeachingSystemSignsSurfacingEffluentLocation { get; set; }
        public string LeachingSystemSeparateGreywaterDischarge { get; set; }
        public string LeachingSystemSeparateGreywaterDischargeLocation { get; set; }
        public string LeachRisersPresent { get; set; }
        public string LeachRisersWaterLevel { get; set; }
        public string LeachingSystemComponentNotes { get; set; }
        public string SystemLocationDescription { get; set; }
        public string MozzyPrez { get; set; }
        /// <summary>
        /// GPS values are strings, unlike the decimal? Latitude and Longitude of Issue and MapLoc.
        /// Any parsing or range check therefore falls to whoever reads them.
        /// </summary>
        public string GPSTankLat { get; set; }
        public string GPSTankLong { get; set; }
        public string GPSLeachBeginningLat { get; set; }
        public string GPSLeachBeginningLong { get; set; }
        public string GPSLeachEndLat { get; set; }
        public string GPSLeachEndLong { get; set; }
        public string WaterGPSLat { get; set; }
        public string WaterGPSLong { get; set; }
        public string FlowMeterGals { get; set; }
        /// <summary>
        /// These image fields and EmployeeSignatureImage hold the picture as whatever text the page
        /// puts in them. This class keeps that text unchanged.
        /// </summary>
        public string STPIRtankImage { get; set; }
        public string STPIRleachImage { get; set; }
        public string STPIRtankImageTwo { get; set; }
        public string STPIRleachImageTwo { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeSignatureImage { get; set; }
    }

    /// <summary>
    /// A report kept on the device under a job name.
    /// </summary>
    public class SavedSTPIRModel : STPIRModel
    {
        /// <summary>
        /// Stays null after the copy constructor until it is set.
        /// </summary>
        public string JobName { get; set; }

        /// <summary>
        /// Needed because declaring the copy constructor removes the implicit parameterless one. It
        /// leaves every field null.
        /// </summary>
        public SavedSTPIRModel()
        {
        }

        /// <summary>
        /// A null model throws TargetException at the first GetValue. The copy shares the same
        /// string references, which behaves like a full copy because strings are immutable.
        /// </summary>
        public SavedSTPIRModel(STPIRModel model)
        {
            // Using typeof(STPIRModel) rather than model.GetType() limits the copy to base fields.
            // For example, copying a saved report whose JobName is "Lot 4" gives a new one whose
            // JobName is null.
            foreach (var property in typeof(STPIRModel).GetProperties())
                property.SetValue(this, property.GetValue(model));
        }
    }
}
