/*
 * Tracks the purity of water in liquid containers through one item feature that holds two values:
 * a presumed, labelled purity in customIntValue1 and the actual purity read from WaterHelper.
 * Pours, liquid changes, labelling and tests all pass through the feature helpers here, which
 * refresh the public and actual display strings, the fake and real conditions, the unit price and
 * the container sprite. Purity is an integer in hundredths of a percent, mapped to one of six
 * tiers by parallel arrays ordered from purest to least pure. When the feature is exposed, the
 * label is overwritten with the actual purity. Strip tests and flashlight checks discover or
 * expose the feature, and client dialogues react when the label and the actual purity differ.
 */
using System;
using UnityEngine;

public class WaterFeatureHelper
{
    /// <summary>
    /// Every member is static, so an instance carries no state.
    /// </summary>
    public WaterFeatureHelper()
    {
    }

    /// <summary>
    /// These tier indexes are positions in every parallel array below (display names, value ranges,
    /// prices, purities), ordered from purest at 0 to least pure at 5, and they also serve as the
    /// label dropdown values.
    /// </summary>
    public const int PURE_WATER_INDEX = 0;
    public const int HIGH_QUALITY_WATER_INDEX = 1;
    public const int BASE_WATER_INDEX = 2;
    public const int GHOST_WATER_INDEX = 3;
    public const int RUST_WATER_INDEX = 4;
    public const int GUTTERFLOW_WATER_INDEX = 5;
    /// <summary>
    /// Static non-const fields are initialized in textual order, so these names must stay declared
    /// above WATER_DISPLAY, which copies them.
    /// </summary>
    public static String PURE_WATER_DISPLAY = LocHelper.GetLocalizedMechanic("mech_condition_pure_water");
    public static String HIGH_QUALITY_WATER_DISPLAY = LocHelper.GetLocalizedMechanic("mech_condition_high_quality_water");
    public static String BASE_WATER_DISPLAY = LocHelper.GetLocalizedMechanic("mech_condition_basewater");
    public static String GHOSTWATER_DISPLAY = LocHelper.GetLocalizedMechanic("mech_condition_ghostwater");
    public static String RUST_WATER_DISPLAY = LocHelper.GetLocalizedMechanic("mech_condition_rustwater");
    public static String GUTTERFLOW_WATER_DISPLAY = LocHelper.GetLocalizedMechanic("mech_condition_gutterflow");
    /// <summary>
    /// Holds the display strings as they were when the class was initialized; the tier comparisons
    /// in the dialogue code match against these entries.
    /// </summary>
    public static string[] WATER_DISPLAY = new String[]
    {
            PURE_WATER_DISPLAY,
            HIGH_QUALITY_WATER_DISPLAY,
            BASE_WATER_DISPLAY,
            GHOSTWATER_DISPLAY,
            RUST_WATER_DISPLAY,
            GUTTERFLOW_WATER_DISPLAY
    };
    /// <summary>
    /// Looked up by tier index in GetWaterDisplayName(int), in the same order as WATER_DISPLAY.
    /// </summary>
    public static readonly LocalizedLines WATER_DISPLAY_LOCALIZED = LocalizedLines.Mechanic("mech_condition_pure_water", "mech_condition_high_quality_water", "mech_condition_basewater", "mech_condition_ghostwater", "mech_condition_rustwater", "mech_condition_gutterflow");

    /// <summary>
    /// This array can be declared above the values it lists because those values are consts, which
    /// are compile-time values that do not depend on initialization order.
    /// </summary>
    public static readonly string[] WATER_VALUE_DISPLAY = new String[]
    {
            PURE_WATER_VALUE_DISPLAY,
            HIGH_QUALITY_WATER_VALUE_DISPLAY,
            BASE_WATER_VALUE_DISPLAY,
            GHOST_WATER_VALUE_DISPLAY,
            RUST_WATER_VALUE_DISPLAY,
            GUTTERFLOW_WATER_VALUE_DISPLAY
    };
    public const string PURE_WATER_VALUE_DISPLAY = "99.9%+";
    public const string HIGH_QUALITY_WATER_VALUE_DISPLAY = "99%-99.9%";
    public const string BASE_WATER_VALUE_DISPLAY = "98%-99%";
    public const string GHOST_WATER_VALUE_DISPLAY = "96%-98%";
    public const string RUST_WATER_VALUE_DISPLAY = "90%-96%";
    public const string GUTTERFLOW_WATER_VALUE_DISPLAY = "90%-";

