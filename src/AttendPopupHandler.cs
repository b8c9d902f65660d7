/*
 * Shows a seven-day attendance calendar and pays out the coin reward for the current day.
 * OnEnterPopup stores the time of the first visit in PlayerPrefs, counts the whole days since then
 * and paints the seven slots through SetAttendUI. Confirm or escape runs OnClosePopup. It calls
 * RewardCoin for todayIndex, plays the top overlay's coin animation for that reward, and then runs
 * CoDailyReward, which reveals the slot's coin and closes the popup.
 */
using PriveLio;
using PriveLio.Diagnostics;
using SeltaVex;
using Holoville.HOTween;
using System;
using System.Collections;
using UnityEngine;

public class AttendPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    enum STATUS {
        PAST,
        TODAY,
        FUTURE,
        FAIL,
    }

    [SerializeField] tk2dCamera cam;
    [SerializeField] GameObject curtain;

    public GameObject[] daily;
    public GameObject coloredPapaer;
    public GameObject confirmButton;
    public TopOverlayHandler coinInfo;

    /// <summary>
    /// Set by OnEnterPopup. It is left unchanged when no slot matches, for example after seven or
    /// more days.
    /// </summary>
    int todayIndex;
    int reward;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        confirmButton.SetActive(true);

        PlayerPrefs.SetString("REWARD_CHECK", "OK");
        PlayerPrefs.Save();

        coloredPapaer.SetActive(false);

        // The first opening stores the start time in the current culture's default format, and
        // later openings keep it, so the seven days count from that first visit.
        if (PlayerPrefs.GetString("REWARD_START", "NONE").Equals("NONE"))
        {
            PlayerPrefs.SetString("REWARD_START", DateTime.Now.ToString());
            PlayerPrefs.Save();
        }

        string time = PlayerPrefs.GetString("REWARD_START", "NONE");
        DateTime now = DateTime.Now;
        DateTime startDate = DateTime.Parse(time);
        // Days counts whole elapsed days, truncated. A start 2 days and 20 hours ago gives 2, so
        // slots 0 and 1 are past or failed, slot 2 is today and slots 3 to 6 are future.
        TimeSpan timeResult = now - startDate;

        for (int i = 0; i < 7; i++)
        {
            if (i == timeResult.Days)
            {
                todayIndex = i;
                SetAttendUI(i, STATUS.TODAY);
            }
            else if (i < timeResult.Days && PlayerPrefs.GetString("REWARD_" + i, "NONE").Equals("NONE"))
            {
                SetAttendUI(i, STATUS.FAIL);
            }
            else if (i > timeResult.Days)
            {
                SetAttendUI(i, STATUS.FUTURE);
            }
            else if (i < timeResult.Days && !PlayerPrefs.GetString("REWARD_" + i, "NONE").Equals("NONE"))
            {
                SetAttendUI(i, STATUS.PAST);
            }
        }
    }

    /// <summary>
    /// Pays a fixed amount per slot, from 15 for day 0 up to 100 for day 6. Any other day pays 0
    /// but is still recorded. Writing REWARD_day is what later makes OnEnterPopup show that slot as
    /// PAST rather than FAIL.
    /// </summary>
    void RewardCoin(int day)
    {
        Debugger.Assert(day >= 0, "AttendPopupHandler day >= 0");

        reward = 0;

        switch (day)
        {
            case 0:
                reward = 15;
                break;
            case 1:
                reward = 20;
                break;
            case 2:
                reward = 25;
                break;
            case 3:
                reward = 35;
                break;
            case 4:
                reward = 40;
                break;
            case 5:
                reward = 45;
                break;
            case 6:
                reward = 100;
                break;
            default:
                break;
        }

        Wallet.Gain("blockcoin", reward, "SEVEN_REWARD");
        Wallet.Save();

        PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.ToString());
        PlayerPrefs.SetString("REWARD_" + day, "REWARD");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each daily entry needs children named check, new and text. TODAY shows only new. PAST uses
    /// the opened background with a success check. FUTURE and FAIL use the locked background, with
    /// the check hidden or showing a fail icon.
    /// </summary>
    private void SetAttendUI(int index, STATUS status)
    {
        Debugger.Assert(index >= 0, "AttendPopupHandler index >= 0");

        tk2dSprite check_sprite = daily[index].transform.Find("check").gameObject.GetComponent<tk2dSprite>();

        if (status == STATUS.TODAY)
        {
            check_sprite.spriteName = "icon_success";

            daily[index].transform.Find("new").gameObject.SetActive(true);
            daily[index].transform.Find("text").gameObject.SetActive(false);
            daily[index].transform.Find("check").gameObject.SetActive(false);
        }
        else if (status == STATUS.PAST)
        {
            daily[index].transform.Find("new").gameObject.SetActive(false);
            daily[index].transform.Find("text").gameObject.SetActive(true);

            tk2dSprite sprite = daily[index].GetComponent<tk2dSprite>();
            sprite.spriteName = "bg_item-opened";
            check_sprite.gameObject.SetActive(true);
            check_sprite.spriteName = "icon_success";
        }
        else if (status == STATUS.FUTURE)
        {
            daily[index].transform.Find("new").gameObject.SetActive(false);
            daily[index].transform.Find("text").gameObject.SetActive(true);

            tk2dSprite sprite = daily[index].GetComponent<tk2dSprite>();
            sprite.spriteName = "bg_item-locked";
            check_sprite.gameObject.SetActive(false);
        }
        else if (status == STATUS.FAIL)
        {
            daily[index].transform.Find("new").gameObject.SetActive(false);
            daily[index].transform.Find("text").gameObject.SetActive(true);

            tk2dSprite sprite = daily[index].GetComponent<tk2dSprite>();
            sprite.spriteName = "bg_item-locked";
            check_sprite.gameObject.SetActive(true);
            check_sprite.spriteName = "icon_fail";
        }
    }

    /// <summary>
    /// The coin starts at scale zero and pops up over 0.5 s. After 0.1 s the check fades in and the
    /// count appears. After another 0.7 s the callback, if any, runs and the popup closes.
    /// </summary>
    private IEnumerator CoDailyReward(int index, Action callback = null)
    {
        Debugger.Assert(index >= 0, "AttendPopupHandler index >= 0");

        coloredPapaer.SetActive(true);

        tk2dSprite sprite = daily[index].GetComponent<tk2dSprite>();
        sprite.spriteId = sprite.GetSpriteIdByName("bg_item-opened");

        GameObject coinObj = daily[index].transform.Find("coin").gameObject;

        BMSoundHelper.Play("se_dailyreward");

        coinObj.SetActive(true);
        coinObj.transform.localScale = Vector3.zero;

        tk2dSprite coinSprite = coinObj.transform.Find("icon").GetComponent<tk2dSprite>();
        coinSprite.scale = Vector3.one * 0.75F;

        GameObject coinCount = coinObj.transform.Find("count").gameObject;
        coinCount.SetActive(false);

        coinObj.Popup(0.5f);

        yield return new WaitForSeconds(0.1f);

        daily[index].transform.Find("check").gameObject.FadeInRecursively(0.5f);

        coinCount.SetActive(true);

        yield return new WaitForSeconds(0.7f);

        if (callback != null)
            callback();

        Scene.ClosePopup("AttendPopup");
    }

    public void OnLeavePopup()
    {

    }

    private void OnClosePopup()
    {
        BMSoundHelper.Play("se_btnclick");

        confirmButton.SetActive(false);

        // This must run before the animation call because it sets reward.
        RewardCoin(todayIndex);

        GameObject item = daily[todayIndex].transform.Find("coin").gameObject;
        GameObject icon = item.transform.Find("icon").gameObject;
        // The icon's world position is converted into the camera's local space and scaled by 1.2
        // for the overlay animation. The popup closes only after that animation calls back into
        // CoDailyReward.
        coinInfo.CoinAnimation(cam.transform.InverseTransformPoint(icon.transform.position) * 1.2F, reward, () =>
        {
            StartCoroutine(CoDailyReward(todayIndex));
        });
    }

    /// <summary>
    /// Escape takes the same path as confirm, so it also claims today's reward.
    /// </summary>
    private void OnEscape()
    {
        OnClosePopup();
    }
}
