using System;

public class GeneticHelper
{
    // Allele mutation parameters
    public const float MUTATION_CHANCE = 0.15f;          // % chance per gene per parent
    public const float MUTATION_BASE_RANGE = 0.08f;      // base mutation range strength
    public const float MUTATION_RESIST_SCALE = 2f;       // higher values build resistance faster as values drift
    
    // Trait tags
    public const string ALLELE_A_SUFFIX = "_ALLELE_A";
    public const string ALLELE_B_SUFFIX = "_ALLELE_B";
    public const string PARTNER_ALLELE_A_SUFFIX = "_PARTNER_ALLELE_A";
    public const string PARTNER_ALLELE_B_SUFFIX = "_PARTNER_ALLELE_B";
    public const string BONUS_SUFFIX = "_BONUS";
    public const string BONUS_PERCENT_SUFFIX = "_BONUS_PERCENT";
    
    #region Stat helpers

    public static float GetExpressedValue(GameItem item, string geneID)
    {
        // Only the A allele tag is checked. B is assumed to exist alongside it.
        if (string.IsNullOrEmpty(geneID) || !item.IsTag(geneID + ALLELE_A_SUFFIX))
        {
            UnityEngine.Debug.LogWarning($"[GeneticHelper] GetExpressedValue: invalid or uninitialized gene ID '{geneID}' on item '{item?.identifier}'.");
            return 0f;
        }
        
        float geneAllele_A = item.GetTagReadonly(geneID + ALLELE_A_SUFFIX).GetFloat();
        float geneAllele_B = item.GetTagReadonly(geneID + ALLELE_B_SUFFIX).GetFloat();
        // The expressed value is the plain mean of both alleles, e.g. A 8 and B 12 give 10.
        float geneExpressed = (geneAllele_A + geneAllele_B) / 2;
        
        return geneExpressed;
    }

    public static float GetCurrentStat(GameItem item, string geneID)
    {
        if (string.IsNullOrEmpty(geneID) || !item.IsTag(geneID + ALLELE_A_SUFFIX))
        {
            UnityEngine.Debug.LogWarning($"[GeneticHelper] GetCurrentStat: invalid or uninitialized gene ID '{geneID}' on item '{item?.identifier}'.");
            return 0f;
        }
        
        float geneExpressed = GetExpressedValue(item, geneID);
        float geneBonusValue = item.GetTagReadonly(geneID + BONUS_SUFFIX).GetFloat();
        float geneBonusPercent = item.GetTagReadonly(geneID + BONUS_PERCENT_SUFFIX).GetFloat();
        // The bonus percent is a fraction, not whole percent. Expressed 10, bonus 2 and percent
        // 0.5 give (10 + 2) × 1.5 = 18.
        float currentGene = (geneExpressed + geneBonusValue) * (1 + geneBonusPercent);
        
        return currentGene;
    }
    
    public static void ModBonusValue(GameItem item, string geneID, float bonusDelta)
    {
        if (string.IsNullOrEmpty(geneID) || !item.IsTag(geneID + ALLELE_A_SUFFIX))
        {
            UnityEngine.Debug.LogWarning($"[GeneticHelper] ModBonusValue: invalid or uninitialized gene ID '{geneID}' on item '{item?.identifier}'.");
            return;
        }

        item.ModifyTag(geneID + BONUS_SUFFIX, state =>
        {
            float newValue = state.GetFloat() + bonusDelta;
            // A bonus summing to exactly 0 disables the tag. It is re-enabled on the next nonzero
            // change.
            if (newValue == 0) state.Disable().SetFloat(0);
            else state.Enable().SetFloat(newValue);
        });
    }

    public static void ModBonusPercent(GameItem item, string geneID, float percentDelta)
    {
        if (string.IsNullOrEmpty(geneID) || !item.IsTag(geneID + ALLELE_A_SUFFIX))
        {
            UnityEngine.Debug.LogWarning($"[GeneticHelper] ModBonusPercent: invalid or uninitialized gene ID '{geneID}' on item '{item?.identifier}'.");
            return;
        }

            item.ModifyTag(geneID + BONUS_PERCENT_SUFFIX, state =>
        {
            float newValue = state.GetFloat() + percentDelta;
            if (newValue == 0) state.Disable().SetFloat(0);
            else state.Enable().SetFloat(newValue);
        });
    }

    #endregion

    #region Initialization

