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
		GooglePlayManager.Instance.Connect();
	}

	public static void DestroyConnection ()
	{
		GooglePlayManager.Instance.Disconnect();
	}

	/// <summary>
	/// Board 0 gets the distance record, board 1 the crash record.
	/// </summary>
	public static void submitScore (int board)
	{
		if (board == 0)
		{
			GooglePlayManager.Instance.SubmitScore(distanceLeaderboardID, Mathf.CeilToInt(GameDatas.recordDistance));
		}
		else if (board == 1)
		{
			GooglePlayManager.Instance.SubmitScore(crashLeaderboardID, GameDatas.recordGolemOneRound);
		}
	}

	public static void showAchievementsUI ()
	{
		GooglePlayManager.Instance.ShowAchievementsUI();
	}

	public static void showLeaderBoardsUI ()
	{
		GooglePlayManager.Instance.ShowLeaderBoardsUI();
	}

	public static void ResetBoard ()
	{
		GooglePlayManager.Instance.ResetLeaderBoard(distanceLeaderboardID);
		GooglePlayManager.Instance.ResetLeaderBoard(crashLeaderboardID);
	}

	public static void ResetAllAchievements ()
	{
		GooglePlayManager.Instance.ResetAllAchievements();
	}
}
