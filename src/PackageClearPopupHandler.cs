/*
 * Celebrates finishing a package or a daily puzzle. The popup names the current package in its
 * message and plays a staggered pop-in animation. Both buttons close the popup with true, and the
 * static closeMessage tells the caller which one was pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Data;
using Holoville.HOTween;
using SeltaVex;

public class PackageClearPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private tk2dCamera cam;
    [SerializeField] private GameObject curtain;
    public static string closeMessage;

    public GameObject star;
    public GameObject ribbon;
    public GameObject btnRoot;
    public GameObject messageRoot;
    public tk2dTextMesh title;
    public tk2dTextMesh message2;
    public tk2dSprite clearstarbg;
    public tk2dSprite clearstarbg2;
    public GameObject coloredPapaer;
    List<Package> packageList;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        // Reset on every entry so that "Replay" from an earlier visit does not carry over.
        closeMessage = "Ok";

        star.SetActive(true);
        title.gameObject.transform.localScale = Vector3.zero;
        star.gameObject.transform.localScale = Vector3.zero;
        messageRoot.gameObject.transform.localScale = Vector3.zero;
        clearstarbg.gameObject.transform.localScale = Vector3.zero;
        clearstarbg2.gameObject.transform.localScale = Vector3.zero;

        // In daily mode the text reads as a daily puzzle; otherwise it names the package.
        if(GameMode.isDaily)
        {
            message2.text = string.Format("Daily \"{0}\" Puzzle!", DataContainer<Root>.Data.currentPackage.display);
        }
        else
        {
            message2.text = string.Format("\"{0}\" Package!", DataContainer<Root>.Data.currentPackage.display);
        }
        message2.Commit();

        // The buttons start below centre at zero scale and grow in at the end of the animation.
        btnRoot.gameObject.transform.localPosition = new Vector3(0, -4.1f, 0);
        btnRoot.gameObject.transform.localScale = Vector3.zero;
        ribbon.gameObject.transform.localScale = new Vector3(0, 0.5f, 1);

        StartCoroutine(coClearPopupAnimation());

        CommonAnimation.StartFadeInOutAnimation(clearstarbg, 1f);
        CommonAnimation.StartFadeInOutAnimation(clearstarbg2, 1.2f);
    }



    public void OnLeavePopup()
    {
        CommonAnimation.StopFadeInOutAnimation(clearstarbg);
        CommonAnimation.StopFadeInOutAnimation(clearstarbg2);
    }

    void OnClick_ok()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("PackageClearPopup", true);
    }

    /// <summary>
    /// The close result is true, the same as OK, so closeMessage is what tells Replay apart.
    /// </summary>
    void OnClickReplay()
    {
        BMSoundHelper.Play("se_btnclick");
        closeMessage = "Replay";
        Scene.ClosePopup("PackageClearPopup", true);
    }

    /// <summary>
    /// Timeline: the ribbon widens, then star and title pop at 0.2 s. The background stars follow
    /// at 0.3 s and the message and paper at 0.4 s. The buttons grow at 0.9 s.
    /// </summary>
    IEnumerator coClearPopupAnimation()
    {
        HOTween.To(ribbon.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutBack));
        yield return new WaitForSeconds(0.2f);
        BMSoundHelper.Play("se_packageclear");
        star.gameObject.Popup(0.5f);
        title.gameObject.Popup(0.5f);

        yield return new WaitForSeconds(0.1f);
        clearstarbg.gameObject.Popup(0.5f);
        clearstarbg2.gameObject.Popup(0.5f);
        

        yield return new WaitForSeconds(0.1f);
        messageRoot.gameObject.Popup(0.5f);
        coloredPapaer.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        HOTween.To(btnRoot.gameObject.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutBack));
        yield return new WaitForSeconds(0.3f);

        
    }
}
