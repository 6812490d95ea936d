// Stand-in for Unity's asset types: Sprite, Texture/Texture2D (a real RGBA pixel buffer, PNG read/write), RenderTexture,
// Material, Shader, MaterialPropertyBlock, TextAsset, AssetBundle, Resources (missing art gives a blank
// placeholder), and the no-op drawing APIs (Graphics, GL, ScreenCapture).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63, RG16 = 62 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16, BGRA32 = 20 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// The format, mip chain and linear flag are ignored: pixels are always kept as 8-bit
        /// Color32, so a float or half format loses precision, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            base.width = Math.Max(0, width); base.height = Math.Max(0, height);
            pixels = new Color32[base.width * base.height];
            // Unity fills a new texture with opaque-ish white-grey; a cleared buffer is what the game needs.
            for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(205, 205, 205, 205);
        }

        static Texture2D Filled(int w, int h, Color32 c) { var t = new Texture2D(w, h); for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = c; return t; }
        internal static Texture2D Placeholder(string name) { var t = Filled(4, 4, new Color32(0, 0, 0, 0)); t.name = name; return t; }

        public override int width { get => base.width; set { } }
        public override int height { get => base.height; set { } }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
            else { x = Math.Clamp(x, 0, width - 1); y = Math.Clamp(y, 0, height - 1); }
            return y * width + x;
        }
        public Color GetPixel(int x, int y) => width == 0 || height == 0 ? new Color(0, 0, 0, 0) : (Color)pixels[Index(x, y)];
        /// <summary>
        /// The mip level is ignored because this stub keeps a single level; Unity reads the
        /// requested mip.
        /// </summary>
        public Color GetPixel(int x, int y, int mipLevel) => GetPixel(x, y);
        /// <summary>
        /// This takes the one pixel under (u, v) with no blending of its neighbours, unlike Unity,
        /// which filters bilinearly.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)Math.Floor(u * width), (int)Math.Floor(v * height));
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors) => SetPixels32(0, 0, width, height, colors);
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Reinitialize(int w, int h) { base.width = w; base.height = h; pixels = new Color32[w * h]; return true; }
        /// <summary>Copies pixels from the active RenderTexture (blank here: nothing is rendered).</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            // With no active RenderTexture, every pixel becomes opaque black, where Unity would
            // read from the screen. With one, its buffer is copied, and only GL.Clear and
            // Graphics.Blit ever fill that buffer here.
            RenderTexture rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, rt != null ? rt.Pixel((int)source.x + i, (int)source.y + j) : new Color(0, 0, 0, 1));
        }

        public byte[] EncodeToPNG() => Png.Encode(width, height, pixels);
        /// <summary>Reads a PNG (8-bit grey/RGB/RGBA, not interlaced) into this texture, resizing it.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            // Only PNG is decoded; JPG data, which Unity's LoadImage also reads, fails here.
            if (!Png.TryDecode(data, out int w, out int h, out Color32[] px))
            {
                Reinitialize(8, 8); for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 0, 255, 255);
                return false;
            }
            base.width = w; base.height = h; pixels = px;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        internal Color32[] buffer;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height;
            buffer = new Color32[Math.Max(0, width * height)];
        }
        internal Color Pixel(int x, int y) => x >= 0 && y >= 0 && x < width && y < height ? (Color)buffer[y * width + x] : new Color(0, 0, 0, 0);
        public bool Create() => true;
        /// <summary>
        /// Each call makes a fresh texture and ReleaseTemporary keeps no pool, whereas Unity reuses
        /// released temporaries of matching size and format.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public float pixelsPerUnit { get; private set; } = 100;
        public Vector4 border { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, border, false);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border, bool generateFallbackPhysicsShape)
        {
            if (texture == null) { Debug.LogError("Sprite.Create: texture is null"); return null; }
            if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, border = border, name = "" };
        }
        internal static Sprite Placeholder(string name)
        {
            Sprite s = Create(Texture2D.Placeholder(name), new Rect(0, 0, 4, 4), new Vector2(.5f, .5f), 100f);
            s.name = name;
            return s;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>
        /// IDs count up from 1 in the order names are first asked for; Unity's values differ, so
        /// compare them only with one another.
        /// </summary>
        public static int PropertyToID(string name) { lock (ids) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; } }
        /// <summary>
        /// Any name, known or not, gives a new Shader; Unity returns null when no shader has that
        /// name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>Keeps the values set on it; nothing is drawn.</summary>
    public class Material : Object
    {
        readonly Dictionary<int, object> props = new Dictionary<int, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
        public void SetFloat(string name, float v) => props[Shader.PropertyToID(name)] = v;
        public void SetVector(string name, Vector4 v) => props[Shader.PropertyToID(name)] = v;
        public void SetTexture(string name, Texture v) => props[Shader.PropertyToID(name)] = v;
        public bool SetPass(int pass) => true;
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<int, object> props = new Dictionary<int, object>();
        public void Clear() => props.Clear();
        public void SetColor(string name, Color v) => props[Shader.PropertyToID(name)] = v;
        public void SetColor(int id, Color v) => props[id] = v;
        public void SetFloat(int id, float v) => props[id] = v;
        internal void CopyTo(MaterialPropertyBlock other) { other.props.Clear(); foreach (var kv in props) other.props[kv.Key] = kv.Value; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    public class AssetBundle : Object
    {
        /// <summary>Asset bundles are not supported headless: loading one always fails, as for a bad file.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }
    }

    /// <summary>Assets by path: files under EngineHost.ResourcesPath if present (png, txt/json/bytes); otherwise a
    /// blank placeholder for Sprite and Texture2D requests, and null (or an empty array) for other types.</summary>
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        static string Dir => EngineHost.ResourcesPath;

        static Object FromFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".png" && (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Object)))
            {
                var tex = new Texture2D(2, 2);
                if (!tex.LoadImage(File.ReadAllBytes(file))) return null;
                tex.name = name;
                if (type != typeof(Sprite)) return tex;
                Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f), 100f);
                s.name = name; return s;
            }
            if ((ext == ".txt" || ext == ".json" || ext == ".bytes" || ext == ".csv" || ext == ".xml") && (type == typeof(TextAsset) || type == typeof(Object)))
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            return null;
        }

        static IEnumerable<string> Files(string path, bool folder)
        {
            if (string.IsNullOrEmpty(Dir) || !Directory.Exists(Dir)) return Enumerable.Empty<string>();
            string full = Path.Combine(Dir, path ?? "");
            if (folder) return Directory.Exists(full) ? Directory.GetFiles(full, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return Enumerable.Empty<string>();
            return Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
        }

        static Object Placeholder(string path, Type type)
        {
            string name = string.IsNullOrEmpty(path) ? "placeholder" : Path.GetFileName(path.TrimEnd('/'));
            if (type == typeof(Sprite)) return Sprite.Placeholder(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return Texture2D.Placeholder(name);
            return null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (cache.TryGetValue((path, systemTypeInstance), out Object o) && o != null) return o;
            foreach (string f in Files(path, false)) { o = FromFile(f, systemTypeInstance); if (o != null) break; }
            o = o ?? Placeholder(path, systemTypeInstance);
            if (o != null) cache[(path, systemTypeInstance)] = o;
            return o;
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var found = Files(path, true).Select(f => FromFile(f, systemTypeInstance)).Where(x => x != null).ToArray();
            if (found.Length > 0) return found;
            // When the folder holds nothing of the type, a Sprite, Texture2D or Texture request
            // gets a one-placeholder array, where Unity would give an empty one.
            Object p = Placeholder(path, systemTypeInstance);
            return p == null ? (Object[])Array.CreateInstance(systemTypeInstance, 0) : MakeArray(systemTypeInstance, p);
        }
        static Object[] MakeArray(Type t, Object p) { var a = (Object[])Array.CreateInstance(t, 1); a[0] = p; return a; }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Runtime.FindObjects(typeof(T), true).Cast<T>().ToArray();
        internal static void Reset() => cache.Clear();
    }

    public static class Graphics
    {
        /// <summary>
        /// Only a Texture2D source is copied, by sampling the pixel under each destination pixel's
        /// centre. A RenderTexture source or a null destination does nothing, while Unity draws
        /// both on the GPU, a null destination going to the screen.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { if (source is Texture2D t && dest != null) for (int y = 0; y < dest.height; y++) for (int x = 0; x < dest.width; x++) dest.buffer[y * dest.width + x] = t.GetPixelBilinear((x + .5f) / dest.width, (y + .5f) / dest.height); }
    }

    /// <summary>Immediate-mode drawing: GL.Clear fills the active RenderTexture; primitives are not rasterized.</summary>
    public static class GL
    {
        public const int TRIANGLES = 4;
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) => Clear(clearDepth, clearColor, backgroundColor, 1f);
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
        {
            RenderTexture rt = RenderTexture.active;
            if (clearColor && rt != null) for (int i = 0; i < rt.buffer.Length; i++) rt.buffer[i] = backgroundColor;
        }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
    }

    public static class ScreenCapture
    {
        /// <summary>Nothing is rendered headless: the capture is a blank screen-sized texture.</summary>
        public static Texture2D CaptureScreenshotAsTexture() { var t = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false); t.SetPixels32(new Color32[Screen.width * Screen.height]); return t; }
    }

    /// <summary>Plain PNG reading and writing (RGBA 8-bit, zlib through System.IO.Compression).</summary>
    internal static class Png
    {
        static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n => { uint c = (uint)n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; return c; }).ToArray();
        static uint Crc(byte[] b, int start, int len) { uint c = 0xFFFFFFFFu; for (int i = start; i < start + len; i++) c = crcTable[(c ^ b[i]) & 0xFF] ^ (c >> 8); return c ^ 0xFFFFFFFFu; }
        static void BE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            BE(s, (uint)data.Length);
            byte[] td = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(td, 0); data.CopyTo(td, 4);
            s.Write(td, 0, td.Length);
            BE(s, Crc(td, 0, td.Length));
        }

        internal static byte[] Encode(int w, int h, Color32[] px)
        {
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream(); BE(ihdr, (uint)w); BE(ihdr, (uint)h); ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(ms, "IHDR", ihdr.ToArray());
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--) // PNG rows go top-down; Unity's go bottom-up
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++) { Color32 c = px[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) { raw.Position = 0; raw.CopyTo(zs); }
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        internal static bool TryDecode(byte[] data, out int w, out int h, out Color32[] px)
        {
            w = h = 0; px = null;
            try
            {
                if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80) return false;
                int pos = 8, depth = 0, ctype = 0, interlace = 0;
                var idat = new MemoryStream();
                byte[] palette = null, trns = null;
                while (pos + 8 <= data.Length)
                {
                    int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                    string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                    int d = pos + 8;
                    if (type == "IHDR") { w = (data[d] << 24) | (data[d + 1] << 16) | (data[d + 2] << 8) | data[d + 3]; h = (data[d + 4] << 24) | (data[d + 5] << 16) | (data[d + 6] << 8) | data[d + 7]; depth = data[d + 8]; ctype = data[d + 9]; interlace = data[d + 12]; }
                    else if (type == "PLTE") palette = data.Skip(d).Take(len).ToArray();
                    else if (type == "tRNS") trns = data.Skip(d).Take(len).ToArray();
                    else if (type == "IDAT") idat.Write(data, d, len);
                    else if (type == "IEND") break;
                    pos = d + len + 4;
                }
                if (depth != 8 || interlace != 0 || w <= 0 || h <= 0) return false;
                int bpp = ctype switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
                if (bpp == 0) return false;
                idat.Position = 0;
                var raw = new MemoryStream();
                using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
                byte[] r = raw.ToArray();
                int stride = w * bpp;
                byte[] prev = new byte[stride], cur = new byte[stride];
                px = new Color32[w * h];
                for (int y = 0; y < h; y++)
                {
                    int o = y * (stride + 1); byte f = r[o];
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, x = r[o + 1 + i];
                        int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                        int pred = f switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? b : c, _ => 0 };
                        cur[i] = (byte)(x + pred);
                    }
                    int row = h - 1 - y;
                    for (int xx = 0; xx < w; xx++)
                    {
                        int i = xx * bpp; Color32 col;
                        switch (ctype)
                        {
                            case 0: col = new Color32(cur[i], cur[i], cur[i], 255); break;
                            case 2: col = new Color32(cur[i], cur[i + 1], cur[i + 2], 255); break;
                            case 3: int k = cur[i]; col = palette != null && k * 3 + 2 < palette.Length ? new Color32(palette[k * 3], palette[k * 3 + 1], palette[k * 3 + 2], trns != null && k < trns.Length ? trns[k] : (byte)255) : new Color32(0, 0, 0, 255); break;
                            case 4: col = new Color32(cur[i], cur[i], cur[i], cur[i + 1]); break;
                            default: col = new Color32(cur[i], cur[i + 1], cur[i + 2], cur[i + 3]); break;
                        }
                        px[row * w + xx] = col;
                    }
                    (prev, cur) = (cur, prev);
                }
                return true;
            }
            catch (Exception) { px = null; return false; }
        }
    }
}
