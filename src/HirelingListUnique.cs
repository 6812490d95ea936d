/// <summary>
/// Builds the unique hireling Juan as a new object on each call, starting at 100 of 100 health.
/// </summary>
public class HirelingListUnique
{
    public static Hireling Juan() {
        return new Hireling {
            id = "hireling_juan",
            displayName = "Juan",
            spriteId = "wanted7",
            maxHealth = 100,
            health = 100,
            baseCost = 80,
        };
    }
}
