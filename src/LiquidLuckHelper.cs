/*
 * Defines a drinkable luck bottle item and the countdown of its effect. Drinking adds days to the
 * player's liquidLuckDaysLeft and swaps the item for an empty bottle. While days remain,
 * GetActiveLuckBonus reports a flat bonus, and OnSleep counts the days down by one per call. The
 * bottle's liquid layer is tinted with a colour mixed once from water and the rustwater
 * contaminant table, then cached in a static field.
 */
using System.Collections.Generic;

public static class LiquidLuckHelper
{
    public const string IDENTIFIER = "liquid_luck";
    public const string LIQUID_LUCK_TAG = "LIQUID_LUCK_TAG";
    public const int VALUE = 100;
    public const int LUCK_BONUS = 75;
    public const int DAYS = 3;
    private const string ATLAS = "Items/items_misc";
    private const string BOTTLE_SPRITE = "liquid_luck_bottle";
    private const string LABEL_SPRITE = "liquid_luck_label";
    private const string LIQUID_ATLAS = "Items/water_container3";
    private const string LIQUID_PREFIX = "mini";
    private const string FILL = "100";
    private const int RUSTWATER_PURITY = 9300;

    /// <summary>
    /// Cache for GetRustwaterColor; once set, the mix is not recomputed again.
    /// </summary>
    private static string rustwaterHex;

    public static GameItem CreateLiquidLuck()
    {
        GameItem item = ItemDirectory.CreateEmptyItem(null).SetSpriteAndShape(ATLAS, BOTTLE_SPRITE);
        item.name = LocHelper.GetLocalizedItem("item_liquid_luck_name");
        item.flavorText = LocHelper.GetLocalizedItem("item_liquid_luck_flavor");
        item.unitValue = VALUE;
        item.EnableManufacturer("georgio");
        item.EnableTag(LIQUID_LUCK_TAG);
        item.SetGameItemType("WATER_RATION");

        // Layers are built in this order: a liquid sprite chosen by the colour's base and tinted
        // with that colour, a highlight, then the label.
        item.getItemSpriteModifierForItemFunc = (GameItem _) =>
        {
            string liquidHex = GetRustwaterColor();

            return new()
            {
                new ItemSpriteModifier(RenderHandler.LoadFromAtlas(LIQUID_ATLAS, LIQUID_PREFIX + "_" + Liquid.GetColorBase(liquidHex) + "_" + FILL), UnityEngine.Vector2.zero, 0, false, 0, false, MetaHelper.HexToColor(liquidHex)),
                new ItemSpriteModifier(RenderHandler.LoadFromAtlas(LIQUID_ATLAS, LIQUID_PREFIX + "_hl_" + FILL), UnityEngine.Vector2.zero),
                new ItemSpriteModifier(RenderHandler.LoadFromAtlas(ATLAS, LABEL_SPRITE), UnityEngine.Vector2.zero),
            };
        };

        item.mayActivateSlotItemFunc = (GameItem curItem, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(curItem);
        item.canActivateSlotItemFunc = (GameItem curItem, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(curItem);
        item.onActivateSlotItemFunc = (GameItem curItem, GameInventory curInv, SlotMarker _) =>
        {
            Drink(curItem, curInv);
        };

        AudioHelper.InitPlasticBottle(item);
        return item;
    }

    /// <summary>
    /// Does nothing unless the item is owned, the inventory exists and health data is available, so
    /// no days are added unless the bottle is also removed.
    /// </summary>
    private static void Drink(GameItem item, GameInventory inventory)
    {
        if (!GeneralHelper.IsItemOwned(item) || inventory == null)
        {
            return;
        }

        if (PlayerStore.Instance?.healthData == null)
        {
            return;
        }

        PlayerStore.Instance.healthData.liquidLuckDaysLeft += DAYS;
        AudioManager.Instance.Play3("drink");
        // The shape is cloned before Expel so the empty bottle can be offered the slot that the
        // full one occupied.
        GridShape shape = item.modifiedShape.Clone();
        inventory.Expel(item);
        GameItem emptyBottle = DirectoryMaster.Item("mini_bottle", true);

        // If that slot accepts nothing, the empty bottle goes through GraphUtils.EmporiumTryAdd
        // instead.
        if (inventory.TryInventorySlot(emptyBottle, shape).TryAcceptOnce() <= 0)
        {
            GraphUtils.EmporiumTryAdd(inventory, emptyBottle);
        }

        emptyBottle.Validate();
    }

    /// <summary>
    /// The bonus is flat: drinking again extends the days but does not raise the amount.
    /// </summary>
    public static int GetActiveLuckBonus(HealthData healthData)
    {
        if (healthData == null || healthData.liquidLuckDaysLeft <= 0)
        {
            return 0;
        }

        return LUCK_BONUS;
    }

    /// <summary>
    /// Called once per sleep, it removes one day; the night log entry is written only on the sleep
    /// that brings the count to exactly zero.
    /// </summary>
    public static void OnSleep(HealthData healthData)
    {
        if (healthData.liquidLuckDaysLeft <= 0)
        {
            return;
        }

        healthData.liquidLuckDaysLeft--;

        if (healthData.liquidLuckDaysLeft == 0)
        {
            PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_liquid_luck_wears_off"), "cc7755");
        }
    }

    /// <summary>
    /// Weighted average of water and the Rustwater contaminants, weighted by their contributions.
    /// </summary>
    public static string GetRustwaterColor()
    {
        if (rustwaterHex != null)
        {
            return rustwaterHex;
        }
        float r = 0f;
        float g = 0f;
        float b = 0f;
        float total = 0f;

        void Mix(Liquid liquid, float share)
        {
            if (liquid == null || share <= 0f)
            {
                return;
            }

            if (!UnityEngine.ColorUtility.TryParseHtmlString("#" + liquid.color, out UnityEngine.Color color))
            {
                return;
            }

            // Each contribution is weighted by its share times its colour multiplier, with
            // multipliers below 1 raised to 1. Example: a contaminant with distribution 0.5 gets a
            // share of 0.07 × 0.5 = 0.035 and, with a multiplier of 3, a weight of 0.105.
            float weight = share * UnityEngine.Mathf.Max(1, liquid.colorMultiplier);

            r += color.r * weight;
            g += color.g * weight;
            b += color.b * weight;
            total += weight;
        }

        const float waterShare = 0.93f;
        Liquid water = Liquid.GetLiquidFromId("water");

        Mix(water, waterShare);

        // The contaminants split the remaining 7% in proportion to their distribution values.
        // Entries with no matching liquid or an unparsable colour are skipped, and dividing by
        // total keeps the skipped ones from darkening the result.
        foreach (KeyValuePair<string, float> contaminant in WaterPremadeHelper.rustWaterContaminantDistribution)
        {
            Liquid liquid = Liquid.Liquids.Find((Liquid l) => l.currentPart == contaminant.Key);

            Mix(liquid, (1f - waterShare) * contaminant.Value);
        }

        // When nothing was mixed, the result falls back to a fixed hex, which is cached like any
        // other result.
        rustwaterHex = total > 0f ? MetaHelper.ColorToHex(new UnityEngine.Color(r / total, g / total, b / total)) : "000000";
        return rustwaterHex;
    }
}
