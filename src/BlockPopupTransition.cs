/*
 * Runs a callback hidden behind a screen transition. The scene locks, the CustomTransition plays
 * out for 0.5 seconds, the callback runs, the transition plays in for 0.5 seconds, and the scene
 * unlocks; the transition is created once and reused.
 */
using UnityEngine;
using System.Collections;

using Transition	=	Scene.Transition;

public static class BlockPopupTransition
{
	private static Transition		popupTransition;

	public static void PopupAnimation (System.Action callback)
	{
		if (popupTransition == null) {
			popupTransition =	new CustomTransition();
		}

		TaskManager.StartCoroutine(CoPopupAnimation(callback));
	}

	private static IEnumerator CoPopupAnimation (System.Action callback)
	{
		Scene.Lock();
		TaskManager.StartCoroutine (popupTransition.CoTransitionOut (0.5f));
		yield return new WaitForSeconds (0.5f);

		if (callback != null){
			callback();
		}

		TaskManager.StartCoroutine (popupTransition.CoTransitionIn (0.5f));
		yield return new WaitForSeconds (0.5f);
		Scene.Unlock();
	}
}
