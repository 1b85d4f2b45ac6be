// Stand-in for SignaturePad.Forms, which no registry here serves: a pad that holds the strokes the
// user drew and gives them back as a PNG picture, drawn here in code (black lines on white).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        None,
        Png,
        Jpeg
    }

    public class SignaturePadView : ContentView
    {
        readonly List<Point[]> strokes = new List<Point[]>();

        public bool IsBlank => strokes.Count == 0;

        public void AddStroke(IEnumerable<Point> points)
        {
            strokes.Add(points.ToArray());
        }

        public void Clear()
        {
            strokes.Clear();
        }

        /// <summary>
        /// A PNG of the strokes; null when the pad is blank.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format)
        {
            if (IsBlank)
                return Task.FromResult<Stream>(null);
            // This stub ignores the format argument and always encodes a PNG, black ink on white.
            // SignaturePad.Forms instead returns an image in the format asked for, such as a JPEG
            // for Jpeg, drawn in the view's stroke and background colours.
            var all = strokes.SelectMany(s => s).ToList();
            double left = all.Min(p => p.X) - 2, top = all.Min(p => p.Y) - 2;
            int width = (int)Math.Ceiling(all.Max(p => p.X) - left) + 3, height = (int)Math.Ceiling(all.Max(p => p.Y) - top) + 3;
            var ink = new bool[width, height];
            foreach (var stroke in strokes)
            {
                for (int i = 0; i < stroke.Length; i++)
                {
                    var a = stroke[i];
                    var b = stroke[Math.Min(i + 1, stroke.Length - 1)];
                    int steps = (int)Math.Max(1, Math.Ceiling(Math.Max(Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y))));
                    for (int s = 0; s <= steps; s++)
                        ink[(int)Math.Round(a.X + (b.X - a.X) * s / steps - left), (int)Math.Round(a.Y + (b.Y - a.Y) * s / steps - top)] = true;
                }
            }
            return Task.FromResult<Stream>(new MemoryStream(Png(ink, width, height)));
        }

        static byte[] Png(bool[,] ink, int width, int height)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                    raw.WriteByte(ink[x, y] ? (byte)0 : (byte)255);
            }
            var data = raw.ToArray();
            var zlib = new MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x9C);
            using (var deflate = new DeflateStream(zlib, CompressionLevel.Optimal, true))
                deflate.Write(data, 0, data.Length);
            uint a1 = 1, b1 = 0;
            foreach (var d in data)
            {
                a1 = (a1 + d) % 65521;
                b1 = (b1 + a1) % 65521;
            }
            WriteUInt(zlib, (b1 << 16) | a1);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            WriteUInt(header, (uint)width);
            WriteUInt(header, (uint)height);
            header.Write(new byte[] { 8, 0, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", zlib.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            WriteUInt(png, (uint)data.Length);
            png.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteUInt(png, crc ^ 0xFFFFFFFF);
        }

        static void WriteUInt(Stream s, uint v)
        {
            s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
        }
    }
}
