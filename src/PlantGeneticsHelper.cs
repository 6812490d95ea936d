/*
 * Keeps plant seed genetics and DNA disk state in item tags and derives everything else from those
 * tags. Each trait's rank lives in its own integer tag, accumulated heat in another, and a disk's
 * trait id, rank and uses in three more; every rank write goes through SetTraitRank, which then
 * re-evaluates whether the seed counts as modified. Complexity plus heat feeds the progress and
 * success formulas, and a chain of checks decides whether a trait may be applied or a disk fits a
 * seed. Trait hooks run over a seed's current traits, or over a crop's innate traits for factory
 * output, and the tooltip builders render the same data as scanner readouts and disk descriptions.
 */
using System.Collections.Generic;
using System.Text;

public static class PlantGeneticsHelper
{
    /// <summary>
    /// Joined with a trait id to form the tag that holds that trait's rank as an integer; see
    /// TraitTag.
    /// </summary>
    public const string TRAIT_TAG_PREFIX = "PLANT_TRAIT_";
    /// <summary>
    /// Tag holding the seed's accumulated heat, which GetEffectiveComplexity adds on top of its
    /// trait complexity.
    /// </summary>
    public const string GENETIC_HEAT_INT = "GENETIC_HEAT_INT";

    /// <summary>
    /// A disk is recognised only by this tag; the trait, rank and uses tags below are read only
    /// once the disk carries a trait id.
    /// </summary>
    public const string DNA_DISK_TAG = "DNA_DISK_TAG";
    public const string DNA_DISK_TRAIT_STRING = "DNA_DISK_TRAIT_STRING";
    public const string DNA_DISK_RANK_INT = "DNA_DISK_RANK_INT";
    public const string DNA_DISK_USES_INT = "DNA_DISK_USES_INT";

    /// <summary>
    /// Base heat per operation; AddHeat adds the absolute complexity of the trait involved on top
    /// of it.
    /// </summary>
    public const int HEAT_PER_OPERATION = 2;
    /// <summary>
    /// The progress and success constants feed GetOperationProgress and GetSuccessChance, both
    /// scaled by effective complexity floored at zero.
    /// </summary>
    public const int OPERATION_BASE_PROGRESS = 20;
    public const int OPERATION_PROGRESS_PER_COMPLEXITY = 4;
    public const int OPERATION_BASE_SUCCESS = 95;
    public const int OPERATION_SUCCESS_PENALTY_PER_COMPLEXITY = 5;
    public const int OPERATION_MIN_SUCCESS = 5;

    /// <summary>
    /// Ranks scale sub-linearly: rank 16 gives 16^0.75 = 8 times the rank-one value.
    /// </summary>
    public const float RANK_EXPONENT = 0.75f;
    /// <summary>
    /// Floor for a scaled negative percent, so a stat is never reduced by a full 100 percent or
    /// more.
    /// </summary>
    public const float MIN_RANKED_PERCENT = -99.99f;
    /// <summary>
    /// Floor for the product in GetStatMultiplier, keeping the multiplier above zero however many
    /// reducing traits stack.
    /// </summary>
    public const float MIN_STAT_MULTIPLIER = 0.000100016594f;

    public static string DISK_BLANK_NAME => PlantGeneticsText.DiskName();

    /// <summary>
    /// Returns 0 for rank zero or below, so an absent trait scales to nothing; rank 1 gives 1.
    /// </summary>
    public static float RankScale(int rank)
    {
        if (rank <= 0) return 0f;
        return UnityEngine.Mathf.Pow(rank, RANK_EXPONENT);
    }

    /// <summary>
    /// Example: 10 percent at rank one and rank 16 gives 80; -50 at rank 16 gives -400, which the
    /// floor clamps to -99.99.
    /// </summary>
    public static float RankedPercent(float percentAtRankOne, int rank)
    {
        if (rank <= 0) return 0f;
        return UnityEngine.Mathf.Max(MIN_RANKED_PERCENT, percentAtRankOne * RankScale(rank));
    }

    private static readonly int[] ROMAN_VALUES = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
    private static readonly string[] ROMAN_SYMBOLS = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

    /// <summary>
    /// Ranks 1 to 3999 become Roman numerals; zero, negatives and 4000 or more fall back to decimal
    /// digits.
    /// </summary>
    public static string RankLabel(int rank)
    {
        if (rank <= 0 || rank >= 4000) return rank.ToString();
        StringBuilder result = new StringBuilder();
        // Greedy walk from the largest value down: 14 takes X (leaving 4), then IV, giving "XIV".
        for (int i = 0; i < ROMAN_VALUES.Length; i++)
        {
            while (rank >= ROMAN_VALUES[i])
            {
                result.Append(ROMAN_SYMBOLS[i]);
                rank -= ROMAN_VALUES[i];
            }
        }
        return result.ToString();
    }

    public static string TraitTag(string traitId)
    {
        return TRAIT_TAG_PREFIX + traitId;
    }

