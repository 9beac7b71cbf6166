/*
 * Shows the coin count every frame, keeps the shop scroll pivot's x between 0 and 14, and, while
 * the shop is open, checks once a second for the "noads" purchase.
 */
using UnityEngine;
using System.Collections;

public class Shop : MonoBehaviour {
	public GameObject[] Trades;
	public GameObject CoinsText;
	public GameObject ShopPivot;
	public Material[] TextMats; 
	
	void Start () {
		
	}
	
	void Update () {
		CoinsText.GetComponent<TextMesh>().text = Main.Coins.ToString();
	}
	
	/// <summary>
	/// posByY is applied to the x coordinate and then clamped; for example, 20 becomes 14 and -3
	/// becomes 0.
	/// </summary>
	public void SetPos(float posByY){
		
		ShopPivot.transform.position = new Vector3(posByY, ShopPivot.transform.position.y, ShopPivot.transform.position.z);
		if(ShopPivot.transform.position.x < 0)
			ShopPivot.transform.position = new Vector3(0, ShopPivot.transform.position.y, ShopPivot.transform.position.z);
		if(ShopPivot.transform.position.x > 14)
			ShopPivot.transform.position = new Vector3(14, ShopPivot.transform.position.y, ShopPivot.transform.position.z);
		
	}
	
	public void CheckSales(bool start){		
		if(start){
			AndroidPurchases.Load();
			StartCoroutine("StartCheckSales");
		}
		else{
			StopCoroutine("StartCheckSales");
		}
	}
	
	public IEnumerator StartCheckSales(){
		
		// Polling runs only while trade 7 is unbought; on purchase it disables ads, shows the
		// bought image, destroys the price text and buy button, and stores TradeBought7 in
		// PlayerPrefs so the purchase persists.
		if(!Main.TradeBought[7]){
		while(true){
			if(AndroidPurchases.HasPurchased("noads")){
				AdvertisementHandler.DisableAds();
				Trades[7].GetComponent<Trade>().BoughtImg.active = true;
				Destroy(Trades[7].GetComponent<Trade>().TradePriceText);
				Destroy(Trades[7].GetComponent<Trade>().TradeBuyButton);
				Main.TradeBought[7] = true;
				PlayerPrefs.SetInt("TradeBought7", 1);
				StopCoroutine("StartCheckSales");
			}
			yield return new WaitForSeconds(1f);
		}
		}
		yield return new WaitForSeconds(1f);
	}
}
