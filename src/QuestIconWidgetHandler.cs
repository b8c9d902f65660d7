/*
 * Quest button whose notification marker and pulse animation are shown while any quest is cleared
 * but not yet received. The state is refreshed on enable, on quest change events while enabled,
 * and from the quest popup's callback.
 */
using UnityEngine;

public class QuestIconWidgetHandler : MonoBehaviour, IWidget {
    public GameObject noti;
    public AnimateScaleUpAndDown qusetAnimation;

	void OnEnable()
	{
        QuestReporter.onChangeQuest += SetNotiActive;
        SetNotiActive();
	}
	void OnDisable()
	{
        // Unsubscribing here stops the static event from calling back into a disabled widget.
        QuestReporter.onChangeQuest -= SetNotiActive;
	}
	
	public void DoDataExchange(){
	}

    void OnClickQuest()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.Lock();
        BlockPopupTransition.PopupAnimation(() => {
            Scene.ShowPopup ("QuestPopup", null, (obj) => { SetNotiActive(); });
        });
    }
    void SetNotiActive()
    {
        bool check=false;
        for (int i = 0; i < DataContainer<Data.Root>.Data.quests.Length; i ++) {
            if (DataContainer<Data.Root>.Data.quests[i].record.isClear && !DataContainer<Data.Root>.Data.quests[i].record.isRecive) {
                check = true;
            }
        }
        noti.SetActive(check);
        qusetAnimation.enabled = check;
    }
}
