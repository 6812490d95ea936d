/// <summary>
/// Turns a character's light bleeding into heavy bleeding once its duration exceeds 21: it removes
/// the light effect, queues a combat log message and applies bleed_heavy.
/// </summary>
public class EffectHelper
{
    const int BLEEDING_HEAVY_DURATION = 21;

    public static void UpdateBleedingEffect(GameCharacterItem gci)
    {
        var light_bleed = gci.GetEffect("bleed_light");
        if (light_bleed != null)
        {
            // The comparison is strict, so a duration of exactly 21 stays light.
            if (light_bleed.duration > BLEEDING_HEAVY_DURATION)
            {
                gci.RemoveEffect(light_bleed);
                ActionQueue.current.Add(new EmptyAction(waitNextSeconds: 0.5)
                .SetBeginFunc(() => CombatLog.log(gci.name + "'s light bleeding turn into heavy bleeding!", RenderHandler.ColorPalette.VeryLightGray)));
                gci.AppliedCombatEffect(DirectoryMaster.CombatAbilityEffect("bleed_heavy"));
            }
        }
    }
}
