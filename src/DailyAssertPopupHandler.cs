/*
 * Shows a fixed "Solved!" message for a daily puzzle whose reward was already received, and closes
 * on OK or escape; only OK plays the click sound.
 */
using SeltaVex;
using UnityEngine;

public class DailyAssertPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField] tk2dCamera cam;
    [SerializeField] GameObject curtain;

    public tk2dTextMesh title;
    public tk2dTextMesh massage;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        title.text = "Solved!";
        title.Commit();

        massage.text = "You had already solved it.\nCome back tomorrow and\nget more coins!";
        massage.Commit();
    }

    public void OnLeavePopup()
    {

    }

    private void OnClickOk()
    {
        BMSoundHelper.Play("se_btnclick");

        Scene.ClosePopup("DailyAssertPopup");
    }

    private void OnEscape()
    {
        Scene.ClosePopup("DailyAssertPopup");
    }
}
