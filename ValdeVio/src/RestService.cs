/*
 * Fetches lookup lists and GIS answers over HTTP, and posts issue reports and septic inspection
 * reports as multipart forms. When a post cannot complete, the report is stored in the MonkeyCache
 * Barrel instead. Every request goes through one static HttpClient. Each list getter first
 * replaces its public list property with a new empty list, so a failed call leaves that property
 * empty rather than holding the previous result. Every GET strips tabs and CRLF pairs from the
 * body and parses it with Json.NET twice. Issue posts queue the report under a per-kind key prefix
 * with a one-day expiry; septic reports are stored through SaveSTPIRJob under keys from Helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Diagnostics;
using Newtonsoft.Json;
using System.IO;
using System.Net;

using MonkeyCache;
using MonkeyCache.FileStore;
using Xamarin.Essentials;
using Plugin.FirebasePushNotification;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SignaturePad.Forms;
using Xamarin.Forms;
using ValdeVio.Models;
using ValdeVio.Helpers;
using ValdeVio.Views;

namespace ValdeVio
{
    public class RestService : IRestService
    {
        /// <summary>
        /// Static, so every RestService instance sends through the same client; each constructor
        /// call replaces it for all of them.
        /// </summary>
        static HttpClient client;
        public List<MobilesitesList> msList { get; set; }
        /// <summary>
        /// Shared by GetReportIssueTypesListDataAsync and GetIssueTypesListDataAsync, so it holds
        /// the result of whichever of the two assigned it last, or an empty list if that call
        /// failed.
        /// </summary>
        public List<IssueTypesList> itList { get; set; }
        /// <summary>
        /// Shared by GetIssuesByTypeListDataAsync and GetIssuesListbyEmailDataAsync in the same
        /// way; each call resets it to empty before requesting.
        /// </summary>
        public List<IssuesList> iList { get; set; }

        /// <summary>
        /// Reset to an empty list at the start of GetSTPIRCompanyListAsync, even when that call
        /// then returns cached data instead.
        /// </summary>
        public List<STPIRCompanyModel> septicList { get; set; }

        public RestService()
        {
            // Assigning the static field here means a client exists only after the first
            // RestService is constructed.
            client = new HttpClient();
        }
        /// <summary>
        /// The only getter with an offline path. It returns the Barrel copy when the device lacks
        /// internet access and the "STPIRCompanyList" entry has not expired. Otherwise it requests
        /// the list and refreshes that entry on success. It returns an empty list when the request
        /// or parsing fails.
        /// </summary>
        public async Task<List<STPIRCompanyModel>> GetSTPIRCompanyListAsync()
        {
            septicList = new List<STPIRCompanyModel>();
            // The format string has no placeholders, so string.Format leaves the URL as serviceURL
            // followed by the path.
            var uri = new Uri(string.Format(Constants.serviceURL + "api/TalbeLia/STPIRCompanyList", string.Empty));
            try
            {
                // return offline data
                if (Connectivity.NetworkAccess != NetworkAccess.Internet && !Barrel.Current.IsExpired(key: "STPIRCompanyList"))
                {
                    // Yields once so that even the cached return completes after an await, like
                    // the network path.
                    await System.Threading.Tasks.Task.Yield();
                    // Returns the data in the provided key.
                    return Barrel.Current.Get<List<STPIRCompanyModel>>(key: "STPIRCompanyList");
                }
                // Also reached when offline with an expired or absent cache entry; the request
                // then fails or throws, and the method returns the empty list.
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // Removes every tab and every CRLF pair from the whole body, including inside
                    // string values; a lone "\n" is left in place.
                    var unescapedval = content.Replace("\t", "").Replace("\r\n", "");
                    // The untyped pass yields a JToken for a JSON array or object, or a plain
                    // string if the body is a JSON string literal. ToString then gives JSON text
                    // either way, so the typed pass works on a direct array and on a
                    // string-wrapped one. A body of "null" makes o null, and ToString throws into
                    // the catch.
                    var o = JsonConvert.DeserializeObject(unescapedval);
                    septicList = JsonConvert.DeserializeObject<List<STPIRCompanyModel>>(o.ToString());
                    // Cached only after a successful parse. Offline reads therefore work for one
                    // day after the last successful online fetch.
                    Barrel.Current.Add(key: "STPIRCompanyList", data: septicList, expireIn: TimeSpan.FromDays(1));
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR-GetSTPIRCompanyListAsync {0}", ex.Message);
            }
            return septicList;
        }

        /// <summary>
        /// Same request-and-parse path as the company list but with no cache. The result goes into
        /// itList, which GetIssueTypesListDataAsync also writes.
        /// </summary>
        public async Task<List<IssueTypesList>> GetReportIssueTypesListDataAsync()
        {
            itList = new List<IssueTypesList>();
            var uri = new Uri(string.Format(Constants.serviceURL + "api/TalbeLia/IssueTypes", string.Empty));
            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // Same flattening as in GetSTPIRCompanyListAsync: tabs and CRLF pairs are
                    // removed from the whole body before parsing.
                    var unescapedval = content.Replace("\t", "").Replace("\r\n", "");
                    var o = JsonConvert.DeserializeObject(unescapedval);
                    // A JSON array of objects is expected. Any other shape throws into the catch,
                    // so the caller gets an empty list.
                    itList = JsonConvert.DeserializeObject<List<IssueTypesList>>(o.ToString());
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR GetReportIssueTypesListDataAsync {0}", ex.Message);
            }
            return itList;
        }
        /// <summary>
        /// No offline path. Without a network the request throws, and the method returns an empty
        /// msList.
        /// </summary>
        public async Task<List<MobilesitesList>> GetMobilesitesListDataAsync()
        {
            msList = new List<MobilesitesList>();
            var uri = new Uri(string.Format(Constants.serviceURL + "api/TalbeLia/MobilesitesList_3", string.Empty));
            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var unescapedval = content.Replace("\t", "").Replace("\r\n", "");
                    var o = JsonConvert.DeserializeObject(unescapedval);
                    // Replaces the empty msList only when the typed parse succeeds, so an
                    // unsuccessful status code also returns an empty list.
                    msList = JsonConvert.DeserializeObject<List<MobilesitesList>>(o.ToString());
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR GetMobilesitesListDataAsync {0}", ex.Message);
            }
            return msList;
        }
        /// <summary>
        /// Same flow as GetReportIssueTypesListDataAsync against the public endpoint, and it
        /// overwrites the same itList property.
        /// </summary>
        public async Task<List<IssueTypesList>> GetIssueTypesListDataAsync()
        {
            itList = new List<IssueTypesList>();
            var uri = new Uri(string.Format(Constants.serviceURL + "api/TalbeLia/IssueTypesPublic", string.Empty));
            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var unescapedval = content.Replace("\t", "").Replace("\r\n", "");
                    var o = JsonConvert.DeserializeObject(unescapedval);
                    itList = JsonConvert.DeserializeObject<List<IssueTypesList>>(o.ToString());
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR GetIssueTypesListDataAsync {0}", ex.Message);
            }
            return itList;
        }
        /// <summary>
        /// sit is placed into the path by string.Format with no encoding of its own; for example,
        /// "5" gives ".../IssuesByTypePublic/5". The Uri constructor escapes only characters that
        /// are invalid in a URI.
        /// </summary>
        public async Task<List<IssuesList>> GetIssuesByTypeListDataAsync(string sit)
        {
            iList = new List<IssuesList>();
            var uri = new Uri(string.Format(Constants.serviceURL + "api/TalbeLia/IssuesByTypePublic/{0}", sit));
            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var unescapedval = content.Replace("\t", "").Replace("\r\n", "");
                    var o = JsonConvert.DeserializeObject(unescapedval);
                    // Assigns the shared iList, so a later GetIssuesListbyEmailDataAsync call
                    // replaces this result.
                    iList = JsonConvert.DeserializeObject<List<IssuesList>>(o.ToString());
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR GetIssuesByTypeListDataAsync {0}", ex.Message);
            }
            return iList;
        }

        /// <summary>
        /// The email value becomes a path segment the same way sit does above. It is not
        /// query-encoded, so characters such as '/' in it would change the path.
        /// </summary>
        public async Task<List<IssuesList>> GetIssuesListbyEmailDataAsync(string email)
        {
            iList = new List<IssuesList>();
            var uri = new Uri(string.Format(Constants.serviceURL + "api/TalbeLia/IssuesByUser/{0}", email));
            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var unescapedval = content.Replace("\t", "").Replace("\r\n", "");
                    var o = JsonConvert.DeserializeObject(unescapedval);
                    iList = JsonConvert.DeserializeObject<List<IssuesList>>(o.ToString());
                }
            }
            catch (Exception ex)
            {
                // This log line carries no method name, unlike the other getters' logs.
                Debug.WriteLine(@"                ERROR {0}", ex.Message);
            }
            return iList;
        }

        /// <summary>
        /// Returns up to two strings, the Agency and then the Super_Dist attribute of the first
        /// feature on layer 2 that intersects the point. Callers must handle a list of zero, one or
        /// two entries.
        /// </summary>
        public async Task<List<string>> GetgisCountyMainRdsDataAsync(String lat, string lng)
        {
            List<string> items = new List<string>();

            // The point is sent as x then y, that is longitude before latitude, joined by "%2C"
            // (an encoded comma). For example, lat "37.3" and lng "-121.9" give
            // "geometry=-121.9%2C37.3".
            var uri = new Uri(Constants.gisServiceURL + "2/query?where=&text=&objectIds=&time=&geometry=" + lng + "%2C" + lat + "&geometryType=" + "esriGeometryPoint" + "&inSR=4326&spatialRel=" + "esriSpatialRelIntersects" + "&relationParam=&outFields=*&returnGeometry=false" + "&maxAllowableOffset=&geometryPrecision=&outSR=&returnIdsOnly=false&returnCountOnly=false&orderByFields=&groupByFieldsForStatistics" + "&outStatistics=&returnZ=false&returnM=false&gdbVersion=&returnDistinctValues=false" + "&f=pjson");
            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var unescapedval = content.Replace("\t", "").Replace("\r\n", "");
                    var responseArray = JsonConvert.DeserializeObject(unescapedval);
                    // responseArray is turned back into text and parsed as a JObject. This works
                    // only when the body is a JSON object, or a JSON string containing one.
                    var data = Newtonsoft.Json.Linq.JObject.Parse(responseArray.ToString());
                    // With no features, or a missing attribute, SelectToken returns null and
                    // ToString throws. Items then keeps whatever was added before the throw: none
                    // if Agency is missing, one if only Super_Dist is missing.
                    items.Add(data.SelectToken("features[0].attributes.Agency").ToString());
                    items.Add(data.SelectToken("features[0].attributes.Super_Dist").ToString());
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR - GetgisCountyMainRdsDataAsync {0}", ex.Message);
            }
            return items;
        }

        /// <summary>
        /// Runs two requests in sequence. The first reprojects the point from spatial reference
        /// 4326 to 2227; the second looks up an address at the projected x and y. If either step
        /// fails, the caller gets the default sentence instead of an address.
        /// </summary>
        public async Task<string> GetGISReverseGeoCodeServiceDataAsync(String lat, string lng)
        {
            string location = "Unable to find address for the specified location.";
            string x = "";
            string y = "";
            // Longitude goes first as the x coordinate, as in the county query above.
            var uri = new Uri(string.Format(Constants.GISGeometryServiceURL + "inSR=4326&outSR=2227&geometries=" + lng + "%2C" + lat + "&transformation=1515&transformForward=false&f=json", string.Empty));
            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var unescapedval = content.Replace("\t", "").Replace("\r\n", "");
                    var responseArray = JsonConvert.DeserializeObject(unescapedval);
                    MapLocGeometries ss = JsonConvert.DeserializeObject<MapLocGeometries>(responseArray.ToString());
                    // Only the first returned geometry is used. An empty geometries array throws
                    // into the catch, which leaves x and y as empty strings.
                    x = ss.geometries[0].x;
                    y = ss.geometries[0].y;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR - GetGISReverseGeoCodeServiceDataAsync {0}", ex.Message);
            }
            // Built even when x and y are still empty, giving "location=%2C". The location only
            // changes if this second response succeeds and parses.
            uri = new Uri(string.Format(Constants.GISAddressPointServiceURL + "location=" + x + "%2C" + y + "&distance=&langCode=&outSR=&returnIntersection=false&f=json", string.Empty));
            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var unescapedval = content.Replace("\t", "").Replace("\r\n", "");
                    var responseArray = JsonConvert.DeserializeObject(unescapedval);
                    ReverseGeoData s = JsonConvert.DeserializeObject<ReverseGeoData>(responseArray.ToString());
                    // A response without an address object throws and keeps the default text. A
                    // response whose address lacks Match_addr returns null.
                    location = s.address.Match_addr;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR - GetGISReverseGeoCodeServiceDataAsync {0}", ex.Message);
            }
            return location;
        }

        /// <summary>
        /// Returns true only when the point reprojects and the layer 4 query succeeds with no first
        /// feature. A failed request, a parse error or a matching feature all give false.
        /// </summary>
        public async Task<bool> GetGISSanitationServiceDataAsync(String lat, string lng)
        {
            bool sewer = false;
            string x = "";
            string y = "";
            // Identical reprojection request to the reverse-geocode method, sending longitude then
            // latitude from spatial reference 4326.
            var uri = new Uri(string.Format(Constants.GISGeometryServiceURL + "inSR=4326&outSR=2227&geometries=" + lng + "%2C" + lat + "&transformation=1515&transformForward=false&f=json", string.Empty));
            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var unescapedval = content.Replace("\t", "").Replace("\r\n", "");
                    var responseArray = JsonConvert.DeserializeObject(unescapedval);
                    MapLocGeometries ss = JsonConvert.DeserializeObject<MapLocGeometries>(responseArray.ToString());
                    x = ss.geometries[0].x;
                    y = ss.geometries[0].y;
                }
            }
            catch (Exception ex)
            {
                // Errors in this first step are logged under the reverse-geocode method's name.
                Debug.WriteLine(@"                ERROR - GetGISReverseGeoCodeServiceDataAsync {0}", ex.Message);
            }
            // With no projected point there is nothing to query, and the answer stays false.
            if (string.IsNullOrEmpty(x) || string.IsNullOrEmpty(y))
                return sewer;

            // inSR=2227 matches the projected x and y from the first step, so the service reads
            // them in that reference rather than in latitude and longitude.
            uri = new Uri(Constants.gisServiceURL + "4/query?where=&text=&objectIds=&time=&geometry=" + x + "%2C" + y + "&geometryType=" + "esriGeometryPoint" + "&inSR=2227&spatialRel=" + "esriSpatialRelIntersects" + "&relationParam=&outFields=*&returnGeometry=false"
               + "&returnTrueCurves=false&maxAllowableOffset=&geometryPrecision=&outSR=&having=&returnIdsOnly=false&returnCountOnly=false&orderByFields="
               + "&groupByFieldsForStatistics=&outStatistics=&returnZ=false&returnM=false&gdbVersion=&historicMoment=&returnDistinctValues=false"
               + "&resultOffset=&resultRecordCount=&queryByDistance=&returnExtentOnly=false&datumTransformation=&parameterValues=&rangeValues=&quantizationParameters=&f=pjson");
            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var unescapedval = content.Replace("\t", "").Replace("\r\n", "");
                    var responseArray = JsonConvert.DeserializeObject(unescapedval);
                    var data = Newtonsoft.Json.Linq.JObject.Parse(responseArray.ToString());
                    // If the query matched a polygon, features[0] is a populated object and sewer
                    // stays false. An empty features array gives null here, and the result flips
                    // to true.
                    var features0 = data.SelectToken("features[0]");
                    if ((features0 == null) || (!features0.HasValues))
                        sewer = true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR - GetGISSanitationServiceDataAsync {0}", ex.Message);
            }
            return sewer;
        }

        /// <summary>
        /// Queued reports are keyed prefix_N, where N is the lowest index with no active entry. For
        /// example, with "MYSCCPostData_0" and "MYSCCPostData_1" active, the next key is
        /// "MYSCCPostData_2"; if "MYSCCPostData_0" has expired or been removed, it is
        /// "MYSCCPostData_0" again, so no waiting report is overwritten.
        /// </summary>
        void SaveIssueToBarrel(Issue iss, string BarrelPrefix)
        {
            int i = 0;
            // Takes one snapshot of active keys, then scans upward from 0. With n queued reports
            // under this prefix, the loop runs at most n times.
            var keys = Barrel.Current.GetKeys(CacheState.Active).ToList();
            while (keys.Contains(BarrelPrefix + "_" + i.ToString()))
                i++;
            // The one-day expiry means a report not resent within a day stops counting as active,
            // and its slot can be reused.
            Barrel.Current.Add(key: BarrelPrefix + "_" + i.ToString(), data: iss, expireIn: TimeSpan.FromDays(1));
        }

        /// <summary>
        /// Returns user-facing text in every case. When offline, on a non-success status, or on any
        /// exception, the issue is queued under the "MYSCCPostData" prefix. On an exception the text
        /// stays "Unable to upload data." without the note about resending.
        /// </summary>
        public async Task<string> SubmitIssueWithPhotoDataAsync(Issue iss)
        {
            // Kept unchanged when an exception is thrown. The saved-locally note is appended only
            // on the offline and unsuccessful-status paths.
            string outText = "Unable to upload data.";
            var uri = new Uri(Constants.serviceURL + "api/TalbeLia/SubmitIssueWithPhoto");
            try
            {
                // Checked before building the form, so an offline device never touches the photo
                // or the other fields and always queues the report.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    outText += "Data saved locally. When internet connection is reestablished, data will be automatically resent.";
                    SaveIssueToBarrel(iss, "MYSCCPostData");
                    return outText;
                }

                // StringContent throws on a null string, so Name, Email, Phone, Address, District,
                // Location and Description must all be non-null. Otherwise the exception path
                // queues the report with no request sent.
                var send = new MultipartFormDataContent();
                send.Add(new StringContent(Convert.ToString(iss.IssueTypeID)), "issuetypeid");
                send.Add(new StringContent(iss.Name), "name");
                send.Add(new StringContent(iss.Email), "email");
                send.Add(new StringContent(iss.Phone), "phone");
                send.Add(new StringContent(iss.Address), "address");
                send.Add(new StringContent(iss.District), "district");
                send.Add(new StringContent(iss.Location), "location");
                send.Add(new StringContent(Convert.ToString(iss.Latitude)), "latitude");
                send.Add(new StringContent(Convert.ToString(iss.Longitude)), "longitude");
                send.Add(new StringContent(iss.Description), "description");
                // Photo must be valid Base64. A null or malformed value throws here, and the
                // report is queued through the catch.
                send.Add(new StreamContent(new System.IO.MemoryStream(Convert.FromBase64String(iss.Photo))), "photo", "issueImage");

                // The awaited post throws on connection failures and timeouts; those also end in
                // the catch and are queued.
                var response = await client.PostAsync(uri, send);
                var content = await response.Content.ReadAsStringAsync();
                // Only a 2xx status counts as success. Any other status falls through to queue the
                // report for resending.
                if (response.IsSuccessStatusCode)
                {
                    outText = "Successfully completed.";
                    return outText;
                }
                // Reached after a completed request with an unsuccessful status; the report is
                // queued under the same prefix as the offline path.
                outText += "Data saved locally. When internet connection is reestablished, data will be automatically resent.";
                SaveIssueToBarrel(iss, "MYSCCPostData");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR - SubmitIssueWithPhotoDataAsync {0}", ex.Message);
                // Queues under the same prefix as the other failure paths, so a later resend sees
                // these reports alongside offline ones.
                SaveIssueToBarrel(iss, "MYSCCPostData");
            }
            return outText;
        }
        /// <summary>
        /// Same flow as SubmitIssueWithPhotoDataAsync, with three extra text values. It posts to
        /// the PedBike endpoint and queues failures under "PEDBIKEPostData". The queued Issue does
        /// not hold HT, Prio or Hazard, so only the stored Issue fields are in the Barrel entry.
        /// </summary>
        public async Task<string> SubmitIssueWithPhotoDataPedBikeAsync(Issue iss, string HT, string Prio, string Hazard)
        {
            string outText = "Unable to upload data.";
            var uri = new Uri(Constants.serviceURL + "api/TalbeLia/SubmitIssueWithPhotoPedBike");
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    // The extra arguments are not stored here; only the Issue object is written to
                    // the queue.
                    outText += "Data saved locally. When internet connection is reestablished, data will be automatically resent.";
                    SaveIssueToBarrel(iss, "PEDBIKEPostData");
                    return outText;
                }

                var send = new MultipartFormDataContent();
                send.Add(new StringContent(Convert.ToString(iss.IssueTypeID)), "issuetypeid");
                send.Add(new StringContent(iss.Name), "name");
                send.Add(new StringContent(iss.Email), "email");
                send.Add(new StringContent(iss.Phone), "phone");
                send.Add(new StringContent(iss.Address), "address");
                send.Add(new StringContent(iss.District), "district");
                send.Add(new StringContent(iss.Location), "location");
                send.Add(new StringContent(Convert.ToString(iss.Latitude)), "latitude");
                send.Add(new StringContent(Convert.ToString(iss.Longitude)), "longitude");
                // The extra values are folded into the description text. For example, "Pothole"
                // with HT "A", Prio "High" and Hazard "Yes" becomes "Pothole -------- HType:A,
                // Priority:High, Hazard:Yes".
                send.Add(new StringContent(iss.Description + " -------- HType:" + HT + ", Priority:" + Prio + ", Hazard:" + Hazard), "description");
                // The same three values are also sent as their own form fields. Like the Issue
                // fields, each must be non-null or StringContent throws.
                send.Add(new StringContent(HT), "HT");
                send.Add(new StringContent(Prio), "Prio");
                send.Add(new StringContent(Hazard), "Hazard");
                send.Add(new StreamContent(new System.IO.MemoryStream(Convert.FromBase64String(iss.Photo))), "photo", "issueImage");

                var response = await client.PostAsync(uri, send);
                var content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    outText = "Successfully completed.";
                    return outText;
                }
                outText += "Data saved locally. When internet connection is reestablished, data will be automatically resent.";
                // Queued under the PedBike prefix, so these reports get their own key sequence
                // separate from "MYSCCPostData".
                SaveIssueToBarrel(iss, "PEDBIKEPostData");
            }
            catch (Exception ex)
            {
                // The log tag names SubmitIssueWithPhotoDataAsync, so failures here are not told
                // apart from general issue posts in the debug output.
                Debug.WriteLine(@"                ERROR - SubmitIssueWithPhotoDataAsync {0}", ex.Message);
                SaveIssueToBarrel(iss, "PEDBIKEPostData");
            }
            return outText;
        }
        /// <summary>
        /// Same flow as SubmitIssueWithPhotoDataAsync for syringe reports. TT and LPU are sent as
        /// fields and also appended to the description. Failures are queued under
        /// "SYRINGEPostData".
        /// </summary>
        public async Task<string> SubmitIssueWithPhotoDataSyringeAsync(Issue iss, string TT, string LPU)
        {
            string outText = "Unable to upload data.";
            var uri = new Uri(Constants.serviceURL + "api/TalbeLia/SubmitIssueWithPhotoSyringe");
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    outText += "Data saved locally. When internet connection is reestablished, data will be automatically resent.";
                    SaveIssueToBarrel(iss, "SYRINGEPostData");
                    return outText;
                }

                var send = new MultipartFormDataContent();
                send.Add(new StringContent(Convert.ToString(iss.IssueTypeID)), "issuetypeid");
                send.Add(new StringContent(iss.Name), "name");
                send.Add(new StringContent(iss.Email), "email");
                send.Add(new StringContent(iss.Phone), "phone");
                send.Add(new StringContent(iss.Address), "address");
                send.Add(new StringContent(iss.District), "district");
                send.Add(new StringContent(iss.Location), "location");
                send.Add(new StringContent(Convert.ToString(iss.Latitude)), "latitude");
                send.Add(new StringContent(Convert.ToString(iss.Longitude)), "longitude");
                // TT and LPU must be non-null, for the same StringContent reason as the Issue
                // fields.
                send.Add(new StringContent(TT), "trashtype");
                send.Add(new StringContent(LPU), "litterpickedup");
                // For example, description "Needle", TT "Sharps" and LPU "No" are sent as "Needle
                // -------- Trash Type:Sharps, Litter Disposed by Reporter:No".
                send.Add(new StringContent(iss.Description + " -------- Trash Type:" + TT + ", Litter Disposed by Reporter:" + LPU), "description");
                send.Add(new StreamContent(new System.IO.MemoryStream(Convert.FromBase64String(iss.Photo))), "photo", "issueImage");

                var response = await client.PostAsync(uri, send);
                var content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    outText = "Successfully completed.";
                    return outText;
                }
                outText += "Data saved locally. When internet connection is reestablished, data will be automatically resent.";
                // Only the Issue is queued; TT and LPU are not part of the stored entry.
                SaveIssueToBarrel(iss, "SYRINGEPostData");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR - SubmitIssueWithPhotoDataAsync {0}", ex.Message);
                SaveIssueToBarrel(iss, "SYRINGEPostData");
            }
            return outText;
        }

        /// <summary>
        /// Stores a septic report for resending, either replacing the Barrel entry found for
        /// JobName or adding one under a fresh key.
        /// </summary>
        void SaveSTPIRJob(STPIRModel model, string JobName)
        {
            // Looked up before any write, so the check below sees the state left by any earlier
            // save of this job.
            var existingKey = Helper.FindMyBarrelIndex(JobName);
            // A new key is fetched even when the existing key is reused below, in which case this
            // value is discarded.
            var newBarrelKey = Helper.GetNextValidBarrelKey();

            // With no existing key, the stored JobName becomes the new key itself, so a later save
            // can find the job by that name. With an existing key, the caller's JobName is kept.
            var instance = new SavedSTPIRModel(model) { JobName = string.IsNullOrEmpty(existingKey) ? newBarrelKey : JobName };
            // If the key was found but its entry is gone, the report is added under the new key
            // while JobName keeps the caller's value.
            if (!string.IsNullOrEmpty(existingKey) && Barrel.Current.Exists(key: existingKey))
            {
                // Clears the old entry so that the Add below writes the updated report under the
                // same key instead of creating a second copy.
                Barrel.Current.Empty(existingKey);
                newBarrelKey = existingKey;
            }
            // Every save resets the one-day expiry, whether it replaces an entry or adds a new
            // one.
            Barrel.Current.Add(key: newBarrelKey, data: instance, expireIn: TimeSpan.FromDays(1));
        }

        /// <summary>
        /// Posts a septic tank report with about eighty text fields and five Base64 images. It
        /// returns the same user-facing messages as the issue posts. When offline, on an
        /// unsuccessful status or on any exception, the report is handed to SaveSTPIRJob under
        /// JobName, which defaults to an empty string.
        /// </summary>
        public async Task<string> SubmitSTPIRWithPhotoDataAsync(STPIRModel sTPIR, string JobName = "")
        {
            string outText = "Unable to upload data.";
            var uri = new Uri(Constants.serviceURL + "api/TalbeLia/SubmitSTPIRWithPhoto");
            // Created before the try, but only filled and sent inside it; the offline path returns
            // without adding anything.
            var send = new MultipartFormDataContent();
            try
            {
                // Checked before any field is read, so an incomplete report can still be saved
                // locally while offline.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    outText += "Data saved locally. When internet connection is reestablished, data will be automatically resent.";
                    SaveSTPIRJob(sTPIR, JobName);
                    return outText;
                }
                // Each text field must be non-null, because StringContent throws on null. A single
                // null field sends the whole report down the exception path into SaveSTPIRJob.
                send.Add(new StringContent(sTPIR.PumpingCompany), "pumpingcompany");
                send.Add(new StringContent(sTPIR.PumpingCompanyEmail), "pumpingcompanyemail");
                send.Add(new StringContent(sTPIR.DateInspection), "dateinspection");
                send.Add(new StringContent(sTPIR.LastPumpedDate), "lastpumpeddate");
                send.Add(new StringContent(sTPIR.APN), "apn");
                send.Add(new StringContent(sTPIR.BusinessName), "businessname");
                send.Add(new StringContent(sTPIR.JobStreet), "jobstreet");
                send.Add(new StringContent(sTPIR.JobCity), "jobcity");
                send.Add(new StringContent(sTPIR.JobState), "jobstate");
                send.Add(new StringContent(sTPIR.JobZipCode), "jobzipcode");
                send.Add(new StringContent(sTPIR.PropertyOwnerFirstName), "propertyownerfirstname");
                send.Add(new StringContent(sTPIR.PropertyOwnerLastName), "propertyownerlastname");
                send.Add(new StringContent(sTPIR.PropertyOwnerStreet), "propertyownerstreet");
                send.Add(new StringContent(sTPIR.PropertyOwnerCity), "propertyownercity");
                send.Add(new StringContent(sTPIR.PropertyOwnerState), "propertyownerstate");
                send.Add(new StringContent(sTPIR.PropertyOwnerZipCode), "propertyownerzipcode");
                send.Add(new StringContent(sTPIR.RequestorFirstName), "requestorfirstname");
                send.Add(new StringContent(sTPIR.RequestorLastName), "requestorlastname");
                send.Add(new StringContent(sTPIR.RequestorEmail), "requestoremail");
                send.Add(new StringContent(sTPIR.RequestorStreet), "requestorstreet");
                send.Add(new StringContent(sTPIR.RequestorCity), "requestorcity");
                send.Add(new StringContent(sTPIR.RequestorState), "requestorstate");
                send.Add(new StringContent(sTPIR.RequestorZipCode), "requestorzipcode");
                send.Add(new StringContent(sTPIR.ReasonForPumping), "reasonforpumping");
                send.Add(new StringContent(sTPIR.ReasonForPumpingOther), "reasonforpumpingother");
                send.Add(new StringContent(sTPIR.PropertyUse), "propertyuse");
                send.Add(new StringContent(sTPIR.PropertyUseOther), "propertyuseother");
                send.Add(new StringContent(sTPIR.PropertyOccupied), "propertyoccupied");
                send.Add(new StringContent(sTPIR.SludgeDisposalLocation), "sludgedisposallocation");
                send.Add(new StringContent(sTPIR.SepticTankNumber), "septictanknumber");
                send.Add(new StringContent(sTPIR.SepticTankSystemType), "septictanksystemtype");
                send.Add(new StringContent(sTPIR.SepticTankSystemNum), "septictanksystemnum");
                send.Add(new StringContent(sTPIR.SepticTankUse), "septictankuse");
                send.Add(new StringContent(sTPIR.SepticTankSize), "septictanksize");
                send.Add(new StringContent(sTPIR.SepticTankSizeOther), "septictanksizeother");
                send.Add(new StringContent(sTPIR.SepticTankDepth), "septictankdepth");
                send.Add(new StringContent(sTPIR.SepticTankGallonsPumped), "septictankgallonspumped");
                send.Add(new StringContent(sTPIR.SepticTankGallonsPumpedOther), "septictankgallonspumpedother");
                send.Add(new StringContent(sTPIR.BothCompartmentsPumped), "bothcompartmentspumped");
                send.Add(new StringContent(sTPIR.ReasonBothNotPumped), "reasonBothNotPumped");
                send.Add(new StringContent(sTPIR.SepticTankType), "septictanktype");
                send.Add(new StringContent(sTPIR.SepticTankTypeOther), "septictanktypeother");
                send.Add(new StringContent(sTPIR.CondOfTank), "condoftank");
                send.Add(new StringContent(sTPIR.CondOfTankRepairsRecomm), "condoftankrepairsrecomm");
                send.Add(new StringContent(sTPIR.CondOfTankRepairsRecommCompleted), "condoftankrepairsrecommCompleted");
                send.Add(new StringContent(sTPIR.CondSepticEllsTees), "condsepticellstees");
                send.Add(new StringContent(sTPIR.CondSepticEllsTeesRepairsRecomm), "condsepticellsteesrepairsrecomm");
                send.Add(new StringContent(sTPIR.CondSepticEllsTeesRepairsRecommCompleted), "condsepticellsteesrepairsrecommcompleted");
                send.Add(new StringContent(sTPIR.CondTankTopLids), "condtanktop");
                send.Add(new StringContent(sTPIR.CondTankTopLidsRepairsRecomm), "condtanktoprepairsrecomm");
                send.Add(new StringContent(sTPIR.CondTankTopLidsRepairsRecommCompleted), "condtanktoprepairsrecommcompleted");
                send.Add(new StringContent(sTPIR.CondTankSideBottom), "condtanksidebottom");
                send.Add(new StringContent(sTPIR.CondTankSideBottomRepairsRecomm), "condtanksidebottomrepairsrecomm");
                send.Add(new StringContent(sTPIR.CondTankSideBottomRepairsRecommCompleted), "condtanksidebottomrepairsrecommcompleted");
                send.Add(new StringContent(sTPIR.CondBaffles), "condbaffles");
                send.Add(new StringContent(sTPIR.CondBafflesRepairsRecomm), "condbafflesrepairsrecomm");
                send.Add(new StringContent(sTPIR.CondBafflesRepairsRecommCompleted), "condbafflesrepairsrecommcompleted");
                send.Add(new StringContent(sTPIR.OperationalLevel), "operationallevel");
                send.Add(new StringContent(sTPIR.LeachingSystemPresentPastHigh), "leachingsystempresentpasthigh");
                send.Add(new StringContent(sTPIR.LeachingSystemFlowTestDone), "leachingsystemflowtestdone");
                send.Add(new StringContent(sTPIR.LeachingSystemFlowTestTime), "leachingsystemflowtesttime");
                send.Add(new StringContent(sTPIR.LeachingSystemFlowTestTimeOther), "leachingsystemflowtesttimeother");
                send.Add(new StringContent(sTPIR.LeachingSystemFlowTestWaterAmount), "leachingsystemflowtestwateramount");
                send.Add(new StringContent(sTPIR.LeachingSystemFlowbackWhilePumping), "leachingsystemflowbackwhilepumping");
                send.Add(new StringContent(sTPIR.LeachingSystemSignsSurfacingEffluent), "leachingsystemsignssurfacingeffluent");
                send.Add(new StringContent(sTPIR.LeachingSystemSignsSurfacingEffluentLocation), "leachingsystemsignssurfacingeffluentlocation");
                send.Add(new StringContent(sTPIR.LeachingSystemSeparateGreywaterDischarge), "leachingsystemseparategreywaterdischarge");
                send.Add(new StringContent(sTPIR.LeachingSystemSeparateGreywaterDischargeLocation), "leachingsystemseparategreywaterdischargelocation");
                send.Add(new StringContent(sTPIR.LeachRisersPresent), "leachriserspresent");
                send.Add(new StringContent(sTPIR.LeachRisersWaterLevel), "leachriserswaterlevel");
                send.Add(new StringContent(sTPIR.LeachingSystemComponentNotes), "leachingsystemcomponentnotes");
                send.Add(new StringContent(sTPIR.SystemLocationDescription), "systemlocationdescription");
                send.Add(new StringContent(sTPIR.MozzyPrez), "mozzyprez");
                send.Add(new StringContent(sTPIR.GPSTankLat), "gpstanklat");
                send.Add(new StringContent(sTPIR.GPSTankLong), "gpstanklong");
                send.Add(new StringContent(sTPIR.GPSLeachBeginningLat), "gpsleachbeginninglat");
                send.Add(new StringContent(sTPIR.GPSLeachBeginningLong), "gpsleachbeginninglong");
                send.Add(new StringContent(sTPIR.GPSLeachEndLat), "gpsleachendlat");
                send.Add(new StringContent(sTPIR.GPSLeachEndLong), "gpsleachendlong");
                send.Add(new StringContent(sTPIR.WaterGPSLat), "watergpslat");
                send.Add(new StringContent(sTPIR.WaterGPSLong), "watergpslong");
                send.Add(new StringContent(sTPIR.FlowMeterGals), "flowmetergals");
                // The four photo fields and the signature below must all hold valid Base64, or
                // Convert.FromBase64String throws and the report is saved locally instead of sent.
                send.Add(new StreamContent(new MemoryStream(Convert.FromBase64String(sTPIR.STPIRtankImage))), "tankphoto", "STPIRtankImage");
                send.Add(new StreamContent(new MemoryStream(Convert.FromBase64String(sTPIR.STPIRleachImage))), "leachphoto", "STPIRleachImage");
                send.Add(new StreamContent(new MemoryStream(Convert.FromBase64String(sTPIR.STPIRtankImageTwo))), "tankphototwo", "STPIRtankImageTwo");
                send.Add(new StreamContent(new MemoryStream(Convert.FromBase64String(sTPIR.STPIRleachImageTwo))), "leachphototwo", "STPIRleachImageTwo");
                send.Add(new StringContent(sTPIR.EmployeeName), "employeename");
                // The signature image is added last, after the employee name field.
                send.Add(new StreamContent(new MemoryStream(Convert.FromBase64String(sTPIR.EmployeeSignatureImage))), "employeesignatureimage", "STPIRemployeesignatureimage");

                // Sent in one request, so the server receives all fields and images together or
                // the report is saved locally as a whole.
                var response = await client.PostAsync(uri, send);
                var content = await response.Content.ReadAsStringAsync();
                // As with the issue posts, only a 2xx status is success; a successful post adds
                // nothing to the Barrel.
                if (response.IsSuccessStatusCode)
                {
                    outText = "Successfully completed.";
                    Debug.WriteLine(outText);
                    return outText;
                }
                outText += "Data saved locally. When internet connection is reestablished, data will be automatically resent.";
                // Saved under the same JobName as the offline path, so a repeated failure replaces
                // the earlier stored copy when Helper finds it.
                SaveSTPIRJob(sTPIR, JobName);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"                ERROR - SubmitSTPIRWithPhotoData {0}", ex.Message);
                // The exception path saves the report too, but keeps outText without the
                // saved-locally note.
                SaveSTPIRJob(sTPIR, JobName);
            }
            return outText;
        }
    }
}