    public static void InitGenetics(GameItem item, AnimalSpecies species)
    {
        foreach (string geneID in species.geneticTraitIDs)
        {
            // Every id in geneticTraitIDs needs an entry in geneticBaseValues.
            float baseValue = species.geneticBaseValues[geneID];
            
            // Randomize alleles around the base value
            float alleleA = RandomizeAllele(baseValue);
            float alleleB = RandomizeAllele(baseValue);
            
            // Set alleles
            item.ModifyTag(geneID + ALLELE_A_SUFFIX, state =>
            {
                state.Enable().SetFloat(alleleA);
            });
            item.ModifyTag(geneID + ALLELE_B_SUFFIX, state =>
            {
                state.Enable().SetFloat(alleleB);
            });
            
            // Expressed value is the average (backward-compatible gene tag)
            item.ModifyTag(geneID, state =>
            {
                // Keeps the plain geneID tag in step with the alleles for readers of the single
                // value.
                state.Enable().SetFloat((alleleA + alleleB) / 2);
            });
        }
    }

    public static void SetToDefault(GameItem item, AnimalSpecies species)
    {
        foreach (string geneID in species.geneticTraitIDs)
        {
            float baseValue = species.geneticBaseValues[geneID];
            
            item.ModifyTag(geneID + ALLELE_A_SUFFIX, state =>
            {
                state.Enable().SetFloat(baseValue);
            });
            item.ModifyTag(geneID + ALLELE_B_SUFFIX, state =>
            {
                state.Enable().SetFloat(baseValue);
            });
            
            item.ModifyTag(geneID, state =>
            {
                state.Enable().SetFloat(baseValue);
            });
        }
        
        // Reset volatile stats to fully restored based on restored expressed values
        float maxHealth = GetExpressedValue(item, "ANIMAL_MAX_HEALTH_TAG");
        item.ModifyTag("ANIMAL_HEALTH_TAG", state =>
        {
            state.Enable().SetFloat(maxHealth);
        });
        
        float fertility = GetExpressedValue(item, "ANIMAL_FERTILITY_TAG");
        item.ModifyTag("ANIMAL_CURRENT_FERTILITY_TAG", state =>
        {
            state.Enable().SetFloat(fertility);
        });
    }

    // Calculates a random allele value around the base value
    private static float RandomizeAllele(float baseValue)
    {
        // Random multiplier between 0.5x and 1.5x, averaged with another 0.5x - 1.5x roll
        float v1 = (float)RNG.GetRandomDouble(0.5f, 1.5f);
        // Each roll spans 0.5 to 1.5, and averaging two rolls clusters results near the base. Base
        // 10 with rolls 0.6 and 1.2 gives 9, within a range of 5 to 15.
        float v2 = (float)RNG.GetRandomDouble(0.5f, 1.5f);
        return baseValue * ((v1 + v2) / 2f);
    }

    #endregion

    #region Breeding

    // Stores the male partner's genes on the female so they can be combined with
    // the female's own genes when offspring are spawned
    public static void StorePartnerGenes(GameItem female, GameItem male, AnimalSpecies species)
    {
        foreach (string geneID in species.geneticTraitIDs)
        {
            // Only the male's alleles are copied, not bonuses. Calling again overwrites the
            // previous partner.
            float partnerAlleleA = male.GetTagReadonly(geneID + ALLELE_A_SUFFIX).GetFloat();
            float partnerAlleleB = male.GetTagReadonly(geneID + ALLELE_B_SUFFIX).GetFloat();

            female.ModifyTag(geneID + PARTNER_ALLELE_A_SUFFIX, state =>
            {
                state.Enable().SetFloat(partnerAlleleA);
            });
            female.ModifyTag(geneID + PARTNER_ALLELE_B_SUFFIX, state =>
            {
                state.Enable().SetFloat(partnerAlleleB);
            });
        }
    }

    // Clears the stored partner genes from the female (called on birth)
    public static void ClearPartnerGenes(GameItem female, AnimalSpecies species)
    {
        foreach (string geneID in species.geneticTraitIDs)
        {
            female.ModifyTag(geneID + PARTNER_ALLELE_A_SUFFIX, state =>
            {
                // Disabled only, so the old values stay stored. StorePartnerGenes must run before
                // the next ApplyInheritedGenetics.
                state.Disable();
            });
            female.ModifyTag(geneID + PARTNER_ALLELE_B_SUFFIX, state =>
            {
                state.Disable();
            });
        }
    }

    #region Offspring Genetics

