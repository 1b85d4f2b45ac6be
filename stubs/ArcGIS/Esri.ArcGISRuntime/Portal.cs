// Stands in for the ArcGIS Runtime engine (a map renderer that can't be had here): portal items, known
// by their address; nothing is fetched from the portal.
using System;
using System.Linq;

namespace Esri.ArcGISRuntime.Portal
{
    public abstract class Item
    {
        internal Item(Uri uri, string itemId)
        {
            Uri = uri;
            ItemId = itemId;
        }

        public Uri Uri { get; }

        public string ItemId { get; }
    }

    public class PortalItem : Item
    {
        // An item's address names it either in its query (".../item.html?id=ID") or as its last segment (".../items/ID").
        public PortalItem(Uri itemUri) : base(Absolute(itemUri), IdOf(itemUri))
        {
        }

        static Uri Absolute(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            return uri.IsAbsoluteUri ? uri : throw new ArgumentException("A portal item's address must be absolute.", nameof(uri));
        }

        static string IdOf(Uri uri)
        {
            var id = Absolute(uri).Query.TrimStart('?').Split('&').Where(p => p.StartsWith("id=", StringComparison.OrdinalIgnoreCase)).Select(p => Uri.UnescapeDataString(p.Substring(3))).FirstOrDefault();
            return string.IsNullOrEmpty(id) ? uri.Segments.Last().TrimEnd('/') : id;
        }
    }
}
