// Stand-in for the HOTween library's plug-ins: a path (PlugVector3Path) and a rotation by Euler angles (PlugQuaternion).
using System;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	// A plug-in decides how the start and end values (as float components) become the value at a time.
	public abstract class ABSTweenPlugin
	{
		internal EaseType? ease;
		internal bool relative;

		// Called once with the property's current value; returns the start components.
		internal abstract void Startup(float[] start);
		// The components at eased fraction t (0 < t < 1); start and end exact at 0 and 1.
		internal abstract float[] Evaluate(float t);
		internal abstract float[] End { get; }
	}

	public class PlugVector3Path : ABSTweenPlugin
	{
		readonly Vector3[] path;
		readonly PathType pathType;
		float[][] points;

		public PlugVector3Path(Vector3[] path, bool isRelative, PathType pathType)
		{
			this.path = path; relative = isRelative; this.pathType = pathType;
		}

		// The path starts at the current value, followed by the given points.
		internal override void Startup(float[] start)
		{
			var list = new System.Collections.Generic.List<float[]>();
			list.Add(start);
			foreach (Vector3 v in path)
			{
				float[] p = relative ? new float[] { start[0] + v.x, start[1] + v.y, start[2] + v.z } : new float[] { v.x, v.y, v.z };
				float[] last = list[list.Count - 1];
				if (list.Count == 1 && p[0] == last[0] && p[1] == last[1] && p[2] == last[2]) continue;
				list.Add(p);
			}
			points = list.ToArray();
		}

		internal override float[] End { get { return points[points.Length - 1]; } }

		internal override float[] Evaluate(float t)
		{
			int segs = points.Length - 1;
			if (segs <= 0) return points[0];
			float f = t * segs;
			int i = Math.Min(Math.Max((int)Math.Floor(f), 0), segs - 1);
			float u = f - i;
			float[] p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, segs)];
			var r = new float[3];
			for (int k = 0; k < 3; k++)
			{
				if (pathType == PathType.Linear) r[k] = p1[k] + (p2[k] - p1[k]) * u;
				else r[k] = 0.5f * (2 * p1[k] + (-p0[k] + p2[k]) * u + (2 * p0[k] - 5 * p1[k] + 4 * p2[k] - p3[k]) * u * u + (-p0[k] + 3 * p1[k] - 3 * p2[k] + p3[k]) * u * u * u);
			}
			return r;
		}
	}

	// Tweens a Quaternion property through Euler angles; Beyond360 keeps whole turns instead of the shortest way.
	public class PlugQuaternion : ABSTweenPlugin
	{
		readonly Vector3 target;
		bool beyond360;
		float[] from, to;

		public PlugQuaternion(Vector3 endEuler, bool isRelative) { target = endEuler; relative = isRelative; }
		public PlugQuaternion(Vector3 endEuler, EaseType easeType, bool isRelative) : this(endEuler, isRelative) { ease = easeType; }

		public PlugQuaternion Beyond360() { beyond360 = true; return this; }

		internal override void Startup(float[] start)
		{
			from = start;
			float[] t = { target.x, target.y, target.z };
			to = new float[3];
			for (int k = 0; k < 3; k++)
			{
				to[k] = relative ? from[k] + t[k] : t[k];
				if (!beyond360)
				{
					float d = (to[k] - from[k]) % 360f;
					if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
					to[k] = from[k] + d;
				}
			}
		}

		internal override float[] End { get { return to; } }

		internal override float[] Evaluate(float t)
		{
			return new float[] { from[0] + (to[0] - from[0]) * t, from[1] + (to[1] - from[1]) * t, from[2] + (to[2] - from[2]) * t };
		}
	}
}
