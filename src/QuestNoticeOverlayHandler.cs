/*
 * Shows a short banner for a finished quest or an unlocked item, slides it in, holds it, slides it
 * out and then closes the overlay. OnEnterUIOveray reads an object array whose first entry chooses
 * the banner ("Quest" or "Unlock") and whose second entry is a quest index or an unlock name.
 * ShowAnimation runs a tween sequence tagged "QuestNoticeOverlay". StopAnimation, which runs when
 * that sequence completes or when a button is pressed, kills the sequence by that tag and closes
 * the overlay through OverlayQue.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class QuestNoticeOverlayHandler : MonoBehaviour, IUIOverlay {
	[SerializeField] private tk2dCamera cam = null;
	[SerializeField] private GameObject curtain = null;
	
	public tk2dTextMesh questTitle = null;
	public tk2dTextMesh unLockTitle = null;
	public tk2dTextMesh unLockMessage = null;
	public GameObject questBg = null;
	public GameObject unLockBg = null;
	
	static bool isOpenedQuestPopup = false;
	
	public void DoDataExchange () {
	}

	public void OnEnterUIOveray (object param) {
		BMSoundHelper.Play("se_questcomp");
		
		// Depth 10 draws this overlay's camera over any camera with a lower depth.
		cam.GetComponent<Camera>().depth = 10;
		// Both banners are hidden first so that only the matching one shows; a first entry other
		// than "Quest" or "Unlock" leaves both hidden.
		questBg.SetActive(false);
		unLockBg.SetActive(false);
		
		// param must be an object array with at least two entries, or these casts throw.
		object[] pparams = (object[])param;
		
		if(((string)pparams[0]).Equals("Quest"))
		{
			questBg.SetActive(true);
			int questIndex = (int)pparams[1];
			
			ShowAnimation(questBg);
			// questIndex must be a valid index into the loaded quest list.
			questTitle.text = DataContainer<Data.Root>.Data.quests[questIndex].title;
			questTitle.Commit();
		}
		else if(((string)pparams[0]).Equals("Unlock"))
		{
			unLockBg.SetActive(true);
			
			ShowAnimation(unLockBg);
			
			unLockTitle.text = (string)pparams[1];
			unLockTitle.Commit();
			
			// This default text stays unless the unlock name matches one of the two names below.
			unLockMessage.text = "Package Unlocked!";
			if(((string)pparams[1]).Equals("Rotate Mode"))
			{
				unLockMessage.text = "New mode Unlocked!";
			}
			else if(((string)pparams[1]).Equals("Daily puzzle"))
			{
				unLockMessage.text = "Daily puzzle unlocked!";
			}
			unLockMessage.Commit();
		}
	}

	public void OnLeaveUIOveray () {
	}
	
	void GotoQuest () {
		BMSoundHelper.Play("se_btnclick");
		
		StopAnimation();
		
		// The static flag stays set from the start of the transition until ShowPopup runs. Taps
		// made in that gap are ignored, across all instances.
		if(!Scene.IsPopupOpen("QuestPopup")
			&& !isOpenedQuestPopup)
		{
			isOpenedQuestPopup = true;
			BlockPopupTransition.PopupAnimation(() => {
				Scene.ShowPopup("QuestPopup");
				isOpenedQuestPopup = false;
			});
		}
	}
	
	void GotoPackage () {
		BMSoundHelper.Play("se_btnclick");
		
		StopAnimation();
	}
	
	void ShowAnimation (GameObject bg) {
		// Killing the tagged sequence first makes a new notice start again from the top.
		HOTween.Kill("QuestNoticeOverlay");
		
		Vector3 to = new Vector3(0,-1.5f,0);
		
		// The banner starts at y 1.5, drops to -1.5 in 0.3 s, holds for 3 s, and rises back in 0.1
		// s. After about 3.4 s, OnComplete calls StopAnimation.
		bg.transform.localPosition = new Vector3(0,1.5f,0);
		
		var timeline = new Sequence(new SequenceParms()
						.Id("QuestNoticeOverlay")
						.OnComplete(StopAnimation));
		{
			timeline.Append(HOTween.To(bg.transform, 0.3f, "localPosition", to));
			timeline.AppendInterval(3);
			timeline.Append(HOTween.To(bg.transform, 0.1f, "localPosition", new Vector3(0,1.5f,0) ));
		
			timeline.Play();
		}
	}
	
	void StopAnimation () {
		HOTween.Kill("QuestNoticeOverlay");
		OverlayQue.CloseOverlay("QuestNoticeOverlay");
	}
}
