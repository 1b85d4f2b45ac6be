// Stand-in for Xamarin.Forms.PancakeView, which no registry here serves: a content view that holds
// a background gradient; nothing is drawn.
using System.Collections.ObjectModel;

namespace Xamarin.Forms.PancakeView
{
    public class GradientStop
    {
        public Color Color { get; set; }
        public float Offset { get; set; }
    }

    public class GradientStopCollection : ObservableCollection<GradientStop>
    {
    }

    public class PancakeView : ContentView
    {
        public Point BackgroundGradientStartPoint { get; set; }
        public Point BackgroundGradientEndPoint { get; set; }
        public GradientStopCollection BackgroundGradientStops { get; set; } = new GradientStopCollection();
    }
}
