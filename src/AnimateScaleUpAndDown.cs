/*
 * Loops a scale pulse on this transform while enabled. A HOTween sequence eases localScale to
 * upScale over duration, then back to the scale captured in Awake, and restarts forever.
 */
using UnityEngine;
using Holoville.HOTween;
using SeltaVex;

public class AnimateScaleUpAndDown : MonoBehaviour
{
	public float	duration		= 0.45f;
	public Vector3 	upScale			= new Vector3(1.1f, 1.1f, 1f);
	
	Sequence 	seq;
	Vector3		orgScale;
	
	void Awake()
	{
		orgScale	=	transform.localScale;
	}

	void OnEnable()
	{
		if ( seq != null )
			seq.Kill();
		
		// Resetting to orgScale before building the sequence keeps a pulse cut off by disabling
		// from becoming the next loop's starting scale.
		transform.localScale	=	orgScale;
		ScaleUpAndDown();
	}
	
	void OnDisable()
	{
		if ( seq != null )
			seq.Kill();
	}
	
	void ScaleUpAndDown()
	{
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
					.Prop("localScale", upScale)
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
					.Prop("localScale", orgScale)
					.Ease (EaseType.EaseOutQuad)
			)
		);

		seq.Play ();
		
	}
}