    /// <summary>
    /// Returns 0 for a null item or a missing tag, so callers can treat "no trait" and "rank zero"
    /// the same way.
    /// </summary>
    public static int GetTraitRank(GameItem item, string traitId)
    {
        if (item == null || !item.IsTag(TraitTag(traitId))) return 0;
        return item.GetTagReadonly(TraitTag(traitId)).GetInt();
    }

    /// <summary>
    /// A rank of zero or below disables the tag instead of storing that number. Every write re-runs
    /// RefreshModifiedType, which keeps the seed's item type in line with its current ranks.
    /// </summary>
    public static void SetTraitRank(this GameItem item, string traitId, int rank)
    {
        if (rank <= 0) item.DisableTag(TraitTag(traitId));
        else item.ModifyTag(TraitTag(traitId), (state) => state.Enable().SetInt(rank));
        RefreshModifiedType(item);
    }

    /// <summary>
    /// A seed counts as modified when any registered trait's rank differs from the crop's innate
    /// rank, in either direction. A seed whose plant cannot be resolved is never modified.
    /// </summary>
    public static bool IsModified(GameItem seed)
    {
        PlantDefinition plant = HydroponicHelper.GetPlant(seed);
        if (plant == null) return false;
        // For the nutrifruit crop, once PlantList reports it freed, the infertile trait is ignored
        // here, so a difference in that one trait alone does not mark the seed as modified.
        bool nutrifruitFreed = plant.id == "nutrifruit_seed" && PlantList.IsNutrifruitFreed();
        foreach (PlantTrait trait in PlantTraitRegistry.All)
        {
            if (nutrifruitFreed && trait.id == "infertile") continue;
            if (GetTraitRank(seed, trait.id) != plant.GetInnateRank(trait.id)) return true;
        }
        return false;
    }

    /// <summary>
    /// Only items tagged as seeds are touched; disks and other items return at once.
    /// </summary>
    public static void RefreshModifiedType(GameItem seed)
    {
        if (seed == null || !seed.IsTag("SEED_ITEM_TAG")) return;
        if (IsModified(seed)) seed.SetGameItemType("MODIFIED_SEED");
        else seed.RemoveGameItemType("MODIFIED_SEED");
        // Runs after the type update on every refresh, so the nutrifruit strain sees the freshly
        // computed type.
        PlantList.RefreshNutrifruitStrain(seed);
    }

    /// <summary>
    /// Lists traits in registry order and drops every trait at rank zero; an empty list comes back
    /// for a null item.
    /// </summary>
    public static List<(PlantTrait trait, int rank)> GetTraits(GameItem item)
    {
        List<(PlantTrait, int)> result = new List<(PlantTrait, int)>();
        if (item == null) return result;
        foreach (PlantTrait trait in PlantTraitRegistry.All)
        {
            int rank = GetTraitRank(item, trait.id);
            if (rank > 0) result.Add((trait, rank));
        }
        return result;
    }

    public static bool HasAnyTrait(GameItem item)
    {
        return GetTraits(item).Count > 0;
    }

    /// <summary>
    /// Writes only the ranks listed as innate and leaves other trait tags as they are, then resets
    /// heat to zero.
    /// </summary>
    public static void InitInnateTraits(GameItem seed, PlantDefinition plant)
    {
        if (plant == null) return;
        foreach (KeyValuePair<string, int> entry in plant.innateTraits)
        {
            SetTraitRank(seed, entry.Key, entry.Value);
        }
        ClearHeat(seed);
    }

    /// <summary>
    /// Multiplies one factor per trait: +20 and -50 percent give 1.2 × 0.5 = 0.6. With no traits
    /// the result is 1.
    /// </summary>
    public static float GetStatMultiplier(GameItem seed, string stat)
    {
        float multiplier = 1f;
        foreach ((PlantTrait trait, int rank) in GetTraits(seed))
        {
            multiplier *= 1f + (trait.GetStatPercent(stat, rank) / 100f);
        }
        return UnityEngine.Mathf.Max(MIN_STAT_MULTIPLIER, multiplier);
    }

    /// <summary>
    /// Adding or removing ranks relative to the innate rank both raise complexity, and the offset
    /// term counts the full rank, not just the gained part. Example: complexity 3, innate 1, rank 4
    /// adds 9; complexity -3, innate 2, rank 0 adds 3 × 2 = 6 instead of lowering the total.
    /// Without a plant, every innate rank counts as zero.
    /// </summary>
    public static int GetComplexity(GameItem seed)
    {
        PlantDefinition plant = HydroponicHelper.GetPlant(seed);
        int complexity = 0;
        foreach (PlantTrait trait in PlantTraitRegistry.All)
        {
            int rank = GetTraitRank(seed, trait.id);
            int innate = plant != null ? plant.GetInnateRank(trait.id) : 0;
            int gained = rank - innate;
            if (gained >= 0) complexity += trait.complexity * gained;
            else complexity += System.Math.Abs(trait.complexity) * -gained;
            complexity += trait.complexityOffsetPerRank * rank;
        }
        return complexity;
    }

    public static int GetHeat(GameItem seed)
    {
        if (seed == null || !seed.IsTag(GENETIC_HEAT_INT)) return 0;
        return seed.GetTagReadonly(GENETIC_HEAT_INT).GetInt();
    }

