// Stands in for the ArcGIS Runtime engine (a map renderer that can't be had here): its geometries and
// the projection between WGS84 and Web Mercator, by the spherical Mercator formulas.
using System;

namespace Esri.ArcGISRuntime.Geometry
{
    public class SpatialReference : IEquatable<SpatialReference>
    {
        public SpatialReference(int wkid)
        {
            Wkid = wkid;
        }

        public int Wkid { get; }

        // 102100 is the older id of Web Mercator.
        internal bool IsWebMercator => Wkid == 3857 || Wkid == 102100;

        public bool Equals(SpatialReference other) => other != null && (other.Wkid == Wkid || other.IsWebMercator && IsWebMercator);

        public override bool Equals(object obj) => Equals(obj as SpatialReference);

        public override int GetHashCode() => IsWebMercator ? 3857 : Wkid;
    }

    public static class SpatialReferences
    {
        public static SpatialReference Wgs84 { get; } = new SpatialReference(4326);

        public static SpatialReference WebMercator { get; } = new SpatialReference(3857);
    }

    public abstract class Geometry
    {
        internal Geometry(SpatialReference spatialReference)
        {
            SpatialReference = spatialReference;
        }

        public SpatialReference SpatialReference { get; }
    }

    public class MapPoint : Geometry
    {
        public MapPoint(double x, double y, SpatialReference spatialReference) : base(spatialReference)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    public class Envelope : Geometry
    {
        public Envelope(double xMin, double yMin, double xMax, double yMax, SpatialReference spatialReference) : base(spatialReference)
        {
            XMin = Math.Min(xMin, xMax);
            YMin = Math.Min(yMin, yMax);
            XMax = Math.Max(xMin, xMax);
            YMax = Math.Max(yMin, yMax);
        }

        public double XMin { get; }

        public double YMin { get; }

        public double XMax { get; }

        public double YMax { get; }

        public double Width => XMax - XMin;

        public double Height => YMax - YMin;

        public MapPoint GetCenter() => new MapPoint((XMin + XMax) / 2, (YMin + YMax) / 2, SpatialReference);
    }

    public static class GeometryEngine
    {
        // The sphere of Web Mercator: the WGS84 semi-major axis, in metres.
        const double Radius = 6378137;
        // Web Mercator is square: it stops at the latitude where y reaches x's limit.
        const double MaxLatitude = 85.05112877980659;

        public static Geometry Project(Geometry geometry, SpatialReference outputSpatialReference)
        {
            if (geometry == null)
            {
                throw new ArgumentNullException(nameof(geometry));
            }
            if (outputSpatialReference == null)
            {
                throw new ArgumentNullException(nameof(outputSpatialReference));
            }
            var input = geometry.SpatialReference ?? throw new ArgumentException("The geometry has no spatial reference.", nameof(geometry));
            if (input.Equals(outputSpatialReference))
            {
                return geometry;
            }
            Func<double, double, (double X, double Y)> project;
            if (input.Wkid == 4326 && outputSpatialReference.IsWebMercator)
            {
                project = ToWebMercator;
            }
            else if (input.IsWebMercator && outputSpatialReference.Wkid == 4326)
            {
                project = ToWgs84;
            }
            else
            {
                // This stub projects only between WGS84 and Web Mercator and throws for any other
                // pair. The ArcGIS Runtime's GeometryEngine.Project also handles other spatial
                // references.
                throw new ArgumentException($"No projection from wkid {input.Wkid} to wkid {outputSpatialReference.Wkid}.", nameof(outputSpatialReference));
            }
            if (geometry is MapPoint point)
            {
                var p = project(point.X, point.Y);
                return new MapPoint(p.X, p.Y, outputSpatialReference);
            }
            // Both projections keep each axis monotonic, so the corners bound the projected envelope.
            var envelope = (Envelope)geometry;
            var min = project(envelope.XMin, envelope.YMin);
            var max = project(envelope.XMax, envelope.YMax);
            return new Envelope(min.X, min.Y, max.X, max.Y, outputSpatialReference);
        }

        static (double X, double Y) ToWebMercator(double longitude, double latitude)
        {
            var phi = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, latitude)) * Math.PI / 180;
            return (Radius * longitude * Math.PI / 180, Radius * Math.Log(Math.Tan(Math.PI / 4 + phi / 2)));
        }

        static (double X, double Y) ToWgs84(double x, double y)
        {
            return (x / Radius * 180 / Math.PI, (2 * Math.Atan(Math.Exp(y / Radius)) - Math.PI / 2) * 180 / Math.PI);
        }
    }
}
