// Stands in for Unity's scene-side engine parts as src/ uses them: textures (PNG/JPG through StbImageSharp, PNG out
// through StbImageWriteSharp), sprites, materials, meshes, renderers, colliders, rigidbodies, cameras, lights, audio,
// canvases, Physics raycasts (they hit Player.PointedAt), TextAsset and AssetBundle (a placeholder text format, below).
// No rendering, physics or sound: those members keep their values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using StbImageSharp;
using StbImageWriteSharp;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Plain data holders that render, simulate and play nothing. Renderer keeps one shared
    /// material array, and the first read of materials or material swaps it for per-renderer
    /// copies. AssetBundle keeps a static list of loaded bundles and refuses a new bundle whose
    /// asset paths match one already loaded. Each bundle caches the GameObject it builds for an
    /// asset path until Unload.
    /// </summary>
    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] rgba; // top row first, 4 bytes a pixel
        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { w = width; h = height; rgba = new byte[Math.Max(0, width * height * 4)]; }
    }

    public static class ImageConversion
    {
        /// <summary>Decodes PNG/JPG bytes; the texture takes the image's size. False (texture unchanged) if they are no image.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            try
            {
                var img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                tex.w = img.Width; tex.h = img.Height; tex.rgba = img.Data;
                return true;
            }
            catch (Exception) { return false; }
        }
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(tex.rgba, tex.w, tex.h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        internal Sprite() { }
        /// <summary>
        /// In this stub, rect and pivot are ignored and the sprite only takes the texture and its
        /// name, unlike Unity, where they set the sprite's area of the texture and its pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture?.name ?? "" };
    }

    public sealed class Shader : Object
    {
        internal Shader() { }
        /// <summary>
        /// In this stub, any name gives a new Shader, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); renderQueue = source.renderQueue; }
        public Shader shader { get; set; }
        public Color color { get => props.TryGetValue("_Color", out var v) ? (Color)v : Color.white; set => props["_Color"] = value; }
        public Texture mainTexture { get => props.TryGetValue("_MainTex", out var v) ? (Texture)v : null; set => props["_MainTex"] = value; }
        public int renderQueue { get; set; } = 2000;
        public void SetFloat(string n, float v) => props[n] = v;
        public void SetInt(string n, int v) => props[n] = (float)v;
        /// <summary>No shader keywords here.</summary>
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
    }

    public sealed class Mesh : Object { }
    public sealed class MeshFilter : Component { public Mesh sharedMesh { get; set; } }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] bool instanced;
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = (Material[])(value ?? new Material[0]).Clone(); instanced = false; } }
        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; } }
        /// <summary>As Unity: first use makes this renderer's own copies ("name (Instance)").</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced) { shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); instanced = true; }
                return (Material[])shared.Clone();
            }
            set { shared = (Material[])(value ?? new Material[0]).Clone(); instanced = true; }
        }
        public Material material { get { var m = materials; return m.Length > 0 ? m[0] : null; } set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; instanced = true; } }
    }
    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }
    public class MeshCollider : Collider { public bool convex { get; set; } }
    public class CharacterController : Collider { public float radius { get; set; } = 0.5f; }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get; internal set; }
    }

    /// <summary>Raycasts hit the object the host points at (Player.PointedAt) when it is active and in the default raycast
    /// layers; the distance is not limited.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        internal static bool Hit(out RaycastHit hit)
        {
            hit = default;
            var go = Player.PointedAt;
            if (go == null || !go.activeInHierarchy || (DefaultRaycastLayers & (1 << go.layer)) == 0) return false;
            hit = new RaycastHit { collider = go.GetComponent<Collider>(), transform = go.transform };
            return true;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Hit(out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Hit(out hitInfo);
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> enabledCameras = new List<Camera>();
        void OnEnable() => enabledCameras.Add(this);
        void OnDisable() => enabledCameras.Remove(this);
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => enabledCameras.FirstOrDefault(c => Alive(c) && c.tag == "MainCamera");
        public int cullingMask { get; set; } = -1;
        public float nearClipPlane { get; set; } = 0.3f;
        /// <summary>A ray from the camera along its forward axis (what it hits is Player.PointedAt).</summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, transform.forward);
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    /// <summary>No sound: Play only counts.</summary>
    public sealed class AudioSource : Behaviour
    {
        /// <summary>Stand-in only: how many times Play was called.</summary>
        public int timesPlayed { get; private set; }
        public void Play() => timesPlayed++;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }
    public sealed class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts { get; set; } = true;
    }
    public sealed class CanvasRenderer : Component { }

    /// <summary>true when rect is the object the host points at.</summary>
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => rect != null && rect.gameObject == Player.PointedAt;
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    /// <summary>
    /// A bundle file here is a placeholder (no Unity art): UTF-8 text,
    ///   line 1:  UNITYSTANDIN-ASSETBUNDLE
    ///   then per asset:  "asset: NAME"  and optionally  "materials: mat1,mat2,..."  (blank lines and "#" comments skipped).
    /// LoadAsset gives a prefab GameObject named NAME with a MeshFilter and a MeshRenderer whose shared materials are
    /// new Materials named as listed. Asset names are reported as "assets/NAME.prefab" in lower case.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        public const string Header = "UNITYSTANDIN-ASSETBUNDLE";
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly List<(string path, string name, string[] mats)> entries = new List<(string, string, string[])>();
        readonly Dictionary<string, Object> made = new Dictionary<string, Object>();
        internal AssetBundle() { }

        static AssetBundle Parse(byte[] data, string source)
        {
            string text;
            try { text = Encoding.UTF8.GetString(data ?? new byte[0]); } catch { text = ""; }
            var lines = text.Replace("\r", "").Split('\n');
            if (lines.Length == 0 || lines[0].Trim() != Header) { Debug.LogError($"Failed to read data for the AssetBundle '{source}'."); return null; }
            var b = new AssetBundle { name = Path.GetFileName(source) };
            foreach (var raw in lines.Skip(1))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int c = line.IndexOf(':'); if (c < 0) continue;
                string key = line.Substring(0, c).Trim().ToLowerInvariant(), val = line.Substring(c + 1).Trim();
                if (key == "asset") b.entries.Add(("assets/" + val.ToLowerInvariant() + ".prefab", val, new string[0]));
                else if (key == "materials" && b.entries.Count > 0)
                {
                    var e = b.entries[^1];
                    b.entries[^1] = (e.path, e.name, val.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray());
                }
            }
            var dup = loaded.FirstOrDefault(o => o.entries.Select(e => e.path).SequenceEqual(b.entries.Select(e => e.path)));
            if (dup != null) { Debug.LogError($"The AssetBundle '{source}' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
            loaded.Add(b);
            return b;
        }
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError($"Unable to open archive file: {path}"); return null; }
            return Parse(File.ReadAllBytes(path), path);
        }

        public string[] GetAllAssetNames() => entries.Select(e => e.path).ToArray();
        (string path, string name, string[] mats) Entry(string n)
        {
            n = (n ?? "").ToLowerInvariant();
            return entries.FirstOrDefault(e => e.path == n || e.name.ToLowerInvariant() == n);
        }
        public Object LoadAsset(string name)
        {
            if (destroyed) return null;
            var e = Entry(name);
            if (e.path == null) return null;
            if (!made.TryGetValue(e.path, out var o) || !Alive(o))
            {
                var go = new GameObject(e.name, true, false);
                go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = e.name };
                go.AddComponent<MeshRenderer>().sharedMaterials = e.mats.Select(m => new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = m }).ToArray();
                made[e.path] = o = go;
            }
            return o;
        }
        internal static void UnloadAll() { foreach (var b in loaded.ToArray()) b.Unload(true); }
        /// <summary>true also destroys the objects loaded from it.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (var o in made.Values) Player.DestroyNow(o);
            made.Clear();
            destroyed = true;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public abstract class RenderPipelineAsset : Object { }
}
