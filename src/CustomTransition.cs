using System.Collections;
using UnityEngine;

/// <summary>
/// The game's screen transition: a full-screen cover that closes over the given time, then opens
/// again over the given time. coverage goes 0 (open) to 1 (covered).
/// </summary>
public class CustomTransition : Scene.Transition
{
	GameObject cover;
	public float coverage;

	public override IEnumerator CoTransitionOut(float time)
	{
		return CoCover(0f, 1f, time);
	}

	public override IEnumerator CoTransitionIn(float time)
	{
		return CoCover(1f, 0f, time);
	}

	IEnumerator CoCover(float from, float to, float time)
	{
		if (cover == null)
		{
			cover = new GameObject("TransitionCover");
			Object.DontDestroyOnLoad(cover);
		}
		cover.SetActive(true);
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			coverage = Mathf.Lerp(from, to, t / time);
			yield return null;
		}
		coverage = to;
		cover.SetActive(to > 0f);
	}
}
