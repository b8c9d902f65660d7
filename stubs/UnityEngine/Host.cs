// Stand-in for the engine's own player: Host (boot, frame loop, reset), Placeholder (blank scene and prefab content) and Layout (Resources/layout.json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Host
    {
        public static bool QuitRequested;
        // Every exception the engine caught from game code (callbacks, coroutines, messages), also printed.
        public static readonly List<Exception> Errors = new List<Exception>();
        static bool quitDone, quitPending;
        static List<MethodInfo> resets;

        // Resets everything, then loads the layout's first engine scene.
        public static void Boot()
        {
            Reset();
            foreach (string first in Layout.SceneNames()) { Engine.LoadScene(first); return; }
            Debug.LogError("Layout: no scenes in " + Layout.FilePath);
        }

        public static void Reset()
        {
            foreach (GameObject g in Engine.objects) { g.dead = true; foreach (Component c in g.comps) c.dead = true; }
            try { Holoville.HOTween.HOTween.Reset(); } catch (Exception e) { Debug.LogException(e); }
            if (resets == null)
            {
                resets = new List<MethodInfo>();
                foreach (Type t in typeof(Host).Assembly.GetTypes())
                {
                    if (t.ContainsGenericParameters) continue;
                    MethodInfo m = t.GetMethod("ResetStandIn", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null) resets.Add(m);
                }
                // The engine's own state first, so that later resets may make objects afresh.
                resets.Sort((a, b) => string.CompareOrdinal(Key(a), Key(b)));
            }
            foreach (MethodInfo m in resets) Engine.Call(m, null, null);
            QuitRequested = false; quitDone = false; quitPending = false;
            Errors.Clear();
        }

        static string Key(MethodInfo m) { return (m.DeclaringType == typeof(Engine) ? "0" : "1") + m.DeclaringType.FullName; }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !quitDone; i++) Frame();
        }

        /// <summary>
        /// Assumes a fixed 60 frames per second, so Run(1.5f) steps 90 frames (the small
        /// subtraction keeps float error from adding a frame); a real player's frame count over a
        /// span follows its actual frame rate.
        /// </summary>
        public static void Run(float seconds) { Step((int)Math.Ceiling(seconds * 60.0 - 1e-6)); }

        // Sends OnApplicationPause(paused), as the engine does when the app goes to or comes back from the background.
        public static void Pause(bool paused) { Engine.Broadcast(false, paused); }

        static void Frame()
        {
            Engine.inFrame = true;
            try
            {
                Time.Advance();
                Engine.SceneTick();
                Engine.RunStarts();
                Engine.RunUpdates(false);
                Engine.RunInvokes();
                Engine.RunCoroutines(false);
                try { Holoville.HOTween.HOTween.Step(Time.deltaTime); } catch (Exception e) { Debug.LogException(e); }
                Engine.RunUpdates(true);
                Engine.RunCoroutines(true);
                Engine.RunDestroys();
                Engine.Compact();
            }
            finally
            {
                Engine.inFrame = false;
                Input.EndFrame();
            }
            if (quitPending) DoQuit();
        }

        // Application.Quit: the app ends at the end of the frame; OnApplicationQuit goes to every active behaviour.
        internal static void Quit()
        {
            QuitRequested = true;
            // Unlike Unity, whose Application.Quit is ignored in the editor, this always ends the
            // app; called during a frame, it waits until the frame's end to send
            // OnApplicationQuit.
            if (Engine.inFrame) quitPending = true; else DoQuit();
        }

        static void DoQuit()
        {
            if (quitDone) return;
            quitDone = true; quitPending = false;
            Engine.Broadcast(true, false);
        }
    }

    public static class Placeholder
    {
        const int MaxDepth = 6;
        const BindingFlags Own = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // A root object carrying the component, its null serialized fields filled, then Awake/OnEnable.
        public static GameObject Create(Type rootComponent, string name)
        {
            GameObject g = new GameObject(name);
            g.phDepth = 0;
            if (rootComponent != null) g.AddComponent(rootComponent);
            return g;
        }

        internal static GameObject Child(GameObject parent, string name, bool capped)
        {
            if (capped && parent.phDepth >= MaxDepth) return null;
            GameObject g = new GameObject(name);
            g.phDepth = parent.phDepth + 1;
            g.transform.SetParent(parent.transform, false);
            return g;
        }

        // Fills what the missing prefab would have held: engine objects as child placeholders (a collider on the
        // object itself), strings empty, arrays and lists with the layout's length, serializable classes new.
        internal static void Fill(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Own))
                {
                    if (!Engine.Serialized(f) || f.IsDefined(typeof(HideInInspector), true)) continue;
                    object v = f.GetValue(c);
                    if (v is Object ? (Object)v != null : v != null) continue;
                    v = Make(f.FieldType, f.Name, c, false, 0);
                    if (v != null) f.SetValue(c, v);
                }
        }

        static object Make(Type ft, string name, Component owner, bool element, int nest)
        {
            if (ft == typeof(string)) return "";
            bool list = ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>);
            if ((ft.IsArray && ft.GetArrayRank() == 1) || list)
            {
                Type et = list ? ft.GetGenericArguments()[0] : ft.GetElementType();
                int n = Layout.ArrayLength(owner.GetType(), name);
                IList a = list ? (IList)Activator.CreateInstance(ft) : Array.CreateInstance(et, n);
                for (int i = 0; i < n; i++)
                {
                    object e = Make(et, name + i, owner, true, nest + 1);
                    if (list) a.Add(e ?? (et.IsValueType ? Activator.CreateInstance(et) : null));
                    else if (e != null) a[i] = e;
                }
                return a;
            }
            // Unlike Unity, which leaves an unassigned object reference field null, this fills it
            // with something: a new child placeholder, a collider on the owner itself, the main
            // camera, or a fresh asset.
            if (typeof(Object).IsAssignableFrom(ft)) return MakeObject(ft, name, owner, element);
            if (ft.IsClass && !ft.IsAbstract && ft.Assembly == typeof(Placeholder).Assembly && nest < 4
                && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
            {
                object o = Activator.CreateInstance(ft);
                foreach (FieldInfo f in ft.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (Engine.Serialized(f) && f.GetValue(o) == null)
                    {
                        object v = Make(f.FieldType, f.Name, owner, false, nest + 1);
                        if (v != null) f.SetValue(o, v);
                    }
                return o;
            }
            return null;
        }

        static bool IsCamera(Type t)
        {
            if (typeof(Camera).IsAssignableFrom(t)) return true;
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 == typeof(Camera)) return true;
            return false;
        }

        static object MakeObject(Type ft, string name, Component owner, bool element)
        {
            GameObject g;
            if (ft == typeof(GameObject))
            {
                Layout.Spec spec = Layout.Object(owner.GetType(), name);
                // A field that holds one of the engine scene's root objects.
                if (spec != null && spec.root != null) return Engine.objects.Find(o => !o.dead && o.transform.parent == null && o.name == spec.root);
                g = Child(owner.gameObject, name, true);
                if (g != null && spec != null) spec.Apply(g);
                return g;
            }
            if (ft == typeof(Transform)) { g = Child(owner.gameObject, name, true); return g == null ? null : g.transform; }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (!element && typeof(Collider).IsAssignableFrom(ft))
                    return owner.gameObject.Find(ft, false) ?? owner.gameObject.AddComponent(ft);
                // A camera field (Camera, or a kit camera that requires one) is the scene's camera when there is one:
                // a child camera at the handler's place would see the screen from the wrong spot.
                if (!element && IsCamera(ft) && Camera.main != null)
                {
                    Component mc = Camera.main.gameObject.Find(ft, false);
                    if (mc != null) return mc.gameObject == owner.gameObject ? null : mc;
                }
                if (Engine.Concrete(ft) == null) return null;
                g = Child(owner.gameObject, name, true);
                return g == null ? null : g.AddComponent(ft);
            }
            Object o = null;
            if (ft.IsAssignableFrom(typeof(Texture2D))) o = new Texture2D(1, 1);
            else if (ft == typeof(Material)) o = new Material((Shader)null);
            else if (!ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(ft);
            if (o != null) o.name = name;
            return o;
        }
    }

    public static class Layout
    {
        // An engine scene's root object: its name and components, placed and tagged as a field's object is.
        internal sealed class Root : Spec { public string name = "GameObject"; public List<string> components = new List<string>(); }
        static readonly JsonSerializerOptions Fields = new JsonSerializerOptions { IncludeFields = true };

        static JsonDocument doc;
        internal static void ResetStandIn() { doc = null; }
        internal static string FilePath { get { return Path.Combine(AppContext.BaseDirectory, "Resources", "layout.json"); } }

        static JsonElement Top
        {
            get
            {
                if (doc == null)
                {
                    string text = "{}";
                    if (File.Exists(FilePath)) text = File.ReadAllText(FilePath);
                    else Debug.LogError("Layout: missing " + FilePath);
                    doc = JsonDocument.Parse(text, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
                }
                return doc.RootElement;
            }
        }

        static bool Section(string name, out JsonElement s)
        {
            return Top.TryGetProperty(name, out s) && s.ValueKind == JsonValueKind.Object;
        }

        static int Lookup(string section, Type owner, string field)
        {
            JsonElement s, v;
            if (!Section(section, out s)) return 0;
            for (Type t = owner; t != null; t = t.BaseType)
                if (s.TryGetProperty(t.Name + "." + field, out v) && v.ValueKind == JsonValueKind.Number) return v.GetInt32();
            return 0;
        }

        public static int ArrayLength(Type owner, string field) { return Lookup("arrays", owner, field); }
        public static int PageSlots(Type owner, string field) { return Lookup("pages", owner, field); }

        // What the prefab holds in a plain object field ("objects" section): one of the scene's root objects, or the
        // child switched off, placed, tagged, with a box collider of that size.
        internal class Spec
        {
            public string root, tag;
            public bool inactive;
            public float[] position, collider;

            internal void Apply(GameObject g)
            {
                if (inactive) g.SetActive(false);
                if (position != null) g.transform.localPosition = new Vector3(position[0], position[1], position[2]);
                if (tag != null) g.tag = tag;
                if (collider != null) g.AddComponent<BoxCollider>().size = new Vector3(collider[0], collider[1], collider[2]);
            }
        }

        internal static Spec Object(Type owner, string field)
        {
            JsonElement s, v;
            if (!Section("objects", out s)) return null;
            for (Type t = owner; t != null; t = t.BaseType)
                if (s.TryGetProperty(t.Name + "." + field, out v))
                    return JsonSerializer.Deserialize<Spec>(v.GetRawText(), Fields);
            return null;
        }

        public static IEnumerable<string> SceneNames()
        {
            List<string> r = new List<string>();
            JsonElement s;
            if (Section("scenes", out s)) foreach (JsonProperty p in s.EnumerateObject()) r.Add(p.Name);
            return r;
        }

        internal static List<Root> Scene(string name)
        {
            JsonElement s, sc;
            if (!Section("scenes", out s) || !s.TryGetProperty(name, out sc) || sc.ValueKind != JsonValueKind.Array) return null;
            return JsonSerializer.Deserialize<List<Root>>(sc.GetRawText(), Fields);
        }
    }
}
