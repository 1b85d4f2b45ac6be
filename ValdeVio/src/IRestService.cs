/*
 * Declares the asynchronous operations a REST client offers: list lookups, GIS queries on latitude
 * and longitude strings, and submissions of issues and STPIR reports.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using MonkeyCache.FileStore;
using Esri.ArcGISRuntime.Geometry;
using Xamarin.Essentials;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;

namespace ValdeVio
{
    /// <summary>
    /// Every member returns a Task, so callers await the result.
    /// </summary>
    public interface IRestService
    {
        Task<List<MobilesitesList>> GetMobilesitesListDataAsync();

        Task<List<STPIRCompanyModel>> GetSTPIRCompanyListAsync();

        Task<List<IssueTypesList>> GetIssueTypesListDataAsync();

        Task<List<IssuesList>> GetIssuesByTypeListDataAsync(string sit);

        Task<List<IssueTypesList>> GetReportIssueTypesListDataAsync();

        /// <summary>
        /// Coordinates are passed as strings, not numbers.
        /// </summary>
        Task<string> GetGISReverseGeoCodeServiceDataAsync(string lat, string lng);

        Task<List<string>> GetgisCountyMainRdsDataAsync(string lat, string lng);

        Task<bool> GetGISSanitationServiceDataAsync(string lat, string lng);

        Task<List<IssuesList>> GetIssuesListbyEmailDataAsync(string email);

        Task<string> SubmitIssueWithPhotoDataAsync(Issue iss);

        /// <summary>
        /// This variant takes three extra strings alongside the issue.
        /// </summary>
        Task<string> SubmitIssueWithPhotoDataPedBikeAsync(Issue iss, string HT, string Prio, string Hazard);

        /// <summary>
        /// This variant takes two extra strings alongside the issue.
        /// </summary>
        Task<string> SubmitIssueWithPhotoDataSyringeAsync(Issue iss, string TT, string LPU);

        /// <summary>
        /// JobName defaults to an empty string, so callers may omit it.
        /// </summary>
        Task<string> SubmitSTPIRWithPhotoDataAsync(STPIRModel sTPIR, string JobName = "");
    }
}
