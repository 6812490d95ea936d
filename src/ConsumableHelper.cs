// Helper methods to initialize basic consumable items.
public class ConsumableHelper
{
    /// <summary>
    /// Tag keys under which the Init methods store an item's strength. Alcohol and nicotine values
    /// are read back when the item is used, while the narcotic item is handed to HealthData whole.
    /// </summary>
    public const string NARCOTIC_VALUE = "NARCOTIC_VALUE";
    public const string ALCOHOL_VALUE = "ALCOHOL_VALUE";
    public const string NICOTINE_VALUE = "NICOTINE_VALUE";

    // Initializes a narcotic item with given strength.
    public static void InitNarcotic(GameItem gameItem, int level)
    {
        // Every Init method here installs the same three hooks. The can- and may-activate checks
        // both require the item to be owned and the matching HealthData rule to allow use. The
        // activate action applies the effect and then destroys the item.
        gameItem.canActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseNarcotic();
        };

        gameItem.mayActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseNarcotic();
        };

        gameItem.ModifyTag(NARCOTIC_VALUE, (state) =>
        {
            state.Enable().SetInt(level);
        });

        // Receives the item itself, not the level, so the NARCOTIC_VALUE set above is not passed
        // as a separate argument.
        gameItem.onActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            PlayerStore.Instance.healthData.ConsumeNarcotic(item);
            item.Destroy();
        };
    }

    // Initializes a narcotic relief item.
    public static void InitNarcoticRelief(GameItem gameItem, int cover)
    {
        // Relief uses the narcotic permission check, so it can be used only when narcotics can.
        gameItem.canActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseNarcotic();
        };

        gameItem.mayActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseNarcotic();
        };

        gameItem.onActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            // cover is captured by the closure when the item is set up and is not stored in any
            // tag, so it cannot be read from the item's tags later.
            PlayerStore.Instance.healthData.ConsumeNarcoticRelief(item, cover);
            item.Destroy();
        };
    }

    // Initializes an alcohol item with a given level.
    public static void InitAlcohol(GameItem gameItem, int level)
    {
        gameItem.canActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseAlcohol();
        };

        gameItem.mayActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseAlcohol();
        };

        gameItem.ModifyTag(ALCOHOL_VALUE, (state) =>
        {
            state.Enable().SetInt(level);
        });

        gameItem.onActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            // The level is read from the tag at use time, not from the level parameter, so a
            // change to ALCOHOL_VALUE after setup changes the dose applied.
            PlayerStore.Instance.healthData.ConsumeAlcohol(item.GetTagReadonly(ALCOHOL_VALUE).GetInt());
            item.Destroy();
        };
    }

    // Initializes a nicotine item.
    public static void InitNicotine(GameItem gameItem, int level)
    {
        gameItem.canActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseNicotine();
        };

        gameItem.mayActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseNicotine();
        };

        gameItem.ModifyTag(NICOTINE_VALUE, (state) =>
        {
            state.Enable().SetInt(level);
        });

        gameItem.onActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            // Like alcohol, the dose comes from the tag when the item is used.
            PlayerStore.Instance.healthData.ConsumeNicotine(item.GetTagReadonly(NICOTINE_VALUE).GetInt());
            item.Destroy();
        };
    }

    // Initializes a synaprest item.
    public static void InitSynaprest(GameItem gameItem)
    {
        // Synaprest takes no level and stores no tag.
        gameItem.canActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseSynaprest();
        };

        gameItem.mayActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseSynaprest();
        };

        gameItem.onActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            // Removes one random addiction instead of applying a dose.
            PlayerStore.Instance.healthData.RemoveOneRandomAddiction();
            item.Destroy();
        };
    }

    // Initializes an immunivax item.
    public static void InitImmunivax(GameItem gameItem)
    {
        gameItem.canActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseImmunivax();
        };

        gameItem.mayActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            return GeneralHelper.IsItemOwned(item) && HealthData.CanUseImmunivax();
        };

        gameItem.onActivateSlotItemFunc = (GameItem item, GameInventory gameInventory, SlotMarker slotMarker) =>
        {
            // Like the narcotic, the whole item is passed to HealthData rather than a number.
            PlayerStore.Instance.healthData.ConsumeImmunivax(item);
            item.Destroy();
        };
    }
}
