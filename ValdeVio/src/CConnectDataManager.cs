/*
 * Passes each data request straight to the IRestService given at construction and returns that
 * service's task unchanged, so results, awaiting and errors all come from the service. It keeps no
 * state beyond the service reference and adds no caching, retries or argument checks; each method
 * makes exactly one forwarding call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValdeVio
{
    public class CConnectDataManager
    {
        /// <summary>
        /// Set only by the constructor; if null is passed in, every method throws
        /// NullReferenceException when called.
        /// </summary>
        IRestService restService = null;

        public CConnectDataManager(IRestService service)
        {
            restService = service;
        }

        public Task<List<STPIRCompanyModel>> GetSTPIRCompanyListAsync()
        {
            return restService.GetSTPIRCompanyListAsync();
        }

        /// <summary>
        /// Forwards to the service's GetMobilesitesListDataAsync, whose name differs from this
        /// wrapper's.
        /// </summary>
        public Task<List<MobilesitesList>> GetMobilesitesListAsync()
        {
            return restService.GetMobilesitesListDataAsync();
        }
        public Task<List<IssueTypesList>> GetIssueTypesListDataAsync()
        {
            return restService.GetIssueTypesListDataAsync();
        }
        /// <summary>
        /// sit is handed on as given, with no null or empty check here.
        /// </summary>
        public Task<List<IssuesList>> GetIssuesByTypeListDataAsync(string sit)
        {
            return restService.GetIssuesByTypeListDataAsync(sit);
        }

        public Task<List<IssueTypesList>> GetReportIssueTypesListDataAsync()
        {
            return restService.GetReportIssueTypesListDataAsync();
        }

        public Task<string> GetGISReverseGeoCodeServiceDataAsync(string lat, string lng)
        {
            return restService.GetGISReverseGeoCodeServiceDataAsync(lat, lng);
        }

        public Task<List<string>> GetgisCountyMainRdsDataAsync(string lat, string lng)
        {
            return restService.GetgisCountyMainRdsDataAsync(lat,lng);
        }
        public Task<bool> GetGISSanitationServiceDataAsync(string lat, string lng)
        {
            return restService.GetGISSanitationServiceDataAsync(lat, lng);
        }

        public Task<List<IssuesList>> GetIssuesListbyEmailDataAsync(string email)
        {
            return restService.GetIssuesListbyEmailDataAsync(email);
        }

        public Task<string> SubmitIssueWithPhotoDataAsync(Issue iss)
        {
            return restService.SubmitIssueWithPhotoDataAsync(iss);
        }

        /// <summary>
        /// The extra strings are passed on in the same order without being checked.
        /// </summary>
        public Task<string> SubmitIssueWithPhotoDataPedBikeAsync(Issue iss, string HT, string Prio, string Hazard)
        {
            return restService.SubmitIssueWithPhotoDataPedBikeAsync(iss, HT, Prio, Hazard);
        }

        public Task<string> SubmitIssueWithPhotoDataSyringeAsync(Issue iss, string TT, string LPU)
        {
            return restService.SubmitIssueWithPhotoDataSyringeAsync(iss, TT, LPU);
        }

        /// <summary>
        /// When JobName is omitted, an empty string is forwarded rather than null.
        /// </summary>
        public Task<string> SubmitSTPIRWithPhotoDataAsync(STPIRModel sTPIR, string JobName = "")
        {
            return restService.SubmitSTPIRWithPhotoDataAsync(sTPIR, JobName);
        }
    }
}