    /// <summary>
    /// Adds 2 plus the trait's absolute complexity to the stored heat, so a complexity -3 trait
    /// adds 5. A null trait adds only the base 2.
    /// </summary>
    public static void AddHeat(GameItem seed, PlantTrait trait)
    {
        int gain = HEAT_PER_OPERATION + (trait != null ? System.Math.Abs(trait.complexity) : 0);
        seed.ModifyTag(GENETIC_HEAT_INT, (state) => state.Enable().SetInt(state.GetInt() + gain));
    }

    /// <summary>
    /// Enables the tag at zero rather than disabling it, so later reads of the heat tag return 0.
    /// </summary>
    public static void ClearHeat(GameItem seed)
    {
        seed.ModifyTag(GENETIC_HEAT_INT, (state) => state.Enable().SetInt(0));
    }

    public static int GetEffectiveComplexity(GameItem seed)
    {
        return GetComplexity(seed) + GetHeat(seed);
    }

    /// <summary>
    /// Example: effective complexity 5 gives 20 + 4 × 5 = 40; any negative complexity counts as
    /// zero and gives 20.
    /// </summary>
    public static int GetOperationProgress(int effectiveComplexity)
    {
        return OPERATION_BASE_PROGRESS + (OPERATION_PROGRESS_PER_COMPLEXITY * System.Math.Max(0, effectiveComplexity));
    }

    /// <summary>
    /// Example: complexity 5 with bonus 10 gives 95 − 25 + 10 = 80; complexity 30 with no bonus
    /// gives -55, clamped up to 5.
    /// </summary>
    public static int GetSuccessChance(int effectiveComplexity, int qualityBonus)
    {
        return UnityEngine.Mathf.Clamp(OPERATION_BASE_SUCCESS - (OPERATION_SUCCESS_PENALTY_PER_COMPLEXITY * System.Math.Max(0, effectiveComplexity)) + qualityBonus, OPERATION_MIN_SUCCESS, 100);
    }

