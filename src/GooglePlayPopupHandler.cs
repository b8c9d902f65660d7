/*
 * Manages the social-platform popup. It shows each pair of achievement and leaderboard buttons as
 * enabled or disabled to match sign-in state. It signs the player in or out on request. Before the
 * achievements or leaderboard UI opens, it syncs achievement data. Both "show" buttons do nothing
 * offline. When signed out, they authenticate first and hold a "Loading" lock until sync finishes
 * or sign-in fails. The button state is refreshed on entry and again shortly after the app
 * resumes.
 */
using UnityEngine;

public class GooglePlayPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private PlaneMeshObject bg;
    [SerializeField] private tk2dCamera cam;

    public GameObject achievement;
    public GameObject achievementOff;
    public GameObject leaderboard;
    public GameObject leaderboardOff;

    public GameObject signIn;
    public GameObject signOut;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        SetBtn();
    }

    public void OnLeavePopup()
    {

    }

    /// <summary>
    /// Opens the leaderboard. If the player is already signed in, it syncs first; otherwise it
    /// authenticates, then syncs. Scene.Unlock is called on every path that took the lock.
    /// </summary>
    void OnClick_Form_btn_Leaderboard()
    {
        BMSoundHelper.Play("se_btnclick");

        // Offline, the tap only plays the click sound.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        if (Social.localUser.authenticated)
        {
            Scene.Lock("Loading");

            AchievementReporter.SyncSocial(() =>
            {
                Scene.Unlock();
                PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();
            });
        }
        else
        {
            Scene.Lock("Loading");
            PriveLio.Context.SocialPlatformBase.Authenticate((bool success) =>
            {
                if (success)
                {
                    Debug.Log("SocialInit success");
                    AchievementReporter.SyncSocial(()=>
                    {
                        Scene.Unlock();
                        PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();
                    });
                }
                else
                {
                    Scene.Unlock();
                    Debug.LogWarning("SocialInit Fail");
                }
            });
        }
    }

    /// <summary>
    /// Same flow as the leaderboard button, but it ends by opening the achievements UI.
    /// </summary>
    void OnClick_Form_btn_Achievement()
    {
        BMSoundHelper.Play("se_btnclick");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        if (Social.localUser.authenticated)
        {
            Scene.Lock("Loading");
            
            AchievementReporter.SyncSocial(()=>
            {
                Scene.Unlock();
                PriveLio.Context.SocialPlatformBase.ShowAchievementsUI();
            });
        }
        else
        {
            Scene.Lock("Loading");
            PriveLio.Context.SocialPlatformBase.Authenticate((bool success) =>
            {
                if (success)
                {
                    Debug.Log("SocialInit success");
                    AchievementReporter.SyncSocial(()=>
                    {
                        Scene.Unlock();
                        PriveLio.Context.SocialPlatformBase.ShowAchievementsUI();
                    });
                }
                else
                {
                    Scene.Unlock();
                    Debug.LogWarning("SocialInit Fail");
                }
            });
        }
    }

    void OnClick_Form_btn_Close()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("GooglePlayPopup");
    }

    /// <summary>
    /// Signs out locally and switches every button to its signed-out look at once, without waiting
    /// for a callback.
    /// </summary>
    void OnClick_Form_btn_SignOut()
    {
        BMSoundHelper.Play("se_btnclick");

        PriveLio.Context.SocialPlatformBase.UnAuthenticate();
        achievement.SetActive(false);
        achievementOff.SetActive(true);
        leaderboard.SetActive(false);
        leaderboardOff.SetActive(true);
        signIn.SetActive(true);
        signOut.SetActive(false);
    }

    /// <summary>
    /// Signs in and then sets the buttons from the result. Both outcomes unlock the scene first.
    /// </summary>
    void OnClick_Form_btn_SignIn()
    {
        BMSoundHelper.Play("se_btnclick");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        Scene.Lock("Loading");
        PriveLio.Context.SocialPlatformBase.Authenticate((bool success) =>
        {
            if(success)
            {
                Scene.Unlock();
                achievement.SetActive(true);
                achievementOff.SetActive(false);
                leaderboard.SetActive(true);
                leaderboardOff.SetActive(false);
                signIn.SetActive(false);
                signOut.SetActive(true);
            }
            else
            {
                Scene.Unlock();
                achievement.SetActive(false);
                achievementOff.SetActive(true);
                leaderboard.SetActive(false);
                leaderboardOff.SetActive(true);
                signIn.SetActive(true);
                signOut.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Shows the enabled buttons and Sign Out only when the device is online and the local user is
    /// authenticated; anything else gets the disabled look and Sign In.
    /// </summary>
    void SetBtn()
    {
        signIn.SetActive(false);

        if (Application.internetReachability != NetworkReachability.NotReachable &&
            Social.localUser.authenticated)
        {
            achievement.SetActive(true);
            achievementOff.gameObject.SetActive(false);
            leaderboard.SetActive(true);
            leaderboardOff.SetActive(false);
            signIn.SetActive(false);
            signOut.SetActive(true);
        }
        else
        {
            achievement.SetActive(false);
            achievementOff.SetActive(true);
            leaderboard.SetActive(false);
            leaderboardOff.SetActive(true);
            signIn.SetActive(true);
            signOut.SetActive(false);
        }
    }

    /// <summary>
    /// On resume, SetBtn runs after 0.8 s. Invoke finds the method by its name string, so renaming
    /// SetBtn would silently break this.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused == false)
        {
            this.Invoke("SetBtn", 0.8f);
        }
    }

    /// <summary>
    /// Unlike the other popups' Escape handlers, this one also plays the click sound.
    /// </summary>
    void OnEscape()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("GooglePlayPopup");
    }
}
