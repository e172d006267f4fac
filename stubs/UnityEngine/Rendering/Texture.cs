// Stand-in of UnityEngine.Texture, Texture2D and RenderTexture for running the game without the engine: sizes only, blank pixels.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9, ARGBFloat = 11, RFloat = 14, RHalf = 15, R8 = 16 }

    public class Texture : Object
    {
        int m_Width, m_Height;
        FilterMode m_FilterMode = FilterMode.Bilinear;
        int m_AnisoLevel = 1;

        protected Texture() { }

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
        public int anisoLevel { get { return m_AnisoLevel; } set { m_AnisoLevel = value; } }
    }

    public sealed class Texture2D : Texture
    {
        TextureFormat m_Format;

        // For placeholders made by the Resources loader (Unity has no public parameterless constructor).
        internal Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; m_Format = format;
        }

        // Nothing is rendered, so there is nothing to read: the pixels stay white.
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Does nothing here; in Unity, Apply uploads the pixel changes made on the CPU to the GPU.
        /// </summary>
        public void Apply() { }

        // A real PNG of the texture's size with opaque white RGBA pixels.
        public byte[] EncodeToPNG()
        {
            int w = Math.Max(width, 1), h = Math.Max(height, 1);
            var raw = new byte[h * (w * 4 + 1)];
            for (int y = 0; y < h; y++)
                for (int i = 0; i < w * 4; i++) raw[y * (w * 4 + 1) + 1 + i] = 255; // row filter byte 0, then pixels
            byte[] idat;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                idat = ms.ToArray();
            }
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)w); BigEndian(ihdr, 4, (uint)h);
            ihdr[8] = 8; ihdr[9] = 6; // 8 bits, RGBA; compression, filter and interlace 0
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", idat); Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            crc = Crc(crc, head, 4, 4); crc = Crc(crc, data, 0, data.Length);
            var tail = new byte[4];
            BigEndian(tail, 0, crc ^ 0xFFFFFFFFu);
            s.Write(tail, 0, 4);
        }

        static uint[] s_CrcTable;
        static uint Crc(uint crc, byte[] b, int start, int count)
        {
            if (s_CrcTable == null)
            {
                s_CrcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    s_CrcTable[n] = c;
                }
            }
            for (int i = start; i < start + count; i++) crc = s_CrcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }

    public class RenderTexture : Texture
    {
        int m_Depth;
        RenderTextureFormat m_Format;
        bool m_UseMipMap;
        int m_AntiAliasing = 1;
        bool m_Created;

        /// <summary>
        /// Only stores the value; in Unity, setting it also makes that texture the current render
        /// target.
        /// </summary>
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; m_Depth = depth; m_Format = format;
        }

        public int depth { get { return m_Depth; } set { m_Depth = value; } }
        public bool useMipMap { get { return m_UseMipMap; } set { m_UseMipMap = value; } }
        public int antiAliasing { get { return m_AntiAliasing; } set { m_AntiAliasing = value; } }

        /// <summary>
        /// Only clears the created flag; Unity's Release also frees the texture's GPU memory.
        /// </summary>
        public void Release() { m_Created = false; }

        /// <summary>
        /// Always builds a new texture; Unity hands back a pooled temporary texture when a matching
        /// one is free, and its ReleaseTemporary returns the texture to that pool instead of
        /// releasing it as this stub does.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
    }
}
