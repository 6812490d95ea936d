/// <summary>
/// Gives directory entries a settable identifier and identifierName pair, and CombatAbility extends
/// it.
/// </summary>
public interface DirectoryEntry
{
    string identifier
    {
        get; set;
    }
    string identifierName
    {
        get; set;
    }
}
