// Stand-in for the HOTween library's parameter objects: TweenParms, SequenceParms, the eases and loop types.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	/// <summary>
	/// Only eight of the library's ease types exist here, so a name such as EaseInQuad does not
	/// compile against this stub. HOTween itself defines in, out and in-out forms of each curve.
	/// </summary>
	public enum EaseType { Linear, EaseOutSine, EaseInOutSine, EaseOutQuad, EaseOutElastic, EaseInBack, EaseOutBack, EaseOutBounce }

	public enum LoopType { Restart, Yoyo }

	public enum PathType { Linear, Curved }

	// The curves of the eases (Penner's), on 0..1.
	internal static class Ease
	{
		public static float Apply(EaseType e, float t, float amplitude, float period)
		{
			switch (e)
			{
			case EaseType.EaseOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case EaseType.EaseInOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
			case EaseType.EaseOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.EaseOutElastic: return 1f - InElastic(1f - t, amplitude, period);
			case EaseType.EaseInBack: return InBack(t, amplitude);
			case EaseType.EaseOutBack: return 1f - InBack(1f - t, amplitude);
			case EaseType.EaseOutBounce: return OutBounce(t);
			default: return t;
			}
		}

		static float InElastic(float t, float a, float p)
		{
			if (t <= 0f || t >= 1f) return t;
			double x = t, per = p > 0 ? p : 0.3, amp = Math.Max(a, 1f), s = per / (2 * Math.PI) * Math.Asin(1 / amp);
			return (float)(-amp * Math.Pow(2, 10 * (x - 1)) * Math.Sin((x - 1 - s) * 2 * Math.PI / per));
		}

		static float InBack(float t, float a)
		{
			float o = a > 0 ? a : 1.70158f;
			return t * t * ((o + 1) * t - o);
		}

		static float OutBounce(float t)
		{
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
		}
	}

	// What both kinds of parameters share: id, loops and callbacks.
	public abstract class ABSTweenComponentParms
	{
		internal string id;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal TweenDelegate.TweenCallback onComplete, onUpdate;
		internal TweenDelegate.TweenCallbackWParms onCompleteW, onUpdateW, onStepCompleteW;
		internal object[] onCompleteParms, onUpdateParms, onStepCompleteParms;

		internal void ApplyTo(ABSTweenComponent c)
		{
			c.id = id; c.loops = loops; c.loopType = loopType;
			c.onComplete = onComplete; c.onUpdate = onUpdate;
			c.onCompleteW = onCompleteW; c.onUpdateW = onUpdateW; c.onStepCompleteW = onStepCompleteW;
			c.onCompleteParms = onCompleteParms; c.onUpdateParms = onUpdateParms; c.onStepCompleteParms = onStepCompleteParms;
		}
	}

	public class TweenParms : ABSTweenComponentParms
	{
		internal class PropData { public string name; public object value; public bool relative; }
		internal List<PropData> props = new List<PropData>();
		internal EaseType ease = EaseType.EaseOutQuad;
		internal float amplitude, period, delay;

		public TweenParms Prop(string name, object endValue) { return Prop(name, endValue, false); }
		public TweenParms Prop(string name, object endValue, bool isRelative)
		{
			props.Add(new PropData { name = name, value = endValue, relative = isRelative });
			return this;
		}
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
		public TweenParms Ease(EaseType easeType, float amplitude) { ease = easeType; this.amplitude = amplitude; return this; }
		public TweenParms Delay(float delay) { this.delay = delay; return this; }
		public TweenParms Id(string id) { this.id = id; return this; }
		public TweenParms Loops(int loops) { this.loops = loops; return this; }
		public TweenParms Loops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback f) { onComplete = f; return this; }
		public TweenParms OnUpdate(TweenDelegate.TweenCallback f) { onUpdate = f; return this; }
		public TweenParms OnUpdate(TweenDelegate.TweenCallbackWParms f, params object[] parms) { onUpdateW = f; onUpdateParms = parms; return this; }
		public TweenParms OnStepComplete(TweenDelegate.TweenCallbackWParms f, params object[] parms) { onStepCompleteW = f; onStepCompleteParms = parms; return this; }
	}

	public class SequenceParms : ABSTweenComponentParms
	{
		public SequenceParms Id(string id) { this.id = id; return this; }
		public SequenceParms Loops(int loops) { this.loops = loops; return this; }
		public SequenceParms Loops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
		public SequenceParms OnComplete(TweenDelegate.TweenCallback f) { onComplete = f; return this; }
	}
}

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent callbackData);
	}
}
