using System;

public class LabelerHelper
{
    public const string LABELER_TAG = "LABELER_TAG";

    public static void InitLabelerItem(GameItem gameItem)
    {
        gameItem.EnableTag(LABELER_TAG, false);
    }

    // Fires for any item, Labeled or not, being clicked in the Labeler slot.
    public static void OnTargetItem(GameItem targetItem)
    {
        // Opens the UI for every target, whether or not it has labels yet.
        LabelerUIManager.Instance.OpenUI(targetItem);
    }

    public static void CreateLabeledItemTooltip(RichTextBuilder builder, GameItem item)
    {
        foreach (ItemFeature itemFeature in item.itemFeatures)
        {
            // Stop at the water purity feature for items with zero liquid
            if (item.IsTag("LIQUID_CONTAINER_TAG") && WaterHelper.IsEmpty(item) && itemFeature.category.Equals("CATEGORY_WATER_PURITY"))
            {
                // Break, not continue: every feature listed after water purity is hidden too, so
                // feature order matters.
                break;
            }

            if (itemFeature.IsExposed())
            {
                HandleLine(builder, itemFeature);
            }
            else if (itemFeature.GetPublicHidden() == false) // Expose event hasn't been triggered yet, but item might be exposed via refining, personal labeling or other means
            {
                HandleLine(builder, itemFeature);
            }
        }
    }

    public static void HandleLine(RichTextBuilder builder, ItemFeature itemFeature)
    {
        // Undiscovered features stay white. Discovered ones turn green when they match and red
        // when they do not.
        RenderHandler.ColorPalette vtColor = RenderHandler.ColorPalette.White;
        if (itemFeature.IsFeatureDiscovered())
        {
            // If we're tracking a feature, but the feature value is not what we expect, color it red
            if (!itemFeature.IsFeatureMatch())
            {
                vtColor = RenderHandler.ColorPalette.LightRed;
            }
            else
            {
                vtColor = RenderHandler.ColorPalette.LightGreen;
            }
        }

        // Only the prefix takes the colour. The value line after it keeps the default colour.
        builder.Add(LocHelper.GetLocalizedMechanic("mech_label_tooltip_prefix") + " ", vtColor);
        builder.AddLine(itemFeature.GetBaseCurrentDisplay(), true);
    }

    /// <summary>
    /// category must be non-null, since Equals is called on it. IsEditableLabelFeature checks for
    /// null before calling here.
    /// </summary>
    public static bool CanEditLabel(ItemFeature itemFeature)
    {
        // Disable editing labels for ingots since it's not a clear cut labels
        if (itemFeature.category.Equals("CATEGORY_INGOT_PURITY"))
        {
            return false;
        }

        // Disable editing labels for equipment condition since the exact condition observed cannot be tracked.
        if (itemFeature.category.Equals("CATEGORY_EQUIPMENT_CONDITION"))
        {
            return false;
        }

        // Wine quality cannot be labelled either.
        if (itemFeature.category.Equals("CATEGORY_WINE_QUALITY"))
        {
            return false;
        }

        return true;
    }

    // Is this feature something the Labeler UI will let the player edit?
    // Only labelled features whose category is part of ItemConditionList.
    public static bool IsEditableLabelFeature(ItemFeature itemFeature)
    {
        if (itemFeature.featureType != ItemFeature.FeatureType.Normale) return false;
        // Must come before ContainsKey, which throws on a null key.
        if (itemFeature.category == null) return false;
        if (!ItemConditionList.conditionLookup.ContainsKey(itemFeature.category)) return false;
        return LabelerHelper.CanEditLabel(itemFeature);
    }

    // Count the features the Labeler UI would list as editable on this item.
    public static int GetEditableLabelCount(GameItem item)
    {
        int count = 0;
        foreach (ItemFeature itemFeature in item.itemFeatures)
        {
            if (IsEditableLabelFeature(itemFeature)) count++;
        }
        return count;
    }
}
