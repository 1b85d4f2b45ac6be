using System;

namespace ValdeVio
{
    /// <summary>
    /// A county link on the main page.
    /// </summary>
    public class MobilesitesList
    {
        public string Title { get; set; }
        public string URL { get; set; }
        public string IconFile { get; set; }
    }

    public class IssueTypesList
    {
        public int ID { get; set; }
        public string IssueType { get; set; }
        public string IconFile { get; set; }
        public string Description { get; set; }
        public bool IsCountywideJurisdiction { get; set; }
    }

    /// <summary>
    /// A reported issue as the lists and the detail popup show it.
    /// </summary>
    public class IssuesList
    {
        public int ID { get; set; }
        public int IssueTypeID { get; set; }
        public string IssueType { get; set; }
        public string Status { get; set; }
        public string SubmissionDate { get; set; }
        public string Location { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Description { get; set; }
        public string Photo { get; set; }
    }

    /// <summary>
    /// A report to send; kept on the device while it can't be sent.
    /// </summary>
    public class Issue
    {
        public int IssueTypeID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string District { get; set; }
        public string Location { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Description { get; set; }
        public string Photo { get; set; }
    }

    /// <summary>
    /// The place and type chosen on the report map, carried on to the report form.
    /// </summary>
    public class MapLoc
    {
        public int? issueTypeID { get; set; }
        public string issueTypeName { get; set; }
        public string IconFile { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Location { get; set; }
        public string District { get; set; }
        public string imageData64bit { get; set; }
    }

    public class AlertModel
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string URL { get; set; }
    }

    public class STPIRCompanyModel
    {
        public int STPIRCompany_ID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// The company that last signed in, and when.
    /// </summary>
    public class LoggedInCompanyModel
    {
        public int STPIRCompany_ID { get; set; }
        public string Name { get; set; }
        public DateTime LoggedInDate { get; set; }

        public LoggedInCompanyModel(STPIRCompanyModel company)
        {
            STPIRCompany_ID = company.STPIRCompany_ID;
            Name = company.Name;
            LoggedInDate = DateTime.Now;
        }
    }
}
