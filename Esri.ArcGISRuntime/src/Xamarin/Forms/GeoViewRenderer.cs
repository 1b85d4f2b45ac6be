/*
 * Hosts the Forms element's own native GeoView inside an Android renderer: the native view is
 * adopted once, and on dispose it is detached rather than destroyed, since the element keeps
 * owning it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Esri.ArcGISRuntime.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Esri.ArcGISRuntime.Xamarin.Forms.MapView), typeof(Esri.ArcGISRuntime.Xamarin.Forms.GeoViewRenderer))]

namespace Esri.ArcGISRuntime.Xamarin.Forms
{
    class GeoViewRenderer : ViewRenderer<GeoView, Esri.ArcGISRuntime.UI.Controls.GeoView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<GeoView> e)
        {
            base.OnElementChanged(e);
            // Adopts a native view only while none is set, so later element changes keep the first
            // one.
            if (Control == null)
            {
                SetNativeControl(e.NewElement?.NativeGeoView);   
            }
        }

        /// <summary>
        /// False keeps the renderer from disposing the element-owned native view.
        /// </summary>
        protected override bool ManageNativeControlLifetime => false;

        protected override void Dispose(bool disposing)
        {
            // Detaches the native view before base disposal so it survives this renderer.
            RemoveView(Element.NativeGeoView);
            base.Dispose(disposing);
        }
    }
}
