// Stands in for the ArcGIS Runtime engine (a map renderer that can't be had here): the locator task,
// which asks a geocoding service over HTTP for suggestions and for the candidates of an address.
// VALDEVIO_SERVICES (e.g. http://127.0.0.1:5080), when set, replaces the service's scheme, host and port.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Newtonsoft.Json.Linq;

namespace Esri.ArcGISRuntime.Tasks.Geocoding
{
    public class LocatorTask
    {
        static readonly HttpClient Http = new HttpClient();
        readonly Uri _serviceUri;

        LocatorTask(Uri uri)
        {
            Uri = uri;
            // Reading VALDEVIO_SERVICES is this stub's own. The ArcGIS Runtime's LocatorTask sends
            // its requests to the address it was given, unchanged.
            var services = Environment.GetEnvironmentVariable("VALDEVIO_SERVICES");
            if (string.IsNullOrEmpty(services))
            {
                _serviceUri = uri;
            }
            else if (Uri.TryCreate(services, UriKind.Absolute, out var host))
            {
                _serviceUri = new UriBuilder(uri) { Scheme = host.Scheme, Host = host.Host, Port = host.Port }.Uri;
            }
            else
            {
                throw new InvalidOperationException("VALDEVIO_SERVICES is not an absolute address: " + services);
            }
        }

        public Uri Uri { get; }

        public static Task<LocatorTask> CreateAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            if (!uri.IsAbsoluteUri)
            {
                throw new ArgumentException("A locator's address must be absolute.", nameof(uri));
            }
            // This stub sends nothing to the service here, so a wrong or unreachable address only
            // fails at the first suggest or geocode call. The ArcGIS Runtime's CreateAsync loads
            // the locator from its service before it returns.
            return Task.FromResult(new LocatorTask(uri));
        }

        public async Task<IReadOnlyList<SuggestResult>> SuggestAsync(string searchText)
        {
            var json = await AskAsync("suggest", "text", searchText);
            return json["suggestions"]?.Select(s => new SuggestResult((string)s["text"])).ToList() ?? new List<SuggestResult>();
        }

        public async Task<IReadOnlyList<GeocodeResult>> GeocodeAsync(string searchText)
        {
            var json = await AskAsync("findAddressCandidates", "SingleLine", searchText);
            // Candidates come in the service's spatial reference (WGS84 unless it says otherwise) and are given back in WGS84.
            var spatialReference = new SpatialReference((int?)json["spatialReference"]?["wkid"] ?? 4326);
            var results = new List<GeocodeResult>();
            foreach (var candidate in json["candidates"] ?? new JArray())
            {
                var location = candidate["location"];
                if (location == null)
                {
                    continue;
                }
                var point = new MapPoint((double)location["x"], (double)location["y"], spatialReference);
                var e = candidate["extent"];
                // Without an extent, the location itself is the extent.
                var extent = e == null ? new Envelope(point.X, point.Y, point.X, point.Y, spatialReference) : new Envelope((double)e["xmin"], (double)e["ymin"], (double)e["xmax"], (double)e["ymax"], spatialReference);
                results.Add(new GeocodeResult((string)candidate["address"], (MapPoint)GeometryEngine.Project(point, SpatialReferences.Wgs84), (Envelope)GeometryEngine.Project(extent, SpatialReferences.Wgs84)));
            }
            return results;
        }

        async Task<JObject> AskAsync(string operation, string parameter, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            var address = _serviceUri.AbsoluteUri.TrimEnd('/') + "/" + operation + "?" + parameter + "=" + Uri.EscapeDataString(value) + "&f=json";
            using (var response = await Http.GetAsync(address))
            {
                response.EnsureSuccessStatusCode();
                var json = JObject.Parse(await response.Content.ReadAsStringAsync());
                if (json["error"] != null)
                {
                    throw new HttpRequestException("The geocoding service refused " + operation + ": " + (string)json["error"]["message"]);
                }
                return json;
            }
        }
    }

    public class SuggestResult
    {
        internal SuggestResult(string label)
        {
            Label = label;
        }

        public string Label { get; }
    }

    public class GeocodeResult
    {
        internal GeocodeResult(string label, MapPoint displayLocation, Envelope extent)
        {
            Label = label;
            DisplayLocation = displayLocation;
            Extent = extent;
        }

        public string Label { get; }

        public MapPoint DisplayLocation { get; }

        public Envelope Extent { get; }
    }
}
