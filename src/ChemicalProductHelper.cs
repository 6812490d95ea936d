/*
 * Grades a chemical product by the share of its activating ingredient in its total volume, and
 * stores the result both as a purity ratio tag and as a purity item feature. InitChemicalProduct
 * marks the item and records which liquid is the activator, then calls GradeProduct. GradeProduct
 * does nothing unless that marker tag is already set. GradeProduct maps the ratio onto one of
 * seven conditions through SetPurityFeature, which creates the feature on first use and updates it
 * in place after that. Later calls read the feature back: WillAcceptNarcotic filters by condition,
 * GetChemicalFeatureDialog builds the reveal dialogue, and GetGradeNumber ranks condition ids from
 * 0 to 6.
 */
using System;

// Helper for chemical product purity, grading, and feature display.
public class ChemicalProductHelper
{
    // Tag identifying the ingredient used to boost potency.
    public const string ACTIVATE_INGREDIENT_TAG = "ACTIVATE_INGREDIENT_TAG";
    // Tag identifying whether this item is a chemical product with purity grading.
    public const string CHEMICAL_PRODUCT_TAG = "CHEMICAL_PRODUCT_TAG";
    // Tag holding the computed purity ratio (0-100) of the product.
    public const string CHEMICAL_PRODUCT_PURITY_TAG = "CHEMICAL_PRODUCT_PURITY_TAG";

    // Numeric grade constants.
    public const int PURE_GRADE = 99;
    /// <summary>
    /// Lower bounds in percent, checked from the top down in GradeProduct, so a ratio of exactly
    /// 90.0 is pharma grade while 89.9 is near pharma.
    /// </summary>
    public const int PHARMA_GRADE = 90;
    public const int NEAR_PHARMA_GRADE = 80;
    public const int STREET_STANDARD_GRADE = 60;
    public const int CUT_PRODUCT_GRADE = 45;
    public const int JUNK_GRADE = 30;
    /// <summary>
    /// GradeProduct never compares against this floor; its final else catches every ratio below 30,
    /// including negative ones.
    /// </summary>
    public const int STARCH_GRADE = 0;

    // String identifiers for the condition grades.
    public const string CONDITION_LAB_PURE = "lab_pure";
    /// <summary>
    /// These ids are compared with ItemCondition.identifier values, so the comparisons in this
    /// class only match if the conditions made by ItemConditionList carry these exact strings.
    /// </summary>
    public const string CONDITION_PHARMA_GRADE = "pharma_grade";
    public const string CONDITION_NEAR_PHARMA = "near_pharma";
    public const string CONDITION_STREET_STANDARD = "street_standard";
    public const string CONDITION_CUT_PRODUCT = "cut_product";
    public const string CONDITION_JUNK_GRADE = "junk_grade";
    public const string CONDITION_STARCH_GRADE = "starch_grade";

    // Returns the numeric grade for a condition id, or -1 if unknown.
    public static int GetGradeNumber(string conditionId)
    {
        // Ranks follow the same order as the percent floors, from 6 for lab pure down to 0 for
        // starch; a null or unlisted id falls to default.
        switch (conditionId)
        {
            case CONDITION_LAB_PURE:
                return 6;
            case CONDITION_PHARMA_GRADE:
                return 5;
            case CONDITION_NEAR_PHARMA:
                return 4;
            case CONDITION_STREET_STANDARD:
                return 3;
            case CONDITION_CUT_PRODUCT:
                return 2;
            case CONDITION_JUNK_GRADE:
                return 1;
            case CONDITION_STARCH_GRADE:
                return 0;
            default:
                // -1 sits below every real rank, so an unknown or empty id compares as worse than
                // starch.
                return -1;
        }
    }

    // Returns the difference in grade numbers between two condition ids.
    public static int GetGradeDifference(string conditionIdA, string conditionIdB)
    {
        // Positive when A is the better grade: lab_pure against street_standard gives 6 - 3 = 3,
        // and junk_grade against an unknown id gives 1 - (-1) = 2.
        return GetGradeNumber(conditionIdA) - GetGradeNumber(conditionIdB);
    }

    // Initializes a new chemical product on a GameItem with a given liquid ingredient tag.
    public static void InitChemicalProduct(GameItem item, string liquidId)
    {
        // The marker tag has to be on before the GradeProduct call below, because GradeProduct
        // returns early without it.
        item.EnableTag(CHEMICAL_PRODUCT_TAG, false);

        item.ModifyTag(ACTIVATE_INGREDIENT_TAG, (state) =>
        {
            // The stored value is the liquid id; GradeProduct later turns it into the name of the
            // tag holding that liquid's amount.
            state.Enable().SetString(liquidId);
        });

        GradeProduct(item);
    }

