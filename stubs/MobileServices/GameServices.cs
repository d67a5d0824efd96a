// Stand-in for the mobile services plug-in's game services (Google Play Games, Game Center), a plain stand-in: keeps what it is given and prints each call.
using System;
using System.Collections.Generic;

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public HashSet<string> UnlockedAchievements { get; } = new HashSet<string>();
    public Dictionary<string, long> Scores { get; } = new Dictionary<string, long>();  // leaderboard -> best submitted score

    /// <summary>
    /// Here these calls only print a line; the real plug-in signs the player in to Google Play
    /// Games and out again.
    /// </summary>
    public void Connect() { Console.WriteLine("[play games] connect"); }
    public void Disconnect() { Console.WriteLine("[play games] disconnect"); }

    public void UnlockAchievement(string id)
    {
        UnlockedAchievements.Add(id);
        Console.WriteLine("[play games] unlock achievement " + id);
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        if (!Scores.TryGetValue(leaderboardId, out long best) || score > best) Scores[leaderboardId] = score;
        Console.WriteLine("[play games] submit score " + score + " to " + leaderboardId);
    }

    public void ShowAchievementsUI() { Console.WriteLine("[play games] show achievements"); }
    public void ShowLeaderBoardsUI() { Console.WriteLine("[play games] show leaderboards"); }

    public void ResetLeaderBoard(string id) { Scores.Remove(id); Console.WriteLine("[play games] reset leaderboard " + id); }
    public void ResetAllAchievements() { UnlockedAchievements.Clear(); Console.WriteLine("[play games] reset all achievements"); }
}

public static class GameCenterManager
{
    public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();  // leaderboard -> best reported score

    public static void ReportScore(long score, string id)
    {
        if (!Scores.TryGetValue(id, out long best) || score > best) Scores[id] = score;
        Console.WriteLine("[game center] report score " + score + " to " + id);
    }

    internal static void HostReset() { Scores.Clear(); }
}
