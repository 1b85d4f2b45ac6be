// Stands in for the ArcGIS Runtime engine (a map renderer that can't be had here): graphics overlays,
// graphics, identify results and the display of the phone's location on a map view.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Location;
using Esri.ArcGISRuntime.Symbology;

[assembly: InternalsVisibleTo("Esri.ArcGISRuntime.Xamarin.Forms")]

namespace Esri.ArcGISRuntime.UI
{
    public class Graphic
    {
        public Graphic(Geometry.Geometry geometry, Symbol symbol)
        {
            Geometry = geometry;
            Symbol = symbol;
        }

        public Geometry.Geometry Geometry { get; set; }

        public Symbol Symbol { get; set; }
    }

    public class GraphicCollection : Collection<Graphic>
    {
        protected override void InsertItem(int index, Graphic item) => base.InsertItem(index, item ?? throw new ArgumentNullException(nameof(item)));

        protected override void SetItem(int index, Graphic item) => base.SetItem(index, item ?? throw new ArgumentNullException(nameof(item)));
    }

    public class GraphicsOverlay
    {
        public GraphicCollection Graphics { get; } = new GraphicCollection();
    }

    public class GraphicsOverlayCollection : Collection<GraphicsOverlay>
    {
        protected override void InsertItem(int index, GraphicsOverlay item) => base.InsertItem(index, item ?? throw new ArgumentNullException(nameof(item)));

        protected override void SetItem(int index, GraphicsOverlay item) => base.SetItem(index, item ?? throw new ArgumentNullException(nameof(item)));
    }

    public class IdentifyGraphicsOverlayResult
    {
        internal IdentifyGraphicsOverlayResult(GraphicsOverlay graphicsOverlay, IReadOnlyList<Graphic> graphics)
        {
            GraphicsOverlay = graphicsOverlay;
            Graphics = graphics;
        }

        public GraphicsOverlay GraphicsOverlay { get; }

        public IReadOnlyList<Graphic> Graphics { get; }
    }

    // Shows the phone's position on one map view: while enabled, each fix the phone has is raised as a location in WGS84.
    public class LocationDisplay
    {
        bool _isEnabled;

        public event EventHandler<Location.Location> LocationChanged;

        /// <summary>
        /// Unlike the ArcGIS LocationDisplay, which reads positions from its DataSource property,
        /// this stub has no DataSource and always listens to the static SystemLocationDataSource;
        /// enabling it at once raises the current position, unless that position is null.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (value == _isEnabled)
                {
                    return;
                }
                _isEnabled = value;
                if (value)
                {
                    SystemLocationDataSource.PositionChanged += OnPositionChanged;
                    OnPositionChanged(SystemLocationDataSource.Position);
                }
                else
                {
                    SystemLocationDataSource.PositionChanged -= OnPositionChanged;
                }
            }
        }

        void OnPositionChanged(MapPoint position)
        {
            if (position != null)
            {
                LocationChanged?.Invoke(this, new Location.Location(position));
            }
        }
    }
}
