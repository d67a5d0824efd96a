/*
 * Drives the game scene through pressed buttons, hits and stepped frames to check platform
 * services, ads, level pieces, saved prefs and the sky. The GooglePlayManager singleton keeps
 * unlocked achievements and posted scores, and GoogleMobileAd counts shown interstitials, so tests
 * read results straight from them. Level pieces are laid from the Obstacles pool, and each frame
 * closures keyed by name sample them for later checks of extremes and single frames. The save test
 * points PREFS_FILE at a temporary file and starts a second program that reads the same file and
 * prints what it shows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest
{
	/// <summary>
	/// Android achievements and leaderboard scores are read back from this singleton.
	/// </summary>
	static GooglePlayManager PlayGames { get { return GooglePlayManager.Instance; } }

	/// <summary>
	/// Advances the scene by whole frames, used where a piece is sampled frame by frame.
	/// </summary>
	void Run(int frames) { Program.Run(Scene, frames); }

	[Fact]
	public void J18_AchievementsUnlockAtTheirThresholds_RecordsGoToTheLeaderboards_AndResetForTest()
	{
		GameDatas.totalCoinNum = 9600;
		StartRun();
		for (int i = 1; i <= 41; i++)
		{
			Hit("Snowman");
			// After the eleventh hit the unlocked list must be exactly achievement2Str and nothing
			// else; after the 29th, achievement3Str must still be absent.
			if (i == 11) Assert.Equal(new[] { GameDatas.achievement2Str }, PlayGames.UnlockedAchievements);
			if (i == 29) Assert.DoesNotContain(GameDatas.achievement3Str, PlayGames.UnlockedAchievements);
		}
		Assert.Equal("Beginner Collector achieved", Scene.Manager.infoText.text);
		Assert.Superset(new HashSet<string> { GameDatas.achievement2Str, GameDatas.achievement3Str, GameDatas.achievement5Str }, PlayGames.UnlockedAchievements);
		Wait(1);
		// The Game Center button posts the run's 41 under the second iOS high score id.
		Press("gamecenter");
		Assert.Equal(41, GameCenterManager.Scores[GameDatas.iosHighScoreID2Str]);
		Press("pause");
		// The record as Update leaves it when it runs after the level has moved: equal to the distance.
		GameDatas.recordDistance = Scene.Level.TotalDistance;
		// Quitting ends the run: achievement9Str unlocks and both leaderboards receive their
		// scores.
		Press("quit");
		Assert.Contains(GameDatas.achievement9Str, PlayGames.UnlockedAchievements);
		Assert.True(GameDatas.recordDistance > 0);
		// Distance is posted rounded up, so a record of 123.4 goes in as 124.
		Assert.Equal(Mathf.CeilToInt(GameDatas.recordDistance), PlayGames.Scores[GooglePlayerServices.distanceLeaderboardID]);
		Assert.Equal(41, PlayGames.Scores[GooglePlayerServices.crashLeaderboardID]);
		Press("settings");
		// Resetting records clears every unlocked achievement and every posted score.
		Press("settings-reset-records");
		Assert.Empty(PlayGames.UnlockedAchievements);
		Assert.Empty(PlayGames.Scores);
	}

	[Fact]
	public void J19_InterstitialAd_QuietsMusicAndSoundWhileItShows()
	{
		StartRun();
		// Starts at -1 so that the check for zero volumes fails, rather than passing by default,
		// if the opened event never fires.
		var whileShown = (music: -1f, sound: -1f);
		// Samples both volumes at the moment the interstitial opens.
		GoogleMobileAd.OnInterstitialOpened += () => whileShown = (MasterAudio.PlaylistMasterVolume, MasterAudio.MasterVolumeLevel);
		KnockOut();
		// Declining to relive after the knock-out is what brings up the interstitial.
		Press("relive-cancel");
		Assert.Equal(1, GoogleMobileAd.InterstitialsShown);
		Assert.Equal((0f, 0f), whileShown);
		// Once the ad has closed, both volumes are back at 1.
		Assert.Equal((1f, 1f), (MasterAudio.PlaylistMasterVolume, MasterAudio.MasterVolumeLevel));
	}

	[Fact]
	public void J20_LevelPieces_EachMovesRotatesOrScalesItself()
	{
		Load();
		// x is raised before each use, so the eleven pieces land at x = 140, 180, …, 540;
		// SlideJump sits at 180 and RotateSlide at 260, which jumpX and rollX subtract.
		int x = 100;
		var p = new[] { "SlidePiece", "SlideJumpPiece", "SlideMotionPiece", "RotateSlidePiece", "SelfRotatePiece", "PullDownRotationPiece", "RandomScalerPiece",
			"RandomScalerPosPiece", "ScaleMotionPiece", "PendulumPiece", "PeoplePiece" }.ToDictionary(n => n, n => Lay(n, new Vector3(x += 40, 0, 150)).transform);
		// Thirty platforms at x = -100 down to -390, so the mix of outcomes checked at the end can
		// appear.
		var platforms = Enumerable.Range(0, 30).Select(i => Lay("PlatformRaisingPiece", new Vector3(-100 - 10 * i, 0, 150)).transform).ToArray();
		// Plane cube and obstacle start at the same spot, so the cube has something inside it.
		var plane = Lay("PlaneCubePiece", new Vector3(-600, 3, 150)).transform;
		var rock = Lay("Obstacle", new Vector3(-600, 3, 150)).transform;
		Transform slider = p["SlidePiece"].GetComponentsInChildren<Slide>()[0].transform, plank = p["SlideMotionPiece"].GetComponentsInChildren<SlideMotion>()[0].transform;
		Transform bob = p["PendulumPiece"].GetComponent<BradaVik.Level.Pendulum>().Bob;
		// Each entry reads one value of one piece; recording it every frame lets minima, maxima
		// and single frames be checked afterwards.
		var track = new Dictionary<string, Func<float>>
		{
			["slide"] = () => slider.localPosition.x, ["jumpX"] = () => p["SlideJumpPiece"].position.x, ["jumpY"] = () => p["SlideJumpPiece"].position.y,
			["plank"] = () => plank.localPosition.x, ["plankY"] = () => plank.localPosition.y, ["rollX"] = () => p["RotateSlidePiece"].position.x - 260,
			["roll"] = () => p["RotateSlidePiece"].eulerAngles.z, ["spin"] = () => p["SelfRotatePiece"].eulerAngles.y, ["pull"] = () => p["PullDownRotationPiece"].eulerAngles.z,
			["grow"] = () => p["RandomScalerPiece"].localScale.x, ["scale"] = () => p["ScaleMotionPiece"].localScale.x, ["bob"] = () => bob.localPosition.x,
			["people"] = () => p["PeoplePiece"].GetComponent<Animator>().GetInteger("Status"),
		};
		var seen = track.Keys.ToDictionary(k => k, k => new List<float>());
		var startY = platforms.Select(t => t.position.y).ToArray();
		for (int f = 0; f < 180; f++)
		{
			Run(1);
			// After the first frame the obstacle is moved 50 units away, leaving the plane cube
			// empty.
			if (f == 0) rock.position += Vector3.right * 50;
			foreach (var k in track) seen[k.Key].Add(k.Value());
		}
		// Passes when actual is within the given distance of expected, 0.3 by default.
		void Near(float expected, float actual, float within = 0.3f) { Assert.InRange(actual, expected - within, expected + within); }
		// Slide: to the right wall and back to the left one.
		Near(6, seen["slide"].Max(), 0.5f);
		Near(-6, seen["slide"].Min(), 0.5f);
		// SlideJump: slides on, jumps and lands back at its height.
		Assert.InRange(seen["jumpY"].Max(), 1, 2);
		// The height is above 1 again after frame 90, yet exactly 0 at frame 100.
		Assert.True(seen["jumpY"].Skip(90).Max() > 1);
		Assert.Equal(0, seen["jumpY"][100]);
		// Measured from where it was laid at 180, the piece ends 24 units further along, give or
		// take 1.
		Near(24, seen["jumpX"].Last() - 180, 1);
		// SlideMotion: up from its hidden drop, to and fro along its offset.
		Assert.All(seen["plankY"], y => Assert.Equal(0, y));
		// The plank's travel from end to end is between 3 and about 6 units.
		Assert.InRange(seen["plank"].Max() - seen["plank"].Min(), 3, 6.01f);
		// RotateSlide: rolls out for two seconds and back for two.
		Near(90, seen["roll"][29], 4);
		// rollX is the offset from x = 260; it peaks near π and returns to about 0 within frames
		// 90 to 149.
		Near(Mathf.PI, seen["rollX"].Max(), 0.1f);
		Near(0, seen["rollX"].Skip(90).Take(60).Min(), 0.1f);
		// By frame 29 the self-rotating piece has turned about 90 degrees around y; the pull-down
		// piece tilts about 15 degrees at frame 59 and 60 at the end.
		Near(90, seen["spin"][29], 4);
		Near(15, seen["pull"][59], 2);
		Near(60, seen["pull"].Last(), 0.5f);
		// Both scalers start near zero; the random one ends between 0.5 and 1.5, the scale-motion
		// one at exactly 1.
		Assert.True(seen["grow"][0] < 0.1f);
		Assert.InRange(seen["grow"].Last(), 0.5f, 1.5f);
		Assert.Equal(1, seen["scale"].Last());
		Assert.True(seen["scale"][0] < 0.1f);
		var size = p["RandomScalerPosPiece"].localScale;
		Assert.True(size != Vector3.one && size.x >= 0.5f && size.x <= 1.5f);
		// Pendulum: swings 45 degrees either way about its top.
		Near(4 * Mathf.Sin(Mathf.PI / 4), seen["bob"].Max());
		// With an arm of 4, a 45 degree swing puts the bob about 2.83 to either side.
		Near(-4 * Mathf.Sin(Mathf.PI / 4), seen["bob"].Min());
		// The people animator's Status is 0 at frame 60 and between 1 and 4 at the end.
		Assert.Equal(0, seen["people"][60]);
		Assert.InRange(seen["people"].Last(), 1, 4);
		// PlatformRaising: some sink 5 or 10, some drop and rise away, the rest stay.
		var endY = platforms.Select(t => t.position.y).ToArray();
		// Heights above 1 are clamped to 1 so every risen platform counts as one value; across all
		// thirty, exactly -10, -5, 0 and risen must occur.
		Assert.Equal(new float[] { -10, -5, 0, 1 }, endY.Select(y => Math.Min(y, 1)).Distinct().OrderBy(y => y));
		// PlaneCube: back down to the ground once the obstacle in it has left.
		Assert.Equal(0, plane.position.y);
		// Laid again from the pool, a platform starts as a new one does: not rising, at the prefab's scale.
		foreach (var t in platforms) PathologicalGames.PoolManager.Pools["Obstacles"].Despawn(t);
		// Each despawned platform is laid again at its old x, further along at z 300.
		var again = platforms.Select(t => Lay("PlatformRaisingPiece", new Vector3(t.position.x, 0, 300)).transform).ToArray();
		Run(1);
		// One frame later none is above the ground and each is back at unit scale.
		Assert.All(again, t => Assert.True(t.position.y <= 0 && t.localScale == Vector3.one));
		// No piece may log an engine error during the whole test.
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void LevelPieces_LaidAgainFromThePool_StartOverAsNewOnesDo()
	{
		Load();
		// Despawns a piece and lays the same prefab at its x; the pool must return the very same
		// transform, so any state left on it is what gets tested.
		Transform Again(string name, Transform piece, float z = 150)
		{
			PathologicalGames.PoolManager.Pools["Obstacles"].Despawn(piece);
			var again = Lay(name, new Vector3(piece.position.x, 0, z)).transform;
			Assert.Same(piece, again);
			return again;
		}
		// Slide: each spawn draws its delay afresh from the prefab's and times it from the spawn.
		var prefabSlide = Scene.Level.piecePrefabs.First(p => p.name == "SlidePiece").GetComponentsInChildren<Slide>()[0];
		// The delay of 1e6 is set on the prefab, so every spawn waits that long before sliding.
		prefabSlide.needDelay = true;
		prefabSlide.delayTime = 1e6f;
		var slidePiece = Lay("SlidePiece", new Vector3(100, 0, 150)).transform;
		var slide = slidePiece.GetComponentsInChildren<Slide>()[0];
		// Thirty respawns before any frame; 30 frames later the slide is still at 0.
		for (int i = 0; i < 30; i++) slidePiece = Again("SlidePiece", slidePiece);
		Run(30);
		Assert.Equal(0, slide.transform.localPosition.x);
		// Only this instance loses its delay, so it slides; the respawn below restores the
		// prefab's delay but not the position, freezing x away from 0 for the next 15 frames.
		slide.needDelay = false;
		slide.delayTime = 1;
		Run(30);
		Again("SlidePiece", slidePiece);
		float x = slide.transform.localPosition.x;
		Assert.NotEqual(0, x);
		Run(15);
		Assert.Equal(x, slide.transform.localPosition.x);
		// SlideMotion: a plank that stayed still on one spawn may move on the next.
		var plankPiece = Lay("SlideMotionPiece", new Vector3(140, 0, 150)).transform;
		var plank = plankPiece.GetComponentsInChildren<SlideMotion>()[0];
		// Spawned first with no chance of motion, then with certain motion; one frame later the
		// plank is up at height 0.
		plank.motionPossibility = 0;
		Again("SlideMotionPiece", plankPiece);
		plank.motionPossibility = 1;
		Again("SlideMotionPiece", plankPiece);
		Run(1);
		Assert.Equal(0, plank.transform.localPosition.y);
		// RandomScalerPos: waits for its trigger distance again.
		var riser = Lay("RandomScalerPosPiece", new Vector3(180, 0, 50)).GetComponent<RandomScalerPos>();
		// The riser waits for a trigger distance of 100, then moves to height 5 over a duration of
		// 1.
		riser.needDistanceTrigger = true; riser.triggerDistance = 100; riser.posMotion = true; riser.targetYPos = 5; riser.posMoveDuration = 1;
		// RotateSlide and SelfRotate: a roll or turn made once is made again; SlideJump laid again while falling jumps afresh.
		var roller = Lay("RotateSlidePiece", new Vector3(220, 0, 150)).GetComponent<RotateSlide>();
		roller.motionType = BradaVik.Recycle.MotionType.Repeat;
		var turner = Lay("SelfRotatePiece", new Vector3(260, 0, 50)).GetComponent<SelfRotate>();
		turner.rotateOnce = true;
		turner.rotateDuration = 1;
		var jumper = Lay("SlideJumpPiece", new Vector3(300, 0, 150)).transform;
		Run(21);
		// The jumper is laid again after 21 frames and is above the ground 6 frames later.
		Again("SlideJumpPiece", jumper);
		Run(6);
		Assert.True(jumper.position.y > 0);
		Run(63);
		// The riser has passed 4, so after the respawn below it must be back at 0.
		Assert.True(riser.transform.position.y > 4);
		Again("RandomScalerPosPiece", riser.transform);
		Again("RotateSlidePiece", roller.transform);
		// The turner goes back to z 50, where it was first laid, instead of Again's default 150.
		Again("SelfRotatePiece", turner.transform, 50);
		Run(15);
		Assert.Equal(0, riser.transform.position.y);
		// Within 15 frames of respawning, the roller and the turner have each turned more than 10
		// degrees again.
		Assert.True(roller.transform.eulerAngles.z > 10 && turner.transform.eulerAngles.y > 10);
	}

	[Fact]
	public void J22_TheSavedGameOutlivesTheProgram()
	{
		// The temporary file named by PREFS_FILE lets this run and the child program share one
		// save.
		string file = Path.GetTempFileName();
		Environment.SetEnvironmentVariable("PREFS_FILE", file);
		try
		{
			GameDatas.totalCoinNum = 40000;
			Load();
			// Toggles music, buys character 3 and a magnet item, raises double credit three
			// levels, then starts a run.
			foreach (var button in new[] { "settings", "settings-music", "close", "shop", "character-3", "character-buy", "tab-items", "item-magnet",
				"tab-upgrades", "upgrade-double", "upgrade-double", "upgrade-double", "close", "start" })
				Press(button);
			Wait(6);
			Press("pause");
			Press("quit");
			Assert.Equal(1, GameDatas.achievement6);
			// The child reads the same prefs file and follows commands sent on its standard input.
			var run = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
			{ RedirectStandardInput = true, RedirectStandardOutput = true, Environment = { ["PREFS_FILE"] = file } });
			run.StandardInput.Write("show\npress settings\npress settings-music\npress close\nwait 1\npress shop\npress tab-items\nshow\n"
				+ "press tab-upgrades\nshow\npress close\nwait 1\npress start\nwait 5\nshow\n");
			// Closing input ends the script; reading the output to the end before waiting for exit
			// keeps a full pipe from stalling the child.
			run.StandardInput.Close();
			string output = run.StandardOutput.ReadToEnd();
			run.WaitForExit();
			// 4400 is what remains of the 40000 after these purchases; the record text is the
			// saved distance rounded up, followed by M.
			foreach (var shown in new[] { "coins: 4400", "[playlist] MenuBGMController", "magnetModeNumText: 1", "doubleCreditLevelText: 3",
				"lives shown: 5", "recordText: " + Mathf.CeilToInt(GameDatas.recordDistance) + "M" })
				Assert.Contains(shown, output);
			// The child run prints no achievement unlock.
			Assert.DoesNotContain("unlock achievement", output);
		}
		finally
		{
			// Runs even when an assert fails, so later tests neither read nor write this file.
			Environment.SetEnvironmentVariable("PREFS_FILE", null);
			File.Delete(file);
		}
	}

	[Fact]
	public void J23_TheSkyIsARandomMaterialFromTheScenesList()
	{
		Load();
		var skies = new HashSet<string>();
		// Twenty presses are expected to show all three skyboxes and no other name.
		for (int i = 0; i < 20; i++)
		{
			Press("sky");
			skies.Add(RenderSettings.skybox.name);
		}
		Assert.Equal(new HashSet<string> { "DaySky", "DuskSky", "NightSky" }, skies);
	}
}
