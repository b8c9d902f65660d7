// Stand-in for the maker's consent and terms dialogs (BMGDPR, BMTerms): shown only for an EU/EEA region; the agreement given is kept in PlayerPrefs.
using System;
using System.Globalization;
using UnityEngine;

public static class BMGDPR
{
    public const string AgreeKey = "BMGDPR.agreed";
    const string Regions = " AT BE BG HR CY CZ DK EE FI FR DE GR HU IE IT LV LT LU MT NL PL PT RO SK SI ES SE IS LI NO GB ";

    // The region of the system culture (e.g. de-DE); a culture without a region is not in the EU.
    public static bool IsEU()
    {
        string name = CultureInfo.CurrentCulture.Name;
        if (name.IndexOf('-') < 0) return false;
        try { return Regions.Contains(" " + new RegionInfo(name).TwoLetterISORegionName + " "); }
        catch (ArgumentException) { return false; }
    }

    // No player to click here: the dialog is printed and the consent it asks for is recorded.
    public static void ShowGDPR(string policyUrl, Action<bool> callback)
    {
        Debug.Log("[consent] ShowGDPR " + CultureInfo.CurrentCulture.Name + ": agreed");
        PlayerPrefs.SetInt(AgreeKey, 1);
        PlayerPrefs.Save();
        if (callback != null) callback(true);
    }
}

public static class BMTerms
{
    const string AgreeKey = "BMTerms.agreed";

    public static bool IsTermsAgree()
    {
        return PlayerPrefs.GetInt(AgreeKey, 0) == 1;
    }

    public static void ShowTerms()
    {
        Debug.Log("[consent] ShowTerms: agreed");
        PlayerPrefs.SetInt(AgreeKey, 1);
        PlayerPrefs.Save();
    }
}
