// Stands in for the ArcGIS Runtime's Xamarin.Forms map view (a map renderer that can't be had here):
// nothing is drawn, but the view keeps a real viewport (its laid-out size, else 400 x 700) and viewpoint
// (a Web Mercator centre and a scale at 96 dpi), so screen points and map locations convert both ways,
// taps carry both, and identify hit-tests the graphics as they would be drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Xamarin.Forms;

namespace Esri.ArcGISRuntime.UI
{
    public class GeoViewInputEventArgs : EventArgs
    {
        internal GeoViewInputEventArgs(Point position, MapPoint location)
        {
            Position = position;
            Location = location;
        }

        // Where the view was touched, in device-independent pixels from its top left.
        public Point Position { get; }

        // The map location under the touch, in Web Mercator.
        public MapPoint Location { get; }
    }
}

namespace Esri.ArcGISRuntime.Xamarin.Forms
{
    public abstract class GeoView : View
    {
        UI.Controls.GeoView _nativeGeoView;

        public GraphicsOverlayCollection GraphicsOverlays { get; } = new GraphicsOverlayCollection();

        // The native view this element owns: made once, and kept from one renderer to the next.
        public UI.Controls.GeoView NativeGeoView => _nativeGeoView ?? (_nativeGeoView = CreateNativeGeoView());

        public event EventHandler<GeoViewInputEventArgs> GeoViewTapped;

        internal Size ViewportSize => Width > 0 && Height > 0 ? new Size(Width, Height) : new Size(400, 700);

        private protected abstract UI.Controls.GeoView CreateNativeGeoView();

        public abstract Point LocationToScreen(MapPoint location);

        public abstract MapPoint ScreenToLocation(Point screenPoint);

        // No callout is ever shown on this view, so there is none to hide.
        public void DismissCallout()
        {
        }

        // A user's tap at a point of the view.
        public void Tap(Point screenPoint)
        {
            GeoViewTapped?.Invoke(this, new GeoViewInputEventArgs(screenPoint, ScreenToLocation(screenPoint)));
        }

        // Per overlay, topmost first, the graphics drawn within tolerance of the point, topmost first.
        public Task<IReadOnlyList<IdentifyGraphicsOverlayResult>> IdentifyGraphicsOverlaysAsync(Point screenPoint, double tolerance, bool returnPopupsOnly)
        {
            if (tolerance < 0 || tolerance > 100)
            {
                throw new ArgumentOutOfRangeException(nameof(tolerance), "The tolerance is 0 to 100 device-independent pixels.");
            }
            var results = new List<IdentifyGraphicsOverlayResult>();
            // Graphics carry no popups, so asking for popups only finds nothing.
            foreach (var overlay in returnPopupsOnly ? new GraphicsOverlay[0] : GraphicsOverlays.Reverse())
            {
                var hits = overlay.Graphics.Reverse().Where(g => g.Geometry != null && DistanceOnScreen(g, screenPoint) <= tolerance).ToList();
                if (hits.Count > 0)
                {
                    results.Add(new IdentifyGraphicsOverlayResult(overlay, hits));
                }
            }
            return Task.FromResult<IReadOnlyList<IdentifyGraphicsOverlayResult>>(results);
        }

        // From the point to the graphic as drawn: an envelope's box, or a marker's picture centred on its point.
        double DistanceOnScreen(Graphic graphic, Point point)
        {
            Point a, b;
            if (graphic.Geometry is Envelope e)
            {
                a = LocationToScreen(new MapPoint(e.XMin, e.YMin, e.SpatialReference));
                b = LocationToScreen(new MapPoint(e.XMax, e.YMax, e.SpatialReference));
            }
            else
            {
                var centre = LocationToScreen((MapPoint)graphic.Geometry);
                var marker = graphic.Symbol as PictureMarkerSymbol;
                var half = new Size((marker?.Width ?? 0) / 2, (marker?.Height ?? 0) / 2);
                a = new Point(centre.X - half.Width, centre.Y - half.Height);
                b = new Point(centre.X + half.Width, centre.Y + half.Height);
            }
            var dx = Math.Max(0, Math.Max(Math.Min(a.X, b.X) - point.X, point.X - Math.Max(a.X, b.X)));
            var dy = Math.Max(0, Math.Max(Math.Min(a.Y, b.Y) - point.Y, point.Y - Math.Max(a.Y, b.Y)));
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }

