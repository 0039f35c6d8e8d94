// Stands in for Unity's scene-side engine parts: textures (PNG/JPG through StbImageSharp/StbImageWriteSharp), sprites,
// materials, meshes, renderers, colliders, rigidbodies, cameras, lights, audio, canvases, Physics raycasts (they hit
// Player.PointedAt), TextAsset and AssetBundle (a placeholder text format, below). No rendering, physics or sound:
// those members keep their values.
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
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] rgba; // top row first, 4 bytes a pixel
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { w = width; h = height; format = textureFormat; rgba = new byte[Math.Max(0, width * height * 4)]; }
        public bool Reinitialize(int width, int height) { w = width; h = height; rgba = new byte[width * height * 4]; return true; }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public Color GetPixel(int x, int y) { int i = ((h - 1 - y) * w + x) * 4; return new Color32(rgba[i], rgba[i + 1], rgba[i + 2], rgba[i + 3]); }
        public void SetPixel(int x, int y, Color c) { int i = ((h - 1 - y) * w + x) * 4; Color32 p = c; rgba[i] = p.r; rgba[i + 1] = p.g; rgba[i + 2] = p.b; rgba[i + 3] = p.a; }
        public Color[] GetPixels() { var r = new Color[w * h]; for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) r[y * w + x] = GetPixel(x, y); return r; }
        public void SetPixels(Color[] colors) { for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) SetPixel(x, y, colors[y * w + x]); }
        public byte[] GetRawTextureData() => (byte[])rgba.Clone();
    }

    public static class ImageConversion
    {
        /// <summary>Decodes PNG/JPG bytes; the texture takes the image's size. False (texture unchanged) if they are no image.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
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
        public static byte[] EncodeToJPG(this Texture2D tex) => EncodeToJPG(tex, 75);
        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(tex.rgba, tex.w, tex.h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        internal Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public sealed class Shader : Object
    {
        internal Shader() { }
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); keywords = new HashSet<string>(source.keywords); renderQueue = source.renderQueue; }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public int renderQueue { get; set; } = 2000;
        public void SetFloat(string n, float v) => props[n] = v;
        public void SetInt(string n, int v) => props[n] = (float)v;
        public void SetInteger(string n, int v) => props[n] = (float)v;
        public void SetColor(string n, Color v) => props[n] = v;
        public void SetTexture(string n, Texture v) => props[n] = v;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public int GetInt(string n) => (int)GetFloat(n);
        public Color GetColor(string n) => props.TryGetValue(n, out var v) && v is Color c ? c : Color.white;
        public Texture GetTexture(string n) => props.TryGetValue(n, out var v) ? v as Texture : null;
        public bool HasProperty(string n) => true;
        public void EnableKeyword(string k) => keywords.Add(k);
        public void DisableKeyword(string k) => keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => keywords.Contains(k);
        public string[] shaderKeywords => keywords.ToArray();
    }

    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public int subMeshCount { get; set; } = 1;
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] bool instanced;
        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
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
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public PhysicsMaterial sharedMaterial { get; set; }
    }
    public sealed class PhysicsMaterial : Object { }
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }
    public class SphereCollider : Collider { public float radius { get; set; } = 0.5f; public Vector3 center { get; set; } }
    public class CapsuleCollider : Collider { public float radius { get; set; } = 0.5f; public float height { get; set; } = 2f; public Vector3 center { get; set; } }
    public class MeshCollider : Collider { public bool convex { get; set; } public Mesh sharedMesh { get; set; } }
    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public bool isGrounded { get; set; } = true;
        public Vector3 velocity { get; private set; }
        public CollisionFlags Move(Vector3 motion) { transform.position += motion; velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero; return CollisionFlags.None; }
        public bool SimpleMove(Vector3 speed) { Move(speed * Time.deltaTime); return true; }
    }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public RigidbodyConstraints constraints { get; set; }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    /// <summary>Raycasts hit the object the host points at (Player.PointedAt), if it is active and in the layer mask.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1, IgnoreRaycastLayer = 4;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        internal static bool Hit(Vector3 origin, int layerMask, out RaycastHit hit)
        {
            hit = default;
            var go = Player.PointedAt;
            if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) return false;
            var col = go.GetComponent<Collider>();
            var p = col != null ? col.bounds.center : go.transform.position;
            hit = new RaycastHit { collider = col, transform = go.transform, point = p, normal = (origin - p).normalized, distance = Vector3.Distance(origin, p) };
            return true;
        }
        public static bool Raycast(Ray ray) => Hit(ray.origin, DefaultRaycastLayers, out _);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Hit(ray.origin, DefaultRaycastLayers, out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Hit(ray.origin, DefaultRaycastLayers, out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Hit(ray.origin, layerMask, out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Hit(origin, DefaultRaycastLayers, out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Hit(origin, DefaultRaycastLayers, out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Hit(origin, layerMask, out hitInfo);
        public static RaycastHit[] RaycastAll(Ray ray) => Hit(ray.origin, DefaultRaycastLayers, out var h) ? new[] { h } : new RaycastHit[0];
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> enabledCameras = new List<Camera>();
        void OnEnable() => enabledCameras.Add(this);
        void OnDisable() => enabledCameras.Remove(this);
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => enabledCameras.FirstOrDefault(c => Alive(c) && c.CompareTag("MainCamera"));
        public static Camera current => main;
        public static Camera[] allCameras => enabledCameras.Where(Alive).ToArray();
        public static int allCamerasCount => allCameras.Length;
        public int cullingMask { get; set; } = -1;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public float aspect => (float)Screen.width / Screen.height;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, transform.forward);
        public Ray ViewportPointToRay(Vector3 pos) => new Ray(transform.position, transform.forward);
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(Screen.width / 2f, Screen.height / 2f, Vector3.Distance(p, transform.position));
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + transform.forward * p.z;
    }
    public sealed class RenderTexture : Texture { public RenderTexture(int width, int height, int depth) { w = width; h = height; } }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None, Hard, Soft }
    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float colorTemperature { get; set; } = 6570f;
        public bool useColorTemperature { get; set; }
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
    }

    public sealed class AudioClip : Object { public float length { get; set; } public int samples { get; set; } public int channels { get; set; } = 1; public int frequency { get; set; } = 44100; }
    /// <summary>No sound: Play only counts.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        /// <summary>Stand-in only: how many times Play/PlayOneShot was called.</summary>
        public int timesPlayed { get; private set; }
        public void Play() { timesPlayed++; }
        public void PlayOneShot(AudioClip clip) { timesPlayed++; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { timesPlayed++; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }
    public sealed class AudioListener : Behaviour { public static float volume { get; set; } = 1f; }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas { get { var c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public static void ForceUpdateCanvases() { }
    }
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public sealed class CanvasRenderer : Component { public bool cull { get; set; } public void SetAlpha(float a) { } }

    /// <summary>true when rect is the object the host points at.</summary>
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => rect != null && rect.gameObject == Player.PointedAt;
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => RectangleContainsScreenPoint(rect, screenPoint);
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) { localPoint = Vector2.zero; return true; }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(Screen.width / 2f, Screen.height / 2f);
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => (byte[])data.Clone();
        public long dataSize => data.Length;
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
        public static AssetBundle LoadFromMemory(byte[] binary) => Parse(binary, "memory");
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { var r = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) }; r.Finish(); return r; }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { var r = new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) }; r.Finish(); return r; }
        public static AssetBundle[] GetAllLoadedAssetBundles() => loaded.ToArray();

        public string[] GetAllAssetNames() => entries.Select(e => e.path).ToArray();
        public bool Contains(string name) => Entry(name).path != null;
        (string path, string name, string[] mats) Entry(string n)
        {
            n = (n ?? "").ToLowerInvariant();
            return entries.FirstOrDefault(e => e.path == n || e.name.ToLowerInvariant() == n);
        }
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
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
            return type.IsInstanceOfType(o) ? o : null;
        }
        public Object[] LoadAllAssets() => entries.Select(e => LoadAsset(e.path)).ToArray();
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets().OfType<T>().ToArray();
        public AssetBundleRequest LoadAssetAsync(string name) { var r = new AssetBundleRequest { asset = LoadAsset(name) }; r.Finish(); return r; }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { var r = new AssetBundleRequest { asset = LoadAsset<T>(name) }; r.Finish(); return r; }
        /// <summary>true also destroys the objects loaded from it.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (var o in made.Values) Player.DestroyNow(o);
            made.Clear();
            destroyed = true;
        }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in loaded.ToArray()) b.Unload(unloadAllObjects); }
    }
    public sealed class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }
    public sealed class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } public Object[] allAssets => new[] { asset }; }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public abstract class RenderPipelineAsset : Object { }
    public static class GraphicsSettings { public static RenderPipelineAsset renderPipelineAsset => QualitySettings.renderPipeline; public static RenderPipelineAsset defaultRenderPipeline { get; set; } }
}
