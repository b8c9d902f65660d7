// Stand-in for the HOTween tween library: a small tween engine (Tweener, Sequence) stepped by the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
	public class TweenEvent
	{
		public IHOTweenComponent tween;
		public object[] parms;
	}

	public interface IHOTweenComponent { }

	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		public string id { get; set; }
		internal int loops = 1;
		internal LoopType loopType;
		internal float dur, delay;
		internal double elapsed;
		internal bool started, complete, killed, paused, owned;
		internal int loopsDone;
		internal TweenDelegate.TweenCallback onComplete, onUpdate;
		internal TweenDelegate.TweenCallbackWParms onCompleteW, onUpdateW, onStepCompleteW;
		internal object[] onCompleteParms, onUpdateParms, onStepCompleteParms;

		// The length on a sequence's timeline (a loop without end counts once there).
		internal float Span { get { return delay + dur * Math.Max(loops, 1); } }

		public void Play() { paused = false; }
		public void Kill() { killed = true; HOTween.Remove(this); }

		// Goes to the end (end values, OnComplete); a tween that loops for ever cannot be completed.
		public void Complete()
		{
			if (killed || loops < 0) return;
			Goto(Span);
			if (!owned) Kill();
		}

		// A coroutine can yield on it: it runs until the tween has completed (or was killed).
		public IEnumerator WaitForCompletion()
		{
			while (!complete && !killed) yield return null;
		}

		internal abstract void Startup();
		internal abstract void Render(float pos);

		// Puts the tween at a time of its own timeline (delay included) and fires its callbacks.
		internal void Goto(float time)
		{
			if (time < delay && !started) return;
			float t = Math.Max(0f, time - delay);
			if (!started) { started = true; Startup(); }
			// Only Yoyo reverses direction. Every other loop type replays from the start, so
			// Incremental loops do not add up from one loop to the next here, unlike in HOTween.
			bool yoyo = loopType == LoopType.Yoyo;
			bool final = loops >= 0 && t >= dur * loops;
			int done;
			float pos;
			if (final) { done = loops; pos = yoyo && loops % 2 == 0 ? 0f : dur; }
			else
			{
				done = dur > 0f ? (int)(t / dur) : 0;
				pos = t - done * dur;
				if (yoyo && done % 2 == 1) pos = dur - pos;
				// A step that jumps over a loop's end first shows that end.
				if (done > loopsDone) Render(yoyo && (done - 1) % 2 == 1 ? 0f : dur);
			}
			Render(pos);
			Fire(onUpdate, onUpdateW, onUpdateParms);
			while (loopsDone < done) { loopsDone++; Fire(null, onStepCompleteW, onStepCompleteParms); }
			if (final && !complete) { complete = true; Fire(onComplete, onCompleteW, onCompleteParms); }
		}

		// Back to the start values (a sequence's loop restart).
		internal void Rewind()
		{
			if (!started) return;
			loopsDone = 0; complete = false;
			Render(0f);
		}

		void Fire(TweenDelegate.TweenCallback f, TweenDelegate.TweenCallbackWParms fw, object[] parms)
		{
			if (f != null) f();
			if (fw != null) fw(new TweenEvent { tween = this, parms = parms });
		}
	}

	public class Tweener : ABSTweenComponent
	{
		class PropTween
		{
			public MemberInfo member;
			public Type type;
			public object value;
			public bool relative;
			public ABSTweenPlugin plugin;
			public float[] start, end;
		}

		readonly object tweenTarget;
		readonly List<PropTween> props = new List<PropTween>();
		readonly EaseType ease;
		readonly float amplitude, period;

		public object target { get { return tweenTarget; } }

		internal Tweener(object target, float duration, TweenParms p)
		{
			tweenTarget = target;
			dur = Math.Max(0f, duration);
			p.ApplyTo(this);
			if (loops == 0) loops = 1;
			delay = p.delay; ease = p.ease; amplitude = p.amplitude; period = p.period;
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			foreach (TweenParms.PropData d in p.props)
			{
				Type tt = target.GetType();
				PropertyInfo pi = tt.GetProperty(d.name, flags);
				FieldInfo fi = pi == null ? tt.GetField(d.name, flags) : null;
				if ((pi == null || !pi.CanWrite) && fi == null)
				{
					Debug.LogWarning("HOTween: " + tt.Name + " has no writable field or property " + d.name);
					continue;
				}
				var pt = new PropTween { member = (MemberInfo)pi ?? fi, type = pi != null ? pi.PropertyType : fi.FieldType, value = d.value, relative = d.relative };
				pt.plugin = d.value as ABSTweenPlugin;
				if (pt.plugin == null && pt.type == typeof(Quaternion))
					pt.plugin = new PlugQuaternion(d.value is Quaternion ? ((Quaternion)d.value).eulerAngles : (Vector3)d.value, d.relative);
				props.Add(pt);
			}
		}

		internal bool TargetGone
		{
			get { UnityEngine.Object o = tweenTarget as UnityEngine.Object; return (object)o != null && o == null; }
		}

		internal override void Startup()
		{
			foreach (PropTween p in props)
			{
				p.start = ToArr(Get(p));
				if (p.plugin != null) { p.plugin.Startup(p.start); p.end = p.plugin.End; continue; }
				p.end = ToArr(p.value);
				if (p.relative) for (int k = 0; k < p.end.Length && k < p.start.Length; k++) p.end[k] += p.start[k];
			}
		}

		internal override void Render(float pos)
		{
			if (TargetGone) return;
			float t = dur <= 0f ? 1f : pos / dur;
			foreach (PropTween p in props)
			{
				float[] v;
				if (t >= 1f) v = p.end;
				else if (t <= 0f) v = p.start;
				else
				{
					float e = Ease.Apply(p.plugin != null && p.plugin.ease.HasValue ? p.plugin.ease.Value : ease, t, amplitude, period);
					if (p.plugin != null) v = p.plugin.Evaluate(e);
					else
					{
						v = new float[p.end.Length];
						for (int k = 0; k < v.Length; k++) v[k] = p.start[k] + (p.end[k] - p.start[k]) * e;
					}
				}
				object value = FromArr(p.type, v);
				if (p.member is PropertyInfo) ((PropertyInfo)p.member).SetValue(tweenTarget, value, null);
				else ((FieldInfo)p.member).SetValue(tweenTarget, value);
			}
		}

		object Get(PropTween p)
		{
			return p.member is PropertyInfo ? ((PropertyInfo)p.member).GetValue(tweenTarget, null) : ((FieldInfo)p.member).GetValue(tweenTarget);
		}

		// Values as float components: numbers, Vector2/3, Color, Quaternion (as Euler angles).
		static float[] ToArr(object v)
		{
			if (v is Vector3) { Vector3 a = (Vector3)v; return new float[] { a.x, a.y, a.z }; }
			if (v is Vector2) { Vector2 a = (Vector2)v; return new float[] { a.x, a.y }; }
			if (v is Color) { Color a = (Color)v; return new float[] { a.r, a.g, a.b, a.a }; }
			if (v is Quaternion) return ToArr(((Quaternion)v).eulerAngles);
			return new float[] { Convert.ToSingle(v) };
		}

		static object FromArr(Type t, float[] a)
		{
			if (t == typeof(Vector3)) return new Vector3(a[0], a[1], a[2]);
			if (t == typeof(Vector2)) return new Vector2(a[0], a[1]);
			if (t == typeof(Color)) return new Color(a[0], a[1], a[2], a[3]);
			if (t == typeof(Quaternion)) return Quaternion.Euler(a[0], a[1], a[2]);
			if (t == typeof(float)) return a[0];
			if (t == typeof(double)) return (double)a[0];
			return Convert.ChangeType(Math.Round(a[0]), t);
		}
	}

	public class Sequence : ABSTweenComponent
	{
		class Item { public float time; public ABSTweenComponent c; }
		readonly List<Item> items = new List<Item>();
		float lastPos;

		public Sequence() : this(null) { }
		public Sequence(SequenceParms p)
		{
			if (p != null) p.ApplyTo(this);
			if (loops == 0) loops = 1;
			paused = true;
			HOTween.Add(this);
		}

		// The component leaves HOTween's own list: from now on the sequence drives it.
		public float Insert(float time, IHOTweenComponent component)
		{
			var c = (ABSTweenComponent)component;
			HOTween.Remove(c);
			c.owned = true;
			if (c.loops < 0) c.loops = 1;
			int i = items.Count;
			while (i > 0 && items[i - 1].time > time) i--;
			items.Insert(i, new Item { time = time, c = c });
			dur = Math.Max(dur, time + c.Span);
			return dur;
		}

		public float Append(IHOTweenComponent component) { return Insert(dur, component); }
		public float AppendInterval(float duration) { dur += duration; return dur; }

		internal bool Contains(Func<ABSTweenComponent, bool> match)
		{
			foreach (Item it in items)
				if (match(it.c) || (it.c is Sequence && ((Sequence)it.c).Contains(match))) return true;
			return false;
		}

		internal void KillInner(Func<ABSTweenComponent, bool> match)
		{
			foreach (Item it in items)
			{
				if (match(it.c)) it.c.killed = true;
				else if (it.c is Sequence) ((Sequence)it.c).KillInner(match);
			}
		}

		internal override void Startup() { }

		// Going back rewinds the later members first; then each member reached is put at its own time.
		internal override void Render(float pos)
		{
			if (pos < lastPos)
				for (int i = items.Count - 1; i >= 0; i--)
					if (pos < items[i].time + items[i].c.Span) items[i].c.Rewind();
			foreach (Item it in items)
			{
				float local = pos - it.time;
				if (local < 0f || it.c.killed || it.c.complete) continue;
				it.c.Goto(Math.Min(local, it.c.Span));
			}
			lastPos = pos;
		}
	}

	public static class HOTween
	{
		static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();

		public static Tweener To(object target, float duration, string propName, object endValue)
		{
			return To(target, duration, new TweenParms().Prop(propName, endValue));
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			var t = new Tweener(target, duration, parms ?? new TweenParms());
			Add(t);
			return t;
		}

		internal static void Add(ABSTweenComponent c) { if (!tweens.Contains(c)) tweens.Add(c); }
		internal static void Remove(ABSTweenComponent c) { tweens.Remove(c); }

		static bool HasTarget(ABSTweenComponent c, object target)
		{
			return c is Tweener && ReferenceEquals(((Tweener)c).target, target);
		}

		static int Each(Func<ABSTweenComponent, bool> match, Action<ABSTweenComponent> act)
		{
			int n = 0;
			foreach (ABSTweenComponent c in tweens.ToArray())
				if (!c.killed && match(c)) { act(c); n++; }
			return n;
		}

		public static int Kill(string id)
		{
			Func<ABSTweenComponent, bool> m = c => c.id == id;
			Each(c => c is Sequence, c => ((Sequence)c).KillInner(m));
			return Each(m, c => c.Kill());
		}

		public static int Kill(object target)
		{
			Func<ABSTweenComponent, bool> m = c => HasTarget(c, target);
			Each(c => c is Sequence, c => ((Sequence)c).KillInner(m));
			return Each(m, c => c.Kill());
		}

		public static int Complete(string id) { return Each(c => c.id == id && c.loops >= 0, c => c.Complete()); }

		// Completes the tweens of that target and the sequences that hold one.
		public static int Complete(object target)
		{
			return Each(c => c.loops >= 0 && (HasTarget(c, target) || (c is Sequence && ((Sequence)c).Contains(x => HasTarget(x, target)))), c => c.Complete());
		}

		// One frame of the host: every playing tween advances by dt; finished ones are removed.
		internal static void Step(float dt)
		{
			foreach (ABSTweenComponent c in tweens.ToArray())
			{
				if (c.killed || c.owned) continue;
				if (c is Tweener && ((Tweener)c).TargetGone) { c.Kill(); continue; }
				if (c.paused) continue;
				// Time moves only by the dt given to Step. This stub creates no update object of
				// its own, unlike HOTween, which steps its tweens every frame from a hidden object
				// it creates.
				c.elapsed += dt;
				// A callback that throws is logged; the other tweens still run this frame.
				try { c.Goto((float)c.elapsed); }
				catch (Exception e) { Debug.LogException(e); }
				if (c.complete) c.Kill();
			}
		}

		internal static void Reset() { tweens.Clear(); }

		internal static void ResetStandIn() { Reset(); }
	}
}
