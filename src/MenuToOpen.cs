/// <summary>
/// The screen MainMenu.Start opens; Start resets the value to Main afterwards.
/// </summary>
public enum MenuToOpen
{
    Main,
    Level,
    Bonus
}
