// Stand-in of the engine's rendering types (Camera, Renderer and its kinds, Material, Sprite, Font,
// Bounds, Gradient, RenderTexture, GL, Gizmos, QualitySettings, GUIText, TextMesh): not the engine.
// Plain holders of what the game sets; nothing is drawn. A Camera is orthographic: it converts
// between screen, viewport and world points from its orthographic size, the screen (or its target
// texture) and its transform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A Camera's screen conversions go through its viewport ones: world to viewport undoes the
    /// transform and divides by twice the orthographic size (times the aspect for x), and pixelRect
    /// then scales viewport points to pixels, following a target texture when one is set. A
    /// sprite's bounds come from its rect, pixels per unit and pivot, and a SpriteRenderer scales
    /// and places them by its transform. Reading a Renderer's material copies the shared one once;
    /// later reads give that same copy until a material is assigned again.
    /// </summary>
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] RenderTexture m_TargetTexture;
        bool customProjection;
        Matrix4x4 projection;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get { return Object.Live<Camera>().FirstOrDefault(c => c && c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
        }

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        public Rect pixelRect
        {
            get { return m_TargetTexture != null ? new Rect(0f, 0f, m_TargetTexture.width, m_TargetTexture.height) : new Rect(0f, 0f, Screen.width, Screen.height); }
        }

        float aspect { get { Rect r = pixelRect; return r.height == 0f ? 1f : r.width / r.height; } }

        // The orthographic projection of the size and aspect (near 0.3, far 1000), unless one was set.
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection) return projection;
                const float near = 0.3f, far = 1000f;
                Matrix4x4 m = new Matrix4x4();
                m.m00 = 1f / (m_OrthographicSize * aspect);
                m.m11 = 1f / m_OrthographicSize;
                m.m22 = -2f / (far - near);
                m.m23 = -(far + near) / (far - near);
                m.m33 = 1f;
                return m;
            }
            set { projection = value; customProjection = true; }
        }

        public void ResetProjectionMatrix() { customProjection = false; }

        /// <summary>
        /// This stub keeps no world-to-camera matrix, so there is nothing to reset; the engine's
        /// call makes that matrix follow the transform again.
        /// </summary>
        public void ResetWorldToCameraMatrix() { }

        // Nothing is drawn.
        public void Render() { }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2f * m_OrthographicSize * aspect) + 0.5f, local.y / (2f * m_OrthographicSize) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * m_OrthographicSize * aspect, (position.y - 0.5f) * 2f * m_OrthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z));
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        bool materialIsInstance;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; materialIsInstance = false; } }

        // As in the engine, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (m_Material != null && !materialIsInstance)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    materialIsInstance = true;
                }
                return m_Material;
            }
            set { m_Material = value; materialIsInstance = false; }
        }

        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        // The world-space box of what the renderer shows: here a point at its position.
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        public Color color { get { return m_Color; } set { m_Color = value; } }

        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }

        // The sprite's box, scaled and placed by the transform.
        internal override Bounds WorldBounds()
        {
            if (m_Sprite == null) return base.WorldBounds();
            Bounds local = m_Sprite.bounds;
            Vector3 scale = transform.lossyScale;
            Vector3 size = new Vector3(Math.Abs(local.size.x * scale.x), Math.Abs(local.size.y * scale.y), Math.Abs(local.size.z * scale.z));
            return new Bounds(transform.TransformPoint(local.center), size);
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        [SerializeField] Gradient m_ColorGradient = new Gradient();
        [SerializeField] float m_StartWidth = 1f;

        public Gradient colorGradient { get { return m_ColorGradient; } set { m_ColorGradient = value; } }

        public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }

        // There are no trail points to remove: nothing is drawn.
        public void Clear() { }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class ParticleSystemRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        Material() { }

        public Material(Material source)
        {
            name = source.name;
            foreach (var c in source.colors) colors[c.Key] = c.Value;
        }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name)
        {
            Color c;
            return colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }
    }

    // A sprite is a rect of a texture; its bounds are that rect in world units (pixelsPerUnit) about its pivot.
    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// Here pivot is the normalized value given to Create, and bounds reads it that way,
        /// whereas the engine's Sprite.pivot is in pixels of the rect.
        /// </summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException("texture");
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public sealed class Font : Object { }

    public struct GradientColorKey
    {
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }

        public Color color;
        public float time;
    }

    public struct GradientAlphaKey
    {
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }

        public float alpha;
        public float time;
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])m_ColorKeys.Clone(); } set { m_ColorKeys = (GradientColorKey[])value.Clone(); } }

        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); } set { m_AlphaKeys = (GradientAlphaKey[])value.Clone(); } }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0 }

    // A render target; nothing is drawn into it.
    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth and format are dropped here, unlike the engine, which keeps them; Create
        /// allocates nothing and gives true.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        public bool Create() { return true; }
    }

    public static class GL
    {
        public static bool invertCulling { get; set; }
    }

    // Editor drawing aids: nothing is drawn.
    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }

        public static void DrawGUITexture(Rect screenRect, Texture texture) { }
    }

    // The engine's six default quality levels (0 lowest .. 5 highest); the player starts at the highest.
    public sealed class QualitySettings
    {
        const int levels = 6;
        static int level = levels - 1;

        public static int GetQualityLevel() { return level; }

        public static void IncreaseLevel() { if (level < levels - 1) level++; }

        public static void DecreaseLevel() { if (level > 0) level--; }
    }

    public sealed class GUIText : Behaviour
    {
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value; } }
    }
}
