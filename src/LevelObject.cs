/*
 * Clicks are subscribed only while the object is enabled. A click sets Game's static mode, level
 * number and world before loading the game scene, or shows the purchase popup for an unbought
 * dark-world level.
 */
using UnityEngine;

/// <summary>
/// A level button on the challenge screen: loads that tutorial level.
/// </summary>
public class LevelObject : MonoBehaviour
{
    public int levelNum;
    public tk2dTextMesh levelNumTextMesh;
    public GameObject checkMark;
    public GameObject loadingScreen;
    public tk2dUIItem button;

    void OnEnable()
    {
        button.OnClick += HandleClicked;
    }

    void OnDisable()
    {
        button.OnClick -= HandleClicked;
    }

    public void SetDarkWorld()
    {
        levelNumTextMesh.color = Constants.stoneShiftPurple;
    }

    void HandleClicked()
    {
        // Throws KeyNotFoundException if levelNum is not a key of Levels.dict.
        Level level = Levels.dict[levelNum];
        if (level.darkWorld && !MainMenu.DarkWorldPurchased())
        {
            MainMenu.ShowBuyDarkWorldPopup();
            return;
        }
        Game.gameMode = GameMode.Level;
        Game.overrideLevel = levelNum;
        Game.darkWorld = level.darkWorld;
        loadingScreen.SetActive(true);
        Application.LoadLevel("game");
    }
}
