// Stand-in for the store's billing plug-in: it answers unpaid. PurchaseItem buys nothing and
// HasPurchased is false unless a test's own call marked the item bought. It keeps the last item
// asked for.
using System.Collections.Generic;

public static class AndroidPurchases
{
	internal static readonly HashSet<string> Bought = new HashSet<string>();
	internal static string Requested;

	public static void Load()
	{
	}

	public static void PurchaseItem(string sku)
	{
		Requested = sku;
	}

	public static bool HasPurchased(string sku)
	{
		return Bought.Contains(sku);
	}
}
