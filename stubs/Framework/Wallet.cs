// Stand-in for the maker's framework PriveLio.Wallet: item counts (blockcoin, adfree, ...) kept in PlayerPrefs.
using System;
using UnityEngine;

namespace PriveLio
{
	public class InventoryItem
	{
		public string name;
		public int count;
		public InventoryItem(string name, int count) { this.name = name; this.count = count; }
	}

	public static class Wallet
	{
		const string Prefix = "Wallet.";

		/// <summary>Raised after every change with the item and its new count.</summary>
		public static event Action<InventoryItem, int> itemChangedCallback;

		internal static void ResetStandIn() { itemChangedCallback = null; }

		public static int GetItemCount(string name) { return PlayerPrefs.GetInt(Prefix + name, 0); }

		public static void Gain(string name, int count, string reason = null)
		{
			Set(name, GetItemCount(name) + count, "gain " + count + (reason != null ? " (" + reason + ")" : ""));
		}

		/// <summary>Takes count items; false, and nothing taken, when there are fewer.</summary>
		public static bool Use(string name, int count, string reason = null)
		{
			int have = GetItemCount(name);
			if (have < count) { Debug.LogWarning("Wallet: " + name + " " + have + " < " + count); return false; }
			Set(name, have - count, "use " + count + (reason != null ? " (" + reason + ")" : ""));
			return true;
		}

		public static void Save() { PlayerPrefs.Save(); }

		static void Set(string name, int count, string what)
		{
			PlayerPrefs.SetInt(Prefix + name, count);
			Debug.Log("Wallet: " + name + " " + what + " -> " + count);
			if (itemChangedCallback != null) itemChangedCallback(new InventoryItem(name, count), count);
		}
	}
}
