/*
 * Decides, for each kind of client, whether that client can spot and call out one item feature.
 * Each public capacity method takes the same (ItemFeature, StoreClient) pair, so any of them can
 * be assigned to a client's canClientExposeFeature, as the debug factories in
 * StoreClientListUnused do with BasicClientExposeCapacity. A capacity method runs a fixed sequence
 * of the shared ClientCanExpose checks and returns true at the first one that passes, or false if
 * none does. The checks branch on the feature's category string and on IsFeatureMatch. Water
 * checks also need a non-empty parent container, and injector checks compare the real and fake
 * condition identifiers. Nothing is stored between calls.
 */
using System;
using UnityEngine;

public class ClientCanExposeFunc
{
    /// <summary>
    /// storeClient is passed along, but neither check in this chain reads it. Only mismatched water
    /// on a non-empty container and any cigarette-category feature are exposed.
    /// </summary>
    public static bool ALLExposeCapacity(ItemFeature itemFeature, StoreClient storeClient)
    {

        if (ClientCanExposeWaterTestingStrip(itemFeature, storeClient))
        {
            return true;
        }
        else if (ClientCanExposeCigarette(itemFeature))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds injectors and chemical purity to the ALLExposeCapacity chain. The chemical branch here
    /// does not consult storeClient.CanExposeChem, so it exposes every mismatched chemical feature.
    /// </summary>
    public static bool OdinExposeCapacity(ItemFeature itemFeature, StoreClient storeClient)
    {
        if (ClientCanExposeWaterTestingStrip(itemFeature, storeClient))
        {
            return true;
        }
        else if (ClientCanExposeCigarette(itemFeature))
        {
            return true;
        }
        else if (ClientCanExposeUnusableInjector(itemFeature))
        {
            return true;
        }
        else if (itemFeature.category.Equals("CATEGORY_CHEMICAL_PURITY") && !itemFeature.IsFeatureMatch())
        {
            return true;
        }
        return false;
    }

    public static bool TradeBoardExposeCapacity(ItemFeature itemFeature, StoreClient storeClient)
    {
        // A category with no key in ItemConditionList.conditionLookup returns false before
        // IsFeatureMatch is evaluated. Every listed category is then exposed on mismatch.
        if (!ItemConditionList.conditionLookup.ContainsKey(itemFeature.category))
        {
            return false;
        }
        else if (itemFeature.category.Equals("CATEGORY_WATER_PURITY") && IsEmptyLiquidContainer(itemFeature))
        {
            return false;
        }
        return !itemFeature.IsFeatureMatch();
    }

    /// <summary>
    /// The chain matches LLClientExposeCapacity except for the water check. Here water is caught
    /// only when its base display is gutterflow or rust, not for every mismatch.
    /// </summary>
    public static bool ScavClientExposeCapacity(ItemFeature itemFeature, StoreClient storeClient)
    {
        if (ClientCanExposeWaterFlashlight(itemFeature, storeClient))
        {
            return true;
        }
        else if (ClientCanExposeCigarette(itemFeature))
        {
            return true;
        }
        else if (ClientCanExposeUnusableInjector(itemFeature))
        {
            return true;
        }
        else if (ClientCanExposeChemPurity(itemFeature, storeClient))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The LL, Sec and Rev chains are identical. Each exposes mismatched water, cigarettes, the
    /// injector cases of ClientCanExposeUnusableInjector, and chemical purity when the client's
    /// CanExposeChem is set.
    /// </summary>
    public static bool LLClientExposeCapacity(ItemFeature itemFeature, StoreClient storeClient)
    {
        if (ClientCanExposeWaterTestingStrip(itemFeature, storeClient))
        {
            return true;
        }
        else if (ClientCanExposeCigarette(itemFeature))
        {
            return true;
        }
        else if (ClientCanExposeUnusableInjector(itemFeature))
        {
            return true;
        }
        else if (ClientCanExposeChemPurity(itemFeature, storeClient))
        {
            return true;
        }
        return false;
    }

    public static bool SecClientExposeCapacity(ItemFeature itemFeature, StoreClient storeClient)
    {
        if (ClientCanExposeWaterTestingStrip(itemFeature, storeClient))
        {
            return true;
        }
        else if (ClientCanExposeCigarette(itemFeature))
        {
            return true;
        }
        else if (ClientCanExposeUnusableInjector(itemFeature))
        {
            return true;
        }
        else if (ClientCanExposeChemPurity(itemFeature, storeClient))
        {
            return true;
        }
        return false;
    }

    public static bool RevClientExposeCapacity(ItemFeature itemFeature, StoreClient storeClient)
    {
        if (ClientCanExposeWaterTestingStrip(itemFeature, storeClient))
        {
            return true;
        }
        else if (ClientCanExposeCigarette(itemFeature))
        {
            return true;
        }
        else if (ClientCanExposeUnusableInjector(itemFeature))
        {
            return true;
        }
        else if (ClientCanExposeChemPurity(itemFeature, storeClient))
        {
            return true;
        }
        return false;
    }

    public static bool TouristClientExposeCapacity(ItemFeature itemFeature, StoreClient storeClient)
    {
        if (ClientCanExposeWaterFlashlight(itemFeature, storeClient))
        {
            return true;
        }
        else if (ClientNoExposeInjector(itemFeature))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// This is the Tourist chain with the CanExposeChem-gated chemical check appended as the last
    /// step.
    /// </summary>
    public static bool ULClientExposeCapacity(ItemFeature itemFeature, StoreClient storeClient)
    {
        if (ClientCanExposeWaterFlashlight(itemFeature, storeClient))
        {
            return true;
        }
        else if (ClientNoExposeInjector(itemFeature))
        {
            return true;
        }
        else if (ClientCanExposeChemPurity(itemFeature, storeClient))
        {
            return true;
        }
        return false;
    }

    public static bool BasicClientExposeCapacity(ItemFeature itemFeature, StoreClient storeClient)
    {
        if (ClientCanExposeWaterFlashlight(itemFeature, storeClient))
        {
            return true;
        }
        else if (ClientCanExposeCigarette(itemFeature))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// A feature with no parent item counts as empty. This makes the water checks return false
    /// without passing null to WaterHelper.IsEmpty.
    /// </summary>
    private static bool IsEmptyLiquidContainer(ItemFeature itemFeature)
    {
        GameItem item = itemFeature.GetParentItem();
        return item == null || WaterHelper.IsEmpty(item);
    }

    /// <summary>
    /// Only mismatched water on a non-empty container can pass, and then only if GetBaseRealDisplay
    /// equals the gutterflow or the rust display. A mismatched feature with any other base display
    /// falls to the final else and returns false.
    /// </summary>
    public static bool ClientCanExposeWaterFlashlight(ItemFeature itemFeature, StoreClient storeClient)
    {
        if (itemFeature.category.Equals("CATEGORY_WATER_PURITY"))
        {
            if (IsEmptyLiquidContainer(itemFeature))
            {
                return false;
            }
            else if (itemFeature.IsFeatureMatch())
            {
                return false;
            }
            else if (itemFeature.GetBaseRealDisplay().Equals(WaterFeatureHelper.GUTTERFLOW_WATER_DISPLAY))
            {
                return true;
            }
            else if (itemFeature.GetBaseRealDisplay().Equals(WaterFeatureHelper.RUST_WATER_DISPLAY))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }
    /// <summary>
    /// Every mismatched water purity feature on a non-empty container is exposed. storeClient is
    /// not read.
    /// </summary>
    public static bool ClientCanExposeWaterTestingStrip(ItemFeature itemFeature, StoreClient storeClient)
    {
        if (itemFeature.category.Equals("CATEGORY_WATER_PURITY"))
        {
            if (IsEmptyLiquidContainer(itemFeature))
            {
                return false;
            }
            else if (itemFeature.IsFeatureMatch())
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    public static bool ClientCanExposeCigarette(ItemFeature itemFeature)
    {
        if (itemFeature.category.Equals("CATEGORY_GENUINE_CIGARETTE"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only mismatched genuine-injector features reach the inner tests. Example: real
    /// expiredInjector shown as counterfeitInjector returns false, while real counterfeitInjector
    /// shown as expiredInjector returns true. Any other real identifier falls through to false.
    /// </summary>
    public static bool ClientCanExposeUnusableInjector(ItemFeature itemFeature)
    {
        if (itemFeature.category.Equals("CATEGORY_GENUINE_INJECTOR") && !itemFeature.IsFeatureMatch())
        {
            // This test has to come before the plain unusableInjector test. Otherwise injectors
            // whose only issue is a recall would be exposed by the next branch.
            if (itemFeature.realCondition.identifier.Equals("unusableInjector") &&
                InsInjectorHelper.IsOnlyIssueRecalled(itemFeature.GetParentItem()))
            {
                return false;
            }
            else if (itemFeature.realCondition.identifier.Equals("unusableInjector"))
            {
                return true;
            }
            else if (itemFeature.realCondition.identifier.Equals("counterfeitInjector") &&
               !itemFeature.fakeCondition.identifier.Equals("unusableInjector"))
            {
                return true;
            }
            else if (itemFeature.realCondition.identifier.Equals("expiredInjector") &&
               !itemFeature.fakeCondition.identifier.Equals("unusableInjector") &&
               !itemFeature.fakeCondition.identifier.Equals("counterfeitInjector"))
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Unlike ClientCanExposeUnusableInjector, this has no category or match check and no
    /// counterfeit case, so a real counterfeitInjector returns false. fakeCondition is read only
    /// when the real identifier is expiredInjector.
    /// </summary>
    public static bool ClientNoExposeInjector(ItemFeature itemFeature)
    {
        if (itemFeature.realCondition.identifier.Equals("unusableInjector") &&
                InsInjectorHelper.IsOnlyIssueRecalled(itemFeature.GetParentItem()))
        {
            return false;
        }
        else if (itemFeature.realCondition.identifier.Equals("unusableInjector"))
        {
            return true;
        }
        else if (itemFeature.realCondition.identifier.Equals("expiredInjector") &&
           !itemFeature.fakeCondition.identifier.Equals("unusableInjector") &&
           !itemFeature.fakeCondition.identifier.Equals("counterfeitInjector"))
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// This single-argument overload returns true for every water purity feature and skips the
    /// emptiness and match checks. The capacity methods above call the two-argument overload
    /// instead.
    /// </summary>
    public static bool ClientCanExposeWaterTestingStrip(ItemFeature itemFeature)
    {
        if (itemFeature.category.Equals("CATEGORY_WATER_PURITY"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A matching chemical feature returns false before storeClient is touched. A mismatched one is
    /// exposed only if the client's CanExposeChem flag is true.
    /// </summary>
    public static bool ClientCanExposeChemPurity(ItemFeature itemFeature, StoreClient storeClient)
    {
        if (itemFeature.category.Equals("CATEGORY_CHEMICAL_PURITY"))
        {
            if (itemFeature.IsFeatureMatch())
            {
                return false;
            }
            else if (storeClient.CanExposeChem)
            {
                return true;
            }
        }
        return false;
    }

}
