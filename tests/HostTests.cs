/*
 * A bad command, a press on a button not on screen, or a click with no board or too few arguments
 * each returns an error line, and play goes on; pressing level button 1 loads the game scene.
 */
using Xunit;

public class HostTests : Play
{
    [Fact]
    public void UnknownCommandsAndHiddenButtonsPrintAnErrorAndTheGameGoesOn()
    {
        Assert.Equal("error: unknown command dance", Do("dance"));
        Assert.Equal("error: no visible button Go", Do("press Go"));
        Assert.Equal("error: there is no board in this scene", Do("click 1 1"));
        Assert.Equal("error: bad arguments: click 1", Do("click 1"));
        Assert.Contains("[Back]", Do("press Challenge"));
    }

    [Fact]
    public void APressedLevelButtonLoadsTheBoardWithItsHeroAndCaptain()
    {
        string screen = Do("press Challenge", "press 1");
        Assert.StartsWith("== game ==", screen);
        Assert.Contains("4 . . . o*", screen);
        Assert.Contains("2 . . . W ", screen);
        Assert.Contains("Level: 1", screen);
    }
}
