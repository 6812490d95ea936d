/*
 * Defines a trait record set up through chained setters, and the context object handed to its
 * harvest hook. Each setter writes one field and returns the same trait, so a registration reads
 * as one expression. The derived flags (negative, chemical, special, acts on produce) are computed
 * from those fields on every read rather than stored. Names and descriptions come from a provider
 * pair when one is set, otherwise from PlantGeneticsText using the stored English text. The
 * context sends module checks to the real harvest when one exists and to a simulated module list
 * otherwise, and rank scaling is left to PlantGeneticsHelper.
 */
using System.Collections.Generic;

/// <summary>
/// Every character trait a plant can have.
/// </summary>
public class PlantTrait {
    /// <summary>
    /// Equal to int.MaxValue; IsUnlimited compares maxRank against it exactly, so
    /// MaxRank(int.MaxValue) also counts as unlimited.
    /// </summary>
    public const int UNLIMITED_RANK = 2147483647;

    public string id;
    // The English text behind the translation keys (PlantGeneticsText).
    public string englishName;
    public string englishDescription;
    // null: the name and description are looked up under "trait.<id>".
    public System.Func<string> nameProvider;
    public System.Func<string> descriptionProvider;
    /// <summary>
    /// Percent at rank 1, keyed by PlantStat ids; calling Stat again for the same stat overwrites
    /// the earlier entry.
    /// </summary>
    public Dictionary<string, float> statPercentPerRank = new Dictionary<string, float>();
    public int maxRank = 1;
    public string exclusiveGroup = null;
    public int complexity = 0; // positive traits cost genome capacity, negative ones free it up
    public List<(string, string)> conversions = new List<(string, string)>(); // module -> liquid
    /// <summary>
    /// Checked only from this trait's side by IsIncompatibleWith; listing a trait here adds nothing
    /// to that trait's own list.
    /// </summary>
    public List<string> incompatibleTraits = new List<string>();
    public System.Action<PlantTraitContext> onHarvestItem = null;
    public System.Action<GameItem, int> onStartGrowing = null;
    /// <summary>
    /// The stock hooks treat these arguments as the seed, the hydroponic machine and the rank.
    /// </summary>
    public System.Action<GameItem, GameItem, int> onGrowTick = null;
    public System.Func<int, string> describeRank = null;
    public System.Func<PlantDefinition, bool> cropRequirement = null;
    public int complexityOffsetPerRank = 0; // flat payment per rank, whatever the complexity penalty is
    public bool locked = false;             // on the genome, and never deletable
    public bool perennial = false;
    public string infusionLiquid = null;
    public bool appliesToSeedProduce = false;
    public System.Func<GameItem, bool> seedRequirement = null;

    /// <summary>
    /// With no provider, the id and the stored English text go to PlantGeneticsText. The setter
    /// only changes that English fallback, so it has no visible effect once Named has installed a
    /// provider.
    /// </summary>
    public string displayName {
        get {
            if (nameProvider == null) return PlantGeneticsText.TraitName(id, englishName);
            return nameProvider();
        }
        set { englishName = value; } // literal name from a content pack
    }

    public string description {
        get {
            if (descriptionProvider == null) return PlantGeneticsText.TraitDescription(id, englishDescription);
            return descriptionProvider();
        }
        set { englishDescription = value; }
    }

    public bool IsUnlimited { get { return maxRank == UNLIMITED_RANK; } }

    /// <summary>
    /// Assigns through the displayName and description setters, which store the English text used
    /// when no provider is installed.
    /// </summary>
    public PlantTrait(string id, string displayName, int complexity, string description = "") {
        this.id = id;
        this.displayName = displayName;
        this.complexity = complexity;
        this.description = description;
    }

    /// <summary>
    /// Either a capacity refund or a per-rank surcharge marks a trait as negative: Complex Genome
    /// has complexity 0 and offset 4, so it counts; Simple Genome, with offset -4, does not.
    /// </summary>
    public bool IsNegative { get { return complexity < 0 || complexityOffsetPerRank > 0; } }
    /// <summary>
    /// True for a trait that infuses a liquid or has at least one module conversion.
    /// </summary>
    public bool IsChemical { get { return !string.IsNullOrEmpty(infusionLiquid) || conversions.Count > 0; } }
    public bool IsSpecial { get { return perennial || IsChemical; } }
    public bool ActsOnProduce { get { return onHarvestItem != null; } }
    /// <summary>Stat bonus at rank 1; grows rank per rank, negative when it hurts.</summary>
    public PlantTrait Stat(string stat, float percentAtRankOne) {
        statPercentPerRank[stat] = percentAtRankOne;
        return this;
    }

