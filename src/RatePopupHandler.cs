/*
 * Asks the player to rate the app: Rate opens the store through UncleBill and closes the popup,
 * while close and escape only close it.
 */
using SeltaVex;
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;
using UnityEngine;

public class RatePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
    [SerializeField]
    private tk2dCamera cam = null;

    [SerializeField]
    private GameObject curtain = null;

    public void DoDataExchange() {
    }

    public void OnEnterPopup(object param) {

        // The curtain is switched on at each entry.
        this.curtain.SetActive(true);
    }

    public void OnLeavePopup() {
    }

    private void OnClickRate() {
        BMSoundHelper.Play("se_btnclick");
        
        PriveLio.Store.UncleBill.OpenStore(null, true);
        
        Scene.ClosePopup("RatePopup", null);
    }

    private void OnClickClose() {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("RatePopup", null);
    }
	
    private void OnEscape() {
        Scene.ClosePopup("RatePopup", null);
    }
}
