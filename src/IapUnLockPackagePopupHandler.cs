/*
 * Offers a locked package for coins. The package is read from DataContainer at entry, and its iap
 * string is shown as the price. Buying with enough coins unlocks and saves the package, spends the
 * coins and closes with true; short of coins, it opens the store instead.
 */
using UnityEngine;
using PriveLio;
using Data;

public class IapUnLockPackagePopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    public tk2dTextMesh nameText;
    public tk2dTextMesh coinCount;
    public tk2dTextMesh itemPrice;

    /// <summary>
    /// The package captured in OnEnterPopup; OnClick_buy reads and changes this same object.
    /// </summary>
    Package data;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        data = DataContainer<Root>.Data.currentPackage;
        nameText.text = data.display;
        coinCount.text = string.Format("{0}", data.iap == null ? string.Empty : data.iap);
        coinCount.Commit();

        // A null iap shows as empty text, and the buy handler then does nothing.
        itemPrice.text = data.iap == null ? string.Empty : data.iap;
        itemPrice.Commit();

        itemPrice.SetTextScale(7);
    }

    public void OnLeavePopup()
    {

    }

    void OnClick_buy()
    {
        BMSoundHelper.Play("se_btnclick");
        if (data.iap == null)
        {
            return;
        }

        // iap is parsed as a plain integer, so a non-numeric string makes Convert.ToInt32 throw a
        // FormatException.
        int priceCount = System.Convert.ToInt32(data.iap);

        if (priceCount > Wallet.GetItemCount("blockcoin"))
        {
            // Opens the store only if it is not already the current popup, so repeated taps do not
            // stack store popups.
            if (Scene.IsPopupOpen() == true && Scene.CurrentPopup().name.Equals("StorePopup"))
            {
                return;
            }
            Scene.ShowPopup("StorePopup");
            return;
        }

        // Marks the package as unlocked and newly unlocked and saves it; coins are deducted and
        // the wallet saved after that.
        data.record.isLocked = false;
        data.record.isNewUnlock = true;
        data.SaveContext();

        Wallet.Use("blockcoin", priceCount);
        Wallet.Save();


        DWATTHelper.logEvent("BuyPackage", new object[]{ data.name, string.Empty });

        // true tells the caller the purchase went through; close and Escape pass false.
        Scene.ClosePopup("IapUnLockPackagePopup", true);

    }

    void OnClick_close()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("IapUnLockPackagePopup", false);
    }

    void OnEscape()
    {
        Scene.ClosePopup("IapUnLockPackagePopup", false);
    }
}
