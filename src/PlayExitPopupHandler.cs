/*
 * Confirms leaving play. It closes with true on OK and false on Close or Escape, and the caller
 * acts on that result.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class PlayExitPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private tk2dCamera cam;
    [SerializeField] private GameObject curtain;
    
    public void DoDataExchange() { }
    public void OnEnterPopup(object param) {}
    public void OnLeavePopup() {}


    void OnClickClose()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("PlayExitPopup", false);
    }

    void OnClickOk()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("PlayExitPopup", true);
    }

    /// <summary>
    /// Escape answers the same as Close, without the click sound.
    /// </summary>
    void OnEscape()
    {
        Scene.ClosePopup("PlayExitPopup", false);
    }
    

    
}
