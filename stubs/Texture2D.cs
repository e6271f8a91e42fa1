// Stand-in for UnityEngine's Texture2D (keeps its size and pixels; LoadImage decodes PNG).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color[] pixels;
        static Texture2D white;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipmap is ignored and no mip levels are kept, whereas Unity allocates a mip chain when
        /// it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            w = width;
            h = height;
            this.format = format;
            pixels = new Color[width * height];
        }

        public static Texture2D whiteTexture
        {
            get
            {
                if ((object)white != null) return white;
                white = new Texture2D(4, 4);
                for (int i = 0; i < white.pixels.Length; i++) white.pixels[i] = Color.white;
                white.name = "UnityWhite";
                return white;
            }
        }

        internal override Color[] Pixels { get { return pixels; } }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h) throw new ArgumentException("Texture rectangle is out of bounds");
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(pixels, (y + row) * w + x, block, row * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            // Only an array of exactly width*height is accepted here, while Unity also takes a
            // longer array, as the message's "at least" says.
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            // New arrays, not writes in place: a copy made by Instantiate shares the old one.
            Color[] stored = new Color[pixels.Length];
            for (int i = 0; i < stored.Length; i++) stored[i] = Store(colors[i]);
            pixels = stored;
        }

        // 8-bit channels, as the formats here have; RGB24 keeps no alpha.
        Color Store(Color c)
        {
            return new Color(Byte(c.r), Byte(c.g), Byte(c.b), format == TextureFormat.RGB24 ? 1f : Byte(c.a));
        }

        static float Byte(float v) { return (float)Math.Round(Mathf.Clamp01(v) * 255f) / 255f; }

        /// <summary>
        /// Empty here, whereas Unity uploads the pixels to the GPU. GetPixels already returns what
        /// SetPixels, LoadRawTextureData or ReadPixels wrote, with or without this call.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// makeNoLongerReadable is ignored, so GetPixels still works afterwards, unlike Unity,
        /// which frees the CPU copy.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // Raw bytes, bottom row first, laid out as the texture's format.
        public void LoadRawTextureData(byte[] data)
        {
            int size = format == TextureFormat.RGB24 ? 3 : 4;
            if (data == null || data.Length < pixels.Length * size) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            pixels = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                int o = i * size;
                if (format == TextureFormat.RGB24) pixels[i] = new Color(data[o] / 255f, data[o + 1] / 255f, data[o + 2] / 255f, 1f);
                else if (format == TextureFormat.ARGB32) pixels[i] = new Color(data[o + 1] / 255f, data[o + 2] / 255f, data[o + 3] / 255f, data[o] / 255f);
                else pixels[i] = new Color(data[o] / 255f, data[o + 1] / 255f, data[o + 2] / 255f, data[o + 3] / 255f);
            }
        }

        // Reads from RenderTexture.active (blank when none is active).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sx0 = (int)source.x, sy0 = (int)source.y;
            pixels = (Color[])pixels.Clone();
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int dx = destX + x, dy = destY + y, sx = sx0 + x, sy = sy0 + y;
                    if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    Color c = new Color();
                    // With no active RenderTexture, each pixel is written blank, whereas Unity
                    // reads from the screen instead.
                    if (rt != null && sx >= 0 && sy >= 0 && sx < rt.w && sy < rt.h) c = rt.pixels[sy * rt.w + sx];
                    pixels[dy * w + dx] = Store(c);
                }
        }

        // Decodes a PNG and takes its size; false (texture unchanged) for data that is not a PNG this decoder reads.
        public bool LoadImage(byte[] data)
        {
            int pw, ph;
            Color[] decoded;
            try
            {
                // Only PNG is decoded, so JPG data, which Unity's LoadImage also reads, gives
                // false here.
                if (!Png.Decode(data, out pw, out ph, out decoded)) return false;
            }
            catch (Exception)
            {
                return false;
            }
            w = pw;
            h = ph;
            format = TextureFormat.RGBA32;
            pixels = decoded;
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Store(pixels[i]);
            return true;
        }

        static class Png
        {
            static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

            static int Int(byte[] b, int o) { return (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3]; }

            public static bool Decode(byte[] data, out int width, out int height, out Color[] result)
            {
                width = height = 0;
                result = null;
                if (data == null || data.Length < 8) return false;
                for (int i = 0; i < 8; i++) if (data[i] != signature[i]) return false;
                int depth = 0, colorType = 0, interlace = 0;
                byte[] palette = null, trns = null;
                MemoryStream idat = new MemoryStream();
                int pos = 8;
                bool ended = false;
                while (pos + 8 <= data.Length && !ended)
                {
                    int len = Int(data, pos);
                    string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                    int body = pos + 8;
                    if (len < 0 || body + len > data.Length) return false;
                    switch (type)
                    {
                        case "IHDR":
                            width = Int(data, body);
                            height = Int(data, body + 4);
                            depth = data[body + 8];
                            colorType = data[body + 9];
                            interlace = data[body + 12];
                            break;
                        case "PLTE": palette = new byte[len]; Array.Copy(data, body, palette, 0, len); break;
                        case "tRNS": trns = new byte[len]; Array.Copy(data, body, trns, 0, len); break;
                        case "IDAT": idat.Write(data, body, len); break;
                        case "IEND": ended = true; break;
                    }
                    pos = body + len + 4;
                }
                if (width <= 0 || height <= 0 || idat.Length == 0) return false;
                int channels;
                switch (colorType)
                {
                    case 0: channels = 1; break;
                    case 2: channels = 3; break;
                    case 3: channels = 1; if (palette == null) return false; break;
                    case 4: channels = 2; break;
                    case 6: channels = 4; break;
                    default: return false;
                }
                if (depth != 1 && depth != 2 && depth != 4 && depth != 8 && depth != 16) return false;

                idat.Position = 0;
                MemoryStream raw = new MemoryStream();
                using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
                byte[] bytes = raw.ToArray();

                int bitsPerPixel = channels * depth;
                int filterStep = Math.Max(1, bitsPerPixel / 8);
                int max = (1 << depth) - 1;
                Color[] outPixels = new Color[width * height];
                int[][] passes = interlace == 1
                    ? new[] { new[] { 0, 0, 8, 8 }, new[] { 4, 0, 8, 8 }, new[] { 0, 4, 4, 8 }, new[] { 2, 0, 4, 4 }, new[] { 0, 2, 2, 4 }, new[] { 1, 0, 2, 2 }, new[] { 0, 1, 1, 2 } }
                    : new[] { new[] { 0, 0, 1, 1 } };
                int at = 0;
                foreach (int[] p in passes)
                {
                    int pw = (width - p[0] + p[2] - 1) / p[2];
                    int ph = (height - p[1] + p[3] - 1) / p[3];
                    if (pw <= 0 || ph <= 0) continue;
                    int rowBytes = (pw * bitsPerPixel + 7) / 8;
                    byte[] prev = new byte[rowBytes];
                    byte[] row = new byte[rowBytes];
                    for (int y = 0; y < ph; y++)
                    {
                        if (at + 1 + rowBytes > bytes.Length) return false;
                        int filter = bytes[at];
                        Array.Copy(bytes, at + 1, row, 0, rowBytes);
                        at += 1 + rowBytes;
                        if (!Unfilter(filter, row, prev, filterStep)) return false;
                        for (int x = 0; x < pw; x++)
                        {
                            int px = p[0] + x * p[2], py = p[1] + y * p[3];
                            outPixels[(height - 1 - py) * width + px] = Pixel(row, x, channels, depth, max, colorType, palette, trns);
                        }
                        byte[] t = prev; prev = row; row = t;
                    }
                }
                result = outPixels;
                return true;
            }

            static bool Unfilter(int filter, byte[] row, byte[] prev, int step)
            {
                for (int i = 0; i < row.Length; i++)
                {
                    int a = i >= step ? row[i - step] : 0, b = prev[i], c = i >= step ? prev[i - step] : 0;
                    switch (filter)
                    {
                        case 0: break;
                        case 1: row[i] = (byte)(row[i] + a); break;
                        case 2: row[i] = (byte)(row[i] + b); break;
                        case 3: row[i] = (byte)(row[i] + ((a + b) >> 1)); break;
                        case 4:
                            int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
                            row[i] = (byte)(row[i] + (pa <= pb && pa <= pc ? a : pb <= pc ? b : c));
                            break;
                        default: return false;
                    }
                }
                return true;
            }

            static int Sample(byte[] row, int index, int depth)
            {
                if (depth == 8) return row[index];
                if (depth == 16) return (row[index * 2] << 8) | row[index * 2 + 1];
                int bit = index * depth;
                return (row[bit >> 3] >> (8 - depth - (bit & 7))) & ((1 << depth) - 1);
            }

            static Color Pixel(byte[] row, int x, int channels, int depth, int max, int colorType, byte[] palette, byte[] trns)
            {
                int s0 = Sample(row, x * channels, depth);
                switch (colorType)
                {
                    case 0:
                    {
                        float v = (float)s0 / max;
                        bool clear = trns != null && trns.Length >= 2 && ((trns[0] << 8) | trns[1]) == s0;
                        return new Color(v, v, v, clear ? 0f : 1f);
                    }
                    case 2:
                    {
                        int s1 = Sample(row, x * 3 + 1, depth), s2 = Sample(row, x * 3 + 2, depth);
                        bool clear = trns != null && trns.Length >= 6 && ((trns[0] << 8) | trns[1]) == s0 && ((trns[2] << 8) | trns[3]) == s1 && ((trns[4] << 8) | trns[5]) == s2;
                        return new Color((float)s0 / max, (float)s1 / max, (float)s2 / max, clear ? 0f : 1f);
                    }
                    case 3:
                    {
                        if (s0 * 3 + 2 >= palette.Length) return new Color();
                        float a = trns != null && s0 < trns.Length ? trns[s0] / 255f : 1f;
                        return new Color(palette[s0 * 3] / 255f, palette[s0 * 3 + 1] / 255f, palette[s0 * 3 + 2] / 255f, a);
                    }
                    case 4:
                    {
                        float v = (float)s0 / max;
                        return new Color(v, v, v, (float)Sample(row, x * 2 + 1, depth) / max);
                    }
                    default:
                        return new Color((float)s0 / max, (float)Sample(row, x * 4 + 1, depth) / max, (float)Sample(row, x * 4 + 2, depth) / max, (float)Sample(row, x * 4 + 3, depth) / max);
                }
            }
        }
    }
}
