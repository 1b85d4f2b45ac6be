// Stands in for the ArcGIS Runtime engine (a map renderer that can't be had here): the native Android
// views a map is drawn in (here they draw nothing) and the pointing-device contract of its input.
using Android.Content;
using Android.Views;

namespace Esri.ArcGISRuntime.UI.Controls
{
    public enum DeviceType
    {
        Mouse,
        Touch,
        Pen
    }

    public interface IDeviceIndependentPointingDevice
    {
        DeviceType Type { get; }

        int PointerCount { get; }
    }

    public abstract class GeoView : ViewGroup
    {
        internal GeoView()
        {
        }

        internal GeoView(Context context) : base(context)
        {
        }
    }

    public class MapView : GeoView
    {
        public MapView()
        {
        }

        public MapView(Context context) : base(context)
        {
        }
    }
}
