/*
 * Builds and appraises hand items whose properties are kept as string tags on a GameItem.
 * InitAppHandItem marks an item as appraisable at BASE_VALUE and as a hand, then fills default
 * tags. Each of the Init variants (Default, Premium, Combat, Junk, Tactical, Deluxe, Random)
 * writes all six property tags with fixed or rolled values and ends by choosing a sprite from the
 * material. GetCorrectValue later reads the same tags back, sums bonuses and penalties, adds any
 * set bonus from IsTacticalSet or IsDeluxeSet, and raises the total to MIN_VALUE if it falls below
 * it. CreateDebugTooltip shows those tags and the computed value in developer mode.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Static helpers only, with no instance state; all per-item data lives in the GameItem's tags.
/// </summary>
public class AppHandHelper {

    /// <summary>
    /// The first group are tag keys on the item; the rest are the string values stored in those
    /// tags, plus the sprite atlas and sprite names. NONE marks a clean condition and an absent
    /// addon, so every property tag stays enabled and holds some string rather than being disabled.
    /// </summary>
    public const string
        HAND_TAG = "HAND_TAG",
        HAND_MATERIAL = "HAND_MATERIAL",
        HAND_INTERFACE = "HAND_INTERFACE",
        HAND_INTERFACE_MARKING = "HAND_INTERFACE_MARKING",
        HAND_CONDITION = "HAND_CONDITION",
        HAND_ADDON_ARMORED = "HAND_ADDON_ARMORED",
        HAND_ADDON_BLADED = "HAND_ADDON_BLADED",

        NONE = "NONE",

        MATERIAL_GOLD_PLATED = "GOLD_PLATED",
        MATERIAL_CARBON_COMPOSITE = "CARBON_COMPOSITE",
        MATERIAL_ALUMINUM_ALLOY = "ALUMINUM_ALLOY",

        INTERFACE_NEURAL = "NEURAL",
        INTERFACE_EMG_PLUS = "EMG_PLUS",
        INTERFACE_EMG = "EMG",
        INTERFACE_UNSPECIFIED = "UNSPECIFIED",

        MARKING_FULL = "FULL",
        MARKING_SYMBOL = "SYMBOL",

        SPRITE_ATLAS = "Items/items_inspectable",
        SPRITE_STEEL = "hand_steel",
        SPRITE_CARBON = "hand_carbon",
        SPRITE_GOLD = "hand_gold",

        CONDITION_WEAR = "WEAR",
        CONDITION_DAMAGE = "DAMAGE",

        ADDON_ARMORED = "ARMORED",
        ADDON_BLADED = "BLADED";

    /// <summary>
    /// Additive adjustments read by GetCorrectValue, all applied on top of BASE_VALUE. Aluminum
    /// alloy and EMG carry zero, and GetCorrectValue has no branch for them, so those two constants
    /// are not read there and leave the base unchanged.
    /// </summary>
    public const int
        BASE_VALUE = 100,

        MIN_VALUE = 50,

        MATERIAL_GOLD_PLATED_BONUS = 200,
        MATERIAL_CARBON_COMPOSITE_BONUS = 50,
        MATERIAL_ALUMINUM_ALLOY_BONUS = 0,

        INTERFACE_NEURAL_BONUS = 120,
        INTERFACE_EMG_PLUS_BONUS = 45,
        INTERFACE_EMG_BONUS = 0,
        INTERFACE_UNSPECIFIED_PENALTY = -60,

        CONDITION_WEAR_PENALTY = -35,
        CONDITION_DAMAGE_PENALTY = -85,

        ADDON_ARMORED_BONUS = 50,
        ADDON_BLADED_BONUS = 80,

        SET_TACTICAL_BONUS = 100,
        SET_DELUXE_BONUS = 200;

    /// <summary>
    /// Prepares a fresh item in this order: INSPECTABLE_TAG, appraisal data seeded with BASE_VALUE,
    /// HAND_TAG, then the default properties.
    /// </summary>
    public static void InitAppHandItem(GameItem gameItem) {
        gameItem.EnableTag("INSPECTABLE_TAG", false);
        AppraisalHelper.InitAppraisalItem(gameItem, AppHandHelper.BASE_VALUE);
        // HAND_TAG must be enabled before InitDefault, because RefreshSpriteForMaterial returns
        // early on items without it and the default sprite would not be set.
        gameItem.EnableTag(AppHandHelper.HAND_TAG, false);

        AppHandHelper.InitDefault(gameItem);
    }

    /// <summary>
    /// Baseline build: aluminum alloy, EMG, full marking, no condition and no addons, which scores
    /// exactly 100 in GetCorrectValue with no set bonus.
    /// </summary>
    public static void InitDefault(GameItem gameItem) {

        gameItem.ModifyTag(AppHandHelper.HAND_MATERIAL, (TagState state) => {
            state.Enable().SetString(AppHandHelper.MATERIAL_ALUMINUM_ALLOY);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
            state.Enable().SetString(AppHandHelper.INTERFACE_EMG);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE_MARKING, (TagState state) => {
            state.Enable().SetString(AppHandHelper.MARKING_FULL);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_CONDITION, (TagState state) => {
            state.Enable().SetString(AppHandHelper.NONE);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_ADDON_ARMORED, (TagState state) => {
            state.Enable().SetString(AppHandHelper.NONE);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_ADDON_BLADED, (TagState state) => {
            state.Enable().SetString(AppHandHelper.NONE);
        }, false);

        // Every Init variant ends with this call so the sprite follows the material tag just
        // written.
        AppHandHelper.RefreshSpriteForMaterial(gameItem);
    }

    /// <summary>
    /// Gold plated with a rolled interface and marking, always clean and without addons. With
    /// NEURAL it meets IsDeluxeSet and scores 100 + 200 + 120 + 200 = 620; with EMG_PLUS it scores
    /// 100 + 200 + 45 = 345.
    /// </summary>
    public static void InitPremium(GameItem gameItem) {

        gameItem.ModifyTag(AppHandHelper.HAND_MATERIAL, (TagState state) => {
            state.Enable().SetString(AppHandHelper.MATERIAL_GOLD_PLATED);
        }, false);

        if (RNG.Roll(50)) {
            gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
                state.Enable().SetString(AppHandHelper.INTERFACE_NEURAL);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
                state.Enable().SetString(AppHandHelper.INTERFACE_EMG_PLUS);
            }, false);
        }

        gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE_MARKING, (TagState state) => {
            // The marking is rolled but GetCorrectValue never reads it, so it changes only the
            // tooltip, not the value.
            state.Enable().SetString(RNG.Roll(50) ? MARKING_FULL : MARKING_SYMBOL);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_CONDITION, (TagState state) => {
            state.Enable().SetString(AppHandHelper.NONE);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_ADDON_ARMORED, (TagState state) => {
            state.Enable().SetString(AppHandHelper.NONE);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_ADDON_BLADED, (TagState state) => {
            state.Enable().SetString(AppHandHelper.NONE);
        }, false);

        AppHandHelper.RefreshSpriteForMaterial(gameItem);
    }

    /// <summary>
    /// Carbon composite with EMG_PLUS; the condition and addons are rolled. Addons can appear only
    /// when the condition came out NONE, so a worn combat hand never gets them. With both addons it
    /// matches IsTacticalSet: 100 + 50 + 45 + 50 + 80 + 100 = 425.
    /// </summary>
    public static void InitCombat(GameItem gameItem) {

        gameItem.ModifyTag(AppHandHelper.HAND_MATERIAL, (TagState state) => {
            state.Enable().SetString(AppHandHelper.MATERIAL_CARBON_COMPOSITE);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
            state.Enable().SetString(AppHandHelper.INTERFACE_EMG_PLUS);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE_MARKING, (TagState state) => {
            state.Enable().SetString(RNG.Roll(50) ? MARKING_FULL : MARKING_SYMBOL);
        }, false);

        // The rolled condition is kept in a local so both addon checks below can test it; the
        // lambda captures the same value.
        string combatCondition = RNG.Roll(60) ? AppHandHelper.NONE : AppHandHelper.CONDITION_WEAR;

        gameItem.ModifyTag(AppHandHelper.HAND_CONDITION, (TagState state) => {
            state.Enable().SetString(combatCondition);
        }, false);

        // The && short-circuits, so when the hand is worn no roll is made for the armored addon.
        if (combatCondition == AppHandHelper.NONE && RNG.Roll(60)) {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_ARMORED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.ADDON_ARMORED);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_ARMORED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.NONE);
            }, false);
        }

        // The bladed addon uses its own roll, so a clean combat hand can end up with either addon,
        // both or neither.
        if (combatCondition == AppHandHelper.NONE && RNG.Roll(50)) {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_BLADED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.ADDON_BLADED);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_BLADED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.NONE);
            }, false);
        }

        AppHandHelper.RefreshSpriteForMaterial(gameItem);
    }

    /// <summary>
    /// Low-end build: every property is rolled between two weak options and the condition is always
    /// WEAR or DAMAGE, so no addon is set and no set can match. The worst case, aluminum,
    /// UNSPECIFIED and DAMAGE, gives 100 - 60 - 85 = -45, which GetCorrectValue raises to 50; the
    /// best, carbon, EMG and WEAR, gives 100 + 50 - 35 = 115.
    /// </summary>
    public static void InitJunk(GameItem gameItem) {
        if (RNG.Roll(50)) {
            gameItem.ModifyTag(AppHandHelper.HAND_MATERIAL, (TagState state) => {
                state.Enable().SetString(AppHandHelper.MATERIAL_ALUMINUM_ALLOY);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_MATERIAL, (TagState state) => {
                state.Enable().SetString(AppHandHelper.MATERIAL_CARBON_COMPOSITE);
            }, false);
        }

        if (RNG.Roll(50)) {
            gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
                state.Enable().SetString(AppHandHelper.INTERFACE_EMG);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
                state.Enable().SetString(AppHandHelper.INTERFACE_UNSPECIFIED);
            }, false);
        }

        gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE_MARKING, (TagState state) => {
            state.Enable().SetString(RNG.Roll(50) ? MARKING_FULL : MARKING_SYMBOL);
        }, false);

        if (RNG.Roll(50)) {
            gameItem.ModifyTag(AppHandHelper.HAND_CONDITION, (TagState state) => {
                state.Enable().SetString(AppHandHelper.CONDITION_WEAR);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_CONDITION, (TagState state) => {
                state.Enable().SetString(AppHandHelper.CONDITION_DAMAGE);
            }, false);
        }

        gameItem.ModifyTag(AppHandHelper.HAND_ADDON_ARMORED, (TagState state) => {
            state.Enable().SetString(AppHandHelper.NONE);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_ADDON_BLADED, (TagState state) => {
            state.Enable().SetString(AppHandHelper.NONE);
        }, false);

        AppHandHelper.RefreshSpriteForMaterial(gameItem);
    }

    /// <summary>
    /// Fixed carbon composite, clean, with both addons, so it always meets IsTacticalSet whichever
    /// interface is rolled: with NEURAL 100 + 50 + 120 + 50 + 80 + 100 = 500, with EMG_PLUS 425.
    /// </summary>
    public static void InitTactical(GameItem gameItem) {

        gameItem.ModifyTag(AppHandHelper.HAND_MATERIAL, (TagState state) => {
            state.Enable().SetString(AppHandHelper.MATERIAL_CARBON_COMPOSITE);
        }, false);

        if (RNG.Roll(50)) {
            gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
                state.Enable().SetString(AppHandHelper.INTERFACE_NEURAL);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
                state.Enable().SetString(AppHandHelper.INTERFACE_EMG_PLUS);
            }, false);
        }

        gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE_MARKING, (TagState state) => {
            state.Enable().SetString(RNG.Roll(50) ? MARKING_FULL : MARKING_SYMBOL);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_CONDITION, (TagState state) => {
            state.Enable().SetString(AppHandHelper.NONE);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_ADDON_ARMORED, (TagState state) => {
            state.Enable().SetString(AppHandHelper.ADDON_ARMORED);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_ADDON_BLADED, (TagState state) => {
            state.Enable().SetString(AppHandHelper.ADDON_BLADED);
        }, false);

        AppHandHelper.RefreshSpriteForMaterial(gameItem);
    }

    /// <summary>
    /// Gold plated, NEURAL and clean, so it always meets IsDeluxeSet; the two addons are rolled
    /// separately. Without addons it scores 100 + 200 + 120 + 200 = 620, with both 620 + 50 + 80 =
    /// 750.
    /// </summary>
    public static void InitDeluxe(GameItem gameItem) {

        gameItem.ModifyTag(AppHandHelper.HAND_MATERIAL, (TagState state) => {
            state.Enable().SetString(AppHandHelper.MATERIAL_GOLD_PLATED);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
            state.Enable().SetString(AppHandHelper.INTERFACE_NEURAL);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE_MARKING, (TagState state) => {
            state.Enable().SetString(RNG.Roll(50) ? MARKING_FULL : MARKING_SYMBOL);
        }, false);

        gameItem.ModifyTag(AppHandHelper.HAND_CONDITION, (TagState state) => {
            state.Enable().SetString(AppHandHelper.NONE);
        }, false);

        if (RNG.Roll(30)) {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_ARMORED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.ADDON_ARMORED);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_ARMORED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.NONE);
            }, false);
        }

        // The armored and bladed rolls are independent, so both addons together need both rolls to
        // succeed.
        if (RNG.Roll(20)) {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_BLADED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.ADDON_BLADED);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_BLADED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.NONE);
            }, false);
        }

        AppHandHelper.RefreshSpriteForMaterial(gameItem);
    }

    /// <summary>
    /// Picks a build from one rarity roll and, on the common path, rolls material, interface,
    /// condition and each addon with separate GetRandomInt(1, 100) or Roll calls.
    /// </summary>
    public static void InitRandom(GameItem gameItem) {

        int rollRare = RNG.GetRandomInt(1, 100);

        // Rolls up to 3 hand off to InitDeluxe and 4 to 6 to InitTactical; both return at once
        // because those methods set every tag and the sprite themselves.
        if (rollRare <= 3) {
            AppHandHelper.InitDeluxe(gameItem);
            return;
        }

        if (rollRare <= 6) {
            AppHandHelper.InitTactical(gameItem);
            return;
        }

        int rollMaterial = RNG.GetRandomInt(1, 100);

        // Bands: up to 15 gold, 16 to 55 carbon, anything higher aluminum. For example a roll of
        // 40 fails the first test, passes the second and lands on carbon.
        if (rollMaterial <= 15) {
            gameItem.ModifyTag(AppHandHelper.HAND_MATERIAL, (TagState state) => {
                state.Enable().SetString(AppHandHelper.MATERIAL_GOLD_PLATED);
            }, false);
        } else if (rollMaterial <= 55) {
            gameItem.ModifyTag(AppHandHelper.HAND_MATERIAL, (TagState state) => {
                state.Enable().SetString(AppHandHelper.MATERIAL_CARBON_COMPOSITE);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_MATERIAL, (TagState state) => {
                state.Enable().SetString(AppHandHelper.MATERIAL_ALUMINUM_ALLOY);
            }, false);
        }

        int rollInterface = RNG.GetRandomInt(1, 100);

        // Bands: up to 20 NEURAL, 21 to 45 EMG_PLUS, 46 to 85 EMG, above 85 UNSPECIFIED.
        if (rollInterface <= 20) {
            gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
                state.Enable().SetString(AppHandHelper.INTERFACE_NEURAL);
            }, false);
        } else if (rollInterface <= 45) {
            gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
                state.Enable().SetString(AppHandHelper.INTERFACE_EMG_PLUS);
            }, false);
        } else if (rollInterface <= 85) {
            gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
                state.Enable().SetString(AppHandHelper.INTERFACE_EMG);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE, (TagState state) => {
                state.Enable().SetString(AppHandHelper.INTERFACE_UNSPECIFIED);
            }, false);
        }

        gameItem.ModifyTag(AppHandHelper.HAND_INTERFACE_MARKING, (TagState state) => {
            state.Enable().SetString(RNG.Roll(50) ? MARKING_FULL : MARKING_SYMBOL);
        }, false);

        int rollCondition = RNG.GetRandomInt(1, 100);
        string randomCondition;

        // Bands: up to 50 clean, 51 to 75 WEAR, above 75 DAMAGE; the result is kept for the addon
        // checks below.
        if (rollCondition <= 50) {
            randomCondition = AppHandHelper.NONE;
        } else if (rollCondition <= 75) {
            randomCondition = AppHandHelper.CONDITION_WEAR;
        } else {
            randomCondition = AppHandHelper.CONDITION_DAMAGE;
        }

        gameItem.ModifyTag(AppHandHelper.HAND_CONDITION, (TagState state) => {
            state.Enable().SetString(randomCondition);
        }, false);

        // As in InitCombat, addons are rolled only for a clean hand, each with its own Roll(33).
        // The common path can still land on a Tactical or Deluxe combination by chance, and
        // GetCorrectValue then grants that set bonus.
        if (randomCondition == AppHandHelper.NONE && RNG.Roll(33)) {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_ARMORED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.ADDON_ARMORED);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_ARMORED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.NONE);
            }, false);
        }

        if (randomCondition == AppHandHelper.NONE && RNG.Roll(33)) {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_BLADED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.ADDON_BLADED);
            }, false);
        } else {
            gameItem.ModifyTag(AppHandHelper.HAND_ADDON_BLADED, (TagState state) => {
                state.Enable().SetString(AppHandHelper.NONE);
            }, false);
        }

        AppHandHelper.RefreshSpriteForMaterial(gameItem);
    }

    /// <summary>
    /// Gold and carbon map to their own sprites, while aluminum or any other string falls back to
    /// the steel sprite. Items without HAND_TAG are left untouched.
    /// </summary>
    public static void RefreshSpriteForMaterial(GameItem gameItem) {
        if (!gameItem.IsTag(AppHandHelper.HAND_TAG)) {
            return;
        }

        string mat = gameItem.GetTagReadonly(AppHandHelper.HAND_MATERIAL).GetString();
        string spriteName;

        if (mat == AppHandHelper.MATERIAL_GOLD_PLATED) {
            spriteName = AppHandHelper.SPRITE_GOLD;
        } else if (mat == AppHandHelper.MATERIAL_CARBON_COMPOSITE) {
            spriteName = AppHandHelper.SPRITE_CARBON;
        } else {
            spriteName = AppHandHelper.SPRITE_STEEL;
        }

        gameItem.SetSpriteAndShape(AppHandHelper.SPRITE_ATLAS, spriteName);
    }

    /// <summary>
    /// Recomputes the expected value from the tags: BASE_VALUE plus one material bonus, one
    /// interface adjustment, one condition penalty, each addon bonus and any set bonus. Returns 0,
    /// not MIN_VALUE, for items without HAND_TAG.
    /// </summary>
    public static int GetCorrectValue(GameItem gameItem) {

        if (!gameItem.IsTag(AppHandHelper.HAND_TAG)) {
            return 0;
        }

        int value = AppHandHelper.BASE_VALUE;

        // Tag strings are compared by exact value, so any string that matches no branch adds
        // nothing.
        string material = gameItem.GetTagReadonly(AppHandHelper.HAND_MATERIAL).GetString();
        string controlInterface = gameItem.GetTagReadonly(AppHandHelper.HAND_INTERFACE).GetString();
        string condition = gameItem.GetTagReadonly(AppHandHelper.HAND_CONDITION).GetString();
        string addonArmored = gameItem.GetTagReadonly(AppHandHelper.HAND_ADDON_ARMORED).GetString();
        string addonBladed = gameItem.GetTagReadonly(AppHandHelper.HAND_ADDON_BLADED).GetString();

        if (material == AppHandHelper.MATERIAL_GOLD_PLATED) {
            value += AppHandHelper.MATERIAL_GOLD_PLATED_BONUS;
        } else if (material == AppHandHelper.MATERIAL_CARBON_COMPOSITE) {
            value += AppHandHelper.MATERIAL_CARBON_COMPOSITE_BONUS;
        }

        if (controlInterface == AppHandHelper.INTERFACE_NEURAL) {
            value += AppHandHelper.INTERFACE_NEURAL_BONUS;
        } else if (controlInterface == AppHandHelper.INTERFACE_EMG_PLUS) {
            value += AppHandHelper.INTERFACE_EMG_PLUS_BONUS;
        } else if (controlInterface == AppHandHelper.INTERFACE_UNSPECIFIED) {
            value += AppHandHelper.INTERFACE_UNSPECIFIED_PENALTY;
        }

        if (condition == AppHandHelper.CONDITION_WEAR) {
            value += AppHandHelper.CONDITION_WEAR_PENALTY;
        } else if (condition == AppHandHelper.CONDITION_DAMAGE) {
            value += AppHandHelper.CONDITION_DAMAGE_PENALTY;
        }

        if (addonArmored == AppHandHelper.ADDON_ARMORED) {
            value += AppHandHelper.ADDON_ARMORED_BONUS;
        }

        if (addonBladed == AppHandHelper.ADDON_BLADED) {
            value += AppHandHelper.ADDON_BLADED_BONUS;
        }

        // The set checks reuse the strings read above. The two sets need different materials, so
        // at most one set bonus can apply.
        if (AppHandHelper.IsTacticalSet(material, controlInterface, condition, addonArmored, addonBladed)) {
            value += AppHandHelper.SET_TACTICAL_BONUS;
        }

        if (AppHandHelper.IsDeluxeSet(material, controlInterface, condition)) {
            value += AppHandHelper.SET_DELUXE_BONUS;
        }

        // Totals below MIN_VALUE, such as -45 for a damaged UNSPECIFIED aluminum hand, are raised
        // to 50; higher totals pass through unchanged.
        return Mathf.Max(value, AppHandHelper.MIN_VALUE);
    }

    /// <summary>
    /// True only for carbon composite with EMG_PLUS or NEURAL, no condition and both addons
    /// present. InitTactical always satisfies it; InitCombat and InitRandom can.
    /// </summary>
    public static bool IsTacticalSet(string material, string controlInterface, string condition, string addonArmored, string addonBladed) {
        return material == AppHandHelper.MATERIAL_CARBON_COMPOSITE
            && (controlInterface == AppHandHelper.INTERFACE_EMG_PLUS || controlInterface == AppHandHelper.INTERFACE_NEURAL)
            && condition == AppHandHelper.NONE
            && addonArmored == AppHandHelper.ADDON_ARMORED
            && addonBladed == AppHandHelper.ADDON_BLADED;
    }

    /// <summary>
    /// True for gold plated, NEURAL and no condition. Addons are not checked, so any addon bonus
    /// stacks with the set bonus.
    /// </summary>
    public static bool IsDeluxeSet(string material, string controlInterface, string condition) {
        return material == AppHandHelper.MATERIAL_GOLD_PLATED
            && controlInterface == AppHandHelper.INTERFACE_NEURAL
            && condition == AppHandHelper.NONE;
    }

    /// <summary>
    /// Adds lines only when the item has HAND_TAG and developer mode is on; otherwise the builder
    /// is left unchanged.
    /// </summary>
    public static void CreateDebugTooltip(RichTextBuilder builder, GameItem item) {
        if (item.IsTag(AppHandHelper.HAND_TAG) && PlayerStore.Instance.devMode) {
            // The value line comes from GetCorrectValue, so it shows the total after the MIN_VALUE
            // floor.
            builder.AddLine("Correct Value " + AppHandHelper.GetCorrectValue(item).ToString(), true);
            builder.AddLine("Material: " + item.GetTagReadonly(AppHandHelper.HAND_MATERIAL).GetString(), true);
            builder.AddLine("Interface: " + item.GetTagReadonly(AppHandHelper.HAND_INTERFACE).GetString(), true);
            builder.AddLine("Marking: " + item.GetTagReadonly(AppHandHelper.HAND_INTERFACE_MARKING).GetString(), true);
            builder.AddLine("Condition: " + item.GetTagReadonly(AppHandHelper.HAND_CONDITION).GetString(), true);
            builder.AddLine("Armored: " + item.GetTagReadonly(AppHandHelper.HAND_ADDON_ARMORED).GetString(), true);
            builder.AddLine("Bladed: " + item.GetTagReadonly(AppHandHelper.HAND_ADDON_BLADED).GetString(), true);

            // The tags are read again for the set checks, so the tooltip names the same set whose
            // bonus GetCorrectValue included.
            string mat = item.GetTagReadonly(AppHandHelper.HAND_MATERIAL).GetString();
            string controlInterface = item.GetTagReadonly(AppHandHelper.HAND_INTERFACE).GetString();
            string cond = item.GetTagReadonly(AppHandHelper.HAND_CONDITION).GetString();
            string armor = item.GetTagReadonly(AppHandHelper.HAND_ADDON_ARMORED).GetString();
            string blade = item.GetTagReadonly(AppHandHelper.HAND_ADDON_BLADED).GetString();

            if (AppHandHelper.IsTacticalSet(mat, controlInterface, cond, armor, blade)) {
                builder.AddLine("Set: Tactical (+" + AppHandHelper.SET_TACTICAL_BONUS.ToString() + ")", true);
            }
            if (AppHandHelper.IsDeluxeSet(mat, controlInterface, cond)) {
                builder.AddLine("Set: Deluxe (+" + AppHandHelper.SET_DELUXE_BONUS.ToString() + ")", true);
            }
        }
    }
}
