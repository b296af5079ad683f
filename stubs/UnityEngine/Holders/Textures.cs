// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and Sprite (Unity is not on this machine): sizes only, no pixels; EncodeToPNG writes a real blank PNG of the texture's size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public class Texture : Object
    {
        [SerializeField] int m_Width;
        [SerializeField] int m_Height;

        protected Texture() { }

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        [SerializeField] TextureFormat m_Format = TextureFormat.RGBA32;

        Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            m_Format = textureFormat;
        }

        /// <summary>Nothing is rendered here, so there is nothing to read: the size stays as it is.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        /// <summary>A valid PNG of the texture's size, all black (opaque where the format has alpha).</summary>
        public byte[] EncodeToPNG()
        {
            return BlankPng.Encode(Math.Max(1, width), Math.Max(1, height), m_Format != TextureFormat.RGB24);
        }
    }

    public class RenderTexture : Texture
    {
        [SerializeField] int m_Depth;

        RenderTexture() { }
    }

    public class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;

        Sprite() { }
    }

    /// <summary>Writes an 8-bit RGB or RGBA PNG with every pixel black (alpha 255), deflated with zlib.</summary>
    static class BlankPng
    {
        static readonly uint[] crcTable = MakeCrcTable();

        internal static byte[] Encode(int width, int height, bool alpha)
        {
            int channels = alpha ? 4 : 3;
            var output = new MemoryStream();
            output.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

            var header = new byte[13];
            PutBigEndian(header, 0, (uint)width);
            PutBigEndian(header, 4, (uint)height);
            header[8] = 8;                          // bits per channel
            header[9] = (byte)(alpha ? 6 : 2);      // colour type: RGBA or RGB
            WriteChunk(output, "IHDR", header);

            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * channels];   // filter byte 0, then the pixels
                if (alpha)
                    for (int i = 4; i < row.Length; i += 4) row[i] = 255;
                for (int y = 0; y < height; y++) zlib.Write(row, 0, row.Length);
            }
            WriteChunk(output, "IDAT", pixels.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var lengthBytes = new byte[4];
            PutBigEndian(lengthBytes, 0, (uint)data.Length);
            s.Write(lengthBytes, 0, 4);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Buffer.BlockCopy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            var crcBytes = new byte[4];
            PutBigEndian(crcBytes, 0, Crc(body));
            s.Write(crcBytes, 0, 4);
        }

        static void PutBigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static uint Crc(byte[] data)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in data) c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
