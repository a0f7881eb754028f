/*
 * A static table of tutorial levels keyed by number, each giving a layout, a hint text and any
 * fields that differ from Level's defaults, plus per-level completion flags kept in save data.
 */
using System.Collections.Generic;

/// <summary>
/// The tutorial levels: 1-13 in the light world, 14 in the dark world.
/// </summary>
public static class Levels
{
    /// <summary>
    /// Entries that omit a field keep Level's defaults, so most levels have one captain and three
    /// starting turns; levels 3, 5, 9 and 13 need two captains, 12 and 13 start with four turns,
    /// and only 14 is in the dark world. A new level needs a new key here, since LevelObject looks
    /// levels up by its levelNum, and its layout must keep the shape Level describes.
    /// </summary>
    public static Dictionary<int, Level> dict = new Dictionary<int, Level>
    {
        { 1, new Level { levelText = "Tap your warrior, move it next to the enemy captain and strike.", layout = new[] {
            "________", "________", "________", "___o____", "________", "___w____", "________", "________" } } },
        { 2, new Level { levelText = "Cavalry jump and lance both cells in front of them.", layout = new[] {
            "________", "________", "___o____", "________", "________", "________", "___c____", "________" } } },
        { 3, new Level { numCaptains = 2, levelText = "Mages teleport and hit a cell two away and the cells around it.", layout = new[] {
            "________", "________", "________", "_____o__", "_____o__", "________", "_m______", "________" } } },
        { 4, new Level { levelText = "Wizards send a unit to the mirror cell across the board.", layout = new[] {
            "________", "_o______", "__z_____", "________", "______w_", "________", "________", "________" } } },
        { 5, new Level { numCaptains = 2, levelText = "A paladin's move makes tired allies beside it ready again.", layout = new[] {
            "________", "________", "________", "__o_____", "____o___", "__w_____", "_p______", "________" } } },
        { 6, new Level { levelText = "Imps move and strike diagonally. Press on an enemy to see where it strikes.", layout = new[] {
            "________", "________", "________", "____i___", "________", "____w___", "_i______", "________" } } },
        { 7, new Level { levelText = "Archers shoot three cells along lines before anyone moves.", layout = new[] {
            "________", "________", "___a____", "________", "________", "________", "_m______", "________" } } },
        { 8, new Level { levelText = "Goos crawl towards your heroes.", layout = new[] {
            "________", "________", "__g_____", "________", "________", "________", "__c_____", "________" } } },
        { 9, new Level { numCaptains = 2, levelText = "Dwarves shield the enemies beside them after each enemy turn. Strike first!", layout = new[] {
            "________", "________", "___od___", "________", "___w____", "________", "________", "________" } } },
        { 10, new Level { levelText = "Boxes block the way, but a mage can teleport past them.", layout = new[] {
            "________", "________", "_o______", "________", "111_____", "________", "_m______", "________" } } },
        { 11, new Level { levelText = "Strike the prisoner to free a new hero.", layout = new[] {
            "________", "________", "______o_", "___0____", "________", "___w____", "______c_", "________" } } },
        { 12, new Level { startingTurns = 4, levelText = "Only the captains matter. Clear them out!", layout = new[] {
            "________", "__o_____", "________", "__w_____", "_____gi_", "________", "_______a", "d_______" } } },
        { 13, new Level { numCaptains = 2, startingTurns = 4, levelText = "Two captains, three heroes.", layout = new[] {
            "________", "___o____", "________", "___w____", "________", "______i_", "___z____", "______m_" } } },
        { 14, new Level { darkWorld = true, levelText = "Barbarians strike all around them.", layout = new[] {
            "________", "________", "____s___", "________", "___b____", "________", "_____l__", "________" } } }
    };

    public static void LevelCompleted(int level)
    {
        // The key is "levelComplete" plus the number, such as levelComplete7, and IsComplete reads
        // the same key.
        SaveManager.SetBool("levelComplete" + level, true);
    }

    public static bool IsComplete(int level)
    {
        return SaveManager.GetBool("levelComplete" + level);
    }
}
