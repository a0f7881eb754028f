/// <summary>
/// Counters kept by RankManager under keys made of "stat" plus the name.
/// </summary>
public enum StatType
{
    FloorCleared,
    TurnDone,
    EnemyKilled
}
