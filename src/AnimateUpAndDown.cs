/*
 * Bobs this transform in a loop. After delay seconds, a HOTween sequence eases localPosition 0.1
 * units up over duration and back to the Awake position over duration, then holds 0.1 seconds
 * before restarting.
 */
using UnityEngine;
using System.Collections;

using Holoville.HOTween;

using SeltaVex;

public class AnimateUpAndDown : MonoBehaviour
{
	public float	duration		= 0.45f;
	public float	delay			= 0;
	
	Sequence 	seq;
	Vector3		orgPos;
	
	void Awake()
	{
		orgPos	=	transform.localPosition;
	}

	void OnEnable()
	{
		if ( seq != null )
			seq.Kill();
		
		// Resetting to orgPos first means a bob cut off by disabling does not shift the next
		// loop's start.
		transform.localPosition	=	orgPos;

		StartCoroutine("CoAnimateUpAndDown");
	}
	
	void OnDisable()
	{
		if ( seq != null )
			seq.Kill();

		StopCoroutine("CoAnimateUpAndDown");
	}

	IEnumerator CoAnimateUpAndDown()
	{
		yield return new WaitForSeconds(delay);

		seq	=	new Sequence (
						new SequenceParms ()
							.Loops ( -1, LoopType.Restart )
					);
		
		// UP
		seq.Insert (
			0,
			HOTween.To (
				transform,
				duration,
				new TweenParms ()
					.Prop("localPosition", new Vector3(orgPos.x, orgPos.y + 0.1f, orgPos.z))
					.Ease (EaseType.EaseOutQuad)
			)
		);

		// DOWN		
		seq.Insert (
			duration,
			HOTween.To (
				transform,
				duration,
				new TweenParms ()
					.Prop("localPosition", new Vector3(orgPos.x, orgPos.y, orgPos.z))
					.Ease (EaseType.EaseOutQuad)
			)
		);

		seq.AppendInterval( 0.1f );
		
	
		seq.Play ();
		
	}
}
