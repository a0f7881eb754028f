using System.Linq;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the host does, from the main menu, with no saved data.
/// </summary>
public abstract class Play
{
    protected Play()
    {
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
        Time.timeScale = 1f;
        Input.SetMouse(1, false, false);
        Game.gameMode = GameMode.Ranked;
        Game.darkWorld = false;
        Game.timed = false;
        Game.practicePlayerUnits.Clear();
        MainMenu.menuToOpen = MenuToOpen.Main;
        Store.MarkPurchasedByTest("darkworld", false);
        Host.Start();
    }

    protected static Board Board => Board.Instance;
    protected static Game Game => Game.Instance;

    protected static string Do(params string[] commands) => commands.Select(Host.Execute).ToList().Last();

    protected static Actor At(int x, int y) => Board.grid[new RectPoint(x, y)].actor;

    /// <summary>
    /// Loads a level of the test's own in level mode; layout rows run from y = 7 down to 0.
    /// </summary>
    protected static void StartLevel(int numCaptains, params string[] layout)
    {
        Levels.dict[100] = new Level { layout = layout, numCaptains = numCaptains, startingTurns = 5, darkWorld = Game.darkWorld };
        Game.gameMode = GameMode.Level;
        Game.overrideLevel = 100;
        Application.LoadLevel("game");
        Host.Settle();
    }
}