    public class MapView : GeoView
    {
        // A device-independent pixel is 1/96 inch, in metres (39.37 inches to the metre, as the tiling reckons):
        // a scale of 1 shows that much of the map on it.
        const double MetresPerPixel = 1 / (96 * 39.37);

        public static readonly BindableProperty MapProperty = BindableProperty.Create(nameof(Map), typeof(Map), typeof(MapView), null, propertyChanged: (view, oldMap, newMap) => ((MapView)view).OnMapChanged((Map)newMap));

        // Until a map or a viewpoint says otherwise, the whole world at level 0.
        MapPoint _center = new MapPoint(0, 0, SpatialReferences.WebMercator);
        double _scale = 2 * Math.PI * 6378137 / 256 / MetresPerPixel;

        // XAML turns Map="address" into a map through the converter that the shipped EsriArcGISRuntime assembly holds (named, as it references this one).
        [System.ComponentModel.TypeConverter("Esri.ArcGISRuntime.UI.MapConverter, EsriArcGISRuntime")]
        public Map Map
        {
            get => (Map)GetValue(MapProperty);
            set => SetValue(MapProperty, value);
        }

        public LocationDisplay LocationDisplay { get; } = new LocationDisplay();

        public Viewpoint Viewpoint => new Viewpoint(_center, _scale);

        double UnitsPerPixel => _scale * MetresPerPixel;

        private protected override UI.Controls.GeoView CreateNativeGeoView() => new UI.Controls.MapView();

        void OnMapChanged(Map map)
        {
            if (map?.InitialViewpoint != null)
            {
                SetViewpoint(map.InitialViewpoint);
            }
        }

        public void SetViewpoint(Viewpoint viewpoint)
        {
            if (viewpoint == null)
            {
                throw new ArgumentNullException(nameof(viewpoint));
            }
            if (viewpoint.TargetGeometry is MapPoint center)
            {
                _center = (MapPoint)GeometryEngine.Project(center, SpatialReferences.WebMercator);
                _scale = double.IsNaN(viewpoint.TargetScale) ? _scale : viewpoint.TargetScale;
                return;
            }
            // An extent is fitted to the viewport: centred, at the scale that just shows all of it.
            var extent = (Envelope)GeometryEngine.Project(viewpoint.TargetGeometry, SpatialReferences.WebMercator);
            var size = ViewportSize;
            var unitsPerPixel = Math.Max(extent.Width / size.Width, extent.Height / size.Height);
            _center = extent.GetCenter();
            _scale = unitsPerPixel > 0 ? unitsPerPixel / MetresPerPixel : _scale;
        }

        public Task<bool> SetViewpointGeometryAsync(Geometry.Geometry geometry)
        {
            SetViewpoint(new Viewpoint(geometry));
            return Task.FromResult(true);
        }

        public override Point LocationToScreen(MapPoint location)
        {
            var p = (MapPoint)GeometryEngine.Project(location, SpatialReferences.WebMercator);
            var size = ViewportSize;
            return new Point(size.Width / 2 + (p.X - _center.X) / UnitsPerPixel, size.Height / 2 - (p.Y - _center.Y) / UnitsPerPixel);
        }

        public override MapPoint ScreenToLocation(Point screenPoint)
        {
            var size = ViewportSize;
            return new MapPoint(_center.X + (screenPoint.X - size.Width / 2) * UnitsPerPixel, _center.Y - (screenPoint.Y - size.Height / 2) * UnitsPerPixel, SpatialReferences.WebMercator);
        }

        // A user's tap on a place; one off the screen is first panned to the centre, as a user would.
        public void TapAt(double latitude, double longitude)
        {
            var location = new MapPoint(longitude, latitude, SpatialReferences.Wgs84);
            var point = LocationToScreen(location);
            var size = ViewportSize;
            if (point.X < 0 || point.Y < 0 || point.X > size.Width || point.Y > size.Height)
            {
                SetViewpoint(new Viewpoint(location));
                point = LocationToScreen(location);
            }
            Tap(point);
        }
    }
}