    /// <summary>
    /// These are per-tier prices in tier order, but the price helpers below read only
    /// BASE_WATER_PRICE_PER_LITER.
    /// </summary>
    public static readonly int[] WATER_PRICES = new int[]
    {
            PURE_WATER_PRICE_PER_LITER,
            HIGH_QUALITY_WATER_PRICE_PER_LITER,
            BASE_WATER_PRICE_PER_LITER,
            GHOST_WATER_PRICE_PER_LITER,
            RUST_WATER_PRICE_PER_LITER,
            GUTTERFLOW_WATER_PRICE_PER_LITER
    };
    public const int PURE_WATER_PRICE_PER_LITER = 200;
    public const int HIGH_QUALITY_WATER_PRICE_PER_LITER = 100;
    public const int BASE_WATER_PRICE_PER_LITER = 40;
    public const int GHOST_WATER_PRICE_PER_LITER = 27;
    public const int RUST_WATER_PRICE_PER_LITER = 20;
    public const int GUTTERFLOW_WATER_PRICE_PER_LITER = 10;

    /// <summary>
    /// Each entry is the lowest purity that still counts as its tier, in hundredths of a percent
    /// (9990 is 99.90%). The lookups take the first entry the purity reaches, so the values must
    /// stay in descending order.
    /// </summary>
    public static readonly int[] WATER_PURITIES = new int[]
    {
            PURE_WATER_PURITY,
            HIGH_QUALITY_WATER_PURITY,
            BASE_WATER_PURITY,
            GHOST_WATER_PURITY,
            RUST_WATER_PURITY,
            GUTTERFLOW_WATER_PURITY
    };
    public const int PURE_WATER_PURITY = 9990;
    public const int HIGH_QUALITY_WATER_PURITY = 9900;
    public const int BASE_WATER_PURITY = 9800;
    public const int GHOST_WATER_PURITY = 9600;
    public const int RUST_WATER_PURITY = 9000;
    /// <summary>
    /// Anything below 3500 matches no tier. GetPurityArrayIndex still maps it to index 5,
    /// GetWaterDisplayName returns the unknown-water name, and GetWaterIndex returns -1.
    /// </summary>
    public const int GUTTERFLOW_WATER_PURITY = 3500;
    /// <summary>
    /// Used as both the identifier and the category of the inconclusive-result feature, so ID
    /// lookups and removals find it.
    /// </summary>
    public const string WATER_PURITY_INCONCLUSIVE = "WATER_PURITY_INCONCLUSIVE";

    public static void OnLiquidContainerPourOutOf(GameItem gameItem)
    {
        // Wine containers get a throwaway feature from GetWaterFeature, so none of the purity
        // bookkeeping applies to them.
        if (gameItem.IsTag("WINE_CONTAINER_TAG"))
        {
            return;
        }

        int totalLiquidParts = WaterHelper.GetTotalVolume(gameItem);
        int purity = GetWaterFeature(gameItem).customIntValue1;
        // The price depends only on the volume left after pouring.
        gameItem.unitValue = GetWaterPrice(totalLiquidParts);
        // Passes the feature's own exposure back in, which has the same effect as keeping it.
        UpdateWaterFeature(gameItem, GetWaterFeature(gameItem).IsExposed());
        // Once a container is emptied it forgets that its water was revealed or strip-tested, so
        // refilling it starts from an unexposed label.
        if (WaterHelper.IsEmpty(gameItem))
        {
            GetWaterFeature(gameItem).SetExposed(false);
            gameItem.DisableTag("STRIP_TESTED_TAG");
        }
        SpriteHelper.UpdateWaterContainerSprite(gameItem);
    }

    /// <summary>
    /// wasEmpty tells whether the target held no liquid before this pour. A target that was empty
    /// takes over the source's label; a target that already held liquid keeps its own label and
    /// loses any strip-test result.
    /// </summary>
    public static void OnLiquidContainerPourInto(GameItem target, GameItem source, bool wasEmpty)
    {
        if (target.IsTag("WINE_CONTAINER_TAG"))
        {
            return;
        }

        bool expose = false;
        if (wasEmpty)
        {
            ItemFeature sourceFeature = GetWaterFeature(source);
            int purity = 0;
            ItemFeature targetFeature = GetWaterFeature(target);
            // If the source's contents were revealed, the target's label is the source's actual
            // purity and stays revealed. Otherwise the source's presumed purity is copied as the
            // target's label.
            if (sourceFeature.IsExposed())
            {
                purity = WaterHelper.GetWaterPurity(source);
                targetFeature.customIntValue1 = purity;
                targetFeature.SetExposed(true);
                expose = true;
            }
            else
            {
                purity = GetWaterFeature(source).customIntValue1;
                targetFeature.customIntValue1 = purity;
                targetFeature.SetExposed(false);
                expose = false;
            }

            // A strip-test result transfers only into a container that was empty, because only
            // then are the contents unmixed.
            if (source.IsTag("STRIP_TESTED_TAG"))
            {
                target.EnableTag("STRIP_TESTED_TAG");
            }

            int NewTotalLiquidParts = WaterHelper.GetTotalVolume(target);
            int actualPurity = WaterHelper.GetWaterPurity(target);
            targetFeature.fakeCondition = GetConditionFromPurity(purity);
            targetFeature.realCondition = GetConditionFromPurity(actualPurity);
            // The public text is built from the label and the actual text from the measured
            // purity. For example, a label of 9850 gives the base-water name followed by "
            // (98%-99% Purity)".
            targetFeature.SetPublicDisplay(GetWaterDisplayName(purity) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(purity)] + " Purity)");
            targetFeature.SetActualDisplay(GetWaterDisplayName(actualPurity) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(actualPurity)] + " Purity)");

