/// <summary>
/// Achievements, each saved under "achievement" plus its name.
/// </summary>
public enum Achievement
{
    ClearFloorIn1,
    WinTutorialMatch,
    FinishLightWorldTutorials,
    FinishDarkWorldTutorials,
    ClearFloorWith1Left,
    WinWith1Left,
    KillXSingleTurn
}
