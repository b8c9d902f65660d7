/*
 * Runs the level-clear popup. OnEnterPopup picks a random title, labels the next button and fills
 * in either the package completion percentage or the daily message. It then shrinks the parts to
 * zero and starts coClearPopupAnimation, which pops them in one after another. The buttons and
 * escape store Next or Replay in the static closeMessage before closing.
 */
using PriveLio.Diagnostics;
using SeltaVex;
using Data;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using System.Collections;
using UnityEngine;

public class ClearPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField] tk2dCamera cam;
    [SerializeField] GameObject curtain;

    public GameObject star;
    public GameObject ribbon;
    public GameObject btnRoot;
    public tk2dTextMesh title;
    public GameObject messageRoot;
    public tk2dTextMesh percent;
    public tk2dSprite clearstarbg;
    public tk2dSprite clearstarbg2;
    public tk2dTextMesh btnNext;
    public GameObject nonDailyMessage;
    public tk2dTextMesh dailyMessage;

    /// <summary>
    /// This is shared across instances and reset to Next on every opening, so it only reflects the
    /// latest popup.
    /// </summary>
    public static string closeMessage;

    string[] randomTitle = new string[]
    {
        "AWESOME!",
        "GREAT!",
        "AMAZING!",
        "FANTASTIC!",
        "WONDERFUL!",
        "MARVELOUS!",
        "STUNNING!",
        "BRILLIANT!",
    };

    bool isFirstClear;

    /// <summary>
    /// HOTween tweens this field through the name string animationPercent, so renaming it stops the
    /// count-up.
    /// </summary>
    [HideInInspector] public float animationPercent;

    public TopOverlayHandler topOverlay;

    public void DoDataExchange() {}

    public void OnEnterPopup(object param)
	{
        // param must be a boxed bool, or the cast throws.
        isFirstClear = (bool)param;

        closeMessage = "Next";

        title.text = randomTitle[ UnityEngine.Random.Range(0, randomTitle.Length) ];
        title.Commit();

        // OK appears only outside daily mode on the package's last level. With 20 levels and num
        // 19, 20 == 19 + 1.
        btnNext.text = ((DataContainer<Root>.Data.currentPackage.levels.Length == DataContainer<Root>.Data.currentLevel.num + 1) && !GameMode.isDaily) ? "OK" : "Next";
        btnNext.Commit();

        if (!GameMode.isDaily) 
        {
            // On a first clear this shows one clear fewer, and the tween adds it back. With
            // ClearCount 5 and 20 levels, it shows 20.0% and then animates to 25.0%.
            if (isFirstClear)
            {
                percent.text = string.Format("{0:F1}%", (float)(DataContainer<Root>.Data.currentPackage.ClearCount(-1) - 1) / DataContainer<Root>.Data.currentPackage.levels.Length * 100f);
            }
            else
            {
                percent.text = string.Format("{0:F1}%", (float)DataContainer<Root>.Data.currentPackage.ClearCount(-1) / DataContainer<Root>.Data.currentPackage.levels.Length * 100f);
            }
        }
        percent.Commit();

        messageRoot.gameObject.transform.localScale = Vector3.one;
		title.gameObject.transform.localScale = Vector3.zero;
		star.gameObject.transform.localScale = Vector3.zero;
		messageRoot.gameObject.transform.localScale = Vector3.zero;
		clearstarbg.gameObject.transform.localScale = Vector3.zero;
		clearstarbg2.gameObject.transform.localScale = Vector3.zero;
		btnRoot.gameObject.transform.localScale = Vector3.zero;
		ribbon.gameObject.transform.localScale = new Vector3(0f, 0.5f, 1f);
		StartCoroutine(coClearPopupAnimation());
        CommonAnimation.StartFadeInOutAnimation(clearstarbg);
		CommonAnimation.StartFadeInOutAnimation(clearstarbg2, 1.2f);

        if (GameMode.isDaily)
        {
            nonDailyMessage.SetActive(false);
            dailyMessage.gameObject.SetActive(true);

            // The cleared count is read at index (int)GameMode.gameMode.
            dailyMessage.text = string.Format("{0} - {1} Cleared", DataContainer<Root>.Data.currentPackage.display, DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameMode.gameMode]);
        }
        else
        {
            nonDailyMessage.SetActive(true);
            dailyMessage.gameObject.SetActive(false);
        }
    }

    public void OnLeavePopup()
    {
        // Stops the fade loops started in OnEnterPopup.
        CommonAnimation.StopFadeInOutAnimation(clearstarbg);
        CommonAnimation.StopFadeInOutAnimation(clearstarbg2);
    }

	/// <summary>
	/// The ribbon starts at 0 s, the star and title at 0.2 s, the star backgrounds at 0.3 s and the
	/// message at 0.4 s. At 0.9 s the buttons scale in and the percentage count-up runs for 1 s.
	/// </summary>
	private IEnumerator coClearPopupAnimation()
	{
		HOTween.To(ribbon.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutBack));

		yield return new WaitForSeconds(0.2f);

        BMSoundHelper.Play("se_clearpopup");

		star.gameObject.Popup();
		title.gameObject.Popup();

		yield return new WaitForSeconds(0.1f);

		clearstarbg.gameObject.Popup();
		clearstarbg2.gameObject.Popup();

		yield return new WaitForSeconds(0.1f);

		messageRoot.gameObject.Popup();

		yield return new WaitForSeconds(0.5f);

		HOTween.To(btnRoot.gameObject.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutBack));
	
        if (isFirstClear) 
        { 
            animationPercent = (float)(DataContainer<Root>.Data.currentPackage.ClearCount(-1) - 1) / DataContainer<Root>.Data.currentPackage.levels.Length * 100f;
            float targetPercent = (float)DataContainer<Root>.Data.currentPackage.ClearCount(-1) / DataContainer<Root>.Data.currentPackage.levels.Length * 100f;
            HOTween.To(this, 1f, new TweenParms().Prop("animationPercent", targetPercent).OnUpdate(OnPercentUpdateCallback));
        }
    }

    void OnPercentUpdateCallback()
    {
        percent.text = string.Format("{0:F1}%", animationPercent);
        percent.Commit();
    }

    private void OnClickNext()
	{
        BMSoundHelper.Play("se_btnclick");

        closeMessage = "Next";

		PopupClose();
	}

    private void OnClickReplay()
    {
        BMSoundHelper.Play("se_btnclick");

        closeMessage = "Replay";

        PopupClose();
    }

    private void OnEscape()
    {
        closeMessage = "Next";
        
        PopupClose();
    }

    private void PopupClose()
    {
        // Every close path sets closeMessage before reaching this call.
        Scene.ClosePopup("ClearPopup", true);
    }
}
