// Stand-in for the store's billing plug-in: it answers unpaid. PurchaseItem buys nothing and
// HasPurchased is false unless a test's own call marked the item bought.
using System.Collections.Generic;

public static class AndroidPurchases
{
	internal static readonly HashSet<string> Bought = new HashSet<string>();

	public static void Load()
	{
	}

	public static void PurchaseItem(string sku)
	{
	}

	public static bool HasPurchased(string sku)
	{
		return Bought.Contains(sku);
	}
}
