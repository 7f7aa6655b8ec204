// Part of the Unity engine stand-in: textures, sprites, materials, meshes, renderers, camera (no drawing).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine.Rendering
{
    public enum OpaqueSortMode { Default = 0, FrontToBack = 1, NoDistanceSort = 2 }
}

namespace UnityEngine
{
    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2, CustomAxis = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    // Keeps its pixels (or the PNG bytes it was loaded from); LoadImage reads the size from the PNG header.
    public class Texture2D : Texture
    {
        Color32[] m_pixels;
        byte[] m_png;

        public Texture2D(int width, int height) { this.width = width; this.height = height; m_pixels = new Color32[width * height]; }

        /// <summary>
        /// Only PNG data is accepted here, and it is not decoded: only width and height are read
        /// from the header, so GetPixels32 afterwards gives a blank array. Unity also accepts JPG
        /// and decodes the pixels.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            m_png = data;
            m_pixels = null;
            return true;
        }

        public Color32[] GetPixels32() => m_pixels ?? new Color32[width * height];
        /// <summary>
        /// Empty in this stub; Unity's Apply uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>
        /// After LoadImage this returns the very byte array that was loaded rather than a new
        /// encoding. Unity re-encodes the texture's pixels.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            if (m_png != null) return m_png;
            Color32[] px = GetPixels32();
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--) // PNG rows go top-down, Unity's bottom-up
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 c = px[y * width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] ihdr = new byte[13];
            WriteBE(ihdr, 0, width); WriteBE(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteBE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteBE(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head); s.Write(data);
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in new ArraySegment<byte>(head, 4, 4)) crc = Crc(crc, b);
            foreach (byte b in data) crc = Crc(crc, b);
            byte[] tail = new byte[4];
            WriteBE(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            s.Write(tail);
        }
        static uint Crc(uint c, byte b) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; return c; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public float pixelsPerUnit = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // pivot is given relative (0..1) and kept in pixels, as Unity's Sprite.pivot
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }

        public Bounds bounds => new Bounds((rect.size * 0.5f - pivot) / pixelsPerUnit, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new Shader carrying the name, even for a name no shader has. Unity
        /// returns null when no such shader exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    // Holds the properties set on it.
    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        /// <summary>
        /// color and mainTexture are plain fields kept apart from the SetColor and SetFloat table.
        /// In Unity they read and write the shader's main color and texture properties.
        /// </summary>
        public Color color = Color.white;
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name; foreach (var kv in source.m_props) m_props[kv.Key] = kv.Value; }
        public void SetColor(string prop, Color value) => m_props[prop] = value;
        public void SetFloat(string prop, float value) => m_props[prop] = value;
        public float GetFloat(string prop) => m_props.TryGetValue(prop, out object v) ? (float)v : 0f;
    }

    public class Font : Object
    {
    }

    // Vertex data of a mesh. Getters hand back copies as Unity does; an unset uv channel is empty.
    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        Color[] m_colors = new Color[0];
        int[] m_triangles = new int[0];
        readonly Vector4[][] m_uvs = { new Vector4[0], new Vector4[0], new Vector4[0], new Vector4[0] };
        public Bounds bounds;

        public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set { m_vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
        public Color[] colors { get => (Color[])m_colors.Clone(); set => m_colors = (Color[])(value ?? new Color[0]).Clone(); }
        public int[] triangles
        {
            get => (int[])m_triangles.Clone();
            set
            {
                value = value ?? new int[0];
                foreach (int i in value)
                    if (i < 0 || i >= m_vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                m_triangles = (int[])value.Clone();
            }
        }
        public Vector2[] uv { get => GetUV2(0); set => SetUV(0, value); }
        public Vector2[] uv2 { get => GetUV2(1); set => SetUV(1, value); }
        public Vector2[] uv3 { get => GetUV2(2); set => SetUV(2, value); }
        public Vector2[] uv4 { get => GetUV2(3); set => SetUV(3, value); }

        Vector2[] GetUV2(int ch) => Array.ConvertAll(m_uvs[ch], v => (Vector2)v);
        void SetUV(int ch, Vector2[] v) => m_uvs[ch] = Array.ConvertAll(v ?? new Vector2[0], a => (Vector4)a);

        public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); foreach (Vector4 v in m_uvs[channel]) uvs.Add(v); }
        public void GetUVs(int channel, List<Vector4> uvs) { uvs.Clear(); uvs.AddRange(m_uvs[channel]); }
        public void SetUVs(int channel, List<Vector2> uvs) => SetUV(channel, uvs.ToArray());
        public void SetUVs(int channel, List<Vector4> uvs) => m_uvs[channel] = uvs.ToArray();
        public void SetColors(List<Color> c) => colors = c.ToArray();
        /// <summary>
        /// The submesh index is ignored and the single triangle list is replaced. Unity keeps a
        /// separate triangle list for each submesh.
        /// </summary>
        public void SetTriangles(int[] t, int submesh) => triangles = t;
        public void SetTriangles(List<int> t, int submesh) => triangles = t.ToArray();

        public void Clear()
        {
            m_vertices = new Vector3[0]; m_colors = new Color[0]; m_triangles = new int[0];
            for (int i = 0; i < 4; i++) m_uvs[i] = new Vector4[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (Vector3 v in m_vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>
        /// Gives and sets the shared material itself. Unity's material getter clones the shared
        /// material for this renderer on first use.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }

        // World-space box around the mesh of the MeshFilter beside it.
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                if (f == null || f.mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds lb = f.mesh.bounds;
                Bounds wb = new Bounds(transform.TransformPoint(lb.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    wb.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? lb.max.x : lb.min.x, (i & 2) != 0 ? lb.max.y : lb.min.y, (i & 4) != 0 ? lb.max.z : lb.min.z)));
                return wb;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    // Orthographic projection computed for real (perspective too, about the camera's forward axis).
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_cameras = new List<Camera>();
        public Camera() { s_cameras.Add(this); }

        public static Camera main
        {
            get
            {
                s_cameras.RemoveAll(c => c == null);
                return s_cameras.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
            }
        }

        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float depth;
        public Rendering.OpaqueSortMode opaqueSortMode;
        public TransparencySortMode transparencySortMode;
        float m_aspect = -1f;

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect { get => m_aspect > 0f ? m_aspect : (float)pixelWidth / pixelHeight; set => m_aspect = value; }

        // half extents of the view at distance d
        Vector2 HalfView(float d)
        {
            float h = orthographic ? orthographicSize : d * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector2 half = HalfView(p.z);
            Vector3 local = new Vector3((p.x / pixelWidth * 2f - 1f) * half.x, (p.y / pixelHeight * 2f - 1f) * half.y, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 half = HalfView(local.z);
            return new Vector3((local.x / half.x + 1f) * 0.5f * pixelWidth, (local.y / half.y + 1f) * 0.5f * pixelHeight, local.z);
        }
    }
}
