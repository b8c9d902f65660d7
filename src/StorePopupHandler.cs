/*
 * Runs the store popup that sells coin packs and an ad-removal item, and offers a purchase
 * restore. DoDataExchange and a successful ad-removal purchase swap the ad-removal button for its
 * disabled version once the Wallet holds "adfree". Each purchase locks the scene with "Loading",
 * calls StoreService, and unlocks in the callback. A successful purchase is reported to
 * QuestReporter and logged by BuyLog.
 */
using System;
using PriveLio;
using UnityEngine;


public class StorePopupHandler : MonoBehaviour, IPopupWnd {
	[SerializeField] private tk2dCamera cam = null;
	[SerializeField] private GameObject curtain = null;
	
	public GameObject removeads = null;
	public GameObject removeadsdisable = null;
	
	public void DoDataExchange () {
		if(Wallet.GetItemCount("adfree") > 0)
		{
			removeads.SetActive(false);
			removeadsdisable.SetActive(true);
		}
		else
		{
			removeads.SetActive(true);
			removeadsdisable.SetActive(false);
		}	
	}
	
	public void OnEnterPopup (object param) {
	}
	
	public void OnLeavePopup () {
	}
	
	void OnClickRestore () {
		BMSoundHelper.Play("se_btnclick");
		Scene.Lock("Loading");
		StoreService.ProcessRestoreAllPurchases((bool success) => {
			Scene.Unlock();
		});
	}
	
	void OnClickRemoveads () {
		BMSoundHelper.Play("se_btnclick");
		// Once "adfree" is owned, a click only plays the sound; no store call is made.
		if(Wallet.GetItemCount("adfree")>0)
		{
			return;
		}
		else
		{
			ShopItem shopItem = Context.UncleBill.GetShopItemByID("adfree");
			Scene.Lock("Loading");
			StoreService.ProcessBuyItem(shopItem, (bool succese) => {
				// Here the unlock comes before the success check. A failed purchase leaves both
				// buttons as they were.
				Scene.Unlock();
				if(succese)
				{
					removeads.SetActive(false);
					removeadsdisable.SetActive(true);
					
					QuestReporter.PurchaseaAdfree();
					
					BuyLog("adfree");
				}
			});
		}
	}
	
	void OnClickCoin240 () {
		BMSoundHelper.Play("se_btnclick");
		BuyCoin("blockcoin240");
	}
		
	void OnClickCoin720 () {
		BMSoundHelper.Play("se_btnclick");
		BuyCoin("blockcoin720");
	}
		
	void OnClickCoin1340 () {
		BMSoundHelper.Play("se_btnclick");
		BuyCoin("blockcoin1340");
	}
		
	void OnClickCoin2940 () {
		BMSoundHelper.Play("se_btnclick");
		BuyCoin("blockcoin2940");
	}
		
	void OnClickCoin6240 () {
		BMSoundHelper.Play("se_btnclick");
		BuyCoin("blockcoin6240");
	}

	void BuyCoin (string name) {
		ShopItem shopItem = Context.UncleBill.GetShopItemByID(name);
		Scene.Lock("Loading");
		StoreService.ProcessBuyItem(shopItem, (bool succese) => {
			if(succese)
			{
				QuestReporter.PurchaseCoin();
				
				BuyLog(name);
			}
			// For coins, the unlock runs after reporting, on success and on failure alike.
			Scene.Unlock();
		});
	}

	/// <summary>
	/// Logs how many days have passed since the last play, along with the item and a
	/// "package_level_stars" tag, for example "P_4_12".
	/// </summary>
	void BuyLog (string name) {
		// lastPlayed defaults to now, which gives 0 days when the "installed" key is absent.
		DateTime lastPlayed = System.DateTime.UtcNow;
		
		if(PlayerPrefs.HasKey("installed"))
		{
			// DateTime.Parse throws if the stored "lastPlayed" string is missing or can't be
			// parsed.
			lastPlayed = DateTime.Parse(PlayerPrefs.GetString("lastPlayed"));
		}
		
		// Days counts only whole days, so a gap of 3.5 days logs 3.
		TimeSpan timeSpan = System.DateTime.Now - lastPlayed;
		
		DWATTHelper.logEvent("BuyItemDay", name, timeSpan.Days, DataContainer<Data.Root>.Data.options.record.quickPackageName + string.Format("_{0}_{1}", DataContainer<Data.Root>.Data.options.record.quickLevelIndex, DataContainer<Data.Root>.Data.StarCount()));
	}
	
	void OnClickClose () {
		BMSoundHelper.Play("se_btnclick");
		Scene.ClosePopup("StorePopup");
	}
	
	void OnEscape () {
		BMSoundHelper.Play("se_btnclick");
		Scene.ClosePopup("StorePopup");
	}
}
