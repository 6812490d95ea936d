/// <summary>
/// Subclass of ItemTargetBehaviour that adds no members of its own.
/// </summary>
public class OrganBehavior : ItemTargetBehaviour
{
}