    // Gets the chemical purity item feature from an item.
    public static ItemFeature GetChemicalFeature(GameItem item)
    {
        // Uses the same category string that SetPurityFeature creates, so an item has this feature
        // only once it has been graded; GetCurrentChemicalConditionId treats a null result as no
        // feature.
        return item.FindItemFeatureByCategory("CATEGORY_CHEMICAL_PURITY");
    }

    // Gets the current chemical condition id of an item (by its feature).
    public static string GetCurrentChemicalConditionId(GameItem item)
    {
        ItemFeature itemFeatureChemicalPurity = GetChemicalFeature(item);
        if (itemFeatureChemicalPurity == null)
        {
            // An empty string, not null, signals that no purity feature exists, and GetGradeNumber
            // ranks it -1.
            return "";
        }
        return itemFeatureChemicalPurity.GetCurrentItemCondition().identifier;
    }

    // Sets the purity feature with real and fake conditions.
    public static void SetPurityFeature(GameItem item, ItemCondition realCondition, ItemCondition fakeCondition)
    {
        // Reusing an existing feature means regrading replaces its conditions instead of adding a
        // second purity feature.
        ItemFeature itemFeature = item.FindItemFeatureByCategory("CATEGORY_CHEMICAL_PURITY");

        if (itemFeature == null)
        {
            itemFeature = new ItemFeature("CATEGORY_CHEMICAL_PURITY");
            itemFeature.identifier = "chemical_purity";
            item.AddItemFeature(itemFeature);
        }

        // The argument order is fake condition first, then real.
        itemFeature.SetConditions(fakeCondition, realCondition);

        // The flag is only ever set to true here; when real and fake differ, it keeps whatever
        // value it already had.
        if (realCondition.identifier.Equals(fakeCondition.identifier))
        {
            itemFeature.isFeatureMatch = true;
        }
    }

    // Sets the purity feature with a single condition for both real and fake.
    public static void SetPurityFeature(GameItem item, ItemCondition condition)
    {
        // Passing one condition as both real and fake always sets the match flag.
        SetPurityFeature(item, condition, condition);
    }

    // Grades the product based on ingredient density vs total volume.
    public static void GradeProduct(GameItem item)
    {
        // Items that never went through InitChemicalProduct, or that lack the marker tag, are left
        // unchanged.
        if (!item.IsTag(CHEMICAL_PRODUCT_TAG))
        {
            return;
        }

        // Get amount of the activating ingredient in the product.
        string activatorId = item.GetTagReadonly(ACTIVATE_INGREDIENT_TAG).GetString();
        // Reads the activator's amount from the tag whose name Liquid.GetCurrentPartFromId derives
        // from the stored liquid id.
        int usedForming = item.GetTagReadonly(Liquid.GetCurrentPartFromId(activatorId)).GetInt();
        int totalVolume = ChemicalHelper.GetTotalVolume(item);
        // The cast keeps the fraction: 45 units of activator in a total of 50 gives 0.9, which is
        // 90 after scaling, and 90 is pharma grade. If the total volume is 0, the result is
        // infinity (lab pure) or, for 0/0, NaN, which fails every comparison and ends as starch.
        double purityRatio = usedForming / (double)totalVolume;
        purityRatio *= 100.0;

        // The ratio is saved before the condition is chosen; GetPurity reads this value back.
        item.ModifyTag(CHEMICAL_PRODUCT_PURITY_TAG, (state) =>
        {
            state.Enable().SetDouble(purityRatio);
        });

        // The first threshold that passes wins. For example, 72.5 fails 99, 90 and 80, then passes
        // 60 and becomes street standard.
        if (purityRatio >= PURE_GRADE)
        {
            SetPurityFeature(item, ItemConditionList.CreateLabPure());
            return;
        }
        else if (purityRatio >= PHARMA_GRADE)
        {
            SetPurityFeature(item, ItemConditionList.CreatePharmaGrade());
            return;
        }
        else if (purityRatio >= NEAR_PHARMA_GRADE)
        {
            SetPurityFeature(item, ItemConditionList.CreateNearPharma());
            return;
        }
        else if (purityRatio >= STREET_STANDARD_GRADE)
        {
            SetPurityFeature(item, ItemConditionList.CreateStreetStandard());
            return;
        }
        else if (purityRatio >= CUT_PRODUCT_GRADE)
        {
            SetPurityFeature(item, ItemConditionList.CreateCutProduct());
            return;
        }
        else if (purityRatio >= JUNK_GRADE)
        {
            SetPurityFeature(item, ItemConditionList.CreateJunkGrade());
            return;
        }
        else
        {
            SetPurityFeature(item, ItemConditionList.CreateStarchGrade());
        }
    }

