using System.Collections.Generic;

namespace ValdeVio.Models
{
    /// <summary>
    /// The geometry service's projected points.
    /// </summary>
    public class MapLocGeometries
    {
        public List<MapLocGeometry> geometries { get; set; }
    }

    public class MapLocGeometry
    {
        public string x { get; set; }
        public string y { get; set; }
    }

    /// <summary>
    /// The address point service's reverse geocode.
    /// </summary>
    public class ReverseGeoData
    {
        public ReverseGeoAddress address { get; set; }
    }

    public class ReverseGeoAddress
    {
        public string Match_addr { get; set; }
    }
}
