/*
 * Tests the rank, save, popup, sound, music and tip code over whole matches played with Do and
 * ended on demand. Clear kills every captain, and Lose leaves one move with every hero exhausted.
 * Both then run Game.HandleMoveMade, the check a move would trigger, and wait one second so the
 * returned screen holds the result popup. Outcomes are read back through SaveManager, where dark
 * world keys carry a leading d, and through RankManager.Instance and PopupManager.Instance.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ManagerTests : Play
{
    private static RankManager Rank => RankManager.Instance;

    private static string Clear()
    {
        foreach (var captain in Board.units.Where(u => u.isCaptain).ToList())
        {
            captain.Kill();
        }
        Game.HandleMoveMade();
        return Do("wait 1");
    }

    private static string Lose()
    {
        Game.movesRemaining = 1;
        Board.units.Where(u => !u.isEnemy).ToList().ForEach(u => u.Exhaust());
        Game.HandleMoveMade();
        return Do("wait 1");
    }

    [Fact]
    public void WinningAMatchRaisesTheRankCountsAWinAndTheNextMatchIsHarder()
    {
        // Three clears with OK between them finish the three floors of a rank 1 match. The last
        // clear shows the new rank and saves rank 2 and one win, and the next match, generated at
        // rank 2, has an Imp.
        Do("press LightWorld", "press OK");
        Clear();
        Do("press OK");
        Clear();
        Do("press OK");
        Assert.Contains("Rank: 2", Clear());
        Assert.Equal("VictoryScreen", PopupManager.Instance.mCurrentPopup.name);
        Assert.Equal(2, SaveManager.GetInt("currentRank"));
        Assert.Equal(1, SaveManager.GetInt("numWins"));
        Do("press OK");
        Assert.Contains(Board.units, u => u.type == ActorType.Imp);
    }

    [Fact]
    public void LosingLowersTheRankButNotUnderOne()
    {
        // From rank 2 one loss gives rank 1, and a second loss cannot go lower. numWins still
        // falls to -1, so it counts wins minus losses.
        SaveManager.SetInt("currentRank", 2);
        Do("press LightWorld");
        Assert.Contains("Rank: 1", Lose());
        Do("press OK");
        Lose();
        Assert.Equal(1, SaveManager.GetInt("currentRank"));
        Assert.Equal(-1, SaveManager.GetInt("numWins"));
    }

    [Fact]
    public void QuittingOnlyAMatchInProgressCountsAsALoss()
    {
        SaveManager.SetInt("currentRank", 3);
        // Quitting before any move and starting again leaves rank 3. Once HandleMoveMade has run,
        // quitting warns that it counts as a loss and lowers the saved rank to 2.
        Do("press LightWorld", "press Menu", "press Yes", "press LightWorld");
        Assert.Equal(3, Rank.currentRank);
        Game.HandleMoveMade();
        Assert.Contains("counts as a loss", Do("press Menu"));
        Assert.StartsWith("== mainmenu", Do("press Yes"));
        Assert.Equal(2, SaveManager.GetInt("currentRank"));
    }

    [Fact]
    public void EndlessFloorsRaiseTheRankAndTheBestFloorIsKept()
    {
        // Each cleared endless floor raises the shown rank by one, from 2 to 3. A loss ends the
        // run with Well done!, and Bonus then shows floor 3 as the best. The light rank key still
        // reads -1, as it does unwritten in the dark-world test below.
        Do("press Bonus", "press LightEndless");
        Assert.Contains("Rank: 2", Clear());
        Do("press OK");
        Assert.Contains("Rank: 3", Clear());
        Do("press OK");
        Assert.Contains("Well done!", Lose());
        Assert.Contains("Floor 3\n[LightEndless]", Do("press OK"));
        Assert.Equal(-1, SaveManager.GetInt("currentRank"));
    }

    [Fact]
    public void TheTimedRunCountsSecondsDownAndEndsAtZero()
    {
        Do("press Bonus", "press LightTimedEndless");
        int seconds = Game.secondsRemaining;
        Do("wait 10");
        // Ten seconds of waiting may take 10 or 11 off the clock, hence the range.
        Assert.InRange(seconds - Game.secondsRemaining, 10, 11);
        Clear();
        // The best timed floor is saved as soon as floor 1 is cleared, before the run ends.
        Assert.Equal(2, SaveManager.GetInt("highestTimedEndlessFloor"));
        Do("press OK");
        // Waiting two seconds past the clock runs it to 0:00 and ends the run; the same popup
        // object is still shown two seconds later, so no second ending replaces it.
        string screen = Do("wait " + (Game.secondsRemaining + 2));
        Assert.Contains("0:00", screen);
        Assert.Contains("Well done!", screen);
        var popup = PopupManager.Instance.mCurrentPopup;
        Do("wait 2");
        Assert.Same(popup, PopupManager.Instance.mCurrentPopup);
    }

    [Fact]
    public void PlacementOffersTheHiddenRankReachedAndYesSavesIt()
    {
        // Clearing level 1 unlocks placement, where the rank stays hidden; two clears and a loss
        // lead to an offer of rank 3, which Yes saves.
        Levels.LevelCompleted(1);
        Do("press Challenge", "press LightPlacement", "press OK");
        Assert.DoesNotContain("Rank:", Clear());
        Do("press OK");
        Clear();
        Do("press OK");
        Assert.Contains("Would you like to set your rank to 3?", Lose());
        Do("press Yes");
        Assert.Equal(3, SaveManager.GetInt("currentRank"));
    }

    [Fact]
    public void APopupBlocksTheBoardUntilAButtonClosesItAndRunsItsAction()
    {
        Do("press LightWorld", "press OK");
        // A hero's cell is found so the same click can be tried with and without a popup open.
        var hero = Board.units.First(u => !u.isEnemy).cell.point;
        string click = "click " + hero.X + " " + hero.Y;
        // With the Menu popup open the click selects nothing, and the screen still ends with the
        // popup.
        Assert.EndsWith("-- popup --\nQuit to Main Menu?\n[Yes]\n[No]", Do("press Menu", click));
        Assert.Null(Game.selectedCell);
        Do("press No", click);
        Assert.Null(PopupManager.Instance.mCurrentPopup);
        Assert.NotNull(Game.selectedCell);
        // Controls opens another popup from the menu popup; OK closes it, and the quit question
        // does not come back.
        Assert.Contains("-- popup --\nControls:", Do("press Menu", "press Controls"));
        Assert.DoesNotContain("Quit", Do("press OK"));
    }

    [Fact]
    public void HelpTogglesAndStillsItsButtonAndSoundAndMusicUseTheSavedVolumes()
    {
        SaveManager.SetFloat("soundVolume", .5f);
        SaveManager.SetFloat("musicVolume", .3f);
        Do("press LightWorld", "press OK");
        // The help button moves on its own until Help is pressed, so its x changes over 0.3
        // seconds before the press and stays put after it.
        var help = Game.helpButton.transform;
        float x = help.localPosition.x;
        Do("wait .3");
        Assert.NotEqual(x, help.localPosition.x);
        Assert.Contains("Help: tap", Do("press Help"));
        x = help.localPosition.x;
        Do("wait .3");
        Assert.Equal(x, help.localPosition.x);
        // After pressing Help the sound source holds the click clip, at the saved sound volume.
        Assert.Equal("click", SoundManager.Instance.audioSource.clip.name);
        Assert.Equal(.5f, SoundManager.Instance.audioSource.volume);
        Assert.Equal(.3f, MusicManager.Instance.audioSource.volume);
        Assert.DoesNotContain("Help: tap", Do("press Help"));
    }

    [Fact]
    public void AnAchievementIsRecordedOnceAndTheOptionsResetClearsIt()
    {
        // Achievements are written to Console.Error, so it is captured while two floors are
        // cleared and restored before the checks; ClearFloorIn1 must appear on one line only.
        var log = new StringWriter();
        var err = Console.Error;
        Console.SetError(log);
        Do("press LightWorld", "press OK");
        Clear();
        Do("press OK");
        Clear();
        Console.SetError(err);
        Assert.Single(log.ToString().Split('\n'), l => l.Contains("ClearFloorIn1"));
        Assert.True(SaveManager.GetBool("achievementClearFloorIn1"));
        // Nothing set a sound volume here, so Options shows 1.00.
        Assert.Contains("SoundVolume: 1.00", Do("press OK", "press Menu", "press Yes", "press Options"));
        // Resetting the save removes both the achievement flag and the rank key.
        Do("press ResetSave", "press Yes");
        Assert.False(SaveManager.GetBool("achievementClearFloorIn1"));
        Assert.False(SaveManager.HasKey("currentRank"));
    }

    [Fact]
    public void ThePrisonersTipShowsTheNextTipInTurn()
    {
        Do("press LightWorld");
        // Each call moves to the next tip before rendering, so tips[0] already shows one.
        var tips = Enumerable.Range(0, 6).Select(i =>
        {
            Game.ShowNextScrollText();
            return Host.Render();
        }).ToList();
        Assert.Contains("Prisoner's tip:", tips[0]);
        // Five different screens, with the sixth equal to the first, mean five tips shown in a
        // fixed cycle.
        Assert.Equal(5, tips.Distinct().Count());
        Assert.Equal(tips[0], tips[5]);
    }

    [Fact]
    public void OnlyRankedAndPlacementResultsChangeTheWorldsRank()
    {
        // Loads a dark practice match at practice rank 5, which RankManager takes as its current
        // rank.
        Game.gameMode = GameMode.Practice;
        Game.practiceRank = 5;
        Game.darkWorld = true;
        Application.LoadLevel("game");
        Host.Settle();
        Assert.Equal(5, Rank.currentRank);
        // Wins in Practice, Level and Endless mode change neither the rank nor the dark rank key.
        foreach (var mode in new[] { GameMode.Practice, GameMode.Level, GameMode.Endless })
        {
            Game.gameMode = mode;
            Rank.ProcessResult(true);
        }
        Assert.Equal(5, Rank.currentRank);
        Assert.False(SaveManager.HasKey("dCurrentRank"));
        // Ranked results move the saved dark rank by one either way: 5 to 6 on a win, then back to
        // 5 on a loss.
        Game.gameMode = GameMode.Ranked;
        Rank.ProcessResult(true);
        Assert.Equal(6, SaveManager.GetInt("dCurrentRank"));
        Rank.ProcessResult(false);
        Assert.Equal(5, SaveManager.GetInt("dCurrentRank"));
        Game.gameMode = GameMode.Placement;
        // In placement a loss saves the rank reached, here 9, and the light key is left unwritten.
        Rank.SetRank(9, false);
        Rank.ProcessResult(false);
        Assert.Equal(9, SaveManager.GetInt("dCurrentRank"));
        Assert.Equal(-1, SaveManager.GetInt("currentRank"));
    }

    [Fact]
    public void EachWorldAndKindOfEndlessRunKeepsItsOwnBestFloor()
    {
        Game.gameMode = GameMode.Endless;
        Application.LoadLevel("game");
        Host.Settle();
        var keys = new[] { "highestEndlessFloor", "dHighestEndlessFloor", "highestTimedEndlessFloor", "dHighestTimedEndlessFloor" };
        // Each pass takes the world from the lowest bit of i and timed from the second bit. Passes
        // i = 0 to 3 save floors 2 to 5 under the four keys in order, and i = 4 to 7 save floor 1
        // under the same keys. The final 2, 3, 4, 5 shows a lower floor never replaces the best.
        for (int i = 0; i < 8; i++)
        {
            Game.darkWorld = i % 2 == 1;
            Game.timed = i % 4 > 1;
            Game.currentLevel = i < 4 ? i + 2 : 1;
            Rank.SaveEndless();
        }
        Assert.Equal(new[] { 2, 3, 4, 5 }, keys.Select(SaveManager.GetInt));
    }
}
