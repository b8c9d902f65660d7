/*
 * Exit confirmation: OK quits the app through the native interface without closing the popup
 * first; Close and Escape just dismiss it.
 */
using UnityEngine;
using PriveLio;

public class ExitPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private tk2dCamera cam;
    [SerializeField] private GameObject curtain;

    public void DoDataExchange() { }
    public void OnEnterPopup(object param) { }
    public void OnLeavePopup() { }

    void OnClickClose()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("ExitPopup");
    }

    void OnClickOk()
    {
        PriveLio.NativeInterface.ApplicationQuit();
    }

    /// <summary>
    /// Escape closes without the click sound.
    /// </summary>
    void OnEscape()
    {
        Scene.ClosePopup("ExitPopup");
    }
}
