/*
 * Runs one play session of the puzzle. Entering the scene sets the title and background music,
 * then calls LoadLevel, which lays out the screen, starts a stage event, loads the board and saves
 * quick-resume data. The puzzle controller reports moves and clears through events. A clear
 * updates the level, package or daily records, plays the clear animations in a coroutine, and then
 * queues a popup whose callback loads the next level, replays the level or changes scene. The
 * static isProgressLevel flag pairs each DwattStart with one DwattEnd, and isVideoAdsQuit stops
 * the settings popup from opening when the app resumes from a rewarded ad.
 */
using System.Collections;
using PriveLio.Diagnostics;
using SeltaVex;
using UnityEngine;

public class PlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    /// <summary>
    /// Used to turn the free-coin icon's world position into camera-local space, where the coin
    /// animation starts.
    /// </summary>
    [SerializeField]
    private tk2dCamera cam;

    /// <summary>
    /// Turned on when the level is cleared, before the clear animations start.
    /// </summary>
    [SerializeField]
    private GameObject curtain;

    public tk2dTextMesh title;

    public GameObject topDown;

    public GameObject bottom;

    public GameObject bottomUp;

    public GameObject bottomDown;

    public GameObject btnBottom;

    public PuzzleCtrl puzzleCtrl;

    public GameObject hintPosition;

    public tk2dSprite freeCoin;

    public GameObject freeCoinIcon;

    public TopOverlayHandler coinInfo;
    
    private Vector3? posBeforeBounce;

    private Holoville.HOTween.Tweener bounceAnimation;

    /// <summary>
    /// Set true just before a rewarded ad is shown, so the resume that follows the ad does not open
    /// the settings popup.
    /// </summary>
    private bool isVideoAdsQuit;

    private int resetCount;

    // Time.time when the level was last loaded; its clear keeps the best play time from it.
    private float loadTime;

    /// <summary>
    /// Static, so it keeps its value across handler instances and scene reloads. A stage started in
    /// an earlier visit can still be closed as a failure by the next DwattStart.
    /// </summary>
    private static bool isProgressLevel = false;

    private void Update()
    {
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps exactly one handler attached each
        // time the object is re-enabled.
        this.puzzleCtrl.onPuzzleClear += OnClear;
        this.puzzleCtrl.onMouseCount += OnMouseCount;
    }

    private void OnDisable()
    {
        this.puzzleCtrl.onPuzzleClear -= OnClear;
        this.puzzleCtrl.onMouseCount -= OnMouseCount;
    }

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        Director.Instance.bgmName = "bg_play_classic";
        Director.Instance.BGMSetting();     

        // DailyMode일 경우
        if (GameMode.isDaily)
        {
            // The daily title shows the clear count plus one. With dailyCleard at 0 for this mode,
            // the title reads "<display> - 1".
            this.title.text = string.Format("{0} - {1}", DataContainer<Data.Root>.Data.currentPackage.display, DataContainer<Data.Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameMode.gameMode] + 1);
            this.title.Commit();
        }
        else
        {
            // Level numbers are zero-based, so num 4 shows "Level - 5".
            this.title.text = string.Format("Level - {0}", DataContainer<Data.Root>.Data.currentLevel.num + 1);
            this.title.Commit();
        }

        this.LoadLevel();

        // 처음 돌리기 튜토리얼만 적용
        if (DataContainer<Data.Root>.Data.currentPackage.isRotateMode &&
            DataContainer<Data.Root>.Data.tutorialdata.record.isFirstRotate == true)
        {
            // Queued only while the persisted isFirstRotate flag is true. The flag is cleared and
            // saved right away, so the tutorial appears once.
            Scene.QueuePopup("RotateTutorialPopup");
            DataContainer<Data.Root>.Data.tutorialdata.record.isFirstRotate = false;
            DataContainer<Data.Root>.Data.tutorialdata.SaveContext();
        }
    }

    public void OnLeaveScene()
    {
        // User data is saved before the board is removed and the music switches back to the title
        // track.
        DataContainer<Data.Root>.Data.userdata.SaveContext();

        Director.Instance.bgmName = "bg_title_classic";
        Director.Instance.BGMSetting();

        puzzleCtrl.RemoveBoard();
    }

    private void InitMapInfo()
    {
        // Moves the bottom button row to the banner's Y position, so the layout adapts to the
        // banner.
        float positionY = BlockBannerAnchor.GetBannerPositionY();
        Vector3 position = btnBottom.transform.localPosition;
        position.y = positionY;
        btnBottom.transform.localPosition = position;

        position = bottom.transform.localPosition;
        // bottomDown's Y is added to its parent's local Y, which places bottom where bottomDown
        // sits one level up.
        position.y = bottomDown.transform.parent.localPosition.y + bottomDown.transform.localPosition.y;
        bottom.transform.localPosition = position;

        position = topDown.transform.localPosition;
        position.y = BlockBannerAnchor.GetTopPositionY();
        topDown.transform.localPosition = position;

        position = puzzleCtrl.transform.localPosition;
        // Centers the board vertically at the midpoint between topDown and bottomUp (parent Y plus
        // local Y). For example, a top of 4 and a bottom of -2 give 1.
        position.y = (topDown.transform.localPosition.y + bottomUp.transform.parent.localPosition.y + bottomUp.transform.localPosition.y) / 2;
        puzzleCtrl.transform.localPosition = position;

        // The level's width and height must be in the coordinate data before the board loads. That
        // is why InitMapInfo runs ahead of puzzleCtrl.LoadLevel.
        BlocksCoordinate.coordinate.coordinate.width = DataContainer<Data.Root>.Data.currentLevel.width;
        BlocksCoordinate.coordinate.coordinate.height = DataContainer<Data.Root>.Data.currentLevel.height;

        // World positions are used here, unlike the local positions above.
        float availableHeight = topDown.transform.position.y - bottomUp.transform.position.y;
        if (BlocksCoordinate.coordinate.coordinate.SizeY * BlocksCoordinate.coordinate.defaultCoordinate.height > availableHeight)
        {
            // Shrinks the cell size only when the board is too tall. With 6 units available and a
            // default height of 10, size becomes 6 / 10 / 0.866 ≈ 0.693.
            BlocksCoordinate.coordinate.coordinate.size = availableHeight / BlocksCoordinate.coordinate.defaultCoordinate.height / 0.866f;
        }
    }

    private void LoadLevel()
    {
        resetCount = 0;
        // Resetting loadTime here also covers a replay or next level, so each play time is
        // measured from its own load.
        loadTime = Time.time;

        int countByOnePage = LevelSceneHandler.group;
        // Stores the page that holds this level. With num 23 and 10 levels per page, page becomes
        // 2.
        DataContainer<Data.Root>.Data.currentPackage.record.page = DataContainer<Data.Root>.Data.currentLevel.num / countByOnePage;
        DataContainer<Data.Root>.Data.currentPackage.SaveContext();

        // The order is layout first, then the stage event start, then the board load, then the
        // saves.
        InitMapInfo();

        // Dwatt 시작 등록
        DwattStart();

        // Board Reset
        this.puzzleCtrl.LoadLevel(DataContainer<Data.Root>.Data.currentLevel, false, DataContainer<Data.Root>.Data.currentPackage.isRotateMode, false);
        // Records the package and level so play can be resumed quickly later. A package clear
        // resets both values.
        DataContainer<Data.Root>.Data.options.record.quickPackageName = DataContainer<Data.Root>.Data.currentPackage.name;
        DataContainer<Data.Root>.Data.options.record.quickLevelIndex = DataContainer<Data.Root>.Data.currentLevel.num;

        DataContainer<Data.Root>.Data.options.SaveContext();
        DataContainer<Data.Root>.Data.userdata.SaveContext();

        // 동영상 광고
        SetVideoAds();
    }

    /// <summary>
    /// Switches the button between its active and dimmed sprite, shows or hides the icon, and turns
    /// its collider on or off, so the button cannot be tapped while no ad is available.
    /// </summary>
    private void SetVideoAds()
    {
        if (RewardAd.IsAdInterstitialReward("PlayScene"))
        {
            this.freeCoin.SetSprite("btn_rv_active");
            this.freeCoinIcon.SetActive(true);
            this.freeCoin.gameObject.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            this.freeCoin.SetSprite("btn_rv_dimd");
            this.freeCoinIcon.SetActive(false);
            this.freeCoin.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
    }

    private void OnClickVideoAds()
    {
        BMSoundHelper.Play("se_btnclick", false);
        isVideoAdsQuit = true; // true일 경우 세팅 팝업으로 들어가지 않는다
        // The reward is granted only when the callback reports success. A failed or skipped ad
        // changes nothing.
        RewardAd.ShowVideoAds("PlayScene", (isSuccess) =>
        {
            if (isSuccess)
            {
                // 보상
                int rewardCount = 5;
                // Each successful ad gives 5 coins, which are saved at once.
                PriveLio.Wallet.Gain("blockcoin", rewardCount);
                PriveLio.Wallet.Save();

                // 동영상 광고 보기 버튼 다시 설정
                SetVideoAds();

                // 코인 애니메이션
                this.coinInfo.CoinAnimation(cam.transform.InverseTransformPoint(this.freeCoinIcon.transform.position), rewardCount, () =>
                {
                    // The button is set up again after the coin animation finishes, as well as
                    // right after the reward.
                    SetVideoAds();
                });
            }
        });
    }

    /// <summary>
    /// Asks the controller to replay, then logs the event. Daily mode logs the package display name
    /// and clear count, and other modes log the package name and level number.
    /// </summary>
    private void OnClickReply()
    {
        this.puzzleCtrl.UseReply();

        resetCount = resetCount + 1;
        if (resetCount == 2)
        {
            resetCount = 0;
        }
        if (GameMode.isDaily)
        {
            DWATTHelper.logEvent("UseReply", DataContainer<Data.Root>.Data.currentPackage.display, DataContainer<Data.Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameMode.gameMode].ToString());
        }
        else
        {
            DWATTHelper.logEvent("UseReply", DataContainer<Data.Root>.Data.currentPackage.name, DataContainer<Data.Root>.Data.currentLevel.num.ToString());
        }
    }

    private void OnClickSetting()
    {
        BMSoundHelper.Play("se_btnclick", false);

        this.ShowSettingPopup();
    }

    private void OnClickHint()
    {
        BMSoundHelper.Play("se_usehint", false);

        // A hint costs 25 coins. With fewer coins the store popup opens instead.
        if (PriveLio.Wallet.GetItemCount("blockcoin") >= 25)
        {
            if (this.puzzleCtrl.UseHint() == true)
            {
                // 코인 제차감
                PriveLio.Wallet.Use("blockcoin", 25, null);
                // Coins are deducted only when UseHint returns true. For example, 30 coins drop to
                // 5 after a hint that succeeds, and stay at 30 if the hint is refused.
                PriveLio.Wallet.Save();

                if (GameMode.isDaily)
                {
                    DWATTHelper.logEvent("UseHint", DataContainer<Data.Root>.Data.currentPackage.display, DataContainer<Data.Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameMode.gameMode].ToString());
                }
                else
                {
                    DWATTHelper.logEvent("UseHint", DataContainer<Data.Root>.Data.currentPackage.name, DataContainer<Data.Root>.Data.currentLevel.num.ToString());
                }
            }        
        }
        else
        {
            Scene.QueuePopup("StorePopup");
        }
    }

    private void OnClickLevelClear()
    {
    }

    private void OnClickPackageClear()
    {
    }

    /// <summary>
    /// Fired by the controller when the puzzle is solved, with the number of moves made.
    /// </summary>
    private void OnClear(int moveCount)
    {
        Debugger.Assert(moveCount >= 0, "PlaySceneHandler moveCount >= 0");

        bool isFirstClear = false;
        bool isPackageClear = false;

        if (GameMode.isDaily)
        {
            DataContainer<Data.Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameMode.gameMode]++;
            DataContainer<Data.Root>.Data.dailypuzzledata.SaveContext();

            // Every daily clear counts as a first clear. Reaching 3 or more clears for this mode
            // counts as a package clear, so going from 2 to 3 opens the package popup.
            isFirstClear = true;
            isPackageClear = DataContainer<Data.Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameMode.gameMode] >= 3;
        }
        else
        {
            // Read before isClear is set below, so it reflects whether the level had been cleared
            // before this run.
            isFirstClear = !DataContainer<Data.Root>.Data.currentLevel.record.isClear;

            if (GameMode.isDaily)
            {
                DWATTHelper.logEvent("MoveCount", DataContainer<Data.Root>.Data.currentPackage.display, DataContainer<Data.Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameMode.gameMode].ToString(), moveCount.ToString());
            }
            else
            {
                DWATTHelper.logEvent("MoveCount", DataContainer<Data.Root>.Data.currentPackage.name, DataContainer<Data.Root>.Data.currentLevel.num.ToString(), moveCount.ToString());
            }

            DataContainer<Data.Root>.Data.currentLevel.record.isClear = true;
            // The record keeps the smallest move count seen.
            if (DataContainer<Data.Root>.Data.currentLevel.record.moveCount > moveCount)
            {
                DataContainer<Data.Root>.Data.currentLevel.record.moveCount = moveCount;
            }        
            // The play time record likewise keeps the shortest time, in seconds from load to clear.
            DataContainer<Data.Root>.Data.currentLevel.record.playTime = Mathf.Min(DataContainer<Data.Root>.Data.currentLevel.record.playTime, Time.time - loadTime);

            if (DataContainer<Data.Root>.Data.currentLevel.num + 1 < DataContainer<Data.Root>.Data.currentPackage.levels.Length)
            {
                // Unlocks the next level if one exists. With 20 levels, clearing num 18 unlocks
                // num 19.
                DataContainer<Data.Root>.Data.currentPackage.levels[DataContainer<Data.Root>.Data.currentLevel.num + 1].record.locked = false;
                DataContainer<Data.Root>.Data.currentPackage.levels[DataContainer<Data.Root>.Data.currentLevel.num + 1].SaveContext();
            }
            DataContainer<Data.Root>.Data.currentLevel.SaveContext();
            // The package is cleared only from its last level and only once. With 20 levels, num
            // 19 gives 20 >= 20.
            if (DataContainer<Data.Root>.Data.currentLevel.num + 1 >= DataContainer<Data.Root>.Data.currentPackage.levels.Length && DataContainer<Data.Root>.Data.currentPackage.record.isClear == false)
            {
                DataContainer<Data.Root>.Data.currentPackage.record.isClear = true;
                DataContainer<Data.Root>.Data.currentPackage.SaveContext();

                // 패키지 클리어 시에는 이전에 저장된 퀵 패키지 정보를 지우자
                DataContainer<Data.Root>.Data.options.record.quickPackageName = string.Empty;
                // Clearing the package also clears the quick-resume entry.
                DataContainer<Data.Root>.Data.options.record.quickLevelIndex = 0;
                DataContainer<Data.Root>.Data.options.SaveContext();

                // 퀘스트 리포트 Package Clear
                QuestReporter.PackageClear();
                // Quest reports for the package clear come before the flag that picks the package
                // popup.
                QuestReporter.Crown();

                isPackageClear = true;
            }
        }

        // Enabled before the coroutine starts, so it is already showing while the clear animations
        // play.
        this.curtain.SetActive(true);

        StartCoroutine(this.coClearPopupOpen(isFirstClear, isPackageClear));
    }

    /// <summary>
    /// Waits for the duration that ClearAnimation returns, plays the second animation, waits 1
    /// second, sends the quest reports, and then queues the package-clear popup or the regular
    /// clear popup.
    /// </summary>
    private IEnumerator coClearPopupOpen(bool isFirstClear, bool isPackageClear)
    {
        float clearTime = puzzleCtrl.ClearAnimation();
        yield return new WaitForSeconds(clearTime);

        puzzleCtrl.ClearAnimation2();
        yield return new WaitForSeconds(1.0f);

        // quest report
        QuestReporter.Time();
        QuestReporter.Turn();
        QuestReporter.Clear();

        // 패키지 클리어시에는 축하 팝업을 띄운다
        if (isPackageClear == true)
        {
            // The callback ends the stage event as a success, then branches on the popup's static
            // closeMessage rather than on its argument.
            Scene.QueuePopup("PackageClearPopup", null, (isOk) =>
            {
                this.DwattEnd(true);
                // "Ok" leaves the level. Daily mode shows the daily reward and then returns to the
                // intro. Other modes may flag the review popup and open the package scene with the
                // rotate-mode flag.
                if (PackageClearPopupHandler.closeMessage == "Ok")
                {
                    if (GameMode.isDaily)
                    {
                        Scene.QueuePopup("DailyRewardPopup", GameMode.gameMode, (isSuccess) =>
                        {
                            Scene.ChangeTo("IntroScene");
                        });
                    }
                    else
                    {
                        if (DataContainer<Data.Root>.Data.userdata.record.isReviewed == false)
                        {
                            Director.isShowReviewPopup = true;
                        }
                        if (DataContainer<Data.Root>.Data.currentPackage.isRotateMode)
                        {
                            Scene.ChangeTo("PackageScene", true);
                        }
                        else
                        {
                            Scene.ChangeTo("PackageScene", false);
                        }
                    }
                }
                else
                {
                    // Any other close message reloads currentLevel, so the same level is played
                    // again.
                    LoadLevel();
                }
            });
        }
        else
        {
            Scene.QueuePopup("ClearPopup", isFirstClear, (isOk) =>
            {
                this.DwattEnd(true);
                // The callback argument may be null. Only a true value goes on to
                // OnCloseClearPopup.
                if (isOk != null && (bool)isOk == true)
                {
                    OnCloseClearPopup();
                }
            });
        }
    }

    /// <summary>
    /// "Next" moves to the following level, or to the level list when a non-daily package has no
    /// more levels. "Replay" reloads the current level. Any other message does nothing.
    /// </summary>
    private void OnCloseClearPopup()
    {
        if (ClearPopupHandler.closeMessage == "Next")
        {
            if (GameMode.isDaily == false && DataContainer<Data.Root>.Data.currentLevel.num >= DataContainer<Data.Root>.Data.currentPackage.levels.Length - 1)
            {
                this.DwattEnd(false);
                Scene.ChangeTo("LevelScene");
            }
            else
            {
                if (GameMode.isDaily)
                {
                    // Each daily clear count owns a block of 100 levels, and the day of the year
                    // picks the slot within it. For example, day 32 with 1 clear picks index 31 +
                    // 100 = 131.
                    int dayOfYear = (System.DateTime.Today.DayOfYear - 1) % 100;

                    DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.currentPackage.levels[dayOfYear + DataContainer<Data.Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameMode.gameMode] * 100];
                    this.title.text = string.Format("{0} - {1}", DataContainer<Data.Root>.Data.currentPackage.display, DataContainer<Data.Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameMode.gameMode] + 1);
                    this.title.Commit();
                }
                else
                {
                    // Advances by level number. The check above makes sure num + 1 exists.
                    DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.currentPackage.levels[DataContainer<Data.Root>.Data.currentLevel.num + 1];
                    this.title.text = string.Format("Level - {0}", DataContainer<Data.Root>.Data.currentLevel.num + 1);
                    this.title.Commit();
                }
                LoadLevel();
            }
        }
        else if (ClearPopupHandler.closeMessage == "Replay")
        {
            // currentLevel is not changed, so the same level loads again with fresh counters.
            LoadLevel();
        }
    }

    /// <summary>
    /// Fired by the controller with the running move count.
    /// </summary>
    private void OnMouseCount(int moveCount)
    {
        Debugger.Assert(moveCount >= 0, "PlaySceneHandler moveCount >= 0");

        // Bounces the hint button every blockcount * 4 moves. With 5 blocks that happens at moves
        // 20, 40 and so on, and never at 0.
        if (moveCount != 0 && moveCount % (DataContainer<Data.Root>.Data.currentLevel.blockcount * 4) == 0)
        {
            HintTongTong();
        }
    }

    private void HintTongTong()
    {
        hintPosition.gameObject.Bounce(1f, 2, 1f, null);
    }

    /// <summary>
    /// On resume, restores normal time scale. It opens settings only if no popup is open, the
    /// current scene is PlayScene, and the resume did not follow an ad.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            Time.timeScale = 1f;

            if (Scene.IsPopupOpen() == false) {
                if (Scene.CurrentScene() != null && 
                    Scene.CurrentScene().name.Equals("PlayScene") &&
                    isVideoAdsQuit == false)
                {
                    ShowSettingPopup();
                }
            }
            // Cleared on every resume, so only the resume right after the ad is skipped.
            isVideoAdsQuit = false;
        }
    }

    private void OnEscape()
    {
        ShowSettingPopup();        
    }

    /// <summary>
    /// "BACK" ends the stage as a failure and leaves for the intro (daily) or the level list.
    /// "CLOSE" and a null message leave play as it is.
    /// </summary>
    private void ShowSettingPopup()
    {
        Scene.QueuePopup("SettingPopup", true, (message) =>
        {
            if (message != null)
            {
                if (((string)message).Equals("BACK"))
                {
                    this.DwattEnd(false);

                    if (GameMode.isDaily)
                    {
                        Scene.ChangeTo("IntroScene");
                    }
                    else
                    {
                        Scene.ChangeTo("LevelScene");
                    }
                }
                else if (((string)message).Equals("CLOSE"))
                {
                }
            }
        });
        // The flag is reset on every settings request and on every resume, so only the first
        // resume after an ad is skipped.
        isVideoAdsQuit = false;
    }

    /// <summary>
    /// Starts a stage event named after the package and level, for example "name_3" for level num
    /// 3, or after the display name and clear count in daily mode.
    /// </summary>
    private void DwattStart()
    {
        // 레벨 종료 되지 않은 경우에 다음 레벨 시작이 들어오면 fail로 로그 남김.
        if (isProgressLevel)
        {
            // A stage that was started but never ended is closed as a failure before the new one
            // is logged.
            DwattEnd(false);
        }

        if (GameMode.isDaily)
        {
            DWATTHelper.startStageEvent(DataContainer<Data.Root>.Data.currentPackage.display + "_" + DataContainer<Data.Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameMode.gameMode]);
        }
        else
        {
            DWATTHelper.startStageEvent(DataContainer<Data.Root>.Data.currentPackage.name + "_" + DataContainer<Data.Root>.Data.currentLevel.num);
        }
        isProgressLevel = true;
    }

    /// <summary>
    /// Sends the end event only while a stage is in progress: success with 0, failure with -1. The
    /// flag is then cleared, so repeated calls do nothing.
    /// </summary>
    private void DwattEnd(bool isSuccess)
    {
        if (isProgressLevel)
        {
            if (isSuccess)
            {
                DWATTHelper.endStageEvent(true, 0);
            }
            else
            {
                DWATTHelper.endStageEvent(false, -1);
            }
            isProgressLevel = false;
        }
    }
}
