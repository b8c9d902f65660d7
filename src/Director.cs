/*
 * Runs the app's startup, scene-launch and ad setup on a singleton component. Awake initializes
 * the platform layer, the Facebook SDK and, unless UncleBill.IsRich is true, the ad manager and
 * resume-ad manager; after the singleton base setup it initializes an analytics client. Start
 * numbers levels, may show terms, sets input and frame rate, switches to IntroScene, applies the
 * saved sound options and subscribes to wallet changes. From then on, wallet changes turn ads off
 * or banners on, each frame drains OverlayQue, and pausing or quitting registers an alarm.
 */
using UnityEngine;
using System;
using PriveLio;

public class Director : SingletonMonoBehaviour<Director> {
    public GameObject topOverlay;
    public static Banner adMobBanner = null;
    [HideInInspector] public string bgmName = "bg_title_classic";
    private bool sendTokenToAppsFlyer = false;
    public string dataPostfix;
    public int levelClearCount;
    /// <summary>
    /// Set only by SFXSetting: 1 when the saved sfx option is on, 0 when it is off.
    /// </summary>
    [HideInInspector] public float volumeRate = 0.0f;
    public static bool isShowReviewPopup = false;

    void OnGUI(){        
        GUI.Label(new Rect(0, 0, 1, 1), string.Empty);
    }

    protected override void Awake(){
        Screen.fullScreen = false;
        
        PriveLio.Platform.Init();
        // ActivateApp needs an initialized SDK, so when it is not yet ready the call is deferred
        // to the Init callback.
        if ( Facebook.Unity.FB.IsInitialized )
        {
            Facebook.Unity.FB.ActivateApp();
        }
        else
        {
            Facebook.Unity.FB.Init( () => {
                Facebook.Unity.FB.ActivateApp();
            });
        }
        


        // Ads start only for players who are not IsRich; OnChangedItem stops or restores them
        // later as the wallet changes.
        if (!PriveLio.Store.UncleBill.IsRich)
        {
           
            var adManager = Context.AdManager;
            adManager.Run();

            string resumeAdUnitId = "YOUR_ADMOB_RESUME_AD_UNIT_ID";

            ResumeAdManager.Initialize(gameObject, resumeAdUnitId);
            // On the first run, interstitials are held back through SkipInterstitial(120f).
            if (Context.BMPlatform.isFirstRun)
            {
                adManager.SkipInterstitial(120f);
            }
        }

        base.Awake();
        // Everything above this line runs even when IsValid reports false; only the analytics
        // setup below is skipped.
        if (!IsValid()) return;
        const string platformPrefix = "_private";
        const string platformUrl = "http://playtomic.example:3000/";
        // The second key is the app ID with "_private" appended, e.g. ID "abc" gives
        // "abc_private".
        Playtomic.Initialize(Context.BMPlatform.appID, Context.BMPlatform.appID + platformPrefix, platformUrl);
    }

    void Update(){
        OverlayQue.Process();
    }

    void Start(){
        // Runs before the intro scene loads, so level numbers are in place before anything reads
        // them.
        SetLevelNumber();

        // The terms dialog is shown only when the system language is Korean and no agreement is
        // stored yet.
        if (Application.systemLanguage == SystemLanguage.Korean && !BMTerms.IsTermsAgree())
            BMTerms.ShowTerms();

        Handheld.StopActivityIndicator();
        Input.multiTouchEnabled = false;

        Application.targetFrameRate = 60;
        Scene.EnableAndroidEscapeEvent = true;

        Scene.ChangeTo("IntroScene", null);

        bgmName = "bg_title_classic";
        BGMSetting();
        SFXSetting();

        DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "OUT");
        Wallet.itemChangedCallback += OnChangedItem;
        RegisterExceptionHandler();
    }

    public void BGMSetting()
    {
        // Reads the saved bgm flag on each call, so calling it again after the option changes
        // applies the new value.
        if (DataContainer<Data.Root>.Data.options.record.bgm)     
            BMSoundHelper.PlayBGM(bgmName);
        
        else
            BMSoundHelper.StopBGM();
    }

    public void SFXSetting()
    {
        if (DataContainer<Data.Root>.Data.options.record.sfx)
            volumeRate = 1.0f;
        else
            volumeRate = 0.0f;
    }

    /// <summary>
    /// Numbers each level by its index within its own package, restarting at 0 for every package; a
    /// package with three levels gets 0, 1 and 2.
    /// </summary>
    void SetLevelNumber()
    {
        foreach (Data.Package p in DataContainer<Data.Root>.Data.packages)
        {
            for (int i = 0; i < p.levels.Length; i++)
            {
                p.levels[i].num = i;
            }
        }
    }
    /// <summary>
    /// Ignores which item changed and by how much; it rechecks IsRich on every wallet change,
    /// stopping all ads and the resume manager or turning the banner back on.
    /// </summary>
    void OnChangedItem(InventoryItem item, int count)
    {
        if (PriveLio.Store.UncleBill.IsRich)
        {
            Context.AdManager.Stop();
            if (BannerAnchor.BannerActive)
            {
                BannerAnchor.BannerActive = false;
            }

            ResumeAdManager.DeInitialize(gameObject);
        }
        else
        {
            if (!BannerAnchor.BannerActive)
            {
                BannerAnchor.BannerActive = true;
            }

        }
    }

    void OnApplicationPause(bool paused)
    {
        // The alarm is registered only when the app goes to the background, not when it resumes.
        if (paused)
        {
            BlockAlarm.RegisterAlarm();            
        }
    }

    void OnApplicationQuit()
    {
        BlockAlarm.RegisterAlarm();
    }

    public void RegisterExceptionHandler()
    {
        AppDomain domain = AppDomain.CurrentDomain;
        domain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionEventHandler);
    }
    /// <summary>
    /// Logs the unhandled exception as an error: its type, message and stack trace.
    /// </summary>
    public void UnhandledExceptionEventHandler(System.Object sender, UnhandledExceptionEventArgs args)
    {
        object e = args.ExceptionObject;
        // The log text comes from the exception object's ToString, which normally includes its
        // type, message and stack trace; empty text is not logged.
        string log = e.ToString();
        if (string.IsNullOrEmpty(log))
            return;
        PriveLio.Diagnostics.Debugger.LogError(log);
    }

    public void TopOverlayEnable(bool isEnable)
    {
        topOverlay.SetActive(isEnable);
    }
}
