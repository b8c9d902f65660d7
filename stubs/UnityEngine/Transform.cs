// Stand-in for the engine's Transform: a parent/child hierarchy with local position, rotation and scale composed into world space.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return par == null ? lp : par.TransformPoint(lp); }
            set { lp = par == null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par == null ? lr : par.rotation * lr; }
            set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return par == null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((par == null ? p : par.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        // Moves along the object's own axes.
        public void Translate(Vector3 v) { position += rotation * v; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        // Setting the parent keeps the world pose, as the engine's `parent =` does.
        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == (object)par) return;
            for (Transform t = p; t != null; t = t.par)
                if (t == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor (" + name + ")"); return; }
            Vector3 wp = position, wsc = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            if (par != null) par.kids.Remove(this);
            par = p;
            if (p != null) p.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if (p != null) { Vector3 s = p.lossyScale; ls = new Vector3(Div(wsc.x, s.x), Div(wsc.y, s.y), Div(wsc.z, s.z)); }
                else ls = wsc;
            }
            if (was != go.activeInHierarchy) Engine.RefreshTree(go);
        }

        public Transform root { get { Transform t = this; while (t.par != null) t = t.par; return t; } }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

        // Finds a child by name or "a/b" path; on a placeholder a missing child is made.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform k in t.kids) if (!k.go.dead && k.name == part) { next = k; break; }
                // Unity's Find gives null for a missing child. Here, under an object whose phDepth
                // is not negative, Placeholder.Child makes the child instead.
                if (next == null && t.go.phDepth >= 0) next = Placeholder.Child(t.go, part, false).transform;
                if (next == null) return null;
                t = next;
            }
            return t;
        }
    }
}
