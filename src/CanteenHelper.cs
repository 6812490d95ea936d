/*
 * Tracks a liquid store on a canteen item through integer tags for current and maximum units, plus
 * a sip flag that a slot toggle inverts. FillCanteen tops the store up from an editable item's
 * add_thirst value, clamped to the maximum. CheckCanteen finds a canteen among a character's
 * children; if its sip flag is on, SipFromCanteen moves up to 30 units from the store into the
 * character's currentThirst. The tooltip shows the fill level and whether the crew will drink from
 * the canteen.
 */
using UnityEngine;
using System;


public class CanteenHelper
{
    // Ein Kanister hält 2000 Einheiten
    public const int CANTEEN_CAPACITY = 2000;

    // Maximale Hydration, die pro Schluck genommen wird (kann angepasst werden)
    public const int CANTEEN_MAX_HYDRATION_PER_SIP = 30;

    // Tag für identifizierbare Kanistern
    public const string CANTEEN_TAG = "canteen";

    // Tags für Kapazitäts-Tracking
    public const string CANTEEN_MAX_TAG = "max_storage";
    public const string CANTEEN_CURRENT_TAG = "current_storage";
    public const string CANTEEN_IS_SIP_BOOL_TAG = "is_canteen_sip";

    [Obsolete("CanteenHelper is not Deprecated. Used LiquidContainerHelper instead")]
    public static void InitCanteenItem(GameItem item, int capacity = CANTEEN_CAPACITY)
    {
        item.EnableTag(CANTEEN_TAG, false);
        // The canteen starts full: current storage is set to the same capacity as the maximum, and
        // drinking is enabled.
        item.ModifyTag(CANTEEN_MAX_TAG, (state) => state.Enable().SetInt(capacity), false);
        item.ModifyTag(CANTEEN_CURRENT_TAG, (state) => state.Enable().SetInt(capacity), false);
        item.ModifyTag(CANTEEN_IS_SIP_BOOL_TAG, (state) => state.Enable().SetBool(true), false);

        // Values for the slot item 
        item.mayToggleSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => { return true; };
        item.canToggleSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => { return true; };

        item.onToggleSlotItemFunc = (GameItem d, GameInventory inventory, SlotMarker _) =>
        {
            // The new value is the negation of the stored flag, so each toggle switches between
            // drinking and not drinking.
            bool currentState = !d.GetTagReadonly(CANTEEN_IS_SIP_BOOL_TAG).GetBool();
            d.ModifyTag(CANTEEN_IS_SIP_BOOL_TAG, (state) => state.Enable().SetBool(currentState), false);


        };
    }

    [Obsolete("CanteenHelper is not Deprecated. Used LiquidContainerHelper instead")]
    public static void FillCanteen(GameItem canteenItem, GameItem sourceItem)
    {
        // Only a source tagged editable_item with a positive add_thirst counts. The source itself
        // is not changed here.
        if (canteenItem.IsTag(CANTEEN_TAG) && sourceItem.IsTag("editable_item") && sourceItem.GetTagReadonly("add_thirst").GetInt() > 0)
        {
            int water = sourceItem.GetTagReadonly("add_thirst").GetInt();
            int current_storage = canteenItem.GetTagReadonly(CANTEEN_CURRENT_TAG).GetInt();
            int max_storage = canteenItem.GetTagReadonly(CANTEEN_MAX_TAG).GetInt();
            // Adds the source's amount and clamps at the maximum. With 1990 of 2000 stored, a
            // source of 30 leaves the canteen at 2000.
            if (water + current_storage <= max_storage)
            {
                canteenItem.ModifyTag(CANTEEN_CURRENT_TAG, (state) => state.SetInt(water + current_storage), false);
            }
            else
            {
                canteenItem.ModifyTag(CANTEEN_CURRENT_TAG, (state) => state.SetInt(max_storage), false);
            }
        }
    }

    [Obsolete("CanteenHelper is not Deprecated. Used LiquidContainerHelper instead")]
    public static void CheckCanteen(GameCharacterItem GCI)
    {
        // The match is on the item identifier being equal to the string "canteen", not on the
        // canteen tag.
        var canteenItem = GraphUtils.FindChildType<GameItem>(GCI, (item) => item.identifier == CANTEEN_TAG, null);

        if (canteenItem != null)
        {
            if (canteenItem.GetTagReadonly(CANTEEN_IS_SIP_BOOL_TAG).GetBool())
            {
                SipFromCanteen(canteenItem, GCI);
            }
        }
    }

    [Obsolete("CanteenHelper is not Deprecated. Used LiquidContainerHelper instead")]
    public static void SipFromCanteen(GameItem item, GameCharacterItem GCI)
    {

        // Ziel: So viel Hydration wie möglich (max CANTEEN_MAX_HYDRATION_PER_SIP, aber nicht mehr als der Kanister hat)
        int missingHydration = GCI.maxThirst - GCI.currentThirst;
        // The sip is the smallest of the character's missing thirst, the per-sip cap and the
        // stored amount. Max 100, current 60 and 12 stored give min(40, 30, 12) = 12, which leaves
        // 0 stored and thirst at 72.
        if (missingHydration > CANTEEN_MAX_HYDRATION_PER_SIP)
            missingHydration = CANTEEN_MAX_HYDRATION_PER_SIP;

        int current_storage = item.GetTagReadonly(CANTEEN_CURRENT_TAG).GetInt();

        if (current_storage < missingHydration)
            missingHydration = current_storage;

        // Vom Kanister abziehen
        item.ModifyTag(CANTEEN_CURRENT_TAG, (state) => state.SetInt(current_storage - missingHydration), false);

        // Hydration dem Spieler geben
        GCI.currentThirst = GCI.currentThirst + missingHydration;

    }

    [Obsolete("CanteenHelper is not Deprecated. Used LiquidContainerHelper instead")]
    public static void CreateCanteenTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(CANTEEN_TAG))
        {
            int current_storage = item.GetTagReadonly(CANTEEN_CURRENT_TAG).GetInt();
            int max_storage = item.GetTagReadonly(CANTEEN_MAX_TAG).GetInt();
            builder.AddLine(" ", true);
            // The bar fills by the ratio of current to maximum storage, computed in float so the
            // result is not truncated to 0 or 1.
            builder.AddProgressBar((float)current_storage / (float)max_storage, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan, null, " ", true, false);
            builder.AddLine("(" + current_storage + "/" + ((float)max_storage) + ")", true, RenderHandler.ColorPalette.LightCyan);
            bool crewWillNotDrink = !item.GetTagReadonly(CANTEEN_IS_SIP_BOOL_TAG).GetBool();
            RenderHandler.ColorPalette sipInfoColor = RenderHandler.ColorPalette.LightCyan;
            string sipInfo = "The crew will drink from this canteen";
            if (crewWillNotDrink)
            {
                sipInfo = "The crew will not drink from this canteen";
                sipInfoColor = RenderHandler.ColorPalette.Red;
            }
            builder.AddLine(" ", true);
            builder.AddLine(sipInfo, true, sipInfoColor);
            builder.AddLine(" ", true);
        }
    }
}
