/*
 * Looks up a shop item's price, preferring serverPrice and falling back to price when serverPrice
 * is empty.
 */
using System;
using static PriveLio.Context;

public static class ServerPrice
{
	public static string GetItemPrice(string itemName)
	{
		string price = UncleBill.GetShopItemByID(itemName).serverPrice;

		if (price.Equals(string.Empty))
			price = UncleBill.GetShopItemByID(itemName).price;

		return price;
	}
}
