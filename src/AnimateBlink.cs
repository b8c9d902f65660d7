/*
 * While enabled, repeatedly waits a random delay between delayMin and delayMax, calls Blink2 once
 * with freq, then waits freq seconds before the next round.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SeltaVex;

public class AnimateBlink : MonoBehaviour
{
	public float	delayMin = 0;
	public float	freq = 2f;
	public float	delayMax = 2f;

	void OnEnable()
	{
		StartCoroutine("CoAnimateBlink");
	}
	
	void OnDisable()
	{
		StopCoroutine("CoAnimateBlink");
	}

	IEnumerator CoAnimateBlink()
	{
		while (true)
		{
			float	delay = Random.Range(delayMin, delayMax);	
			yield return new WaitForSeconds(delay);

			gameObject.Blink2( 1, freq, 1f );

			yield return new WaitForSeconds(freq);
		}
	}
}
