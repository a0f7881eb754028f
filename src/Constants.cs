/*
 * Shared values: one far-off position and the colour palette used across the board, menus and
 * text.
 */
using UnityEngine;

public static class Constants
{
    public static readonly Vector3 FAR_POS = new Vector3(10000f, 10000f);
    public static readonly Color stoneShiftBlue = new Color(0.2f, 0.3f, 0.5f);
    public static readonly Color stoneShiftRed = new Color(0.7f, 0.15f, 0.15f);
    /// <summary>
    /// LevelObject also uses this for dark-world level numbers.
    /// </summary>
    public static readonly Color stoneShiftPurple = new Color(0.45f, 0.2f, 0.6f);
    public static readonly Color stoneShiftYellow = new Color(0.8f, 0.7f, 0.2f);
    public static readonly Color stoneShiftCoral = new Color(1f, 0.5f, 0.4f);
    public static readonly Color stoneShiftLightBlue = new Color(0.5f, 0.75f, 1f);
    public static readonly Color textColor = new Color(0.9f, 0.9f, 0.85f);
}
