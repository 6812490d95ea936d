/// <summary>
/// Static helpers that tag a GameItem with shabby or second-hand features from ItemFeatureList, and
/// mark predefined features as discovered when the item is checked with a flashlight. Presence
/// means FindItemFeatureByCategory found a feature with that category. SetSecondHand checks before
/// adding, so it adds at most one second-hand feature, while SetShabby adds without checking. Each
/// flashlight handler discovers the feature it finds, which also refreshes the notebook UI, and
/// does nothing when there is none.
/// </summary>
public class ItemFeatureHelper
{
    public static GameItem SetShabby(GameItem gameItem)
    {
        gameItem.AddItemFeature(ItemFeatureList.ShabbyFeature());
        return gameItem;
    }

    public static bool IsShabby(GameItem gameItem)
    {
        return gameItem.FindItemFeatureByCategory("CATEGORY_SHABBY") != null;
    }

    public static GameItem SetSecondHand(GameItem gameItem)
    {
        if (!IsSecondHand(gameItem))
        {
            gameItem.AddItemFeature(ItemFeatureList.SecondHandFeature());
        }
        return gameItem;
    }

    public static bool IsSecondHand(GameItem gameItem)
    {
        return gameItem.FindItemFeatureByCategory("CATEGORY_SECOND_HAND") != null;
    }

    public static void HandleFactoryNewCheckFlashlight(GameItem targetGameItem)
    {
        ItemFeature predefinedFeature = targetGameItem.FindItemFeatureByCategory("CATEGORY_OPEN_BOX");
        if (predefinedFeature != null)
        {
            predefinedFeature.DiscoverFeature();
        }
    }
    public static void HandleRustCheckFlashlight(GameItem targetGameItem)
    {
        ItemFeature predefinedFeature = targetGameItem.FindItemFeatureByCategory("CATEGORY_RUSTED");
        if (predefinedFeature != null)
        {
            predefinedFeature.DiscoverFeature();
        }
    }

    public static void HandleCannedCheckFlashlight(GameItem targetGameItem)
    {
        ItemFeature predefinedFeature = targetGameItem.FindItemFeatureByCategory("canned");
        if (predefinedFeature != null)
        {
            predefinedFeature.DiscoverFeature();
        }
    }
}
