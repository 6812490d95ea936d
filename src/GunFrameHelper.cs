public class GunFrameHelper
{
    // Tags marking a gun frame, its target gun id (string) and its print quality (int)
    public const string GUN_FRAME_TAG = "GUN_FRAME_TAG";
    public const string GUN_FRAME_GUN_ID_STRING = "GUN_FRAME_GUN_ID_STRING";
    public const string GUN_FRAME_PRINT_QUALITY_INT = "GUN_FRAME_PRINT_QUALITY_INT";
    public const int GUN_PARTS_TO_FINISH = 1; // gun parts to finish printing a gun

    // Initializes a gun frame tagged to a gun id
    public static void InitFrame(GameItem frame, string gunId, int contrabandLevel)
    {
        // The frame starts in New condition. Without SetPrintQuality, Finish copies the frame's
        // condition onto the gun.
        frame.EnableTag(GUN_FRAME_TAG);
        frame.ModifyTag(GUN_FRAME_GUN_ID_STRING, state =>
        {
            state.Enable().SetString(gunId);
        });
        frame.shortDescription = LocHelper.GetLocalizedOrDefault("Item", "item_gun_frame_desc", "An incomplete gun frame, add a gun part on it to finish it.");
        ContrabandHelper.InitContrabandItem(frame, contrabandLevel);
        AudioHelper.InitSolidMetal(frame);
        frame.AddItemFeature(ItemFeatureList.EquipementConditionFeature(ItemFeatureList.EquipmentCondition.New));
    }

    // Optional quality bonus baked into the frame, multiplied in when finished
    public static void SetPrintQuality(GameItem frame, int quality)
    {
        frame.ModifyTag(GUN_FRAME_PRINT_QUALITY_INT, state =>
        {
            state.Enable().SetInt(quality);
        });
    }

    // True when part validly finishes this frame (both owned)
    public static bool CanFinish(GameItem frame, GameItem part)
    {
        if (frame == null || part == null) return false;
        if (!frame.IsTag(GUN_FRAME_TAG) || !part.IsID("gun_part")) return false;
        // The finished gun goes into the frame's inventory, so a frame outside any inventory
        // cannot finish.
        if (frame.parentInventory == null) return false;
        return GeneralHelper.IsItemOwned(frame, part);
    }

    public static void Finish(GameItem frame, GameItem part)
    {
        if (!CanFinish(frame, part)) return;
        // Captured before the frame is destroyed, since the gun is added here afterwards.
        GameInventory inventory = frame.parentInventory;
        string gunId = frame.GetTagReadonly(GUN_FRAME_GUN_ID_STRING).GetString();
        GameItem gun = DirectoryMaster.Item(gunId, true);
        // An unknown gun id aborts before anything is consumed.
        if (gun == null)
        {
            UnityEngine.Debug.LogError($"GunFrameHelper.Finish: no gun registered under '{gunId}'");
            return;
        }

        // printed guns spawn with a fixed baseline before the quality multiplier applies
        if (frame.IsTag(GUN_FRAME_PRINT_QUALITY_INT))
        {
            GunHelper.SetEquipmentCondition(gun, ItemFeatureList.EquipmentCondition.New);
            GunHelper.MultiplyBaseStat(gun, frame.GetTagReadonly(GUN_FRAME_PRINT_QUALITY_INT).GetInt());
        }
        else GunHelper.SetEquipmentCondition(gun, GetCondition(frame));

        // The frame and part are removed before the gun is added into the same inventory.
        part.Destroy();
        frame.Destroy();
        GraphUtils.EmporiumTryAdd(inventory, gun);
        EmporiumAudioPlayer.Instance.ratchet.Play();
    }

    // find the category's realCondition and map its identifier back to the enum
    public static ItemFeatureList.EquipmentCondition GetCondition(GameItem item)
    {
        var feature = item.FindItemFeatureByCategory("CATEGORY_EQUIPMENT_CONDITION");
        switch (feature?.realCondition?.identifier)
        {
            case "equipment_condition_new": return ItemFeatureList.EquipmentCondition.New;
            case "equipment_condition_excellent": return ItemFeatureList.EquipmentCondition.Excellent;
            case "equipment_condition_fair": return ItemFeatureList.EquipmentCondition.Fair;
            case "equipment_condition_poor": return ItemFeatureList.EquipmentCondition.Poor;
            // A missing feature or an unrecognised identifier maps to Good.
            default: return ItemFeatureList.EquipmentCondition.Good;
        }
    }
}
