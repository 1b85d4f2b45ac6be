using System;
using System.ComponentModel;
using System.Globalization;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Portal;

namespace Esri.ArcGISRuntime.UI
{
    /// <summary>
    /// Provides a type conversion facility for <see cref="Esri.ArcGISRuntime.Mapping.Map"/> objects (such as in XAML with Xamarin).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class MapConverter : TypeConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapConverter"/> class.
        /// </summary>
        public MapConverter()
        {
        }

        /// <summary>
        /// Returns true when the specified type can be converted from a string, URI or portal item.
        /// </summary>
        /// <param name="context">The type descriptor context used to provide extra information about the conversion.</param>
        /// <param name="sourceType">A <see cref="T:System.Type"/> that represents the type being converted.</param>
        /// <returns>
        /// true if the specified type can be converted from a string, URI or portal item; otherwise, false.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only exact type matches count; subclasses of these types report false.
            return sourceType == typeof(string) || sourceType == typeof(Uri) || sourceType == typeof(PortalItem);
        }
        /// <summary>
        /// Returns true when the specified type can be converted to a Map.
        /// </summary>
        /// <param name="context">The type descriptor context used to provide extra information about the conversion.</param>
        /// <param name="destinationType">A <see cref="T:System.Type" /> that represents the desired resulting type.</param>
        /// <returns>
        /// true if the specified type can be converted to a Map; otherwise, false.
        /// </returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Falls back to the base converter, so other destination types the base supports still
            // report true.
            return destinationType == typeof(Map) || base.CanConvertTo(context, destinationType);
        }
        /// <summary>
        /// Converts the given object to a <see cref="Esri.ArcGISRuntime.Mapping.Map"/> instance.
        /// </summary>
        /// <param name="context">The type descriptor context used to provide extra information about the conversion.</param>
        /// <param name="culture">The <see cref="T:System.Globalization.CultureInfo" /> supported by the type converter.</param>
        /// <param name="value">The object to convert: a string, URI or portal item.</param>
        /// <returns>
        /// An object that represents the converted value.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A string is first turned into an absolute Uri; a relative or malformed string makes
            // the Uri constructor throw UriFormatException.
            if (value is string)
                value = new Uri(value as string);
            // Handles a Uri passed in directly as well as one just built from a string.
            if (value is Uri)
                return new Map((Uri)value);
            // Checked after the Uri cases; any other type, including null, goes to the base
            // converter, which throws NotSupportedException.
            if (value is PortalItem)
                return new Map((PortalItem)value);
            return base.ConvertFrom(context, culture, value);
        }

    }
}
