/// <summary>
/// TakingHit applies damage through the ship manager's DamageHullVerbose and reads items 1, 2 and 4
/// of the returned tuple: whether all hull is lost, the resulting integrity, and the damage left
/// after armor. It pushes a red message when damage got through armor and a green one when it did
/// not. A second message then reports escape or destruction, and the method returns true only when
/// the hull is lost.
/// </summary>
public class SpaceBattleHelper
{
    public static bool TakingHit(int damage)
    {
        var dmg = GameMaster.current.shipManager.DamageHullVerbose(damage);
        bool losingAllHull = dmg.Item1;
        int endValue = dmg.Item2;
        int damageAppliedAfterArmor = dmg.Item4;
        if (damageAppliedAfterArmor > 0)
        {
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100)
                .Add($"Your ship was hit and took {damageAppliedAfterArmor} damage!. It now have a integrity of {endValue}.", RenderHandler.ColorPalette.LightRed));
        }
        else
        {
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100)
                .Add($"Your ship was hit but thanks to its armor, it wasn't damaged at all. It still have a integrity of {endValue}.", RenderHandler.ColorPalette.LightGreen));
        }
        if (!losingAllHull)
        {
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100)
                .Add("Your ship escapes! You may now select another destionation from the Navigation System.", RenderHandler.ColorPalette.LightGreen));
            return false;
        }
        else
        {
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100)
                .Add("Your ship has taken critical amount of damage. Your ship is destroyed!", RenderHandler.ColorPalette.LightRed));
             return true;
        }
    }
}
