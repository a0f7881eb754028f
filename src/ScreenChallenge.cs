/*
 * Menu panel for challenge levels and practice matches. Init lays out one button per known level
 * in a grid, unlocking more once levels 1 and 13 are complete. The rank arrows and hero toggles
 * pick the setup for a practice match that the go button starts. Starting a match writes the
 * choices into static Game fields and loads the game scene. If dark world is chosen without the
 * purchase, a buy offer appears instead of the match.
 */
using UnityEngine;

public class ScreenChallenge : MonoBehaviour
{
    public tk2dUIItem backButton;
    public Transform buttonsContainer;
    /// <summary>
    /// Parent of the generated level buttons; it is replaced on each Init.
    /// </summary>
    Transform buttonsObject;
    public tk2dUIItem prevRank;
    public tk2dUIItem nextRank;
    public tk2dTextMesh rankText;
    public tk2dUIToggleControl darkWorldToggle;
    public tk2dUIItem goButton;
    public HeroObject[] heroObjects;
    public GameObject practiceContainer;
    public GameObject placementMatchContainer;
    public GameObject loadingScreen;
    /// <summary>
    /// The practice rank cycles from minRank to maxRank, 1 to 10, starting at 1.
    /// </summary>
    int maxRank = 10, minRank = 1, mRank = 1;
    public Transform hideContainer;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        loadingScreen.SetActive(false);

        mRank = 1;
        UpdateRankText();
        // Destroying the old parent removes every old button at once, so calling Init again, as
        // the options screen does after a reset, leaves no duplicates.
        if (buttonsObject != null)
        {
            Destroy(buttonsObject.gameObject);
        }
        buttonsObject = new GameObject().transform;
        buttonsObject.parent = buttonsContainer;
        buttonsObject.localPosition = Vector3.zero;
        float xPos = 0f;
        float yPos = 0f;
        // Level numbers 1 to 99 are tried, and numbers missing from Levels.dict leave no gap,
        // since the position only advances when a button is placed.
        for (int i = 1; i < 100; i++)
        {
            if (!Levels.dict.ContainsKey(i))
            {
                continue;
            }
            else if (!Levels.IsComplete(1) && i > 1)
            {
                // Reached at the first level above 1 while level 1 is incomplete, so only level 1
                // is listed. A currentRank below 3, including the -1 of a missing key, also hides
                // the placement and practice sections.
                if (SaveManager.GetInt("currentRank") < 3)
                {
                    //Can't try levels yet
                    placementMatchContainer.SetActive(false);
                    practiceContainer.SetActive(false);
                }
                break;
            } else if (!Levels.IsComplete(13) && i > 13)
            {
                // Levels past 13 stay hidden until level 13 is complete.
                break;
            }
            Level level = Levels.dict[i];
            LevelObject levelObject = Helpers.CreateInstance<LevelObject>("LevelObject", buttonsObject);
            levelObject.levelNum = i;
            levelObject.levelNumTextMesh.text = i.ToString();
            levelObject.transform.localPosition = new Vector3(xPos, yPos, 0f);
            levelObject.loadingScreen = loadingScreen;
            if (level.darkWorld) {
                levelObject.SetDarkWorld();
            }
            levelObject.checkMark.gameObject.SetActive(Levels.IsComplete(i));
            // Buttons sit 70 apart and a row wraps once xPos passes 880 (16 × 55). After the
            // button at 840 the next x would be 910, so each row holds 13 buttons at x 0 to 840,
            // and each new row sits 70 lower.
            xPos += 70f;
            if (xPos > 16f * 55)
            {
                xPos = 0f;
                yPos -= 70f;
            }
        }

        hideContainer.gameObject.SetActive(Levels.IsComplete(1));
    }

    void OnEnable()
    {
        backButton.OnClick += HandleBackClicked;
        prevRank.OnClick += PrevRank;
        nextRank.OnClick += NextRank;
        goButton.OnClick += HandleGoButton;
    }

    void OnDisable()
    {
        backButton.OnClick -= HandleBackClicked;
        prevRank.OnClick -= PrevRank;
        nextRank.OnClick -= NextRank;
        goButton.OnClick -= HandleGoButton;
    }

    void HandleBackClicked()
    {
        gameObject.SetActive(false);
    }

    void HandleGoButton()
    {

        if (darkWorldToggle.IsOn && !MainMenu.DarkWorldPurchased())
        {
            Singleton<PopupManager>.Instance.ShowPopupTwoButtons("Would you like to buy the Dark World Expansion content? (Dark World is another complete game mode, with 5 new enemy and 5 new hero types, and a seperate rank.)", "Yes", () =>
                {
                    MainMenu.HandleBuyDarkWorld();
                }, "No", null, false);
            return;
        }

        Game.darkWorld = darkWorldToggle.IsOn;
        Game.practiceRank = mRank;
        Game.practicePlayerUnits.Clear();
        Game.gameMode = GameMode.Practice;
        // Each hero whose toggle is on joins the practice team, in heroObjects order.
        foreach (HeroObject heroObject in heroObjects)
        {
            if (heroObject.toggleControl.IsOn)
            {
                Game.practicePlayerUnits.Add(heroObject.type);
            }
        }
        Singleton<MainMenu>.Instance.clickShield.SetActive(true);
        Application.LoadLevel("game");
        this.loadingScreen.SetActive(true);
    }

    /// <summary>
    /// If more than three heroes are on, all of them are switched off, so picking a fourth clears
    /// the whole selection rather than keeping three.
    /// </summary>
    public void HeroToggled()
    {
        int totalHeroes = 0;
        foreach (HeroObject heroObject in heroObjects)
        {
            if (heroObject.toggleControl.IsOn)
            {
                totalHeroes++;
            }
        }
        if (totalHeroes > 3)
        {
            foreach (HeroObject heroObject in heroObjects)
            {
                heroObject.toggleControl.IsOn = false;
            }
        }
    }

    /// <summary>
    /// Wraps below the minimum: rank 1 goes to 10.
    /// </summary>
    void PrevRank()
    {
        mRank--;
        if (mRank < this.minRank)
        {
            mRank = maxRank;
        }
        UpdateRankText();
    }

    /// <summary>
    /// Wraps above the maximum: rank 10 goes to 1.
    /// </summary>
    void NextRank()
    {
        mRank++;
        if (mRank > maxRank)
        {
            mRank = minRank;
        }
        UpdateRankText();
    }

    void UpdateRankText()
    {
        rankText.text = string.Format("Rank: {0}", mRank);
    }

    void HandleDarkWorldPlacementMatch()
    {
        StartPlacementMatch(true);
    }

    void HandleLightWorldPlacementMatch()
    {
        StartPlacementMatch(false);
    }

    /// <summary>
    /// Same flow as the endless start on the bonus screen, but with GameMode.Placement.
    /// </summary>
    void StartPlacementMatch(bool darkWorld)
    {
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
        Game.gameMode = GameMode.Placement;
        Singleton<MainMenu>.Instance.clickShield.SetActive(true);
        Application.LoadLevel("game");
    }
}
