/// <summary>
/// Holds one story constant, the integer IMMUNIVAX_DAY.
/// </summary>
public class StoryHelper
{
    public const int IMMUNIVAX_DAY = 25;
}
