// Stand-in for the SeltaVex framework's tween helpers (Popup, Bounce, ShakeRot, Rotate, Blink2, FadeInRecursively), written as HOTween tweens.
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

namespace SeltaVex
{
	public static class TweenHelpers
	{
		// Grows the object from nothing to full size, overshooting a little.
		public static Tweener Popup(this GameObject go, float duration = 0.5f)
		{
			go.transform.localScale = Vector3.zero;
			return HOTween.To(go.transform, duration, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
		}

		// Jumps `count` times, `height` up and back down, each jump taking `duration`; ends where it started.
		public static Tweener Bounce(this GameObject go, float duration, int count, float height, Action onComplete = null)
		{
			TweenParms p = new TweenParms().Prop("localPosition", new Vector3(0f, height, 0f), true)
				.Ease(EaseType.EaseOutQuad).Loops(Math.Max(1, count) * 2, LoopType.Yoyo);
			if (onComplete != null) p.OnComplete(() => onComplete());
			return HOTween.To(go.transform, duration / 2f, p);
		}

		// Rocks the object about Z by up to `angle` degrees, dying down, back to its rotation at the start.
		public static Tweener ShakeRot(this GameObject go, float duration, float angle)
		{
			return HOTween.To(go.transform, duration, new TweenParms().Prop("localRotation", new PlugShake(angle, Math.Max(1, (int)Math.Ceiling(duration * 5f)))));
		}

		// Turns the object about Z by `angle` degrees (whole turns kept) over `duration`.
		public static Tweener Rotate(this GameObject go, float angle, float duration)
		{
			return HOTween.To(go.transform, duration, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0f, 0f, angle), EaseType.Linear, true).Beyond360()));
		}

		// Fades every sprite and text of the object out and back to `alpha`, `count` times within `duration`.
		public static Sequence Blink2(this GameObject go, int count, float duration, float alpha)
		{
			int halves = Math.Max(1, count) * 2;
			return Fade(go, alpha, 0f, duration / halves, halves);
		}

		// Shows the object and fades its sprites and texts (children too) in from transparent.
		public static Sequence FadeInRecursively(this GameObject go, float duration)
		{
			go.SetActive(true);
			return Fade(go, 0f, 1f, duration, 1);
		}

		static Sequence Fade(GameObject go, float from, float to, float duration, int loops)
		{
			var seq = new Sequence();
			var targets = new List<object>();
			targets.AddRange(go.GetComponentsInChildren<tk2dBaseSprite>(true));
			targets.AddRange(go.GetComponentsInChildren<tk2dTextMesh>(true));
			foreach (object t in targets)
			{
				Color c = t is tk2dBaseSprite ? ((tk2dBaseSprite)t).color : ((tk2dTextMesh)t).color;
				if (t is tk2dBaseSprite) ((tk2dBaseSprite)t).color = new Color(c.r, c.g, c.b, from);
				else ((tk2dTextMesh)t).color = new Color(c.r, c.g, c.b, from);
				seq.Insert(0f, HOTween.To(t, duration, new TweenParms().Prop("color", new Color(c.r, c.g, c.b, to)).Ease(EaseType.Linear).Loops(loops, LoopType.Yoyo)));
			}
			seq.Play();
			return seq;
		}

		// Euler angles swinging about the start on Z, damped to nothing at the end.
		class PlugShake : ABSTweenPlugin
		{
			readonly float angle;
			readonly int swings;
			float[] start;

			public PlugShake(float angle, int swings) { this.angle = angle; this.swings = swings; ease = EaseType.Linear; }

			internal override void Startup(float[] s) { start = s; }
			internal override float[] End { get { return start; } }

			internal override float[] Evaluate(float t)
			{
				float z = angle * (float)Math.Sin(t * swings * 2 * Math.PI) * (1f - t);
				return new float[] { start[0], start[1], start[2] + z };
			}
		}
	}
}
