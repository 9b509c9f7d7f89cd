// Stand-in for the iOS Native plug-in: Game Center scores read from GameCenter.txt in the save folder, rate/share pop-ups printed.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum GK_TimeSpan { TODAY, WEEK, ALL_TIME }

public enum GK_CollectionType { GLOBAL, FRIENDS }

public class ISN_Result
{
    public ISN_Result(bool succeeded) { IsSucceeded = succeeded; }
    public bool IsSucceeded { get; private set; }
}

public class GK_Score
{
    public GK_Score(string playerId, long score, int rank)
    {
        this.playerId = playerId;
        this.score = score;
        this.rank = rank;
    }

    public string playerId { get; private set; }
    public long score { get; private set; }
    public int rank { get; private set; }
}

public class GK_PlayerScoreLoadedResult : ISN_Result
{
    public GK_PlayerScoreLoadedResult(GK_Score score) : base(score != null) { loadedScore = score; }
    public GK_Score loadedScore { get; private set; }
}

// One list of scores per board; time span and collection are not told apart.
public class GK_Leaderboard
{
    internal readonly List<GK_Score> scores = new List<GK_Score>();

    public GK_Score GetScore(int rank, GK_TimeSpan scope, GK_CollectionType collection)
    {
        return scores.Find(s => s.rank == rank);
    }
}

public class GameCenterManager : MonoBehaviour
{
    public static Action<GK_PlayerScoreLoadedResult> OnPlayerScoreLoaded;
    public static Action<ISN_Result> OnScoresListLoaded;
    public static string LocalPlayerId = "LocalPlayer";

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "GameCenter.txt"); } }

    // For tests: writes GameCenter.txt holding only this board's scores.
    public static void SetScores(string leaderboardId, params GK_Score[] scores)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(FilePath, Array.ConvertAll(scores, s => leaderboardId + "\t" + s.playerId + "\t" + s.score + "\t" + s.rank));
    }

    // The board's lines of GameCenter.txt (board, player, score, rank, tab-separated); null when it has none.
    public static GK_Leaderboard GetLeaderboard(string id)
    {
        if (!File.Exists(FilePath)) return null;
        GK_Leaderboard board = new GK_Leaderboard();
        foreach (string line in File.ReadAllLines(FilePath)) {
            string[] field = line.Split('\t');
            if (field.Length == 4 && field[0] == id) board.scores.Add(new GK_Score(field[1], long.Parse(field[2]), int.Parse(field[3])));
        }
        return board.scores.Count > 0 ? board : null;
    }

    /// <summary>
    /// Calls OnPlayerScoreLoaded at once, inside this call, with the local player's line of
    /// GameCenter.txt. The plug-in's Game Center request answers later through the same event.
    /// </summary>
    public static void LoadCurrentPlayerScore(string leaderboardId, GK_TimeSpan timeSpan, GK_CollectionType collection)
    {
        Console.Out.WriteLine("[GameCenter] LoadCurrentPlayerScore " + leaderboardId);
        GK_Leaderboard board = GetLeaderboard(leaderboardId);
        GK_Score mine = board != null ? board.scores.Find(s => s.playerId == LocalPlayerId) : null;
        if (OnPlayerScoreLoaded != null)
            OnPlayerScoreLoaded(new GK_PlayerScoreLoadedResult(mine));
    }

    /// <summary>
    /// This only reports whether the file holds lines for the board. The ranks asked for are
    /// printed, but no scores are fetched, whereas the plug-in loads that rank range from Game
    /// Center.
    /// </summary>
    public static void LoadScore(string leaderboardId, int fromRank, int toRank, GK_TimeSpan timeSpan, GK_CollectionType collection)
    {
        Console.Out.WriteLine("[GameCenter] LoadScore " + leaderboardId + " from " + fromRank + " to " + toRank);
        if (OnScoresListLoaded != null)
            OnScoresListLoaded(new ISN_Result(GetLeaderboard(leaderboardId) != null));
    }
}

public class IOSRateUsPopUp
{
    public static IOSRateUsPopUp Create(string title, string message)
    {
        Console.Out.WriteLine("[iOS] Rate us pop-up: " + title + " / " + message);
        return new IOSRateUsPopUp();
    }
}

public abstract class ISN_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T inst;

    public static T instance {
        get {
            if (inst == null)
                inst = new GameObject(typeof(T).Name).AddComponent<T>();
            return inst;
        }
    }
}

public class IOSSocialManager : ISN_Singleton<IOSSocialManager>
{
    public void ShareMedia(string text, Texture2D texture)
    {
        Console.Out.WriteLine("[iOS] ShareMedia " + text);
    }
}
