using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// The saved game and the game's tables. Saved values live in PlayerPrefs under their own names;
/// the instance in the scene holds the camera positions and the pickup layouts and prefabs.
/// </summary>
public class GameDatas : MonoBehaviour
{
	public static GameDatas instance;

	// Camera positions behind the character flying at y = 5: 0 far, 1 middle, 2 near.
	public Vector3[] cameraPos = { new Vector3(0f, 8f, -12f), new Vector3(0f, 7f, -9f), new Vector3(0f, 6.5f, -7f) };

	// One group of coin offsets for each PowerUpPosGroupType, in its order (x across, z ahead).
	public PowerUpPosGroup[] powerUpPosArray = {
		// TripleCoin
		new PowerUpPosGroup(new Vector3(0, 0, 0), new Vector3(0, 0, 4), new Vector3(0, 0, 8)),
		// Zigzag1
		new PowerUpPosGroup(new Vector3(-3, 0, 0), new Vector3(3, 0, 6), new Vector3(-3, 0, 12), new Vector3(3, 0, 18), new Vector3(-3, 0, 24)),
		// Zigzag2
		new PowerUpPosGroup(new Vector3(0, 0, 0), new Vector3(2, 0, 4), new Vector3(4, 0, 8), new Vector3(2, 0, 12), new Vector3(0, 0, 16),
			new Vector3(-2, 0, 20), new Vector3(-4, 0, 24), new Vector3(-2, 0, 28), new Vector3(0, 0, 32)),
		// DoubleInTime
		new PowerUpPosGroup(new Vector3(-1.5f, 0, 0), new Vector3(1.5f, 0, 0), new Vector3(-1.5f, 0, 8), new Vector3(1.5f, 0, 8),
			new Vector3(-1.5f, 0, 16), new Vector3(1.5f, 0, 16)),
		// Line
		new PowerUpPosGroup(new Vector3(0, 0, 0), new Vector3(0, 0, 4), new Vector3(0, 0, 8), new Vector3(0, 0, 12),
			new Vector3(0, 0, 16), new Vector3(0, 0, 20), new Vector3(0, 0, 24), new Vector3(0, 0, 28)),
		// Circle
		new PowerUpPosGroup(new Vector3(0, 0, 0), new Vector3(2.8f, 0, 1.2f), new Vector3(4, 0, 4), new Vector3(2.8f, 0, 6.8f),
			new Vector3(0, 0, 8), new Vector3(-2.8f, 0, 6.8f), new Vector3(-4, 0, 4), new Vector3(-2.8f, 0, 1.2f)),
		// InAndOut
		new PowerUpPosGroup(new Vector3(0, 0, 0), new Vector3(-2, 0, 4), new Vector3(2, 0, 4), new Vector3(-4, 0, 8), new Vector3(4, 0, 8),
			new Vector3(-2, 0, 12), new Vector3(2, 0, 12), new Vector3(0, 0, 16)),
		// CurvedLine
		new PowerUpPosGroup(new Vector3(0, 0, 0), new Vector3(0.5f, 0, 4), new Vector3(1.5f, 0, 8), new Vector3(3, 0, 12),
			new Vector3(5, 0, 16), new Vector3(7.5f, 0, 20)),
		// Z (seen from above: far row, diagonal from far right to near left, near row)
		new PowerUpPosGroup(new Vector3(-4, 0, 16), new Vector3(0, 0, 16), new Vector3(4, 0, 16), new Vector3(2, 0, 12), new Vector3(0, 0, 8),
			new Vector3(-2, 0, 4), new Vector3(-4, 0, 0), new Vector3(0, 0, 0), new Vector3(4, 0, 0)),
		// ReverseZ
		new PowerUpPosGroup(new Vector3(4, 0, 16), new Vector3(0, 0, 16), new Vector3(-4, 0, 16), new Vector3(-2, 0, 12), new Vector3(0, 0, 8),
			new Vector3(2, 0, 4), new Vector3(4, 0, 0), new Vector3(0, 0, 0), new Vector3(-4, 0, 0)),
	};

	// Set by the scene: [0] coin, [1] double credit, [2] magnet.
	public GameObject[] powerUpPrefabs;

