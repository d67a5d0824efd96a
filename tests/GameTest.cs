using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a new program: no scene, the stand-ins' state cleared, no saved game.
public abstract class GameTest : System.IDisposable
{
	protected GameScene Scene;
	GameObject[] pieces;
	protected PlayerControl Player { get { return Scene.Player; } }

	protected GameTest()
	{
		EngineHost.Reset();
		PlayerPrefs.DeleteAll();
	}

	// No script may have thrown during the test.
	public void Dispose()
	{
		Assert.Empty(EngineHost.Errors);
	}

	// Loads the scene as the example does; past the first launch unless told, so the menu opens.
	protected void Load(bool firstLaunch = false)
	{
		if (!firstLaunch) GameDatas.firstLaunch.ToString();
		Scene = GameScene.Load();
		pieces = Scene.Level.piecePrefabs;
		Program.Run(Scene, 1);
	}

	protected void Press(string button) { Program.Command(Scene, new[] { "press", button }); }
	protected void Do(params string[] command) { Program.Command(Scene, command); }
	protected void Wait(float seconds) { Do("wait", seconds.ToString(CultureInfo.InvariantCulture)); }
	protected string ShownScreen() { return Program.Screen(Scene); }

	// From the menu into a run, past the fly-in unless told; the level lays no random pieces, so a test lays its own.
	protected void StartRun(float seconds = 4.5f)
	{
		Load();
		Scene.Level.piecePrefabs = new GameObject[0];
		Press("start");
		Wait(seconds);
	}

	protected static T Get<T>(object o, string field)
	{
		for (var t = o.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(o);
		}
		throw new System.ArgumentException(field);
	}

	protected int Lives { get { return Get<int>(Player, "lifeCounter"); } }

	// A level piece or pickup from the scene's prefabs, laid at a point of the level ahead of the character.
	protected GameObject Lay(string prefabName, Vector3 position)
	{
		foreach (var prefab in pieces)
			if (prefab.name == prefabName)
				return PathologicalGames.PoolManager.Pools["Obstacles"].Spawn(prefab, position, Quaternion.identity).gameObject;
		throw new System.ArgumentException(prefabName);
	}

	// An obstacle (or pickup) in the character's way for one frame, then gone.
	protected void Hit(string piece)
	{
		var o = Lay(piece, new Vector3(0, 0, 3));
		Program.Run(Scene, 1);
		o.SetActive(false);
		Program.Run(Scene, 1);
	}

	protected void KnockOut()
	{
		for (int i = 0; i < 10 && Player.Speed > 0; i++) Hit("Obstacle");
		Wait(2);
	}

	protected GameObject Coin(Vector3 position)
	{
		var coin = Object.Instantiate(GameDatas.instance.powerUpPrefabs[0], position, Quaternion.identity);
		coin.transform.parent = new GameObject("CoinRow").transform;
		return coin;
	}
}
