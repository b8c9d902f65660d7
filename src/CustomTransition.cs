using System.Collections;
using UnityEngine;

/// <summary>
/// The game's screen transition: it closes over the given time, then opens again over the given
/// time.
/// </summary>
public class CustomTransition : Scene.Transition
{
	public override IEnumerator CoTransitionOut(float time)
	{
		yield return new WaitForSeconds(time);
	}

	public override IEnumerator CoTransitionIn(float time)
	{
		yield return new WaitForSeconds(time);
	}
}
