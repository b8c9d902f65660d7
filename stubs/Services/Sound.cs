// Stand-in for the maker's sound helper (BMSoundHelper): prints what plays; the BGM and SFX switches are kept in PlayerPrefs.
using UnityEngine;

public static class BMSoundHelper
{
    public static string CurrentBGM;   // the BGM asked for last, null when stopped

    public static bool EnableBGM
    {
        get { return PlayerPrefs.GetInt("BMSoundHelper.BGM", 1) == 1; }
        set
        {
            PlayerPrefs.SetInt("BMSoundHelper.BGM", value ? 1 : 0);
            PlayerPrefs.Save();
            Debug.Log("[sound] BGM " + (value ? "on" : "off") + (value && CurrentBGM != null ? ", playing " + CurrentBGM : ""));
        }
    }

    public static bool EnableSFX
    {
        get { return PlayerPrefs.GetInt("BMSoundHelper.SFX", 1) == 1; }
        set
        {
            PlayerPrefs.SetInt("BMSoundHelper.SFX", value ? 1 : 0);
            PlayerPrefs.Save();
            Debug.Log("[sound] SFX " + (value ? "on" : "off"));
        }
    }

    /// <summary>
    /// No audio plays in this stub; a call only logs a line, and only while SFX is on.
    /// </summary>
    public static void Play(string name, bool loop = false, float volume = 1f)
    {
        if (EnableSFX) Debug.Log("[sound] play " + name + (loop ? " (loop)" : "") + (volume != 1f ? " volume " + volume : ""));
    }

    public static void PlayBGM(string name)
    {
        CurrentBGM = name;
        if (EnableBGM) Debug.Log("[sound] BGM " + name);
    }

    public static void StopBGM()
    {
        if (CurrentBGM != null) Debug.Log("[sound] BGM stopped");
        CurrentBGM = null;
    }

    internal static void ResetStandIn() { CurrentBGM = null; }
}
