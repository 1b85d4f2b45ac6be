// Stand-in for the county's servers (app services, GIS services, world geocoder), which can't be had here.
// The geometry the GIS stand-in needs: WGS84 <-> EPSG:2227 (NAD83 / California zone 3, US survey feet)
// by the Lambert conformal conic (2SP) formulas, and point-in-polygon by ray casting.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CountyServices
{
    public static class Geometry
    {
        // GRS80 ellipsoid; WGS84 is taken as NAD83 (no datum shift).
        const double A = 6378137.0;
        const double InvF = 298.257222101;
        // EPSG:2227 parameters.
        const double Lat1 = 38.0 + 26.0 / 60.0;
        const double Lat2 = 37.0 + 4.0 / 60.0;
        const double Lat0 = 36.5;
        const double Lon0 = -120.5;
        const double FalseEastingM = 2000000.0;
        const double FalseNorthingM = 500000.0;
        public const double UsFootInMetres = 1200.0 / 3937.0;

        static readonly double E;
        static readonly double N;
        static readonly double F;
        static readonly double R0;

        static Geometry()
        {
            double f = 1.0 / InvF;
            E = Math.Sqrt(2 * f - f * f);
            double m1 = M(Rad(Lat1));
            double m2 = M(Rad(Lat2));
            double t1 = T(Rad(Lat1));
            double t2 = T(Rad(Lat2));
            N = (Math.Log(m1) - Math.Log(m2)) / (Math.Log(t1) - Math.Log(t2));
            F = m1 / (N * Math.Pow(t1, N));
            R0 = A * F * Math.Pow(T(Rad(Lat0)), N);
        }

        static double Rad(double degrees) => degrees * Math.PI / 180.0;

        static double M(double phi)
        {
            double s = Math.Sin(phi);
            return Math.Cos(phi) / Math.Sqrt(1 - E * E * s * s);
        }

        static double T(double phi)
        {
            double s = Math.Sin(phi);
            return Math.Tan(Math.PI / 4 - phi / 2) / Math.Pow((1 - E * s) / (1 + E * s), E / 2);
        }

        /// <summary>Longitude/latitude in degrees to EPSG:2227 x/y in US survey feet.</summary>
        public static (double X, double Y) ToStatePlane(double lng, double lat)
        {
            double r = A * F * Math.Pow(T(Rad(lat)), N);
            double theta = N * Rad(lng - Lon0);
            double east = FalseEastingM + r * Math.Sin(theta);
            double north = FalseNorthingM + R0 - r * Math.Cos(theta);
            return (east / UsFootInMetres, north / UsFootInMetres);
        }

        /// <summary>EPSG:2227 x/y in US survey feet to longitude/latitude in degrees.</summary>
        public static (double Lng, double Lat) FromStatePlane(double x, double y)
        {
            double de = x * UsFootInMetres - FalseEastingM;
            double dn = R0 - (y * UsFootInMetres - FalseNorthingM);
            double r = Math.Sign(N) * Math.Sqrt(de * de + dn * dn);
            double theta = Math.Atan2(de, dn);
            double t = Math.Pow(r / (A * F), 1 / N);
            double phi = Math.PI / 2 - 2 * Math.Atan(t);
            for (int i = 0; i < 10; i++)
            {
                double s = Math.Sin(phi);
                phi = Math.PI / 2 - 2 * Math.Atan(t * Math.Pow((1 - E * s) / (1 + E * s), E / 2));
            }
            return (theta / N * 180.0 / Math.PI + Lon0, phi * 180.0 / Math.PI);
        }

        /// <summary>Even-odd ray casting over all rings, so a ring inside another is a hole.</summary>
        public static bool Contains(List<List<double[]>> rings, double x, double y)
        {
            bool inside = false;
            foreach (var ring in rings)
            {
                for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
                {
                    double xi = ring[i][0], yi = ring[i][1], xj = ring[j][0], yj = ring[j][1];
                    if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }

        /// <summary>The rings with every WGS84 vertex projected to EPSG:2227.</summary>
        public static List<List<double[]>> ProjectRings(List<List<double[]>> rings) =>
            rings.Select(ring => ring.Select(p => { var (x, y) = ToStatePlane(p[0], p[1]); return new[] { x, y }; }).ToList()).ToList();
    }
}
