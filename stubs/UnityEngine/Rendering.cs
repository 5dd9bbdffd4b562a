// Stand-in for Unity's rendering side: Camera (screen/world maths, Render is a no-op), Light,
// renderers and material properties, RenderSettings fog, RenderTexture, and Texture2D pixels
// (kept in memory; EncodeToPNG/LoadImage write and read real PNG bytes). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum FogMode { ExponentialSquared = 3 }
    public enum TextureFormat { RGB24 = 3 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f);
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float farClipPlane { get; set; } = 1000;
        public RenderTexture targetTexture { get; set; }
        public float[] layerCullDistances { get; set; } = new float[32];
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => Engine.AllComponents(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        /// <summary>
        /// Render does nothing in this stub, and no pixels are produced. Unity's Camera.Render
        /// draws the camera's view into its target texture or onto the screen.
        /// </summary>
        public void Render() { }

        private float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>Pixels from the bottom-left; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float z = Math.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
            float x = v.x / (z * TanHalf * aspect), y = v.y / (z * TanHalf);
            return new Vector3((x + 1) * 0.5f * pixelWidth, (y + 1) * 0.5f * pixelHeight, v.z);
        }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
    }

    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        private bool instanced;
        public Material[] sharedMaterials { get => shared; set { shared = value ?? new Material[0]; instanced = false; } }
        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set => sharedMaterials = new[] { value }; }

        /// <summary>First read makes this renderer's own copies of its materials (as Unity does).</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced) { shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); instanced = true; }
                return (Material[])shared.Clone();
            }
            set { shared = value ?? new Material[0]; instanced = true; }
        }
        public Material material
        {
            get { if (shared.Length == 0) sharedMaterial = new Material(); return materials[0]; }
            set { materials = new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite { get; set; } }

    public partial class Material
    {
        private Dictionary<string, object> props = new Dictionary<string, object>();
        internal void CopyProps(Material source) { if (source != null) props = new Dictionary<string, object>(source.props); }
        public Color GetColor(string name) => name == "_Color" ? color : props.TryGetValue(name, out var v) && v is Color c ? c : default;
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; else props[name] = value; }
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void SetFloat(string name, float value) => props[name] = value;
        public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
        public void SetTexture(string name, Texture value) => props[name] = value;
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth and format arguments are ignored, so only the size is kept. Unity creates the
        /// texture with the given depth buffer bits and pixel format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public partial class Sprite
    {
        /// <summary>
        /// The rect and pivot are ignored, so the sprite only keeps the texture and its name.
        /// Unity's Sprite.Create cuts the given rect out of the texture and places the pivot there.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture?.name };
    }

    /// <summary>Pixels are kept bottom-up, one Color32 each; a texture nobody wrote to is black.</summary>
    public partial class Texture2D
    {
        private Color32[] pixels;
        /// <summary>
        /// The format and mipChain arguments are ignored. Pixels are always stored as Color32, and
        /// there is no mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        private Color32[] Pixels => pixels != null && pixels.Length == width * height ? pixels : pixels = new Color32[width * height];
        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c; }

        /// <summary>The pixels of a mip level: every 2^level-th pixel.</summary>
        public Color[] GetPixels(int miplevel = 0)
        {
            int s = 1 << miplevel, w = Math.Max(1, width >> miplevel), h = Math.Max(1, height >> miplevel);
            var r = new Color[w * h];
            for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) r[y * w + x] = GetPixel(x * s, y * s);
            return r;
        }
        public void SetPixels(Color[] colors) { for (int i = 0; i < Pixels.Length && i < colors.Length; i++) Pixels[i] = colors[i]; }
        /// <summary>Reads the (undrawn, black) screen into the given place.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++) for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }
        /// <summary>
        /// Apply does nothing in this stub, because pixels live only in memory. Unity's Apply
        /// uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            int w = width, h = height, stride = w * 4 + 1;
            var raw = new byte[stride * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var c = Pixels[y * w + x]; int o = (h - 1 - y) * stride + 1 + x * 4;
                    raw[o] = c.r; raw[o + 1] = c.g; raw[o + 2] = c.b; raw[o + 3] = c.a;
                }
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(ms, "IHDR", BE(w).Concat(BE(h)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }
        /// <summary>No JPEG codec here: the image is written losslessly as PNG, which LoadImage reads back.</summary>
        public byte[] EncodeToJPG(int quality = 75) => EncodeToPNG();

        /// <summary>Reads an 8-bit RGB/RGBA PNG; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 8 || data[1] != 'P') return false;
            int w = 0, h = 0, ch = 4, pos = 8;
            var idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int d = pos + 8;
                if (type == "IHDR")
                {
                    w = (data[d] << 24) | (data[d + 1] << 16) | (data[d + 2] << 8) | data[d + 3];
                    h = (data[d + 4] << 24) | (data[d + 5] << 16) | (data[d + 6] << 8) | data[d + 7];
                    if (data[d + 8] != 8 || (data[d + 9] != 6 && data[d + 9] != 2)) return false;
                    ch = data[d + 9] == 6 ? 4 : 3;
                }
                else if (type == "IDAT") idat.Write(data, d, len);
                pos = d + len + 4;
            }
            var raw = new MemoryStream();
            using (var zs = new ZLibStream(new MemoryStream(idat.ToArray()), CompressionMode.Decompress)) zs.CopyTo(raw);
            var b = raw.ToArray();
            int stride = w * ch;
            if (b.Length < (stride + 1) * h) return false;
            var prev = new byte[stride];
            width = w; height = h; pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int f = b[y * (stride + 1)], o = y * (stride + 1) + 1;
                var row = new byte[stride];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= ch ? row[i - ch] : 0, up = prev[i], c = i >= ch ? prev[i - ch] : 0, p = a + up - c;
                    int pred = f == 1 ? a : f == 2 ? up : f == 3 ? (a + up) / 2
                        : f == 4 ? (Math.Abs(p - a) <= Math.Abs(p - up) && Math.Abs(p - a) <= Math.Abs(p - c) ? a : Math.Abs(p - up) <= Math.Abs(p - c) ? up : c) : 0;
                    row[i] = (byte)(b[o + i] + pred);
                }
                for (int x = 0; x < w; x++)
                    pixels[(h - 1 - y) * w + x] = new Color32(row[x * ch], row[x * ch + 1], row[x * ch + 2], ch == 4 ? row[x * ch + 3] : (byte)255);
                prev = row;
            }
            return true;
        }

        private static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        private static uint[] crcTable;
        private static void Chunk(Stream s, string type, byte[] body)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; crcTable[n] = c; }
            }
            var head = System.Text.Encoding.ASCII.GetBytes(type);
            uint crc = 0xFFFFFFFF;
            foreach (var x in head.Concat(body)) crc = crcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
            s.Write(BE(body.Length)); s.Write(head); s.Write(body); s.Write(BE((int)~crc));
        }
    }
}
