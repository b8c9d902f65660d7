/*
 * Plain notice popup that closes on its Close handler, with a click sound, or on Escape, without
 * one.
 */
using UnityEngine;
using PriveLio;

public class NoticePopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private tk2dCamera cam;
    [SerializeField] private GameObject curtain;

    public tk2dTextMesh message;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
    }

    public void OnLeavePopup()
    {
    }

    void Close()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("NoticePopup");
    }

    void OnEscape()
    {
        Scene.ClosePopup("NoticePopup");
    }
}
