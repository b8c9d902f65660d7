/*
 * Plays the tutorial-clear popup. OnEnterPopup shrinks every part to zero, and a coroutine then
 * pops the parts back in one after another. The two star backgrounds run a fade-in-out animation
 * that starts on enter and stops in OnLeavePopup. Next, Replay and Escape all close the popup with
 * the same call and no result.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;
using SeltaVex;

public class TutorialClearPopupHandler : MonoBehaviour, IPopupWnd {
	[SerializeField] private tk2dCamera cam = null;
	[SerializeField] private GameObject curtain = null;
	
	public GameObject star = null;
	public GameObject ribbon = null;
	public GameObject btnRoot = null;
	public tk2dTextMesh title = null;
	public tk2dTextMesh textClear = null;
	
	public GameObject messageRoot = null;
	
	public tk2dSprite clearstarbg = null;
	public tk2dSprite clearstarbg2 = null;
	
	public void DoDataExchange () {
	}
	
	public void OnEnterPopup (object param) {
		star.SetActive(true);
		// Zero scale lets each Popup call and tween grow its part from nothing. The ribbon keeps
		// half its height and grows only in width.
		title.transform.localScale = Vector3.zero;
		star.gameObject.transform.localScale = Vector3.zero;
		messageRoot.gameObject.transform.localScale = Vector3.zero;
		clearstarbg.transform.localScale = Vector3.zero;
		clearstarbg2.transform.localScale = Vector3.zero;
		btnRoot.gameObject.transform.localScale = Vector3.zero;
		ribbon.gameObject.transform.localScale = new Vector3(0,0.5f,1f);
		
		StartCoroutine(coClearPopupAnimation());
		CommonAnimation.StartFadeInOutAnimation(clearstarbg, 1f);
		CommonAnimation.StartFadeInOutAnimation(clearstarbg2, 1.2f);
	}
	
	public void OnLeavePopup () {
		CommonAnimation.StopFadeInOutAnimation(clearstarbg);
		CommonAnimation.StopFadeInOutAnimation(clearstarbg2);
	}
	
	/// <summary>
	/// Rough timeline: the ribbon grows at 0 s, the sound plays with the star and title at 0.2 s,
	/// the star backgrounds appear at 0.3 s, the message at 0.4 s, and the buttons at 0.9 s. The
	/// coroutine ends at about 1.2 s.
	/// </summary>
	IEnumerator coClearPopupAnimation () {
		
		HOTween.To(ribbon.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1,1,1)).Ease(EaseType.EaseOutBack));
		
		yield return new WaitForSeconds(0.2f);		
		BMSoundHelper.Play("se_clearpopup");
		
		star.gameObject.Popup(0.5f);
		title.gameObject.Popup(0.5f);
		
		yield return new WaitForSeconds(0.1f);
		
		clearstarbg.gameObject.Popup(0.5f);
		clearstarbg2.gameObject.Popup(0.5f);
		
		yield return new WaitForSeconds(0.1f);
		
		messageRoot.gameObject.Popup(0.5f);
		
		yield return new WaitForSeconds(0.5f);
		
		HOTween.To(btnRoot.gameObject.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1,1,1)).Ease(EaseType.EaseOutBack));
		
		yield return new WaitForSeconds(0.3f);
	}
	
	void OnClickNext () {
		BMSoundHelper.Play("se_btnclick");
		Scene.ClosePopup("TutorialClearPopup");
	}
	
	/// <summary>
	/// Closes exactly as Next does.
	/// </summary>
	void OnClickReplay () {
		BMSoundHelper.Play("se_btnclick");
		Scene.ClosePopup("TutorialClearPopup");
	}
	
	void OnEscape () {
		this.OnClickNext();
	}
}
