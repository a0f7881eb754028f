/// <summary>
/// Light heroes, dark heroes, light enemies, dark enemies, then the block and the prisoner.
/// Enemies act in descending order of this value.
/// </summary>
public enum ActorType
{
    Warrior,
    Cavalry,
    Mage,
    Wizard,
    Paladin,
    Barbarian,
    Weaver,
    Ninja,
    ForceMage,
    Reaper,
    Orc,
    Imp,
    Archer,
    Goo,
    Dwarf,
    Ghost,
    Beholder,
    Lancer,
    Cube,
    Overlord,
    Box,
    Barracks
}