    // Selects one of two parent alleles per position (pedigree-style) and applies mutation
    public static void ApplyInheritedGenetics(GameItem child, GameItem mother, AnimalSpecies species)
    {
        foreach (string geneID in species.geneticTraitIDs)
        {
            float baseValue = species.geneticBaseValues[geneID];
            
            // Get one allele from each parent
            float motherAlleleA = mother.GetTagReadonly(geneID + ALLELE_A_SUFFIX).GetFloat();
            float motherAlleleB = mother.GetTagReadonly(geneID + ALLELE_B_SUFFIX).GetFloat();
            // Requires StorePartnerGenes to have run on the mother. Allele A always comes from the
            // mother and allele B from the partner.
            float partnerAlleleA = mother.GetTagReadonly(geneID + PARTNER_ALLELE_A_SUFFIX).GetFloat();
            float partnerAlleleB = mother.GetTagReadonly(geneID + PARTNER_ALLELE_B_SUFFIX).GetFloat();
            
            // Randomly select one allele from each parent
            float inheritedAlleleA = RNG.Roll(50) ? motherAlleleA : motherAlleleB;
            float inheritedAlleleB = RNG.Roll(50) ? partnerAlleleA : partnerAlleleB;
            
            // Apply mutations
            inheritedAlleleA = MutateAllele(inheritedAlleleA, baseValue);
            // Each allele mutates independently against the species base, not against the parent's
            // value.
            inheritedAlleleB = MutateAllele(inheritedAlleleB, baseValue);
            
            // Set as child's alleles
            child.ModifyTag(geneID + ALLELE_A_SUFFIX, state =>
            {
                state.Enable().SetFloat(inheritedAlleleA);
            });
            child.ModifyTag(geneID + ALLELE_B_SUFFIX, state =>
            {
                state.Enable().SetFloat(inheritedAlleleB);
            });
            
            // Expressed value is the average (backward-compatible gene tag)
            float expressedValue = (inheritedAlleleA + inheritedAlleleB) / 2;
            child.ModifyTag(geneID, state =>
            {
                state.Enable().SetFloat(expressedValue);
            });
        }
    }

    // Mutates an allele value with a chance to randomly change
    // Mutation strength scales with how far the value has drifted from the species base value
    // (more resistant the further it is), so fine-tuning via mutation becomes harder over generations
    public static float MutateAllele(float value, float baseValue)
    {
        // The 0.15 fraction becomes a whole-number roll of 15, and most calls return the value
        // unchanged.
        if (!RNG.Roll((int)(MUTATION_CHANCE * 100)))
            return value;
        
        // Mutation resistance: 0 = at base value (fully mutable), approaches 1 as it drifts
        // further away (the greater the drift, the stronger the resistance)
        float mutationResistance = GetMutationResistance(value, baseValue);
        
        // Effective mutation range shrinks as resistance builds
        float mutationRange = MUTATION_BASE_RANGE * (1f - mutationResistance);
        // Big mutations triple the already-shrunk range, so resistance still applies to them.
        if (RNG.Roll(5))
        {
            // A big mutation
            mutationRange *= 3f;
        }

        // Random change: -range to +range
        float mutation = (float)RNG.GetRandomDouble(-mutationRange, mutationRange);

        // Nudge: if away from base, slightly bias toward base
        if (value > baseValue)
            mutation -= mutationRange * 0.25f * mutationResistance;
        else if (value < baseValue)
            mutation += mutationRange * 0.25f * mutationResistance;
            
        // The mutation is relative to the value and floored at 0.01. For base 10 and value 15,
        // resistance is 0.5, range is 0.04 and the nudge is -0.005, so a +0.02 roll gives 15 ×
        // 1.015 = 15.225.
        return Math.Max(0.01f, value + (value * mutation));
    }
    
    // Calculates how resistant an allele has become to further mutation (0 = at base value,
    // higher = further drifted from base, with diminishing returns)
    public static float GetMutationResistance(float currentValue, float baseValue)
    {
        float deviationRatio = Math.Abs(currentValue - baseValue) / baseValue;
        // Resistance is 0 at the base and approaches but never reaches 1. A 50% drift with scale 2
        // gives 1 - 1/2 = 0.5.
        return 1f - (1f / (1f + deviationRatio * MUTATION_RESIST_SCALE));
    }
    #endregion

    #endregion

    #region Debug Functions

    public static void SetTrait(GameItem item, AnimalSpecies species, string geneID, float multiplier)
    {
        // A missing base value falls back to 1, so the multiplier becomes the absolute trait
        // value.
        float baseValue = species.geneticBaseValues.TryGetValue(geneID, out float value) ? value : 1f;
        float traitValue = baseValue * multiplier;
        
        // Set both alleles to the same value for a homozygous gene
        item.ModifyTag(geneID + ALLELE_A_SUFFIX, state =>
        {
            state.Enable().SetFloat(traitValue);
        });
        item.ModifyTag(geneID + ALLELE_B_SUFFIX, state =>
        {
            state.Enable().SetFloat(traitValue);
        });
        
        // Expressed value is the average (backward-compatible gene tag)
        item.ModifyTag(geneID, state =>
        {
            state.Enable().SetFloat(traitValue);
        });
    }
    
    #endregion
}