    public PlantTrait MaxRank(int rank) {
        // Ranks below 1 are clamped, so MaxRank(0) and MaxRank(-3) both give 1.
        maxRank = System.Math.Max(1, rank);
        return this;
    }

    public PlantTrait Unlimited() {
        maxRank = UNLIMITED_RANK;
        return this;
    }

    public PlantTrait Exclusive(string group) {
        exclusiveGroup = group;
        return this;
    }

    public PlantTrait OnHarvestItem(System.Action<PlantTraitContext> hook) {
        onHarvestItem = hook;
        return this;
    }

    public PlantTrait OnStartGrowing(System.Action<GameItem, int> hook) {
        onStartGrowing = hook;
        return this;
    }

    public PlantTrait OnGrowTick(System.Action<GameItem, GameItem, int> hook) {
        onGrowTick = hook;
        return this;
    }

    public PlantTrait Describe(System.Func<int, string> describe) {
        describeRank = describe;
        return this;
    }

    public PlantTrait Named(System.Func<string> name, System.Func<string> description) {
        nameProvider = name;
        descriptionProvider = description;
        return this;
    }

    public PlantTrait RequiresCrop(System.Func<PlantDefinition, bool> requirement) {
        cropRequirement = requirement;
        return this;
    }

    public PlantTrait ComplexityOffset(int perRank) {
        complexityOffsetPerRank = perRank;
        return this;
    }

    public PlantTrait Locked() {
        locked = true;
        return this;
    }

    public PlantTrait Perennial() {
        perennial = true;
        return this;
    }

    public PlantTrait Infuses(string liquidId) {
        infusionLiquid = liquidId;
        return this;
    }

    public PlantTrait AppliesToSeedProduce() {
        appliesToSeedProduce = true;
        return this;
    }

    public PlantTrait ConvertedBy(string moduleId, string liquidId) {
        conversions.Add((moduleId, liquidId));
        return this;
    }

    /// Every infusion this trait can produce, whatever the machine holds.
    public IEnumerable<string> ProducedLiquids() {
        // Yields the infused liquid first, then each conversion's liquid in insertion order,
        // without removing duplicates; dream cap production yields dream_cap_mush, then
        // nightmare_cap_mush.
        if (!string.IsNullOrEmpty(infusionLiquid)) yield return infusionLiquid;
        foreach ((string, string) conversion in conversions)
            yield return conversion.Item2;
    }

    public PlantTrait RequiresSeed(System.Func<GameItem, bool> requirement) {
        seedRequirement = requirement;
        return this;
    }

    public PlantTrait IncompatibleWith(params string[] traitIds) {
        foreach (string traitId in traitIds) incompatibleTraits.Add(traitId);
        return this;
    }

    public bool IsIncompatibleWith(string traitId) {
        return incompatibleTraits.Contains(traitId);
    }

    /// <summary>
    /// Returns 0 for rank 0 or below and for a stat the trait never set; otherwise rank scaling is
    /// left to PlantGeneticsHelper.RankedPercent.
    /// </summary>
    public float GetStatPercent(string stat, int rank) {
        float percentAtRankOne;
        if (rank <= 0 || !statPercentPerRank.TryGetValue(stat, out percentAtRankOne)) return 0;
        return PlantGeneticsHelper.RankedPercent(percentAtRankOne, rank);
    }
}

/// <summary>
/// Everything a trait hook may need, without exposing the half-built plant item.
/// </summary>
public class PlantTraitContext {
    public PlantTrait trait;
    public GameItem seed;
    public GameItem item;             // an item a trait can stamp a persistent tag on
    public int rank;
    public PlantHarvestContext harvest;   // null in the editor's simulation
    /// <summary>
    /// Consulted by HasModule only when harvest is null.
    /// </summary>
    public List<string> simulatedModules = new List<string>();
    public List<string> activeLiquids = new List<string>(); // canonical ingredient tags the plant produces

    /// <summary>
    /// A real harvest answers for itself; otherwise the answer is a plain list search over
    /// simulatedModules.
    /// </summary>
    public bool HasModule(string moduleId) {
        if (harvest != null) return harvest.HasModule(moduleId);
        return simulatedModules.Contains(moduleId);
    }

    public float Scale { get { return PlantGeneticsHelper.RankScale(rank); } }

    public float RankedPercent(float percentAtRankOne) {
        return PlantGeneticsHelper.RankedPercent(percentAtRankOne, rank);
    }
}
