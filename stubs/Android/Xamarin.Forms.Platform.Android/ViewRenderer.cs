// Stands in for the Android host's Xamarin.Forms platform (Xamarin.Forms.Platform.Android), which can't
// be had here: the attribute that registers a renderer for a view type, the base class of a view's
// renderer, and the interface the host drives renderers by.
using System;
using Android.Content;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }

        global::Android.Views.View View { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    // A renderer is itself an Android view group that holds the element's native view, its Control.
    public abstract class ViewRenderer<TElement, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer()
        {
        }

        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public TNativeView Control { get; private set; }

        protected virtual bool ManageNativeControlLifetime => true;

        VisualElement IVisualElementRenderer.Element => Element;

        global::Android.Views.View IVisualElementRenderer.View => this;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            if (element != null && !(element is TElement))
            {
                throw new ArgumentException($"{GetType().Name} renders {typeof(TElement).Name}, not {element.GetType().Name}.", nameof(element));
            }
            SetElement((TElement)element);
        }

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
            {
                RemoveView(Control);
            }
            Control = control;
            if (control != null)
            {
                AddView(control);
            }
        }

        // A control the renderer owns goes with it; one it doesn't own is left as it is, for its owner to detach.
        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null && ManageNativeControlLifetime)
            {
                RemoveView(Control);
                Control.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
