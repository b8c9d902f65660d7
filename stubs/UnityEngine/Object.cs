// Stand-in for the engine's Object, GameObject, Component and Behaviour: components, activation, tags, messages, Destroy and Instantiate.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        internal int id;
        internal bool dead, dying;
        string nm = "";

        public Object() { id = ++Engine.nextId; }

        public string name
        {
            get { Component c = this as Component; return c != null ? c.gameObject.nm : nm; }
            set { Component c = this as Component; if (c != null) c.gameObject.nm = value; else nm = value; }
        }

        public int GetInstanceID() { return id; }

        // A destroyed object compares equal to null, as in the engine.
        static bool IsNull(Object o) { return (object)o == null || o.dead; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o == null ? dead : ReferenceEquals(this, o); }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.scaled + t));
        }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject g = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            if (g != null) g.transform.root.gameObject.keep = true;
        }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null); }
        // The components of that type on active objects, oldest first.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> r = new List<Object>();
            foreach (GameObject g in Engine.objects)
                if (!g.dead && g.activeInHierarchy) r.AddRange(g.comps.FindAll(c => !c.dead && type.IsInstanceOfType(c)));
            return r.ToArray();
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.id = ++Engine.nextId; o.dead = false; return o; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool self = true, keep;
        internal int phDepth = -1;      // >= 0: a placeholder (see Placeholder)
        string tg = "Untagged";
        readonly Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            comps.Add(tr);
            Engine.objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, and null becomes Untagged. The engine throws for a
        /// tag that is not defined in its tag list.
        /// </summary>
        public string tag { get { return tg; } set { tg = value ?? "Untagged"; } }
        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined just gives false here.
        /// The engine reports an error for it.
        /// </summary>
        public bool CompareTag(string t) { return tg == t; }
        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.par) if (!t.go.self || t.go.dead) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (dead || self == value) return;
            self = value;
            Engine.RefreshTree(this);
        }

        public Component AddComponent(Type type)
        {
            if (dead) return null;
            type = Engine.Concrete(type);
            if (type == null || type == typeof(Transform)) return null;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (Find(rc.m_Type0, false) == null) AddComponent(rc.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is BoxCollider) ((BoxCollider)c).FitRenderer();
            if (phDepth >= 0) Placeholder.Fill(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) { Engine.behaviours.Add(b); Engine.Refresh(b); }
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component Find(Type t, bool includeDying)
        {
            foreach (Component c in comps) if (t.IsInstanceOfType(c) && (includeDying || !c.dead)) return c;
            return null;
        }

        // On a placeholder a missing component is supplied, as the missing prefab would have held it.
        public Component GetComponent(Type type)
        {
            // The engine's GetComponent never adds a component. Here it does, but only on a
            // placeholder.
            Component c = Find(type, false);
            if (c == null && phDepth >= 0 && typeof(Component).IsAssignableFrom(type)) c = AddComponent(type);
            return c;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return comps.FindAll(c => c is T && !c.dead).ConvertAll(c => (T)(object)c).ToArray(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> r = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, r, includeInactive);
            return r.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> r, bool inactive)
        {
            foreach (Component c in g.comps) if (c is T) r.Add((T)(object)c);
            foreach (Transform k in g.tr.kids) if (inactive || k.go.self) Collect(k.go, r, inactive);
        }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool got = false;
            if (!dead && activeInHierarchy)
                foreach (Component c in comps.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.dead) continue;
                    MethodInfo m = Engine.Method(c.GetType(), methodName, value);
                    if (m == null) continue;
                    got = true;
                    Engine.Call(m, c, m.GetParameters().Length == 0 ? null : new[] { value });
                }
            if (!got && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled
        {
            get { return en; }
            set
            {
                if (en == value) return;
                en = value;
                if (this is MonoBehaviour && !dead) Engine.Refresh((MonoBehaviour)this);
            }
        }
    }
}
