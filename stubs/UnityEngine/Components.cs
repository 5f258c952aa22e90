// Stand-in for the Unity engine's built-in components and assets: rendering, physics, audio and input keep the values set on them and draw nothing; a raycast meets colliders' bounds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }
    public class Texture : Object { public int width { get; set; } public int height { get; set; } public FilterMode filterMode { get; set; } public TextureWrapMode wrapMode { get; set; } }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }
    public class Texture2D : Texture
    {
        byte[] data = new byte[0];
        Color[] pixels;
        public Texture2D() { }
        public Texture2D(int w, int h) { width = w; height = h; }
        public Texture2D(int w, int h, TextureFormat f, bool mip) { width = w; height = h; format = f; }
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        /// <summary>
        /// Nothing is decoded: the bytes are kept as they are, width and height stay as they were,
        /// and any non-empty array counts as success, whereas Unity decodes PNG or JPG and resizes
        /// the texture to the image.
        /// </summary>
        public bool LoadImage(byte[] bytes) { data = bytes ?? new byte[0]; pixels = null; return data.Length > 0; }
        Color[] Pixels { get { if (pixels == null || pixels.Length != width * height) pixels = new Color[Math.Max(0, width * height)]; return pixels; } }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c; }
        /// <summary>
        /// Outside the texture this gives clear, whereas Unity clamps or repeats the coordinates
        /// according to the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height ? Pixels[y * width + x] : Color.clear; }
        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }
        /// <summary>Nothing is rendered here: the read area becomes clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.clear);
        }
        public void Resize(int w, int h) { width = w; height = h; pixels = null; }
        /// <summary>
        /// Gives back the bytes last passed to LoadImage (empty if none), not an encoding of the
        /// pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return data; }
        public byte[] EncodeToJPG() { return data; }
        public void Apply() { }
        /// <summary>
        /// A new 4×4 texture on every call whose pixels are never filled with white, unlike Unity's
        /// single shared white texture.
        /// </summary>
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
    }
    public class RenderTexture : Texture
    {
        public RenderTexture(int w, int h, int d) : this(w, h, d, RenderTextureFormat.Default) { }
        public RenderTexture(int w, int h, int d, RenderTextureFormat f) { width = w; height = h; depth = d; format = f; }
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool IsCreated() { return created; }
        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
        bool created;
        public static RenderTexture GetTemporary(int w, int h) { return GetTemporary(w, h, 0, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int w, int h, int depthBuffer) { return GetTemporary(w, h, depthBuffer, RenderTextureFormat.Default); }
        /// <summary>
        /// No pool: each call makes a new texture, and ReleaseTemporary only marks it as not
        /// created.
        /// </summary>
        public static RenderTexture GetTemporary(int w, int h, int depthBuffer, RenderTextureFormat f) { var rt = new RenderTexture(w, h, depthBuffer, f); rt.Create(); return rt; }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
        public static bool SupportsStencil(RenderTexture rt) { return rt == null || rt.depth >= 24; }
    }
    /// <summary>
    /// The pivot is ignored, and the sprite keeps only its texture and rect.
    /// </summary>
    public class Sprite : Object { public Texture2D texture { get; set; } public Rect rect { get; set; } public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) { return new Sprite { texture = t, rect = r }; } }
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        /// <summary>One shader object per name, as the engine keeps them.</summary>
        public static Shader Find(string name) { Shader s; lock (shaders) { if (!shaders.TryGetValue(name ?? string.Empty, out s) || !s) shaders[name ?? string.Empty] = s = new Shader { name = name }; } return s; }
        public static int PropertyToID(string name) { return Animator.StringToHash(name); }
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public int maximumLOD { get; set; } = -1;
        public bool isSupported { get { return true; } }
    }
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material() { }
        public Material(Shader s) { shader = s; }
        /// <summary>
        /// Copies only the shader and color; the values set by SetFloat, SetTexture and the like
        /// are not copied, unlike Unity, which copies every property.
        /// </summary>
        public Material(Material m) { shader = m.shader; color = m.color; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; }
        public int renderQueue { get; set; }
        public void SetFloat(string n, float v) { props[n] = v; }
        public float GetFloat(string n) { object v; return props.TryGetValue(n, out v) && v is float ? (float)v : 0f; }
        public void SetColor(string n, Color c) { props[n] = c; }
        public Color GetColor(string n) { object v; return props.TryGetValue(n, out v) && v is Color ? (Color)v : Color.white; }
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public Texture GetTexture(string n) { object v; return props.TryGetValue(n, out v) ? v as Texture : null; }
        public void SetVector(string n, Vector4 v) { props[n] = v; }
        public void SetInt(string n, int v) { props[n] = v; }
        /// <summary>
        /// True only for names set on this material; Unity answers from the properties the shader
        /// declares.
        /// </summary>
        public bool HasProperty(string n) { return props.ContainsKey(n); }
    }
    public class TextAsset : Object { public TextAsset() { text = string.Empty; bytes = new byte[0]; } public TextAsset(string t) { text = t; bytes = System.Text.Encoding.UTF8.GetBytes(t); } public string text { get; private set; } public byte[] bytes { get; private set; } }
    public class AudioClip : Object { public float length { get; set; } public int samples { get; set; } public int frequency { get; set; } = 44100; }
    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get { return clipEvents.ToArray(); } set { clipEvents.Clear(); if (value != null) clipEvents.AddRange(value); } }
        public void AddEvent(AnimationEvent e) { clipEvents.Add(e); }
    }
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Bounds meshBounds;
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = value ?? new Vector3[0]; RecalculateBounds(); } }
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount { get { return verts.Length; } }
        public int subMeshCount { get; set; } = 1;
        public Bounds bounds { get { return meshBounds; } set { meshBounds = value; } }
        public void RecalculateBounds()
        {
            if (verts.Length == 0) { meshBounds = new Bounds(); return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            meshBounds = b;
        }
        public void RecalculateNormals() { }
        public void Clear() { verts = new Vector3[0]; triangles = new int[0]; meshBounds = new Bounds(); }
        protected override Object CloneObject() { var m = (Mesh)base.CloneObject(); m.verts = (Vector3[])verts.Clone(); m.triangles = (int[])triangles.Clone(); return m; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        public Material sharedMaterial { get { return material; } set { material = value; } }
        /// <summary>
        /// Only one material is held: the getter gives an array of it alone, and the setter keeps
        /// only the first entry.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } set { if (value.Length > 0) material = value[0]; } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Means only enabled and active here; in Unity it means that some camera currently sees
        /// the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        /// <summary>
        /// Always a unit box at the object's position, not the bounds of what is drawn.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
        public int realtimeLightmapIndex { get; set; } = -1;
        public Vector4 realtimeLightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>No pose is animated here: the baked mesh is the shared mesh as it is.</summary>
        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null || sharedMesh == null) return;
            mesh.vertices = sharedMesh.vertices;
            mesh.triangles = (int[])sharedMesh.triangles.Clone();
            mesh.subMeshCount = sharedMesh.subMeshCount;
        }
    }
    public class SpriteRenderer : Renderer { public Sprite sprite { get; set; } public Color color { get; set; } = Color.white; public bool flipX { get; set; } }
    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public int positionCount { get { return points.Length; } set { Array.Resize(ref points, Math.Max(0, value)); } }
        public void SetPosition(int i, Vector3 p) { points[i] = p; }
        public Vector3 GetPosition(int i) { return points[i]; }
        public void SetPositions(Vector3[] ps) { Array.Copy(ps, points, Math.Min(ps.Length, points.Length)); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
    }
    public class TrailRenderer : Renderer { public float time { get; set; } public void Clear() { } }
    /// <summary>
    /// mesh and sharedMesh are the same object here; Unity's mesh getter hands out a copy of the
    /// shared mesh on first use.
    /// </summary>
    public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); public Mesh sharedMesh { get { return mesh; } set { mesh = value; } } }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
        public bool Intersects(Bounds b) { var a0 = min; var a1 = max; var b0 = b.min; var b1 = b.max; return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z; }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Contains(Vector3 p) { var a = min; var b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
        public void Encapsulate(Vector3 p) { var a = Vector3.Min(min, p); var b = Vector3.Max(max, p); center = (a + b) * 0.5f; size = b - a; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>World axis-aligned bounds of the shape (its local box turned and scaled by the transform).</summary>
        public Bounds bounds { get { return WorldBounds(); } }
        internal virtual Bounds WorldBounds() { var b = LocalBox(); return WorldBox(b.center, Vector3.Scale(b.size, transform.lossyScale)); }
        /// <summary>As Unity: the Rigidbody on this object or the nearest one above it.</summary>
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.zero); }
        internal Bounds WorldBox(Vector3 localCenter, Vector3 size)
        {
            var r = transform.rotation;
            Vector3 x = r * new Vector3(size.x * 0.5f, 0, 0), y = r * new Vector3(0, size.y * 0.5f, 0), z = r * new Vector3(0, 0, size.z * 0.5f);
            var ext = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return new Bounds(transform.TransformPoint(localCenter), ext * 2f);
        }
    }
    public class BoxCollider : Collider { public Vector3 size { get; set; } = Vector3.one; public Vector3 center { get; set; } internal override Bounds LocalBox() { return new Bounds(center, size); } }
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f; public Vector3 center { get; set; }
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        internal override Bounds WorldBounds() { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius)); }
    }
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f; public float height { get; set; } = 2f; public Vector3 center { get; set; }
        /// <summary>The axis the capsule runs along: 0 X, 1 Y, 2 Z.</summary>
        public int direction { get; set; } = 1;
        internal override Bounds LocalBox() { float d = 2f * radius, h = Mathf.Max(height, d); return new Bounds(center, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d)); }
    }
    public class MeshCollider : Collider { public Mesh sharedMesh { get; set; } internal override Bounds LocalBox() { return sharedMesh != null ? sharedMesh.bounds : base.LocalBox(); } }
    public class Collider2D : Component
    {
        public bool enabled { get; set; } = true; public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        /// <summary>As Unity: the Rigidbody2D on this object or the nearest one above it.</summary>
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal Vector3 WorldCenter { get { return transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)); } }
        internal virtual Vector2 WorldSize { get { return Vector2.zero; } }
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 WorldSize { get { var s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)); } }
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal override Vector2 WorldSize { get { return Vector2.one * (2f * WorldRadius); } }
    }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints { get; set; }
        public bool freezeRotation { get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; } set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        /// <summary>
        /// The whole force is added to velocity at once, and nothing moves the body afterwards;
        /// Unity's default force mode applies force times the time step over mass in each physics
        /// step.
        /// </summary>
        public void AddForce(Vector3 f) { velocity += f / mass; }
        /// <summary>
        /// Moves the body at once; Unity moves a body to this position during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
    }
    public class Rigidbody2D : Component { public Vector2 velocity { get; set; } public bool isKinematic { get; set; } }

    public class AnimationState
    {
        public string name { get; internal set; }
        public float length { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get { return length > 0 ? time / length : 1f; } set { time = value * length; } }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>Plays no animation: each clip keeps its state, a played clip counts as playing for its length and sends its events at their times.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playing;
        float playEnd;
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// Looking up any name creates a state for it, so GetClipCount grows; Unity gives null for
        /// an unknown name.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } };
                return s;
            }
        }
        /// <summary>
        /// Ignores the wrap mode: a looping clip stops counting as playing after one length, unlike
        /// Unity.
        /// </summary>
        public bool isPlaying { get { return playing != null && Time.time < playEnd; } }
        public bool IsPlaying(string name) { return playing == name && isPlaying; }
        public bool Play() { return clip != null && Play(clip.name); }
        /// <summary>
        /// Always returns true, even for a name without a clip, whereas Unity returns false when
        /// there is no clip to play.
        /// </summary>
        public bool Play(string name) { var s = this[name]; playing = name; s.enabled = true; playEnd = Time.time + s.length / Math.Max(0.0001f, Math.Abs(s.speed)); ScheduleEvents(s); return true; }

        // The clip's events are sent to this object at their times while this play of the clip goes on, as Unity sends them.
        void ScheduleEvents(AnimationState s)
        {
            float end = playEnd, speed = Math.Max(0.0001f, Math.Abs(s.speed));
            foreach (var e in s.clip.events)
            {
                var ev = e;
                EngineLoop.After(ev.time / speed, () =>
                {
                    if (!this || playing != s.name || playEnd != end) return;
                    ev.SendTo(gameObject);
                });
            }
        }
        public bool Play(string name, PlayMode mode) { return Play(name); }
        public bool Play(PlayMode mode) { return Play(); }
        /// <summary>
        /// Plays at once rather than after the current clip ends.
        /// </summary>
        public void PlayQueued(string name) { Play(name); }
        public void CrossFade(string name) { Play(name); }
        public void CrossFade(string name, float fade) { Play(name); }
        /// <summary>
        /// Time is not rewound here; Unity's Stop also rewinds the animation.
        /// </summary>
        public void Stop() { playing = null; }
        public void Stop(string name) { if (playing == name) playing = null; }
        public void Rewind() { foreach (var s in states.Values) s.time = 0; }
        public void Rewind(string name) { this[name].time = 0; }
        public void Sample() { }
        public void AddClip(AnimationClip c, string name) { this[name].clip = c; this[name].length = c.length; }
        public AnimationClip GetClip(string name) { return this[name].clip; }
        public int GetClipCount() { return states.Count; }
        public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
    }

    public class AudioListener : Behaviour { public static float volume { get; set; } = 1f; public static bool pause { get; set; } }
    public class AudioSource : Behaviour
    {
        float startedAt = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float time { get; set; }
        public bool isPlaying { get { return startedAt >= 0 && clip != null && (loop || Time.time - startedAt < clip.length); } }
        public void Play() { startedAt = Time.time; }
        public void Play(ulong delay) { Play(); }
        /// <summary>
        /// The delay is ignored, so playing starts at once.
        /// </summary>
        public void PlayDelayed(float d) { Play(); }
        /// <summary>
        /// Plays nothing and leaves isPlaying unchanged.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float v) { }
        public void Stop() { startedAt = -1f; }
        public void Pause() { startedAt = -1f; }
        /// <summary>
        /// Starts again from the beginning rather than resuming where Pause left it.
        /// </summary>
        public void UnPause() { Play(); }
        public static void PlayClipAtPoint(AudioClip c, Vector3 p) { }
    }

    public class Light : Behaviour { public Color color { get; set; } = Color.white; public float intensity { get; set; } = 1f; public float range { get; set; } = 10f; }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    /// <summary>Draws nothing; projects points between world, viewport and screen as a real camera does.</summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        float? fixedAspect;
        public Camera() { cameras.Add(this); }
        /// <summary>
        /// Falls back to any active camera when none is tagged MainCamera; Unity gives null then.
        /// </summary>
        public static Camera main { get { return cameras.FirstOrDefault(c => c && c.gameObject.activeInHierarchy && c.enabled && c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault(c => c && c.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Always the main camera; Unity gives the camera that is rendering at that moment.
        /// </summary>
        public static Camera current { get { return main; } }
        /// <summary>
        /// Includes disabled cameras on active objects, whereas Unity lists only enabled ones.
        /// </summary>
        public static Camera[] allCameras { get { return cameras.Where(c => c && c.gameObject.activeInHierarchy).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }
        public float fieldOfView { get; set; } = 60f;
        [Obsolete("use fieldOfView")] public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public float aspect { get { return fixedAspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); } set { fixedAspect = value; } }
        public void ResetAspect() { fixedAspect = null; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : (int)(rect.width * Screen.width); } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : (int)(rect.height * Screen.height); } }
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public RenderingPath actualRenderingPath { get { return renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath; } }
        public bool stereoEnabled { get { return false; } }
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public Shader replacementShader { get; private set; }
        public void SetReplacementShader(Shader shader, string replacementTag) { replacementShader = shader; }
        public void ResetReplacementShader() { replacementShader = null; }
        public void Render() { }
        /// <summary>Takes the other camera's settings, pose and layer, as Unity's does.</summary>
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; orthographicSize = other.orthographicSize; orthographic = other.orthographic;
            nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth; fixedAspect = other.fixedAspect;
            cullingMask = other.cullingMask; eventMask = other.eventMask; backgroundColor = other.backgroundColor; clearFlags = other.clearFlags;
            rect = other.rect; targetTexture = other.targetTexture; depthTextureMode = other.depthTextureMode; renderingPath = other.renderingPath;
            allowHDR = other.allowHDR; allowMSAA = other.allowMSAA; useOcclusionCulling = other.useOcclusionCulling;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }
        public void RenderWithShader(Shader shader, string replacementTag) { }

        float TanHalfFov { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        Vector3 ToCameraSpace(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 FromCameraSpace(Vector3 local) { return transform.position + transform.rotation * local; }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = ToCameraSpace(p);
            if (orthographic) return new Vector3(0.5f + l.x / (2f * orthographicSize * aspect), 0.5f + l.y / (2f * orthographicSize), l.z);
            float d = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3(0.5f + l.x / (2f * d * TanHalfFov * aspect), 0.5f + l.y / (2f * d * TanHalfFov), l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hx = orthographic ? orthographicSize * aspect : v.z * TanHalfFov * aspect;
            float hy = orthographic ? orthographicSize : v.z * TanHalfFov;
            return FromCameraSpace(new Vector3((v.x - 0.5f) * 2f * hx, (v.y - 0.5f) * 2f * hy, v.z));
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * pixelWidth, r.y + v.y * pixelHeight, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / Math.Max(1, pixelWidth), (p.y - r.y) / Math.Max(1, pixelHeight), p.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            var origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) { return origin + direction * d; }
    }
    public struct RaycastHit { public Vector3 point; public Vector3 normal; public float distance; public Collider collider; public Transform transform { get { return collider != null ? collider.transform : null; } } }
    public static class Physics
    {
        /// <summary>
        /// A mask of -1 includes every layer, even the one Unity's default mask leaves out (Ignore
        /// Raycast).
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, -1); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float max) { return Raycast(ray, out hit, max, -1); }
        /// <summary>The nearest enabled collider of an active object on a layer in the mask whose world bounds the ray enters within max.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float max, int mask)
        {
            hit = new RaycastHit();
            foreach (var c in GameObject.All.ToList().Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0).SelectMany(g => g.components.OfType<Collider>()))
            {
                float d;
                // Tested against the collider's world box, not its shape; triggers are hit, and so
                // is a collider the ray starts inside (at distance 0), which Unity does not
                // detect.
                if (!c.enabled || !Enters(ray, c.bounds, out d) || d > max || (hit.collider != null && d >= hit.distance)) continue;
                // The normal is always left at zero.
                hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
            }
            return hit.collider != null;
        }
        /// <summary>Where the ray enters the box (0 when it starts inside), by the box's three slabs.</summary>
        static bool Enters(Ray ray, Bounds b, out float d)
        {
            float near = 0f, far = float.MaxValue;
            Vector3 lo = b.min, hi = b.max;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], dir = ray.direction[i];
                if (Mathf.Abs(dir) < 1e-8f) { if (o < lo[i] || o > hi[i]) { d = 0f; return false; } continue; }
                float t1 = (lo[i] - o) / dir, t2 = (hi[i] - o) / dir;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            d = near;
            return near <= far;
        }
        /// <summary>
        /// Never reports a hit, unlike Unity, which returns every collider along the ray.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Ray ray, float max, int mask) { return new RaycastHit[0]; }
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1, Mouse2 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public int fingerId; public Vector2 position; public Vector2 deltaPosition; public TouchPhase phase; public int tapCount; }
    /// <summary>No gyroscope here: it keeps its enabled flag and reads at rest.</summary>
    public class Gyroscope
    {
        internal Gyroscope() { }
        public bool enabled { get; set; }
        public float updateInterval { get; set; } = 0.0167f;
        public Quaternion attitude { get { return Quaternion.identity; } }
        public Vector3 rotationRate { get { return Vector3.zero; } }
        public Vector3 rotationRateUnbiased { get { return Vector3.zero; } }
        public Vector3 gravity { get { return new Vector3(0, -1, 0); } }
        public Vector3 userAcceleration { get { return Vector3.zero; } }
    }

    /// <summary>No input device: nothing is pressed unless the start program or a test says so.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        public static bool anyKey { get { return Held.Count > 0; } }
        /// <summary>A key (SetKey) or mouse button (SetMouseButton) gone down this frame.</summary>
        public static bool anyKeyDown { get { return Held.Any(GetKeyDown) || Enumerable.Range(0, 3).Any(GetMouseButtonDown); } }
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static int touchCount { get { return 0; } }
        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; }
        public static Touch GetTouch(int i) { return new Touch(); }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool GetKey(KeyCode k) { return Held.Contains(k); }
        static readonly Dictionary<KeyCode, int> keyChangedFrame = new Dictionary<KeyCode, int>();
        /// <summary>The player's part presses (true) or lets go of a key between frames; the next frame reads it as down.</summary>
        public static void SetKey(KeyCode k, bool held) { if (Held.Contains(k) == held) return; if (held) Held.Add(k); else Held.Remove(k); keyChangedFrame[k] = Time.frameCount + 1; }
        public static bool GetKeyDown(KeyCode k) { int frame; return Held.Contains(k) && keyChangedFrame.TryGetValue(k, out frame) && frame == Time.frameCount; }
        /// <summary>
        /// Always false, even after SetKey has released a key.
        /// </summary>
        public static bool GetKeyUp(KeyCode k) { return false; }
        public static bool GetKey(string k) { return false; }
        public static bool GetKeyDown(string k) { return false; }
        static readonly bool[] mouseHeld = new bool[3];
        static readonly int[] mouseChangedFrame = new int[3];
        /// <summary>The player's part presses (true) or lets go of a mouse button between frames; the next frame reads it as down or up.</summary>
        public static void SetMouseButton(int b, bool held) { if (mouseHeld[b] == held) return; mouseHeld[b] = held; mouseChangedFrame[b] = Time.frameCount + 1; }
        public static bool GetMouseButton(int b) { return mouseHeld[b]; }
        public static bool GetMouseButtonDown(int b) { return mouseHeld[b] && mouseChangedFrame[b] == Time.frameCount; }
        public static bool GetMouseButtonUp(int b) { return !mouseHeld[b] && mouseChangedFrame[b] == Time.frameCount; }
        /// <summary>
        /// No axes or buttons are defined: these are always 0 or false.
        /// </summary>
        public static float GetAxis(string n) { return 0f; }
        public static float GetAxisRaw(string n) { return 0f; }
        public static bool GetButton(string n) { return false; }
        public static bool GetButtonDown(string n) { return false; }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        static readonly Gyroscope theGyro = new Gyroscope();
        public static Gyroscope gyro { get { return theGyro; } }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The machine name, not the hashed identifier Unity derives.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "stand-in"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        /// <summary>
        /// Fixed sizes here, not the device's memory.
        /// </summary>
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Only named in a `using` by the game so far.</summary>
    internal static class NetworkingNamespace { }
}

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumberPad = 4 }

    /// <summary>No on-screen keyboard here: an opened keyboard holds its text until closed (the player types into
    /// the one last opened, <see cref="LastOpened"/>, and closes it).</summary>
    public class TouchScreenKeyboard
    {
        public enum Status { Visible, Done, Canceled, LostFocus }
        public static TouchScreenKeyboard LastOpened { get; private set; }
        public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type) { return LastOpened = new TouchScreenKeyboard { text = text, active = true }; }
        public static bool hideInput { get; set; }
        public static bool isSupported { get { return false; } }
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get { return !active; } }
        public bool wasCanceled { get; set; }
        /// <summary>
        /// Never Canceled, even when wasCanceled is set, unlike Unity.
        /// </summary>
        public Status status { get { return active ? Status.Visible : Status.Done; } }
    }
}
