// Stand-in for the county's servers (app services, GIS services, world geocoder), which can't be had here.
// One small ASP.NET Core program serving, under one host, every address the app calls:
//   /appservices/...                      the county's app services (links, issue types, issues, septic reports)
//   /arcserver/rest/services/...          the county's GIS services (project, reverseGeocode, layer queries)
//   /arcgis/rest/services/World/...       the world geocoder (suggest, findAddressCandidates)
// Seed data comes from seed.json; submissions and their photos are kept in the data folder.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace CountyServices
{
    public static class CountyServer
    {
        const string Api = "/appservices/api/TalbeLia/";
        const string NoAddress = "Unable to find address for the specified location.";

        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { PropertyNamingPolicy = null };
        static readonly JsonSerializerOptions JsonIn = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };

        // The fields the app always sends with each submission (RestService), and the file parts.
        static readonly string[] IssueFields = { "issuetypeid", "name", "email", "phone", "address", "district", "location", "latitude", "longitude", "description" };
        static readonly string[] PedBikeFields = { "HT", "Prio", "Hazard" };
        static readonly string[] SyringeFields = { "trashtype", "litterpickedup" };
        static readonly string[] IssueFiles = { "photo" };
        static readonly string[] SepticFields = (
            "pumpingcompany pumpingcompanyemail dateinspection lastpumpeddate apn businessname jobstreet jobcity jobstate jobzipcode " +
            "propertyownerfirstname propertyownerlastname propertyownerstreet propertyownercity propertyownerstate propertyownerzipcode " +
            "requestorfirstname requestorlastname requestoremail requestorstreet requestorcity requestorstate requestorzipcode " +
            "reasonforpumping reasonforpumpingother propertyuse propertyuseother propertyoccupied sludgedisposallocation " +
            "septictanknumber septictanksystemtype septictanksystemnum septictankuse septictanksize septictanksizeother septictankdepth " +
            "septictankgallonspumped septictankgallonspumpedother bothcompartmentspumped reasonBothNotPumped septictanktype septictanktypeother " +
            "condoftank condoftankrepairsrecomm condoftankrepairsrecommCompleted condsepticellstees condsepticellsteesrepairsrecomm " +
            "condsepticellsteesrepairsrecommcompleted condtanktop condtanktoprepairsrecomm condtanktoprepairsrecommcompleted " +
            "condtanksidebottom condtanksidebottomrepairsrecomm condtanksidebottomrepairsrecommcompleted condbaffles condbafflesrepairsrecomm " +
            "condbafflesrepairsrecommcompleted operationallevel leachingsystempresentpasthigh leachingsystemflowtestdone leachingsystemflowtesttime " +
            "leachingsystemflowtesttimeother leachingsystemflowtestwateramount leachingsystemflowbackwhilepumping leachingsystemsignssurfacingeffluent " +
            "leachingsystemsignssurfacingeffluentlocation leachingsystemseparategreywaterdischarge leachingsystemseparategreywaterdischargelocation " +
            "leachriserspresent leachriserswaterlevel leachingsystemcomponentnotes systemlocationdescription mozzyprez gpstanklat gpstanklong " +
            "gpsleachbeginninglat gpsleachbeginninglong gpsleachendlat gpsleachendlong watergpslat watergpslong flowmetergals employeename").Split(' ');
        static readonly string[] SepticFiles = { "tankphoto", "leachphoto", "tankphototwo", "leachphototwo", "employeesignatureimage" };

        /// <summary>Builds (does not run) the server. Arguments: --urls ADDRESSES, --data DIR.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 256L * 1024 * 1024);

            string dataDir = Path.GetFullPath(builder.Configuration["data"] ?? "data");
            var seed = LoadSeed();
            var store = new Store(dataDir, seed);

            var app = builder.Build();

            // App services.
            app.MapGet(Api + "MobilesitesList_3", () => Json(seed.Links));
            app.MapGet(Api + "IssueTypes", () => Json(seed.IssueTypes));
            app.MapGet(Api + "IssueTypesPublic", () => Json(seed.IssueTypes));
            app.MapGet(Api + "STPIRCompanyList", () => Json(seed.Companies));
            app.MapGet(Api + "STPIRReports", () => Json(store.SepticReports()));
            app.MapGet(Api + "IssuesByTypePublic/{id}", (string id) =>
                int.TryParse(id, out int typeId)
                    ? Json(store.Issues().Where(i => i.IssueTypeID == typeId).Select(i => i.Public()))
                    : Json(new { Message = "The issue type id must be a number." }, 400));
            app.MapGet(Api + "IssuesByUser/{email}", (string email) =>
                Json(store.Issues().Where(i => string.Equals((i.Email ?? "").Trim(), email.Trim(), StringComparison.OrdinalIgnoreCase)).Select(i => i.Public())));
            app.MapPost(Api + "SubmitIssueWithPhoto", (HttpRequest req) => SubmitIssue(req, store, seed, "Generic", IssueFields));
            app.MapPost(Api + "SubmitIssueWithPhotoPedBike", (HttpRequest req) => SubmitIssue(req, store, seed, "PedBike", IssueFields.Concat(PedBikeFields).ToArray()));
            app.MapPost(Api + "SubmitIssueWithPhotoSyringe", (HttpRequest req) => SubmitIssue(req, store, seed, "Syringe", IssueFields.Concat(SyringeFields).ToArray()));
            app.MapPost(Api + "SubmitSTPIRWithPhoto", (HttpRequest req) => SubmitSeptic(req, store));
            app.MapGet("/appservices/TalbeLia_UploadedPhotos/{file}", (string file) => Photo(store, file));

            // GIS services.
            app.MapGet("/arcserver/rest/services/Utilities/Geometry/GeometryServer/project", (HttpRequest req) => Project(req));
            app.MapGet("/arcserver/rest/services/Geocode/AddressPoint/GeocodeServer/reverseGeocode", (HttpRequest req) => ReverseGeocode(req, seed));
            app.MapGet("/arcserver/rest/services/citizenconnect/MapServer/{layer}/query", (string layer, HttpRequest req) => QueryLayer(req, seed, layer));

            // World geocoder.
            app.MapGet("/arcgis/rest/services/World/GeocodeServer/suggest", (HttpRequest req) => Suggest(req, seed));
            app.MapGet("/arcgis/rest/services/World/GeocodeServer/findAddressCandidates", (HttpRequest req) => FindCandidates(req, seed));

            return app;
        }

        static Seed LoadSeed()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "seed.json");
            if (!File.Exists(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(CountyServer).Assembly.Location) ?? ".", "seed.json");
            }
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), JsonIn);
            foreach (var issue in seed.Issues)
            {
                issue.IssueType = seed.IssueTypes.FirstOrDefault(t => t.ID == issue.IssueTypeID)?.IssueType ?? "";
            }
            foreach (var feature in seed.Jurisdictions.Concat(seed.Sanitation))
            {
                feature.ProjectedRings = Geometry.ProjectRings(feature.Rings);
            }
            foreach (var point in seed.AddressPoints)
            {
                (point.X, point.Y) = Geometry.ToStatePlane(point.Longitude, point.Latitude);
            }
            return seed;
        }

        static IResult Json(object value, int status = 200) => Results.Json(value, JsonOut, "application/json", status);

        /// <summary>The ArcGIS REST error shape, sent with HTTP 200 as those services do.</summary>
        static IResult ArcError(string message, params string[] details) => Json(new { error = new { code = 400, message, details } });

        /// <summary>A query parameter (names are matched case-insensitively), null when absent or blank.</summary>
        static string Param(HttpRequest req, string name) => string.IsNullOrWhiteSpace(req.Query[name]) ? null : req.Query[name].ToString().Trim();

        static bool TryNumber(string text, out double value) => double.TryParse(text?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        // ---------- App services: submissions and photos ----------

        static bool TryOptional(string text, out double? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }
            bool ok = TryNumber(text.Replace(',', '.'), out double number);
            value = number;
            return ok;
        }

        static async Task<(IFormCollection Form, Dictionary<string, byte[]> Files, string Error)> ReadSubmission(HttpRequest req, string[] fields, string[] files, string[] nonEmpty)
        {
            if (!req.HasFormContentType)
            {
                return (null, null, "Expected a multipart/form-data body.");
            }
            var form = await req.ReadFormAsync();
            var missing = fields.Where(f => !form.ContainsKey(f)).ToList();
            missing.AddRange(nonEmpty.Where(f => form.ContainsKey(f) && string.IsNullOrWhiteSpace(form[f])));
            var bytes = new Dictionary<string, byte[]>();
            foreach (string name in files)
            {
                var file = form.Files.GetFile(name);
                if (file == null || file.Length == 0)
                {
                    missing.Add(name);
                    continue;
                }
                using (var ms = new MemoryStream())
                {
                    await file.CopyToAsync(ms);
                    bytes[name] = ms.ToArray();
                }
            }
            return (form, bytes, missing.Count > 0 ? "Missing or empty field(s): " + string.Join(", ", missing) : null);
        }

        static async Task<IResult> SubmitIssue(HttpRequest req, Store store, Seed seed, string form, string[] fields)
        {
            var (values, files, error) = await ReadSubmission(req, fields, IssueFiles, new[] { "issuetypeid", "email", "description" });
            if (error != null)
            {
                return Json(new { Message = error }, 400);
            }
            var type = int.TryParse(values["issuetypeid"], out int typeId) ? seed.IssueTypes.FirstOrDefault(t => t.ID == typeId) : null;
            if (type == null)
            {
                return Json(new { Message = "Unknown issue type id: " + values["issuetypeid"] }, 400);
            }
            // Convert.ToString(decimal) on the phone may write a comma; an empty value means no position.
            if (!TryOptional(values["latitude"], out double? lat) || !TryOptional(values["longitude"], out double? lng))
            {
                return Json(new { Message = "latitude and longitude must be numbers." }, 400);
            }
            var issue = new IssueRecord
            {
                IssueTypeID = type.ID,
                IssueType = type.IssueType,
                Status = "Submitted",
                SubmissionDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
                Location = values["location"],
                Latitude = lat,
                Longitude = lng,
                Description = values["description"],
                Email = values["email"].ToString().Trim(),
                Form = form,
                Fields = values.ToDictionary(kv => kv.Key, kv => kv.Value.ToString())
            };
            store.AddIssue(issue, files["photo"]);
            return Json(new { issue.ID, issue.Status, issue.Photo, Message = "Issue submitted." });
        }

        static async Task<IResult> SubmitSeptic(HttpRequest req, Store store)
        {
            var (values, files, error) = await ReadSubmission(req, SepticFields, SepticFiles, new[] { "pumpingcompany", "reasonforpumping" });
            if (error != null)
            {
                return Json(new { Message = error }, 400);
            }
            var report = values.ToDictionary(kv => kv.Key, kv => kv.Value.ToString());
            int id = store.AddSepticReport(report, files);
            return Json(new { ID = id, Message = "Septic tank pumping report submitted." });
        }

        static IResult Photo(Store store, string file)
        {
            string path = Path.Combine(store.PhotoDir, file);
            if (file != Path.GetFileName(file) || file.StartsWith(".") || !File.Exists(path))
            {
                return Results.NotFound();
            }
            if (!new FileExtensionContentTypeProvider().TryGetContentType(file, out string contentType))
            {
                contentType = "application/octet-stream";
            }
            return Results.File(path, contentType);
        }

        /// <summary>A file extension from the image's first bytes (the app names every part "issueImage" or similar).</summary>
        internal static string Extension(byte[] b)
        {
            bool png = b.Length > 3 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
            bool jpg = b.Length > 2 && b[0] == 0xFF && b[1] == 0xD8 && b[2] == 0xFF;
            return png ? ".png" : jpg ? ".jpg" : ".bin";
        }

        /// <summary>A small valid PNG of one colour (RGB, 8 bits): rows of a filter byte and pixels, zlib-deflated.</summary>
        internal static byte[] Png(int size, byte r, byte g, byte b)
        {
            int stride = 1 + size * 3;
            var raw = new byte[size * stride];
            for (int i = 0; i < raw.Length; i++)
            {
                int column = i % stride;
                raw[i] = column == 0 ? (byte)0 : new[] { r, g, b }[(column - 1) % 3];
            }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(0), size);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), size);
            header[8] = 8;
            header[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte value in body)
            {
                crc ^= value;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            var word = new byte[8];
            BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
            BinaryPrimitives.WriteUInt32BigEndian(word.AsSpan(4), ~crc);
            s.Write(word, 0, 4);
            s.Write(body);
            s.Write(word, 4, 4);
        }

        // ---------- GIS services ----------

        /// <summary>"x,y[,x,y...]" (a JSON point list is not needed by the app).</summary>
        static List<(double X, double Y)> ParsePoints(string text)
        {
            var parts = (text ?? "").Split(',');
            var points = new List<(double X, double Y)>();
            for (int i = 0; i + 1 < parts.Length && parts.Length % 2 == 0; i += 2)
            {
                if (!TryNumber(parts[i], out double x) || !TryNumber(parts[i + 1], out double y) || !double.IsFinite(x) || !double.IsFinite(y))
                {
                    return null;
                }
                points.Add((x, y));
            }
            return points.Count > 0 ? points : null;
        }

        /// <summary>4326/4269 are taken as geographic, 2227/102643 as the state plane; others are refused (null).</summary>
        static string Wkid(string text, string fallback) =>
            text == null ? fallback : text == "4326" || text == "4269" ? "4326" : text == "2227" || text == "102643" ? "2227" : null;

        /// <summary>
        /// Only geographic and this one state plane reference are handled, and only comma-separated
        /// x,y points; an ArcGIS geometry service projects between any references it supports, also
        /// takes JSON geometries of other types, and applies the transformation parameters, which
        /// this stub ignores.
        /// </summary>
        static IResult Project(HttpRequest req)
        {
            string inSR = Wkid(Param(req, "inSR"), null);
            string outSR = Wkid(Param(req, "outSR"), null);
            var points = ParsePoints(Param(req, "geometries"));
            if (inSR == null || outSR == null)
            {
                return ArcError("Unable to complete operation.", "Invalid or unsupported spatial reference (use 4326 or 2227).");
            }
            if (points == null)
            {
                return ArcError("Unable to complete operation.", "Invalid geometries.");
            }
            var result = new List<object>();
            foreach (var (x, y) in points)
            {
                var p = inSR == outSR ? (x, y) : outSR == "2227" ? Geometry.ToStatePlane(x, y) : Geometry.FromStatePlane(x, y);
                result.Add(new { x = p.Item1, y = p.Item2 });
            }
            return Json(new { geometries = result });
        }

        /// <summary>
        /// Only a bare x,y pair is taken and outSR is ignored, so the answer is always in 2227 and
        /// is the nearest seeded address point; an ArcGIS geocode service also accepts a JSON point
        /// carrying its own spatial reference and returns the location in outSR when one is given.
        /// </summary>
        static IResult ReverseGeocode(HttpRequest req, Seed seed)
        {
            // location is x,y in the service's reference, EPSG:2227; distance (metres) defaults to about 2000 ft.
            var points = ParsePoints(Param(req, "location"));
            if (points == null || points.Count != 1)
            {
                return ArcError(NoAddress);
            }
            var (x, y) = points[0];
            double reachFt = TryNumber(Param(req, "distance"), out double metres) && metres > 0 ? metres / Geometry.UsFootInMetres : 2000.0;
            var nearest = seed.AddressPoints.OrderBy(p => Math.Sqrt((p.X - x) * (p.X - x) + (p.Y - y) * (p.Y - y))).FirstOrDefault();
            if (nearest == null || Math.Sqrt((nearest.X - x) * (nearest.X - x) + (nearest.Y - y) * (nearest.Y - y)) > reachFt)
            {
                return ArcError(NoAddress);
            }
            return Json(new
            {
                address = new { Match_addr = nearest.Address, Loc_name = "AddressPoint" },
                location = new { x = nearest.X, y = nearest.Y, spatialReference = new { wkid = 2227 } }
            });
        }

        /// <summary>
        /// Only a point-in-polygon test against the seeded polygons is made: where, outFields,
        /// spatialRel and returnGeometry are ignored and features carry attributes only, whereas a
        /// MapServer layer query applies those parameters and returns each feature's geometry
        /// unless returnGeometry is false.
        /// </summary>
        static IResult QueryLayer(HttpRequest req, Seed seed, string layer)
        {
            var features = layer == "2" ? seed.Jurisdictions : layer == "4" ? seed.Sanitation : null;
            if (features == null)
            {
                return ArcError("Invalid or missing input parameters.", "Layer " + layer + " is not queryable here (layers 2 and 4 are).");
            }
            string type = Param(req, "geometryType") ?? "esriGeometryPoint";
            string inSR = Wkid(Param(req, "inSR"), "4326");
            var points = ParsePoints(Param(req, "geometry"));
            if (type != "esriGeometryPoint" || inSR == null || points == null || points.Count != 1)
            {
                return ArcError("Invalid or missing input parameters.", "A single point geometry in 4326 or 2227 is expected.");
            }
            var (x, y) = points[0];
            var hits = features.Where(f => Geometry.Contains(inSR == "2227" ? f.ProjectedRings : f.Rings, x, y)).ToList();
            return Json(new
            {
                displayFieldName = layer == "2" ? "Agency" : "District",
                geometryType = "esriGeometryPolygon",
                spatialReference = new { wkid = int.Parse(inSR) },
                features = hits.Select(f => new { attributes = f.Attributes })
            });
        }

        // ---------- World geocoder ----------

        /// <summary>100 when the address contains the text, 90 when it contains every word of it, else 0.</summary>
        static int Score(AddressPoint point, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0;
            }
            if (point.Address.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return 100;
            }
            var words = text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return words.All(w => point.Address.Contains(w, StringComparison.OrdinalIgnoreCase)) ? 90 : 0;
        }

        /// <summary>
        /// The World geocoder grades scores by match quality; here only 100 and 90 occur, so the
        /// stable sort puts substring matches before all-word matches and otherwise keeps the order
        /// of the seed address points.
        /// </summary>
        static IEnumerable<(AddressPoint Point, int Score)> Matches(Seed seed, string text) =>
            seed.AddressPoints.Select(p => (Point: p, Score: Score(p, text))).Where(p => p.Score > 0).OrderByDescending(p => p.Score);

        /// <summary>
        /// maxSuggestions is clamped to 1 to 5 here, while the World geocoder accepts larger
        /// values; its location, category and other filter parameters are ignored.
        /// </summary>
        static IResult Suggest(HttpRequest req, Seed seed)
        {
            string text = Param(req, "text");
            int max = int.TryParse(Param(req, "maxSuggestions"), out int m) ? Math.Clamp(m, 1, 5) : 5;
            var suggestions = Matches(seed, text).Take(max).Select(p => new { text = p.Point.Address, magicKey = p.Point.Id, isCollection = false });
            return Json(new { suggestions });
        }

        /// <summary>
        /// outSR and outFields are ignored, so locations are always in 4326, attributes are always
        /// empty and the extent is a fixed box 0.005 degrees each way, whereas the World geocoder
        /// returns locations in outSR and the requested fields; a known magicKey gives that single
        /// address with score 100 and the text is not consulted.
        /// </summary>
        static IResult FindCandidates(HttpRequest req, Seed seed)
        {
            string text = Param(req, "SingleLine") ?? Param(req, "address");
            string key = Param(req, "magicKey");
            var byKey = seed.AddressPoints.FirstOrDefault(p => key != null && string.Equals(p.Id, key, StringComparison.OrdinalIgnoreCase));
            var matches = byKey != null
                ? new List<(AddressPoint Point, int Score)> { (byKey, 100) }
                : Matches(seed, text).ToList();
            if (int.TryParse(Param(req, "maxLocations"), out int max) && max > 0)
            {
                matches = matches.Take(max).ToList();
            }
            var candidates = matches.Select(c => new
            {
                address = c.Point.Address,
                location = new { x = c.Point.Longitude, y = c.Point.Latitude },
                score = c.Score,
                attributes = new { },
                extent = new { xmin = Math.Round(c.Point.Longitude - 0.005, 6), ymin = Math.Round(c.Point.Latitude - 0.005, 6), xmax = Math.Round(c.Point.Longitude + 0.005, 6), ymax = Math.Round(c.Point.Latitude + 0.005, 6) }
            });
            return Json(new { spatialReference = new { wkid = 4326, latestWkid = 4326 }, candidates });
        }
    }

    // ---------- Seed data and stored submissions ----------

    public class Seed
    {
        public List<JsonElement> Links { get; set; } = new List<JsonElement>();
        public List<IssueTypeRecord> IssueTypes { get; set; } = new List<IssueTypeRecord>();
        public List<IssueRecord> Issues { get; set; } = new List<IssueRecord>();
        public List<JsonElement> Companies { get; set; } = new List<JsonElement>();
        public List<AddressPoint> AddressPoints { get; set; } = new List<AddressPoint>();
        public List<Feature> Jurisdictions { get; set; } = new List<Feature>();
        public List<Feature> Sanitation { get; set; } = new List<Feature>();
    }

    public class IssueTypeRecord
    {
        public int ID { get; set; }
        public string IssueType { get; set; }
        public string IconFile { get; set; }
        public string Description { get; set; }
        public bool IsCountywideJurisdiction { get; set; }
    }

    public class AddressPoint
    {
        public string Id { get; set; }
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        internal double X;
        internal double Y;
    }

    public class Feature
    {
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
        /// <summary>WGS84 rings of [longitude, latitude].</summary>
        public List<List<double[]>> Rings { get; set; } = new List<List<double[]>>();
        internal List<List<double[]>> ProjectedRings;
    }

    /// <summary>An issue as stored: the public fields plus the submitter's e-mail and every field sent.</summary>
    public class IssueRecord
    {
        public int ID { get; set; }
        public int IssueTypeID { get; set; }
        public string IssueType { get; set; }
        public string Status { get; set; }
        public string SubmissionDate { get; set; }
        public string Location { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string Description { get; set; }
        public string Photo { get; set; }
        public string Email { get; set; }
        public string Form { get; set; }
        public Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>();

        /// <summary>The shape the app reads (IssuesList); no personal details.</summary>
        public object Public()
        {
            return new { ID, IssueTypeID, IssueType, Status, SubmissionDate, Location, Latitude, Longitude, Description, Photo = Photo ?? "" };
        }
    }

    /// <summary>Submissions in DATA/submissions.json, photos in DATA/photos/.</summary>
    public class Store
    {
        class Saved
        {
            public List<IssueRecord> Issues { get; set; } = new List<IssueRecord>();
            public List<Dictionary<string, string>> SepticReports { get; set; } = new List<Dictionary<string, string>>();
        }

        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true };
        readonly object gate = new object();
        readonly string file;
        readonly Seed seed;
        readonly Saved saved;

        public string PhotoDir { get; }

        public Store(string dataDir, Seed seed)
        {
            this.seed = seed;
            PhotoDir = Path.Combine(dataDir, "photos");
            Directory.CreateDirectory(PhotoDir);
            file = Path.Combine(dataDir, "submissions.json");
            saved = File.Exists(file) ? JsonSerializer.Deserialize<Saved>(File.ReadAllText(file)) ?? new Saved() : new Saved();
            // The placeholder the list shows for issues without a photo, and pictures for the seed issues.
            if (!File.Exists(Path.Combine(PhotoDir, "missing.png")))
            {
                File.WriteAllBytes(Path.Combine(PhotoDir, "missing.png"), CountyServer.Png(16, 0xC0, 0xC0, 0xC0));
            }
            foreach (var issue in seed.Issues.Where(i => !string.IsNullOrEmpty(i.Photo) && !File.Exists(Path.Combine(PhotoDir, i.Photo))))
            {
                byte shade = (byte)(60 + issue.ID * 40 % 180);
                File.WriteAllBytes(Path.Combine(PhotoDir, issue.Photo), CountyServer.Png(32, shade, 120, (byte)(255 - shade)));
            }
        }

        public List<IssueRecord> Issues()
        {
            lock (gate)
            {
                return seed.Issues.Concat(saved.Issues).ToList();
            }
        }

        public List<Dictionary<string, string>> SepticReports()
        {
            lock (gate)
            {
                return saved.SepticReports.ToList();
            }
        }

        public void AddIssue(IssueRecord issue, byte[] photo)
        {
            lock (gate)
            {
                issue.ID = seed.Issues.Concat(saved.Issues).Select(i => i.ID).DefaultIfEmpty(0).Max() + 1;
                issue.Photo = "issue_" + issue.ID + CountyServer.Extension(photo);
                File.WriteAllBytes(Path.Combine(PhotoDir, issue.Photo), photo);
                saved.Issues.Add(issue);
                Save();
            }
        }

        public int AddSepticReport(Dictionary<string, string> report, Dictionary<string, byte[]> files)
        {
            lock (gate)
            {
                int id = saved.SepticReports.Count + 1;
                report["ID"] = id.ToString(CultureInfo.InvariantCulture);
                report["SubmissionDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                foreach (var part in files)
                {
                    string name = "stpir_" + id + "_" + part.Key + CountyServer.Extension(part.Value);
                    File.WriteAllBytes(Path.Combine(PhotoDir, name), part.Value);
                    report[part.Key] = name;
                }
                saved.SepticReports.Add(report);
                Save();
                return id;
            }
        }

        void Save()
        {
            string temp = file + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(saved, Options));
            File.Move(temp, file, true);
        }
    }
}