    // Gets the purity ratio (0-100) of a chemical product item.
    public static double GetPurity(GameItem gameItem)
    {
        // Items that were never graded report 0.0, the same value as a product with no activator.
        if (gameItem.IsTag(CHEMICAL_PRODUCT_PURITY_TAG))
        {
            return gameItem.GetTagReadonly(CHEMICAL_PRODUCT_PURITY_TAG).GetDouble();
        }
        return 0.0;
    }

    // Gets the Dialogue for a chemical feature exposure.
    public static Dialogue GetChemicalFeatureDialog(ItemFeature itemFeature)
    {
        Dialogue dialogue = new Dialogue();
        // A feature with no parent item yields null rather than an empty dialogue.
        GameItem gameItem = itemFeature.GetParentItem();
        if (gameItem == null)
        {
            return null;
        }
        // Real and fake conditions come from the item's purity feature looked up by category, not
        // from the itemFeature argument.
        ItemCondition realCondition = GetChemicalFeature(gameItem).realCondition;
        ItemCondition fakeCondition = GetChemicalFeature(gameItem).fakeCondition;
        // A real condition with a higher modValue than the displayed fake one takes this branch.
        // It adds 3 reputation to the current client's faction, if there is a client, and then
        // exposes the feature.
        if (realCondition.modValue > fakeCondition.modValue)
        {
            dialogue.SetStartAction(() =>
            {
                if (PlayerStore.Instance.currentClientInstance != null)
                {
                    StoreReputation.ModReputation(PlayerStore.Instance.currentClientInstance.GetClientBlueprint().clientFaction, 3, true);
                }
                itemFeature.ExposeFeature(false);
            })
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("chem_purity_higher_player"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("chem_purity_higher_client"));
            return dialogue;
        }

        // In every other case the feature is exposed with no reputation change, and the lines
        // depend only on the real condition.
        dialogue.SetStartAction(() =>
        {
            itemFeature.ExposeFeature(false);
        });
        if (realCondition.identifier.Equals(CONDITION_STARCH_GRADE))
        {
            dialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("chem_starch_player"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("chem_client_lower_price"));
        }
        else if (realCondition.identifier.Equals(CONDITION_JUNK_GRADE))
        {
            dialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("chem_junk_player"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("chem_client_lower_price"));
        }
        else if (realCondition.identifier.Equals(CONDITION_CUT_PRODUCT))
        {
            dialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("chem_cut_player"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("chem_cut_client"));
        }
        else if (realCondition.identifier.Equals(CONDITION_STREET_STANDARD))
        {
            dialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("chem_street_player"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("chem_client_didnt_know"));
        }
        else if (realCondition.identifier.Equals(CONDITION_NEAR_PHARMA))
        {
            dialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("chem_near_pharma_player"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("chem_client_didnt_know"));
        }
        else if (realCondition.identifier.Equals(CONDITION_PHARMA_GRADE))
        {
            dialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("chem_pharma_player"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("chem_client_didnt_know"));
        }
        else
        {
            // Lab pure has no branch above, so it gets this text along with any unlisted id.
            dialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("chem_incorrect_player"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("chem_incorrect_client"));
        }
        return dialogue;
    }

    // Returns whether a narcotic is acceptable for a deal, checking grade.
    public static bool WillAcceptNarcotic(GameItem item, int grade = 1)
    {
        // Items without the chemical marker tag are refused at every grade.
        if (!item.IsTag(CHEMICAL_PRODUCT_TAG))
        {
            return false;
        }

        // Relies on the purity feature being present, which GradeProduct creates once the marker
        // tag is set.
        string conditionId = GetChemicalFeature(item).GetCurrentItemCondition().identifier;

        // Starch and junk are refused at every grade.
        if (conditionId.Equals(CONDITION_STARCH_GRADE)
            || conditionId.Equals(CONDITION_JUNK_GRADE))
        {
            return false;
        }

        // grade sets how strict the check is. At 1 or below, cut product and better pass; at 2,
        // street standard and better; at 3 or above, only near pharma and better. For example,
        // grade 2 with cut_product returns false.
        if (grade >= 2 && conditionId.Equals(CONDITION_CUT_PRODUCT))
        {
            return false;
        }

        if (grade >= 3 && conditionId.Equals(CONDITION_STREET_STANDARD))
        {
            return false;
        }

        return true;
    }

    // Returns whether a GameItem has chemical purity.
    public static bool HasChemicalPurity(GameItem item)
    {
        // Checks only the marker tag, not whether a purity feature has been created yet.
        return item.IsTag(CHEMICAL_PRODUCT_TAG);
    }
}
