/*
 * Rating prompt that shows the curtain on entry and closes with a RateType result: NOTREALLY, LOVE
 * or CLOSE. Both the close button and Escape report CLOSE.
 */
using UnityEngine;
using PriveLio;

public class HavingFunPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private tk2dCamera cam;
    [SerializeField] private GameObject curtain;

    public void DoDataExchange() {}

    public void OnEnterPopup(object param)
    {
        curtain.SetActive(true);
    }

    public void OnLeavePopup() {}

    void OnClickNotReally()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("HavingFunPopup", RateType.NOTREALLY);
    }

    void OnClickLove()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("HavingFunPopup", RateType.LOVE);
    }

    void OnClickClose()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("HavingFunPopup", RateType.CLOSE);
    }

    /// <summary>
    /// Escape reports the same result as the close button, without the sound.
    /// </summary>
    void OnEscape()
    {
        Scene.ClosePopup("HavingFunPopup", RateType.CLOSE);
    }
}
