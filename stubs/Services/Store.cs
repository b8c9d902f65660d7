// Stand-in for the maker's billing (PriveLio.Store.UncleBill, UncleBillContext, ShopItem, StoreService): the player is unpaid, every purchase or restore answers false.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio.Store
{
    public static class UncleBill
    {
        // The player is unpaid: rich only when a test's own call made billing pay and the ad-free item was granted.
        public static bool IsRich
        {
            get { return StoreService.TestResult == true && Wallet.GetItemCount("adfree") > 0; }
        }

        public static void OpenStore(string appId, bool review)
        {
            Debug.Log("[store] OpenStore " + (appId ?? (Context.BMPlatform != null ? Context.BMPlatform.appID : "this app")) + (review ? " (review)" : ""));
        }
    }
}

public class ShopItem
{
    public string id;
    public string price;
    public string serverPrice = string.Empty;
    public string rewardName;
    public int rewardCount;
}

public class UncleBillContext
{
    // id -> local price, item granted, count
    static readonly string[][] catalog = {
        new[] { "adfree", "$2.99", "adfree", "1" },
        new[] { "blockcoin240", "$0.99", "blockcoin", "240" },
        new[] { "blockcoin720", "$2.99", "blockcoin", "720" },
        new[] { "blockcoin1340", "$4.99", "blockcoin", "1340" },
        new[] { "blockcoin2940", "$9.99", "blockcoin", "2940" },
        new[] { "blockcoin6240", "$19.99", "blockcoin", "6240" },
    };
    readonly Dictionary<string, ShopItem> items = new Dictionary<string, ShopItem>();

    public ShopItem GetShopItemByID(string id)
    {
        ShopItem item;
        if (items.TryGetValue(id, out item)) return item;
        foreach (string[] row in catalog)
        {
            if (row[0] != id) continue;
            item = new ShopItem { id = id, price = row[1], rewardName = row[2], rewardCount = int.Parse(row[3]) };
            items[id] = item;
            return item;
        }
        Debug.LogWarning("[store] no shop item " + id);
        return null;
    }
}

public static class StoreService
{
    // Test hook, off by default: when a test sets it, purchases and restores answer it.
    public static bool? TestResult;

    public static void ProcessBuyItem(ShopItem item, Action<bool> callback)
    {
        bool ok = TestResult ?? false;
        Debug.Log("[store] ProcessBuyItem " + (item == null ? "null" : item.id + " " + item.price) + " -> " + (ok ? "paid" : "unpaid"));
        if (ok && item != null)
        {
            PriveLio.Wallet.Gain(item.rewardName, item.rewardCount);
            PriveLio.Wallet.Save();
        }
        if (callback != null) callback(ok);
    }

    public static void ProcessRestoreAllPurchases(Action<bool> callback)
    {
        bool ok = TestResult ?? false;
        Debug.Log("[store] ProcessRestoreAllPurchases -> " + (ok ? "restored" : "nothing to restore"));
        if (callback != null) callback(ok);
    }

    internal static void ResetStandIn() { TestResult = null; }
}
