// Stand-in for the engine's texture API (Texture, Texture2D with pixels, PNG encode and header
// decode), written from the game's callers for a headless .NET build.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    public class Texture2D : Texture
    {
        int _w, _h;
        byte[] _rgba; // row 0 is the bottom row, as the engine counts y

        public Texture2D(int width, int height) { Resize(width, height); }
        Texture2D() : this(2, 2) { }

        public override int width => _w;
        public override int height => _h;

        void Resize(int w, int h)
        {
            _w = Math.Max(0, w); _h = Math.Max(0, h);
            _rgba = new byte[_w * _h * 4];
        }

        static byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= _w || y >= _h) return;
            int i = (y * _w + x) * 4;
            _rgba[i] = B(c.r); _rgba[i + 1] = B(c.g); _rgba[i + 2] = B(c.b); _rgba[i + 3] = B(c.a);
        }

        public Color GetPixel(int x, int y)
        {
            if (_w == 0 || _h == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, _w - 1); y = Mathf.Clamp(y, 0, _h - 1);
            int i = (y * _w + x) * 4;
            return new Color(_rgba[i] / 255f, _rgba[i + 1] / 255f, _rgba[i + 2] / 255f, _rgba[i + 3] / 255f);
        }

        /// <summary>The nearest pixel at normalised coordinates.</summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * _w), (int)(v * _h));

        public void Apply() { }

        /// <summary>Nothing is rendered: the read pixels are blank (transparent black).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Color.clear);
        }

        /// <summary>A PNG (RGBA, 8 bits) of the pixels.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = _h - 1; y >= 0; y--) // PNG rows go top to bottom
            {
                raw.WriteByte(0);
                raw.Write(_rgba, y * _w * 4, _w * 4);
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            BE(ihdr, 0, _w); BE(ihdr, 4, _h);
            ihdr[8] = 8; ihdr[9] = 6; // bit depth 8, colour type RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Reads the size from a PNG (or JPEG) header; the pixels stay blank. False if not an image.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                Resize(RBE(data, 16), RBE(data, 20));
                return true;
            }
            // JPEG: the size sits in the first start-of-frame marker.
            for (int i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) break;
                int m = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
                    return true;
                }
                i += 2 + len;
            }
            Resize(8, 8); // as the engine does, a failed load leaves a small placeholder
            return false;
        }

        static int RBE(byte[] b, int o) => (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3];
        static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
            var c = new byte[4];
            BE(c, 0, (int)crc);
            s.Write(c, 0, 4);
        }

        static uint[] _crcTable;
        static uint Crc(uint crc, byte[] b, int off, int len)
        {
            if (_crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                _crcTable = t;
            }
            for (int i = off; i < off + len; i++) crc = _crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}
