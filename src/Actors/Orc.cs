/// <summary>
/// An enemy that keeps every default behaviour of Enemy.
/// </summary>
public class Orc : Enemy {
}
