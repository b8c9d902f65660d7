/*
 * Feedback prompt that shows the curtain on entry; Send starts the share helper's feedback flow
 * and then closes, while Close and Escape only dismiss.
 */
using UnityEngine;

public class FeedbackPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private tk2dCamera cam;
    [SerializeField] private GameObject curtain;

    public void DoDataExchange() {}

    public void OnEnterPopup(object param)
    {
        curtain.SetActive(true);
    }

    public void OnLeavePopup() {}

    void OnClickSend()
    {
        BMSoundHelper.Play("se_btnclick");
        SeltaVex.Share.SendFeedback();
        Scene.ClosePopup("FeedbackPopup");
    }

    void OnClickClose()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("FeedbackPopup");
    }

    /// <summary>
    /// Escape closes without the click sound.
    /// </summary>
    void OnEscape()
    {
        Scene.ClosePopup("FeedbackPopup");
    }
}
