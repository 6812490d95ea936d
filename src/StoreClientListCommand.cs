/// <summary>
/// Declares a class that has no members.
/// </summary>
public class StoreClientListCommand
{
}
