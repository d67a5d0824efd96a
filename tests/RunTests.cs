/*
 * End-to-end tests of the game's flows: intro, menu, starting a run, steering, pickups and modes,
 * lives and knock-outs, snowmen and the dash, pause, relive, game over and settings. Each test
 * drives the game as a player would through GameTest's Load, StartRun, Press, Do and Wait, then
 * checks scene objects, GameDatas values and the text of the screen dump. GameDatas fields set
 * before Load or StartRun stand in for the saved settings of that launch. Many checks hang on
 * simulated seconds of Wait, so a change to a mode's length, the fly-in or a popup delay shows up
 * here first.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests : GameTest
{
	/// <summary>
	/// Counts the active entries of the HUD's private activeLifeImages array. It therefore checks
	/// what the player sees, while Lives reads the character's lifeCounter.
	/// </summary>
	int LivesShown { get { return Get<GameObject[]>(Scene.Hud, "activeLifeImages").Count(l => l.activeSelf); } }
	string Info { get { return Scene.Manager.infoText.text; } }

	[Fact]
	public void J1_FirstLaunchShowsTheIntroAndLaterLaunchesTheMenu_WithTheSavedSettings()
	{
		// Music and graphics are set to 0 before the first launch. The checks that follow expect
		// both to be applied at start-up: playlist volume 0, snow and crash-screen effects off.
		// Sound is left untouched, so master volume stays at 1.
		GameDatas.musicSetting = 0;
		GameDatas.graphicQuality = 0;
		Load(firstLaunch: true);
		Assert.Equal(0f, MasterAudio.PlaylistMasterVolume);
		Assert.Equal(1f, MasterAudio.MasterVolumeLevel);
		Assert.False(Scene.Manager.snowEffect.activeSelf);
		Assert.False(Scene.Manager.crashScreenEffect.activeSelf);
		Assert.True(Scene.Manager.cg1.gameObject.activeInHierarchy);
		Assert.False(Scene.MainMenu.activeSelf);
		// Each skip moves the intro from one cg panel to the next. The third skip closes the intro
		// and opens the menu.
		Press("skip");
		Assert.True(Scene.Manager.cg2.gameObject.activeInHierarchy);
		Press("skip");
		Assert.True(Scene.Manager.cg3.gameObject.activeInHierarchy);
		Press("skip");
		Assert.False(Scene.Intro.activeSelf);
		Assert.True(Scene.MainMenu.activeSelf);

		// Only the engine is reset here; PlayerPrefs.DeleteAll is not called again. What the
		// finished intro saved therefore carries into this second launch, which must go straight
		// to the menu.
		EngineHost.Reset();
		Load(firstLaunch: true);
		Assert.False(Scene.Intro.activeSelf);
		Assert.True(Scene.MainMenu.activeSelf);
	}

	[Fact]
	public void J2_MainMenuShowsTheChosenCharacterAndScenery_AndItsServiceButtons()
	{
		Load();
		Assert.Equal(GameManager.GameState.MainMenu, GameManager.CurrentState);
		Assert.False(Scene.Hud.gameObject.activeSelf);
		var model = Player.playerShell.GetChild(0);
		Assert.Equal("Character2(Clone)", model.name);
		Assert.Equal(0, model.GetComponent<Animator>().GetInteger("Status"));
		// The menu lays three level pieces as scenery behind the character.
		Assert.Equal(3, Get<System.Collections.Generic.List<Transform>>(Scene.Level, "pieces").Count);
		// Console output is captured to see what the achievements and rank buttons print. It is
		// restored in finally, so a failing press cannot leave later tests writing into this
		// buffer.
		var output = new System.IO.StringWriter();
		var was = System.Console.Out;
		System.Console.SetOut(output);
		try { Press("achievements"); Press("rank"); }
		finally { System.Console.SetOut(was); }
		Assert.Contains("achievements", output.ToString());
		Assert.Contains("leaderboards", output.ToString());
	}

	[Fact]
	public void J3_StartingARunFliesTheCharacterInAndSpendsQueuedStartPowerUps()
	{
		// One queued super mode is bought. The 0.2 s wait stops inside the fly-in, while the start
		// power-up buttons are still shown with the count.
		GameDatas.shopSuperModeNum = 1;
		StartRun(0.2f);
		Assert.True(Scene.Hud.gameObject.activeSelf);
		Assert.False(Scene.MainMenu.activeSelf);
		Assert.True(Get<CanvasGroup>(Scene.Hud, "startPowerupButtons").gameObject.activeSelf);
		Assert.Contains("HUD/startPowerupButtons/superModeNumText: 1", ShownScreen());
		// The press spends the power-up at once, but the mode is only expected once the fly-in
		// ends. After 4.3 s more (4.5 s in all) the character flies at height 5, the steering
		// buttons show and super mode is on.
		Press("super");
		Assert.Equal(0, GameDatas.shopSuperModeNum);
		Assert.False(Player.superModeStatus);
		Wait(4.3f);
		Assert.Equal(5f, Player.transform.position.y, 2);
		Assert.True(Player.superModeStatus);
		Assert.True(Get<CanvasGroup>(Scene.Hud, "LeftButton").gameObject.activeSelf);
		Assert.Equal(GameManager.GameState.Playing, GameManager.CurrentState);
	}

	[Fact]
	public void MagnetStartButton_RefusesDuringAMagnet_WorksDuringDoubleCredit()
	{
		// With a magnet already running, the magnet button spends nothing and the count stays 2.
		// Once the magnet is cleared, a running double credit does not block the press: it spends
		// one and the magnet starts after the fly-in.
		GameDatas.shopMagnetModeNum = 2;
		StartRun(0.2f);
		Player.EnterMagnetMode();
		Press("magnet");
		Assert.Equal(2, GameDatas.shopMagnetModeNum);
		Player.magnetOnStatus = false;
		Player.EnterDoubleCreditMode();
		Press("magnet");
		Assert.Equal(1, GameDatas.shopMagnetModeNum);
		Wait(4.3f);
		Assert.True(Player.magnetOnStatus);
	}

	[Fact]
	public void J4_SteeringFollowsKeysTouchAndTilt_AndTheRunCountsDistanceAndRecords()
	{
		// A distant record keeps the record message away while steering is checked.
		GameDatas.recordDistance = 10000;
		StartRun();
		Do("steer", "right");
		Wait(0.5f);
		Assert.True(Player.Steer > 0);
		Do("steer", "none");
		// With phone controls on, a touch at x 100 is expected to steer left. Tilt only counts
		// once controllerSetting is 1.
		Do("phone", "on");
		Do("touch", "100", "960");
		Wait(0.5f);
		Assert.True(Player.Steer < 0);
		Do("untouch");
		GameDatas.controllerSetting = 1;
		Do("tilt", "0.5");
		Wait(0.5f);
		Assert.True(Player.Steer > 0);
		Do("tilt", "0");
		// The record is moved 50 m ahead. 0.1 s is too short to pass it, but 3 s must pass it, so
		// the message appears and the saved record follows the distance.
		GameDatas.recordDistance = Scene.Level.TotalDistance + 50;
		Wait(0.1f);
		Assert.NotEqual("NEW DISTANCE RECORD!", Info);
		// The speed-up distance is lowered to 200 so that the 3 s wait crosses at least one speed
		// level.
		Scene.Level.speedLevelDistance = 200;
		Wait(3);
		Assert.Equal("NEW DISTANCE RECORD!", Info);
		Assert.True(Player.speedLevel >= 1);
		// The HUD shows the distance as a number followed by M. It may lag the level's total by up
		// to 5 m.
		Assert.InRange(int.Parse(Get<Text>(Scene.Hud, "distanceText").text.TrimEnd('M')), Scene.Level.TotalDistance - 5, Scene.Level.TotalDistance + 1);
		Assert.InRange(GameDatas.recordDistance, Scene.Level.TotalDistance - 5, Scene.Level.TotalDistance);
	}

	[Fact]
	public void J5_PickupsPayCoinsAndStartTheirModes_AndModesEnd()
	{
		StartRun();
		// A coin at height 5, 3 ahead, lies in the flying character's path and pays 1 within 0.1
		// s.
		Coin(new Vector3(0, 5, 3));
		Wait(0.1f);
		Assert.Equal(1, GameManager.CurrentCreditCounter);
		Hit("ShieldNPC");
		Assert.True(Player.superModeStatus);
		Hit("InvisibleNPC");
		Assert.True(Player.invisibaleStatus);
		Player.EnterMagnetMode();
		// This coin lies 20 to the side and 30 ahead, off the path, so only the magnet can bring
		// it in.
		Coin(new Vector3(20, 5, 30));
		Wait(2);
		// The credit sum is built as follows: first coin 1, shield pickup 5, invisible pickup 5,
		// magnet coin 1. The health pickup then adds 5 more.
		Assert.Equal(1 + 5 + 5 + 1, GameManager.CurrentCreditCounter);
		Hit("HPNPC");
		Assert.Equal(1 + 5 + 5 + 1 + 5, GameManager.CurrentCreditCounter);
		// A coin row fills itself with pickups once laid. The 10 s wait that follows lets the
		// magnet, invisible and super modes all run out.
		var row = Lay("CoinRow", new Vector3(0, 0, 100));
		Wait(0.1f);
		Assert.True(row.transform.childCount > 0);
		Wait(10);
		Assert.False(Player.magnetOnStatus);
		Assert.False(Player.invisibaleStatus);
		Assert.False(Player.superModeStatus);
		Assert.False(Get<GameObject>(Scene.Hud, "magnetModeIcon").activeSelf);
		// Laid again from the pool, a row lays its pickups anew, with none left over from its last use.
		var before = row.GetComponentsInChildren<Powerup>();
		// The row goes back to the pool and is laid again. The pool must hand back the same
		// object, with new pickups that share none with the last use.
		PathologicalGames.PoolManager.Pools["Obstacles"].Despawn(row.transform);
		Assert.Same(row, Lay("CoinRow", new Vector3(0, 0, 100)));
		Wait(0.1f);
		Assert.NotEmpty(row.GetComponentsInChildren<Powerup>());
		Assert.Empty(row.GetComponentsInChildren<Powerup>().Intersect(before));
	}

	[Fact]
	public void J6_ObstaclesCostLivesUnlessShieldedOrInvisible_AndTheLastHitKnocksOut()
	{
		StartRun();
		// A hit takes one of the three starting lives and fills the frozen-screen overlay to full
		// alpha.
		Hit("Obstacle");
		Assert.Equal(2, Lives);
		Assert.Equal(2, LivesShown);
		Assert.Equal(1f, Scene.Manager.frozenScreenImage.color.a);
		// In super mode a child obstacle piece is smashed (deactivated) instead of costing a life.
		Player.EnterSuperMode();
		var smashed = Lay("ChildObstaclePiece", new Vector3(0, 0, 3));
		Program.Run(Scene, 1);
		Assert.False(smashed.activeSelf);
		Assert.Equal(2, Lives);
		// The 11 s waits let each 10 s mode run out before the next check.
		Wait(11);
		Player.EnterInvisibleMode();
		Hit("Obstacle");
		Assert.Equal(2, Lives);
		Wait(11);
		// An obstacle laid beside the character, 1.4 to its right, must turn right steering into a
		// leftward steer.
		Do("steer", "right");
		Wait(0.5f);
		Lay("Obstacle", new Vector3(1.4f, 0, 0));
		Program.Run(Scene, 1);
		Assert.True(Player.Steer < 0);
		Do("steer", "none");
		Wait(1);
		KnockOut();
		Assert.Equal(0f, Player.Speed);
		Assert.Equal(GameManager.GameState.GameOverAsk, GameManager.CurrentState);
		Assert.NotNull(GameScene.Live<queryRelivePopup>());
	}

	[Fact]
	public void J7_SnowmenCountAndPay_UnlockTheDashButton_WhichShieldsAndRaisesTheCount()
	{
		// With a record of 3, the fourth snowman beats it. The fifth pays 10 like each of the
		// others (50 in all) and unlocks the dash button.
		GameDatas.recordGolemOneRound = 3;
		StartRun();
		for (int i = 0; i < 4; i++) Hit("Snowman");
		Assert.Equal("NEW CRASH RECORD!", Info);
		Assert.False(Scene.Hud.GetDashButtonStatus());
		Hit("Snowman");
		Assert.Equal(5, Player.crashSnowManSafeCounter);
		Assert.Equal(50, GameManager.CurrentCreditCounter);
		Assert.Contains("HUD/golemScoreText: 5", ShownScreen());
		Assert.True(Scene.Hud.GetDashButtonStatus());
		// Dashing starts super mode, raises the unlock count to 10 and locks the button again. A
		// snowman hit during super mode pays 20 and lifts the round record to 6.
		Press("dash");
		Assert.True(Player.superModeStatus);
		Assert.Equal(10, Player.enterDashModeLevelNum);
		Assert.False(Scene.Hud.GetDashButtonStatus());
		Hit("Snowman");
		Assert.Equal(50 + 20, GameManager.CurrentCreditCounter);
		Assert.Equal(6, GameDatas.recordGolemOneRound);
	}

	[Fact]
	public void J8_ADashSpeedsUpAndEndsByItself()
	{
		StartRun();
		float cruising = Player.Speed;
		// A dash must raise the speed within 1.2 s and end by itself before 2.4 s.
		Press("dashing");
		Assert.True(Player.dashingStatus);
		Wait(1.2f);
		Assert.True(Player.Speed > cruising);
		Wait(1.2f);
		Assert.False(Player.dashingStatus);
	}

	[Fact]
	public void J9_PauseStopsTheRun_ResumeGoesOn_QuitBanksCoinsAndRecords()
	{
		// Super mode is started before quitting so the next run can be checked not to show it.
		GameDatas.shopSuperModeNum = 1;
		StartRun(0.2f);
		Press("super");
		Wait(4.3f);
		Coin(new Vector3(0, 5, 3));
		Press("pause");
		Assert.Equal(GameManager.GameState.Paused, GameManager.CurrentState);
		Assert.True(Scene.PausePanel.activeSelf);
		// Paused, a full second must add no distance; after resume it must grow again.
		float distance = Scene.Level.TotalDistance;
		Wait(1);
		Assert.Equal(distance, Scene.Level.TotalDistance);
		Press("resume");
		Wait(0.5f);
		Assert.True(Scene.Level.TotalDistance > distance);
		Press("pause");
		// Quitting from pause banks the run's one coin, saves the distance record and restores
		// time scale 1.
		Press("quit");
		Assert.Equal(GameManager.GameState.MainMenu, GameManager.CurrentState);
		Assert.Equal(1, GameDatas.totalCoinNum);
		Assert.True(GameDatas.recordDistance > distance);
		Assert.Equal(1f, Time.timeScale);
		Press("start");
		Wait(0.2f);
		Assert.DoesNotContain("superModeIcon: shown", ShownScreen());
	}

	[Fact]
	public void J10_ReliveForCoinsComesBackShielded()
	{
		// With 20 relives already counted, the coin price shows as 2000. Paying leaves 500 coins,
		// counts the 21st relive and sets achievement8 to 1.
		GameDatas.totalCoinNum = 2500;
		GameDatas.totalReliveCounter = 20;
		StartRun();
		KnockOut();
		Assert.Contains("neededCoinsNum: 2000", ShownScreen());
		Press("relive-coins");
		Wait(1.5f);
		Assert.Equal(500, GameDatas.totalCoinNum);
		Assert.Equal((21, 1), (GameDatas.totalReliveCounter, GameDatas.achievement8));
		Assert.Equal(GameManager.GameState.Playing, GameManager.CurrentState);
		Assert.True(Player.superModeStatus);
		Assert.Equal(3, Lives);
		Assert.Null(GameScene.Live<queryRelivePopup>());
		// Waits out the relive's super mode so the second knock-out can succeed.
		Wait(11);
		KnockOut();
		Press("relive-now");
		Wait(1.5f);
		Assert.Null(GameScene.Live<queryRelivePopup>());
		Assert.Equal(GameManager.GameState.Playing, GameManager.CurrentState);
	}

	[Fact]
	public void ReliveRules_PriceGrowsByARelive_AdOnceARun_TooFewCoinsOpenTheCoinShop()
	{
		// The first relive takes all 2000 coins; the next one in the same run asks 4000.
		GameDatas.totalCoinNum = 2000;
		StartRun();
		KnockOut();
		Press("relive-coins");
		Wait(12);
		KnockOut();
		Assert.Contains("neededCoinsNum: 4000", ShownScreen());
		Assert.True(Get<GameObject>(GameScene.Live<queryRelivePopup>(), "rewardAdsButton").activeSelf);
		// Too few coins open the coin shop, which itself takes nothing; the ad relive still works
		// after closing it.
		Press("relive-coins");
		Assert.NotNull(GameScene.Live<CreditShopPopup>());
		Assert.Equal(0, GameDatas.totalCoinNum);
		Press("close");
		Wait(1);
		Press("relive-ad");
		Wait(1.5f);
		Assert.Equal(GameManager.GameState.Playing, GameManager.CurrentState);
		Wait(11);
		KnockOut();
		// The ad relive has been used this run, so its button is hidden at the third knock-out.
		Assert.False(Get<GameObject>(GameScene.Live<queryRelivePopup>(), "rewardAdsButton").activeSelf);
	}

	[Fact]
	public void J11_GameOverBanksCoinsSavesRecords_CountsUp_ThenMenuOrRestart()
	{
		GameDatas.totalReliveCounter = 20;
		StartRun();
		Coin(new Vector3(0, 5, 3));
		KnockOut();
		// The record is set equal to the run's distance, so the popup is expected to show the
		// new-record mark. The leaderboard gets the distance rounded up.
		float distance = GameDatas.recordDistance = Scene.Level.TotalDistance;
		Press("relive-cancel");
		Assert.Equal(GameManager.GameState.GameOver, GameManager.CurrentState);
		Assert.Equal(1, GameDatas.totalCoinNum);
		Assert.Equal(distance, GameDatas.recordDistance);
		Assert.Equal(1, GoogleMobileAd.InterstitialsShown);
		Assert.Equal(Mathf.CeilToInt(distance), GooglePlayManager.Instance.Scores.Values.Max());
		// After 2.5 s the popup has counted up to the banked credit and the rounded distance.
		Wait(2.5f);
		var popup = GameScene.Live<GameOverPopup>();
		Assert.Equal("1", popup.creditText.text);
		Assert.Equal(Mathf.CeilToInt(distance) + " M", popup.scoreText.text);
		Assert.True(popup.newRecordObj.activeSelf);
		// Restarting without a relive leaves the relive counter at 20 and achievement8 at 0.
		Press("gameover-restart");
		Wait(1.5f);
		Assert.Null(GameScene.Live<GameOverPopup>());
		Assert.Equal(GameManager.GameState.Playing, GameManager.CurrentState);
		Assert.Equal((20, 0), (GameDatas.totalReliveCounter, GameDatas.achievement8));
		KnockOut();
		Press("relive-cancel");
		Wait(1);
		Press("gameover-menu");
		Wait(1);
		Assert.Equal(GameManager.GameState.MainMenu, GameManager.CurrentState);
		Assert.True(Scene.MainMenu.activeSelf);
		// The second game over, in the same launch, shows no further interstitial.
		Assert.Equal(1, GoogleMobileAd.InterstitialsShown);
	}

	[Fact]
	public void J12_SettingsShowTheSavedValuesAndChangeThem()
	{
		// Tilt control and camera level 0 must show as the tilt and far toggles. Graphics, left
		// unset, show as high.
		GameDatas.controllerSetting = 1;
		GameDatas.cameraPosLevel = 0;
		Load();
		Press("settings");
		var menu = GameScene.Live<SettingMenu>();
		Assert.True(menu.tiltControlMode.isOn);
		Assert.True(menu.farMode.isOn);
		Assert.True(menu.graphicHigh.isOn);
		// Each press saves its setting at once and applies it: effects, playlist or master volume,
		// camera level 2 for near.
		Press("control-touch");
		Assert.Equal(0, GameDatas.controllerSetting);
		Press("quality-low");
		Assert.Equal(0, GameDatas.graphicQuality);
		Assert.False(Scene.Manager.snowEffect.activeSelf);
		Press("quality-high");
		Assert.True(Scene.Manager.snowEffect.activeSelf);
		Press("settings-music");
		Assert.Equal(0, GameDatas.musicSetting);
		Assert.Equal(0f, MasterAudio.PlaylistMasterVolume);
		Press("settings-sound");
		Assert.Equal(0, GameDatas.soundFXSetting);
		Assert.Equal(0f, MasterAudio.MasterVolumeLevel);
		Press("camera-near");
		Assert.Equal(2, GameDatas.cameraPosLevel);
		Press("close");
	}

	[Fact]
	public void CameraChangeIsAppliedOnResumeOnlyWhenPaused()
	{
		// A camera change during play sets no pending change. Paused, the change waits until
		// resume, which moves the camera to the far position cameraPos[0].
		StartRun();
		Press("settings");
		Press("camera-near");
		Assert.False(Player.changeCameraPos);
		Press("close");
		Press("pause");
		Press("settings");
		Press("camera-far");
		Assert.True(Player.changeCameraPos);
		Press("close");
		Press("resume");
		Assert.Equal(GameDatas.instance.cameraPos[0], Camera.main.transform.position);
	}

	[Fact]
	public void CoinAwards_DoubleCreditAndDoubledSnowmanPayWhileShielded()
	{
		StartRun();
		// Under double credit a coin pays 2. The 17 s wait ends double credit, so a snowman pays
		// 10, then 20 under super mode.
		Player.EnterDoubleCreditMode();
		Coin(new Vector3(0, 5, 3));
		Wait(0.1f);
		Assert.Equal(2, GameManager.CurrentCreditCounter);
		Wait(17);
		Hit("Snowman");
		Assert.Equal(2 + 10, GameManager.CurrentCreditCounter);
		Player.EnterSuperMode();
		Hit("Snowman");
		Assert.Equal(2 + 10 + 20, GameManager.CurrentCreditCounter);
	}

	[Theory]
	[InlineData(0, 4)]
	[InlineData(1, 3)]
	[InlineData(3, 5)]
	public void LivesPerCharacter_AndTheHitPastTheLastLifeKnocksOut(int character, int lives)
	{
		// Characters 0, 1 and 3 start with 4, 3 and 5 lives. Reaching 0 lives keeps the run going;
		// the next hit knocks out.
		GameDatas.activePlayerID = character;
		StartRun();
		Assert.Equal(lives, LivesShown);
		for (int i = 0; i < lives; i++) Hit("Obstacle");
		Assert.Equal(0, Lives);
		Assert.Equal(GameManager.GameState.Playing, GameManager.CurrentState);
		Hit("Obstacle");
		Assert.Equal(GameManager.GameState.GameOverAsk, GameManager.CurrentState);
	}

	[Fact]
	public void EachModeLastsTenSecondsPlusTwoPerLevelOfItsOwnUpgrade()
	{
		// Upgrade levels 1 to 4 give the four modes 12, 14, 16 and 18 s.
		GameDatas.shopSuperModeLevel = 1;
		GameDatas.shopInvisibleModeLevel = 2;
		GameDatas.shopDoubleCreditModeLevel = 3;
		GameDatas.shopMagnetModeLevel = 4;
		StartRun();
		Player.EnterSuperMode();
		Player.EnterInvisibleMode();
		Player.EnterDoubleCreditMode();
		Player.EnterMagnetMode();
		var modes = new System.Func<bool>[] { () => Player.superModeStatus, () => Player.invisibaleStatus, () => Player.doubleCreditStatus, () => Player.magnetOnStatus };
		float elapsed = 0;
		for (int i = 0; i < 4; i++)
		{
			// Each end is bracketed 0.3 s either way, with elapsed tracking the time already
			// waited. For mode 0, ends is 12.85: the test waits 12.55, then 0.6, so elapsed
			// becomes 13.15.
			float ends = 12 + 2 * i + 0.85f;
			Wait(ends - 0.3f - elapsed);
			Assert.True(modes[i](), "mode " + i + " still on");
			Wait(0.6f);
			elapsed = ends + 0.3f;
			Assert.False(modes[i](), "mode " + i + " over");
		}
	}

	[Fact]
	public void DashUnlockThresholdRisesByFiveUpToItsCap()
	{
		StartRun();
		int expected = 5;
		// Seven dash presses raise the unlock count 5, 10, 15 and so on, capped at
		// GameDatas.enterSuperModeMaxNum. The 13 s wait lets each dash's super mode end before the
		// next count.
		for (int press = 0; press < 7; press++)
		{
			for (int i = 0; i < expected; i++) Hit("Snowman");
			Assert.True(Scene.Hud.GetDashButtonStatus());
			Press("dash");
			expected = System.Math.Min(expected + 5, GameDatas.enterSuperModeMaxNum);
			Assert.Equal(expected, Player.enterDashModeLevelNum);
			Wait(13);
		}
	}
}
