using System.Linq;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of each unit, played through the board with clicks. Every board keeps its captain,
/// a prisoner that never acts, at (0, 7) so that no floor is cleared; boxes are inert targets.
/// </summary>
public class UnitTests : Play
{
    // Rows from y = 7 down; missing rows and cells are empty.
    private static void Lay(params string[] rows)
    {
        StartLevel(1, rows.Concat(Enumerable.Repeat("", 8)).Take(8).Select(r => r.PadRight(8, '_')).ToArray());
    }

    private static void Is<T>(int x, int y)
    {
        Assert.IsType<T>(At(x, y));
    }

    // The pointer over a cell for one frame, no button held.
    private static string Hover(int x, int y)
    {
        Input.mousePosition = Board.transform.position + Board.map[new RectPoint(x, y)];
        Engine.Frame(Host.FrameSeconds);
        return Host.Render();
    }

    [Fact]
    public void WarriorCleavesTheTargetAndTheTwoCellsAcrossTheBlow()
    {
        Lay("0__1", "__111", "___w");
        Assert.Contains("7 0*. . 1 . . . . \n6 . . . . . . . . ", Do("click 3 5", "click 3 5", "click 3 6"));
    }

    [Fact]
    public void CavalryJumpsAndLancesBothCellsOfTheLine()
    {
        Lay("0__1", "___1", "___1", "_c1");
        Assert.Contains("7 0*. . 1 . . . . \n6 . . . . . . . . \n5 . . . . . . . . \n4 . . 1 C ", Do("click 1 4", "click 3 4", "click 3 6"));
    }

    [Fact]
    public void MageTeleportsAndSplashesTheTargetAndItsOrthogonalNeighbours()
    {
        Lay("0", "_____11", "_____11", "__1", "_m");
        Assert.Contains("6 . . . . . . 1 . \n5 . . . M . . . . \n4 . . 1 ", Do("click 1 3", "click 3 5", "click 5 5"));
    }

    [Fact]
    public void WizardSendsAUnitToItsMirrorCell()
    {
        Lay("0", "___1", "__z");
        Do("click 2 5", "click 2 5", "click 3 6");
        Is<Box>(4, 1);
        Assert.Null(At(3, 6));
    }

    [Fact]
    public void PaladinsMoveRefreshesTheExhaustedAlliesBesideItButNotWizards()
    {
        Lay("0", "", "_w_z", "", "__p");
        Assert.Contains("Z!", Do("click 1 5", "click 1 5", "click 3 5", "click 3 5", "click 3 5", "click 2 3"));
        Do("click 2 4");
        Assert.False(At(1, 5).exhausted);
        Assert.True(At(3, 5).exhausted);
    }

    [Fact]
    public void BarbarianStrikesAllEightCellsAround()
    {
        Lay("0", "111", "1b11", "111");
        Assert.Contains("6 . . . . . . . . \n5 . B . 1 . . . . \n4 . . . . . . . . ", Do("click 1 5", "click 1 5", "click 1 6"));
    }

    [Fact]
    public void WeaverTargetsTheFirstUnitOfEachOrthogonalLineOfThreeIfAnEnemy()
    {
        Lay("0", "___1", "", "1__ep1", "", "", "", "___1");
        string screen = Do("click 3 4", "click 3 4");
        Assert.Contains("6 . . . 1x. . . . ", screen);
        Assert.Contains("4 1x. . E P 1 . . ", screen);
        Assert.Contains("0 . . . 1 . ", screen);
    }

    [Fact]
    public void NinjaJumpsLikeAKnightAndPiercesTheTargetAndTheCellBeyond()
    {
        Lay("0", "", "___111", "", "_n");
        Assert.Contains("5 . . N . . 1 . . ", Do("click 1 3", "click 2 5", "click 3 5"));
    }

    [Fact]
    public void ForceMagePushesOneCellFurtherOnlyIfThatCellIsFree()
    {
        Lay("0", "", "_f1", "_1", "_1");
        string screen = Do("click 1 5", "click 1 5", "click 2 5", "click 1 5", "click 1 5", "click 1 4");
        Assert.Contains("5 . F . 1 . . . . \n4 . 1 . . . . . . \n3 . 1 ", screen);
    }

    [Fact]
    public void ReaperSwapsPlacesWithItsTarget()
    {
        Lay("0", "__1", "", "__r");
        Assert.Contains("6 . . R . . . . . \n5 . . . . . . . . \n4 . . 1 ", Do("click 2 4", "click 2 4", "click 2 6"));
    }

