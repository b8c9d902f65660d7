/*
 * Runs the daily reward popup, where the player opens one of three boxes to win coins.
 * OnEnterPopup takes a GameType and resets every animated piece to its start pose. A box click
 * runs coSelectAnimation: it draws the rewards through GetReward, which uses ShuppleList, and then
 * plays the reveal. OK or the video-ad button then credits coins and marks that game type's daily
 * reward as received. getCoinIndex and rewardCount pass the chosen box and the drawn values from
 * the reveal to those click handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Data;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Diagnostics;
using SeltaVex;

public class DailyRewardPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private tk2dCamera cam;
    [SerializeField] private GameObject curtain;
    public GameObject itemRoot;
    public GameObject ribbon;
    public GameObject btnRoot;
    public tk2dTextMesh title;
    public GameObject messageRoot;
    public tk2dSprite clearstarbg;
    public tk2dSprite clearstarbg2;
    public GameObject shine;
    public tk2dTextMesh message1;
    public tk2dTextMesh message2;
    public GameObject[] items;
    public tk2dSprite[] boxs;
    public GameObject[] hints;
    public tk2dTextMesh[] hintcounts;
    public ParticleSystem[] particleSystems;
    public GameObject block;
    public GameObject btnGet;
    public GameObject btnVideoAds;
    public TopOverlayHandler coinInfo;
    public static string closeMessage;

    /// <summary>
    /// Game type passed to OnEnterPopup; it picks the ad placement name and the dailyRecived slot
    /// to mark.
    /// </summary>
    GameType gameType;
    /// <summary>
    /// Index of the box the player opened, set when the reveal starts and read by the grant
    /// handlers.
    /// </summary>
    int getCoinIndex;

    /// <summary>
    /// Coin values for all three boxes in box order, filled by GetReward; it is empty until a box
    /// has been chosen.
    /// </summary>
    List<int> rewardCount = new List<int>();

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        // The param must be a boxed GameType, or this cast throws.
        gameType = (GameType)param;

        block.SetActive(false);

        messageRoot.gameObject.transform.localScale = Vector3.one;
        title.gameObject.transform.localScale = Vector3.zero;
        // Title, items, message, shine and buttons start at zero scale so that
        // coClearPopupAnimation and coSelectAnimation can grow them in; the ribbon starts
        // flattened.
        itemRoot.gameObject.transform.localScale = Vector3.zero;
        messageRoot.gameObject.transform.localScale = Vector3.zero;
        shine.transform.localScale = Vector3.zero;
        
        btnRoot.gameObject.SetActive(true);
        btnRoot.gameObject.transform.localScale = Vector3.zero;
        ribbon.gameObject.transform.localScale = new Vector3(0, 0.5f, 1);

        message1.gameObject.transform.localScale = Vector3.one;
        message2.gameObject.transform.localScale = Vector3.zero;
        // Looping over boxs.Length also indexes hints and items, so those arrays must be at least
        // as long as boxs.
        for (int i = 0; i < boxs.Length; i++)
        {
            boxs[i].gameObject.SetActive(true);
            boxs[i].transform.localScale = Vector3.one;
            hints[i].gameObject.SetActive(false);
            items[i].gameObject.transform.localScale = Vector3.one;
        }

        // The reveal moves the items, so they are put back in a row each time the popup opens.
        items[0].transform.localPosition = new Vector3(-3.7f, 0, 0);
        items[1].transform.localPosition = new Vector3(0, 0, 0);
        items[2].transform.localPosition = new Vector3(3.7f, 0, 0);

        StartCoroutine(coClearPopupAnimation());

        CommonAnimation.StartFadeInOutAnimation(clearstarbg, 1f);
        CommonAnimation.StartFadeInOutAnimation(clearstarbg2, 1.2f);

        SetVideoAds();
    }

    public void OnLeavePopup()
    {
        CommonAnimation.StopFadeInOutAnimation(clearstarbg);
        CommonAnimation.StopFadeInOutAnimation(clearstarbg2);
    }

    void SetVideoAds()
    {
        // The placement key joins a fixed prefix and the game type name, and OnClickVideoAds uses
        // the same key.
        if(RewardAd.IsAdInterstitialReward("DailyRewardPopup_" + gameType.ToString()))
        {
            btnVideoAds.SetActive(true);
            // When the ad button shows, the Get button moves 2 units lower to make room for it.
            btnGet.transform.localPosition = new Vector3(0, -2.14f, -2f);
        }
        else
        {
            btnVideoAds.SetActive(false);
            btnGet.transform.localPosition = new Vector3(0, -0.14f, -2f);
        }
    }
    void OnClickVideoAds()
    {
        BMSoundHelper.Play("se_btnclick");
        // The ad path grants twice the drawn amount, and only when the callback reports success.
        // On failure nothing changes and the buttons stay up.
        RewardAd.ShowVideoAds("DailyRewardPopup_" + gameType.ToString(), (bool isSuccess) =>
        {
            if(isSuccess)
            {
                btnRoot.gameObject.SetActive(false);
                Wallet.Gain("blockcoin", rewardCount[getCoinIndex] * 2);
                Wallet.Save();

                // Marks today's reward for this game type as taken and saves it before the coin
                // animation plays.
                DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[(int)gameType] = true;
                DataContainer<Root>.Data.dailypuzzledata.SaveContext();

                // The hint's world position is converted into camera-local space so the coins fly
                // from the opened box.
                coinInfo.CoinAnimation(cam.transform.InverseTransformPoint(hints[getCoinIndex].transform.position), rewardCount[getCoinIndex]*2, () =>
                {
                    Scene.ClosePopup("DailyRewardPopup");
                });
            }
            else
            {
                
            }
        });
    }

    void OnClickOK()
    {
        BMSoundHelper.Play("se_btnclick");

        // Hides the buttons before granting, so they are gone while the coin animation plays and
        // the popup closes.
        btnRoot.gameObject.SetActive(false);
        Wallet.Gain("blockcoin", rewardCount[getCoinIndex]);
        Wallet.Save();

        DataContainer<Root>.Data.dailypuzzledata.record.dailyRecived[(int)gameType] = true;
        DataContainer<Root>.Data.dailypuzzledata.SaveContext();

        coinInfo.CoinAnimation(cam.transform.InverseTransformPoint(hints[getCoinIndex].transform.position), rewardCount[getCoinIndex], () =>
        {
            Scene.ClosePopup("DailyRewardPopup");
        });
    }

    void OnClickBox1()
    {
        BMSoundHelper.Play("se_btnclick");
        StartCoroutine(coSelectAnimation(0));
    }

    void OnClickBox2()
    {
        
        BMSoundHelper.Play("se_btnclick");
        StartCoroutine(coSelectAnimation(1));
    }

    void OnClickBox3()
    {
        BMSoundHelper.Play("se_btnclick");
        StartCoroutine(coSelectAnimation(2));
    }

    /// <summary>
    /// Builds a new list in random order by taking random elements out of the argument one at a
    /// time. The argument is left empty. Unity's integer Random.Range excludes its upper bound, so
    /// idx stays in range.
    /// </summary>
    List<T> ShuppleList<T>(List<T> suppleTarget)
    {
        List<T> suppledList = new List<T>();

        while (suppleTarget.Count > 0)
        {
            int idx = Random.Range(0, suppleTarget.Count);
            suppledList.Add(suppleTarget[idx]);
            suppleTarget.RemoveAt(idx);
        }

        return suppledList;
    }

    /// <summary>
    /// Draws the coin value for the chosen box and shuffles the other values onto the remaining
    /// boxes. rate runs from 1 to 100: 1–40 gives 5 (40%), 41–75 gives 7 (35%), and 76–100 gives 10
    /// (25%).
    /// </summary>
    List<int> GetReward(int index)
    {
        Debugger.Assert(index >= 0, "DailyClearPopupHandler index >= 0");

        int rate = Random.Range(1, 101);
        int reward = 5;
        if(rate <= 40)
        {
            reward = 5;
        }
        else if(rate <= 75)
        {
            reward = 7;
        }
        else
        {
            reward = 10;
        }

        List<int> fixedRewordList = new List<int>() { 5, 7, 10 };
        fixedRewordList = ShuppleList<int>(fixedRewordList);

        // Swaps so the chosen slot holds the drawn value. Example: shuffled [10,5,7], index 0 and
        // reward 7 give find_index 2, and the result is [7,5,10].
        if (fixedRewordList[index] != reward)
        {
            int find_index = fixedRewordList.FindIndex((int item) =>
            {
                return item == reward;
            });

            Debugger.Assert(find_index >= 0, "Daily reward findIndex < 0");
            fixedRewordList[find_index] = fixedRewordList[index];
            fixedRewordList[index] = reward;
        }

        // Each hint label i shows list element i, so the boxes left unopened show the values the
        // player missed.
        for (int i = 0; i < hintcounts.Length; i++)
        {
            hintcounts[i].text = "x" + fixedRewordList[i];
            hintcounts[i].Commit();
        }

        return fixedRewordList;
    }

    /// <summary>
    /// Plays the reveal: the chosen box shakes and bursts, then the other boxes do the same. The
    /// chosen item then moves to the centre while the rest drop away, followed by the ribbon, the
    /// message swap and the buttons. Roughly 3 seconds of waits in all.
    /// </summary>
    IEnumerator coSelectAnimation(int index)
    {
        Debugger.Assert(index >= 0, "DailyClearPopupHandler index >= 0");

        getCoinIndex = index;
        // block stays active from the choice until the last step.
        block.SetActive(true);

        rewardCount = GetReward(index);

        // Adds the plural "S" for counts above 1.
        message2.text = string.Format("{0} NEW COIN{1}!", rewardCount[index], rewardCount[index]>1 ? "S" : string.Empty);
        message2.Commit();

        Sequence seq = new Sequence();
        seq.Insert(0.0f, boxs[index].gameObject.Bounce(0.2f, 2, 0.2f, null));
        seq.Insert(0.0f, boxs[index].gameObject.ShakeRot(1, 7));
        // The rotation is reset before the sequence plays so every shake starts from upright.
        boxs[index].transform.localRotation = Quaternion.identity;
        seq.Play();

        yield return new WaitForSeconds(0.4f);
        HOTween.To(boxs[index].transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Ease(EaseType.EaseInBack));
        yield return new WaitForSeconds(0.1f);
        particleSystems[index].Play();
        BMSoundHelper.Play("se_gethint");
        yield return new WaitForSeconds(0.1f);
        boxs[index].gameObject.SetActive(false);
        hints[index].gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);


        for (int i = 0; i < boxs.Length; i++)
        {
            if (i == index)
                continue;

            Sequence seq2 = new Sequence();
            seq2.Insert(0.0f, boxs[i].gameObject.Bounce(0.2f, 2, 0.2f, null));
            seq2.Insert(0.0f, boxs[i].gameObject.ShakeRot(1, 7));
            boxs[i].transform.localRotation = Quaternion.identity;
            seq2.Play();
        }

        yield return new WaitForSeconds(0.4f);

        for (int i = 0; i < boxs.Length; i++)
        {
            if (i == index)
                continue;

            HOTween.To(boxs[i].transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Ease(EaseType.EaseInBack));
        }

        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < boxs.Length; i++)
        {
            if (i == index)
                continue;

            particleSystems[i].Play();
        }

        BMSoundHelper.Play("se_gethint");
        yield return new WaitForSeconds(0.1f);


        for (int i = 0; i < boxs.Length; i++)
        {
            if (i == index)
                continue;

            boxs[i].gameObject.SetActive(false);
            hints[i].gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(0.5f);

        BMSoundHelper.Play("se_questreward");
        // The winning item slides to the centre and grows to 1.5x; the others fall to y = -20.
        HOTween.To(items[index].transform, 0.3f, new TweenParms().Prop("localPosition", Vector3.zero));
		HOTween.To(items[index].gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * 1.5f));
        for (int i = 0; i < items.Length; i++)
        {
            if (i == index)
                continue;

            HOTween.To(items[i].transform, 0.8f, new TweenParms().Prop("localPosition", new Vector3(items[i].transform.localPosition.x, -20f, 0)));
        }
        yield return new WaitForSeconds(0.3f);
        HOTween.To(ribbon.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.EaseOutBack));
        HOTween.To(shine.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.EaseOutBack));

        yield return new WaitForSeconds(0.3f);

        HOTween.To(message1.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.zero));
        yield return new WaitForSeconds(0.3f);
        HOTween.To(message2.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));

        yield return new WaitForSeconds(0.3f);
        // The buttons reach full size only here, after rewardCount and getCoinIndex have been set.
        HOTween.To(btnRoot.gameObject.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.EaseOutBack));



        block.SetActive(false);

    }

    /// <summary>
    /// Pops in the item row, the title and the message, 0.1 s apart.
    /// </summary>
    IEnumerator coClearPopupAnimation()
    {
        BMSoundHelper.Play("se_clearpopup");
        itemRoot.gameObject.Popup(0.5f);

        yield return new WaitForSeconds(0.1f);
        title.gameObject.Popup(0.5f);

        yield return new WaitForSeconds(0.1f);
        messageRoot.gameObject.Popup(0.5f);
    }
}
