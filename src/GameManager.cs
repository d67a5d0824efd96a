/*
 * Runs the game's top-level flow as a scene-wide singleton: Awake stores the instance and starts
 * the store, services and ad plugins, then Start shows either the intro slides or the main menu.
 * Play moves through the GameState values, and each scene change is wrapped in a full-screen fade:
 * fading to opaque runs a callback that rebuilds the round under cover, and a fade-out then
 * reveals it. Static fields hold the round's credits, the credit multiplier and the record-broken
 * flags, and static wrappers let other scripts reach them through instance. Purchase results from
 * iOS and Android add coins, then send the UI outcome to whichever shop popup has registered, or
 * to a standalone popup. Update watches distance and crash counts each frame to announce and store
 * new records.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Update acts only in Playing, and PauseGame only leaves Playing. QueryRelive sets GameOverAsk
	/// while the revive question is pending, and GameOver() sets GameOver.
	/// </summary>
	public enum GameState
	{
		MainMenu,
		Playing,
		Paused,
		GameOverAsk,
		GameOver
	}
	
	public Canvas mainCanvas;
    public HUD HudScreen;
	public GameObject CGScreen;
    public GameObject MainMenuScreen;
    public GameObject gameOverPrefab;
	/// <summary>
	/// Each of these popup prefabs is instantiated fresh every time it is shown and parented to
	/// mainCanvas.
	/// </summary>
	public GameObject QueryRelivePopupPrefab;
	public GameObject purchaseDeferredSuccessPrefab;
    public GameObject purchaseDeferredFailedPrefab;
    public GameObject buyCreditPrefab;
	
	/// <summary>
	/// The three intro slides. CGSkipButtonPressed steps through them using cgIndex.
	/// </summary>
	public Image cg1;
	public Image cg2;
	public Image cg3;
	
	public Image frozenScreenImage;
	
	/// <summary>
	/// ShowInfo and HideInfo slide this popup between y=300 and y=-300.
	/// </summary>
	public RectTransform infoPopup;
	public Text infoText;
	public GameObject infoPopupEffect;
	
	/// <summary>
	/// These fields are filled by the Register methods while a shop popup is open and cleared by
	/// the UnRegister methods. The purchase handlers check creditShopPopup first.
	/// </summary>
	private ShopMenuPopup shopMenuPopup;
	private CreditShopPopup creditShopPopup;

	public GameState state;

    [SerializeField]
    private PlayerControl player;
    [SerializeField]
    private LevelManager levelManager;
    [SerializeField]
    private CanvasGroup fadeScreen;
	
	private int runtimeCreditMultiplier = 1;
	
	/// <summary>
	/// Scales each AwardCredits amount before it is rounded up. ResetData and ResetDataForRelive
	/// set it back to 1.
	/// </summary>
	private static float creditMultiplier = 1;
	/// <summary>
	/// Coins earned this round. GameOver and PausetoMainMenu add it to GameDatas.totalCoinNum, and
	/// ResetData is the only shown method that sets it to zero.
	/// </summary>
	private static int currentCreditCounter = 0;

	/// <summary>
	/// Becomes true once the record message has been shown this round, or when no record exists
	/// yet. Otherwise the very first run would announce a record immediately.
	/// </summary>
	public static bool brokenRecord = false;
	public static bool brokenGolemRecord = false;

    /// <summary>
    /// Set in Awake. Every static accessor below dereferences it, so they need Awake to have run
    /// first.
    /// </summary>
    public static GameManager instance;

    public static PlayerControl Player
    {
        get { return instance.player; }
    }

    public static LevelManager LevelManager
    {
        get { return instance.levelManager; }
    }

	public static GameState CurrentState
	{
		get { return instance.state; }
	}
	
	public static int CurrentCreditCounter
    {
		get { return currentCreditCounter; }
	}

    public GameObject crashScreenEffect;
    public GameObject snowEffect;
    [SerializeField]
    private Material[] skyboxMats;

	int cgIndex = 0;

    /// <summary>
    /// instance is assigned before anything else, because the static wrappers depend on it. The ad
    /// events are subscribed before the first interstitial loads, so audio is muted and restored
    /// around every ad.
    /// </summary>
    void Awake()
    {
        instance = this;
        AndroidIAP.init();
        GooglePlayerServices.Init();
        GoogleMobileAd.Init();

        GoogleMobileAd.OnInterstitialOpened += OnInterstisialsOpen;
        GoogleMobileAd.OnInterstitialClosed += OnInterstisialsClosed;
        GoogleMobileAd.LoadInterstitialAd();

        MasterAudio.PlaylistMasterVolume = GameDatas.musicSetting;
        MasterAudio.MasterVolumeLevel = GameDatas.soundFXSetting;

        // Tweens ignore Time.timeScale, so fades and info popups keep animating while PauseGame
        // has set the time scale to 0.
        DG.Tweening.DOTween.Init ();
		DG.Tweening.DOTween.defaultTimeScaleIndependent = true;
    }

    void Start()
    {
		// A stored value of 0 turns the effects off, and any other value turns them on.
		bool graphicQuality = GameDatas.graphicQuality == 0 ? false : true;
        crashScreenEffect.SetActive(graphicQuality);
        snowEffect.SetActive(graphicQuality);
		// The fader starts opaque and is faded out only when EnterMenuState runs. On the slide
		// path it therefore stays up until the slides end.
		fadeScreen.alpha = 1;
        ResetData();
        if (GameDatas.firstLaunch == 1)
        {
            EnterCGState();
        }
        else
        {
            EnterMenuState();
        }
    }
	
    /// <summary>
    /// Only channels whose setting is 1 are muted, so channels the player has switched off stay at
    /// 0.
    /// </summary>
    void OnInterstisialsOpen()
    {
        if (GameDatas.musicSetting == 1)
        {
            MasterAudio.PlaylistMasterVolume = 0;
        }

        if (GameDatas.soundFXSetting == 1)
        {
            MasterAudio.MasterVolumeLevel = 0;
        }
    }

    /// <summary>
    /// The volumes are restored to 1 for the enabled channels, and the next interstitial is
    /// preloaded so one can be ready at a later game over.
    /// </summary>
    void OnInterstisialsClosed()
    {
        if (GameDatas.musicSetting == 1)
        {
            MasterAudio.PlaylistMasterVolume = 1;
        }

        if (GameDatas.soundFXSetting == 1)
        {
            MasterAudio.MasterVolumeLevel = 1;
        }

        GoogleMobileAd.LoadInterstitialAd();
    }

	/// <summary>
	/// Resets the multiplier and re-marks the records as broken when none exists, but keeps the
	/// credits and the current flags, unlike ResetData.
	/// </summary>
	public static void ResetDataForRelive ()
	{
        creditMultiplier = 1;
        if (GameDatas.recordDistance == 0)
        {
            brokenRecord = true;
        }
        if (GameDatas.recordGolemOneRound == 0)
        {
            brokenGolemRecord = true;
        }
    }

	/// <summary>
	/// Full per-round reset. The flags are cleared and then set to true when no record exists. For
	/// example, with recordDistance 0, a distance of 0.5 would otherwise trigger "NEW DISTANCE
	/// RECORD!" at once.
	/// </summary>
	public static void ResetData()
    {
        creditMultiplier = 1;
		currentCreditCounter = 0;

		brokenRecord = false;
		brokenGolemRecord = false;

		if (GameDatas.recordDistance == 0)
        {
             brokenRecord = true;
        }


        if (GameDatas.recordGolemOneRound == 0)
        {
            brokenGolemRecord = true;
        }
	}

    public static void SetGraphicQuality(bool status)
    {
        instance.crashScreenEffect.SetActive(status);
        instance.snowEffect.SetActive(status);
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so i runs from 0 to Length-1. The array
    /// needs at least one material.
    /// </summary>
    public static void SetRandomColor()
    {
        int i = UnityEngine.Random.Range(0, instance.skyboxMats.Length);
        RenderSettings.skybox = instance.skyboxMats[i];
    }

	/// <summary>
	/// Each press stops the running tweens and moves forward one slide. The third press hides the
	/// slides and enters the menu. Once cgIndex passes 2, further presses do nothing.
	/// </summary>
	public void CGSkipButtonPressed ()
	{
        if (cgIndex == 0)
        {
		    DOTween.Clear(false);
		    cg1.gameObject.SetActive (false);
		    cg2.gameObject.SetActive (true);
            cgIndex++;
        }
        else if (cgIndex == 1)
        {
		    DOTween.Clear(false);
		    cg2.gameObject.SetActive (false);
			cg3.gameObject.SetActive (true);
            cgIndex++;
        }
        else if (cgIndex == 2)
        {
		    DOTween.Clear(false);
		    cg2.gameObject.SetActive (false);
		    cg3.gameObject.SetActive (false);
            cgIndex++;
			EnterMenuState ();
        }
    }

	/// <summary>
	/// cgIndex is reset so that the skip button starts again from the first slide.
	/// </summary>
	void EnterCGState()
	{
		CGScreen.SetActive(true);
		cgIndex = 0;
	}
	
	/// <summary>
	/// ShowCG2 and ShowCG3 chain through Invoke by name every 3 seconds and end in EnterMenuState.
	/// </summary>
	void ShowCG2()
	{
		cg1.gameObject.SetActive (false);
		cg2.gameObject.SetActive (true);
		Invoke ("ShowCG3", 3);
	}
	
	void ShowCG3()
	{
		cg2.gameObject.SetActive (false);
		cg3.gameObject.SetActive (true);
		Invoke ("EnterMenuState", 3);
	}

    /// <summary>
    /// CompleteAll first jumps every running tween to its end. The slide container is hidden
    /// through cg3's parent.
    /// </summary>
    void EnterMenuState()
    {
        DOTween.CompleteAll();
		cg3.transform.parent.gameObject.SetActive (false);
		cg3.gameObject.SetActive (false);
        ResetData();
		
		// Both the per-round data and the player's data are reset before the menu blocks are
		// rebuilt, and the fader then reveals the menu over 1 second.
		player.ResetRoundData ();
        Player.ResetData();

        HudScreen.gameObject.SetActive(false);

        player.SetStatus(PlayerStatus.MainMenu);
		
        MainMenuScreen.SetActive(true);
		
		levelManager.Reset ();
		levelManager.BuildMainMenuBlocks ();

        state = GameState.MainMenu;
		
		
		ScreenFaderFadeOut (1.0f);
    }

    /// <summary>
    /// Runs while the fader is opaque. Lifetime relives are counted, and the achievement unlocks on
    /// the 21st relive because the test is &gt; 20.
    /// </summary>
    void EnterReliveGame()
    {
        player.Relive();
		GameDatas.totalReliveCounter++;
        if (GameDatas.achievement8 == 0 && GameDatas.totalReliveCounter > 20)
        {
            GameDatas.achievement8 = 1;
            ShowInfo("Middle Reviver achieved", true);
            GooglePlayManager.Instance.UnlockAchievement(GameDatas.achievement8Str);
        }

        if (GameDatas.recordDistance == 0)
        {
            brokenRecord = true;
        }


        if (GameDatas.recordGolemOneRound == 0)
        {
            brokenGolemRecord = true;
        }

        // State stays unchanged for 0.3 seconds, so record tracking resumes only after the player
        // reappears.
        Invoke("ReliveStarting", 0.3f);
    }

    /// <summary>
    /// Shared by relive and restart. Setting state to Playing here is what re-enables Update's
    /// record checks.
    /// </summary>
    void ReliveStarting()
    {
        state = GameState.Playing;
        player.gameObject.SetActive(true);
		ScreenFaderFadeOut (1.0f);
    }

	/// <summary>
	/// A quick 0.1-second fade-out follows, matching the 0.1-second fade-in in OnStartGamePressed.
	/// </summary>
	void EnterStartGame()
    {
		player.ResetRoundData ();
        Player.ResetData();
		
		HudScreen.ShowStartPowerUpButton ();
				
        player.SetStatus(PlayerStatus.BegainingPlay);
		
		levelManager.StartGame ();
		
		state = GameState.Playing;
		ScreenFaderFadeOut (0.1f);
    }

    /// <summary>
    /// Enters directly into PlayerStatus.Playing instead of the opening status, and resets the
    /// record flags the same way ResetData does.
    /// </summary>
    void EnterRestartGame()
    {
        player.ResetRoundData();
        Player.ResetData();

        player.SetStatus(PlayerStatus.Playing);

        brokenRecord = false;
        brokenGolemRecord = false;

        levelManager.RestartGame();

        if (GameDatas.recordDistance == 0)
        {
            brokenRecord = true;
        }

        if (GameDatas.recordGolemOneRound == 0)
        {
            brokenGolemRecord = true;
        }

        Invoke("ReliveStarting", 0.3f);
    }

	/// <summary>
	/// The counter goes up only here, after GameOver has already tested it. For example, with a
	/// count of 7, GameOver shows the ad (7 % 7 == 0) and this method then raises the count to 8.
	/// </summary>
	void ShowGameOverPopup ()
	{
        GameDatas.enterGameOverMenuCounter++;
        
		GameObject popup = Instantiate (gameOverPrefab);
		popup.SetActive (true);
		// The popup starts at zero scale, and passing false to SetParent keeps its local values,
		// leaving its appearance to Popup.Open.
		popup.transform.localScale = Vector3.zero;
		popup.transform.SetParent (mainCanvas.transform, false);
		popup.GetComponent<Popup> ().Open ();
	}
	
	void ShowQueryPopup ()
	{
		GameObject popup = Instantiate (QueryRelivePopupPrefab);
		popup.SetActive (true);
		popup.transform.localScale = Vector3.zero;
		popup.transform.SetParent (mainCanvas.transform, false);
		popup.GetComponent<Popup> ().Open ();
	}

    public static void SetActiveFog(bool status)
    {
    }

    public static void OnShowMainMenu()
    {
        instance.EnterMenuState();
    }

    /// <summary>
    /// The button handlers fade to opaque first, so the round is rebuilt out of sight inside the
    /// callback.
    /// </summary>
    public void OnStartGamePressed()
    {
        ScreenFaderFadeIn(0.1f, delegate ()
        {
            EnterStartGame();
        });
    }

    public void OnReliveGamePressed()
    {
        ScreenFaderFadeIn(0.8f, delegate ()
        {
            EnterReliveGame();
        });
    }
	
	public void ClearInventory ()
	{
	}

	public static void SetCreditMultiplier(float multiplier)
	{
		creditMultiplier = multiplier;
	}
	
	/// <summary>
	/// For example, credit 3 with a multiplier of 1.5 gives ceil(4.5)=5, which doubles to 10 under
	/// doubleCreditStatus. The HUD effect shows the raw value, 3.
	/// </summary>
	public static void AwardCredits(int credit)
	{
		instance.HudScreen.ShowPickCreditEffect (credit);
		currentCreditCounter += Mathf.CeilToInt(credit * creditMultiplier) * (GameManager.Player.doubleCreditStatus ? 2 : 1);

        // These thresholds test the round counter, not lifetime coins. Setting the flag first
        // makes each achievement fire only once.
        if (GameDatas.achievement2 == 0 && currentCreditCounter > 100)
        {
            GameDatas.achievement2 = 1;
            ShowInfo("NewBie Coin Collector achieved", true);
            GooglePlayManager.Instance.UnlockAchievement(GameDatas.achievement2Str);
        }

        if (GameDatas.achievement5 == 0 && currentCreditCounter > 400)
        {
            GameDatas.achievement5 = 1;
            ShowInfo("Beginner Collector achieved", true);
            GooglePlayManager.Instance.UnlockAchievement(GameDatas.achievement5Str);
        }
	}

    /// <summary>
    /// The image gets a random rotation and a position kept 256 units inside each half-extent of
    /// the screen. Alpha is reset to fully visible.
    /// </summary>
    public static void ShowFrozenScreen(int crashSnowmanNum, float meltTimer)
    {
        instance.frozenScreenImage.rectTransform.localEulerAngles = Vector3.forward * UnityEngine.Random.Range(0, 360);
        instance.frozenScreenImage.rectTransform.anchoredPosition = new Vector2(UnityEngine.Random.Range(-Screen.width / 2 + 256, Screen.width / 2 - 256), UnityEngine.Random.Range(-Screen.height / 2 + 256, Screen.height / 2 - 256));
        Color c = instance.frozenScreenImage.color;
        c.a = 1;
        instance.frozenScreenImage.color = c;

        // A fade already in progress is restarted with its original timing. Otherwise a new fade
        // holds for 2 seconds and then fades over meltTimer-2, so meltTimer 5 gives 2 seconds
        // shown and a 3-second fade.
        if(DG.Tweening.DOTween.IsTweening(instance.frozenScreenImage))
        {
            instance.frozenScreenImage.DORestart();
        }
        else
        {
            instance.frozenScreenImage.DOFade(0.0f, meltTimer - 2).SetDelay(2.0f);
        }
    }
	
	/// <summary>
	/// Leaving Playing stops the record tracking in Update, and the question popup opens 1.5
	/// seconds later.
	/// </summary>
	public void QueryRelive ()
	{
		state = GameState.GameOverAsk;
        Invoke("OpenShowQueryPopup", 1.5f);
	}

    void OpenShowQueryPopup()
    {
        ShowQueryPopup();
    }

	/// <summary>
	/// Distance is rounded up to a whole number for the first board, and the crash counter goes to
	/// the second.
	/// </summary>
	public static void IOSSubmitScore ()
	{
		long score = Mathf.CeilToInt (instance.levelManager.TotalDistance);
		GameCenterManager.ReportScore(score, GameDatas.iosHighScoreID1Str);
		score = Player.crashSnowManSafeCounter;
		GameCenterManager.ReportScore (score, GameDatas.iosHighScoreID2Str);
	}

	/// <summary>
	/// The time scale is restored because this is reached from pause. The &gt;= test matters
	/// because Update already raises the records during play, so after a new record the two values
	/// are equal.
	/// </summary>
	public static void PausetoMainMenu ()
	{
		Time.timeScale = 1;
		if (instance.levelManager.TotalDistance >= GameDatas.recordDistance)
        {
            GameDatas.recordDistance = instance.levelManager.TotalDistance;
            GooglePlayerServices.submitScore(0);
        }
        if (Player.crashSnowManSafeCounter >= GameDatas.recordGolemOneRound)
        {
            GameDatas.recordGolemOneRound = Player.crashSnowManSafeCounter;
            GooglePlayerServices.submitScore(1);
        }

		// Lifetime coins grow by this round's credits, and the achievement fires once the total
		// exceeds 10000.
		GameDatas.totalCoinNum += currentCreditCounter;
		
		if (GameDatas.achievement9 == 0 && GameDatas.totalCoinNum > 10000)
		{
            GameDatas.achievement9 = 1;
            ShowInfo("Middle Coin Keeper achieved", true);
            GooglePlayManager.Instance.UnlockAchievement(GameDatas.achievement9Str);
        }

		PowerupManager.CancelAllPowerups ();
        OnShowMainMenu();
	}
	
	/// <summary>
	/// Banks records and coins the same way PausetoMainMenu does, then handles the ad and the
	/// newcomer flag before showing the results popup.
	/// </summary>
	public void GameOver()
    {
		Time.timeScale = 1;
        if (levelManager.TotalDistance >= GameDatas.recordDistance)
        {
            GameDatas.recordDistance = levelManager.TotalDistance;
            GooglePlayerServices.submitScore(0);
        }
        if (Player.crashSnowManSafeCounter >= GameDatas.recordGolemOneRound)
        {
            GameDatas.recordGolemOneRound = Player.crashSnowManSafeCounter;
            GooglePlayerServices.submitScore(1);
        }

		GameDatas.totalCoinNum += currentCreditCounter;
		
		if (GameDatas.achievement9 == 0 && GameDatas.totalCoinNum > 10000)
		{
            GameDatas.achievement9 = 1;
            ShowInfo("Middle Coin Keeper achieved", true);
            GooglePlayManager.Instance.UnlockAchievement(GameDatas.achievement9Str);
        }

		PowerupManager.CancelAllPowerups ();
        state = GameState.GameOver;
        // An interstitial is shown when the count is a multiple of 7, including 0 at the first
        // game over, but only if one is loaded.
        if (GameDatas.enterGameOverMenuCounter % 7 == 0)
		{
			if (GoogleMobileAd.IsInterstitialReady)
                GoogleMobileAd.ShowInterstitialAd();
		}

        // The newcomer flag is cleared after more than 15 game overs or once the record distance
        // exceeds 10000.
        if (GameDatas.isNewBier == 1)
        {
            if (GameDatas.enterGameOverMenuCounter > 15 || GameDatas.recordDistance > 10000)
            {
                GameDatas.isNewBier = 0;
            }
        }

        ShowGameOverPopup();
    }

    /// <summary>
    /// Pausing works only from Playing. A time scale of 0 freezes time-based gameplay.
    /// </summary>
    public void PauseGame()
    {
        if (state != GameState.Playing)
            return;
		
        Time.timeScale = 0;
		
        state = GameState.Paused;
    }

    /// <summary>
    /// Sets Playing unconditionally and restores the time scale to 1.
    /// </summary>
    public static void ResumeGame()
    {
        Time.timeScale = 1;
        instance.state = GameState.Playing;
    }
	
	public static void RelifeGame()
    {
        instance.ScreenFaderFadeIn(0.8f, delegate ()
        {
            instance.EnterReliveGame();
        });
    }
	
	public static void RestartGame()
	{
		instance.ScreenFaderFadeIn(0.8f, delegate () {
            instance.EnterRestartGame();
        });
	}
	
	public static void OnQueryRelive()
    {
        instance.QueryRelive();
    }

    public static void OnGameOver()
    {
        instance.GameOver();
    }

	/// <summary>
	/// The popup snaps to y=300 and then slides to y=-300 over 1.5 seconds. Each call schedules
	/// HideInfo 2 seconds later to slide it back.
	/// </summary>
	public static void ShowInfo(string msg, bool hasEffect = false)
	{
		instance.infoPopup.anchoredPosition = new Vector2 (0, 300);
		instance.infoPopup.DOAnchorPos (new Vector2 (0, -300), 1.5f );
		instance.infoText.text = msg;
		if (hasEffect)
		{
			instance.infoPopupEffect.SetActive (true);
		}
		instance.Invoke ("HideInfo", 2);
	}

	void HideInfo ()
	{
		instance.infoPopup.DOAnchorPos (new Vector2 (0, 300), 1.5f );
		instance.infoPopupEffect.SetActive (false);
	}

    public static void ShowCountdown(string msg, float duration, float fadeTime)
	{
	}

    /// <summary>
    /// Both overloads play the sound only when the effects setting is 1. Stopping a sound does not
    /// check the setting.
    /// </summary>
    public static void PlaySoundFX(string soundName)
    {
        if(GameDatas.soundFXSetting == 1)
            MasterAudio.PlaySound(soundName);
    }

    public static void PlaySoundFX(string soundName, Vector3 pos)
    {
        if (GameDatas.soundFXSetting == 1)
            MasterAudio.PlaySound3DAtVector3AndForget(soundName, pos);
    }

    public static void StopSoundFX(string soundName)
    {
        MasterAudio.StopAllOfSound(soundName);
    }

	public static float GetCurrentDistance ()
	{
		return instance.levelManager.TotalDistance;
	}

    /// <summary>
    /// The last popup to register replaces the previous one, and UnRegister clears it.
    /// </summary>
    public static void RegisterCreditShopPopup(CreditShopPopup newPopup)
    {
        instance.creditShopPopup = newPopup;
    }

    public static void UnRegisterCreditShopPopup()
    {
        instance.creditShopPopup = null;
    }

    public static void RegisterShopMenuPopup(ShopMenuPopup newPopup)
    {
        instance.shopMenuPopup = newPopup;
    }

    public static void UnRegisterShopMenuPopup()
    {
        instance.shopMenuPopup = null;
    }

    /// <summary>
    /// The order of checks is credit shop, then shop menu, then a standalone popup. A purchase that
    /// finishes with no shop open still gets feedback.
    /// </summary>
    public static void HandlerSuccessShopPurchaseUI(string ProductIdentifier)
    {
        if (instance.creditShopPopup != null)
        {
            instance.creditShopPopup.BuySuccessfulyUpdate(ProductIdentifier);
        }
        else if (instance.shopMenuPopup != null)
        {
            instance.shopMenuPopup.BuySuccessfulyUpdate(ProductIdentifier);
        }
        else
        {
            ShowDeferredPurchaseResult(true);
        }
    }

    /// <summary>
    /// Unlike the success and failure cases, a deferred result with no shop open shows nothing.
    /// </summary>
    public static void HandlerDeferredShopPurchaseUI()
    {
        if(instance.creditShopPopup != null)
        {
            instance.creditShopPopup.BuyDeferredUpdate();
        }
        else if (instance.shopMenuPopup != null)
        {
            instance.shopMenuPopup.BuyDeferredUpdate();
        }
    }

    public static void HandlerFailedShopPurchaseUI()
    {
        if (instance.creditShopPopup != null)
        {
            instance.creditShopPopup.BuyFailedUpdate();
        }
        else if (instance.shopMenuPopup != null)
        {
            instance.shopMenuPopup.BuyFailedUpdate();
        }
        else
        {
            ShowDeferredPurchaseResult(false);
        }
    }

    /// <summary>
    /// Restored is handled like Purchased, so coins are added again. States not listed here are
    /// ignored.
    /// </summary>
    public static void OnTransactionComplete(IOSStoreKitResult result)
    {
        // result contains information about the transaction
        switch (result.State)
        {
            case InAppPurchaseState.Purchased:
            case InAppPurchaseState.Restored:
                ProcessShopPurchaseData(result.ProductIdentifier);
                HandlerSuccessShopPurchaseUI(result.ProductIdentifier);
                break;

            case InAppPurchaseState.Deferred:
                HandlerDeferredShopPurchaseUI();
                break;

            case InAppPurchaseState.Failed:
                HandlerFailedShopPurchaseUI();
                break;
        }
    }

    static void ShowDeferredPurchaseResult ( bool isSuccessed)
    {
        if (isSuccessed)
        {
            GameObject popup = Instantiate(instance.purchaseDeferredSuccessPrefab);
            popup.SetActive(true);
            popup.transform.localScale = Vector3.zero;
            popup.transform.SetParent(instance.mainCanvas.transform, false);
            popup.GetComponent<Popup>().Open();
        }
        else
        {
            GameObject popup = Instantiate(instance.purchaseDeferredFailedPrefab);
            popup.SetActive(true);
            popup.transform.localScale = Vector3.zero;
            popup.transform.SetParent(instance.mainCanvas.transform, false);
            popup.GetComponent<Popup>().Open();
        }
    }

    /// <summary>
    /// Each known product adds a fixed number of coins, and an unknown identifier adds nothing.
    /// </summary>
    static void ProcessShopPurchaseData (string productIdentifier)
    {
        switch (productIdentifier)
        {
            case "speeddasher.stackcoins":
                GameDatas.totalCoinNum += 5000;
                break;

            case "speeddasher.sackcoins":
                GameDatas.totalCoinNum += 30000;
                break;

            case "speeddasher.boxcoins":
                GameDatas.totalCoinNum += 60000;
                break;
        }
    }

    /// <summary>
    /// On Android, coins are not granted at purchase time. A successful purchase is consumed first,
    /// and OnAndroidProductConsumed then adds the coins.
    /// </summary>
    public static void OnAndroidProductPurchased (BillingResult result)
    {
        if (result.isSuccess)
        {
            OnProcessingPurchasedProduct(result.purchase);
        }
        else 
        {
            HandlerFailedShopPurchaseUI();
        }
    }

    /// <summary>
    /// A SKU that matches none of these cases is not consumed.
    /// </summary>
    static void OnProcessingPurchasedProduct (GooglePurchaseTemplate purchase)
    {
        switch (purchase.SKU)
        {
            case "speeddasher.stackcoins":
                AndroidIAP.consume("speeddasher.stackcoins");
                break;

            case "speeddasher.sackcoins":
                AndroidIAP.consume("speeddasher.sackcoins");
                break;

            case "speeddasher.boxcoins":
                AndroidIAP.consume("speeddasher.boxcoins");
                break;
        }
    }

    /// <summary>
    /// Coins are credited and the UI is updated only when consumption succeeds. Otherwise the
    /// failure UI is shown.
    /// </summary>
    public static void OnAndroidProductConsumed (BillingResult result)
    {
        if (result.isSuccess)
        {
            ProcessShopPurchaseData(result.purchase.SKU);
            HandlerSuccessShopPurchaseUI(result.purchase.SKU );
        }
        else
        {
            HandlerFailedShopPurchaseUI();
        }
    }

    /// <summary>
    /// Any coin pack still owned is consumed. Each price label is built as currency code, a space,
    /// and the price to two decimals, for example "USD 4.99".
    /// </summary>
    public static void UpdateAndroidStoreData()
    {
        if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased("speeddasher.stackcoins"))
        {
            AndroidIAP.consume("speeddasher.stackcoins");
        }

        if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased("speeddasher.sackcoins"))
        {
            AndroidIAP.consume("speeddasher.sackcoins");
        }

        if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased("speeddasher.boxcoins"))
        {
            AndroidIAP.consume("speeddasher.boxcoins");
        }

        GameDatas.stackCoinPrice = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails("speeddasher.stackcoins").PriceCurrencyCode +
        " " + AndroidInAppPurchaseManager.instance.inventory.GetProductDetails("speeddasher.stackcoins").Price.ToString("f2");

        GameDatas.sackCoinPrice = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails("speeddasher.sackcoins").PriceCurrencyCode +
        " " + AndroidInAppPurchaseManager.instance.inventory.GetProductDetails("speeddasher.sackcoins").Price.ToString("f2");

        GameDatas.boxCoinPrice = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails("speeddasher.boxcoins").PriceCurrencyCode +
        " " + AndroidInAppPurchaseManager.instance.inventory.GetProductDetails("speeddasher.boxcoins").Price.ToString("f2");
    }
	
	/// <summary>
	/// The fader is activated and faded to opaque, and the callback runs only once it is fully
	/// covering the screen.
	/// </summary>
	void ScreenFaderFadeIn(float time, TweenCallback onCompletedCB)
	{
		fadeScreen.gameObject.SetActive (true);
		fadeScreen.DOFade (1, time).OnComplete(onCompletedCB);
	}
	
	/// <summary>
	/// The fade-out runs only if the fader is showing, and it deactivates the fader at the end.
	/// </summary>
	void ScreenFaderFadeOut(float time)
	{
		if(fadeScreen.gameObject.activeSelf)
		{
			fadeScreen.DOFade (0, time).OnComplete(delegate () {
				fadeScreen.gameObject.SetActive (false);
			});
		}
	}

	void OnDestroy()
	{
		GooglePlayerServices.DestroyConnection ();
	}

	/// <summary>
	/// Uses strict &gt;, so matching a record is not announced. The message shows once per round,
	/// while the stored record follows the live value every frame.
	/// </summary>
	void Update ()
	{
        if (state == GameState.Playing)
		{
			if(levelManager.TotalDistance > GameDatas.recordDistance)
			{
				if(!brokenRecord)
				{
					ShowInfo ("NEW DISTANCE RECORD!", true);
                    brokenRecord = true;
				}
				GameDatas.recordDistance = levelManager.TotalDistance;
			}
			if(Player.crashSnowManSafeCounter > GameDatas.recordGolemOneRound)
			{
				if(!brokenGolemRecord)
				{
					ShowInfo ("NEW CRASH RECORD!", true);
					brokenGolemRecord = true;
				}
				GameDatas.recordGolemOneRound = Player.crashSnowManSafeCounter;
			}
		}
	}
}
