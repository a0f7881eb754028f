/*
 * Tests board play by sending host commands through Do and by calling the static Board, Game,
 * RankManager and GenerationValues members directly. It covers what a ranked match generates for a
 * rank and world, selecting, moving and attacking with a hero, undo, the enemy turn, and how a
 * match is lost or a floor cleared. A test either starts a ranked match with "press LightWorld" or
 * lays out units with StartLevel. StartLevel's eight strings run from the top row, y = 7, down to
 * y = 0, with x counting along each string. Units are then found with At(x, y), and screens from
 * Do are matched as text.
 */
using System.Linq;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;

public class BoardTests : Play
{
    private static int Heroes => Board.units.Count(u => !u.isEnemy);

    /// <summary>
    /// Reloads the game scene with whatever Game fields the test has set, then settles the host so
    /// Board.units is filled before it is read.
    /// </summary>
    private static void LoadGame()
    {
        Application.LoadLevel("game");
        Host.Settle();
    }

    [Fact]
    public void ARankedMatchStartsWithThreeHeroesAndTheEnemiesOfItsRank()
    {
        // Saving rank 3 before pressing LightWorld makes the match generate for that rank: one
        // Archer, one Imp and two Orcs, exactly one captain and one piece of terrain, on floor 1
        // with 8 turns.
        PlayerPrefs.SetInt("currentRank", 3);
        string screen = Do("press LightWorld");
        Assert.Equal(3, Heroes);
        // Enemy types are sorted by name so the check does not depend on spawn order.
        Assert.Equal(new[] { ActorType.Archer, ActorType.Imp, ActorType.Orc, ActorType.Orc }, Board.units.Where(u => u.isEnemy).Select(u => u.type).OrderBy(t => t.ToString()));
        Assert.Single(Board.units, u => u.isCaptain);
        Assert.Single(Board.terrain);
        Assert.Contains("Floor: 1\nTurns: 8", screen);
    }

    [Fact]
    public void GenerationFollowsTheRankAndTheWorld()
    {
        Do("press LightWorld");
        // GenerationValues follows the current rank and world when it is called, so changing them
        // after the match starts changes the counts. Light rank 10 gives 4, 3, 3, 3, 2 and 0 of
        // the listed types, with 3 captains and 3 spawners.
        RankManager.Instance.currentRank = 10;
        Assert.Equal(new[] { 4, 3, 3, 3, 2, 0 }, new[] { ActorType.Orc, ActorType.Imp, ActorType.Archer, ActorType.Goo, ActorType.Dwarf, ActorType.Ghost }.Select(GenerationValues.NumOfType));
        Assert.Equal(new[] { 3, 3 }, new[] { GenerationValues.NumCaptains(), GenerationValues.NumMonsterSpawners() });
        // Dark rank 2 instead gives no Orcs or Lancers, 2 Ghosts, 1 Beholder, one captain and no
        // spawners, and its hero types run from Barbarian to Reaper.
        Game.darkWorld = true;
        RankManager.Instance.currentRank = 2;
        Assert.Equal(new[] { 0, 2, 1, 0 }, new[] { ActorType.Orc, ActorType.Ghost, ActorType.Beholder, ActorType.Lancer }.Select(GenerationValues.NumOfType));
        Assert.Equal(new[] { 1, 0 }, new[] { GenerationValues.NumCaptains(), GenerationValues.NumMonsterSpawners() });
        Assert.Equal(new[] { ActorType.Barbarian, ActorType.Reaper }, new[] { GenerationValues.MinPlayerUnitActorType(), GenerationValues.MaxPlayerUnitActorType() }.Select(i => (ActorType)i));
    }

    [Fact]
    public void AHeroMovesThenKillsTheEnemiesItHitsButNotAShieldedOne()
    {
        // The hero at (3,2) faces units at (2,4), (3,4) and (4,4); shielding (2,4) first is what
        // lets it outlast the attack.
        StartLevel(1, "________", "________", "________", "__ooo___", "________", "___w____", "________", "c_______");
        At(2, 4).SetShielded(true);
        Assert.Contains("2 . .o.oWo.o.o. ", Do("click 3 2"));
        Assert.Contains("4 . . o*oxo ", Do("click 3 3"));
        // Attacking (3,4) removes it and (4,4) and leaves the shielded captain at (2,4). It also
        // exhausts the attacker and records the two kills both for the turn and in the EnemyKilled
        // stat.
        Do("click 3 4");
        Assert.True(At(2, 4).isCaptain);
        Assert.Null(At(3, 4));
        Assert.Null(At(4, 4));
        Assert.True(At(3, 3).exhausted);
        Assert.Equal(2, Game.unitsKilledThisTurn);
        Assert.Equal(2, RankManager.GetStat(StatType.EnemyKilled));
    }

    [Fact]
    public void ClicksSelectSwitchStayOrEndTheAction()
    {
        StartLevel(1, "_______o", "________", "________", "___1____", "________", "___w____", "________", "c_______");
        // Clicking a second hero while one is selected moves the selection to it instead of
        // acting.
        Do("click 3 2", "click 0 0");
        Assert.Equal(Board.grid[new RectPoint(0, 0)], Game.selectedCell);
        // Clicking the already selected hero again ends its action where it stands.
        Do("click 0 0");
        Assert.True(At(0, 0).exhausted);
        // In attack state, a click on (6,6), where there is nothing to attack, keeps the attack
        // state on.
        Do("click 3 2", "click 3 3", "click 6 6");
        Assert.True(Board.attackState);
        // Clicking the hero's own cell ends the action without attacking, so the unit at (3,4)
        // stays.
        Assert.Contains("Turns: 4", Do("click 3 3"));
        Assert.False(Board.attackState);
        Assert.NotNull(At(3, 4));
    }

