/*
 * Plays the logo intro whenever enabled. All parts start collapsed; then a HOTween sequence grows
 * the three coloured hexes at 0.5, 0.6 and 0.7 seconds, pops the block in at 0.3 with a back ease,
 * and unfolds the puzzle text vertically from 0.8 with an elastic ease. The sequence Id lets
 * StopAnimateLogo complete a running intro, which also happens before each restart.
 */
using UnityEngine;
using Holoville.HOTween;

public class BlockHexaLogoAnimation : MonoBehaviour
{
	public GameObject block;
	public GameObject hexapuzzle;
	public GameObject hexablue;
	public GameObject hexagreen;
	public GameObject hexapink;

	void OnEnable()
	{
		StartAnimateLogo();	
	}
	
	void OnDisable()
	{
		StopAnimateLogo();
	}

	void StartAnimateLogo()
	{
		StopAnimateLogo();

		// Init
		block.transform.localScale 	= new Vector3(0, 0, 1);
		hexapuzzle.transform.localScale = new Vector3(1, 0, 1);
		hexablue.transform.localScale	= new Vector3(0, 0, 1);
		hexagreen.transform.localScale	= new Vector3(0, 0, 1);
		hexapink.transform.localScale	= new Vector3(0, 0, 1);

		Sequence seq	=	new Sequence(new SequenceParms().Id("BlockHexaLogoAnimation"));
		
		seq.Insert(0.3f, HOTween.To(block.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease (EaseType.EaseOutBack)));
		seq.Insert(0.8f, HOTween.To(hexapuzzle.transform, 1.5f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease (EaseType.EaseOutElastic)));
		seq.Insert(0.5f, HOTween.To(hexablue.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1))));
		seq.Insert(0.6f, HOTween.To(hexagreen.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1))));
		seq.Insert(0.7f, HOTween.To(hexapink.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1))));
		seq.Play();
	}

	void StopAnimateLogo()
	{
		HOTween.Complete("BlockHexaLogoAnimation");
	}
}
