/*
 * Tests the menu screens end to end. The main menu, challenge, bonus and options screens are
 * worked with presses and clicks sent through Do, and the checks read the rendered text, Game
 * settings, RankManager and the saved keys. Run turns one '|'-separated script into commands,
 * Started checks that a game began in the expected mode and world, and Lose plays on until a popup
 * appears. Tests that need the dark world mark it bought with Store.MarkPurchasedByTest, and
 * Store.purchasePagesOpened records each purchase page the game opens.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    /// <summary>
    /// Starts with '|' so it can be appended to a command, as in "press 1" + Win1, where these
    /// clicks win level 1.
    /// </summary>
    const string Win1 = "|3 2|3 3|3 4";

    // Commands split by '|'; "X Y" is a click on that cell.
    static string Run(string commands) => Do(commands.Split('|').Select(c => char.IsDigit(c[0]) ? "click " + c : c).ToArray());

    static void Started(string screen, GameMode mode, bool dark)
    {
        Assert.StartsWith("== game ==", screen);
        Assert.Equal(mode, Game.gameMode);
        Assert.Equal(dark, Game.darkWorld);
    }

    // Ends every hero's action, turn after turn, until a popup shows.
    static string Lose()
    {
        string s = "";
        // Stops after 50 rounds so a game that never shows a popup cannot loop forever; the last
        // screen is returned either way.
        for (int i = 0; i < 50 && PopupManager.Instance.mCurrentPopup == null; i++)
        {
            var hero = Board.units.FirstOrDefault(u => !u.isEnemy && !u.exhausted);
            string c = hero == null ? "wait 1" : $"click {hero.cell.point.X} {hero.cell.point.Y}";
            // The first click selects the hero, and the second, on the same cell, ends its action
            // where it stands.
            s = Do(c, c);
            // If the hero has something in reach, the second click leaves it in attack state, and
            // a third click on its own cell ends the action.
            if (Board.attackPoints.Count > 0)
            {
                s = Do(c);
            }
        }
        return s;
    }

    [Fact]
    public void MainMenuButtonsOpenTheirScreensAndBackClosesThem()
    {
        // Each screen is recognised by a button shown only there.
        foreach (var (button, shown) in new[] { ("Challenge", "[1]"), ("Bonus", "[LightEndless]"), ("Options", "[ResetSave]") })
        {
            Assert.Contains(shown, Do("press " + button));
            Assert.DoesNotContain(shown, Do("press Back"));
        }
    }

    [Fact]
    public void BonusScreenShowsHighScoresAndTheStatsOfARankedWin()
    {
        string s = Do("press Bonus");
        // A fresh save shows Floor 1 for each of the four endless kinds and all stats at zero.
        Assert.Equal(4, Regex.Matches(s, "Floor 1\n").Count);
        Assert.Contains("Wins: 0\nFloors Cleared: 0\nTurns Taken: 0\nEnemies Killed: 0", s);
        Started(Do("press Back", "press LightWorld"), GameMode.Ranked, false);
        // A ranked rank 1 match won over three floors and then quit from the main menu; it is what
        // makes the stats 1 win, 3 floors, 2 turns and 3 kills.
        Run("press OK|1 4|2 4|2 5|press OK|5 6|5 4|7 3|7 3|7 3|0 1|0 1|5 4|5 2"
            + "|7 3|7 3|7 3|0 1|0 1|5 2|5 0|6 0|press OK|7 1|7 1|6 1|1 6|1 6|1 7|press OK|press Menu|press Yes");
        string[] keys = { "highestEndlessFloor", "dHighestEndlessFloor", "highestTimedEndlessFloor", "dHighestTimedEndlessFloor" };
        // Keys and buttons share one order, so best floors 2 to 5 must appear just above
        // LightEndless, DarkEndless, LightTimedEndless and DarkTimedEndless in turn.
        for (int i = 0; i < 4; i++)
        {
            SaveManager.SetInt(keys[i], i + 2);
        }
        s = Do("press Bonus");
        Assert.Contains("Floor 2\n[LightEndless]\nFloor 3\n[DarkEndless]\nFloor 4\n[LightTimedEndless]\nFloor 5\n[DarkTimedEndless]", s);
        Assert.Contains("Wins: 1\nFloors Cleared: 3\nTurns Taken: 2\nEnemies Killed: 3", s);
    }

    [Fact]
    public void MenuOpensOnChallengeAfterALostTutorialOrPracticeAndOnBonusAfterAnEndlessRun()
    {
        // Marking level 1 cleared opens practice. After losing level 1, Main Menu leads back to
        // the challenge screen with its Go button, and after losing a practice match OK does the
        // same.
        SaveManager.SetBool("levelComplete1", true);
        Do("press Challenge", "press 1");
        Lose();
        Assert.Contains("[Go]", Do("press Main Menu"));
        Do("press Go");
        Lose();
        Assert.Contains("[Go]", Do("press OK"));
        // Waiting 61 seconds lets the timed run's clock run out, and OK then opens the Bonus
        // screen.
        Do("press Back", "press Bonus", "press LightTimedEndless", "wait 61");
        Assert.Contains("[LightEndless]", Do("press OK"));
    }

    [Fact]
    public void ChallengeListsLevelOneUntilClearedThenUpTo13ThenPast13WithCheckMarks()
    {
        string s = Do("press Challenge");
        // A fresh save lists only level 1, with hideContainer inactive.
        Assert.EndsWith("[Back]\n[1]", s);
        Assert.False(MainMenu.Instance.screenChallenge.GetComponent<ScreenChallenge>().hideContainer.gameObject.activeSelf);
        // From rank 3 practice and placement are open before level 1 is cleared.
        SaveManager.SetInt("currentRank", 3);
        Application.LoadLevel("mainmenu");
        Host.Settle();
        Assert.Contains("[Go]", Do("press Challenge"));
        // Winning level 1 activates hideContainer and lists levels 1 to 13, with 1 marked cleared;
        // Range(2, 12) yields 2 through 13.
        Run("press 1" + Win1);
        s = Do("press Main Menu", "press Challenge");
        Assert.True(MainMenu.Instance.screenChallenge.GetComponent<ScreenChallenge>().hideContainer.gameObject.activeSelf);
        Assert.EndsWith("[1]\ncleared\n" + string.Join("\n", Enumerable.Range(2, 12).Select(i => $"[{i}]")), s);
        // Marking 13 cleared adds [14]; the screen is reached by starting level 2 and quitting
        // from its menu.
        SaveManager.SetBool("levelComplete13", true);
        Assert.EndsWith("[12]\n[13]\ncleared\n[14]", Do("press 2", "press Menu", "press Yes", "press Challenge"));
    }

    [Theory]
    [InlineData(1, "3 2|3 3|3 4")]
    [InlineData(2, "3 1|3 3|3 5")]
    [InlineData(3, "1 1|3 3|5 3")]
    [InlineData(4, "2 5|2 5|1 6|6 3|6 2|6 1")]
    [InlineData(5, "2 2|2 3|2 4|1 1|1 2|2 3|3 3|4 3")]
    [InlineData(6, "4 2|4 3|4 4")]
    [InlineData(7, "1 1|3 3|3 5")]
    [InlineData(8, "2 1|2 3|2 5")]
    [InlineData(9, "3 3|3 4|3 5")]
    [InlineData(10, "1 1|3 3|1 5")]
    [InlineData(11, "6 1|6 3|6 5")]
    [InlineData(12, "2 4|2 5|2 6")]
    [InlineData(13, "3 4|3 5|3 6|6 0|6 0|6 2")]
    [InlineData(14, "3 3|4 4|4 5")]
    public void EachLevelButtonLoadsItsLevelAndItsClicksWinIt(int n, string clicks)
    {
        // Both cleared flags and the dark world purchase unlock every level button from 1 to 14.
        SaveManager.SetBool("levelComplete1", true);
        SaveManager.SetBool("levelComplete13", true);
        Store.MarkPurchasedByTest("darkworld");
        var level = Levels.dict[n];
        string s = Do("press Challenge", "press " + n);
        Assert.Contains(level.levelText + "\n", s);
        Assert.Contains("Turns: " + level.startingTurns + "\n", s);
        // Cell i of 64 reads row i / 8 and column i % 8 of the layout, with the row mapped to y =
        // 7 - row. For i = 10 that is column 2 of row 1, cell (2, 6). An '_' must match an empty
        // cell and any other character a unit.
        Assert.All(Enumerable.Range(0, 64), i => Assert.Equal(level.layout[i / 8][i % 8] == '_', At(i % 8, 7 - i / 8) == null));
        // Levels 1 to 12 end with Next! and Main Menu buttons, while 13 and 14 show a clear
        // message instead.
        Assert.Matches(n < 13 ? @"\[Next!\]\n\[Main Menu\]$" : "clear!", Run(clicks));
        if (n > 12)
        {
            // After OK, level 13 goes on into a ranked game, and level 14 goes back to the main
            // menu still in Level mode.
            Assert.StartsWith(n == 13 ? "== game ==" : "== mainmenu ==", Do("press OK"));
            Assert.Equal(n == 13 ? GameMode.Ranked : GameMode.Level, Game.gameMode);
        }
    }

    [Fact]
    public void ClearingOffersTheNextLevelRAsksToRestartAndLosingOffersRetry()
    {
        // Next! after winning level 1 loads level 2 through overrideLevel.
        Run("press Challenge|press 1" + Win1 + "|press Next!");
        Assert.Equal(2, Game.overrideLevel);
        // R asks before restarting; after No the board still takes clicks.
        Assert.Contains("Restart Level?", Do("key R"));
        Do("press No", "click 3 1");
        Assert.NotNull(Game.selectedCell);
        Assert.Contains("[Retry!]", Lose());
        // Retry! reloads level 2 with its text, its 3 turns and no popup left open.
        string s = Do("press Retry!");
        Assert.Contains(Levels.dict[2].levelText, s);
        Assert.Contains("Turns: 3", s);
        Assert.DoesNotContain("popup", s);
    }

    [Fact]
    public void PracticeRankWrapsAFourthHeroClearsThePicksAndGoStartsThem()
    {
        SaveManager.SetBool("levelComplete1", true);
        // PrevRank gives 10 and NextRank then gives 1, so the practice rank wraps at both ends.
        Assert.Contains("Rank: 10", Do("press Challenge", "press PrevRank"));
        Assert.Contains("Rank: 1\n", Do("press NextRank"));
        // Three picks are each marked on; a fourth pick clears every pick.
        Assert.Contains("[Mage: on]", Do("press Warrior", "press Cavalry", "press Mage"));
        Assert.DoesNotContain(": on", Do("press Wizard"));
        // From rank 1, two NextRank presses give rank 3, and the three new picks become the
        // match's heroes.
        Started(Run("press NextRank|press NextRank|press Warrior|press Mage|press Paladin|press Go"), GameMode.Practice, false);
        Assert.Equal(3, RankManager.Instance.currentRank);
        Assert.Equal(new[] { ActorType.Warrior, ActorType.Mage, ActorType.Paladin }, Board.units.Where(u => !u.isEnemy).Select(u => u.type).OrderBy(t => t));
    }

    [Fact]
    public void PlacementMatchesStartFromTheChallengeScreen()
    {
        SaveManager.SetBool("levelComplete1", true);
        // Unpaid, the practice area offers the five light heroes alone; bought, all ten.
        Assert.DoesNotContain("[Barbarian", Do("press Challenge"));
        // Without the purchase, light placement starts at rank 1.
        Started(Do("press LightPlacement"), GameMode.Placement, false);
        Assert.Equal(1, RankManager.Instance.currentRank);
        Store.MarkPurchasedByTest("darkworld");
        // After buying, the challenge screen lists the dark heroes, and DarkPlacement starts in
        // the dark world.
        Assert.Contains("[Reaper", Run("press OK|press Menu|press Yes|press Challenge"));
        Started(Do("press DarkPlacement"), GameMode.Placement, true);
    }

    [Fact]
    public void OptionsSaveVolumesAndApplyTheChosenResolution()
    {
        // The resolution set here is what Options shows as current.
        Screen.SetResolution(1280, 720, false);
        string s = Do("press Options");
        Assert.Contains("SoundVolume: 1.00", s);
        Assert.Contains("1280 x 720", s);
        Assert.Contains("v1.19b", s);
        // Slider values 0.5 and 0.25 are saved as whole numbers, 50 and 25, and muting saves 0.
        Do("slide SoundVolume 0.5", "slide MusicVolume 0.25");
        Assert.Equal(50, SaveManager.GetInt("soundVolume"));
        Assert.Equal(25, SaveManager.GetInt("musicVolume"));
        Do("press MuteSound", "press MuteMusic");
        Assert.Equal(0, SaveManager.GetInt("soundVolume"));
        Assert.Equal(0, SaveManager.GetInt("musicVolume"));
        // From 1280 x 720, two Next steps reach 1024 x 768, and one Prev step from there gives
        // 1920 x 1080, which is then applied full screen.
        Assert.Contains("1024 x 768", Do("press NextResolution", "press NextResolution"));
        Assert.Contains("1920 x 1080", Do("press PrevResolution"));
        Do("press Fullscreen", "press ApplyResolution");
        Assert.True(Screen.width == 1920 && Screen.height == 1080 && Screen.fullScreen);
        // Toggling Fullscreen again and applying goes back to windowed, and the saved
        // Screenmanager keys record 1920 x 1080 with full screen off.
        Do("press Fullscreen", "press ApplyResolution");
        Assert.False(Screen.fullScreen);
        Assert.Equal(1920, SaveManager.GetInt("Screenmanager Resolution Width"));
        Assert.Equal(1080, SaveManager.GetInt("Screenmanager Resolution Height"));
        Assert.Equal(0, SaveManager.GetInt("Screenmanager Is Fullscreen mode"));
    }

    [Fact]
    public void ResetsAskFirstThenSetRankOneOrWipeTheSave()
    {
        SaveManager.SetInt("currentRank", 5);
        SaveManager.SetInt("dCurrentRank", 4);
        // Each reset asks first. No leaves the rank at 5, while the Rank 1 button confirms and
        // sets both the light and the dark rank to 1.
        Assert.Contains("Reset your Light World rank to 1?", Do("press Options", "press ResetLightRank"));
        Do("press No");
        Assert.Equal(5, SaveManager.GetInt("currentRank"));
        Run("press ResetLightRank|press Rank 1|press Options|press ResetDarkRank|press Rank 1");
        Assert.Equal(1, SaveManager.GetInt("currentRank"));
        Assert.Equal(1, SaveManager.GetInt("dCurrentRank"));
        Assert.Contains("Are you sure", Do("press Options", "press ResetSave"));
        Do("press Yes");
        Assert.False(SaveManager.HasKey("currentRank"));
    }

    [Fact]
    public void EveryDarkWorldStartAsksToBuyAndGoesNowhereUntilPurchased()
    {
        SaveManager.SetBool("levelComplete1", true);
        SaveManager.SetBool("levelComplete13", true);
        int pages = Store.purchasePagesOpened.Count;
        // Each of the five dark world entry points must ask to buy, and Yes opens one more
        // darkworld purchase page and returns to the main menu.
        foreach (var start in new[] { "press DarkWorld", "press Challenge|press 14", "press DarkWorldToggle|press Go", "press Back|press Bonus|press DarkEndless", "press Back|press Challenge|press DarkPlacement" })
        {
            Assert.Contains("Would you like to buy", Run(start));
            Assert.StartsWith("== mainmenu ==", Do("press Yes"));
            Assert.Equal(++pages, Store.purchasePagesOpened.Count);
            Assert.Equal("darkworld", Store.purchasePagesOpened.Last());
        }
        // Until the purchase is marked, nothing has been bought and the dark world is not on;
        // afterwards DarkWorld starts a ranked dark match.
        Assert.False(MainMenu.DarkWorldPurchased() || Game.darkWorld);
        Store.MarkPurchasedByTest("darkworld");
        Started(Do("press DarkWorld"), GameMode.Ranked, true);
    }
}
