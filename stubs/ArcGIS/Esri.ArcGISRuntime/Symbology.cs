// Stands in for the ArcGIS Runtime engine (a map renderer that can't be had here): marker symbols made
// from a picture. The picture is read for its size; nothing is drawn.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Esri.ArcGISRuntime.Symbology
{
    public abstract class Symbol
    {
        internal Symbol()
        {
        }
    }

    public class PictureMarkerSymbol : Symbol
    {
        static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        PictureMarkerSymbol(byte[] image, double width, double height)
        {
            Image = image;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The picture's bytes, as the renderer would draw them.
        /// </summary>
        public byte[] Image { get; }

        // Size on screen in device-independent pixels; at first the picture's own size.
        public double Width { get; set; }

        public double Height { get; set; }

        public static async Task<PictureMarkerSymbol> CreateAsync(Stream imageStream)
        {
            if (imageStream == null)
            {
                throw new ArgumentNullException(nameof(imageStream));
            }
            var buffer = new MemoryStream();
            await imageStream.CopyToAsync(buffer).ConfigureAwait(false);
            var image = buffer.ToArray();
            // A PNG: its signature, then the IHDR chunk whose data starts with the width and height, big-endian.
            if (image.Length < 24 || !image.Take(8).SequenceEqual(PngSignature))
            {
                throw new ArgumentException("The stream does not hold a PNG picture.", nameof(imageStream));
            }
            return new PictureMarkerSymbol(image, BigEndian(image, 16), BigEndian(image, 20));
        }

        static int BigEndian(byte[] bytes, int at) => bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
    }
}
