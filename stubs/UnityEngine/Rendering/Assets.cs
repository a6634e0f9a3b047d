// Stand-in for UnityEngine rendering assets: Shader, Material, Texture, Texture2D, RenderTexture, Sprite, Mesh, TextAsset (values held, no pixels).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>Shaders are named assets; Find answers the same object for the same name.</summary>
        public static Shader Find(string name)
        {
            Shader s;
            // Any name gives a shader here, created on first use; Unity's Shader.Find returns null
            // for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    /// <summary>
    /// A material holds its shader properties by name (serialized, so Instantiate and the prefab data carry them:
    /// m_Floats/m_Colors/m_Vectors/m_Textures as lists of {name, value}). HasProperty is true for a property it holds.
    /// </summary>
    public class Material : Object
    {
        [Serializable] public struct FloatProperty { public string name; public float value; }
        [Serializable] public struct ColorProperty { public string name; public Color value; }
        [Serializable] public struct VectorProperty { public string name; public Vector4 value; }
        [Serializable] public struct TextureProperty { public string name; public Texture value; }

        [SerializeField] private Shader m_Shader;
        [SerializeField] private int m_RenderQueue = -1;
        [SerializeField] private List<FloatProperty> m_Floats = new List<FloatProperty>();
        [SerializeField] private List<ColorProperty> m_Colors = new List<ColorProperty>();
        [SerializeField] private List<VectorProperty> m_Vectors = new List<VectorProperty>();
        [SerializeField] private List<TextureProperty> m_Textures = new List<TextureProperty>();

        public Material() { }
        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            m_RenderQueue = source.m_RenderQueue;
            m_Floats = new List<FloatProperty>(source.m_Floats ?? new List<FloatProperty>());
            m_Colors = new List<ColorProperty>(source.m_Colors ?? new List<ColorProperty>());
            m_Vectors = new List<VectorProperty>(source.m_Vectors ?? new List<VectorProperty>());
            m_Textures = new List<TextureProperty>(source.m_Textures ?? new List<TextureProperty>());
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public bool HasProperty(string name)
        {
            // Only properties set on this material count; Unity's HasProperty is true for every
            // property its shader declares, set or not.
            return Index(m_Floats, p => p.name == name) >= 0 || Index(m_Colors, p => p.name == name) >= 0
                || Index(m_Vectors, p => p.name == name) >= 0 || Index(m_Textures, p => p.name == name) >= 0;
        }

        private static int Index<T>(List<T> list, Predicate<T> match)
        {
            return list == null ? -1 : list.FindIndex(match);
        }

        private static void Set<T>(ref List<T> list, Predicate<T> match, T value)
        {
            if (list == null) list = new List<T>();
            int i = list.FindIndex(match);
            if (i >= 0) list[i] = value; else list.Add(value);
        }

        public void SetFloat(string name, float value) { Set(ref m_Floats, p => p.name == name, new FloatProperty { name = name, value = value }); }
        public float GetFloat(string name) { int i = Index(m_Floats, p => p.name == name); return i < 0 ? 0f : m_Floats[i].value; }
        public void SetColor(string name, Color value) { Set(ref m_Colors, p => p.name == name, new ColorProperty { name = name, value = value }); }
        public void SetVector(string name, Vector4 value) { Set(ref m_Vectors, p => p.name == name, new VectorProperty { name = name, value = value }); }
        public void SetTexture(string name, Texture value) { Set(ref m_Textures, p => p.name == name, new TextureProperty { name = name, value = value }); }
    }

    public enum TextureWrapMode { Repeat = 0 }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>Pixels are held in memory; blank art reads back as solid white (so alpha tests on it pass).</summary>
    public class Texture2D : Texture
    {
        private Color[] m_Pixels; // not serialized data, but Instantiate copies it (engine fields)

        public Texture2D() { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

        private Color[] Pixels
        {
            get
            {
                int n = Math.Max(0, m_Width * m_Height);
                if (m_Pixels == null || m_Pixels.Length != n)
                {
                    m_Pixels = new Color[n];
                    for (int i = 0; i < n; i++) m_Pixels[i] = Color.white;
                }
                return m_Pixels;
            }
        }

        private int Index(int x, int y)
        {
            // Unity clamps (or repeats) out-of-range coordinates.
            if (m_Width <= 0 || m_Height <= 0) return -1;
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            else
            {
                x = Mathf.Clamp(x, 0, m_Width - 1);
                y = Mathf.Clamp(y, 0, m_Height - 1);
            }
            return x + y * m_Width;
        }

        public Color GetPixel(int x, int y)
        {
            int i = Index(x, y);
            return i < 0 ? Color.clear : Pixels[i];
        }

        public void SetPixel(int x, int y, Color color)
        {
            int i = Index(x, y);
            if (i >= 0) Pixels[i] = color;
        }

        /// <summary>Reads from the active render target: headless, nothing is rendered, so the area reads back clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < m_Width && destY + y < m_Height) SetPixel(destX + x, destY + y, Color.clear);
        }

        /// <summary>The pixels as a PNG file (8-bit RGBA, rows stored top first as PNG wants).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new System.IO.MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = GetPixel(x, y);
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var z = new System.IO.MemoryStream();
            using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zs);
            }
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)m_Width);
            WriteBE(ihdr, 4, (uint)m_Height);
            ihdr[8] = 8; ihdr[9] = 6; // 8 bits, RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteBE(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        private static void Chunk(System.IO.Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            WriteBE(tail, 0, ~crc);
            s.Write(tail, 0, 4);
        }

        /// <summary>
        /// Does nothing, because the pixels live only in memory here; Unity's Apply uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture() { }
    }

    public class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector4 m_Border;

        [NonSerialized] private Texture2D m_Blank;

        /// <summary>The sprite's texture; a blank sprite (no texture given) has a blank texture of its rect's size.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture != null) return m_Texture;
                return m_Blank ?? (m_Blank = new Texture2D(Math.Max(1, (int)m_Rect.width), Math.Max(1, (int)m_Rect.height)));
            }
        }
        public Rect rect { get { return m_Rect; } }
        /// <summary>
        /// Always the same as rect here; in Unity textureRect can differ from rect when the sprite
        /// is packed into an atlas.
        /// </summary>
        public Rect textureRect { get { return m_Rect; } }
        public Vector4 border { get { return m_Border; } }
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
    }

    public class Mesh : Object
    {
        [SerializeField] private Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] private int[] m_Triangles = new int[0];
        [SerializeField] private Vector2[] m_Uv = new Vector2[0];
        [SerializeField] private Vector3[] m_Normals = new Vector3[0];

        public Mesh() { }

        // Unity hands out copies of the arrays.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        /// <summary>
        /// Unity rejects triangle indices beyond the vertex count and logs an error; this setter
        /// stores any array as given.
        /// </summary>
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])(value ?? new int[0]).Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }

        /// <summary>Area-weighted face normals summed per vertex, then normalized.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>
        /// Does nothing, and the mesh keeps no bounds; Unity recomputes the bounding box from the
        /// vertices.
        /// </summary>
        public void RecalculateBounds()
        {
        }
    }
}
