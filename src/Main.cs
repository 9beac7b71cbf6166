/*
 * Keeps the game's shared state in static fields and drives every menu from one persistent object.
 * Awake restores coins, best scores, purchases, codes, player name and sound setting from
 * PlayerPrefs, and Start shows banner ads unless purchase 7 is owned. Each frame, Update maps the
 * back key to a command for the current GameState, then raycasts from the mouse to press buttons
 * and drag or fling the shop. StartButtonFunc turns command names into calls on MainMenu, Game,
 * SoundManager and the ad handler, and the static Save methods write each change straight to
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Main : MonoBehaviour 
{

	public static State GameState;
	public static bool GameStarted;
	public static bool EnableSound;
	/// <summary>
	/// Each flag is persisted under a key with its index appended, such as CodeActivated0 to
	/// CodeActivated3 and TradeBought0 to TradeBought9. The array lengths set how many keys Awake
	/// reads.
	/// </summary>
	public static bool[] CodeActivated = new bool[4];
	/// <summary>
	/// Index 6 unlocks the 3x4 mode in StartButtonFunc, and index 7 turns off ads in Start.
	/// </summary>
	public static bool[] TradeBought = new bool[10];
	public static string PlayerName;
	public static int Coins;
	public static int Score3X3;
	public static int Score3X4;

	public Ray RayMenu;
	public RaycastHit RayHitMenu;

	GameObject _mainMenu;
	GameObject _game;
	/// <summary>
	/// Created from Resources in Awake, so it is kept out of serialization. It is the highlight
	/// shown over a pressed button.
	/// </summary>
	[NonSerialized]
	public GameObject ColorPoint;

	public GameObject[] GuiElements;

	/// <summary>
	/// While this is set, Update moves ColorPoint to this transform's x and y every frame and keeps
	/// ColorPoint's own z.
	/// </summary>
	Transform _colorPointTarget;
	bool _buttonPressed;
	/// <summary>
	/// A press only fires on release if the release ray hits this same object.
	/// </summary>
	GameObject _lastPressedButton;

	/// <summary>
	/// Offset between the shop's x and the grab point, so dragging keeps the same part of the shop
	/// under the pointer.
	/// </summary>
	float _lastTapOnShopByX;
	bool _canDragShop;

	/// <summary>
	/// Pointer x, sampled every 0.1 s by YieldTap during a shop drag. The release speed is measured
	/// against it.
	/// </summary>
	float _lastTapByX;
	/// <summary>
	/// Fling speed of the shop. Update eases it toward 0 by 2 per second and moves the shop by 0.1
	/// times it each frame.
	/// </summary>
	float  _tapSpeed;

	void Awake ()
	{
		_game = GameObject.Find("Game");
		_mainMenu = GameObject.Find("MainMenu");

		// Keeps this object across scene loads.
		DontDestroyOnLoad (this);
		ColorPoint = (GameObject)Instantiate(Resources.Load("ColorPoint"));
		// The highlight starts hidden, and ShowColorPoint enables it.
		ColorPoint.transform.GetChild(0).renderer.enabled = false;

		Coins = PlayerPrefs.GetInt("Coins");
		Score3X3 = PlayerPrefs.GetInt("Score3X3");
		Score3X4 = PlayerPrefs.GetInt("Score3X4");

		// A stored rating removes the rate button on every later launch.
		if(PlayerPrefs.GetInt ("GameRated") == 1)
			Destroy(GameObject.Find("RateButton"));

		for(int i = 0; i < TradeBought.Length; i++)
		{
			if(PlayerPrefs.GetInt("TradeBought"+ i) == 1)
				TradeBought[i] = true;
		}

		for(int i = 0; i < CodeActivated.Length; i++)
		{
			if(PlayerPrefs.GetInt("CodeActivated" + i) == 1)
				CodeActivated[i] = true;
		}

		// On first launch the default name Player is stored, and HighScoreBoard.AddScore later
		// replaces it with a numbered name.
		if(!PlayerPrefs.HasKey("PlayerName"))
		{
			Main.PlayerName = "Player";
			PlayerPrefs.SetString("PlayerName", "Player");
		}
		else
			Main.PlayerName = PlayerPrefs.GetString("PlayerName");

		// A missing key means first launch: sound defaults to on and 1 is stored. A stored 0 mutes
		// all audio through AudioListener.volume.
		if(PlayerPrefs.HasKey("EnableSound"))
		{
			if(PlayerPrefs.GetInt("EnableSound") == 1)
				EnableSound = true;
			else
			{
				EnableSound = false;
				AudioListener.volume = 0;
			}
		}
		else
		{
			PlayerPrefs.SetInt("EnableSound", 1);
			EnableSound = true;
		}

		_mainMenu.GetComponent<MainMenu>().ShowLastScore();	
	}

	void Start ()
	{
		// If item 7 has been bought, AdsDisabled is set and no banner is created.
		if(!Main.TradeBought[7])
		{
			AdvertisementHandler.Instantiate("YOUR_AD_PUBLISHER_ID", 
			                                 AdvertisementHandler.AdvSize.BANNER, 
			                                 AdvertisementHandler.AdvOrientation.HORIZONTAL, 
			                                 AdvertisementHandler.Position.TOP, 
			                                 AdvertisementHandler.Position.TOP, 
			                                 false,
			                                 AdvertisementHandler.AnimationInType.FADE_IN,
			                                 AdvertisementHandler.AnimationOutType.FADE_OUT,
			                                 AdvertisementHandler.LevelOfDebug.LOW);
			AdvertisementHandler.EnableAds();
		}
		else
		{
			AdvertisementHandler.AdsDisabled = true;
		}

		Resources.UnloadUnusedAssets();
	}

	void Update ()
	{
		// Escape maps each GameState to the command that leaves or pauses that screen. From the
		// main menu it quits.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			switch(GameState)
			{
				case State.MainMenu:
					StartButtonFunc("Exit");
					break;
				case State.PlayMenu:
					StartButtonFunc("CloseStart");
					break;
				case State.Game:
					StartButtonFunc("PauseGame");
					break;
				case State.Pause:
					StartButtonFunc("UnpauseGame");
					break;
				case State.Shop:
					StartButtonFunc("ExitToMenuAfterShop");
					break;
				case State.ScoreBoard:
					StartButtonFunc("ExitToMenuAfterHighScore");
					break;
				case State.GameScore:
					StartButtonFunc("ExitToMenuAfterShowScore");
					break;
				case State.Promo:
					StartButtonFunc("ExitToShopAfterPromo");
					break;

			}
		}
			
		RayMenu = Camera.main.ScreenPointToRay (Input.mousePosition);
		
		// All pointer handling below needs the ray to hit a collider, and the hit object's tag
		// decides what a press does.
		if (Physics.Raycast (RayMenu, out RayHitMenu)) 
		{	
			Debug.DrawLine(RayMenu.origin, RayHitMenu.point, Color.green);

			if(Input.GetMouseButtonDown(0))
			{
				_tapSpeed = 0;

				// These buttons act on release, not on press. The press only records the object
				// and shows ColorPoint at the button's x and y, at z 9.
				if(RayHitMenu.collider.tag == "Button" || RayHitMenu.collider.tag == "ShopButton")
				{
					_lastPressedButton = RayHitMenu.collider.gameObject;

					ShowColorPoint(new Vector3(RayHitMenu.collider.transform.position.x, 
					                           RayHitMenu.collider.transform.position.y, 9), 
					               new Vector2(RayHitMenu.collider.transform.localScale.x, RayHitMenu.collider.transform.localScale.y));

					_colorPointTarget = RayHitMenu.collider.transform;
					_buttonPressed = true;
				}
				
				else if(RayHitMenu.collider.tag == "ExtraButton")
				{
					// An ExtraButton runs its command at once on press, with no highlight.
					StartButtonFunc(RayHitMenu.collider.GetComponent<Button>().Method);
				}

				else if(RayHitMenu.collider.tag == "Shop")
				{
					// YieldTap starts sampling pointer x for the release speed, and the grab
					// offset is taken from the hit point and the shop's position.
					StartCoroutine("YieldTap");
					_canDragShop = true;
					_lastTapOnShopByX = RayHitMenu.point.x - RayHitMenu.collider.transform.position.x;
				}

				else if(RayHitMenu.collider.tag == "PromoButton")
				{
					_mainMenu.GetComponent<MainMenu>().PromoMenu.GetComponent<PromoMenu>().SetChar(RayHitMenu.collider.name);
				}
			}

			if(Input.GetMouseButtonUp(0))
			{
				if(_buttonPressed)
				{
					// Releasing over a different object cancels the action, but the highlight is
					// hidden either way.
					if(RayHitMenu.collider.gameObject == _lastPressedButton)
					{
						if(RayHitMenu.collider.tag == "Button")
						{
							StartButtonFunc(RayHitMenu.collider.GetComponent<Button>().Method);


							// A SwitchButton also gets SwitchImg after its command runs.
							if(RayHitMenu.collider.GetComponent<SwitchButton>() != null)
								RayHitMenu.collider.GetComponent<SwitchButton>().SwitchImg();
						}
						else if(RayHitMenu.collider.tag == "ShopButton")
						{
							// The button's IntCounter.Id picks which entry of Shop.Trades is
							// bought.
							GameObject trade = _mainMenu.GetComponent<MainMenu>().Shop.GetComponent<Shop>().Trades[RayHitMenu.collider.GetComponent<IntCounter>().Id];
							ColorPoint.transform.parent = null;
							trade.GetComponent<Trade>().BuyTrade();
							ColorPoint.transform.GetChild(0).animation.Play("HideColorPoint");
						}
					}

					ColorPoint.transform.GetChild(0).animation.Play("HideColorPoint");
				}

				if(RayHitMenu.collider.tag == "Shop" && _canDragShop)
				{
					// Release speed is the current x minus the x sampled up to 0.1 s earlier. For
					// example, 3.0 minus 2.2 gives 0.8.
					_tapSpeed = RayHitMenu.point.x - _lastTapByX;
				}
				 
				// Clearing these ends the drag, so the inertia block below takes over from the
				// next check.
				_buttonPressed = false;
				_canDragShop = false;
				_lastTapByX = 0;

				StopCoroutine("YieldTap");
			}

			if(Input.GetMouseButton(0))
			{
				if(RayHitMenu.collider.tag == "Shop" && _canDragShop)
				{
					// The shop follows the pointer only while its x is within 0 to 14, and it is
					// then clamped back into that range. This corrects a one-frame overshoot.
					if(RayHitMenu.collider.transform.position.x >= 0)
					if(RayHitMenu.collider.transform.position.x <= 14)
					{
						RayHitMenu.collider.transform.position = new Vector3(RayHitMenu.point.x - _lastTapOnShopByX, 
						                                                     0, 
						                                                     RayHitMenu.collider.transform.position.z);
					}

					if(RayHitMenu.collider.transform.position.x < 0)
						RayHitMenu.collider.transform.position = new Vector3(0, 
						                                                     RayHitMenu.collider.transform.position.y, 
						                                                     RayHitMenu.collider.transform.position.z);

					if(RayHitMenu.collider.transform.position.x > 14)
						RayHitMenu.collider.transform.position = new Vector3(14, 
						                                                     RayHitMenu.collider.transform.position.y, 
						                                                     RayHitMenu.collider.transform.position.z);
				}
			}
		}

		if(!_canDragShop)
		{
			// Speed decays by 2 per second toward 0 without crossing it. A speed of 0.8 stops
			// after 0.4 s and at first moves the shop 0.08 per frame.
			if(_tapSpeed < 0)
			{
				_tapSpeed += Time.deltaTime * 2;
				if(_tapSpeed >= 0)
					_tapSpeed = 0;
			}
			else if(_tapSpeed > 0)
			{
				_tapSpeed -= Time.deltaTime * 2;
				if(_tapSpeed <= 0)
					_tapSpeed = 0;
			}

			// SetPos receives the shop pivot's x plus the step, and is called even at zero speed.
			_mainMenu.GetComponent<MainMenu>().Shop.GetComponent<Shop>().SetPos(_mainMenu.GetComponent<MainMenu>().Shop.GetComponent<Shop>().ShopPivot.transform.position.x + 0.1f * _tapSpeed);
		}



		if(_colorPointTarget != null)
		{
			ColorPoint.transform.position = new Vector3(_colorPointTarget.transform.position.x, 
			                                            _colorPointTarget.transform.position.y, 
			                                            ColorPoint.transform.position.z);
		}
	}

	IEnumerator YieldTap()
	{
		// Loops until the StopCoroutine call on mouse-up. It is started and stopped by name, and
		// the string form of StopCoroutine needs that.
		while(true)
		{
			if(RayHitMenu.collider != null && RayHitMenu.collider.tag == "Shop" && _canDragShop)
			{
				_lastTapByX = RayHitMenu.point.x;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	void ShowColorPoint(Vector3 point, Vector2 maxScale)
	{
		ColorPoint.transform.position = point;
		// The highlight takes the button's x and y scale. The two-argument Vector3 sets its z
		// scale to 0.
		ColorPoint.transform.localScale = new Vector3(maxScale.x, maxScale.y);
		ColorPoint.transform.GetChild(0).renderer.enabled = true;
		ColorPoint.transform.GetChild(0).animation.Play("ShowColorPoint");
	}

	/// <summary>
	/// Runs a command name taken from a Button's Method or from the back key, and unknown names do
	/// nothing. Several cases call it again with Unpause to restore time and hide the pause screen.
	/// </summary>
	void StartButtonFunc(string method)
	{
		switch(method)
		{
			case "Exit":
					Application.Quit();
					Debug.Log("Quitting");
				break;
		
			case "Start":

				AdvertisementHandler.HideAds();
				_mainMenu.GetComponent<MainMenu>().CloseMenu();
				_mainMenu.GetComponent<MainMenu>().ShowPlayMenu();
				// Int Random.Range excludes its maximum, so this plays sound 10 or 11.
				SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));
				break;

			case "CloseStart":

				AdvertisementHandler.ShowAds();
				_mainMenu.GetComponent<MainMenu>().ClosePlayMenu();
				_mainMenu.GetComponent<MainMenu>().ShowMenu();
				SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));
				break;

			case "Play3x3":

				_mainMenu.GetComponent<MainMenu>().ClosePlayMenu();
				_mainMenu.GetComponent<MainMenu>().ShowGamePole();
				_game.GetComponent<Game>().Start3X3();
				SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));
				StartCoroutine(SoundManager.PlaySoundAfter(12, 1, false, 0.5f));
				StartCoroutine(SoundManager.PauseMusic());
				break;

			case "Play3x4":

				// The 3x4 mode needs purchase 6. Without it, only sound 6 plays.
				if(Main.TradeBought[6])
				{
					_mainMenu.GetComponent<MainMenu>().ClosePlayMenu();
					_mainMenu.GetComponent<MainMenu>().ShowGamePole();
					_game.GetComponent<Game>().Start3X4();
					SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));
					StartCoroutine(SoundManager.PlaySoundAfter(12, 1, false, 0.5f));
					StartCoroutine(SoundManager.PauseMusic());
				}
				else
					SoundManager.PlaySound(6);

				break;

			case "PauseGame":

				if(GameStarted)
				{
					SoundManager.PitchAllSound();
					_mainMenu.GetComponent<MainMenu>().ShowBlackBg(8.5f);
					_mainMenu.GetComponent<MainMenu>().ShowPause();
					GameStarted = false;
					// Time is slowed to 0.001 instead of stopped, and the fixed step is scaled by
					// the same factor. Unpause restores 1 and 0.02.
					Time.timeScale = 0.001f;
					Time.fixedDeltaTime = Time.timeScale * 0.02f;

					AdvertisementHandler.ShowAds();
				}
				break;
			
			// A shared step for unpausing, restarts and exits: it hides the pause screen, shows
			// the task again and restores normal time. It leaves GameStarted for the caller to
			// set.
			case "Unpause":
					
					SoundManager.UnPitchAllSound();
					_mainMenu.GetComponent<MainMenu>().HideBlackBg();
					_mainMenu.GetComponent<MainMenu>().ClosePause();
					_game.GetComponent<Game>().CurGameTask.animation.Play("GameTaskShow");
					SoundManager.PlaySound(10);
					_game.GetComponent<Game>().CurGameTask.GetComponent<GameTask>().Showing = true;
					Time.timeScale = 1f;
					Time.fixedDeltaTime = Time.timeScale * 0.02f;
					break;

			case "UnpauseGame":
			
					// GameStarted is set before Unpause, because Unpause never sets it.
					GameStarted = true;
					StartButtonFunc("Unpause");
					AdvertisementHandler.HideAds();
			
					break;
			
			case "RestartGame":
					
					AdvertisementHandler.HideAds();

					SoundManager.StopAllSounds();
					// Stops the run, rebuilds the board by closing and reopening it, and restores
					// normal time. Only then does it start the same mode again, chosen by
					// GameType.
					GameStarted = false;
					_mainMenu.GetComponent<MainMenu>().CloseGamePole();
					_mainMenu.GetComponent<MainMenu>().ShowGamePole();
					StartButtonFunc("Unpause");
					if(_game.GetComponent<Game>().GameType == Game.GameTyp.G3X3) _game.GetComponent<Game>().Start3X3();
					if(_game.GetComponent<Game>().GameType == Game.GameTyp.G3X4) _game.GetComponent<Game>().Start3X4();
					SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));
					StartCoroutine(SoundManager.PlaySoundAfter(12, 1, false, 0.5f));

					break;

			case "RestartGameAfterShowScore":
					SoundManager.StopAllSounds();

					AdvertisementHandler.HideAds();

					GameStarted = false;
					_mainMenu.GetComponent<MainMenu>().CloseScore();
					_mainMenu.GetComponent<MainMenu>().ShowGamePole();
					StartButtonFunc("Unpause");
					if(_game.GetComponent<Game>().GameType == Game.GameTyp.G3X3) _game.GetComponent<Game>().Start3X3();
					if(_game.GetComponent<Game>().GameType == Game.GameTyp.G3X4) _game.GetComponent<Game>().Start3X4();
					SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));
					StartCoroutine(SoundManager.PlaySoundAfter(12, 1, false, 0.5f));
					StartCoroutine(SoundManager.PauseMusic());
					break;

			case "ExitToMenu":
					// Leaving a game resumes music, hides the BadLine, closes the board and
					// restores time before the main menu shows.
					SoundManager.StopAllSounds();
					StartCoroutine(SoundManager.ContinueMusic());


					_game.GetComponent<Game>().BadLine.GetComponent<BadLine>().HideBadLine();
					_mainMenu.GetComponent<MainMenu>().CloseGamePole();
					StartButtonFunc("Unpause");
					_mainMenu.GetComponent<MainMenu>().ShowMenu();
					GameStarted = false;
					
					SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));

					break;

			case "ExitToMenuAfterShowScore":

					// Coming from the score screen follows the same steps, but without the music
					// or BadLine calls.
					SoundManager.StopAllSounds();

					_mainMenu.GetComponent<MainMenu>().CloseScore();
					StartButtonFunc("Unpause");
					_mainMenu.GetComponent<MainMenu>().ShowMenu();
					GameStarted = false;
					SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));

					break;
	
			case "ReShowGameTask":
			
					_game.GetComponent<Game>().CurGameTask.animation.Play("GameTaskShow");
					SoundManager.PlaySound(10);
					_game.GetComponent<Game>().CurGameTask.GetComponent<GameTask>().Showing = true;
			
					break;

			case "SwitchSound":
			
					// The choice is stored as 1 or 0 for Awake to read, and it takes effect at
					// once through the global listener volume.
					EnableSound = !EnableSound;
					if(EnableSound)
					{
						PlayerPrefs.SetInt("EnableSound", 1);
						AudioListener.volume = 1;
					}
					else
					{
						AudioListener.volume = 0;
						PlayerPrefs.SetInt("EnableSound", 0);
					}

					break;

			case "ShowShop":

					SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));
					_mainMenu.GetComponent<MainMenu>().ClosePlayMenu();
					_mainMenu.GetComponent<MainMenu>().ShowShop();
					break;

			case "ShowShopAfterScore":
					SoundManager.StopAllSounds();
					SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));
					_mainMenu.GetComponent<MainMenu>().CloseScore();
					_mainMenu.GetComponent<MainMenu>().ShowShop();
					break;

			case "ExitToMenuAfterShop":

					// Calls CloseShop(true) here, while opening the promo screen from the shop
					// calls CloseShop(false).
					_mainMenu.GetComponent<MainMenu>().CloseShop(true);
					_mainMenu.GetComponent<MainMenu>().ShowPlayMenu();

					break;

			case "ShowHighScore":

					SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));
					_mainMenu.GetComponent<MainMenu>().ClosePlayMenu();
					_mainMenu.GetComponent<MainMenu>().ShowHighScore();

					break;

			case "ExitToMenuAfterHighScore":

					_mainMenu.GetComponent<MainMenu>().CloseHighScore();
					_mainMenu.GetComponent<MainMenu>().ShowPlayMenu();

					break;

			case "OpenPromo":

					SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));
					_mainMenu.GetComponent<MainMenu>().CloseShop(false);
					_mainMenu.GetComponent<MainMenu>().ShowPromoMenu();

					break;

			case "ExitToShopAfterPromo":

					SoundManager.PlaySound(UnityEngine.Random.Range(10, 12));
					_mainMenu.GetComponent<MainMenu>().ShowShop();
					_mainMenu.GetComponent<MainMenu>().ClosePromoMenu();

					break;

			case "TestSale":		

					// Requests the platform's reserved test product id, which is used for purchase
					// testing.
					AndroidPurchases.PurchaseItem("android.test.purchased");
					break;

			case "Rate":	

					Application.OpenURL("market://details?id=com.example.games.linker");
					PlayerPrefs.SetInt ("GameRated", 1);
					// The button is also removed now, so it disappears without a restart.
					Destroy(GameObject.Find("RateButton"));

					break;
		}
	}

	/// <summary>
	/// Adds to the running coin total instead of replacing it, then persists the total.
	/// </summary>
	public static void SaveCoins(int coinsCount)
	{
		Coins += coinsCount;
		PlayerPrefs.SetInt("Coins", Coins);
	}

	/// <summary>
	/// Overwrites the stored 3x3 best with whatever value is passed, so any comparison with the old
	/// value is left to the caller.
	/// </summary>
	public static void SaveScore3X3(int scoreCount)
	{
		Score3X3 = scoreCount;
		PlayerPrefs.SetInt("Score3X3", Score3X3);
	}

	public static void SaveScore3X4(int scoreCount)
	{
		Score3X4 = scoreCount;
		PlayerPrefs.SetInt("Score3X4", Score3X4);
	}

	/// <summary>
	/// id must be 0 to 3, within the length of CodeActivated.
	/// </summary>
	public static void SaveCode(int id)
	{
		CodeActivated[id] = true;
		PlayerPrefs.SetInt("CodeActivated" + id, 1);
	}

	/// <summary>
	/// One value for each screen that the back-key switch in Update handles.
	/// </summary>
	public enum State
	{
		MainMenu = 0,
		PlayMenu = 1,
		Game = 2,
		Pause = 3,
		Shop = 4,
		ScoreBoard = 5,
		GameScore = 6,
		Promo = 7
	};

}
