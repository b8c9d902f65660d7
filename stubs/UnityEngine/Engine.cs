// Stand-in for the engine's player loop: object registry, lifecycle messages found by reflection, coroutines, Invoke, Destroy, Instantiate and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal sealed class Life { public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, Quit, Pause; }
        internal sealed class Inv { public MonoBehaviour owner; public string method; public double at; }

        internal static int nextId, stamp;
        internal static bool inFrame;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Inv> invokes = new List<Inv>();
        internal static List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        internal static AsyncOperation pending;
        static string pendingName;
        static readonly Dictionary<Type, Life> lives = new Dictionary<Type, Life>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<Type, Type> concretes = new Dictionary<Type, Type>();
        static Dictionary<string, Type> typesByName;

        internal static void ResetStandIn()
        {
            nextId = 0; stamp = 0; inFrame = false;
            objects = new List<GameObject>(); behaviours = new List<MonoBehaviour>(); startQueue = new List<MonoBehaviour>();
            coroutines = new List<Coroutine>(); invokes = new List<Inv>(); destroyQueue = new List<KeyValuePair<Object, double>>();
            pending = null; pendingName = null;
        }

        // ---- reflection ----
        const BindingFlags Own = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static MethodInfo Find(Type t, string name, Type[] args)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Own, null, args, null);
                if (m != null) return m;
            }
            return null;
        }

        internal static Life LifeOf(Type t)
        {
            Life l;
            if (lives.TryGetValue(t, out l)) return l;
            Type[] none = Type.EmptyTypes;
            l = new Life
            {
                Awake = Find(t, "Awake", none), OnEnable = Find(t, "OnEnable", none), Start = Find(t, "Start", none),
                Update = Find(t, "Update", none), LateUpdate = Find(t, "LateUpdate", none), OnDisable = Find(t, "OnDisable", none),
                OnDestroy = Find(t, "OnDestroy", none), Quit = Find(t, "OnApplicationQuit", none),
                Pause = Find(t, "OnApplicationPause", new[] { typeof(bool) })
            };
            lives[t] = l;
            return l;
        }

        // A method with no parameter, or one that takes the value, by name (private too), for messages, Invoke and coroutines.
        internal static MethodInfo Method(Type type, string name, object value)
        {
            string key = type.FullName + "|" + name + "|" + (value == null ? "" : value.GetType().FullName);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                MethodInfo none = null, one = null;
                foreach (MethodInfo m in t.GetMethods(Own))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length == 0) none = m;
                    else if (p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value))) one = m;
                }
                found = value != null ? one ?? none : none ?? one;
            }
            methods[key] = found;
            return found;
        }

        internal static object Call(MethodInfo m, object target, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static Type Concrete(Type t)
        {
            if (t == null || t.IsInterface || t.ContainsGenericParameters || !typeof(Component).IsAssignableFrom(t)) return null;
            if (t == typeof(Collider)) return typeof(BoxCollider);
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (!t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)) return t;
            Type best;
            if (concretes.TryGetValue(t, out best)) return best;
            int bestDepth = int.MaxValue;
            foreach (Type c in typeof(Engine).Assembly.GetTypes())
            {
                if (c.IsAbstract || c.ContainsGenericParameters || !t.IsAssignableFrom(c) || c == t) continue;
                int d = 0;
                for (Type b = c; b != t; b = b.BaseType) d++;
                if (d < bestDepth || (d == bestDepth && string.CompareOrdinal(c.Name, best.Name) < 0)) { best = c; bestDepth = d; }
            }
            concretes[t] = best;
            return best;
        }

        internal static Type TypeNamed(string name)
        {
            if (typesByName == null)
            {
                typesByName = new Dictionary<string, Type>();
                foreach (Type t in typeof(Engine).Assembly.GetTypes())
                {
                    if (t.FullName != null) typesByName[t.FullName] = t;
                    Type old;
                    if (!typesByName.TryGetValue(t.Name, out old) || (old.Namespace != null && (t.Namespace == null || t.Namespace == "UnityEngine")))
                        typesByName[t.Name] = t;
                }
            }
            Type r;
            return typesByName.TryGetValue(name, out r) ? r : null;
        }

        // ---- lifecycle ----
        internal static void RefreshTree(GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour) Refresh((MonoBehaviour)c);
            foreach (Transform k in g.transform.kids.ToArray()) RefreshTree(k.go);
        }

        internal static void Refresh(MonoBehaviour b)
        {
            if (b.dead || b.dying) return;
            Life l = LifeOf(b.GetType());
            bool act = b.go.activeInHierarchy;
            if (act && !b.awoken)
            {
                b.awoken = true;
                Call(l.Awake, b, null);
                if (b.dead || b.dying) return;
                act = b.go.activeInHierarchy;
            }
            if (!act && b.running > 0) StopCoroutines(b, c => true);
            bool want = act && b.en;
            if (want && !b.isOn)
            {
                b.isOn = true;
                if (!b.started && !b.queued) { b.queued = true; startQueue.Add(b); }
                Call(l.OnEnable, b, null);
            }
            else if (!want && b.isOn)
            {
                b.isOn = false;
                Call(l.OnDisable, b, null);
            }
        }

        internal static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] now = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour b in now)
                {
                    b.queued = false;
                    if (b.dead || b.started || !b.isOn) continue;
                    b.started = true;
                    object r = Call(LifeOf(b.GetType()).Start, b, null);
                    if (r is IEnumerator && !b.dead) b.StartCoroutine((IEnumerator)r);
                }
            }
        }

        internal static void RunUpdates(bool late)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.dead || !b.isOn || !b.started) continue;
                Life l = LifeOf(b.GetType());
                Call(late ? l.LateUpdate : l.Update, b, null);
            }
        }

        internal static void Broadcast(bool quit, bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.dead || !b.go.activeInHierarchy) continue;
                Life l = LifeOf(b.GetType());
                if (quit) Call(l.Quit, b, null); else Call(l.Pause, b, new object[] { paused });
            }
        }

        // ---- destroy ----
        internal static void RunDestroys()
        {
            KeyValuePair<Object, double>[] all = destroyQueue.ToArray();
            destroyQueue.RemoveAll(p => p.Value <= Time.scaled + 1e-9 || p.Key.dead);
            foreach (KeyValuePair<Object, double> p in all)
                if (p.Value <= Time.scaled + 1e-9) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.dead || o.dying) return;
            GameObject g = o as GameObject;
            Component one = o as Component;
            if (g != null)
            {
                List<GameObject> tree = new List<GameObject>();
                Gather(g, tree);
                foreach (GameObject x in tree) { x.dying = true; foreach (Component c in x.comps) c.dying = true; }
                foreach (GameObject x in tree) foreach (Component c in x.comps.ToArray()) End(c);
                foreach (GameObject x in tree) { x.dead = true; foreach (Component c in x.comps) c.dead = true; }
                Transform p = g.transform.par;
                if (p != null) p.kids.Remove(g.transform);
            }
            else if (one != null)
            {
                if (one is Transform) { Debug.LogError("Can't destroy Transform component of '" + one.name + "'."); return; }
                one.dying = true;
                End(one);
                one.dead = true;
                one.go.comps.Remove(one);
            }
            else o.dead = true;
        }

        static void Gather(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform k in g.transform.kids) Gather(k.go, into);
        }

        static void End(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null) return;
            Life l = LifeOf(b.GetType());
            if (b.isOn) { b.isOn = false; Call(l.OnDisable, b, null); }
            if (b.awoken) Call(l.OnDestroy, b, null);
            StopCoroutines(b, x => true);
            invokes.RemoveAll(i => i.owner == (object)b);
        }

        internal static void Compact()
        {
            objects.RemoveAll(g => g.dead);
            behaviours.RemoveAll(b => b.dead);
            coroutines.RemoveAll(c => c.done);
        }

        // ---- instantiate ----
        internal static Object Clone(Object src, Transform parent)
        {
            if (src == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject g = src as GameObject ?? (src is Component ? ((Component)src).go : null);
            if (g == null) return src is Material ? new Material((Material)src) : src.ShallowCopy();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> made = new List<Component>();
            GameObject n = CloneTree(g, map, made);
            n.name = g.name + "(Clone)";
            foreach (Component c in made) CopyFields(c, (Component)map[c], map);
            Transform a = g.transform, t = n.transform;
            if (parent != null) { t.par = parent; parent.kids.Add(t); }
            else { t.lp = a.position; t.lr = a.rotation; }
            foreach (Component c in made) if (map[c] is MonoBehaviour) behaviours.Add((MonoBehaviour)map[c]);
            RefreshTree(n);
            return src is GameObject ? n : map[src];
        }

        static GameObject CloneTree(GameObject g, Dictionary<Object, Object> map, List<Component> made)
        {
            GameObject n = new GameObject(g.name);
            n.self = g.self; n.tag = g.tag; n.phDepth = g.phDepth;
            map[g] = n;
            map[g.transform] = n.transform;
            n.transform.lp = g.transform.lp; n.transform.lr = g.transform.lr; n.transform.ls = g.transform.ls;
            foreach (Component c in g.comps)
            {
                if (c is Transform || c.dead) continue;
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.go = n;
                n.comps.Add(d);
                map[c] = d;
                made.Add(c);
            }
            foreach (Transform k in g.transform.kids)
            {
                if (k.go.dead) continue;
                Transform kt = CloneTree(k.go, map, made).transform;
                kt.par = n.transform;
                n.transform.kids.Add(kt);
            }
            return n;
        }

        internal static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        // Serialized fields are copied (the engine's own types copy all their state); references into the copied tree are remapped.
        static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
        {
            for (Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Own))
                    if (t.Namespace == "UnityEngine" ? !f.IsStatic : Serialized(f))
                        f.SetValue(d, Remap(f.GetValue(s), map));
            if (s is Behaviour) ((Behaviour)d).en = ((Behaviour)s).en;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            Object r;
            if (o != null) return map.TryGetValue(o, out r) ? r : o;
            Array a = v as Array;
            if (a != null && a.Rank == 1)
            {
                Array c = (Array)a.Clone();
                for (int i = 0; i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), map), i);
                return c;
            }
            if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in (IList)v) l.Add(Remap(e, map));
                return l;
            }
            // Any other object is shared by reference between original and copy here. Unity's
            // serializer instead makes new instances of [Serializable] classes and drops types it
            // cannot serialize, such as a Dictionary.
            return v;
        }

        // ---- coroutines ----
        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        // A coroutine waiting on this one goes on at once, as in the engine.
                        foreach (Coroutine w in coroutines.ToArray())
                            if (!w.done && w.kind == 3 && w.target == (object)c) Advance(w);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                c.frame = Time.frameCount; c.stamp = stamp; c.target = y; c.kind = 0;
                if (y is WaitForSeconds) { c.kind = 1; c.until = Time.scaled + ((WaitForSeconds)y).seconds; }
                else if (y is WaitForEndOfFrame) c.kind = 2;
                else if (y is Coroutine) { if (((Coroutine)y).done) continue; c.kind = 3; }
                else if (y is AsyncOperation) { if (((AsyncOperation)y).isDone) continue; c.kind = 4; }
                else if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                return;
            }
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            stamp++;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.dead) { Finish(c); continue; }
                bool go;
                switch (c.kind)
                {
                    case 1: go = !endOfFrame && c.frame < Time.frameCount && Time.scaled + 1e-9 >= c.until; break;
                    case 2: go = endOfFrame && c.stamp < stamp; break;
                    case 3: go = !endOfFrame && ((Coroutine)c.target).done; break;
                    case 4: go = !endOfFrame && ((AsyncOperation)c.target).isDone; break;
                    default: go = !endOfFrame && c.frame < Time.frameCount; break;
                }
                if (go) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour b, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.owner == (object)b && which(c)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            c.owner.running--;
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour b, string method, float time)
        {
            invokes.Add(new Inv { owner = b, method = method, at = Time.scaled + time });
        }

        internal static void RunInvokes()
        {
            foreach (Inv i in invokes.ToArray())
            {
                if (i.owner.dead) { invokes.Remove(i); continue; }
                if (i.at > Time.scaled + 1e-9) continue;
                invokes.Remove(i);
                MethodInfo m = Method(i.owner.GetType(), i.method, null);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(m, i.owner, m.GetParameters().Length == 0 ? null : new object[] { null });
            }
        }

        // ---- scenes ----
        internal static AsyncOperation RequestLoad(string name, bool async)
        {
            if (Layout.Scene(name) == null)
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in the layout file.");
                return null;
            }
            pending = new AsyncOperation();
            pendingName = name;
            if (!async) pending.prog = 1f;
            return pending;
        }

        internal static void SceneTick()
        {
            AsyncOperation op = pending;
            if (op == null) return;
            if (op.prog >= 1f) { pending = null; LoadScene(pendingName); op.done = true; }
            else op.prog = Math.Min(op.allowSceneActivation ? 1f : 0.9f, op.prog + 0.25f);
        }

        // Unloads the open scene (objects kept by DontDestroyOnLoad stay) and makes the layout's root objects.
        internal static void LoadScene(string name)
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.dead && g.transform.par == null && !g.keep) DestroyNow(g);
            Compact();
            Application.loadedLevelName = name;
            foreach (Layout.Root e in Layout.Scene(name))
            {
                List<Type> types = new List<Type>();
                foreach (string cn in e.components)
                {
                    Type t = TypeNamed(cn);
                    if (t == null) Debug.LogError("Layout: no component type named '" + cn + "' (scene " + name + ")");
                    else types.Add(t);
                }
                GameObject g = Placeholder.Create(types.Count > 0 ? types[0] : null, e.name);
                e.Apply(g);
                for (int i = 1; i < types.Count; i++) if (g.Find(types[i], false) == null) g.AddComponent(types[i]);
            }
        }
    }
}
