// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (Unity engine): pixels kept in memory, real PNG encoding.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class RenderTexture : Texture
    {
    }

    public class Texture2D : Texture
    {
        Color32[] mPixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // The format is only recorded: pixels stay 32-bit whatever it is, so RGB24 or Alpha8
            // keep all four channels, unlike Unity.
            format = textureFormat;
            Resize(width, height);
        }

        public TextureFormat format { get; private set; }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            mPixels = new Color32[w * h];
        }

        public Color32[] GetPixels32() { return (Color32[])mPixels.Clone(); }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            Color32[] c = new Color32[colors.Length];
            for (int i = 0; i < c.Length; i++) c[i] = colors[i];
            SetPixels32(x, y, blockWidth, blockHeight, c);
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            if (colors.Length < blockWidth * blockHeight || x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture2D.SetPixels32: the block does not fit the texture or the array is too small");
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, mPixels, (y + j) * width + x, blockWidth);
        }

        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        /// <summary>
        /// makeNoLongerReadable is ignored: the pixels stay readable, where Unity frees its copy
        /// and later reads fail.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // An 8-bit RGBA PNG, rows top first as the file format wants (Unity's row 0 is the bottom).
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = mPixels[y * width + x];
                    raw.WriteByte(c.r);
                    raw.WriteByte(c.g);
                    raw.WriteByte(c.b);
                    raw.WriteByte(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)width);
            WriteBE(ihdr, 4, (uint)height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Reads 8-bit grey, RGB, grey-alpha and RGBA PNGs (not interlaced); false for anything else.
        public bool LoadImage(byte[] data)
        {
            try
            {
                // JPEG data, which Unity also loads, gives false here.
                if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80) return false;
                int pos = 8, w = 0, h = 0, type = 0;
                MemoryStream idat = new MemoryStream();
                while (pos + 8 <= data.Length)
                {
                    int len = (int)ReadBE(data, pos);
                    string kind = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                    if (kind == "IHDR")
                    {
                        w = (int)ReadBE(data, pos + 8);
                        h = (int)ReadBE(data, pos + 12);
                        type = data[pos + 17];
                        if (data[pos + 16] != 8 || data[pos + 20] != 0 || type == 3) return false;
                    }
                    else if (kind == "IDAT") idat.Write(data, pos + 8, len);
                    else if (kind == "IEND") break;
                    pos += 12 + len;
                }
                int bpp = type == 0 ? 1 : type == 2 ? 3 : type == 4 ? 2 : 4;
                int stride = w * bpp;
                byte[] raw = new byte[(stride + 1) * h];
                idat.Position = 0;
                using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.ReadExactly(raw, 0, raw.Length);

                byte[] prev = new byte[stride], cur = new byte[stride];
                Resize(w, h);
                for (int row = 0; row < h; row++)
                {
                    int filter = raw[row * (stride + 1)];
                    Array.Copy(raw, row * (stride + 1) + 1, cur, 0, stride);
                    Unfilter(filter, cur, prev, bpp);
                    int y = h - 1 - row;
                    for (int x = 0; x < w; x++)
                    {
                        int i = x * bpp;
                        Color32 c;
                        if (type == 0) c = new Color32(cur[i], cur[i], cur[i], 255);
                        else if (type == 4) c = new Color32(cur[i], cur[i], cur[i], cur[i + 1]);
                        else c = new Color32(cur[i], cur[i + 1], cur[i + 2], type == 6 ? cur[i + 3] : (byte)255);
                        mPixels[y * w + x] = c;
                    }
                    byte[] t = prev; prev = cur; cur = t;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static void Unfilter(int filter, byte[] cur, byte[] prev, int bpp)
        {
            for (int i = 0; i < cur.Length; i++)
            {
                int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                int p;
                switch (filter)
                {
                    case 1: p = a; break;
                    case 2: p = b; break;
                    case 3: p = (a + b) / 2; break;
                    case 4:
                        int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
                        p = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                        break;
                    default: p = 0; break;
                }
                cur[i] = (byte)(cur[i] + p);
            }
        }

        static uint ReadBE(byte[] b, int o) { return (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]); }

        static void WriteBE(byte[] b, int o, uint v)
        {
            b[o] = (byte)(v >> 24);
            b[o + 1] = (byte)(v >> 16);
            b[o + 2] = (byte)(v >> 8);
            b[o + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string kind, byte[] body)
        {
            byte[] head = new byte[8];
            WriteBE(head, 0, (uint)body.Length);
            System.Text.Encoding.ASCII.GetBytes(kind, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFFu;
            crc = Crc(crc, head, 4, 4);
            crc = Crc(crc, body, 0, body.Length);
            byte[] tail = new byte[4];
            WriteBE(tail, 0, crc ^ 0xFFFFFFFFu);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte[] b, int off, int len)
        {
            for (int i = off; i < off + len; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }
}
