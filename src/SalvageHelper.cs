/*
 * Marks items as salvageable and tools as salvagers through string-keyed tags on GameItem, and
 * performs the salvage when a tool targets an item. InitSalvagableItem stores on the target
 * whether it is destroyed outright and which item id replaces it. InitSalvageTool hooks CanSalvage
 * and TrySalvage into the tool's targeting callbacks, so a salvage only runs through those hooks
 * once both items are initialised.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class SalvageHelper
{
    public const string SALVAGABLE_ITEM_TAG = "SALVAGABLE_ITEM_TAG";
    public const string DESTROY_AFTER_SALVAGE_BOOL = "DESTROY_AFTER_SALVAGE_BOOL";
    public const string POST_SALVAGE_ITEM_ID_STRING = "POST_SALVAGE_ITEM_ID_STRING";
    public const string SALVAGE_TOOL_TAG = "SALVAGE_TOOL_TAG";
    public const string WELDING_QUALITY_INT = "WELDING_QUALITY_INT";

    public static void InitSalvagableItem(GameItem item, bool destroy_after_salvage = true, string postSalvageItemId = "")
    {
        item.EnableTag(SALVAGABLE_ITEM_TAG);
        item.EnableTag(DESTROY_AFTER_SALVAGE_BOOL);
        item.ModifyTag(DESTROY_AFTER_SALVAGE_BOOL, state =>
        {
            state.SetBool(destroy_after_salvage);
        });
        item.EnableTag(POST_SALVAGE_ITEM_ID_STRING);
        item.ModifyTag(POST_SALVAGE_ITEM_ID_STRING, state =>
        {
            state.SetString(postSalvageItemId);
        });
    }

    public static void InitSalvageTool(GameItem item, int quality)
    {
        item.EnableTag(SALVAGE_TOOL_TAG);
        // The two selection delegates are replaced outright, while the three targeting delegates
        // below are added with += so handlers already on the tool stay attached.
        item.maySelectSlotItemFunc = (_, _, _) => true;
        item.canSelectSlotItemFunc = (s, _, _) => true;
        item.mayThisTargetItemFunc += (s, t) => CanSalvage(s, t);
        item.canThisTargetItemFunc += (s, t) => CanSalvage(s, t);
        item.onThisTargetItemFunc += (s, t) => TrySalvage(s, t);
        // The quality is kept as an int tag; nothing in this class reads it back.
        item.EnableTag(WELDING_QUALITY_INT);
        item.ModifyTag(WELDING_QUALITY_INT, state => { state.SetInt(quality); });
    }

    public static bool CanSalvage(GameItem tool, GameItem target)
    {
        if (target.IsTag(SALVAGABLE_ITEM_TAG))
        {
            return true;
        }
        return false;
    }

    public static void TrySalvage(GameItem tool, GameItem target)
    {
        if (target.IsTag(SALVAGABLE_ITEM_TAG))
        {
            target.TryUnloadAll();

            if (target.GetTagReadonly(DESTROY_AFTER_SALVAGE_BOOL).GetBool())
            {
                target.Destroy();
            }
            else
            {
                // The parent inventory is read before Destroy, and the item built from the
                // post-salvage id is then offered to that inventory.
                GameInventory backup = target.parentInventory;

                target.Destroy();

                var postSalvageItemId = target.GetTagReadonly(POST_SALVAGE_ITEM_ID_STRING).GetString();

                GraphUtils.TryAcceptAll(backup, DirectoryMaster.Item(postSalvageItemId));
            }
        }
    }
}
