// Stand-in for the engine's MonoBehaviour, coroutines and yield instructions (WaitForSeconds, WaitForEndOfFrame, Coroutine).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal IEnumerator routine;
        internal string method;
        internal int kind, frame, stamp;   // kind: 0 next frame, 1 seconds, 2 end of frame, 3 other coroutine, 4 async operation
        internal double until;
        internal object target;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, isOn, queued;
        internal int running;

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.Method(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started! (" + name + ")");
                return null;
            }
            return Begin((IEnumerator)Engine.Call(m, this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            // A null routine only logs an error and gives null in this stub, unlike Unity, which
            // throws a NullReferenceException.
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null (" + name + ")"); return null; }
            if (dead || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = this, routine = routine, method = methodName };
            c.stack.Push(routine);
            running++;
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.method == methodName); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
    }
}
