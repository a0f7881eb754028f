using UnityEngine;

/// <summary>
/// The rank the match is generated at, the ranked ladder, endless high scores, stats and the
/// prisoner's tips.
/// </summary>
public class RankManager : Singleton<RankManager>
{
    private static readonly string[] scrollTips =
    {
        "Free me with any attack and I will fight for you.",
        "Defeat every captain to clear the floor.",
        "Press on an enemy to see where it can strike.",
        "Dwarves shield the enemies beside them until your next turn.",
        "Archers and beholders shoot before anyone moves."
    };
    private static int scrollTipIndex = -1;

    public int currentRank = 1;
    public tk2dTextMesh rankText;

    public override void Awake()
    {
        base.Awake();
        if (Game.gameMode == GameMode.Ranked || Game.gameMode == GameMode.Level)
        {
            currentRank = Mathf.Max(1, SaveManager.GetInt(RankKey()));
        }
        else if (Game.gameMode == GameMode.Practice)
        {
            currentRank = Game.practiceRank;
        }
    }

    private static string RankKey()
    {
        return Game.darkWorld ? "dCurrentRank" : "currentRank";
    }

    public void SetRank(int rank, bool show)
    {
        currentRank = rank;
        if (show)
        {
            rankText.text = string.Format("Rank: {0}", rank);
            rankText.gameObject.SetActive(true);
        }
    }

    public void HideRankDisplay()
    {
        rankText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ranked: a win raises the world's rank and counts a win, a loss lowers it (not under 1).
    /// Placement: the rank reached becomes the world's rank. Other modes keep no rank.
    /// </summary>
    public void ProcessResult(bool won)
    {
        if (Game.gameMode == GameMode.Ranked)
        {
            if (won)
            {
                SaveManager.SetInt("numWins", Mathf.Max(0, SaveManager.GetInt("numWins")) + 1);
            }
            SetRank(won ? currentRank + 1 : Mathf.Max(1, currentRank - 1), true);
        }
        if (Game.gameMode == GameMode.Ranked || Game.gameMode == GameMode.Placement)
        {
            SaveManager.SetInt(RankKey(), currentRank);
        }
    }

    public void SaveEndless()
    {
        string key = (Game.darkWorld ? "dHighest" : "highest") + (Game.timed ? "TimedEndlessFloor" : "EndlessFloor");
        SaveManager.SetInt(key, Mathf.Max(SaveManager.GetInt(key), Singleton<Game>.Instance.currentLevel));
    }

    /// <summary>
    /// Leaving a game in progress counts as a loss.
    /// </summary>
    public void Exit()
    {
        if (Singleton<Game>.Instance.gameInProgress)
        {
            Singleton<Game>.Instance.gameInProgress = false;
            ProcessResult(false);
        }
    }

    public static void IncrementStat(StatType stat)
    {
        SaveManager.SetInt("stat" + stat, GetStat(stat) + 1);
    }

    public static int GetStat(StatType stat)
    {
        return Mathf.Max(0, SaveManager.GetInt("stat" + stat));
    }

    public string GetNextScrollTip()
    {
        scrollTipIndex = (scrollTipIndex + 1) % scrollTips.Length;
        return scrollTips[scrollTipIndex];
    }
}
