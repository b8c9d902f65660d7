// Stand-in for the engine's camera, renderers, materials, textures, text meshes, particles, colliders and raycasts (orthographic 2D view).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 12.8f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
        // The camera fills the screen.
        public float aspect { get { return Screen.width / (float)Screen.height; } }

        // The enabled camera tagged MainCamera, else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject g in Engine.objects)
                    if (!g.dead && g.activeInHierarchy)
                        foreach (Component c in g.comps)
                            if (c is Camera && ((Camera)c).en && !c.dead)
                            {
                                if (g.CompareTag("MainCamera")) return (Camera)c;
                                if (first == null) first = (Camera)c;
                            }
                // Unity's Camera.main gives null when no enabled camera is tagged MainCamera. This
                // stub falls back to the first enabled camera it finds.
                return first;
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize;
            // The projection here is always orthographic, even when orthographic is set to false,
            // where Unity would project through the perspective frustum.
            Vector3 local = new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float h = orthographicSize;
            return new Vector3((l.x / (h * aspect) + 1) / 2, (l.y / h + 1) / 2, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }
        public Vector3 WorldToScreenPoint(Vector3 w) { Vector3 v = WorldToViewportPoint(w); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
        }
    }

    public class Shader : Object { }

    public class Texture : Object
    {
        internal int w = 1, h = 1;
        public int width { get { return w; } set { w = value; } }
        public int height { get { return h; } set { h = value; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { w = width; h = height; }
    }

    // Holds what is set on it; a missing texture reads as a blank 1 x 1 one.
    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; color = Color.white; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, object> p in source.props) props[p.Key] = p.Value;
        }
        T Get<T>(string key, T def) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : def; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : Color.clear); }
        public void SetColor(string name, Color c) { props[name] = c; }
        public Texture GetTexture(string name)
        {
            Texture t = Get<Texture>(name, null);
            // Unity's GetTexture returns null for a texture that was never set. This stub instead
            // stores and returns a new 1 x 1 texture.
            if (t == null) { t = new Texture2D(1, 1); props[name] = t; }
            return t;
        }
        public void SetTexture(string name, Texture t) { props[name] = t; }
        public void SetTextureOffset(string name, Vector2 v) { props[name + ".offset"] = v; }
    }

    public class Renderer : Component
    {
        Material mat;
        int owner;           // id of the renderer whose own copy `mat` is
        public bool enabled = true;
        // The drawn quad in local space: a unit quad unless something (a sprite) sets it.
        public Bounds localBounds = new Bounds(Vector3.zero, new Vector3(1, 1, 0));

        public Material sharedMaterial
        {
            // A renderer with no material gets a fresh one here, whereas in Unity sharedMaterial
            // reads as null.
            get { if (mat == null) { mat = new Material((Shader)null); owner = id; } return mat; }
            set { mat = value; owner = 0; }
        }
        // As in the engine, reading .material gives this renderer its own copy.
        public Material material
        {
            get { Material m = sharedMaterial; if (owner != id) { mat = new Material(m); owner = id; } return mat; }
            set { mat = value; owner = id; }
        }

        // World bounds: the local quad through the transform (scaled by the lossy scale about the position).
        public Bounds bounds { get { return WorldBounds(transform, localBounds); } }

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 mn = local.min, mx = local.max;
            Bounds b = new Bounds(t.TransformPoint(mn), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer { }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
        /// <summary>
        /// An empty body: unlike Unity's Play, this starts no emission.
        /// </summary>
        public void Play() { }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual Bounds Local { get { return new Bounds(Vector3.zero, Vector3.zero); } }

        // Hit test in the collider's local space; distance along the (normalized) world ray.
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            Vector3 s = transform.lossyScale;
            if (Math.Abs(s.x) < 1e-6f || Math.Abs(s.y) < 1e-6f || Math.Abs(s.z) < 1e-6f) return false;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Bounds b = Local;
            Vector3 mn = b.min, mx = b.max;
            double t0 = double.NegativeInfinity, t1 = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9)
                {
                    if (o[i] < mn[i] - 1e-5f || o[i] > mx[i] + 1e-5f) return false;
                    continue;
                }
                double a = (mn[i] - o[i]) / (double)d[i], c = (mx[i] - o[i]) / (double)d[i];
                if (a > c) { double x = a; a = c; c = x; }
                t0 = Math.Max(t0, a); t1 = Math.Min(t1, c);
                if (t0 > t1 + 1e-6) return false;
            }
            if (t0 < 0 || t0 > maxDistance) return false;
            hit.collider = this;
            hit.distance = (float)t0;
            hit.point = ray.GetPoint((float)t0);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds Local { get { return new Bounds(center, size); } }
        // Added to an object that draws, the box takes the drawn bounds, as the engine's does.
        internal void FitRenderer()
        {
            Renderer r = gameObject.Find(typeof(Renderer), false) as Renderer;
            if (r != null) { center = r.localBounds.center; size = r.localBounds.size; }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        // Enabled box colliders of active objects, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = -5)
        {
            // layerMask is ignored, so every collider is tested. Unity skips colliders outside the
            // mask's layers.
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject g in Engine.objects.ToArray())
            {
                if (g.dead || !g.activeInHierarchy) continue;
                foreach (Component c in g.comps)
                {
                    Collider col = c as Collider;
                    RaycastHit h;
                    if (col != null && col.enabled && !col.dead && col.Raycast(ray, out h, maxDistance)) hits.Add(h);
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
