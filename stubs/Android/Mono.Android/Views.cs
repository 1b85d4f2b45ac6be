// Stands in for the Android host (Mono.Android), which can't be had here: the view types that the map
// view's renderer and the map engine build on, and the resource-id hook of the resource designer.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.Views
{
    public class View : IDisposable
    {
        public View()
        {
        }

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public ViewGroup Parent { get; internal set; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                Dispose(true);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public abstract class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        protected ViewGroup()
        {
        }

        protected ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child), "Cannot add a null child view to a ViewGroup.");
            }
            // As on Android, a view has one parent at a time.
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent. You must call RemoveView() on the child's parent first.");
            }
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View view)
        {
            if (view != null && _children.Remove(view))
            {
                view.Parent = null;
            }
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // On a phone this rebases the resource ids of referenced libraries onto the app's. No library here
        // ships Android resources, so the app's generated ids are already final and there is nothing to do.
        public static void UpdateIdValues()
        {
        }
    }
}
