/*
 * Loops a fade on a tk2d sprite: alpha eases from 1 to 0.3 over gapTime and back over gapTime,
 * forever. The sprite's instance ID serves as the sequence Id, so the stop method kills the
 * sequence by it.
 */
using UnityEngine;
using Holoville.HOTween;


public static class CommonAnimation
{

    public static void StartFadeInOutAnimation(tk2dSprite obj, float gapTime = 1f)
    {
		obj.color = new Color(1f, 1f, 1f, 1f);
		
		Sequence seq = new Sequence(new SequenceParms().Loops(-1).Id(obj.GetInstanceID().ToString()));
		
        seq.Insert(0f, HOTween.To(obj, gapTime/1, "color", new Color(1f, 1f, 1f, 0.3f)));
        seq.Insert(gapTime, HOTween.To(obj, gapTime, "color", new Color(1f, 1f, 1f, 1f)));

        seq.Play();
    }

    public static void StopFadeInOutAnimation(tk2dSprite obj)
    {
        HOTween.Kill(obj.GetInstanceID().ToString());
    }

}
