// Stands in for the ArcGIS Runtime engine (a map renderer that can't be had here): maps, scenes and
// viewpoints. Nothing is drawn or downloaded: a map keeps what it was made from and where it opens.
using System;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Portal;

namespace Esri.ArcGISRuntime.Mapping
{
    public enum BasemapType
    {
        Imagery,
        Streets,
        Topographic,
        StreetsVector
    }

    public class Map
    {
        public Map(BasemapType basemapType, double latitude, double longitude, int levelOfDetail)
        {
            if (latitude < -90 || latitude > 90 || longitude < -180 || longitude > 180)
            {
                throw new ArgumentOutOfRangeException(nameof(latitude), "The centre must be a latitude and longitude in degrees.");
            }
            if (levelOfDetail < 0 || levelOfDetail > 23)
            {
                throw new ArgumentOutOfRangeException(nameof(levelOfDetail));
            }
            BasemapType = basemapType;
            // Level 0 of the Web Mercator tiling shows the equator on 256 pixels of 1/96 inch (39.37 inches to the metre,
            // as the tiling reckons); each level halves the scale.
            var scale = 2 * Math.PI * 6378137 / 256 * 96 * 39.37 / Math.Pow(2, levelOfDetail);
            InitialViewpoint = new Viewpoint(new MapPoint(longitude, latitude, SpatialReferences.Wgs84), scale);
        }

        public Map(Uri uri)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
        }

        public Map(Item item)
        {
            Item = item ?? throw new ArgumentNullException(nameof(item));
            Uri = item.Uri;
        }

        public BasemapType? BasemapType { get; }

        public Uri Uri { get; }

        public Item Item { get; }

        public Viewpoint InitialViewpoint { get; }
    }

    public class Scene
    {
        public Scene(Uri uri)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
        }

        public Scene(Item item)
        {
            Item = item ?? throw new ArgumentNullException(nameof(item));
            Uri = item.Uri;
        }

        public Uri Uri { get; }

        public Item Item { get; }
    }

    public class Viewpoint
    {
        public Viewpoint(MapPoint center, double scale)
        {
            if (!(scale > 0))
            {
                throw new ArgumentOutOfRangeException(nameof(scale));
            }
            TargetGeometry = center ?? throw new ArgumentNullException(nameof(center));
            TargetScale = scale;
        }

        // A viewpoint that shows the whole geometry; its scale follows from the size of the view.
        public Viewpoint(Geometry.Geometry targetExtent)
        {
            TargetGeometry = targetExtent ?? throw new ArgumentNullException(nameof(targetExtent));
            TargetScale = double.NaN;
        }

        public Geometry.Geometry TargetGeometry { get; }

        public double TargetScale { get; }
    }
}
