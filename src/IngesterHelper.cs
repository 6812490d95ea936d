/*
 * Tracks liquids dosed into tagged ingester items. Each liquid's amount, in microliters, sits in
 * an integer tag named by the liquid's currentPart, alongside a companion active-flag tag. Inject
 * raises the amount and fires the liquid's enter hook on the first dose. TickIngester lowers each
 * amount by the liquid's daily rate and fires the leave hook once the amount reaches zero.
 */
using UnityEngine;

public class IngesterHelper
{
    public const string INGESTER_TAG = "INGESTER";
    public const string INGESTER_ACTIVE_SUFFIX = "_INGESTER_ACTIVE";
    public static void InitIngester(GameItem item)
    {
        item.EnableTag(INGESTER_TAG);
    }

    /// <summary>Injects `amountUL` microliters of a named liquid into an ingester item.</summary>
    public static void Inject(GameItem animal, string liquidID, int amountUL)
    {
        // Unknown liquid IDs are ignored, and nothing is written.
        Liquid liquid = Liquid.GetLiquidFromId(liquidID);
        if (liquid == null)
        {
            return;
        }
        int previous = animal.GetTagReadonly(liquid.currentPart).GetInt();
        animal.ModifyTag(liquid.currentPart, state => state.Enable().SetInt(previous + amountUL));
        // The active flag and enter hook fire only when the liquid goes from none to some, so
        // repeated doses do not trigger them again.
        if (previous <= 0)
        {
            animal.EnableTag(liquid.currentPart + INGESTER_ACTIVE_SUFFIX);
            liquid.OnEnterSystem?.Invoke(animal);
        }
    }

    /// <summary>Metabolizes all ingestible liquids by each liquid's daily rate. Should be called once per day.</summary>
    public static void TickIngester(GameItem item)
    {
        if (!item.IsTag(INGESTER_TAG))
        {
            return;
        }
        foreach (Liquid liquid in Liquid.IngestableLiquids)
        {
            int concentration = item.GetTagReadonly(liquid.currentPart).GetInt();
            if (concentration <= 0)
            {
                continue;
            }
            // Holds the amount left after one day: 300 ul at 100 ul/day leaves 200, while 80 ul
            // leaves 0 rather than a negative value.
            int deduction = Mathf.Max(0, concentration - liquid.metabolismRatePerDay);
            item.ModifyTag(liquid.currentPart, state => state.SetInt(deduction));
            // Liquids already at zero were skipped above, so the flag clear and leave hook happen
            // on the tick that empties the liquid.
            if (deduction <= 0)
            {
                item.DisableTag(liquid.currentPart + INGESTER_ACTIVE_SUFFIX);
                liquid.OnLeftSystem?.Invoke(item);
            }
        }
    }

    public static void CreateIngesterTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.IsTag(INGESTER_TAG))
        {
            return;
        }
        foreach (Liquid liquid in Liquid.IngestableLiquids)
        {
            int concentration = item.GetTagReadonly(liquid.currentPart).GetInt();
            if (concentration <= 0)
            {
                continue;
            }
            builder.AddLine(LocHelper.GetLocalizedMechanicOrDefault(
                    "mech_ingester_concentration",
                    "{0}: {1} ul (-{2} ul/day)",
                    liquid.displayName, concentration, liquid.metabolismRatePerDay),
                true, RenderHandler.ColorPalette.LightCyan);
        }
    }
}
