/*
 * Menu panel for endless mode. It shows the saved best floor for the light and dark worlds, in
 * both plain and timed play, plus a few lifetime stats. Its four start buttons all funnel into
 * StartEndlessMatch, which sets the static Game fields and then loads the game scene.
 */
using UnityEngine;

public class ScreenBonus : MonoBehaviour
{
    public tk2dUIItem backButton;
    public tk2dTextMesh lightHighScore;
    public tk2dTextMesh darkHighScore;
    public tk2dUIItem lightEndlessButton;
    public tk2dUIItem darkEndlessButton;
    public tk2dTextMesh lightTimedHighScore;
    public tk2dTextMesh darkTimedHighScore;
    public tk2dUIItem lightTimedEndlessButton;
    public tk2dUIItem darkTimedEndlessButton;
    public GameObject loadingScreen;
    public tk2dTextMesh statsText;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        //Reset loading screen
        loadingScreen.SetActive(false);
        UpdateText();
    }

    /// <summary>
    /// Added on enable and removed in OnDisable, so reopening the panel never stacks a second
    /// subscription.
    /// </summary>
    void OnEnable()
    {
        backButton.OnClick += HandleBackClicked;
        lightEndlessButton.OnClick += HandleLightEndless;
        darkEndlessButton.OnClick += HandleDarkEndless;
        lightTimedEndlessButton.OnClick += HandleLightTimedEndless;
        darkTimedEndlessButton.OnClick += HandleDarkTimedEndless;
    }

    void OnDisable()
    {
        backButton.OnClick -= HandleBackClicked;
        lightEndlessButton.OnClick -= HandleLightEndless;
        darkEndlessButton.OnClick -= HandleDarkEndless;
        lightTimedEndlessButton.OnClick -= HandleLightTimedEndless;
        darkTimedEndlessButton.OnClick -= HandleDarkTimedEndless;
    }

    void HandleBackClicked()
    {
        gameObject.SetActive(false);
    }

    void HandleLightEndless()
    {
        StartEndlessMatch(false);
    }

    void HandleDarkEndless()
    {
        StartEndlessMatch(true);
    }

    void HandleLightTimedEndless()
    {
        StartEndlessMatch(false, true);
    }

    void HandleDarkTimedEndless()
    {
        StartEndlessMatch(true, true);
    }

    /// <summary>
    /// Dark world without the purchase shows a buy offer and loads nothing, though Game.timed is
    /// already set by then. Otherwise it raises the loading screen and click shield before the
    /// load, and empties the practice unit list for this mode.
    /// </summary>
    void StartEndlessMatch(bool darkWorld, bool timed=false)
    {
        Game.timed = timed;
        if (darkWorld && !MainMenu.DarkWorldPurchased())
        {
            Singleton<PopupManager>.Instance.ShowPopupTwoButtons("Would you like to buy the Dark World Expansion content? (Dark World is another complete game mode, with 5 new enemy and 5 new hero types, and a seperate rank.)", "Yes", () =>
                {
                    MainMenu.HandleBuyDarkWorld();
                }, "No", null, false);
            return;
        }
        //Turn on loading screen
        loadingScreen.SetActive(true);
        Game.darkWorld = darkWorld;
        Game.practicePlayerUnits.Clear();
        Game.gameMode = GameMode.Endless;
        Singleton<MainMenu>.Instance.clickShield.SetActive(true);
        Application.LoadLevel("game");
    }

    void UpdateText()
    {
        // A floor never reached reads as -1 and Mathf.Max lifts it to 1, so a fresh save shows
        // Floor 1 and a stored 7 shows Floor 7. Keys with a d prefix hold dark world results.
        int highScore = SaveManager.GetInt("highestEndlessFloor");
        int darkHighScore = SaveManager.GetInt("dHighestEndlessFloor");
        highScore = Mathf.Max(1, highScore);
        darkHighScore = Mathf.Max(1, darkHighScore);
        this.lightHighScore.text = string.Format("Floor {0}", highScore);
        this.darkHighScore.text = string.Format("Floor {0}", darkHighScore);
        int timedHighScore = SaveManager.GetInt("highestTimedEndlessFloor");
        int darkTimedHighScore = SaveManager.GetInt("dHighestTimedEndlessFloor");
        timedHighScore = Mathf.Max(1, timedHighScore);
        darkTimedHighScore = Mathf.Max(1, darkTimedHighScore);
        this.lightTimedHighScore.text = string.Format("Floor {0}", timedHighScore);
        this.darkTimedHighScore.text = string.Format("Floor {0}", darkTimedHighScore);

        string s = "Stats:\n\n";
        // HasKey is checked so a missing win count shows 0 instead of GetInt's -1.
        s += string.Format("Wins: {0}\n", (SaveManager.HasKey("numWins") ? SaveManager.GetInt("numWins") : 0));
        s += string.Format("Floors Cleared: {0}\n", RankManager.GetStat(StatType.FloorCleared));
        s += string.Format("Turns Taken: {0}\n", RankManager.GetStat(StatType.TurnDone));
        s += string.Format("Enemies Killed: {0}\n", RankManager.GetStat(StatType.EnemyKilled));
        this.statsText.text = s;
    }
}
