/*
 * Holds service addresses, the app name and a login time limit in public static fields that are
 * not readonly, so any code can change them. Before the first use of Constants, the static
 * constructor can point every https address at a different server given in an environment setting,
 * leaving the paths as they are.
 */
using System;

namespace ValdeVio
{
    public static class Constants
    {
        public static string serviceURL = "https://appstore.county.example/appservices/";
        public static string TELRIRIXAppServicesFetchIssueTypes = "https://appstore.county.example/appservices/api/CitizenConnect/IssueTypes/?callback=?";
        public static string ReverseGeoLookup = "https://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer/reverseGeocode?token=YOUR_ARCGIS_TOKEN";
        public static string GISGeometryServiceURL = "https://gis.county.example/arcserver/rest/services/Utilities/Geometry/GeometryServer/project?";
        public static string GISAddressPointServiceURL = "https://gis.county.example/arcserver/rest/services/Geocode/AddressPoint/GeocodeServer/reverseGeocode?";
        public static string gisServiceURL = "https://gis.county.example/arcserver/rest/services/citizenconnect/MapServer/";
        public static string sccappsURL = "https://appstore.county.example";
        public static string appname = "My Civic App";
        public static int MaxMinutesMobileLoginAllowed = 10080;//MaxMinutesMobileLoginAllowed = 10080 or 1 week

        /// <summary>
        /// The setting VALDEVIO_SERVICES (such as http://127.0.0.1:5080) replaces the scheme and host
        /// of every address above; unset, the addresses stand.
        /// </summary>
        static Constants()
        {
            // Read only once, because a static constructor runs a single time.
            var services = Environment.GetEnvironmentVariable("VALDEVIO_SERVICES");
            if (string.IsNullOrEmpty(services))
                return;
            foreach (var field in typeof(Constants).GetFields())
                if (field.GetValue(null) is string url && url.StartsWith("https://"))
                    field.SetValue(null, services.TrimEnd('/') + (url.IndexOf('/', 8) < 0 ? "" : url.Substring(url.IndexOf('/', 8))));
        }

    }
}
