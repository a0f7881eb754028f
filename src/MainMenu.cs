/*
 * Start opens the challenge or bonus screen if the static menuToOpen asks for it, then resets it
 * to Main. A ranked match sets Game's static world and mode, clears the practice units, shows the
 * click shield and loads the game scene; an unbought dark world shows the purchase popup instead.
 */
using UnityEngine;

/// <summary>
/// Main menu: opens the challenge, bonus and options screens and starts ranked matches. Its buttons
/// reach the handlers below by the send-message names the scene sets.
/// </summary>
public class MainMenu : Singleton<MainMenu>
{
    /// <summary>
    /// Store product id both checked and opened for the dark world.
    /// </summary>
    private const string DarkWorldProduct = "darkworld";

    public static MenuToOpen menuToOpen = MenuToOpen.Main;

    public GameObject clickShield;
    public GameObject screenChallenge;
    public GameObject screenBonus;
    public GameObject screenOptions;

    void Start()
    {
        // Hidden on entry; StartRankedMatch turns it on while the game scene loads.
        clickShield.SetActive(false);
        if (menuToOpen == MenuToOpen.Level)
        {
            screenChallenge.SetActive(true);
        }
        else if (menuToOpen == MenuToOpen.Bonus)
        {
            screenBonus.SetActive(true);
        }
        menuToOpen = MenuToOpen.Main;
    }

    void HandleChallengeButton()
    {
        screenChallenge.SetActive(true);
    }

    void HandleBonusButton()
    {
        screenBonus.SetActive(true);
    }

    void HandleOptionsButton()
    {
        screenOptions.SetActive(true);
    }

    void HandleLightWorldButton()
    {
        StartRankedMatch(false);
    }

    void HandleDarkWorldButton()
    {
        StartRankedMatch(true);
    }

    void StartRankedMatch(bool darkWorld)
    {
        if (darkWorld && !DarkWorldPurchased())
        {
            ShowBuyDarkWorldPopup();
            return;
        }
        Game.darkWorld = darkWorld;
        // Cleared so a ranked match starts with no units left from practice.
        Game.practicePlayerUnits.Clear();
        Game.gameMode = GameMode.Ranked;
        clickShield.SetActive(true);
        Application.LoadLevel("game");
    }

    public static bool DarkWorldPurchased()
    {
        return Store.IsPurchased(DarkWorldProduct);
    }

    public static void HandleBuyDarkWorld()
    {
        Store.OpenPurchasePage(DarkWorldProduct);
    }

    public static void ShowBuyDarkWorldPopup()
    {
        // Yes runs HandleBuyDarkWorld; No has no action, so the click only closes the popup.
        Singleton<PopupManager>.Instance.ShowPopupTwoButtons("Would you like to buy the Dark World Expansion content? (Dark World is another complete game mode, with 5 new enemy and 5 new hero types, and a seperate rank.)", "Yes", HandleBuyDarkWorld, "No", null, false);
    }
}
