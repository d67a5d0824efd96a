using UnityEngine;

/// <summary>
/// Google Play Games: the connection, the two leaderboards (distance and crash records) and the
/// achievements screen.
/// </summary>
public static class GooglePlayerServices
{
	public const string distanceLeaderboardID = "leaderboard_distance_record";
	public const string crashLeaderboardID = "leaderboard_crash_record";

	public static void Init ()
	{
		SA_Singleton<GooglePlayManager>.Instance.Connect();
	}

	public static void DestroyConnection ()
	{
		SA_Singleton<GooglePlayManager>.Instance.Disconnect();
	}

	/// <summary>
	/// Board 0 gets the distance record, board 1 the crash record.
	/// </summary>
	public static void submitScore (int board)
	{
		if (board == 0)
		{
			SA_Singleton<GooglePlayManager>.Instance.SubmitScore(distanceLeaderboardID, Mathf.CeilToInt(GameDatas.recordDistance));
		}
		else if (board == 1)
		{
			SA_Singleton<GooglePlayManager>.Instance.SubmitScore(crashLeaderboardID, GameDatas.recordGolemOneRound);
		}
	}

	public static void showAchievementsUI ()
	{
		SA_Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
	}

	public static void showLeaderBoardsUI ()
	{
		SA_Singleton<GooglePlayManager>.Instance.ShowLeaderBoardsUI();
	}

	public static void ResetBoard ()
	{
		SA_Singleton<GooglePlayManager>.Instance.ResetLeaderBoard(distanceLeaderboardID);
		SA_Singleton<GooglePlayManager>.Instance.ResetLeaderBoard(crashLeaderboardID);
	}

	public static void ResetAllAchievements ()
	{
		SA_Singleton<GooglePlayManager>.Instance.ResetAllAchievements();
	}
}
