/*
 * Creates pellet food items that carry a calorie budget, and marks meat as trash grade.
 * CreatePellet wires slot activation to Split and item targeting to Merge. Both go through
 * SetKcal, which stores the calories in CALORIE_VALUE_TAG and derives the item's unit value. Draw
 * lets other code take calories out the same way. ApplyTrashGrade tags meat as tainted, removes
 * its FOOD type and adds one value-reducing feature, and CreateTooltip reads those tags to choose
 * its lines.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Gutterflow Pellets and the trash grade feature.
/// </summary>
public class GutterflowPelletHelper {
    public const string GUTTERFLOW_PELLET_TAG = "GUTTERFLOW_PELLET_TAG";
    public const string GUTTERFLOW_TAINTED_TAG = "GUTTERFLOW_TAINTED_TAG";
    public const string CATEGORY_TRASH_GRADE = "CATEGORY_TRASH_GRADE";
    public const string TRASH_GRADE_ID = "trash_grade";
    public const string PELLET_ID = "gutterflow_pellet";
    /// <summary>
    /// DEFAULT_KCAL is both the starting budget and the cap that CanMerge allows for a merged
    /// total.
    /// </summary>
    public const int DEFAULT_KCAL = 4000;
    public const int KCAL_PER_CREDIT = 100;
    public const int MIN_PIECE_KCAL = 500;
    public const float TAINT_THRESHOLD = 0.25f;
    public const int TRASH_GRADE_VALUE_MOD = -75;

    public static bool IsPellet(GameItem item) {
        return item != null && item.IsTag(GUTTERFLOW_PELLET_TAG);
    }

    public static int GetKcal(GameItem pellet) {
        // Reads the calorie tag without checking for it, so it is meant only for items whose tag
        // SetKcal has set.
        return pellet.GetTagReadonly("CALORIE_VALUE_TAG").GetInt();
    }

    /// <summary>
    /// A food item carrying a kcal budget plus split and merge interactions.
    /// Activating it splits it in half; dragging one pellet onto another
    /// pools the kcal.
    /// </summary>
    public static GameItem CreatePellet(int kcal=DEFAULT_KCAL) {
        GameItem pellet = ItemDirectory.CreateEmptyItem(null)
            .SetName(LocHelper.GetLocalizedItem("item_gutterflow_pellet_name"))
            .SetSpriteAndShape("Items/items_aquaculture", "fish_food");
        pellet.shortDescription = LocHelper.GetLocalizedItem("item_gutterflow_pellet_desc");
        pellet.EnableTag(GUTTERFLOW_PELLET_TAG);
        FoodItemHelper.InitFoodItem(pellet, kcal);
        // SetKcal runs after InitFoodItem so that the requested kcal ends up in the tag and
        // unitValue is derived from it; a kcal of zero or less destroys the pellet.
        SetKcal(pellet, kcal);

        pellet.mayActivateSlotItemFunc=(s, i, sl)=>GeneralHelper.IsItemOwned(s)&&CanSplit(s);
        pellet.canActivateSlotItemFunc=(s, i, sl)=>GeneralHelper.IsItemOwned(s)&&CanSplit(s);
        pellet.onActivateSlotItemFunc=(s, i, sl)=>Split(s);
        pellet.maySelectSlotItemFunc=(s, i, sl)=>true;
        pellet.canSelectSlotItemFunc=(s, i, sl)=>true;
        // These use += so the merge checks and handler are added to any delegates already
        // attached, while the slot functions above are assigned outright.
        pellet.mayThisTargetItemFunc+=(s, t)=>GeneralHelper.IsItemOwned(s, t)&&CanMerge(s, t);
        pellet.canThisTargetItemFunc+=(s, t)=>GeneralHelper.IsItemOwned(s, t)&&CanMerge(s, t);
        pellet.onThisTargetItemFunc+=(s, t)=>Merge(s, t);

        AudioHelper.InitProduce(pellet);
        return pellet;
    }

    public static void SetKcal(GameItem pellet, int kcal) {
        // Non-positive kcal destroys the item, so a Draw or Split that leaves nothing removes the
        // pellet instead of keeping an empty one.
        if (kcal<=0) {
            pellet.Destroy();
            return;
        }
        pellet.ModifyTag("CALORIE_VALUE_TAG", state=>state.Enable().SetInt(kcal), false);
        // Integer division: 4000 kcal gives 40, and 150 kcal gives 1.
        pellet.unitValue=kcal/KCAL_PER_CREDIT;
    }

    public static bool CanSplit(GameItem pellet) {
        // Requires 1000 kcal so that both halves keep at least MIN_PIECE_KCAL.
        return GetKcal(pellet)>=MIN_PIECE_KCAL*2;
    }

    public static bool CanMerge(GameItem source, GameItem target) {
        return IsPellet(target)
            && target!=source
            && GetKcal(source)+GetKcal(target)<=DEFAULT_KCAL;
    }

    /// <summary>
    /// Subtract up to wanted kcal, returning how much was actually available.
    /// </summary>
    public static int Draw(GameItem pellet, int wanted) {
        int have = GetKcal(pellet);
        // Clamping caps the draw at what is there: wanting 600 from 400 returns 400, and
        // SetKcal(0) then destroys the pellet.
        int amount = Mathf.Clamp(wanted, 0, have);
        if (amount<=0) {
            return 0;
        }
        SetKcal(pellet, have-amount);
        return amount;
    }

    private static void Split(GameItem pellet) {
        if (!CanSplit(pellet)) {
            return;
        }
        int kcal = GetKcal(pellet);
        // Odd totals give the extra calorie to the original: 1001 splits into a 500 piece and 501
        // left.
        int half = kcal/2;
        GameItem piece = ItemSpawner.Spawn(PELLET_ID);
        // The original's kcal is still untouched here, so a failed spawn leaves the pellet as it
        // was.
        if (piece == null) {
            return;
        }
        SetKcal(piece, half);
        SetKcal(pellet, kcal-half);
        // The new piece goes to the same inventory that holds the pellet being split.
        GraphUtils.EmporiumTryAdd(pellet.parentInventory, piece);
        AudioManager.Instance.Play3("click_vintage");
    }

    private static void Merge(GameItem source, GameItem target) {
        if (!CanMerge(source, target)) {
            return;
        }
        int amount = GetKcal(source);
        if (amount<=0) {
            return;
        }
        // The target absorbs all of the source's kcal before the source is destroyed, so no
        // calories are lost.
        SetKcal(target, GetKcal(target)+amount);
        source.Destroy();
        AudioManager.Instance.Play3("click_vintage");
    }

    /// <summary>
    /// Mark raw meat as trash grade: it is tagged as tainted, loses its food
    /// type and gets a value-reducing feature.
    /// </summary>
    public static void ApplyTrashGrade(GameItem meat) {
        // The tag and type removal happen on every call, but the check below adds the feature only
        // once.
        meat.EnableTag(GUTTERFLOW_TAINTED_TAG);
        StripFoodType(meat);
        if (meat.FindItemFeatureByCategory(CATEGORY_TRASH_GRADE)!=null) {
            return;
        }
        ItemCondition condition = new() {
            category = CATEGORY_TRASH_GRADE,
            display = LocHelper.GetLocalizedMechanic("item_feature_trash_grade"),
            modValue = TRASH_GRADE_VALUE_MOD,
            identifier = TRASH_GRADE_ID,
        };
        ItemFeature feature = new(CATEGORY_TRASH_GRADE) {
            identifier = TRASH_GRADE_ID,
        };
        // The same condition object is passed as both arguments.
        feature.SetConditions(condition, condition);
        feature.isFeatureMatch = true;
        meat.AddItemFeature(feature);
    }

    /// <summary>
    /// Strip the FOOD game item type.
    /// </summary>
    public static void StripFoodType(GameItem meat) {
        meat.RemoveGameItemType("FOOD");
    }

    public static bool IsTainted(GameItem meat) {
        return meat.IsTag(GUTTERFLOW_TAINTED_TAG);
    }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item) {
        if (IsPellet(item)) {
            builder.AddLine(LocHelper.GetLocalizedMechanic(
                "mech_gutterflow_pellet_trash_rule",
                Mathf.RoundToInt(25f)
            ), true, RenderHandler.ColorPalette.Yellow);
            builder.AddLine(
                LocHelper.GetLocalizedMechanic("mech_gutterflow_pellet_controls"),
                true, RenderHandler.ColorPalette.LightBlue
            );
            // Pellets show only their own lines, so the tainted line applies only to other items.
            return;
        }
        if (IsTainted(item)) {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_trash_grade_not_food"),
                true, RenderHandler.ColorPalette.Yellow);
        }
    }
}
