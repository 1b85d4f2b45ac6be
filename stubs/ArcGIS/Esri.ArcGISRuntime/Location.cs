// Stands in for the ArcGIS Runtime engine (a map renderer that can't be had here): locations and the
// phone's position. The phone's fix is the host's to give (a real phone's GPS can't be had here).
using System;
using Esri.ArcGISRuntime.Geometry;

namespace Esri.ArcGISRuntime.Location
{
    public class Location
    {
        public Location(MapPoint position)
        {
            Position = position;
        }

        public MapPoint Position { get; }
    }

    public static class SystemLocationDataSource
    {
        // The phone's last fix, in WGS84; null while it has none.
        public static MapPoint Position { get; private set; }

        internal static event Action<MapPoint> PositionChanged;

        // The host reports where the phone is (any spatial reference the engine projects); null loses the fix.
        public static void ReportPosition(MapPoint position)
        {
            Position = position == null ? null : (MapPoint)GeometryEngine.Project(position, SpatialReferences.Wgs84);
            PositionChanged?.Invoke(Position);
        }
    }
}