            target.unitValue = GetWaterPrice(NewTotalLiquidParts);
        }
        else
        {
            // reset strip test tag
            target.DisableTag("STRIP_TESTED_TAG");

            int NewTotalLiquidParts = WaterHelper.GetTotalVolume(target);
            int purity = GetWaterFeature(target).customIntValue1;
            int actualPurity = WaterHelper.GetWaterPurity(target);
            ItemFeature targetFeature = GetWaterFeature(target);
            targetFeature.SetPublicDisplay(GetWaterDisplayName(purity) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(purity)] + " Purity)");
            targetFeature.SetActualDisplay(GetWaterDisplayName(actualPurity) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(actualPurity)] + " Purity)");
            targetFeature.fakeCondition = GetConditionFromPurity(purity);
            targetFeature.realCondition = GetConditionFromPurity(actualPurity);
            target.unitValue = GetWaterPrice(NewTotalLiquidParts);
            // A target that already held liquid is never exposed by the pour, even if the source
            // was.
            expose = false;
        }
        // Runs after the displays are set; this can replace the label with the actual purity (when
        // exposed) and refreshes the actual display and the match flag.
        UpdateWaterFeature(target, expose);
        SpriteHelper.UpdateWaterContainerSprite(target);
        SpriteHelper.UpdateWaterContainerSprite(source);
    }

    /// <summary>
    /// Refreshes everything derived from the contents after the liquid changes in place. The label
    /// in customIntValue1 is kept and the strip-test tag is removed. exposeFeature is accepted but
    /// not read in this method.
    /// </summary>
    public static void OnLiquidChanged(GameItem target, bool exposeFeature)
    {
        WaterHelper.UpdateContainerGoodType(target);
        target.DisableTag("STRIP_TESTED_TAG", true);

        int NewTotalLiquidParts = WaterHelper.GetTotalVolume(target);
        int fakePurity = GetWaterFeature(target).customIntValue1;
        int actualPurity = WaterHelper.GetWaterPurity(target);
        ItemFeature targetFeature = GetWaterFeature(target);

        // An empty container's feature is disabled, which also makes IsLabelledHazardousWater
        // return false for it.
        targetFeature.isDisabled = WaterHelper.IsEmpty(target);
        targetFeature.SetPublicDisplay(GetWaterDisplayName(fakePurity) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(fakePurity)] + " Purity)");
        targetFeature.SetActualDisplay(GetWaterDisplayName(actualPurity) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(actualPurity)] + " Purity)");
        targetFeature.fakeCondition = GetConditionFromPurity(fakePurity);
        targetFeature.realCondition = GetConditionFromPurity(actualPurity);
        target.unitValue = GetWaterPrice(NewTotalLiquidParts);

        // Sprite updates are skipped while the item is being dragged, either by the mouse or as
        // part of a multi-selection group. ItemMultiSelectHandler.current is checked for null
        // first.
        if (ItemMouseDragHandler.current.GetCurrentItem() != target)
        {
            if (ItemMultiSelectHandler.current == null || !ItemMultiSelectHandler.current.IsGroupDraggingItem(target))
            {
                SpriteHelper.UpdateWaterContainerSprite(target);
            }
        }
    }

    /// <summary>
    /// Returns null for items without the liquid-container tag, so callers that dereference the
    /// result must check the tag first.
    /// </summary>
    public static ItemFeature GetWaterFeature(GameItem gameItem)
    {
        if (!gameItem.IsTag("LIQUID_CONTAINER_TAG"))
        {
            return null;
        }

        // Wine containers get a new, unattached feature on every call, presumed at 9850
        // (base-water tier) and unexposed. Writes to it are therefore not kept on the item.
        if (gameItem.IsTag("WINE_CONTAINER_TAG"))
        {
            ItemFeature feature = new ItemFeature("CATEGORY_WATER_PURITY");
            feature.identifier = "CATEGORY_WATER_PURITY";
            feature.useCondition = true;
            feature.fakeCondition = ItemConditionList.CreateBaseWater();
            feature.realCondition = ItemConditionList.CreateBaseWater();
            feature.customIntValue1 = 9850;
            feature.SetExposed(false);
            return feature;
        }
        else
        {
            // Other containers reuse their attached purity feature. If none exists, one is created
            // with base-water conditions and attached, so later calls return the same object.
            ItemFeature feature = gameItem.FindItemFeatureByCategory("CATEGORY_WATER_PURITY");
            if (feature == null)
            {
                feature = new ItemFeature("CATEGORY_WATER_PURITY");
                feature.identifier = "CATEGORY_WATER_PURITY";
                feature.useCondition = true;
                feature.fakeCondition = ItemConditionList.CreateBaseWater();
                feature.realCondition = ItemConditionList.CreateBaseWater();
                gameItem.AddItemFeature(feature);
            }
            return feature;
        }
    }

    /// <summary>
    /// Resets the feature so that label and contents agree. Both displays, both conditions and
    /// customIntValue1 are taken from the actual purity, and the match flag is set.
    /// </summary>
    public static void InitWaterFeature(GameItem gameItem, bool isExpose = false)
    {
        int purity = WaterHelper.GetWaterPurity(gameItem);
        ItemFeature feature = GetWaterFeature(gameItem);
        feature.identifier = "CATEGORY_WATER_PURITY";
        feature.category = "CATEGORY_WATER_PURITY";
        feature.isDisabled = WaterHelper.IsEmpty(gameItem);
        feature.isFeatureMatch = true;
        // Both displays use the actual purity, because the label is being set to the actual value
        // just below.
        feature.SetPublicDisplay(GetWaterDisplayName(gameItem) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(purity)] + " Purity)");
        feature.SetActualDisplay(GetWaterDisplayName(gameItem) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(purity)] + " Purity)");
        feature.useCondition = true;
        feature.fakeCondition = GetConditionFromPurity(purity);
        feature.realCondition = GetConditionFromPurity(purity);
        feature.customIntValue1 = purity;
        feature.SetExposed(isExpose);
        WaterHelper.UpdateContainerGoodType(gameItem);
        // This price overload sums the current part of every known liquid, so it is not limited to
        // water.
        gameItem.unitValue = GetWaterPrice(gameItem);

        if (ItemMouseDragHandler.current.GetCurrentItem() != gameItem)
        {
            if (ItemMultiSelectHandler.current == null || !ItemMultiSelectHandler.current.IsGroupDraggingItem(gameItem))
            {
                SpriteHelper.UpdateWaterContainerSprite(gameItem);
            }
        }
    }

    /// <summary>
    /// Example: 9600 maps to tier index 3, so this returns the condition at index 3 of
    /// ItemConditionList.conditionWaterPurity. That list must have at least six entries in tier
    /// order.
    /// </summary>
    public static ItemCondition GetConditionFromPurity(int purity)
    {
        return ItemConditionList.conditionWaterPurity[GetPurityArrayIndex(purity)];
    }

    /// <param name="exposeOrKeep">null keeps the container's current exposure, as after a pour</param>
    public static void UpdateWaterFeature(GameItem gameItem, bool? exposeOrKeep = null)
    {
        // The call order matters: fakePurity is read before a possible overwrite by the actual
        // purity, so the comparison below sees the old label.
        ItemFeature feature = GetWaterFeature(gameItem);
        bool isExpose = exposeOrKeep ?? feature.IsExposed();
        int fakePurity = feature.customIntValue1;
        int actualPurity = WaterHelper.GetWaterPurity(gameItem);
        int totalLiquidParts = WaterHelper.GetTotalVolume(gameItem);

        feature.isDisabled = WaterHelper.IsEmpty(gameItem);

        // Clears the stored scan result before recomputing, because the contents or the exposure
        // may have changed.
        WaterHelper.ResetLastScanResult(gameItem);
        if (isExpose)
        {
            feature.customIntValue1 = actualPurity;
        }

        feature.SetActualDisplay(GetWaterDisplayName(gameItem) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(actualPurity)] + " Purity)");

        // The match branch leaves the stored exposure, real condition and value modifier as they
        // were; only the mismatch branch writes them.
        if (fakePurity == actualPurity)
        {
            feature.isFeatureMatch = true;
        }
        else
        {
            // Both prices come from the same volume-based call.
            int currentPrice = GetWaterPrice(totalLiquidParts);
            int fakePrice = GetWaterPrice(totalLiquidParts);
            feature.isFeatureMatch = false;
            feature.realCondition = GetConditionFromPurity(actualPurity);
            int modifier = 0;
            feature.SetExposed(isExpose);

            // An unexposed mismatch drops any strip-test tag. The modifier is then the
            // high-quality per-liter price scaled by fakePrice over currentPrice, minus that
            // price, and it stays 0 when the price is 0 so the division is avoided.
            if (!isExpose)
            {
                gameItem.DisableTag("STRIP_TESTED_TAG", true);
                if (currentPrice == 0)
                {
                    modifier = 0;
                }
                else
                {
                    modifier = -(HIGH_QUALITY_WATER_PRICE_PER_LITER - ((fakePrice * HIGH_QUALITY_WATER_PRICE_PER_LITER) / currentPrice));
                }
            }
            else
            {
                // An exposed mismatch uses the whole fake price as the modifier.
                modifier = fakePrice;
            }
            feature.SetValueModifier(modifier);
        }
        // This is called on every path, whether or not the label matched.
        ChemicalHelper.HandleEmptyContainerTemp(gameItem);
    }

    /// <summary>
    /// Sets the label the player presumes, hides the actual value again, and lets
    /// UpdateWaterFeature recompute the match and the modifier against the new label.
    /// </summary>
    public static void SetPresumedPurity(GameItem gameItem, int presumedPurity)
    {
        ItemFeature feature = GetWaterFeature(gameItem);
        feature.customIntValue1 = presumedPurity;
        feature.fakeCondition = GetConditionFromPurity(presumedPurity);
        feature.SetPublicDisplay(GetWaterDisplayName(presumedPurity) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(presumedPurity)] + " Purity)");
        feature.SetExposed(false);
        gameItem.unitValue = GetWaterPrice(WaterHelper.GetTotalVolume(gameItem));
        UpdateWaterFeature(gameItem, false);
    }

    /// <summary>
    /// Writes a fake label without exposing it. The match flag is forced to false even when
    /// fakePurity equals the actual purity.
    /// </summary>
    public static void UpdateWaterFeatureFake(GameItem gameItem, int fakePurity)
    {
        int TotalLiquidParts = WaterHelper.GetTotalVolume(gameItem);
        int currentPrice = GetWaterPrice(TotalLiquidParts);
        gameItem.unitValue = currentPrice;

        int actualPurity = WaterHelper.GetWaterPurity(gameItem);
        int fakePrice = GetWaterPrice(TotalLiquidParts);
        ItemFeature feature = GetWaterFeature(gameItem);
        feature.fakeCondition = GetConditionFromPurity(fakePurity);
        feature.realCondition = GetConditionFromPurity(actualPurity);
        feature.customIntValue1 = fakePurity;
        feature.SetPublicDisplay(GetWaterDisplayName(fakePurity) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(fakePurity)] + " Purity)");
        feature.SetActualDisplay(GetWaterDisplayName(gameItem) + " (" + WATER_VALUE_DISPLAY[GetPurityArrayIndex(actualPurity)] + " Purity)");
        feature.isFeatureMatch = false;
        int modifier = 0;
        // A price of 0 (an empty container) leaves the modifier at 0 and avoids dividing by zero.
        if (currentPrice != 0)
        {
            modifier = -(HIGH_QUALITY_WATER_PRICE_PER_LITER - ((fakePrice * HIGH_QUALITY_WATER_PRICE_PER_LITER) / currentPrice));
        }
        feature.SetValueModifier(modifier);
        ChemicalHelper.HandleEmptyContainerTemp(gameItem);
    }

    /// <summary>
    /// Returns null when the feature has no parent item. When the label and the actual purity
    /// agree, the returned dialogue is left empty by UpdateWaterFeatureDialog.
    /// </summary>
    public static Dialogue GetWaterFeatureDialog(ItemFeature itemFeature)
    {
        Dialogue dialogue = new Dialogue();
        GameItem gameItem = itemFeature.GetParentItem();
        if (gameItem == null)
        {
            return null;
        }

        int actualPurity = WaterHelper.GetWaterPurity(gameItem);
        int presumePurity = itemFeature.customIntValue1;

        UpdateWaterFeatureDialog(dialogue, actualPurity, presumePurity, itemFeature);

        return dialogue;
    }

    /// <summary>
    /// Returns the display name for the actual purity of a liquid container.
    /// </summary>
    public static string GetWaterDisplayName(GameItem gameItem)
    {
        return GetWaterDisplayName(WaterHelper.GetWaterPurity(gameItem));
    }

    /// <summary>
    /// Returns an empty string for non-containers. Otherwise it returns the actual tier name once
    /// the contents are exposed, or else the name for the purity held by the feature's current
    /// condition.
    /// </summary>
    public static string GetCurrentWaterDisplay(GameItem gameItem)
    {
        if (!gameItem.IsTag("LIQUID_CONTAINER_TAG"))
            return "";

        ItemFeature feature = GetWaterFeature(gameItem);
        if (feature.IsExposed())
            return GetWaterDisplayName(gameItem);

        return GetWaterDisplayName(feature.GetCurrentItemCondition().customValue);
    }

    /// <summary>
    /// Whether the labelled purity (or the actual purity, once revealed) is below base water purity.
    /// </summary>
    public static bool IsLabelledHazardousWater(GameItem gameItem)
    {
        // Chemical products, empty containers and containers without an enabled purity feature are
        // never reported. The lookup here does not create a feature the way GetWaterFeature does.
        if (!gameItem.IsTag("LIQUID_CONTAINER_TAG") || gameItem.IsTag("CHEMICAL_PRODUCT_TAG") || WaterHelper.IsEmpty(gameItem))
            return false;

        ItemFeature feature = gameItem.FindItemFeatureByCategory("CATEGORY_WATER_PURITY");
        if (feature == null || feature.isDisabled)
            return false;

        int purity = feature.IsExposed() ? WaterHelper.GetWaterPurity(gameItem) : feature.GetCurrentItemCondition().customValue;
        // The comparison is strict: 9800 (base water) is not hazardous, while 9600 (ghostwater)
        // is.
        return purity < WaterFeatureHelper.BASE_WATER_PURITY;
    }

    /// <summary>
    /// Scans the thresholds from purest downward and returns the first tier reached. Example: 9850
    /// fails 9990 and 9900 and meets 9800, so it gets the base-water name.
    /// </summary>
    public static string GetWaterDisplayName(int purity)
    {
        for (int i = 0; i < WATER_PURITIES.Length; i++)
        {
            if (purity >= WATER_PURITIES[i])
            {
                return WATER_DISPLAY_LOCALIZED[i];
            }
        }
        return LocHelper.GetLocalizedMechanic("mech_unknown_water");
    }

    public static int GetWaterIndex(GameItem gameItem)
    {
        int purity = WaterHelper.GetWaterPurity(gameItem);

        for (int i = 0; i < WATER_PURITIES.Length; i++)
        {
            if (purity >= WATER_PURITIES[i])
            {
                return i;
            }
        }
        // Purity under 3500 reaches this line; callers must handle the -1 before using it as an
        // array index.
        Debug.LogError("ERROR: Water purity does not match any known category: " + purity.ToString());
        return -1;
    }

    /// <summary>
    /// Calculate the price for the given volume(L) of water in the container. 
    /// </summary>
    public static int GetWaterPrice(int totalLiquidParts)
    {
        int valuePerLiter = WaterFeatureHelper.BASE_WATER_PRICE_PER_LITER;
        if (valuePerLiter == 0)
        {
            return 0;
        }

        return (int)Math.Round((long)valuePerLiter * totalLiquidParts / 1e6, MidpointRounding.AwayFromZero);
    }

    public static int GetWaterPrice(GameItem gameItem)
    {
        int totalLiquidParts = 0;
        // Adds up the current part count of every liquid in Liquid.Liquids, so mixed contents are
        // priced by their total volume.
        foreach (Liquid liquid in Liquid.Liquids)
        {
            totalLiquidParts += gameItem.GetTagReadonly(liquid.currentPart).GetInt();
        }
        return GetWaterPrice(totalLiquidParts);
    }

    public static void HandleWaterCheckFlashlight(GameItem targetGameItem)
    {
        ItemFeature waterFeature = targetGameItem.FindItemFeatureByCategory("CATEGORY_WATER_PURITY");
        if (waterFeature != null)
        {
            // The flashlight settles only water below ghostwater (under 9600) by discovering the
            // feature. Purer water gets an inconclusive marker, added only if none is present so
            // repeated checks do not stack it.
            if (WaterHelper.GetWaterPurity(targetGameItem) < GHOST_WATER_PURITY)
            {
                waterFeature.DiscoverFeature();
            }
            else
            {
                if (targetGameItem.FindItemFeatureByID(WATER_PURITY_INCONCLUSIVE) == null)
                {
                    targetGameItem.AddItemFeature(WaterFeatureHelper.CreateFeaturePurityInconlusive());
                }
            }
        }
    }

    /// <summary>
    /// Uses the same under-9600 threshold as HandleWaterCheckFlashlight.
    /// </summary>
    public static bool CanBeCheckByFlashlight(GameItem gameItem)
    {
        if (WaterHelper.GetWaterPurity(gameItem) < GHOST_WATER_PURITY)
        {
            return true;
        }
        return false;
    }

    public static ItemFeature CreateFeaturePurityInconlusive()
    {
        ItemFeature itemFeature = new ItemFeature(ItemFeature.FeatureType.Special);
        itemFeature.identifier = WaterFeatureHelper.WATER_PURITY_INCONCLUSIVE;
        itemFeature.category = WaterFeatureHelper.WATER_PURITY_INCONCLUSIVE;
        // The marker is discovered but hidden from public view, and it shows a fixed, unlocalized
        // string.
        itemFeature.SetPublicHidden(true);
        itemFeature.SetFeatureDiscovered(true);
        itemFeature.SetPublicDisplay("Water Purity: Ghostwater or Better");
        itemFeature.SetActualDisplay("Water Purity: Ghostwater or Better");
        return itemFeature;
    }

    public static void HandleWaterCheckTestingStrip(GameItem targetGameItem)
    {
        ItemFeature waterFeature = targetGameItem.FindItemFeatureByCategory("CATEGORY_WATER_PURITY");

        // A strip result replaces any earlier inconclusive flashlight result.
        targetGameItem.RemoveItemFeatureByID(WATER_PURITY_INCONCLUSIVE);

        targetGameItem.EnableTag("STRIP_TESTED_TAG");
        // With a client present and an item the player does not own, the test only discovers the
        // feature. Otherwise it also exposes the feature and reinitializes it, which sets the
        // label to the actual purity.
        if (PlayerStore.Instance.currentClientInstance != null && !GeneralHelper.IsItemOwned(targetGameItem))
        {
            waterFeature.DiscoverFeature();
        }
        else
        {
            waterFeature.DiscoverFeature();
            waterFeature.ExposeFeature(true, false);
            InitWaterFeature(targetGameItem, true);
        }
    }

    public static string FormatPurityPercentage(int purityValue)
    {
        // The input is in hundredths of a percent: 9990 gives "99.90%". The decimal separator
        // follows the current culture.
        return (purityValue / 100.0f).ToString("F2") + "%";
    }

    /// <summary>
    /// The input is already in percent: 99.9 gives "99.90%".
    /// </summary>
    public static string FormatPurityPercentageFromDouble(double purityValue)
    {
        return string.Format("{0:F2}%", purityValue);
    }

    /// <summary>
    /// Same descending scan as GetWaterDisplayName, but anything below 3500 falls back to 5
    /// (gutterflow) instead of failing, so the result is always a valid array index.
    /// </summary>
    public static int GetPurityArrayIndex(int purity)
    {
        for (int i = 0; i < WATER_PURITIES.Length; i++)
        {
            if (purity >= WATER_PURITIES[i])
            {
                return i;
            }
        }
        return 5;
    }

    public static void CreateWaterFeatureTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag("WINE_CONTAINER_TAG"))
        {
            return;
        }

        if (item.IsTag("LIQUID_CONTAINER_TAG"))
        {
            // Empty containers and containers whose feature is not yet discovered add nothing to
            // the tooltip; once discovered, the actual display is shown after a tested heading.
            if (WaterHelper.GetTotalVolume(item) == 0)
            {
                return;
            }
            ItemFeature feature = GetWaterFeature(item);
            if (feature.IsFeatureDiscovered())
            {
                builder.Add(LocHelper.GetLocalizedMechanic("mech_tooltip_tested"), RenderHandler.ColorPalette.Blue);
                builder.AddLine(feature.GetActualDisplay());
            }
        }
    }

    public static void UpdateWaterFeatureDialog(Dialogue dialogue, int actualPurity, int presumePurity, ItemFeature itemFeature)
    {
        // Equal purities leave the dialogue untouched.
        if (actualPurity != presumePurity)
        {
            int actualPurityIndex = GetPurityArrayIndex(actualPurity);

            // Water better than its label adds 3 reputation with the current client's faction,
            // when a client is present, then exposes the feature.
            if (actualPurity > presumePurity)
            {
                dialogue.SetStartAction(delegate()
                {
                    if (PlayerStore.Instance.currentClientInstance != null)
                    {
                        StoreReputation.ModReputation(PlayerStore.Instance.currentClientInstance.GetClientBlueprint().clientFaction, 3, true);
                    }
                    itemFeature.ExposeFeature(false);
                }).SetText("PLAYER", LocHelper.GetLocalizedMechanic("water_higher_player")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedMechanic("water_higher_client"));
            }
            else
            {
                dialogue.SetStartAction(delegate ()
                {
                    itemFeature.ExposeFeature(false);
                });
                // For water worse than its label, the line is chosen by comparing the actual
                // tier's display string. Pure and high-quality tiers reach the generic
                // incorrect-label line, as in a label of 9990 over actual water of 9900.
                if (WATER_DISPLAY[actualPurityIndex] == WaterFeatureHelper.RUST_WATER_DISPLAY)
                {
                    dialogue.SetText("PLAYER", LocHelper.GetLocalizedMechanic("water_rust_player")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedMechanic("water_rust_client"));
                }
                else if (WATER_DISPLAY[actualPurityIndex] == WaterFeatureHelper.GUTTERFLOW_WATER_DISPLAY)
                {
                    dialogue.SetText("PLAYER", LocHelper.GetLocalizedMechanic("water_gutter_player")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedMechanic("water_gutter_client"));
                }
                else if (WATER_DISPLAY[actualPurityIndex] == WaterFeatureHelper.GHOSTWATER_DISPLAY)
                {
                    dialogue.SetText("PLAYER", LocHelper.GetLocalizedMechanic("water_ghost_player")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedMechanic("water_ghost_client"));
                }
                else if (WATER_DISPLAY[actualPurityIndex] == WaterFeatureHelper.BASE_WATER_DISPLAY)
                {
                    dialogue.SetText("PLAYER", LocHelper.GetLocalizedMechanic("water_base_player")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedMechanic("water_ghost_client"));
                }
                else
                {
                    dialogue.SetText("PLAYER", LocHelper.GetLocalizedMechanic("water_incorrect_player")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedMechanic("water_incorrect_client"));
                }
            }
        }


    }

    /// <summary>
    /// Nothing is said if the client handles the item through its remove-filter line or if the
    /// player does not own the item. A non-empty wrongItemString is spoken as given, in place of
    /// the tier-based line.
    /// </summary>
    public static void OnWrongItemPlaceWaterClient(StoreClient storeClient, GameItem targetItem, String wrongItemString = "")
    {
        if (storeClient.TrySayRemoveFilterLine(targetItem))
        {
            return;
        }

        if (!GeneralHelper.IsItemOwned(targetItem))
        {
            return;
        }
        Dialogue dialogue = new Dialogue();
        dialogue.priority = 4;
        if (!wrongItemString.Equals(""))
        {
            dialogue.SetText(storeClient.displayName, wrongItemString);
            DialogUIManager.Instance.StartDialogue(dialogue);
            return;
        }
        // Compares the label the client sees against each tier name. A non-container's empty
        // string and the unknown-water name both fall through to the default line.
        String currentWaterDisplay = GetCurrentWaterDisplay(targetItem);
        if (currentWaterDisplay.Equals(WaterFeatureHelper.PURE_WATER_DISPLAY))
        {
            dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedMechanic("water_wrong_pure"));
        }
        else if (currentWaterDisplay.Equals(WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY))
        {
            dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedMechanic("water_wrong_high_quality"));
        }
        else if (currentWaterDisplay.Equals(WaterFeatureHelper.BASE_WATER_DISPLAY))
        {
            dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedMechanic("water_wrong_base"));
        }
        else if (currentWaterDisplay.Equals(WaterFeatureHelper.GHOSTWATER_DISPLAY))
        {
            dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedMechanic("water_wrong_ghost"));
        }
        else if (currentWaterDisplay.Equals(WaterFeatureHelper.RUST_WATER_DISPLAY))
        {
            dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedMechanic("water_wrong_rust"));
        }
        else if (currentWaterDisplay.Equals(WaterFeatureHelper.GUTTERFLOW_WATER_DISPLAY))
        {
            dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedMechanic("water_wrong_gutter"));
        }
        else
        {
            dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedMechanic("water_wrong_default"));
        }
        DialogUIManager.Instance.StartDialogue(dialogue);
    }

    public static void OnWaterLabelUpdated(GameItem currentWaterContainer)
    {
        // Exposes the feature, so the label is overwritten with the actual purity.
        UpdateWaterFeature(currentWaterContainer, true);
        return;
    }

    /// <summary>
    /// Converts a dropdown tier index into that tier's minimum purity and stores it as the label.
    /// An index outside 0 to 5 stores 0. No display, condition or price is refreshed here.
    /// </summary>
    public static void OnWaterLabelUpdated(ItemFeature itemFeature, int dropdownValue)
    {
        int newPurity = 0;
        if (dropdownValue == WaterFeatureHelper.PURE_WATER_INDEX)
        {
            newPurity = WaterFeatureHelper.PURE_WATER_PURITY;
        }
        else if (dropdownValue == WaterFeatureHelper.HIGH_QUALITY_WATER_INDEX)
        {
            newPurity = WaterFeatureHelper.HIGH_QUALITY_WATER_PURITY;
        }
        else if (dropdownValue == WaterFeatureHelper.BASE_WATER_INDEX)
        {
            newPurity = WaterFeatureHelper.BASE_WATER_PURITY;
        }
        else if (dropdownValue == WaterFeatureHelper.GHOST_WATER_INDEX)
        {
            newPurity = WaterFeatureHelper.GHOST_WATER_PURITY;
        }
        else if (dropdownValue == WaterFeatureHelper.RUST_WATER_INDEX)
        {
            newPurity = WaterFeatureHelper.RUST_WATER_PURITY;
        }
        else if (dropdownValue == WaterFeatureHelper.GUTTERFLOW_WATER_INDEX)
        {
            newPurity = WaterFeatureHelper.GUTTERFLOW_WATER_PURITY;
        }

        itemFeature.customIntValue1 = newPurity;
    }

    public static void HandleLabelerWater()
    {
    }

}