    /// <summary>
    /// Checks run in a fixed order and the first failure sets the reason: missing input, locked,
    /// unusable on this crop or seed, incompatible with a carried trait, already at maxRank, then
    /// exclusive group. When the usability check fails, IsTraitUsable has already filled in the
    /// reason.
    /// </summary>
    public static bool CanApplyTrait(GameItem seed, PlantTrait trait, out string reason)
    {
        reason = "";
        if (seed == null || trait == null)
        {
            reason = PlantGeneticsText.BlockNothingToApply();
            return false;
        }
        if (trait.locked)
        {
            reason = PlantGeneticsText.BlockLockedApply(trait.displayName);
            return false;
        }
        if (!IsTraitUsable(seed, trait, out reason)) return false;
        PlantTrait incompatible = GetIncompatibleTrait(seed, trait);
        if (incompatible != null)
        {
            reason = PlantGeneticsText.BlockIncompatible(trait.displayName, incompatible.displayName);
            return false;
        }
        if (GetTraitRank(seed, trait.id) >= trait.maxRank)
        {
            reason = PlantGeneticsText.BlockMaxRank(trait.displayName);
            return false;
        }
        PlantTrait exclusive = GetExclusiveTrait(seed, trait);
        if (exclusive != null)
        {
            reason = PlantGeneticsText.BlockExclusive(exclusive.displayName, trait.displayName);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the first carried trait, other than this one, that shares the same exclusive group.
    /// A trait with no group never conflicts.
    /// </summary>
    public static PlantTrait GetExclusiveTrait(GameItem seed, PlantTrait trait)
    {
        if (string.IsNullOrEmpty(trait.exclusiveGroup)) return null;
        foreach ((PlantTrait other, int rank) in GetTraits(seed))
        {
            if (!other.id.Equals(trait.id) && trait.exclusiveGroup.Equals(other.exclusiveGroup))
            {
                return other;
            }
        }
        return null;
    }

    /// <summary>A trait is incompatible with a crop when it acts on produce but the crop only
    /// harvests its own seed and the trait does not apply to seed produce, or when the crop fails
    /// the trait's crop requirement. A null plant or null trait never blocks the insert.</summary>
    public static bool IsTraitCompatible(PlantDefinition plant, PlantTrait trait, out string reason)
    {
        reason = "";
        if (plant == null || trait == null) return true;
        // A produce-acting trait has nothing to act on when the crop harvests only its own seed,
        // unless the trait also applies to seed produce.
        bool noEffect = trait.ActsOnProduce && plant.HarvestIsOwnSeed && !trait.appliesToSeedProduce;
        // The crop requirement is optional; without one, only the produce rule above can reject
        // the crop.
        bool cropRejects = trait.cropRequirement != null && !trait.cropRequirement.Invoke(plant);
        if (noEffect || cropRejects)
        {
            reason = PlantGeneticsText.BlockNoEffectOnCrop(trait.displayName, plant.displayName);
            return false;
        }
        return true;
    }

    /// <summary>
    /// The incompatibility is checked both ways, so it is enough for either trait to list the
    /// other. The trait itself is skipped, so re-applying a carried trait never blocks on itself.
    /// </summary>
    public static PlantTrait GetIncompatibleTrait(GameItem seed, PlantTrait trait)
    {
        foreach ((PlantTrait other, int rank) in GetTraits(seed))
        {
            if (other.id.Equals(trait.id)) continue;
            if (trait.IsIncompatibleWith(other.id) || other.IsIncompatibleWith(trait.id)) return other;
        }
        return null;
    }

    /// <summary>
    /// An empty reason means the disk fits; a blank disk or a null seed always fits.
    /// </summary>
    public static bool IsDiskCompatibleWithSeed(GameItem disk, GameItem seed)
    {
        return GetDiskIncompatibilityReason(disk, seed).Length == 0;
    }

    /// <summary>
    /// Runs the same checks as CanApplyTrait except the locked and max-rank checks, and returns the
    /// first reason found instead of a flag.
    /// </summary>
    public static string GetDiskIncompatibilityReason(GameItem disk, GameItem seed)
    {
        PlantTrait trait = GetDiskTrait(disk);
        if (trait == null || seed == null) return "";
        if (!IsTraitUsable(seed, trait, out string usabilityReason)) return usabilityReason;
        PlantTrait incompatible = GetIncompatibleTrait(seed, trait);
        if (incompatible != null) return PlantGeneticsText.BlockIncompatible(trait.displayName, incompatible.displayName);
        PlantTrait exclusive = GetExclusiveTrait(seed, trait);
        if (exclusive != null) return PlantGeneticsText.BlockExclusive(exclusive.displayName, trait.displayName);
        return "";
    }

    /// <summary>
    /// Collects the liquids from every carried trait without duplicates, keeping the order in which
    /// they are first found.
    /// </summary>
    public static List<string> GetActiveLiquids(GameItem seed)
    {
        List<string> liquids = new List<string>();
        foreach ((PlantTrait trait, int rank) in GetTraits(seed))
        {
            foreach (string liquid in trait.ProducedLiquids())
            {
                if (!liquids.Contains(liquid)) liquids.Add(liquid);
            }
        }
        return liquids;
    }

    public static bool HasActiveLiquid(GameItem seed)
    {
        return GetActiveLiquids(seed).Count > 0;
    }

    /// <summary>True when a trait can actually do something: the trait suits the crop it is on and,
    /// when there is a seed, the seed has a matching produce or potency to act on.</summary>
    public static bool IsTraitUsable(GameItem seed, PlantTrait trait, out string reason)
    {
        // GetPlant may return null here, in which case IsTraitCompatible passes and only the seed
        // requirement can block. Its reason is passed through untouched on failure.
        if (!IsTraitCompatible(HydroponicHelper.GetPlant(seed), trait, out reason)) return false;
        // The seed requirement is skipped without a seed, so crop-only checks such as
        // IncompatibleCropNames never hit it.
        if (seed != null && trait.seedRequirement != null && !trait.seedRequirement.Invoke(seed))
        {
            reason = PlantGeneticsText.BlockNothingToActOn(trait.displayName);
            return false;
        }
        return true;
    }

    /// <summary>Perennial = at least one trait grows the plant back on its own (see PlantTrait.perennial).</summary>
    public static bool IsPerennial(GameItem seed)
    {
        foreach ((PlantTrait trait, int rank) in GetTraits(seed))
        {
            if (trait.perennial) return true;
        }
        return false;
    }

    /// <summary>
    /// Always adds at least one rank, even when ranks is zero or negative. Example: rank 2, maxRank
    /// 3, ranks 5 gives 7, capped to 3 unless the trait is unlimited. No compatibility checks run
    /// here; CanApplyTrait covers those.
    /// </summary>
    public static int ApplyTrait(GameItem seed, PlantTrait trait, int ranks = 1)
    {
        int rank = GetTraitRank(seed, trait.id) + System.Math.Max(1, ranks);
        if (!trait.IsUnlimited) rank = System.Math.Min(rank, trait.maxRank);
        SetTraitRank(seed, trait.id, rank);
        return rank;
    }

    /// <summary>
    /// Removes one rank, never going below zero; reaching zero disables the trait's tag through
    /// SetTraitRank.
    /// </summary>
    public static int RemoveTraitRank(GameItem seed, PlantTrait trait)
    {
        int rank = System.Math.Max(0, GetTraitRank(seed, trait.id) - 1);
        SetTraitRank(seed, trait.id, rank);
        return rank;
    }

    /// <summary>Traits a scanner can pull out: every trait the seed carries that is not locked
    /// and passes the optional filter.</summary>
    public static List<PlantTrait> GetExtractableTraits(GameItem seed, System.Func<PlantTrait, bool> filter = null)
    {
        List<PlantTrait> traits = new List<PlantTrait>();
        foreach ((PlantTrait trait, int rank) in GetTraits(seed))
        {
            // Locked traits always stay on the seed, whatever the filter says.
            if (trait.locked) continue;
            if (filter != null && !filter(trait)) continue;
            traits.Add(trait);
        }
        return traits;
    }

    /// <summary>True when at least one trait can be scanned off.</summary>
    public static bool HasExtractableTrait(GameItem seed, System.Func<PlantTrait, bool> filter = null)
    {
        return GetExtractableTraits(seed, filter).Count > 0;
    }

    /// <summary>Picks one extractable trait at random, or null when there is none.</summary>
    public static PlantTrait PickRandomTrait(GameItem seed, System.Func<PlantTrait, bool> filter = null)
    {
        List<PlantTrait> traits = GetExtractableTraits(seed, filter);
        if (traits.Count == 0) return null;
        // Returns null rather than throwing when nothing can be extracted.
        return traits[RNG.GetRandomInt(0, traits.Count - 1)];
    }

    /// <summary>
    /// Copies every registered trait, zeros included, so any trait the child had but the parent
    /// lacks is disabled. Heat is not copied; the child starts at zero.
    /// </summary>
    public static void InheritTraits(GameItem parentSeed, GameItem childSeed)
    {
        foreach (PlantTrait trait in PlantTraitRegistry.All)
        {
            SetTraitRank(childSeed, trait.id, GetTraitRank(parentSeed, trait.id));
        }
        ClearHeat(childSeed);
    }

    /// <summary>Runs each trait's harvest hook on a produced item. seedProduceOnly limits it to
    /// traits that also apply to seed produce.</summary>
    public static void RunHarvestHooks(GameItem seed, GameItem item, PlantHarvestContext harvest = null, bool seedProduceOnly = false)
    {
        // The liquid list is built once and the same list is handed to every hook in the loop.
        List<string> liquids = GetActiveLiquids(seed);
        foreach ((PlantTrait trait, int rank) in GetTraits(seed))
        {
            if (trait.onHarvestItem == null) continue;
            if (seedProduceOnly && !trait.appliesToSeedProduce) continue;
            trait.onHarvestItem(new PlantTraitContext
            {
                trait = trait,
                seed = seed,
                item = item,
                rank = rank,
                harvest = harvest,
                activeLiquids = liquids
            });
        }
    }

    /// <summary>
    /// Runs a crop's innate trait hooks on factory-made produce, with no seed involved. It does
    /// nothing while PlantHarvest.isHarvesting is set or when the crop id is unknown.
    /// </summary>
    public static void ApplyFactoryGenetics(this GameItem item, string cropId, params string[] simulatedModuleIds)
    {
        if (item == null || PlantHarvest.isHarvesting) return;
        PlantDefinition plant = PlantRegistry.Get(cropId);
        if (plant == null) return;
        // Crops that harvest only their own seed restrict the hooks to traits that also apply to
        // seed produce, as RunHarvestHooks does with seedProduceOnly.
        bool seedProduceOnly = plant.HarvestIsOwnSeed;

        // Liquids come from innate ranks above zero only, matching the traits whose hooks run
        // below.
        List<string> liquids = new List<string>();
        foreach (PlantTrait trait in PlantTraitRegistry.All)
        {
            if (plant.GetInnateRank(trait.id) <= 0) continue;
            foreach (string liquid in trait.ProducedLiquids())
            {
                if (!liquids.Contains(liquid)) liquids.Add(liquid);
            }
        }

        List<string> simulated = new List<string>(simulatedModuleIds);
        foreach (PlantTrait trait in PlantTraitRegistry.All)
        {
            int rank = plant.GetInnateRank(trait.id);
            if (rank <= 0 || trait.onHarvestItem == null) continue;
            if (seedProduceOnly && !trait.appliesToSeedProduce) continue;
            // Seed and harvest are both null in this context, so any harvest hook reached this way
            // has to cope without them.
            trait.onHarvestItem(new PlantTraitContext
            {
                trait = trait,
                seed = null,
                item = item,
                rank = rank,
                harvest = null,
                simulatedModules = simulated,
                activeLiquids = liquids
            });
        }
    }

    /// <summary>
    /// Traits without a start-growing hook are skipped through the null-conditional call.
    /// </summary>
    public static void RunStartGrowingHooks(GameItem seed)
    {
        foreach ((PlantTrait trait, int rank) in GetTraits(seed))
        {
            trait.onStartGrowing?.Invoke(seed, rank);
        }
    }

    public static void RunGrowTickHooks(GameItem seed, GameItem hydroponic)
    {
        foreach ((PlantTrait trait, int rank) in GetTraits(seed))
        {
            trait.onGrowTick?.Invoke(seed, hydroponic, rank);
        }
    }

    /// <summary>
    /// Marks the item as a disk and writes an empty trait id, which GetDiskTrait reads as blank.
    /// Any existing rank and uses tags are left in place.
    /// </summary>
    public static void InitDisk(this GameItem item)
    {
        item.EnableTag(DNA_DISK_TAG);
        item.ModifyTag(DNA_DISK_TRAIT_STRING, (state) => state.Enable().SetString(""));
        UpdateDiskDisplay(item);
    }

    public static bool IsDisk(GameItem item)
    {
        return item != null && item.IsTag(DNA_DISK_TAG);
    }

    public static bool IsBlankDisk(GameItem item)
    {
        return IsDisk(item) && GetDiskTrait(item) == null;
    }

    public static bool IsWrittenDisk(GameItem item)
    {
        return IsDisk(item) && GetDiskTrait(item) != null;
    }

    /// <summary>
    /// Returns null for non-disks and for an empty id; any other id is resolved through the trait
    /// registry.
    /// </summary>
    public static PlantTrait GetDiskTrait(GameItem disk)
    {
        if (!IsDisk(disk)) return null;
        string traitId = disk.GetTagReadonly(DNA_DISK_TRAIT_STRING).GetString();
        if (string.IsNullOrEmpty(traitId)) return null;
        return PlantTraitRegistry.Get(traitId);
    }

    /// <summary>
    /// A null trait blanks the disk and zeroes rank and uses. A real trait stores rank and uses
    /// floored at 1, so writing rank 0 gives rank 1.
    /// </summary>
    public static void WriteDisk(GameItem disk, PlantTrait trait, int rank = 1, int uses = 1)
    {
        disk.ModifyTag(DNA_DISK_TRAIT_STRING, (state) => state.Enable().SetString(trait != null ? trait.id : ""));
        disk.ModifyTag(DNA_DISK_RANK_INT, (state) => state.Enable().SetInt(trait != null ? System.Math.Max(1, rank) : 0));
        disk.ModifyTag(DNA_DISK_USES_INT, (state) => state.Enable().SetInt(trait != null ? System.Math.Max(1, uses) : 0));
        UpdateDiskDisplay(disk);
    }

    /// <summary>
    /// Blank disks and disks without the tag report rank 1, and stored values are floored at 1, so
    /// callers never see zero.
    /// </summary>
    public static int GetDiskRank(GameItem disk)
    {
        if (!IsWrittenDisk(disk) || !disk.IsTag(DNA_DISK_RANK_INT)) return 1;
        return System.Math.Max(1, disk.GetTagReadonly(DNA_DISK_RANK_INT).GetInt());
    }

    public static int GetDiskUses(GameItem disk)
    {
        if (!IsWrittenDisk(disk) || !disk.IsTag(DNA_DISK_USES_INT)) return 1;
        return System.Math.Max(1, disk.GetTagReadonly(DNA_DISK_USES_INT).GetInt());
    }

    /// <summary>
    /// Ignores blank disks and amounts of zero or less. Example: 2 uses plus 3 gives 5, and the
    /// display name is rebuilt.
    /// </summary>
    public static void AddDiskUses(GameItem disk, int amount)
    {
        if (!IsWrittenDisk(disk) || amount <= 0) return;
        int uses = GetDiskUses(disk) + amount;
        disk.ModifyTag(DNA_DISK_USES_INT, (state) => state.Enable().SetInt(uses));
        UpdateDiskDisplay(disk);
    }

    /// <summary>How many extraction runs until the seed gives up the trait. A trait the crop has
    /// innately takes one run per rank the seed carries; anything else comes off in one run.</summary>
    public static int ExtractionUses(GameItem seed, PlantTrait trait)
    {
        // Example: a crop with an innate trait that the seed carries at rank 3 takes 3 runs. With
        // no plant, no trait, or no innate rank, it takes 1.
        PlantDefinition plant = HydroponicHelper.GetPlant(seed);
        if (plant == null || trait == null || plant.GetInnateRank(trait.id) <= 0) return 1;
        return System.Math.Max(1, GetTraitRank(seed, trait.id));
    }

    /// <summary>Blocks refilling a written disk when its trait is locked or the seed lacks that trait.
    /// Blank disks remain free.</summary>
    public static bool CanExtractOntoDisk(GameItem seed, GameItem disk, out string reason)
    {
        // Anything that is not a written disk is never blocked, including a null seed, a null disk
        // or a non-disk item.
        reason = "";
        if (seed == null || disk == null || !IsDisk(disk)) return true;
        PlantTrait trait = GetDiskTrait(disk);
        if (trait == null) return true;
        if (trait.locked)
        {
            reason = PlantGeneticsText.BlockLockedExtract(trait.displayName);
            return false;
        }
        // A written disk can only be refilled from a seed that still carries its trait at rank one
        // or more.
        if (GetTraitRank(seed, trait.id) <= 0)
        {
            reason = PlantGeneticsText.BlockRefillMissing(trait.displayName);
            return false;
        }
        return true;
    }

    /// <summary>Spends one use of the disk. True when no uses are left.</summary>
    public static bool SpendDiskUse(GameItem disk)
    {
        // With 1 use left, remaining is 0: the tag is not rewritten and the caller gets true. With
        // 3 uses, 2 are stored and the result is false.
        int remaining = GetDiskUses(disk) - 1;
        if (remaining <= 0) return true;
        disk.ModifyTag(DNA_DISK_USES_INT, (state) => state.Enable().SetInt(remaining));
        UpdateDiskDisplay(disk);
        return false;
    }

    /// <summary>
    /// Rebuilds sprite, name and description from the tags; it runs after every disk write so the
    /// visuals follow the stored state.
    /// </summary>
    public static void UpdateDiskDisplay(GameItem disk)
    {
        PlantTrait trait = GetDiskTrait(disk);
        disk.SetSpriteAndShape("Items/items_hydroponic_plant", MachineDnaManipulator.DiskSpriteFor(trait));
        if (trait == null)
        {
            disk.name = DISK_BLANK_NAME;
            disk.shortDescription = PlantGeneticsText.DiskBlankDescription();
        }
        else
        {
            int rank = GetDiskRank(disk);
            // The Roman rank is added to the name only above rank 1; a rank-1 disk shows the plain
            // trait name.
            string traitWithRank = rank > 1 ? PlantGeneticsText.TraitWithRank(trait.displayName, RankLabel(rank)) : trait.displayName;
            disk.name = PlantGeneticsText.NamedWithTrait(DISK_BLANK_NAME, traitWithRank);
            disk.shortDescription = "";
        }
        disk.Validate();
    }

    /// <summary>
    /// Scanner readouts depend on this flag; without a PlayerStore instance they stay off.
    /// </summary>
    public static bool IsScannerOn()
    {
        return PlayerStore.Instance != null && PlayerStore.Instance.isGeneScannerScanning;
    }

    public const int SCANNER_TOOLTIP_WIDTH = 60;

    /// <summary>
    /// Uses the same three gates as CreateSeedGeneticsTooltip, so the wider box appears only when
    /// the readout is drawn. Example: default 40 becomes 60, while 80 stays 80.
    /// </summary>
    public static int GetTooltipWidth(GameItem item, int defaultWidth)
    {
        if (item == null || !item.IsTag("SEED_ITEM_TAG")) return defaultWidth;
        if (HydroponicHelper.GetPlant(item) == null) return defaultWidth;
        if (!IsScannerOn()) return defaultWidth;
        return System.Math.Max(defaultWidth, SCANNER_TOOLTIP_WIDTH);
    }

    public static void CreateSeedGeneticsTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item == null || !item.IsTag("SEED_ITEM_TAG")) return;
        if (HydroponicHelper.GetPlant(item) == null) return;
        if (!IsScannerOn()) return;

        // Repeats the lookup after the gate, so plant is known to be non-null below.
        PlantDefinition plant = HydroponicHelper.GetPlant(item);
        List<(PlantTrait trait, int rank)> traits = GetTraits(item);
        int heat = GetHeat(item);
        // The header shows base complexity, with heat as a separate figure only when heat is above
        // zero.
        builder.AddLine(heat > 0
            ? PlantGeneticsText.ReadoutHeaderHeat(GetComplexity(item), heat)
            : PlantGeneticsText.ReadoutHeader(GetComplexity(item)),
            true, RenderHandler.ColorPalette.LightPurple, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);

        if (traits.Count == 0)
        {
            builder.AddLine(PlantGeneticsText.ReadoutNoTraits(), true, RenderHandler.ColorPalette.Gray, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        }
        foreach ((PlantTrait trait, int rank) in traits)
        {
            // A trait counts as innate only when the crop's innate rank reaches the current rank,
            // so a trait raised past its innate rank is not labelled innate.
            bool innate = plant.GetInnateRank(trait.id) >= rank;
            RenderHandler.ColorPalette color = trait.IsNegative ? RenderHandler.ColorPalette.LightRed : RenderHandler.ColorPalette.LightGreen;
            string label = trait.maxRank > 1 ? PlantGeneticsText.TraitWithRank(trait.displayName, RankLabel(rank)) : trait.displayName;
            // The locked label wins over the innate one, and the no-effect suffix can be added to
            // either.
            if (trait.locked) label = PlantGeneticsText.OriginLocked(label);
            else if (innate) label = PlantGeneticsText.OriginInnate(label);
            bool usable = IsTraitUsable(item, trait, out _);
            if (!usable) label = PlantGeneticsText.NoEffectSuffix(label);
            builder.AddLine(PlantGeneticsText.ReadoutTraitLine(label, DescribeEffect(trait, rank)), true, color, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        }
        // Lists each innate trait whose current rank has fallen below its innate rank, including
        // traits that were only partly reduced.
        foreach (KeyValuePair<string, int> innate in plant.innateTraits)
        {
            PlantTrait trait = PlantTraitRegistry.Get(innate.Key);
            if (trait != null && GetTraitRank(item, trait.id) < innate.Value)
            {
                builder.AddLine(PlantGeneticsText.ReadoutInnateRemoved(trait.displayName), true, RenderHandler.ColorPalette.Gray, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
            }
        }
    }

    /// <summary>
    /// Precedence: a complexity offset wins, then a custom describer, then the plain description
    /// when there are no stat percents, then the description plus stats for perennials, and
    /// otherwise stats alone. Example: offset -2 at rank 3 gives "-6"; offset 2 gives "+6".
    /// </summary>
    public static string DescribeEffect(PlantTrait trait, int rank)
    {
        if (trait.complexityOffsetPerRank != 0)
        {
            int offset = trait.complexityOffsetPerRank * System.Math.Max(1, rank);
            return PlantGeneticsText.EffectComplexity((offset > 0 ? "+" : "") + offset);
        }
        if (trait.describeRank != null) return trait.describeRank(System.Math.Max(1, rank));
        if (trait.statPercentPerRank.Count == 0) return trait.description;
        if (trait.perennial) return trait.description + " " + DescribeStatPercents(trait, rank);
        return DescribeStatPercents(trait, rank);
    }

    private static string DescribeStatPercents(PlantTrait trait, int rank)
    {
        return string.Join(", ", DescribeStatPercentLines(trait, rank));
    }

    private static List<string> DescribeStatPercentLines(PlantTrait trait, int rank)
    {
        List<string> parts = new List<string>();
        foreach (KeyValuePair<string, float> stat in trait.statPercentPerRank)
        {
            float percent = trait.GetStatPercent(stat.Key, rank);
            int rounded = UnityEngine.Mathf.RoundToInt(percent);
            // Values that round to -100 or below keep up to two decimals, so the -99.99 floor is
            // shown as -99.99 instead of -100.
            string amount = rounded <= -100 ? percent.ToString("0.##") : rounded.ToString();
            // The plus sign goes on zero and positive values only, since negatives already carry
            // their minus: 12.4 becomes "+12".
            parts.Add(PlantGeneticsText.StatPercent(PlantStat.DisplayName(stat.Key), (rounded >= 0 ? "+" : "") + amount));
        }
        return parts;
    }

    /// <summary>For perennial traits described by their stat percents alone, the trait's description
    /// followed by one line per stat; otherwise the single effect description.</summary>
    public static List<string> DescribeEffectLines(PlantTrait trait, int rank)
    {
        // The conditions mirror the DescribeEffect branch that joins description and stats,
        // splitting that same text into separate lines.
        if (trait.perennial && trait.describeRank == null && trait.complexityOffsetPerRank == 0 && trait.statPercentPerRank.Count > 0)
        {
            List<string> lines = new List<string> { trait.description };
            lines.AddRange(DescribeStatPercentLines(trait, rank));
            return lines;
        }
        return new List<string> { DescribeEffect(trait, rank) };
    }

    public static void CreateDiskTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!IsDisk(item)) return;
        PlantTrait trait = GetDiskTrait(item);
        if (trait == null)
        {
            builder.AddLine(PlantGeneticsText.DiskBlankTooltip(), true, RenderHandler.ColorPalette.LightCyan, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        }
        else
        {
            RenderHandler.ColorPalette color = trait.IsNegative ? RenderHandler.ColorPalette.LightRed : RenderHandler.ColorPalette.LightGreen;
            // Effect lines use the disk's stored rank, floored at 1, not any seed's rank.
            foreach (string line in DescribeEffectLines(trait, GetDiskRank(item)))
            {
                builder.AddLine(line, true, color, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
            }
            int uses = GetDiskUses(item);
            // The uses line appears only above 1, so a single-use disk shows none.
            if (uses > 1)
            {
                builder.AddLine(PlantGeneticsText.DiskUsesRemaining(uses), true, RenderHandler.ColorPalette.LightCyan, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
            }
            builder.AddLine(PlantGeneticsText.TraitComplexity((trait.complexity >= 0 ? "+" : "") + trait.complexity), true, RenderHandler.ColorPalette.LightPurple, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
            // The stacking line is omitted for unlimited traits and for traits capped at rank 1.
            if (!trait.IsUnlimited && trait.maxRank > 1)
            {
                builder.AddLine(PlantGeneticsText.TraitStacksTo(RankLabel(trait.maxRank)), true, RenderHandler.ColorPalette.LightPurple, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
            }
            if (!string.IsNullOrEmpty(trait.exclusiveGroup))
            {
                builder.AddLine(PlantGeneticsText.TraitExclusiveWith(ExclusiveTraitNames(trait)), true, RenderHandler.ColorPalette.Gray, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
            }
            // An empty result means every registered crop accepts the trait, and the line is left
            // out.
            string refusing = IncompatibleCropNames(trait);
            if (refusing.Length > 0)
            {
                builder.AddLine(PlantGeneticsText.TraitNoEffectOn(refusing), true, RenderHandler.ColorPalette.Gray, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
            }
        }
    }

    /// <summary>
    /// Tests every registered crop against the crop-level rules only; seed requirements are never
    /// checked here because no seed is passed.
    /// </summary>
    private static string IncompatibleCropNames(PlantTrait trait)
    {
        StringBuilder names = new StringBuilder();
        foreach (PlantDefinition plant in PlantRegistry.All)
        {
            if (IsTraitCompatible(plant, trait, out _))
            {
                continue;
            }
            if (names.Length > 0) names.Append(", ");
            names.Append(plant.displayName);
        }
        return names.ToString();
    }

    /// <summary>
    /// Only called when the trait has an exclusive group. It falls back to the None text when no
    /// other registered trait shares that group.
    /// </summary>
    private static string ExclusiveTraitNames(PlantTrait trait)
    {
        StringBuilder names = new StringBuilder();
        foreach (PlantTrait other in PlantTraitRegistry.All)
        {
            if (other.id.Equals(trait.id) || !trait.exclusiveGroup.Equals(other.exclusiveGroup)) continue;
            if (names.Length > 0) names.Append(", ");
            names.Append(other.displayName);
        }
        return names.Length > 0 ? names.ToString() : PlantGeneticsText.None();
    }
}