	// Prices in coins.
	public static int superModePrice = 1000;
	public static int invisibleModePrice = 800;
	public static int doubleCreditModePrice = 600;
	public static int magnetModePrice = 600;
	// Characters 1 and 2 are owned from the start.
	public static int[] characterCreditNums = { 20000, 0, 0, 30000, 50000 };
	// The price of the next upgrade at each level 0 to 4.
	public static int[] upgradeCreditNums = { 1000, 3000, 6000, 10000, 15000 };
	// The most snowmen the dash button can ask for.
	public static int enterSuperModeMaxNum = 30;

	// Store prices, empty until the store gives them.
	public static string stackCoinPrice = "";
	public static string sackCoinPrice = "";
	public static string boxCoinPrice = "";

	public const string achievement2Str = "achievement_newbie_coin_collector";
	public const string achievement3Str = "achievement_newbie_crasher";
	public const string achievement5Str = "achievement_beginner_collector";
	public const string achievement6Str = "achievement_beginner_skill";
	public const string achievement8Str = "achievement_middle_reviver";
	public const string achievement9Str = "achievement_middle_coin_keeper";
	public const string iosHighScoreID1Str = "highscore_distance";
	public const string iosHighScoreID2Str = "highscore_crash";

	void Awake ()
	{
		instance = this;
	}

	// Saved values: the key is the member's name.
	static int Get (int defaultValue = 0, [CallerMemberName] string key = "")
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	static void Set (int value, [CallerMemberName] string key = "")
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static int totalCoinNum { get { return Get(); } set { Set(value); } }
	public static float recordDistance { get { return PlayerPrefs.GetFloat("recordDistance", 0f); } set { PlayerPrefs.SetFloat("recordDistance", value); } }
	public static int recordGolemOneRound { get { return Get(); } set { Set(value); } }

	// Settings: music and sound 1 on, controller 0 touch / 1 tilt, graphics 1 high, camera 0 far / 1 middle / 2 near.
	public static int musicSetting { get { return Get(1); } set { Set(value); } }
	public static int soundFXSetting { get { return Get(1); } set { Set(value); } }
	public static int controllerSetting { get { return Get(0); } set { Set(value); } }
	public static int graphicQuality { get { return Get(1); } set { Set(value); } }
	public static int cameraPosLevel { get { return Get(1); } set { Set(value); } }

	public static int activePlayerID { get { return Get(2); } set { Set(value); } }
	public static int player0PurchasedStatus { get { return Get(); } set { Set(value); } }
	public static int player1PurchasedStatus { get { return Get(1); } set { Set(value); } }
	public static int player2PurchasedStatus { get { return Get(1); } set { Set(value); } }
	public static int player3PurchasedStatus { get { return Get(); } set { Set(value); } }
	public static int player4PurchasedStatus { get { return Get(); } set { Set(value); } }

	// Power-up stock and upgrade levels.
	public static int shopSuperModeNum { get { return Get(); } set { Set(value); } }
	public static int shopInvisibleModeNum { get { return Get(); } set { Set(value); } }
	public static int shopDoubleCreditModeNum { get { return Get(); } set { Set(value); } }
	public static int shopMagnetModeNum { get { return Get(); } set { Set(value); } }
	public static int shopSuperModeLevel { get { return Get(); } set { Set(value); } }
	public static int shopInvisibleModeLevel { get { return Get(); } set { Set(value); } }
	public static int shopDoubleCreditModeLevel { get { return Get(); } set { Set(value); } }
	public static int shopMagnetModeLevel { get { return Get(); } set { Set(value); } }

	// Achievements: 1 once unlocked.
	public static int achievement2 { get { return Get(); } set { Set(value); } }
	public static int achievement3 { get { return Get(); } set { Set(value); } }
	public static int achievement5 { get { return Get(); } set { Set(value); } }
	public static int achievement6 { get { return Get(); } set { Set(value); } }
	public static int achievement8 { get { return Get(); } set { Set(value); } }
	public static int achievement9 { get { return Get(); } set { Set(value); } }

	public static int enterGameOverMenuCounter { get { return Get(); } set { Set(value); } }
	public static int totalReliveCounter { get { return Get(); } set { Set(value); } }
	public static int isNewBier { get { return Get(1); } set { Set(value); } }

	/// <summary>
	/// 1 on the very first launch only: reading it saves 0 for every later read.
	/// </summary>
	public static int firstLaunch
	{
		get
		{
			int value = Get(1);
			if (value != 0)
			{
				Set(0);
			}
			return value;
		}
		set { Set(value); }
	}
}
