/*
 * Lays out its content in a box that fills the offered width and is as tall as that width times
 * AspectRatio, which defaults to 1 and so gives a square.
 */
using Xamarin.Forms;

namespace ValdeVio
{
    public class AspectRatioContainer : ContentView
    {
        public static BindableProperty AspectRatioProperty =
            BindableProperty.Create(
              nameof(AspectRatio),
              typeof(double),
              typeof(AspectRatioContainer),
              1d,
              BindingMode.OneWay,
              null);

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // The height constraint is ignored: a width constraint of 300 with AspectRatio 0.75
            // requests 300 by 225.
            return new SizeRequest(new Size(widthConstraint, widthConstraint * AspectRatio));
        }

        public double AspectRatio
        {
            get { return (double)GetValue(AspectRatioProperty); }
            set { SetValue(AspectRatioProperty, value); }
        }
    }
}
