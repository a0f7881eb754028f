/// <summary>
/// A tutorial level: eight rows of eight characters, row 0 on top, characters as in
/// Board.AddActorsForLevel. Captains are the first enemies in layout order, Boxes aside.
/// </summary>
public class Level
{
    public string[] layout;
    public int numCaptains = 1;
    public string levelText;
    public int startingTurns = 3;
    public bool darkWorld;
}
