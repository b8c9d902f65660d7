/*
 * Spins this transform endlessly about Z: a linear, relative HOTween turns it 90 degrees every 8
 * seconds, and a new tween starts after each completes until the object is inactive.
 */
using UnityEngine;
using System.Collections;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class AnimateShine : MonoBehaviour
{
	void OnEnable()
	{
		StartCoroutine("CoAnimateShine");
	}

	void OnDisable()
	{
		StopCoroutine("CoAnimateShine");
	}

	IEnumerator CoAnimateShine()
	{
		float	animateSec	=	8;

		while (true)
		{
			// 활성화 상태가 아니면 종료
			if ( ! gameObject.activeSelf )
				break;

			TweenParms parms = new TweenParms();
			parms.Prop( "localRotation", new PlugQuaternion( new Vector3( 0, 0, 90 ), EaseType.Linear, true).Beyond360() );

			yield return StartCoroutine( HOTween.To( transform, animateSec, parms ).WaitForCompletion() );
		}
	}
}
