/// <summary>
/// Kinds of match; Ranked and Placement results are saved as the world's rank.
/// </summary>
public enum GameMode
{
    Ranked,
    Practice,
    Level,
    Endless,
    Placement
}
