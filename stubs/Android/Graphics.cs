// Stand-in for the Android host: Android.Graphics as the app calls it. Bitmaps are real pixels read from and
// written to PNG files (System.Drawing needs libgdiplus, so PNG is coded here).
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    public struct Color
    {
        internal readonly int argb;
        Color(int argb) { this.argb = argb; }
        public static Color Black { get { return new Color(unchecked((int)0xFF000000)); } }
        public static Color White { get { return new Color(unchecked((int)0xFFFFFFFF)); } }
        public static Color IndianRed { get { return new Color(unchecked((int)0xFFCD5C5C)); } }
        public static Color ParseColor(string colorString)
        {
            string s = colorString.TrimStart('#');
            // Only #RRGGBB and #AARRGGBB are read here; Android also accepts colour names such as
            // red, which throw in this stub.
            if (colorString[0] != '#' || (s.Length != 6 && s.Length != 8)) throw new ArgumentException("Unknown color: " + colorString);
            uint v = Convert.ToUInt32(s, 16);
            return new Color(unchecked((int)(s.Length == 6 ? v | 0xFF000000 : v)));
        }
        public override string ToString() { return "#" + argb.ToString("X8"); }
    }

    public enum TypefaceStyle { Bold = 1 }
    public class Typeface : Java.Lang.Object { }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal readonly int width, height;
        internal readonly int[] px;
        internal Bitmap(int width, int height, int[] px) { this.width = width; this.height = height; this.px = px; }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat() { }
            /// <summary>
            /// Png is the only format in this stub; Android also offers JPEG and WEBP.
            /// </summary>
            public static CompressFormat Png { get; } = new CompressFormat();
        }

        public bool Compress(CompressFormat format, int quality, Stream stream) { Png.Write(this, stream); return true; }
    }

    public static class BitmapFactory
    {
        // Null when the bytes are no image this host can read (as on Android for undecodable data).
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            // Only non-interlaced 8-bit PNG decodes here; JPEG, GIF, WEBP and PNGs of other bit
            // depths give null in this stub, while Android decodes them.
            try { return Png.Read(data, offset, length); } catch (Exception) { return null; }
        }
    }

    static class Png
    {
        static readonly byte[] Sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] crcTable;

        internal static void Write(Bitmap b, Stream stream)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < b.height; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < b.width; x++)
                {
                    int c = b.px[y * b.width + x];
                    raw.WriteByte((byte)(c >> 16)); raw.WriteByte((byte)(c >> 8)); raw.WriteByte((byte)c); raw.WriteByte((byte)(c >> 24));
                }
            }
            byte[] r = raw.ToArray();
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x01);
            using (var d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(r, 0, r.Length);
            uint a = 1, bb = 0;
            foreach (byte x in r) { a = (a + x) % 65521; bb = (bb + a) % 65521; }
            WriteBE(z, (bb << 16) | a);
            var hdr = new MemoryStream();
            WriteBE(hdr, (uint)b.width); WriteBE(hdr, (uint)b.height);
            hdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            stream.Write(Sig, 0, 8);
            Chunk(stream, "IHDR", hdr.ToArray());
            Chunk(stream, "IDAT", z.ToArray());
            Chunk(stream, "IEND", new byte[0]);
            stream.Flush();
        }

        internal static Bitmap Read(byte[] data, int offset, int length)
        {
            for (int i = 0; i < 8; i++) if (data[offset + i] != Sig[i]) throw new InvalidDataException("not a PNG");
            int p = offset + 8, end = offset + length, w = 0, h = 0, depth = 0, ctype = 0;
            byte[] pal = null;
            var idat = new MemoryStream();
            while (p + 8 <= end)
            {
                int len = (int)ReadBE(data, p);
                string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                int d = p + 8;
                if (type == "IHDR") { w = (int)ReadBE(data, d); h = (int)ReadBE(data, d + 4); depth = data[d + 8]; ctype = data[d + 9]; if (data[d + 12] != 0) throw new InvalidDataException("interlaced"); }
                else if (type == "PLTE") { pal = new byte[len]; Array.Copy(data, d, pal, 0, len); }
                else if (type == "IDAT") idat.Write(data, d, len);
                else if (type == "IEND") break;
                p = d + len + 4;
            }
            if (depth != 8) throw new InvalidDataException("bit depth " + depth);
            int bpp = ctype == 0 || ctype == 3 ? 1 : ctype == 4 ? 2 : ctype == 2 ? 3 : 4;
            int stride = w * bpp;
            var pixels = new byte[h * stride];
            idat.Position = 2;
            using (var inf = new DeflateStream(idat, CompressionMode.Decompress))
            {
                var prev = new byte[stride]; var line = new byte[stride];
                for (int y = 0; y < h; y++)
                {
                    int f = inf.ReadByte();
                    for (int n = 0; n < stride;) { int got = inf.Read(line, n, stride - n); if (got <= 0) throw new InvalidDataException("short"); n += got; }
                    for (int x = 0; x < stride; x++)
                    {
                        int left = x >= bpp ? line[x - bpp] : 0, up = prev[x], ul = x >= bpp ? prev[x - bpp] : 0;
                        int pr = f == 1 ? left : f == 2 ? up : f == 3 ? (left + up) / 2 : f == 4 ? Paeth(left, up, ul) : 0;
                        line[x] = (byte)(line[x] + pr);
                    }
                    Array.Copy(line, 0, pixels, y * stride, stride);
                    var t = prev; prev = line; line = t;
                }
            }
            var px = new int[w * h];
            for (int i = 0; i < w * h; i++)
            {
                // Pixels without an alpha channel always come out opaque here, because the chunk
                // loop skips any tRNS chunk; Android applies that chunk's transparency.
                int q = i * bpp, r, g, b, al = 255;
                if (ctype == 3) { int k = pixels[q] * 3; r = pal[k]; g = pal[k + 1]; b = pal[k + 2]; }
                else if (ctype == 0 || ctype == 4) { r = g = b = pixels[q]; if (ctype == 4) al = pixels[q + 1]; }
                else { r = pixels[q]; g = pixels[q + 1]; b = pixels[q + 2]; if (ctype == 6) al = pixels[q + 3]; }
                px[i] = (al << 24) | (r << 16) | (g << 8) | b;
            }
            return new Bitmap(w, h, px);
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteBE(s, (uint)data.Length);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(t, 0, 4); s.Write(data, 0, data.Length);
            uint c = Crc(Crc(0xFFFFFFFF, t), data) ^ 0xFFFFFFFF;
            WriteBE(s, c);
        }

        static uint Crc(uint c, byte[] d)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint k = n; for (int i = 0; i < 8; i++) k = (k & 1) != 0 ? 0xEDB88320 ^ (k >> 1) : k >> 1; t[n] = k; }
                crcTable = t;
            }
            foreach (byte b in d) c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            return c;
        }

        static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static uint ReadBE(byte[] d, int p) { return (uint)(d[p] << 24 | d[p + 1] << 16 | d[p + 2] << 8 | d[p + 3]); }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal readonly string name;
        internal Drawable(string name) { this.name = name; }
    }
}
