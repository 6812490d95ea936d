/// <summary>
/// A living character of the combat and raid shell: a <see cref="GameCharacterItem"/> made the way
/// CharacterItemDirectory makes a blank one (placeholder sprite, "No Name"). Kinds of creature,
/// such as <see cref="HumanCreature"/>, derive from it.
/// </summary>
public class Creature : GameCharacterItem
{
    public Creature() : this("creature")
    {
    }

    public Creature(string identifier, string name = "No Name") : base(identifier, "Items/itematlas", "unknown", name)
    {
    }
}
