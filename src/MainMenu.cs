/*
 * Drives the menu screens by playing named animation clips on assigned scene objects and setting
 * Main.GameState to match the screen being shown. Start schedules ShowMenu and StartMusic one
 * second later through Wait, which calls them by name with SendMessage. Show methods set the state
 * and play their show clips, while every Close method except ClosePause only plays a close clip
 * and leaves the state to whichever Show runs next. Some transitions also set the Background
 * component's movement factor, show or hide ads, resume music, or start and stop the shop's
 * purchase polling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour {
 
	public GameObject[] GUI;
	public GameObject Background;
	public GameObject StartMenu;
	public GameObject PlayMenu;
	public GameObject RightMenu;
	public GameObject LeftMenu;
	public GameObject PauseMenu;
	public GameObject HighScoreMenu;
	public GameObject GameScore;	
	public GameObject Shop;
	public GameObject PromoMenu;
	public GameObject GamePole;
	public GameObject GamePoleRight;
	public GameObject GamePoleLeft;
	public GameObject ScoreBooster;
	public GameObject BlackBg;
	public GameObject LinkerText;
	/// <summary>
	/// Index 0 shows Main.Score3X3 and index 1 shows Main.Score3X4, so ShowLastScore needs at least
	/// two entries.
	/// </summary>
	public GameObject[] ScoresText;
	/// <summary>
	/// Index 0 is used for the 3x4 play label when Main.TradeBought[6] is set, and index 1
	/// otherwise.
	/// </summary>
	public Material[] TextMat;
	
	private void Start(){
		// Both calls go through Wait, so the menu and the music start one second after this object
		// starts.
		StartCoroutine(Wait(1f, "ShowMenu"));
		StartCoroutine(Wait(1f, "StartMusic"));
	}
	
	private void StartMusic(){
		SoundManager.PlayMusic(0);
	}
	
	public void ShowLastScore(){
		ScoresText[0].GetComponent<TextMesh>().text = Main.Score3X3.ToString();
		ScoresText[1].GetComponent<TextMesh>().text = Main.Score3X4.ToString();
	}
	
	/// <summary>
	/// Only the z coordinate changes, so the caller picks the depth of the backdrop while its x and
	/// y stay put; the renderer and collider are switched together, here and in HideBlackBg.
	/// </summary>
	public void ShowBlackBg(float zPosition){
		BlackBg.transform.position = new Vector3(BlackBg.transform.position.x, BlackBg.transform.position.y, zPosition);
		BlackBg.GetComponent<Renderer>().enabled = true;
		BlackBg.GetComponent<BoxCollider>().enabled = true;
	}
	
	public void HideBlackBg(){
		BlackBg.GetComponent<Renderer>().enabled = false;
		BlackBg.GetComponent<BoxCollider>().enabled = false;
	}
	
	
	/// <summary>
	/// SendMessage calls the named method on every script attached to this object, so the string
	/// must match a method name such as ShowMenu or StartMusic exactly.
	/// </summary>
	IEnumerator Wait(float sec, string method){
		yield return new WaitForSeconds(sec);
		SendMessage(method);
	}
	
	public void ShowMenu(){
		StartMenu.animation.Play("StartMenuShow");
		
		RightMenu.animation.Play("RightMenuShow");
		
		LeftMenu.animation.Play("LeftMenuShow");
		LinkerText.renderer.enabled = true;
		
		LinkerText.animation.Play("LinkerTextShow");
	
		Background.GetComponent<Background>().SotesMovFactor = 8f;
		
		SoundManager.PlaySound(11, 1f, false);
		
		Main.GameState = Main.State.MainMenu;

	}
	
	public void CloseMenu(){
		StartMenu.animation.Play("StartMenuClose");
		RightMenu.animation.Play("RightMenuClose");
		LeftMenu.animation.Play("LeftMenuClose");
	}
	
	public void ShowPlayMenu(){
			
		Main.GameState = Main.State.PlayMenu;
		
		// FindChild matches child names exactly and returns null when none matches, so renaming
		// Play3x4Button or Play3x4Text in the hierarchy breaks this lookup.
		if(Main.TradeBought[6])
			PlayMenu.transform.FindChild("Play3x4Button").transform.FindChild("Play3x4Text").renderer.material = TextMat[0];
		else
			PlayMenu.transform.FindChild("Play3x4Button").transform.FindChild("Play3x4Text").renderer.material = TextMat[1];
		
		Background.GetComponent<Background>().SotesMovFactor = 8f;
		PlayMenu.animation.Play("PlayMenuShow");
		
		
	}
	
	public void ClosePlayMenu(){
		PlayMenu.animation.Play("PlayMenuClose");
		LinkerText.animation.Play("LinkerTextClose");
		Background.GetComponent<Background>().SotesMovFactor = 8f;
	}
	
	public void ShowGamePole(){
		// HideSotes runs as a coroutine owned by this component with 1 as its argument, so it
		// continues over later frames while the pole animations start right away.
		StartCoroutine(Background.GetComponent<Background>().HideSotes(1f));
		Main.GameState = Main.State.Game;		
		GamePole.animation.Play("GamePolePivotShow");
		GamePoleRight.animation.Play("GamePoleRightShow");
		GamePoleLeft.animation.Play("GamePoleLeftShow");
		
		ScoreBooster.animation.Play("ScoreBoosterShow");
	}
	
	public void CloseGamePole(){
		Background.GetComponent<Background>().ShowSotes();
		
		GamePole.animation.Play("GamePolePivotClose");
		GamePoleRight.animation.Play("GamePoleRightClose");
		GamePoleLeft.animation.Play("GamePoleLeftClose");
		
		ScoreBooster.animation.Play("ScoreBoosterClose");
	}
	
	public void ShowPause(){
		Main.GameState = Main.State.Pause;
		// The pause menu is shown by moving it to y = 0 and hidden by moving it to y = -15,
		// keeping x and z unchanged.
		PauseMenu.transform.position = new Vector3(PauseMenu.transform.position.x, 0, PauseMenu.transform.position.z);
	}
	
	public void ClosePause(){
		PauseMenu.transform.position = new Vector3(PauseMenu.transform.position.x, -15, PauseMenu.transform.position.z);
		Main.GameState = Main.State.Game;
	}
	
	/// <summary>
	/// Ends a game: the state becomes GameScore, music resumes, the game field closes through
	/// CloseGamePole, and the score panel fills its values via GameScore.ShowScore.
	/// </summary>
	public void ShowScore(){
		Main.GameState = Main.State.GameScore;
		StartCoroutine(SoundManager.ContinueMusic());
		AdvertisementHandler.ShowAds();
		Background.GetComponent<Background>().SotesMovFactor = 8f;
		CloseGamePole();
		GameScore.animation.Play("GameScoreShow");
		GameScore.GetComponent<GameScore>().ShowScore();
	}
	
	public void CloseScore(){
		GameScore.animation.Play("GameScoreClose");
	}
	
	
	public void ShowShop(){
		Main.GameState = Main.State.Shop;
		AdvertisementHandler.ShowAds();
	
		Shop.animation.Play("ShopShow");
		// Null slots in Trades are skipped, so the array may contain gaps.
		for(int i = 0; i < Shop.GetComponent<Shop>().Trades.Length; i++){
			if(Shop.GetComponent<Shop>().Trades[i] != null)
				Shop.GetComponent<Shop>().Trades[i].GetComponent<Trade>().SetPriceTextColor();
		}
		// Starts the shop's purchase polling coroutine; CloseShop stops it by calling
		// CheckSales(false).
		Shop.GetComponent<Shop>().CheckSales(true);
	}
	
	/// <summary>
	/// Passing false leaves any ads that are showing in place when the shop closes.
	/// </summary>
	public void CloseShop(bool closeAds){
		if(closeAds)
			AdvertisementHandler.HideAds();
		
		SoundManager.PlaySound(11, 1f, false);
		Shop.animation.Play("ShopClose");
		Shop.GetComponent<Shop>().CheckSales(false);
	}
	
	public void ShowHighScore(){
		Main.GameState = Main.State.ScoreBoard;
		HighScoreMenu.animation.Play("ShowHighScore");
		// AddScore runs as a coroutine owned by this menu, not by the high score board.
		StartCoroutine(HighScoreMenu.GetComponent<HighScoreBoard>().AddScore());
	}
	
	public void CloseHighScore(){
		SoundManager.PlaySound(11, 1f, false);
		HighScoreMenu.animation.Play("CloseHighScore");
	
	}
	
	public void ShowPromoMenu(){
		Main.GameState = Main.State.Promo;
		PromoMenu.animation.Play("ShowPromoMenu");
	}
	
	public void ClosePromoMenu(){
		PromoMenu.animation.Play("ClosePromoMenu");
	}
}