    [Fact]
    public void UndoPutsAMovedHeroBackReadyOrOnlyClearsTheSelection()
    {
        StartLevel(1, "________", "________", "________", "___o____", "________", "___w____", "________", "________");
        // Each of the three inputs must put the hero back on (3,2), ready, and leave attack state:
        // a right-click on the cell moved to, the Undo button, and a click off the board at (9,9).
        foreach (var undo in new[] { "right 3 3", "press Undo", "click 9 9" })
        {
            Do("click 3 2", "click 3 3", undo);
            Assert.False(Board.attackState);
            Assert.Null(At(3, 3));
            Assert.False(At(3, 2).exhausted);
        }
        // Right-clicking a selected hero that has not moved only drops the selection and its
        // highlighted cells.
        Do("click 3 2", "right 3 2");
        Assert.Null(Game.selectedCell);
        Assert.Empty(Board.highlightedPoints);
    }

    [Fact]
    public void TheEnemyTurnFiresSpawnsMovesAndGivesTheTurnBack()
    {
        StartLevel(1, "____m___", "________", "________", "_______h", "a_______", "_______o", "________", "w_______");
        Board.grid[new RectPoint(5, 5)].AddNewTerrain<ControlPoint>();
        // Clicking each of the heroes at (0,0) and (4,7) twice ends both actions, so the enemy
        // turn runs and the turn comes back before Do returns.
        string screen = Do("click 0 0", "click 0 0", "click 4 7", "click 4 7");
        Assert.Null(At(0, 0));
        Assert.Null(At(7, 2));
        Assert.Equal(ActorType.Orc, At(5, 5).type);
        Assert.False(At(4, 7).exhausted);
        Assert.Contains("Turns: 4", screen);
        // An enemy that appeared in the player's turn waits, and the one it sorts before still acts.
        StartLevel(1, "0_______", "________", "________", "________", "________", "________", "_o_____1", "_w____1_");
        Board.SpawnActor(ActorType.Overlord, Board.grid[new RectPoint(7, 0)]);
        Do("click 1 0", "click 1 0", "click 1 0");
        Assert.IsType<Overlord>(At(7, 0));
        Assert.Null(At(1, 0));
    }

    [Fact]
    public void TheMatchIsLostWhenTurnsRunOutOrEveryHeroFalls()
    {
        // OK gets past the prompt shown when the match starts. One move left with every hero
        // exhausted makes HandleMoveMade end the match, and the result appears after the
        // one-second wait.
        Do("press LightWorld", "press OK");
        Game.movesRemaining = 1;
        Board.units.Where(u => !u.isEnemy).ToList().ForEach(u => u.Exhaust());
        Game.HandleMoveMade();
        Assert.Contains("You failed to clear out the ruffians", Do("wait 1"));
        // The lone hero at (3,1) has a unit right above it at (3,2); ending its action and waiting
        // leads to the Retry? popup.
        StartLevel(1, "________", "________", "________", "________", "________", "___o____", "___w____", "________");
        Assert.Contains("Retry?", Do("click 3 1", "click 3 1", "click 3 1", "wait 1"));
    }

    [Fact]
    public void AClearedFloorLeadsToTheNextWithAtLeastTwoHeroesAndAPrisoner()
    {
        Do("press LightWorld", "press OK");
        // Killing two heroes leaves one, and killing every captain clears the floor; the next
        // floor still starts with two heroes.
        Board.units.Where(u => !u.isEnemy).Take(2).ToList().ForEach(u => u.Kill());
        Board.units.Where(u => u.isCaptain).ToList().ForEach(u => u.Kill());
        Game.HandleMoveMade();
        Assert.Contains("2 floors remaining", Do("wait 1"));
        string screen = Do("press OK");
        // Floor 1's clear said two floors remain, so this match has three floors, and floor 2
        // gives 13 turns.
        Assert.Contains("Floor: 2\nTurns: 13", screen);
        Assert.Equal(2, Heroes);
        Assert.Contains(Board.units, u => u.type == ActorType.Barracks);
        Assert.Contains("Prisoner's tip", screen);
        // Jumping to floor 3 makes the next clear the last one, which opens VictoryScreen instead
        // of another floor.
        Game.currentLevel = 3;
        Board.units.Where(u => u.isCaptain).ToList().ForEach(u => u.Kill());
        Game.HandleMoveMade();
        Do("wait 1");
        Assert.Equal("VictoryScreen", PopupManager.Instance.mCurrentPopup.name);
    }

    [Fact]
    public void APartyWithNoOffensiveHeroGetsOneSwappedInExceptInPractice()
    {
        // Wizard, Paladin and Wizard include no offensive hero, as the practice check below shows.
        // Outside practice, loading swaps one of them for an offensive hero and still keeps three.
        Game.practicePlayerUnits.AddRange(new[] { ActorType.Wizard, ActorType.Paladin, ActorType.Wizard });
        LoadGame();
        Assert.Equal(3, Heroes);
        Assert.Single(Board.units, u => !u.isEnemy && u.isOffensiveUnit);
        Game.gameMode = GameMode.Practice;
        LoadGame();
        Assert.DoesNotContain(Board.units, u => u.isOffensiveUnit);
    }
}
