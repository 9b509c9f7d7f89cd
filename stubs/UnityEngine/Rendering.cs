// Stand-in for Unity's rendering, audio and animation types: they hold their values and draw or play nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Shader shader { get; set; }
        /// <summary>
        /// The shader text is ignored: a blank Shader is made and the name left empty, whereas
        /// Unity builds the material from the given shader source.
        /// </summary>
        public Material(string contents) { shader = new Shader(); name = ""; }
        public Material(Material source) { shader = source.shader; name = source.name; offsets = new Dictionary<string, Vector2>(source.offsets); }
        /// <summary>
        /// Always reports success and sets no render state, unlike Unity, where false means the
        /// pass should not be drawn.
        /// </summary>
        public bool SetPass(int pass) { return true; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; offsets.TryGetValue(propertyName, out v); return v; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        readonly HashSet<Material> instances = new HashSet<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// True whenever the renderer is enabled on an active object; in Unity it means some camera
        /// actually renders it.
        /// </summary>
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
        public Material sharedMaterial {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; }
        }
        // Reading material gives this renderer its own instance of a material it did not make itself.
        public Material material {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; }
        }
        public Material[] materials {
            get {
                for (int i = 0; i < m_Materials.Length; i++)
                    if (m_Materials[i] != null && !instances.Contains(m_Materials[i])) {
                        m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                        instances.Add(m_Materials[i]);
                    }
                return m_Materials;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public int anisoLevel { get; set; }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }

        // Takes the size from a PNG header, as loading the image would.
        internal void LoadPng(byte[] data) {
            if (data.Length < 24) return;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
        }
    }

    public class WWW : IDisposable
    {
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }

        public WWW(string url) {
            try {
                bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
            } catch (Exception e) {
                error = e.Message;
            }
        }
        public void LoadImageIntoTexture(Texture2D tex) { if (bytes != null) tex.LoadPng(bytes); }
        public void Dispose() { }
    }

    // Records the vertices drawn this frame.
    public sealed class GL
    {
        public const int TRIANGLE_STRIP = 5, QUADS = 7;
        public static readonly List<Vector3> vertices = new List<Vector3>();
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { vertices.Add(new Vector3(x, y, z)); }
        public static void LoadOrtho() { }
        public static void LoadIdentity() { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f;

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main {
            get {
                foreach (GameObject go in Engine.SceneObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy) {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        float HalfHeight { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

        public Vector3 WorldToViewportPoint(Vector3 position) {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight * p.z, w = h * aspect;
            return new Vector3(0.5f + 0.5f * p.x / w, 0.5f + 0.5f * p.y / h, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) {
            float h = HalfHeight * position.z, w = h * aspect;
            Vector3 p = new Vector3((position.x - 0.5f) * 2 * w, (position.y - 0.5f) * 2 * h, position.z);
            return transform.position + transform.rotation * p;
        }
    }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    public sealed class RenderSettings : Object
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static Color ambientLight { get; set; }
        public static float haloStrength { get; set; }
        public static float flareStrength { get; set; }
        public static float flareFadeSpeed { get; set; }
        public static Material skybox { get; set; }
    }

    public sealed class QualitySettings : Object
    {
        public static int vSyncCount { get; set; }
    }

    // Records the triggers set and the states faded to.
    public class Animator : Behaviour
    {
        public readonly List<string> triggers = new List<string>();
        public string state;
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        /// <summary>
        /// Switches the recorded state at once and ignores the duration, where Unity blends between
        /// states over it.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { state = stateName; }
    }

    public class ParticleSystem : Component
    {
        public float time;
        public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; }
    }
}
