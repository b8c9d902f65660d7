/*
 * Animates a coin toward a target. SetData stores the target, the start and end scales, the count
 * and a callback, then DoDataExchange runs a one-second sequence that scales and moves the coin,
 * with the move eased in and out. On completion the callback receives coinCount and the coin
 * destroys itself.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using SeltaVex;
using PriveLio.Diagnostics;

public class CoinHandler : MonoBehaviour, IWidget
{
	public tk2dSprite icon;
	
	private Vector3 targetPosition;
	private Action<int> callback;
	private int coinCount				= 1;
	
	private float scale					= 1;
	private float destScale				= 1;
	
	public void SetData (Vector3 _targetPosition, float _scale, float _destScale, int _coinCount, Action<int> _callback)
	{
		targetPosition					= _targetPosition;
		scale							= _scale;
		destScale						= _destScale;
		
		coinCount						= _coinCount;
		
		callback						= _callback;
		
		DoDataExchange ();
	}
	
	public void DoDataExchange ()
	{
		float duration						= 1.0f;
		gameObject.transform.localScale		= Vector3.one * scale;
		Sequence sq							= new Sequence (new SequenceParms ()
															.OnComplete (delegate 
		{
			Debugger.Assert (this != null, "BubbleScoreHandler " + " == null");
			
			if (callback != null)
			{
				callback (coinCount);
			}
			
			if (this != null)
			{
				Destroy (gameObject);
			}
		})
		);
		
		// Both tweens are inserted at time 0, so they run in parallel.
		sq.Insert (0, HOTween.To (gameObject.transform, duration, new TweenParms ().Prop ("localScale", Vector3.one * destScale)));
		sq.Insert (0, HOTween.To (gameObject.transform, duration, new TweenParms ().Prop ("position", targetPosition).Ease (EaseType.EaseInOutSine)));
		sq.Play ();
	}
}