    [Fact]
    public void MeleeEnemyKillsAHeroOnAThreatCellElseMovesByItsPattern()
    {
        Lay("0", "_____1", "_o__1o1", "_p");
        Assert.Contains("5 . o . . 1 . 1 . \n4 . . . . . o ", Do("click 1 4", "click 1 4"));
    }

    [Fact]
    public void ArchersAndBeholdersFireBeforeAnyEnemyMoves()
    {
        // The goo would step into the arrow's line; the beam kills the orc before it strikes.
        Lay("0", "", "", "_p1_1h_p", "__g", "_____op", "_a");
        Assert.Contains("4 . . 1 . . h . . ", Do("click 1 4", "click 1 4", "click 6 2", "click 6 2", "click 7 4", "click 7 4"));
        Is<Paladin>(6, 2);
        // The upper beam kills the lower Beholder and the archer, and neither fires at the warrior.
        Lay("0", "", "___h__a", "", "___h__w");
        Do("click 6 3", "click 6 3");
        Is<Warrior>(6, 3);
    }

    [Fact]
    public void ImpMovesToTheCellItChoseAtTheStartOfTheEnemyTurn()
    {
        // The ghost jumps onto the left imp's only free cell, freeing another.
        Lay("0______i", "1_s_1", "_i", "1", "", "", "______p");
        Assert.Contains("7 0*. . . . . . . \n6 1 . . . 1 . i . \n5 . i . . . . . . \n4 1 . s ", Do("click 6 1", "click 6 1"));
    }

    [Fact]
    public void DwarfShieldsItsNeighboursFromTheEndOfAnEnemyTurnToTheStartOfTheNext()
    {
        // The first beam kills the box in its way; the next kills the box beside the dwarf,
        // unshielded by then, that the cleave could not kill.
        Lay("0_____1d", "______11", "_____w", "______1", "______h");
        Do("click 5 5", "click 5 5");
        Assert.True(At(6, 6).shielded);
        Assert.False(At(7, 7).shielded);
        Assert.Contains("7 0*. . . . . 1 d \n6 . . . . . W . 1 ", Do("click 5 5", "click 5 6", "click 6 6"));
    }

    [Fact]
    public void CubeKilledAfterItsFirstTurnSplitsButAJustSplitCubeDoesNot()
    {
        Lay("0", "_1", "1u1", "_1___n", "__w");
        Do("click 5 4", "click 5 4", "click 2 3", "click 2 3", "click 5 4", "click 3 5", "click 2 5");
        Is<Cube>(2, 5);
        Do("click 2 3", "click 2 4", "click 2 5");
        Assert.DoesNotContain(Board.units, u => u is Cube);
    }

    [Fact]
    public void ABoxNeverActs()
    {
        Lay("0", "_1p");
        Assert.Contains("6 . 1 P ", Do("click 2 6", "click 2 6"));
    }

    [Fact]
    public void AHitPrisonerJoinsThePartyExhaustedAndIsNoEnemyKill()
    {
        // The cleave hits the prisoner and a box, the only kill.
        Lay("0", "_10", "__w", "", "", "", "______p");
        Do("click 2 5", "click 2 5", "click 2 6");
        Assert.False(At(2, 6).isEnemy);
        Assert.True(At(2, 6).exhausted);
        Assert.Equal(1, Game.unitsKilledThisTurn);
        // Shielded by the boxed-in dwarf after one enemy turn, a prisoner survives the cleave.
        Lay("0__0d1", "____1", "___w");
        Do("click 3 5", "click 3 5", "click 3 5", "click 3 6", "click 3 7");
        Is<Barracks>(3, 7);
    }

    [Fact]
    public void HoldingTheRightButtonOnAnEnemyShowsItsThreatCells()
    {
        Lay("0", "", "__o");
        Do("click 2 5");
        Assert.Empty(Board.icons);
        Assert.Contains("6 . . .!. . . . . \n5 . .!o .!. . . . \n4 . . .!. ", Do("hold 2 5"));
        Do("wait 0");
        Assert.Empty(Board.icons);
    }

    [Fact]
    public void WithAWizardInThePartyAHeldCellShowsItsMirrorCell()
    {
        Lay("0______z");
        string screen = Do("hold 1 2");
        Assert.Contains("5 . . . . . . .!. ", screen);
        Assert.Contains("2 . .!. ", screen);
    }

    [Fact]
    public void PointingAtATargetShowsTheCellsItsAttackWillHit()
    {
        Lay("0", "__1", "__w", "_____1", "_____f");
        Do("click 2 5", "click 2 5");
        Assert.Contains("6 . .!1x.!. . . . ", Hover(2, 6));
        Do("click 2 5", "click 5 3", "click 5 3");
        Hover(5, 4);
        Assert.Contains(Board.icons, i => i.sprite?.name == "plain-arrow");
    }
}
