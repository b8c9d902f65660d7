/*
 * Shows a quest the player has not finished, with its description, reward and one of three
 * buttons. OnEnterPopup picks Ok when the quest has no action, a disabled Go Now when the action
 * opens a locked level package, and Go Now otherwise. The popup closes with true only from Go Now
 * and with false from close or escape, which the opener's callback reads as whether to follow the
 * action.
 */
using SeltaVex;
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;
using UnityEngine;

public class QuestNonCompletePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{

    [SerializeField]
    private tk2dCamera cam = null;

    [SerializeField]
    private GameObject curtain = null;

    public GameObject btnDisableGoNow;
    public GameObject btnGoNow;
    public GameObject btnOk;
    public tk2dTextMesh title;
    public tk2dTextMesh description;

    private Quest quest;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
		this.quest = param as Quest;

        this.title.text = quest.title;
        this.title.Commit();
        
        // All three buttons start hidden so that exactly one is shown below.
        btnGoNow.SetActive(false);
        btnOk.SetActive(false);
        btnDisableGoNow.SetActive(false);
        
        if (quest.action != null){
			string[] splitAction = quest.action.Split(',');
			// Parts after the first are read only when it is "Scene", so an action such as
			// "Popup,TutorialPopup" goes straight to Go Now.
			if (splitAction[0].Equals("Scene") && splitAction[1].Equals("LevelScene"))
            {
				// The name is compared trimmed, as in QuestPopupHandler; if nothing matches,
				// FindIndex returns -1 and the indexing below throws.
				int packageIndex = System.Array.FindIndex(DataContainer<Root>.Data.packages,
                    delegate (Package package) {
                            return package.name.Equals(splitAction[2].Trim());
                });
				// Rotate-mode packages are gated by the user-wide rotate lock, others by their own
				// locked flag.
				if (DataContainer<Root>.Data.packages[packageIndex].isRotateMode) {
					if (DataContainer<Root>.Data.userdata.record.isRotateLocked) { 
						btnDisableGoNow.SetActive(true);
					}
				}else if (DataContainer<Root>.Data.packages[packageIndex].record.isLocked) {
					btnDisableGoNow.SetActive(true);
				}
			}
			
			if (btnDisableGoNow.activeSelf == false) {
				btnGoNow.SetActive(true);
			}
		}else{
			btnOk.SetActive(true);
		}
		
        this.SetDescription(this.quest);
    }

    private void SetDescription(Quest quest)
    {
        // A quest with desc "Clear 3 levels" and reward 1 reads "Clear 3 levels and get 1 coin!".
        string plural = quest.rewardCount > 1 ? quest.rewardCount + " coins!" : quest.rewardCount + " coin!";
        this.description.text = string.Format("{0} and get {1}", quest.desc, plural);
        this.description.Commit();
    }

    public void OnLeavePopup()
    {
    }

    private void OnClickClose()
    {
		BMSoundHelper.Play("se_btnclick");
		Scene.ClosePopup("QuestNonCompletePopup", false);
	}

    private void OnClickGoNow()
    {
		BMSoundHelper.Play("se_btnclick");
		
		Scene.ClosePopup("QuestNonCompletePopup", true);
    }
	
    private void OnEscape()
    {
		Scene.ClosePopup("QuestNonCompletePopup", false);
    }
}
