/*
 * Represents one shop entry. Start removes its price and buy button if Main.TradeBought marks its
 * Id, and otherwise shows the price, with a $ suffix for real-money items. BuyTrade spends coins,
 * saves the purchase to PlayerPrefs and has every sibling trade recolour its price.
 */
using UnityEngine;

public class Trade : MonoBehaviour {

	public int Id;
	public int Price;
	public bool RealPrice;
	public GameObject BoughtImg;
	public GameObject TradeImg;
	public GameObject TradeBuyButton; 
	public GameObject TradePriceText;

	void Start () 
	{
		if (Main.TradeBought [Id]) {
			Destroy(TradePriceText);
			Destroy(TradeBuyButton);
			BoughtImg.active = true;
		}else {
				if (!RealPrice) {
					TradePriceText.GetComponent<TextMesh> ().text = Price.ToString ();
				} else {
					TradePriceText.GetComponent<TextMesh>().text = Price + "$";
				}
			}
	}


	void Update () 
	{

	}

	public void BuyTrade () 
	{
		//если бонус не реальный покупаем, если реальный оплачиваем в google play 
		if (!RealPrice) {
			// Equal counts, so 100 coins buy a 100-price item; the bought check blocks paying
			// twice.
			if (Main.Coins >= Price) {
				if (!Main.TradeBought [Id]) {
					Main.SaveCoins (-Price);
					BoughtImg.active = true;
					Destroy (TradePriceText);
					Destroy (TradeBuyButton);
					Main.TradeBought [Id] = true;
					PlayerPrefs.SetInt ("TradeBought" + Id, 1);
					Instantiate (Resources.Load ("BonusEffect"), new Vector3 (transform.position.x, transform.position.y, transform.position.z + 0.1f), Quaternion.identity);
					SoundManager.PlaySound (17, 1, false);
					SoundManager.PlaySound (4, 1, false);
						// The Shop is taken from the grandparent, and null Trades entries are
						// skipped.
						for (int i=0;i<transform.parent.transform.parent.GetComponent<Shop>().Trades.Length;i++)
						{
							if (transform.parent.transform.parent.GetComponent<Shop>().Trades[i] != null)
							{transform.parent.transform.parent.GetComponent<Shop>().Trades[i].GetComponent<Trade>().SetPriceTextColor();}
						}
				}
			} else {
				SoundManager.PlaySound (6, 1, false);
			}
		} else {
			// Real-money entries start a purchase only for Id 7.
			if (Id == 7) {
				AndroidPurchases.PurchaseItem ("noads");
			}
		}
	}

	public void SetPriceTextColor()
	{
		// Shop material 0 marks affordable or real-money prices and material 1 unaffordable ones;
		// entries whose price text is gone are skipped.
		if (TradePriceText != null)
		{
			if (!RealPrice) {	
				if (Main.Coins >= Price) {
					TradePriceText.renderer.material = transform.parent.transform.parent.GetComponent<Shop>().TextMats [0];
				}else{
					TradePriceText.renderer.material = transform.parent.transform.parent.GetComponent<Shop>().TextMats [1];
				}
			}else{
				TradePriceText.renderer.material = transform.parent.transform.parent.GetComponent<Shop>().TextMats [0];
			}
		}
	}
}
