// Plain stand-in of the Unity engine's object and asset types, written for this project; not Unity's code.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32 = 0 }

    /// <summary>Base of engine objects: a destroyed object compares equal to null, as in Unity.</summary>
    public class Object
    {
        bool destroyed;

        public string name { get; set; } = "";

        /// <summary>
        /// Marks the object destroyed at once, so it equals null right after this call, whereas
        /// Unity delays destruction until after the current frame's update.
        /// </summary>
        public static void Destroy(Object obj) { if ((object)obj != null) obj.destroyed = true; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            if (IsNull(x) || IsNull(y)) return IsNull(x) && IsNull(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives the name alone, where Unity appends the type in brackets.
        /// </summary>
        public override string ToString() { return name; }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }

        public byte[] bytes { get { return data; } }
        public string text { get { return Decode(data); } }

        internal static string Decode(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return System.Text.Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    /// <summary>Keeps its size and either raw pixels or the encoded image it was loaded from; draws nothing.</summary>
    public class Texture2D : Texture
    {
        TextureFormat format;
        byte[] raw;      // as given to LoadRawTextureData, rows bottom-up
        byte[] encoded;  // as given to LoadImage

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
        }

        /// <summary>
        /// Does nothing here, where Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height)
        {
            this.width = width; this.height = height; raw = null; encoded = null;
            return true;
        }

        /// <summary>Reads from the active render target; nothing is rendered here, so the pixels become blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { raw = null; encoded = null; }

        public void LoadRawTextureData(byte[] data) { raw = data; encoded = null; }

        /// <summary>Keeps the bytes and takes the size from a PNG or JPEG header; succeeds for any non-empty data.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            encoded = data; raw = null; format = TextureFormat.RGBA32;
            int w, h;
            if (ImageSize(data, out w, out h)) { width = w; height = h; }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            // A loaded PNG comes back byte for byte, and a loaded JPEG is never decoded, so it
            // encodes as a blank image of its size; Unity encodes the actual pixels.
            if (encoded != null && IsPng(encoded)) return (byte[])encoded.Clone();
            int w = Math.Max(1, width), h = Math.Max(1, height);
            var rgba = new byte[w * h * 4];
            // Raw data is read only at 4 bytes a pixel, so RGB24 data also gives a blank image;
            // for ARGB32, output channel c reads source byte (c+1)%4, e.g. red from byte 1 and
            // alpha from byte 0.
            if (raw != null && width > 0 && height > 0 && raw.Length >= width * height * 4)
                for (int i = 0; i < w * h; i++)
                    for (int c = 0; c < 4; c++)
                        rgba[i * 4 + c] = raw[i * 4 + (format == TextureFormat.ARGB32 ? (c + 1) % 4 : c)];
            return Png(w, h, rgba);
        }

        static bool IsPng(byte[] d) { return d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G'; }

        static int BE(byte[] d, int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = (v << 8) | d[i + k]; return v; }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (IsPng(d)) { w = BE(d, 16, 4); h = BE(d, 20, 4); return true; }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length && d[i] == 0xFF)
            {
                int m = d[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = BE(d, i + 5, 2); w = BE(d, i + 7, 2); return true; }
                i += 2 + BE(d, i + 2, 2);
            }
            return false;
        }

        /// <summary>RGBA rows bottom-up (Unity's order) to a PNG file.</summary>
        internal static byte[] Png(int w, int h, byte[] rgba)
        {
            var rows = new MemoryStream();
            using (var z = new ZLibStream(rows, CompressionLevel.Fastest, true))
                for (int y = h - 1; y >= 0; y--) { z.WriteByte(0); z.Write(rgba, y * w * 4, w * 4); }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            Put(ihdr, 0, w); Put(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", rows.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Put(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[data.Length + 12];
            Put(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            Array.Copy(data, 0, b, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            Put(b, 8 + data.Length, (int)~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }
        /// <summary>
        /// Depth and format are ignored and no GPU surface is made.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }

        public void Release() { }
    }

    /// <summary>A bundle file known by path; its Unity-serialized content is not read, so it yields no assets.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            if (File.Exists(path)) request.assetBundle = new AssetBundle { name = Path.GetFileName(path) };
            return request.CompleteNextFrame();
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest().CompleteNextFrame(); }
        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object { return new AssetBundleRequest().CompleteNextFrame(); }
        public AssetBundleRequest LoadAllAssetsAsync() { return new AssetBundleRequest().CompleteNextFrame(); }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
