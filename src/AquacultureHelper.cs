/*
 * Runs fish farming on top of generic items. Species, age, hunger, health, sex, kcal ledgers and
 * egg load all live in string-keyed tags on each GameItem, and every helper reads or rewrites
 * those tags instead of keeping per-fish state. TickTank is the nightly driver for one tank, and
 * its fixed order matters: unpowered damage, ageing and growth, then hunger, feeding and
 * starvation, then waste, remediation and filtering of the water, then water checks and deaths,
 * and last breeding and wandering on the grid. An individual fish's weight is not stored: it is
 * derived from its banked body kcal through a per-species fully fed curve, and blade yields come
 * from the same ledgers. The shared state is two static caches (fully fed curves per species and
 * base sprite shapes per atlas and sprite), plus a nested occupancy map built fresh for each
 * wandering pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QFSW.QC;
using RNGNeeds;
using UnityEngine;

public class AquacultureHelper

{

    /// <summary>
    /// Per-species table of the kcal a fully fed fish has eaten by each day from stageStartDays[2]
    /// through stageStartDays[5]. GetFullyFedCurve fills it lazily and GetWeightForBodyKcal reads
    /// it. Nothing in this class clears it, so the first curve built for a species is reused from
    /// then on.
    /// </summary>
    private static readonly Dictionary<FishSpecies, float[]> fullyFedCurves = new Dictionary<FishSpecies, float[]>();

    /// <summary>
    /// Untransformed shapes built from sprites, keyed by the (atlas, sprite) pair. GetSpriteShape
    /// fills this on first request and applies flip and orientation on each call.
    /// </summary>
    private static readonly Dictionary<ValueTuple<string, string>, GridShape> spriteShapes = new Dictionary<ValueTuple<string, string>, GridShape>();

    /// <summary>
    /// Liquid ids that RunRemediation strips from tank water. Each id is asked to give up the same
    /// full amount, so one night's absorption applies to each contaminant separately rather than
    /// being shared among them.
    /// </summary>
    public static readonly string[] REMEDIATED_LIQUIDS = new string[] { "heavy_metal", "chemical_contaminant", "physical_contaminant" };

    /// <summary>
    /// Row-major map of one tank grid (index y * width + x) where true marks a blocked cell, either
    /// from the grid's own shape or from an item's solid cells. WanderStock builds one per night.
    /// Every move lifts the mover's cells, searches, then stamps them back, so later moves see
    /// earlier ones without re-reading the inventory.
    /// </summary>
    private sealed class TankOccupancy
    {
        private const byte SOLID = 1;

        public readonly int width;

        public readonly int height;

        /// <summary>
        /// Counted once in the constructor and never updated by Set, so it only tells whether the
        /// board had any room when the pass began.
        /// </summary>
        public readonly int freeCells;

        private readonly bool[] taken;

        /// <summary>
        /// Stamps the grid's own blocked cells first, then each child item's solid cells at its
        /// shape's minimum corner, then counts what is left free. Every child is stamped, including
        /// the fish that will later try to move.
        /// </summary>
        public TankOccupancy(GridShape inventoryShape, List<GameItem> items)
        {
            this.width = inventoryShape.width;
            this.height = inventoryShape.height;
            this.taken = new bool[this.width * this.height];
            for (int y = 0; y < this.height; y++)
            {
                for (int x = 0; x < this.width; x++)
                {
                    // Any nonzero value in the inventory's shape counts as blocked, so only cells
                    // whose value is 0 can ever receive a moving item.
                    this.taken[y * this.width + x] = inventoryShape.Get(x, y) != 0;
                }
            }
            // One list is reused for every item; GetSolidCells clears it before filling.
            List<Vector2Int> scratch = new List<Vector2Int>();
            foreach (GameItem item in items)
            {
                GetSolidCells(item.modifiedShape, scratch);
                // Set skips cells outside the board, so an item whose shape reaches past the edge
                // cannot throw here.
                this.Set(item.modifiedShape.minX, item.modifiedShape.minY, scratch, isTaken: true);
            }
            foreach (bool cell in this.taken)
            {
                if (!cell)
                {
                    this.freeCells++;
                }
            }
        }

        /// <summary>
        /// Collects the cells of the shape whose value is exactly 1 inside its bounding box, as
        /// offsets from (minX, minY), after clearing the list. For a 2 by 1 shape at minX 3, minY 5
        /// with both cells solid, the list becomes (0,0) and (1,0). The same list can then be
        /// tested at any origin by Fits and Set.
        /// </summary>
        public static void GetSolidCells(GridShape shape, List<Vector2Int> cells)
        {
            cells.Clear();
            for (int y = shape.minY; y <= shape.maxY; y++)
            {
                for (int x = shape.minX; x <= shape.maxX; x++)
                {
                    if (shape.Get(x, y) == 1)
                    {
                        cells.Add(new Vector2Int(x - shape.minX, y - shape.minY));
                    }
                }
            }
        }

        /// <summary>
        /// True when none of the offset cells lands on a taken cell at this origin. It does no
        /// bounds check, so callers keep originX within 0..maxX and originY within 0..maxY, where
        /// each max is the board size minus the shape's global size.
        /// </summary>
        public bool Fits(int originX, int originY, List<Vector2Int> cells)
        {
            foreach (Vector2Int cell in cells)
            {
                if (this.taken[(originY + cell.y) * this.width + originX + cell.x])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tries the preferred origin first, then every origin in the (maxX + 1) by (maxY + 1) box
        /// exactly once, in row-major order from a random slot, wrapping around. With maxX 2 and
        /// maxY 1 there are 6 slots; a start of 4 visits (1,1), (2,1), (0,0), (1,0), (2,0), (0,1).
        /// On failure the out values hold the last origin tried, so callers must act only on the
        /// return value.
        /// </summary>
        public bool FindFit(List<Vector2Int> cells, int maxX, int maxY, int preferX, int preferY, out int x, out int y)
        {
            x = preferX;
            y = preferY;
            // The preferred origin is range-checked before Fits, because Fits has no bounds check
            // of its own.
            if (preferX <= maxX && preferY <= maxY && this.Fits(preferX, preferY, cells))
            {
                return true;
            }
            int parkingStride = maxX + 1;
            int slots = parkingStride * (maxY + 1);
            // Because the scan starts at a random slot, the origin chosen varies from night to
            // night when several origins fit.
            int startSlot = RNG.GetRandomInt(0, slots - 1);
            for (int attempt = 0; attempt < slots; attempt++)
            {
                int slot = (startSlot + attempt) % slots;
                x = slot % parkingStride;
                y = slot / parkingStride;
                if (this.Fits(x, y, cells))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Marks or clears each offset cell at the origin. Cells outside the board are skipped
        /// silently, which is what lets the constructor stamp items that overhang the edge.
        /// </summary>
        public void Set(int originX, int originY, List<Vector2Int> cells, bool isTaken)
        {
            foreach (Vector2Int cell in cells)
            {
                int x = originX + cell.x;
                int y = originY + cell.y;
                if (x >= 0 && x < this.width && y >= 0 && y < this.height)
                {
                    this.taken[y * this.width + x] = isTaken;
                }
            }
        }
    }

    /// <summary>
    /// Tag keys read and written on items. Each key's text matches its constant name, and the
    /// methods below look tags up by the literal string.
    /// </summary>
    public const string FISH_ITEM_TAG = "FISH_ITEM_TAG";

    /// <summary>
    /// Marks roe and fry clutches, which carry FISH_GROUP_COUNT_TAG and are handled as one item.
    /// </summary>
    public const string FISH_GROUP_TAG = "FISH_GROUP_TAG";

    public const string FISH_ROE_TAG = "FISH_ROE_TAG";

    public const string FISH_FRY_TAG = "FISH_FRY_TAG";

    public const string FISH_SPECIES_TAG = "FISH_SPECIES_TAG";

    public const string FISH_AGE_TAG = "FISH_AGE_TAG";

    public const string FISH_HUNGER_TAG = "FISH_HUNGER_TAG";

    public const string FISH_HEALTH_TAG = "FISH_HEALTH_TAG";

    public const string FISH_SEX_TAG = "FISH_SEX_TAG";

    public const string FISH_IS_DEAD_TAG = "FISH_IS_DEAD_TAG";

    public const string FISH_BELLY_UP_TAG = "FISH_BELLY_UP_TAG";

    public const string FISH_IS_STARVING_TAG = "FISH_IS_STARVING_TAG";

    public const string FISH_FERTILIZED_TAG = "FISH_FERTILIZED_TAG";

    public const string FISH_GROUP_COUNT_TAG = "FISH_GROUP_COUNT_TAG";

    /// <summary>
    /// Lifetime kcal absorbed through AddHunger, minus the kcal later removed with eggs. It is the
    /// basis for meat yield and for the pellet and industrial shares.
    /// </summary>
    public const string FISH_KCAL_EATEN_TAG = "FISH_KCAL_EATEN_TAG";

    public const string FISH_KCAL_PELLET_TAG = "FISH_KCAL_PELLET_TAG";

    public const string FISH_KCAL_INDUSTRIAL_TAG = "FISH_KCAL_INDUSTRIAL_TAG";

    /// <summary>
    /// The FISH_RECENT_* tags collect what was absorbed since the last UpdateRecentDiet, which
    /// turns them into the two DIET share tags and zeroes them.
    /// </summary>
    public const string FISH_RECENT_KCAL_TAG = "FISH_RECENT_KCAL_TAG";

    public const string FISH_RECENT_INDUSTRIAL_TAG = "FISH_RECENT_INDUSTRIAL_TAG";

    public const string FISH_RECENT_MEAT_TAG = "FISH_RECENT_MEAT_TAG";

    public const string FISH_INDUSTRIAL_DIET_TAG = "FISH_INDUSTRIAL_DIET_TAG";

    public const string FISH_MEAT_DIET_TAG = "FISH_MEAT_DIET_TAG";

    /// <summary>
    /// Fractional carry of growth speed from one night to the next; see AdvanceGrowthProgress.
    /// </summary>
    public const string FISH_GROWTH_PROGRESS_TAG = "FISH_GROWTH_PROGRESS_TAG";

    /// <summary>
    /// Body kcal banked on fed nights by HandleHunger. GetWeightGrams turns it into grams through
    /// the fully fed curve.
    /// </summary>
    public const string FISH_KCAL_GROWN_TAG = "FISH_KCAL_GROWN_TAG";

    public const string FISH_EGG_GRAMS_TAG = "FISH_EGG_GRAMS_TAG";

    public const string FISH_SURGERY_JARS_TAG = "FISH_SURGERY_JARS_TAG";

    /// <summary>
    /// Meat kcal left on a carcass. It is set from GetMeatKcal at death and eaten down by
    /// carnivores in TryFeed; the MAX tag keeps the value at death for the tooltip.
    /// </summary>
    public const string FISH_CARCASS_KCAL_TAG = "FISH_CARCASS_KCAL_TAG";

    public const string FISH_CARCASS_MAX_KCAL_TAG = "FISH_CARCASS_MAX_KCAL_TAG";

    /// <summary>
    /// Fraction of max health each live stock loses per unpowered night; TickTank applies the same
    /// 0.34 factor.
    /// </summary>
    public const float UNPOWERED_HEALTH_LOSS = 0.34f;

    /// <summary>
    /// Waste percentages of tank volume at which damage begins and at which stock die, for a
    /// species with waste sensitivity 1. GetWasteDamagePercent and GetWasteDeathPercent divide the
    /// same 3 and 8 by the sensitivity.
    /// </summary>
    public const float WASTE_DAMAGE_PERCENT = 3f;

    public const float WASTE_DEATH_PERCENT = 8f;

    /// <summary>
    /// Below this ratio of available water to total need, ApplyWaterChecks sets health to zero
    /// outright, using the same 0.5.
    /// </summary>
    public const float WATER_DEATH_RATIO = 0.5f;

    /// <summary>
    /// Share of max health lost when waste sits just under the death level. ApplyWaterChecks scales
    /// it linearly up from the damage level.
    /// </summary>
    public const float WASTE_MAX_DAMAGE_RATIO = 0.5f;

    /// <summary>
    /// Hunger below this share of maxHunger makes stock look for food in TryFeed. AgeOne refuses to
    /// age stock below half of it, which is 37.5%.
    /// </summary>
    public const float FEED_THRESHOLD_RATIO = 0.75f;

    /// <summary>
    /// Fill target for carcass, pellet and industrial feed in TryFeed; the dispenser uses its own
    /// ratio instead.
    /// </summary>
    public const float DISPENSER_TARGET_RATIO = 0.85f;

    /// <summary>
    /// Share of max health restored on a powered night with no water damage, for stock whose hunger
    /// is at or above REGEN_HUNGER_RATIO of max; roe qualify without any hunger check.
    /// </summary>
    public const float REGEN_RATIO = 0.1f;

    public const float REGEN_HUNGER_RATIO = 0.5f;

    /// <summary>
    /// Prey may weigh at most this share of the predator's weight.
    /// </summary>
    public const float PREDATION_WEIGHT_RATIO = 0.2f;

    /// <summary>
    /// Upkeep factor for elders; GetUpkeepKcal halves the burn with the same 0.5.
    /// </summary>
    public const float ELDER_UPKEEP_MULTIPLIER = 0.5f;

    /// <summary>
    /// Chance per aged day that a fish at or past oldAgeDays dies.
    /// </summary>
    public const int OLD_AGE_DEATH_CHANCE_PERCENT = 50;

    /// <summary>
    /// Chance that a stock which did not grow into a new shape tries to move. The next constant is
    /// how many random origins TryWander tests.
    /// </summary>
    public const int WANDER_CHANCE_PERCENT = 40;

    public const int WANDER_MAX_TRIES = 8;

    /// <summary>
    /// Floor on one night's hunger drain; HandleHunger and GetExpectedDrainTonight use the same 5.
    /// </summary>
    public const float MIN_DRAIN_KCAL = 5f;

    /// <summary>
    /// Hunger cap for a clutch at hatching; HatchRoe uses min(maxHunger, 300).
    /// </summary>
    public const float FRY_YOLK_KCAL = 300f;

    /// <summary>
    /// Returns null when the tag is empty or the id is not in FishSpecies.All. Most helpers below
    /// treat that as "not a fish" and return zero, false or nothing.
    /// </summary>
    public static FishSpecies GetSpecies(GameItem item)
    {
        string speciesID = item.GetTagReadonly("FISH_SPECIES_TAG").GetString();
        if (string.IsNullOrEmpty(speciesID))
        {
            return null;
        }

        FishSpecies.All.TryGetValue(speciesID, out var species);
        return species;
    }

    /// <summary>
    /// Individual fish carry FISH_ITEM_TAG and clutches carry FISH_GROUP_TAG. A carcass keeps the
    /// fish tag and adds the dead tag.
    /// </summary>
    public static bool IsFish(GameItem item) => item.IsTag("FISH_ITEM_TAG");

    public static bool IsGroup(GameItem item) => item.IsTag("FISH_GROUP_TAG");

    public static bool IsDead(GameItem item) => item.IsTag("FISH_IS_DEAD_TAG");

    /// <summary>
    /// True for a living individual fish. For a non-fish or a dead fish the answer is IsGroup, so
    /// any clutch counts as livestock whether or not it carries the dead tag, while a carcass
    /// counts only if it also has the group tag.
    /// </summary>
    public static bool IsLiveStock(GameItem item)
    {
        if (!AquacultureHelper.IsFish(item) || AquacultureHelper.IsDead(item))
        {
            return AquacultureHelper.IsGroup(item);
        }
        return true;
    }

    /// <summary>
    /// Only individual fish leave carcasses; clutches that die are destroyed instead.
    /// </summary>
    public static bool IsCarcass(GameItem item)
    {
        if (AquacultureHelper.IsFish(item))
        {
            return AquacultureHelper.IsDead(item);
        }
        return false;
    }

    /// <summary>
    /// Roe and fry are identified by their tags before any age lookup, so a clutch keeps its stage
    /// whatever its age counter holds. An unknown species reads as Juvenile, so stage-indexed
    /// tables receive index 2.
    /// </summary>
    public static FishStage GetStage(GameItem item)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(item);
        if (species == null)
        {
            return FishStage.Juvenile;
        }

        if (item.IsTag("FISH_ROE_TAG"))
        {
            return FishStage.Roe;
        }
        if (item.IsTag("FISH_FRY_TAG"))
        {
            return FishStage.Fry;
        }
        return species.GetStage(item.GetTagReadonly("FISH_AGE_TAG").GetInt());
    }

    /// <summary>
    /// A clutch uses the species table weight for its stage. An individual fish's weight comes from
    /// its banked body kcal (minus egg kcal) through the fully fed curve, so an underfed fish
    /// weighs less than the table gives for its age.
    /// </summary>
    public static int GetWeightGrams(GameItem item)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(item);
        if (species == null)
        {
            return 0;
        }
        if (AquacultureHelper.IsGroup(item))
        {
            return species.stageWeightGrams[(int)AquacultureHelper.GetStage(item)];
        }
        return AquacultureHelper.GetWeightForBodyKcal(species, AquacultureHelper.GetGrownBodyKcal(item, species));
    }

    /// <summary>
    /// Entry i is the kcal a fully fed fish should have eaten at age stageStartDays[2] + i. With
    /// stageStartDays[2] = 10 and stageStartDays[5] = 40, the curve has 31 entries: curve[0] for
    /// day 10 and curve[30] for day 40.
    /// </summary>
    private static float[] GetFullyFedCurve(FishSpecies species)
    {
        if (AquacultureHelper.fullyFedCurves.TryGetValue(species, out var curve))
        {
            return curve;
        }
        int juvenileStart = species.stageStartDays[2];
        curve = new float[species.stageStartDays[5] - juvenileStart + 1];
        for (int i = 0; i < curve.Length; i++)
        {
            curve[i] = AquacultureHelper.GetExpectedKcalEatenAtAge(species, juvenileStart + i);
        }
        AquacultureHelper.fullyFedCurves[species] = curve;
        return curve;
    }

    /// <summary>
    /// Inverts the fully fed curve. It finds the first day whose expected kcal reaches bodyKcal and
    /// interpolates weight between that day and the day before. If curve[3] = 200, curve[4] = 260
    /// and bodyKcal = 230, then t is 0.5 and the result lies halfway between the weights at ages
    /// start + 3 and start + 4.
    /// </summary>
    public static int GetWeightForBodyKcal(FishSpecies species, float bodyKcal)
    {
        int juvenileStart = species.stageStartDays[2];
        float[] curve = AquacultureHelper.GetFullyFedCurve(species);
        // At or below the first entry, the fish is held at the table weight of stageStartDays[2]
        // and is never lighter.
        if (bodyKcal <= curve[0])
        {
            return species.stageWeightGrams[2];
        }
        for (int i = 1; i < curve.Length; i++)
        {
            if (bodyKcal > curve[i])
            {
                continue;
            }
            float span = curve[i] - curve[i - 1];
            // A flat step (equal kcal on two days) would divide by zero, so it takes the later
            // day's weight.
            float t = span <= 0f ? 1f : (bodyKcal - curve[i - 1]) / span;
            return Mathf.RoundToInt(Mathf.Lerp(AquacultureHelper.GetWeightAtAge(species, juvenileStart + i - 1), AquacultureHelper.GetWeightAtAge(species, juvenileStart + i), t));
        }
        // Past the last curve entry, each extra kcal adds 1 / growthKcalPerGram grams on top of
        // the stage-5 table weight. At 3 kcal per gram, 300 kcal beyond the curve adds 100 g.
        float extraGrams = bodyKcal - curve[^1];
        return Mathf.RoundToInt(species.stageWeightGrams[5] + extraGrams / species.growthKcalPerGram);
    }

    /// <summary>
    /// Table weight of the next stage, capped at the last stage so an elder targets its own weight.
    /// </summary>
    public static int GetTargetWeightGrams(GameItem item)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(item);
        if (species == null)
        {
            return 0;
        }

        int maxStage = Mathf.Min((int)AquacultureHelper.GetStage(item) + 1, species.stageWeightGrams.Length - 1);
        return species.stageWeightGrams[maxStage];
    }

    /// <summary>
    /// Indexed by stage, so roe, fry and each later stage can need different amounts; an unknown
    /// species needs none.
    /// </summary>
    public static int GetWaterNeedMl(GameItem item)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(item);
        if (species == null)
        {
            return 0;
        }

        return species.stageWaterNeedMl[(int)AquacultureHelper.GetStage(item)];
    }

    public static float GetHunger(GameItem item) => item.GetTagReadonly("FISH_HUNGER_TAG").GetFloat();

    public static float GetHealth(GameItem item) => item.GetTagReadonly("FISH_HEALTH_TAG").GetFloat();

    /// <summary>
    /// Clamps the result into 0..maxHealth, using 100 as the cap when the species is unknown.
    /// Callers pass negative deltas for damage.
    /// </summary>
    public static void ModifyHealth(GameItem item, float delta)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(item);
        float maxHealth = species?.maxHealth ?? 100f;
        float currentHealth = AquacultureHelper.GetHealth(item);
        item.ModifyTag("FISH_HEALTH_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(Mathf.Clamp(currentHealth + delta, 0f, maxHealth));
        });
    }

    /// <summary>
    /// A tank is recognised only by RAS_TANK_GRID_TAG on the inventory; null is never a tank.
    /// </summary>
    public static bool IsInTank(GameInventory inventory)
    {
        if (inventory != null)
        {
            return inventory.IsTag("RAS_TANK_GRID_TAG");
        }
        return false;
    }

    /// <summary>
    /// Shared setup for every stock kind: species id, full health, and hunger at half of maxHunger.
    /// InitFishItem then raises hunger to 85%.
    /// </summary>
    private static void InitCommon(GameItem item, FishSpecies species)
    {
        item.ModifyTag("FISH_SPECIES_TAG", delegate (TagState state)
        {
            state.Enable().SetString(species.speciesID);
        });
        item.ModifyTag("FISH_HEALTH_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(species.maxHealth);
        });
        item.ModifyTag("FISH_HUNGER_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(species.maxHunger * 0.5f);
        });
    }

    /// <summary>
    /// Roe start unfertilized at age 0 with the species' group count. The onLoaded hook is appended
    /// with Delegate.Combine, so earlier load handlers still run.
    /// </summary>
    public static void InitRoeItem(GameItem item, FishSpecies species)
    {
        item.EnableTag("FISH_GROUP_TAG");
        item.EnableTag("FISH_ROE_TAG");
        AquacultureHelper.InitCommon(item, species);
        item.ModifyTag("FISH_AGE_TAG", delegate (TagState state)
        {
            state.Enable().SetInt(0);
        });
        item.ModifyTag("FISH_GROUP_COUNT_TAG", delegate (TagState state)
        {
            state.Enable().SetInt(species.groupCount);
        });
        item.name = species.GetRoeName(fertilized: false);
        // After a load, roe carrying the fertilized tag gets ApplyFertilizedState run again. This
        // rebuilds its name, sprite and the delegate overrides from the tag.
        item.onLoaded = (Action<GameItem>)Delegate.Combine(item.onLoaded, new Action<GameItem>(delegate (GameItem loaded)
        {
            if (loaded.IsTag("FISH_FERTILIZED_TAG"))
            {
                AquacultureHelper.ApplyFertilizedState(loaded);
            }
        }));
    }

    /// <summary>
    /// Does nothing on roe that is already fertilized. Age restarts at 0, so the hatch countdown in
    /// AgeOne runs from fertilization.
    /// </summary>
    public static void SetFertilized(GameItem roe)
    {
        if (!roe.IsTag("FISH_FERTILIZED_TAG"))
        {
            roe.EnableTag("FISH_FERTILIZED_TAG");
            roe.ModifyTag("FISH_AGE_TAG", delegate (TagState state)
            {
                state.Enable().SetInt(0);
            });
            AquacultureHelper.ApplyFertilizedState(roe);
        }
    }

    /// <summary>
    /// Turns roe into a breeding clutch only: it loses the FOOD and MEDICAL item types and the
    /// medical tag, and both targeting checks are replaced by ones that always refuse. The sprite
    /// is swapped only when the species has a fertilized sprite that differs from the current one.
    /// </summary>
    private static void ApplyFertilizedState(GameItem roe)
    {
        roe.RemoveGameItemType("FOOD");
        roe.RemoveGameItemType("MEDICAL");
        roe.DisableTag("ITEM_MEDICAL_TAG");
        roe.mayThisTargetItemFunc = (GameItem _, GameItem _) => false;
        roe.canThisTargetItemFunc = (GameItem _, GameItem _) => false;
        FishSpecies species = AquacultureHelper.GetSpecies(roe);
        roe.flavorText = species?.GetFlavorText() ?? "";
        if (species != null)
        {
            roe.name = species.GetRoeName(fertilized: true);
        }
        if (species != null && !string.IsNullOrEmpty(species.fertilizedRoeSprite) && roe.spritePath != species.fertilizedRoeSprite)
        {
            roe.SetSpriteAndShape(species.spriteAtlas, species.fertilizedRoeSprite);
        }
    }

    /// <summary>
    /// A fry clutch starts at age stageStartDays[1] with the species' group count. At each cycle
    /// end outside a tank, the whole clutch is destroyed and leaves no carcass.
    /// </summary>
    public static void InitFryItem(GameItem item, FishSpecies species)
    {
        item.EnableTag("FISH_GROUP_TAG");
        item.EnableTag("FISH_FRY_TAG");
        AquacultureHelper.InitCommon(item, species);
        item.ModifyTag("FISH_AGE_TAG", delegate (TagState state)
        {
            state.Enable().SetInt(species.stageStartDays[1]);
        });
        item.ModifyTag("FISH_GROUP_COUNT_TAG", delegate (TagState state)
        {
            state.Enable().SetInt(species.groupCount);
        });
        item.name = species.GetFryName();
        string flavorText = species.GetFlavorText();
        if (!string.IsNullOrEmpty(flavorText))
        {
            item.flavorText = flavorText;
        }

        item.onCycleEndSlotItemFunc = delegate (GameItem curItem, GameInventory curInv, SlotMarker marker)
        {
            if (!AquacultureHelper.IsInTank(curInv))
            {
                curItem.Destroy();
            }
        };
    }

    /// <summary>
    /// Individual fish start at age stageStartDays[2], with hunger at 85% of max and kcal ledgers
    /// seeded as if fully fed to that age. Sex is forcedSex when given, else the species' fixed
    /// sex, else a 50/50 roll.
    /// </summary>
    public static void InitFishItem(GameItem item, FishSpecies species, string forcedSex = null)
    {
        item.EnableTag("FISH_ITEM_TAG");
        AquacultureHelper.InitCommon(item, species);
        MachineAutoButcher.InitDropOnButcher(item);
        item.ModifyTag("FISH_HUNGER_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(species.maxHunger * 0.85f);
        });
        item.ModifyTag("FISH_AGE_TAG", delegate (TagState state)
        {
            state.Enable().SetInt(species.stageStartDays[2]);
        });
        AquacultureHelper.SeedKcalEatenForAge(item, species);
        string sex = forcedSex ?? species.fixedSex ?? (RNG.Roll(50) ? "MALE" : "FEMALE");
        item.ModifyTag("FISH_SEX_TAG", delegate (TagState state)
        {
            state.Enable().SetString(sex);
        });
        AquacultureHelper.UpdateNameAndSprite(item);
        // A living fish that ends a cycle outside a tank becomes a carcass through OnFishDead
        // rather than being destroyed.
        item.onCycleEndSlotItemFunc = delegate (GameItem curItem, GameInventory curInv, SlotMarker marker)
        {
            if (!AquacultureHelper.IsDead(curItem) && !AquacultureHelper.IsInTank(curInv))
            {
                AquacultureHelper.OnFishDead(curItem);
            }
        };
        // On load, dead fish get their meaty audio set up again, a NaN kcal-eaten ledger is
        // reseeded for the current age, and name and sprite are refreshed to the current stage.
        item.onLoaded = (Action<GameItem>)Delegate.Combine(item.onLoaded, new Action<GameItem>(delegate (GameItem loaded)
        {
            if (AquacultureHelper.IsDead(loaded))
            {
                AudioHelper.InitMeaty(loaded);
            }

            if (float.IsNaN(AquacultureHelper.GetKcalEaten(loaded)))
            {
                AquacultureHelper.SeedKcalEatenForAge(loaded, species);
            }
            AquacultureHelper.UpdateNameAndSprite(loaded);
        }));
    }

    /// <summary>
    /// Sets eaten and grown kcal to the fully fed expectation for the current age and clears pellet
    /// kcal. The fish therefore weighs what the curve gives for that age and carries no pellet
    /// taint. The industrial ledger is left as it was.
    /// </summary>
    public static void SeedKcalEatenForAge(GameItem item, FishSpecies species)
    {
        float expected = AquacultureHelper.GetExpectedKcalEatenAtAge(species, item.GetTagReadonly("FISH_AGE_TAG").GetInt());
        item.ModifyTag("FISH_KCAL_EATEN_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(expected);
        });
        item.ModifyTag("FISH_KCAL_GROWN_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(expected);
        });
        item.ModifyTag("FISH_KCAL_PELLET_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(0f);
        });
    }

    /// <summary>
    /// Only individual fish are renamed and re-sprited. The stage sprite goes through
    /// TrySetSpriteAndShape, which reverts when the new shape no longer fits where the fish sits;
    /// WanderStock later retries such a fish with TryGrowIntoRoom. A dead fish is turned belly up
    /// once.
    /// </summary>
    public static void UpdateNameAndSprite(GameItem item)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(item);
        if (species == null || !AquacultureHelper.IsFish(item))
        {
            return;
        }

        FishStage stage = AquacultureHelper.GetStage(item);
        item.name = species.GetDisplayName();
        string targetSprite = species.stageSprites[(int)stage];
        if (!string.IsNullOrEmpty(targetSprite) && (targetSprite != item.spritePath || species.spriteAtlas != item.spriteAtlasPath))
        {
            AquacultureHelper.TrySetSpriteAndShape(item, species.spriteAtlas, targetSprite);
        }
        if (AquacultureHelper.IsDead(item) && !item.IsTag("FISH_BELLY_UP_TAG"))
        {
            AquacultureHelper.TurnBellyUp(item);
        }
    }

    /// <summary>
    /// Returns true when the item has no inventory or its inventory still accepts the new shape.
    /// Otherwise it restores the previous atlas and sprite and returns false.
    /// </summary>
    private static bool TrySetSpriteAndShape(GameItem item, string atlas, string sprite)
    {
        string previousAtlas = item.spriteAtlasPath;
        string previousSprite = item.spritePath;
        item.SetSpriteAndShape(atlas, sprite);
        if (item.parentInventory == null || item.CheckValidShapeState())
        {
            return true;
        }

        item.SetSpriteAndShape(previousAtlas, previousSprite);
        return false;
    }

    /// <summary>
    /// Flips the shape and turns it two quarter turns. The tag is enabled before the fit check, so
    /// when the inventory rejects the turned shape, the fish keeps its old shape and
    /// UpdateNameAndSprite will not try again.
    /// </summary>
    private static void TurnBellyUp(GameItem item)
    {
        item.EnableTag("FISH_BELLY_UP_TAG");
        GridShapeBuilder shape = new GridShapeBuilder(item.modifiedShape).SetFlipped(!item.modifiedShape.flipped).SetOrientation((item.modifiedShape.orientation + 2) % 4);
        if (item.parentInventory != null && !item.parentInventory.CheckInventorySlotStillValid(item, shape, item.modifiedState))
        {
            return;
        }

        item.modifiedShape = shape;
        item.ValidateShapeState();
    }

    public static float GetKcalEaten(GameItem item) => item.GetTagReadonly("FISH_KCAL_EATEN_TAG").GetFloat();

    /// <summary>
    /// Meat kcal is the feed eaten outside the eggs times conversionEfficiency, floored. With 1000
    /// kcal eaten, 50 g of eggs at 2 kcal per gram and efficiency 0.3, the result is (1000 - 100) *
    /// 0.3 = 270.
    /// </summary>
    public static int GetMeatKcal(GameItem item)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(item);
        if (species == null)
        {
            return 0;
        }
        return Mathf.FloorToInt(AquacultureHelper.GetMeatFeedKcal(item, species) * species.conversionEfficiency);
    }

    /// <summary>
    /// Kcal held in eggs is excluded so caviar is not counted again as meat; the result floors at
    /// zero.
    /// </summary>
    public static float GetMeatFeedKcal(GameItem item, FishSpecies species) => Mathf.Max(0f, AquacultureHelper.GetKcalEaten(item) - AquacultureHelper.GetEggGrams(item) * species.eggKcalPerGram);

    /// <summary>
    /// Body kcal used for weight; subtracting the egg kcal keeps a fish's egg load from raising its
    /// weight.
    /// </summary>
    public static float GetGrownBodyKcal(GameItem item, FishSpecies species) => Mathf.Max(0f, (float)item.GetTagReadonly("FISH_KCAL_GROWN_TAG").GetFloat() - AquacultureHelper.GetEggGrams(item) * species.eggKcalPerGram);

    /// <summary>
    /// Counts whole grafts only: 950 g at 300 g per graft gives 3. An unknown species, a
    /// non-positive graft size or a non-positive weight gives 0, which also guards the division.
    /// </summary>
    public static int GetSkinGraftCount(FishSpecies species, int weightGrams)
    {
        if (species == null || species.skinGraftGrams <= 0 || weightGrams <= 0)
        {
            return 0;
        }
        return weightGrams / species.skinGraftGrams;
    }

    public static float GetEggGrams(GameItem item) => item.GetTagReadonly("FISH_EGG_GRAMS_TAG").GetFloat();

    public static int GetSurgeryJars(GameItem item) => item.GetTagReadonly("FISH_SURGERY_JARS_TAG").GetInt();

    /// <summary>
    /// The egg target is eggLoadBodyRatio of the table weight for the current stage. It applies
    /// only to individual fish, living or dead, of an egg-laying species at Adult or later;
    /// anything else gets 0.
    /// </summary>
    public static int GetEggTargetGrams(GameItem item)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(item);
        if (species == null || !species.LaysEggs || !AquacultureHelper.IsFish(item))
        {
            return 0;
        }

        FishStage stage = AquacultureHelper.GetStage(item);
        if (stage < FishStage.Adult)
        {
            return 0;
        }
        return Mathf.RoundToInt(species.stageWeightGrams[(int)stage] * species.eggLoadBodyRatio);
    }

    /// <summary>
    /// Eggs grow only while health is at least eggRegrowHealthRatio of max, so surgery damage can
    /// pause egg growth until the fish heals.
    /// </summary>
    public static bool CanGrowEggs(GameItem item, FishSpecies species) => AquacultureHelper.GetHealth(item) >= species.maxHealth * species.eggRegrowHealthRatio;

    /// <summary>
    /// A fish is gravid once its eggs reach the target. A zero target (non-layer, too young,
    /// unknown species) never counts as gravid.
    /// </summary>
    public static bool IsGravid(GameItem item)
    {
        int target = AquacultureHelper.GetEggTargetGrams(item);
        if (target > 0)
        {
            return AquacultureHelper.GetEggGrams(item) >= target;
        }
        return false;
    }

    /// <summary>
    /// One jar per full 100 g of eggs, rounded down. StripEggs removes exactly jars * 100 g, so a
    /// partial jar stays in the fish.
    /// </summary>
    public static int GetEggJars(GameItem item) => Mathf.FloorToInt(AquacultureHelper.GetEggGrams(item) / 100f);

    /// <summary>
    /// Removes eggs together with their kcal from both ledgers, so GetMeatFeedKcal and
    /// GetGrownBodyKcal stay unchanged unless a floor at zero is reached. Grams are clamped to what
    /// the fish holds.
    /// </summary>
    private static void RemoveEggGrams(GameItem fish, FishSpecies species, float grams)
    {
        grams = Mathf.Clamp(grams, 0f, AquacultureHelper.GetEggGrams(fish));
        float eggCost = grams * species.eggKcalPerGram;
        fish.ModifyTag("FISH_KCAL_EATEN_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(Mathf.Max(0f, state.GetFloat() - eggCost));
        });
        fish.ModifyTag("FISH_KCAL_GROWN_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(Mathf.Max(0f, state.GetFloat() - eggCost));
        });
        fish.ModifyTag("FISH_EGG_GRAMS_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(Mathf.Max(0f, state.GetFloat() - grams));
        });
    }

    /// <summary>
    /// Jars go into the fish's own inventory through EmporiumTryAdd; its result is not checked.
    /// </summary>
    private static void SpawnEggJars(GameItem fish, FishSpecies species, int caviar, int roe)
    {
        GraphNodeStorage fishInventory = fish.parentInventory;
        foreach (GameItem jar in AquacultureHelper.CreateEggJars(fish, species, caviar, roe))
        {
            GraphUtils.EmporiumTryAdd(fishInventory, jar);
        }
    }

    /// <summary>
    /// The first `caviar` jars spawn as caviar and the rest as sturgeon_roe. Each jar is tagged
    /// with the species as its meat type and is trash-graded when the fish is pellet tainted.
    /// Failed spawns are skipped, so the list can be shorter than caviar + roe.
    /// </summary>
    private static List<GameItem> CreateEggJars(GameItem fish, FishSpecies species, int caviar, int roe)
    {
        bool tainted = IsPelletTainted(fish);
        List<GameItem> jars = new List<GameItem>();
        for (int i = 0; i < caviar + roe; i++)
        {
            GameItem jar = ItemSpawner.Spawn(i < caviar ? "caviar" : "sturgeon_roe");
            if (jar == null)
            {
                continue;
            }
            jar.ModifyTag("MEAT_TYPE_TAG", delegate (TagState state)
            {
                state.Enable().SetString(species.speciesID);
            });
            if (tainted)
            {
                GutterflowPelletHelper.ApplyTrashGrade(jar);
            }
            jars.Add(jar);
        }
        return jars;
    }

    /// <summary>
    /// A kill yields every full jar as caviar, unlike surgery, whose yield depends on how many jars
    /// were already taken.
    /// </summary>
    private static List<GameItem> CreateKillCaviar(GameItem fish, FishSpecies species) => AquacultureHelper.CreateEggJars(fish, species, AquacultureHelper.GetEggJars(fish), 0);

    /// <summary>
    /// Numbers the jars on from those already taken. Indices up to surgeryCaviarJars give caviar,
    /// the next surgeryMixedJars alternate starting with caviar, and later ones give roe. With 2
    /// caviar jars, 4 mixed, 1 already taken and 4 jars now, indices 2, 3, 4 and 5 give caviar,
    /// caviar, roe, caviar, which returns (3, 1).
    /// </summary>
    public static (int caviar, int roe) GetSurgeryYield(GameItem fish, FishSpecies species, int jars)
    {
        int taken = AquacultureHelper.GetSurgeryJars(fish);
        int caviar = 0;
        for (int i = 1; i <= jars; i++)
        {
            int jarIndex = taken + i;
            if (jarIndex <= species.surgeryCaviarJars)
            {
                caviar++;
                continue;
            }

            bool mixedPhase = jarIndex <= species.surgeryCaviarJars + species.surgeryMixedJars;
            if (mixedPhase && (jarIndex - species.surgeryCaviarJars) % 2 == 1)
            {
                caviar++;
            }
        }
        return (caviar, jars - caviar);
    }

    /// <summary>
    /// Cost is maxHealth * (full + early * (1 - fill)), where fill is egg grams over target clamped
    /// to 0..1, and fill counts as 1 when there is no target. With max 100, full 0.2, early 0.3 and
    /// half the target filled, the cost is 100 * (0.2 + 0.15) = 35.
    /// </summary>
    public static float GetSurgeryHealthCost(GameItem fish, FishSpecies species)
    {
        int target = AquacultureHelper.GetEggTargetGrams(fish);
        float fill = target > 0 ? Mathf.Clamp01(AquacultureHelper.GetEggGrams(fish) / target) : 1f;
        return species.maxHealth * (species.surgeryHealthCostFull + species.surgeryHealthCostEarly * (1f - fill));
    }

    /// <summary>
    /// Requires a living egg-laying fish with at least one full jar and health strictly above the
    /// cost, so stripping never takes health to zero.
    /// </summary>
    public static bool CanStripEggs(GameItem fish)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(fish);
        if (species == null || !species.LaysEggs || !AquacultureHelper.IsFish(fish) || AquacultureHelper.IsDead(fish))
        {
            return false;
        }
        if (AquacultureHelper.GetEggJars(fish) < 1)
        {
            return false;
        }
        return AquacultureHelper.GetHealth(fish) > AquacultureHelper.GetSurgeryHealthCost(fish, species);
    }

    /// <summary>
    /// The yield is computed before the surgery counter goes up, because GetSurgeryYield numbers
    /// jars from that counter. Health is paid last, with the cost measured before the eggs were
    /// removed.
    /// </summary>
    public static void StripEggs(GameItem fish)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(fish);
        if (species == null || !AquacultureHelper.CanStripEggs(fish))
        {
            return;
        }
        int jars = AquacultureHelper.GetEggJars(fish);
        float healthCost = AquacultureHelper.GetSurgeryHealthCost(fish, species);
        var (caviar, roe) = AquacultureHelper.GetSurgeryYield(fish, species, jars);
        AquacultureHelper.SpawnEggJars(fish, species, caviar, roe);
        AquacultureHelper.RemoveEggGrams(fish, species, jars * 100);
        fish.ModifyTag("FISH_SURGERY_JARS_TAG", delegate (TagState state)
        {
            state.Enable().SetInt(state.GetInt() + jars);
        });
        AquacultureHelper.ModifyHealth(fish, 0f - healthCost);
    }

    /// <summary>
    /// Appends checks to the tool's existing delegates. For the two Func checks, a combined
    /// delegate returns the value of the last one added, which is the check added here. Selecting
    /// any slot item is allowed.
    /// </summary>
    public static void InitEggSurgeryTool(GameItem tool)
    {
        tool.maySelectSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
        tool.canSelectSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;
        tool.mayThisTargetItemFunc = (Func<GameItem, GameItem, bool>)Delegate.Combine(tool.mayThisTargetItemFunc, new Func<GameItem, GameItem, bool>((GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s, t) && AquacultureHelper.IsFish(t) && (AquacultureHelper.GetSpecies(t)?.LaysEggs ?? false)));
        tool.canThisTargetItemFunc = (Func<GameItem, GameItem, bool>)Delegate.Combine(tool.canThisTargetItemFunc, new Func<GameItem, GameItem, bool>((GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s, t) && AquacultureHelper.CanStripEggs(t)));
        tool.onThisTargetItemFunc = (Action<GameItem, GameItem>)Delegate.Combine(tool.onThisTargetItemFunc, new Action<GameItem, GameItem>(delegate (GameItem s, GameItem t)
        {
            if (AquacultureHelper.IsFish(t))
            {
                AquacultureHelper.StripEggs(t);
                AudioManager.Instance.Play3("click_vintage");
            }
        }));
    }

    /// <summary>
    /// Fully fed table weight at an age: the stage's weight interpolated toward the next stage's
    /// weight by how far the age is through the stage. Stage starts of 10 and 20 with weights 100
    /// and 300 give 200 g at age 15. The last stage, or a stage of zero length, stays flat.
    /// </summary>
    private static int GetWeightAtAge(FishSpecies species, int age)
    {
        int stage = (int)species.GetStage(age);
        int[] weights = species.stageWeightGrams;
        int[] starts = species.stageStartDays;
        if (stage >= weights.Length - 1)
        {
            return weights[stage];
        }

        int span = starts[stage + 1] - starts[stage];
        if (span <= 0)
        {
            return weights[stage];
        }

        float t = Mathf.Clamp01((age - starts[stage]) / (float)span);
        return Mathf.RoundToInt(Mathf.Lerp(weights[stage], weights[stage + 1], t));
    }

    /// <summary>
    /// Upkeep burns maintenanceKcalPer100gPerNight per 100 g of the fully fed table weight for the
    /// age, not the fish's actual weight. For example, 400 g at 5 kcal gives 20, halved to 10 for
    /// elders.
    /// </summary>
    public static float GetUpkeepKcal(FishSpecies species, int age)
    {
        float totalBurn = AquacultureHelper.GetWeightAtAge(species, age) / 100f * species.maintenanceKcalPer100gPerNight;
        if (species.GetStage(age) < FishStage.Elder)
        {
            return totalBurn;
        }

        return totalBurn * 0.5f;
    }

    /// <summary>
    /// Kcal a fish drains in one night: its upkeep at the given age plus the growth cost of the grams it gained.
    /// </summary>
    public static float GetNightlyDrain(FishSpecies species, int age, float gainedGrams) => AquacultureHelper.GetUpkeepKcal(species, age) + AquacultureHelper.GetGrowthKcal(species, gainedGrams);

    /// <summary>
    /// A negative gain (a stage with a lower table weight) costs nothing rather than refunding
    /// kcal.
    /// </summary>
    private static float GetGrowthKcal(FishSpecies species, float gainedGrams) => Mathf.Max(0f, gainedGrams) * species.growthKcalPerGram;

    /// <summary>
    /// Weight a fry clutch gains per night: its whole juvenile weight spread over the fry day span.
    /// </summary>
    private static float GetFryGainPerNight(FishSpecies species, int count)
    {
        // The fry span is floored at 1 day so a zero-length span cannot divide by zero. For
        // example, 20 fry with a 10 g juvenile weight over a 5-day span gain 40 g a night.
        int span = Mathf.Max(1, species.stageStartDays[2] - species.stageStartDays[1]);
        return count * species.stageWeightGrams[2] / (float)span;
    }

    /// <summary>
    /// Kcal a fully fed fish should have eaten by the given age: its share of the fry clutch's growth, then nightly
    /// upkeep plus growth for each day since it became a juvenile.
    /// </summary>
    public static float GetExpectedKcalEatenAtAge(FishSpecies species, int age)
    {
        // These hold stageStartDays[1] and [2], the day a clutch becomes fry and the day fry
        // become juveniles. When the span is at least one day, the fry share works out to juvenile
        // weight times growthKcalPerGram per fish: 10 g at 3 kcal per gram gives 30. Ages at or
        // below stageStartDays[2] get the fry share alone.
        int juvenileStart = species.stageStartDays[1];
        int adultStart = species.stageStartDays[2];
        float total = 0f;
        if (species.groupCount > 0)
        {
            total = AquacultureHelper.GetGrowthKcal(species, AquacultureHelper.GetFryGainPerNight(species, species.groupCount)) * (adultStart - juvenileStart) / species.groupCount;
        }
        // Each later day up to the age adds that day's upkeep plus the growth cost of the fully
        // fed weight step. GetFullyFedCurve stores these totals, so weight lookups do not repeat
        // this loop.
        for (int day = adultStart + 1; day <= age; day++)
        {
            total += AquacultureHelper.GetNightlyDrain(species, day, AquacultureHelper.GetWeightAtAge(species, day) - AquacultureHelper.GetWeightAtAge(species, day - 1));
        }
        return total;
    }

    /// <summary>
    /// Does nothing on a fish that is already dead. Meat kcal is read while the fish still counts
    /// as alive, then stored as both the carcass's remaining kcal and its maximum.
    /// UpdateNameAndSprite then turns it belly up.
    /// </summary>
    public static void OnFishDead(GameItem item)
    {
        if (AquacultureHelper.IsDead(item))
        {
            return;
        }

        int kcal = AquacultureHelper.GetMeatKcal(item);
        item.EnableTag("FISH_IS_DEAD_TAG");
        item.DisableTag("FISH_IS_STARVING_TAG");
        item.ModifyTag("FISH_HEALTH_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(0f);
        });
        item.ModifyTag("FISH_CARCASS_KCAL_TAG", delegate (TagState state)
        {
            state.Enable().SetInt(kcal);
        });
        item.ModifyTag("FISH_CARCASS_MAX_KCAL_TAG", delegate (TagState state)
        {
            state.Enable().SetInt(kcal);
        });
        AudioHelper.InitMeaty(item);
        AquacultureHelper.UpdateNameAndSprite(item);
    }

    /// <summary>
    /// The first blade use on a living fish kills it; a later use on the carcass fillets it.
    /// </summary>
    public static void OnBladeUsed(GameItem fish)
    {
        if (!AquacultureHelper.IsDead(fish))
        {
            AquacultureHelper.OnFishDead(fish);
        }
        else
        {
            AquacultureHelper.OnFillet(fish);
        }
    }

    /// <summary>
    /// Pieces are built before the fish is destroyed, since CreateFilletPieces reads the fish's
    /// tags; an unknown species returns null and leaves the fish untouched. The parent inventory is
    /// read before Destroy, so the default placement targets the inventory the fish was in. Callers
    /// can pass place to route the pieces elsewhere.
    /// </summary>
    public static void OnFillet(GameItem fish, Action<GameItem> place = null)
    {
        GameItemElement element = fish as GameItemElement;
        if (element != null && element.IsDestroyed())
        {
            return;
        }
        List<GameItem> pieces = AquacultureHelper.CreateFilletPieces(fish);
        if (pieces == null)
        {
            return;
        }
        GraphNodeStorage source = fish.parentInventory;
        fish.Destroy();
        if (place == null)
        {
            place = delegate (GameItem piece)
            {
                GraphUtils.EmporiumTryAdd(source, piece);
            };
        }
        foreach (GameItem piece2 in pieces)
        {
            place(piece2);
        }
    }

    /// <summary>
    /// Yields, in order: caviar from full egg jars, skin grafts by body weight, then meat pieces
    /// plus one scrap for leftover kcal. A carcass gives its remaining carcass kcal, so meat
    /// already eaten by tank mates is gone; a living fish gives GetMeatKcal. Grafts get no meat
    /// type and no trash grade; meat and scrap get both as applicable.
    /// </summary>
    public static List<GameItem> CreateFilletPieces(GameItem fish)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(fish);
        if (species == null)
        {
            return null;
        }

        List<GameItem> result = new List<GameItem>();
        if (species.LaysEggs && AquacultureHelper.GetEggJars(fish) > 0)
        {
            result.AddRange(AquacultureHelper.CreateKillCaviar(fish, species));
        }

        int graftCount = AquacultureHelper.GetSkinGraftCount(species, AquacultureHelper.GetWeightGrams(fish));
        for (int i = 0; i < graftCount; i++)
        {
            GameItem graft = ItemSpawner.Spawn("tilapia_skin_graft");
            if (graft != null)
            {
                result.Add(graft);
            }
        }

        int kcal = (AquacultureHelper.IsDead(fish) ? fish.GetTagReadonly("FISH_CARCASS_KCAL_TAG").GetInt() : AquacultureHelper.GetMeatKcal(fish));
        List<GameItem> pieces = new List<GameItem>();
        foreach (string itemID in AquacultureItems.BreakDownMeat(species, kcal))
        {
            pieces.Add(ItemSpawner.Spawn(itemID));
        }

        // Kcal that does not fill another whole piece becomes one fish scrap when positive.
        int leftoverKcal = AquacultureItems.GetLeftoverScrapKcal(species, kcal);
        if (leftoverKcal > 0)
        {
            pieces.Add(AquacultureItems.SpawnFishScrap(leftoverKcal));
        }

        bool tainted = AquacultureHelper.IsPelletTainted(fish);
        foreach (GameItem piece in pieces)
        {
            if (piece != null)
            {
                piece.ModifyTag("MEAT_TYPE_TAG", delegate (TagState state)
                {
                    state.Enable().SetString(species.speciesID);
                });
                if (tainted)
                {
                    GutterflowPelletHelper.ApplyTrashGrade(piece);
                }
                result.Add(piece);
            }
        }
        return result;
    }

    /// <summary>
    /// One night for one tank. Each phase re-reads childItems into a fresh list, because earlier
    /// phases destroy and spawn items through hatching, fry growth, predation, emptied carcasses
    /// and deaths. With a null tankGrid nothing happens. With a null waterTank, waste, remediation
    /// and filtering are skipped, and ApplyWaterChecks sees zero water.
    /// </summary>
    public static void TickTank(GameItem machine, GameGridInventory tankGrid, GameItem waterTank, List<GameSlotInventory> filterSlots, GameSlotInventory dispenserSlot, bool isPowered)
    {
        if (tankGrid == null)
        {
            return;
        }

        if (!isPowered)
        {
            // Without power, every live stock loses 34% of max health up front; deaths are
            // resolved only after the water checks.
            foreach (GameItem stock in tankGrid.childItems.Where(AquacultureHelper.IsLiveStock).ToList())
            {
                FishSpecies unpowered = AquacultureHelper.GetSpecies(stock);
                if (unpowered != null)
                {
                    AquacultureHelper.ModifyHealth(stock, 0f - unpowered.maxHealth * 0.34f);
                }
            }
        }

        // Collects the grams each stock gained while ageing tonight, so HandleHunger can charge
        // their growth; a stock missing from it did not age.
        Dictionary<GameItem, float> gainedGramsTonight = new Dictionary<GameItem, float>();
        foreach (GameItem item in tankGrid.childItems.Where(AquacultureHelper.IsLiveStock).ToList())
        {
            AquacultureHelper.AgeOne(item, tankGrid, gainedGramsTonight);
        }
        foreach (GameItem item2 in tankGrid.childItems.Where(AquacultureHelper.IsLiveStock).ToList())
        {
            // Roe never eat, drain hunger or starve. The Contains check skips stock removed
            // earlier in this loop, such as prey eaten by a tank mate.
            if (!item2.IsTag("FISH_ROE_TAG") && tankGrid.childItems.Contains(item2))
            {
                bool aged = gainedGramsTonight.TryGetValue(item2, out var gained);
                // A fish that did not age still pays upkeep at its current age, and a clutch that
                // did not age pays the 5 kcal floor, but neither banks anything into grown kcal.
                AquacultureHelper.HandleHunger(item2, aged ? gained : 0f, aged);
                AquacultureHelper.TryFeed(item2, tankGrid, dispenserSlot);
                AquacultureHelper.HandleStarvation(item2);
            }
        }

        float wasteMl = 0f;
        // Waste counts every fish and clutch by weight, carcasses included; each 100 g adds
        // wasteMlPer100gPerNight ml.
        foreach (GameItem stock in tankGrid.childItems.Where((GameItem s) => AquacultureHelper.IsFish(s) || AquacultureHelper.IsGroup(s)))
        {
            FishSpecies species = AquacultureHelper.GetSpecies(stock);
            if (species != null)
            {
                wasteMl += AquacultureHelper.GetWeightGrams(stock) / 100f * species.wasteMlPer100gPerNight;
            }
        }
        if (waterTank != null)
        {
            AquacultureHelper.AddWaste(waterTank, wasteMl);
        }

        if (waterTank != null)
        {
            float remediationMl = 0f;
            // Only living fish absorb contaminants, and this runs with or without power.
            foreach (GameItem item4 in tankGrid.childItems.Where((GameItem s) => AquacultureHelper.IsFish(s) && !AquacultureHelper.IsDead(s)))
            {
                FishSpecies absorber = AquacultureHelper.GetSpecies(item4);
                if (absorber != null && absorber.remediationMlPer100gPerNight > 0f)
                {
                    remediationMl += AquacultureHelper.GetWeightGrams(item4) / 100f * absorber.remediationMlPer100gPerNight;
                }
            }
            if (remediationMl > 0f)
            {
                AquacultureHelper.RunRemediation(waterTank, remediationMl);
            }
        }

        // Filters work only with power, and only items tagged WATER_FILTER in the filter slots
        // count; empty or null slots are skipped.
        if (isPowered && waterTank != null)
        {
            foreach (GameSlotInventory filterSlot in filterSlots)
            {
                GameItem filter = filterSlot?.childItem;
                if (filter != null && filter.IsTag("WATER_FILTER"))
                {
                    AquacultureHelper.RunFilter(waterTank, filter);
                }
            }
        }

        // Re-read after feeding and the water changes, so stock that starved or were eaten tonight
        // are not checked again.
        List<GameItem> liveStock = tankGrid.childItems.Where(AquacultureHelper.IsLiveStock).ToList();
        AquacultureHelper.ApplyWaterChecks(liveStock, waterTank, isPowered);
        foreach (GameItem stock in liveStock)
        {
            // Written as "not above zero" so any health at or below zero counts as dead. Clutches
            // vanish and individual fish become carcasses.
            if (!(AquacultureHelper.GetHealth(stock) > 0f))
            {
                if (AquacultureHelper.IsGroup(stock))
                {
                    stock.Destroy();
                }
                else
                {
                    AquacultureHelper.OnFishDead(stock);
                }
            }
        }

        // Breeding runs after deaths so only survivors breed, and wandering runs last so moves see
        // the final set of items.
        AquacultureHelper.TryBreed(tankGrid);
        AquacultureHelper.WanderStock(tankGrid);
    }

    /// <summary>
    /// Applies one nightly step to a stock: fertilization and hatching for roe, otherwise ageing as far as its diet
    /// allows. gainedGrams collects the grams each stock put on tonight.
    /// </summary>
    private static void AgeOne(GameItem stock, GameGridInventory tankGrid, Dictionary<GameItem, float> gainedGrams)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(stock);
        if (species == null)
        {
            return;
        }
        if (stock.IsTag("FISH_ROE_TAG"))
        {
            // Unfertilized roe only waits for a fed adult male of its species. On the night it is
            // fertilized, it does not age.
            if (!stock.IsTag("FISH_FERTILIZED_TAG"))
            {
                if (AquacultureHelper.HasFedAdultOfSex(tankGrid, species, "MALE"))
                {
                    AquacultureHelper.SetFertilized(stock);
                }
                return;
            }
            // Fertilized roe ages one day a night regardless of hunger, and hatches once its age
            // reaches stageStartDays[1].
            int roeAge = stock.GetTagReadonly("FISH_AGE_TAG").GetInt() + 1;
            stock.ModifyTag("FISH_AGE_TAG", delegate (TagState state)
            {
                state.Enable().SetInt(roeAge);
            });
            if (roeAge >= species.stageStartDays[1])
            {
                AquacultureHelper.HatchRoe(stock, species, tankGrid);
            }
            return;
        }
        // The diet shares come from the previous feeding pass, which ran after the previous
        // night's ageing; they set tonight's growth speed.
        AquacultureHelper.UpdateRecentDiet(stock);
        // Stock below 37.5% of maxHunger (half the feeding threshold) do not age tonight.
        // Otherwise growth speed decides how many days pass: 0 while progress is still fractional,
        // usually 1, and sometimes 2 when a meat boost pushes speed above 1.
        if (!(AquacultureHelper.GetHunger(stock) < species.maxHunger * FEED_THRESHOLD_RATIO * 0.5f))
        {
            int days = AquacultureHelper.AdvanceGrowthProgress(stock);
            for (int i = 0; i < days; i++)
            {
                // A false result means the stock split into juveniles or died, so the item must
                // not be aged further.
                if (!AquacultureHelper.AgeOneDay(stock, species, tankGrid, gainedGrams))
                {
                    return;
                }
            }
            if (days > 0)
            {
                AquacultureHelper.UpdateNameAndSprite(stock);
            }
        }
    }

    /// <summary>
    /// Ages the stock one day and returns false when the item was replaced or killed. Fry add the
    /// clutch's nightly gain until they reach stageStartDays[2], then split into juveniles. Fish at
    /// or past oldAgeDays face a 50% death roll on each aged day; survivors gain the fully fed
    /// weight step for the day, plus any egg growth.
    /// </summary>
    private static bool AgeOneDay(GameItem stock, FishSpecies species, GameGridInventory tankGrid, Dictionary<GameItem, float> gainedGrams)
    {
        int age = stock.GetTagReadonly("FISH_AGE_TAG").GetInt() + 1;
        stock.ModifyTag("FISH_AGE_TAG", delegate (TagState state)
        {
            state.Enable().SetInt(age);
        });
        if (stock.IsTag("FISH_FRY_TAG"))
        {
            if (age >= species.stageStartDays[2])
            {
                AquacultureHelper.GrowFry(stock, species, tankGrid, gainedGrams);
                return false;
            }
            int count = stock.GetTagReadonly("FISH_GROUP_COUNT_TAG").GetInt();
            AddGainedGrams(gainedGrams, stock, AquacultureHelper.GetFryGainPerNight(species, count));
            return true;
        }
        if (age >= species.oldAgeDays && RNG.Roll(OLD_AGE_DEATH_CHANCE_PERCENT))
        {
            AquacultureHelper.OnFishDead(stock);
            return false;
        }

        // This is the weight step of a fully fed fish between yesterday and today, not the fish's
        // own weight change.
        float gainedGrams2 = AquacultureHelper.GetWeightAtAge(species, age) - AquacultureHelper.GetWeightAtAge(species, age - 1);
        // Eggs grow only for adult or older layers healthy enough to regrow them, by at most
        // eggGramsPerNight and never past the target.
        if (species.LaysEggs && species.GetStage(age) >= FishStage.Adult && AquacultureHelper.CanGrowEggs(stock, species))
        {
            float eggGain = Mathf.Clamp(AquacultureHelper.GetEggTargetGrams(stock) - AquacultureHelper.GetEggGrams(stock), 0f, species.eggGramsPerNight);
            if (eggGain > 0f)
            {
                stock.ModifyTag("FISH_EGG_GRAMS_TAG", delegate (TagState state)
                {
                    state.Enable().SetFloat(AquacultureHelper.GetEggGrams(stock) + eggGain);
                });
                // Egg grams are converted to body-gram equivalents so that GetGrowthKcal charges
                // eggKcalPerGram per egg gram. For example, 5 g of eggs at 4 kcal per gram, with
                // growth at 2 kcal per gram, adds 10 g, which costs 20 kcal.
                gainedGrams2 += eggGain * species.eggKcalPerGram / species.growthKcalPerGram;
            }
        }
        AddGainedGrams(gainedGrams, stock, gainedGrams2);
        return true;
    }

    /// <summary>
    /// Sums the gains when a stock ages more than one day in a night.
    /// </summary>
    private static void AddGainedGrams(Dictionary<GameItem, float> gainedGrams, GameItem stock, float grams)
    {
        gainedGrams.TryGetValue(stock, out var current);
        gainedGrams[stock] = current + grams;
    }

    /// <summary>
    /// Builds one occupancy map for the whole pass and does nothing when the board had no free
    /// cell. Each live non-roe stock first tries to take on a pending stage sprite; only one that
    /// did not grow rolls the 40% chance to move.
    /// </summary>
    private static void WanderStock(GameGridInventory tankGrid)
    {
        List<GameItem> items = tankGrid.childItems;
        AquacultureHelper.TankOccupancy occupancy = new AquacultureHelper.TankOccupancy(tankGrid.inventoryShape, items);
        if (occupancy.freeCells == 0)
        {
            return;
        }
        List<Vector2Int> scratch = new List<Vector2Int>();
        List<Vector2Int> grownScratch = new List<Vector2Int>();
        foreach (GameItem stock in items)
        {
            if (AquacultureHelper.CanWander(stock) && !AquacultureHelper.TryGrowIntoRoom(stock, occupancy, scratch, grownScratch) && RNG.Roll(WANDER_CHANCE_PERCENT))
            {
                AquacultureHelper.TryWander(stock, occupancy, scratch);
            }
        }
    }

    /// <summary>
    /// Roe never move; fry clutches and living fish can.
    /// </summary>
    private static bool CanWander(GameItem item)
    {
        if (AquacultureHelper.IsLiveStock(item))
        {
            return !item.IsTag("FISH_ROE_TAG");
        }
        return false;
    }

    /// <summary>
    /// Moves a fish whose stage sprite changed onto that sprite, finding room for the new shape with its old one
    /// lifted off the board. A fish that does not fit keeps its current sprite and place.
    /// </summary>
    private static bool TryGrowIntoRoom(GameItem item, AquacultureHelper.TankOccupancy occupancy, List<Vector2Int> cells, List<Vector2Int> grownCells)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(item);
        // Null for fry, dead fish and fish already wearing their stage sprite, so those fall
        // through to wandering.
        string grownSprite = AquacultureHelper.GetPendingGrowthSprite(item, species);
        if (grownSprite == null)
        {
            return false;
        }

        GridShape currentShape = item.modifiedShape;
        // The grown shape is built at origin 0, 0 with the fish's current flip and orientation, so
        // its global size bounds how far its origin can go.
        GridShape grownShape = AquacultureHelper.GetSpriteShape(species.spriteAtlas, grownSprite, currentShape.flipped, currentShape.orientation);
        int maxOriginX = occupancy.width - grownShape.globalWidth;
        int maxOriginY = occupancy.height - grownShape.globalHeight;
        // A shape larger than the board can never fit.
        if (maxOriginX < 0 || maxOriginY < 0)
        {
            return false;
        }

        AquacultureHelper.TankOccupancy.GetSolidCells(currentShape, cells);
        AquacultureHelper.TankOccupancy.GetSolidCells(grownShape, grownCells);
        // The fish's old cells are lifted first so the grown shape may overlap where the fish is
        // now. On failure they are put back, and the fish keeps its sprite and place.
        occupancy.Set(currentShape.minX, currentShape.minY, cells, isTaken: false);
        // Preferring the current corner keeps a fish where it is whenever the larger shape fits
        // there.
        if (!occupancy.FindFit(grownCells, maxOriginX, maxOriginY, currentShape.minX, currentShape.minY, out var x, out var y))
        {
            occupancy.Set(currentShape.minX, currentShape.minY, cells, isTaken: true);
            return false;
        }

        occupancy.Set(x, y, grownCells, isTaken: true);
        item.SetSpriteAndShape(species.spriteAtlas, grownSprite);
        item.modifiedShape = new GridShapeBuilder(item.modifiedShape).SetPosition(x, y);
        item.Validate();
        return true;
    }

    /// <summary>
    /// Returns the stage sprite a living fish should wear when it differs from its current sprite
    /// or atlas, otherwise null; an empty stage sprite also gives null.
    /// </summary>
    private static string GetPendingGrowthSprite(GameItem item, FishSpecies species)
    {
        if (species == null || !AquacultureHelper.IsFish(item) || AquacultureHelper.IsDead(item))
        {
            return null;
        }
        string targetSprite = species.stageSprites[(int)AquacultureHelper.GetStage(item)];
        if (string.IsNullOrEmpty(targetSprite))
        {
            return null;
        }
        if (!(targetSprite != item.spritePath || species.spriteAtlas != item.spriteAtlasPath))
        {
            return null;
        }
        return targetSprite;
    }

    /// <summary>
    /// The shape a sprite gives, cached per atlas and sprite, with the given flip and orientation applied.
    /// </summary>
    private static GridShape GetSpriteShape(string atlas, string sprite, bool flipped, int orientation)
    {
        // Transforms go through a new GridShapeBuilder on every call, positioned at 0, 0, so
        // callers place the result themselves.
        if (!AquacultureHelper.spriteShapes.TryGetValue(new ValueTuple<string, string>(atlas, sprite), out var baseShape))
        {
            baseShape = GameItem.BuildShapeFromSprite(atlas, sprite);
            AquacultureHelper.spriteShapes[new ValueTuple<string, string>(atlas, sprite)] = baseShape;
        }
        return new GridShapeBuilder(baseShape).SetTransform(0, 0, flipped, orientation);
    }

    /// <summary>
    /// Lifts the stock's own cells, then tests up to 8 random origins, skipping its current one;
    /// the first that fits is taken. If none fits, the cells are stamped back where they were. On a
    /// board 6 wide with a shape 2 wide, maxOriginX is 4.
    /// </summary>
    private static void TryWander(GameItem item, AquacultureHelper.TankOccupancy occupancy, List<Vector2Int> cells)
    {
        GridShape shape = item.modifiedShape;
        int maxOriginX = occupancy.width - shape.globalWidth;
        int maxOriginY = occupancy.height - shape.globalHeight;
        if (maxOriginX < 0 || maxOriginY < 0)
        {
            return;
        }

        AquacultureHelper.TankOccupancy.GetSolidCells(shape, cells);
        occupancy.Set(shape.minX, shape.minY, cells, isTaken: false);
        for (int tries = 0; tries < WANDER_MAX_TRIES; tries++)
        {
            int originX = RNG.GetRandomInt(0, maxOriginX);
            int originY = RNG.GetRandomInt(0, maxOriginY);
            if (originX != shape.minX || originY != shape.minY)
            {
                if (occupancy.Fits(originX, originY, cells))
                {
                    occupancy.Set(originX, originY, cells, isTaken: true);
                    item.modifiedShape = new GridShapeBuilder(shape).SetPosition(originX, originY);
                    item.Validate();
                    return;
                }
            }
        }
        occupancy.Set(shape.minX, shape.minY, cells, isTaken: true);
    }

    /// <summary>
    /// The count is read before the roe is destroyed; if the fry fails to spawn, the clutch is
    /// lost. The new fry keeps the roe's count, starts with hunger of at most 300, and is handed to
    /// TryAcceptAllOrDestroy.
    /// </summary>
    private static void HatchRoe(GameItem roe, FishSpecies species, GameGridInventory tankGrid)
    {
        int count = roe.GetTagReadonly("FISH_GROUP_COUNT_TAG").GetInt();
        roe.Destroy();
        GameItem fry = ItemSpawner.Spawn(species.fryIdentifier);
        if (fry == null)
        {
            return;
        }

        fry.ModifyTag("FISH_GROUP_COUNT_TAG", delegate (TagState state)
        {
            state.Enable().SetInt(count);
        });
        fry.ModifyTag("FISH_HUNGER_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(Mathf.Min(species.maxHunger, 300f));
        });
        GraphUtils.TryAcceptAllOrDestroy(tankGrid, fry, "ras hatch");
    }

    /// <summary>
    /// Splits the clutch's hunger, grown, eaten and pellet kcal evenly by its count (floored at 1)
    /// and gives each juvenile the same share; for example, 20 fry with 600 hunger give each
    /// juvenile 30. Each juvenile also gets tonight's per-fish gain in gainedGrams, so the hunger
    /// pass charges and banks its growth.
    /// </summary>
    private static void GrowFry(GameItem fry, FishSpecies species, GameGridInventory tankGrid, Dictionary<GameItem, float> gainedGrams)
    {
        int count = Mathf.Max(1, fry.GetTagReadonly("FISH_GROUP_COUNT_TAG").GetInt());
        float hungerEach = AquacultureHelper.GetHunger(fry) / count;
        float grownEach = fry.GetTagReadonly("FISH_KCAL_GROWN_TAG").GetFloat() / count;
        float eatenEach = AquacultureHelper.GetKcalEaten(fry) / count;
        float pelletEach = AquacultureHelper.GetKcalFromPellets(fry) / count;
        // Per fish, this is the juvenile weight divided by the fry span.
        float gainEach = AquacultureHelper.GetFryGainPerNight(species, count) / count;
        fry.Destroy();
        for (int i = 0; i < count; i++)
        {
            GameItem juvenile = ItemSpawner.Spawn(species.fishIdentifier);
            if (juvenile == null)
            {
                continue;
            }

            juvenile.ModifyTag("FISH_AGE_TAG", delegate (TagState state)
            {
                state.Enable().SetInt(species.stageStartDays[2]);
            });
            juvenile.ModifyTag("FISH_HUNGER_TAG", delegate (TagState state)
            {
                state.Enable().SetFloat(hungerEach);
            });
            juvenile.ModifyTag("FISH_KCAL_EATEN_TAG", delegate (TagState state)
            {
                state.Enable().SetFloat(eatenEach);
            });
            juvenile.ModifyTag("FISH_KCAL_GROWN_TAG", delegate (TagState state)
            {
                state.Enable().SetFloat(grownEach);
            });
            juvenile.ModifyTag("FISH_KCAL_PELLET_TAG", delegate (TagState state)
            {
                state.Enable().SetFloat(pelletEach);
            });
            AquacultureHelper.UpdateNameAndSprite(juvenile);
            gainedGrams[juvenile] = gainEach;
            GraphUtils.TryAcceptAllOrDestroy(tankGrid, juvenile, "ras fry growth");
        }
    }

    /// <summary>
    /// Only living, non-starving individual fish produce power, per stage from stagePowerPerNight;
    /// a species without that table gives 0.
    /// </summary>
    public static int GetPowerOutput(GameItem stock)
    {
        if (!AquacultureHelper.IsFish(stock) || AquacultureHelper.IsDead(stock))
        {
            return 0;
        }
        if (stock.IsTag("FISH_IS_STARVING_TAG"))
        {
            return 0;
        }

        FishSpecies species = AquacultureHelper.GetSpecies(stock);
        if (species == null || species.stagePowerPerNight == null)
        {
            return 0;
        }

        return species.stagePowerPerNight[(int)AquacultureHelper.GetStage(stock)];
    }

    /// <summary>
    /// Sums over every child item; non-fish contribute 0.
    /// </summary>
    public static int GetTankPowerOutput(GameInventory tankGrid)
    {
        if (tankGrid != null)
        {
            return tankGrid.childItems.Sum(AquacultureHelper.GetPowerOutput);
        }
        return 0;
    }

    /// <summary>
    /// Every recipient gets the full tank output, not a share: the RAS's own battery and each
    /// adjacent power source or rechargeable machine. Nothing happens at zero output.
    /// </summary>
    public static void GeneratePower(GameItem ras, GameInventory tankGrid)
    {
        int watts = AquacultureHelper.GetTankPowerOutput(tankGrid);
        if (watts <= 0)
        {
            return;
        }

        MachineHelper.RechargeMachineBattery(ras, watts, true);
        foreach (GameItem neighbor in ras.FindAdjacentType<GameItem>())
        {
            if (neighbor == ras)
            {
                continue;
            }

            if (neighbor.IsTag("power_source_item"))
            {
                PowerHelper.ChargeBattery(neighbor, watts, true);
            }
            else if (neighbor.IsTag("MACHINE_RECHARGABLE_TAG"))
            {
                MachineHelper.RechargeMachineBattery(neighbor, watts, true);
            }
        }
    }

    /// <summary>
    /// Drains hunger by the night's cost, at least 5 kcal, floored at 0. When the stock aged, the
    /// hunger actually lost (less than the drain if hunger ran out) is added to grown kcal. The
    /// drain includes upkeep, as the fully fed curve does, so a fish that pays its full drain every
    /// fed night tracks the curve and weighs the table weight for its age.
    /// </summary>
    private static void HandleHunger(GameItem stock, float gainedGrams, bool aged)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(stock);
        if (species == null)
        {
            return;
        }

        float before = AquacultureHelper.GetHunger(stock);
        // The age read here is after tonight's ageing. A stock that aged two days pays upkeep
        // once, at the final age, but pays for both days' gains.
        float drain = Mathf.Max(5f, AquacultureHelper.GetStockDrain(stock, species, stock.GetTagReadonly("FISH_AGE_TAG").GetInt(), gainedGrams));
        float after = Mathf.Max(0f, before - drain);
        stock.ModifyTag("FISH_HUNGER_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(after);
        });
        if (aged)
        {
            stock.ModifyTag("FISH_KCAL_GROWN_TAG", delegate (TagState state)
            {
                state.Enable().SetFloat(state.GetFloat() + (before - after));
            });
        }
    }

    /// <summary>
    /// Clutches pay only for growth; upkeep applies to individual fish.
    /// </summary>
    private static float GetStockDrain(GameItem stock, FishSpecies species, int age, float gainedGrams)
    {
        if (!AquacultureHelper.IsGroup(stock))
        {
            return AquacultureHelper.GetNightlyDrain(species, age, gainedGrams);
        }
        return AquacultureHelper.GetGrowthKcal(species, gainedGrams);
    }

    /// <summary>
    /// Two nights at zero hunger kill. The first sets the starving flag; the second destroys a
    /// clutch or turns a fish into a carcass. Any positive hunger clears the flag.
    /// </summary>
    private static void HandleStarvation(GameItem stock)
    {
        if (AquacultureHelper.GetHunger(stock) > 0f)
        {
            stock.DisableTag("FISH_IS_STARVING_TAG");
            return;
        }

        if (!stock.IsTag("FISH_IS_STARVING_TAG"))
        {
            stock.EnableTag("FISH_IS_STARVING_TAG");
        }
        else if (AquacultureHelper.IsGroup(stock))
        {
            stock.Destroy();
        }
        else
        {
            AquacultureHelper.OnFishDead(stock);
        }
    }

    /// <summary>
    /// Only items carrying CALORIE_VALUE_TAG count as food. Herbivores take non-meat, carnivores
    /// take meat, and any other diet takes both.
    /// </summary>
    public static bool CanEat(FishSpecies species, GameItem food)
    {
        if (!food.IsTag("CALORIE_VALUE_TAG"))
        {
            return false;
        }

        bool meat = FoodItemHelper.IsMeatFood(food);
        return species.diet switch
        {
            FishDiet.Herbivore => !meat,
            FishDiet.Carnivore => meat,
            _ => true,
        };
    }

    /// <summary>
    /// Adds feed to a stock's hunger up to the cap and logs the absorbed kcal, split into pellet, industrial and
    /// meat shares.
    /// </summary>
    private static void AddHunger(GameItem stock, FishSpecies species, float kcal, float cap, float pelletShare = 0f, float industrialShare = 0f, float meatShare = 0f)
    {
        float current = AquacultureHelper.GetHunger(stock);
        // Hunger rises at most to the cap, so only what fits is absorbed. At hunger 80 with cap
        // 100, an offer of 50 kcal absorbs 20 and the other 30 are lost. Only absorbed kcal
        // reaches the ledgers.
        float after = Mathf.Min(cap, current + kcal);
        float absorbed = Mathf.Max(0f, after - current);
        stock.ModifyTag("FISH_HUNGER_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(after);
        });
        if (absorbed <= 0f)
        {
            return;
        }

        // Lifetime eaten kcal, and the pellet and industrial parts of it, feed meat yield and
        // taint; the RECENT tags feed the next diet shares. Meat has no lifetime ledger.
        stock.ModifyTag("FISH_KCAL_EATEN_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(state.GetFloat() + absorbed);
        });
        float pellets = absorbed * Mathf.Clamp01(pelletShare);
        if (pellets > 0f)
        {
            stock.ModifyTag("FISH_KCAL_PELLET_TAG", delegate (TagState state)
            {
                state.Enable().SetFloat(state.GetFloat() + pellets);
            });
        }

        float industrial = absorbed * Mathf.Clamp01(industrialShare);
        if (industrial > 0f)
        {
            stock.ModifyTag("FISH_KCAL_INDUSTRIAL_TAG", delegate (TagState state)
            {
                state.Enable().SetFloat(state.GetFloat() + industrial);
            });
        }
        stock.ModifyTag("FISH_RECENT_KCAL_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(state.GetFloat() + absorbed);
        });
        if (industrial > 0f)
        {
            stock.ModifyTag("FISH_RECENT_INDUSTRIAL_TAG", delegate (TagState state)
            {
                state.Enable().SetFloat(state.GetFloat() + industrial);
            });
        }
        float meat = absorbed * Mathf.Clamp01(meatShare);
        if (meat > 0f)
        {
            stock.ModifyTag("FISH_RECENT_MEAT_TAG", delegate (TagState state)
            {
                state.Enable().SetFloat(state.GetFloat() + meat);
            });
        }
    }

    /// <summary>
    /// Growth rate from the last night's diet: industrial feed slows it by up to a quarter, meat speeds up a species
    /// with a meat growth boost.
    /// </summary>
    public static float GetGrowthSpeed(GameItem item)
    {
        float industrialShare = Mathf.Clamp01(item.GetTagReadonly("FISH_INDUSTRIAL_DIET_TAG").GetFloat());
        float meatShare = Mathf.Clamp01(item.GetTagReadonly("FISH_MEAT_DIET_TAG").GetFloat());
        float meatBoost = AquacultureHelper.GetSpecies(item)?.meatGrowthBoost ?? 0f;
        // With 40% industrial, 50% meat and a 0.2 boost, the speed is 1 - 0.1 + 0.1 = 1.0. Without
        // meat, the speed ranges from 0.75 to 1.
        return 1f - industrialShare * 0.25f + meatShare * meatBoost;
    }

    /// <summary>
    /// Turns the kcal absorbed since the last call into industrial and meat shares and zeroes the
    /// accumulators. A stretch with nothing absorbed returns early and keeps the previous shares.
    /// </summary>
    private static void UpdateRecentDiet(GameItem stock)
    {
        float fed = stock.GetTagReadonly("FISH_RECENT_KCAL_TAG").GetFloat();
        if (fed <= 0f)
        {
            return;
        }
        float industrial = Mathf.Clamp01(stock.GetTagReadonly("FISH_RECENT_INDUSTRIAL_TAG").GetFloat() / fed);
        float meat = Mathf.Clamp01(stock.GetTagReadonly("FISH_RECENT_MEAT_TAG").GetFloat() / fed);
        stock.ModifyTag("FISH_INDUSTRIAL_DIET_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(industrial);
        });
        stock.ModifyTag("FISH_MEAT_DIET_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(meat);
        });
        stock.ModifyTag("FISH_RECENT_KCAL_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(0f);
        });
        stock.ModifyTag("FISH_RECENT_INDUSTRIAL_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(0f);
        });
        stock.ModifyTag("FISH_RECENT_MEAT_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(0f);
        });
    }

    /// <summary>
    /// Banks tonight's growth-rate progress and returns how many nightly ages to run. Fractional progress carries
    /// over to the next night.
    /// </summary>
    private static int AdvanceGrowthProgress(GameItem stock)
    {
        float progress = stock.GetTagReadonly("FISH_GROWTH_PROGRESS_TAG").GetFloat() + AquacultureHelper.GetGrowthSpeed(stock);
        // The small epsilon lets a sum that float rounding left just under a whole number, such as
        // 0.9999, still count as a day, and the Max below keeps the carry from going negative in
        // that case. At speed 0.75, four nights from zero give 0, 1, 1, 1 days, with carries of
        // 0.75, 0.5, 0.25 and 0.
        int whole = Mathf.FloorToInt(progress + 0.001f);
        progress = Mathf.Max(0f, progress - whole);
        stock.ModifyTag("FISH_GROWTH_PROGRESS_TAG", delegate (TagState state)
        {
            state.Enable().SetFloat(progress);
        });
        return whole;
    }

    /// <summary>
    /// Lifetime share of eaten kcal that came from industrial feed, clamped to 0..1; 0 before
    /// anything was eaten.
    /// </summary>
    public static float GetIndustrialFeedShare(GameItem item)
    {
        float eaten = AquacultureHelper.GetKcalEaten(item);
        if (eaten > 0f)
        {
            return Mathf.Clamp01(item.GetTagReadonly("FISH_KCAL_INDUSTRIAL_TAG").GetFloat() / eaten);
        }
        return 0f;
    }

    public static float GetKcalFromPellets(GameItem item) => item.GetTagReadonly("FISH_KCAL_PELLET_TAG").GetFloat();

    /// <summary>
    /// Lifetime share of eaten kcal that came from pellets, clamped to 0..1; 0 before anything was
    /// eaten.
    /// </summary>
    public static float GetPelletShare(GameItem item)
    {
        float eaten = AquacultureHelper.GetKcalEaten(item);
        if (eaten > 0f)
        {
            return Mathf.Clamp01(AquacultureHelper.GetKcalFromPellets(item) / eaten);
        }
        return 0f;
    }

    /// <summary>
    /// A fish with more than a quarter of its feed from gutterflow pellets gives trash grade meat, unless its species
    /// is pellet proof.
    /// </summary>
    public static bool IsPelletTainted(GameItem item)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(item);
        if (species != null && species.pelletProof)
        {
            return false;
        }
        // Strictly above a quarter, so exactly 25% does not taint.
        return AquacultureHelper.GetPelletShare(item) > 0.25f;
    }

    /// <summary>
    /// Runs only below 75% of maxHunger and tries sources in order, stopping as soon as hunger
    /// reaches that threshold: the feed dispenser in the dispenser slot, carcasses for meat eaters,
    /// loose food in the tank, then predation. Each partial source fills only up to its own target:
    /// the dispenser's ratio, or 85% for carcasses and pellets.
    /// </summary>
    private static void TryFeed(GameItem stock, GameGridInventory tankGrid, GameSlotInventory dispenserSlot)
    {
        FishSpecies species = AquacultureHelper.GetSpecies(stock);
        if (species == null)
        {
            return;
        }
        float threshold = species.maxHunger * FEED_THRESHOLD_RATIO;
        if (AquacultureHelper.GetHunger(stock) >= threshold)
        {
            return;
        }
        GameItem machine = dispenserSlot?.childItem;
        if (machine != null && machine.IsTag("FEED_DISPENSER_TAG"))
        {
            // Carnivores take only meat from the dispenser, herbivores take plant and industrial
            // feed, and omnivores take all three.
            bool takePlant = species.diet != FishDiet.Carnivore;
            bool takeMeat = species.diet != FishDiet.Herbivore;
            bool takeIndustrial = species.diet != FishDiet.Carnivore;
            int available = MachineFeedDispenser.GetAvailableKcal(machine, takePlant, takeMeat, takeIndustrial);
            // With maxHunger 1000 and a dispenser ratio of 0.85, the cap is 850. A fish at 600
            // asks for 250, or less if the dispenser holds less.
            float caloricMaxHunger = species.maxHunger * MachineFeedDispenser.GetTargetRatio(machine);
            int need = Mathf.CeilToInt(caloricMaxHunger - AquacultureHelper.GetHunger(stock));
            if (available > 0 && need > 0)
            {
                int drawn = MachineFeedDispenser.DrawKcal(machine, Mathf.Min(available, need), takePlant, takeMeat, takeIndustrial, out var takenPellet, out var takenIndustrial, out var takenMeat);
                if (drawn > 0)
                {
                    // The share of each feed kind in the draw, as reported by the dispenser,
                    // decides how the absorbed kcal is logged.
                    AquacultureHelper.AddHunger(stock, species, drawn, caloricMaxHunger, (float)takenPellet / (float)drawn, (float)takenIndustrial / (float)drawn, (float)takenMeat / (float)drawn);
                }
                if (AquacultureHelper.GetHunger(stock) >= threshold)
                {
                    return;
                }
            }
        }

        if (species.diet != FishDiet.Herbivore)
        {
            // Meat eaters feed on carcasses in the tank up to 85%, taking only what they need from
            // each. A carcass emptied to zero is destroyed.
            float dead = species.maxHunger * DISPENSER_TARGET_RATIO;
            foreach (GameItem corpse in tankGrid.childItems.Where((GameItem c) => AquacultureHelper.IsCarcass(c) && c.GetTagReadonly("FISH_CARCASS_KCAL_TAG").GetInt() > 0).ToList())
            {
                // Need is recomputed for each carcass as hunger rises, and the loop stops once the
                // 85% target is met.
                int deadNeed = Mathf.CeilToInt(dead - AquacultureHelper.GetHunger(stock));
                if (deadNeed <= 0)
                {
                    break;
                }
                int storedKcal = corpse.GetTagReadonly("FISH_CARCASS_KCAL_TAG").GetInt();
                int deadDrawn = Mathf.Min(storedKcal, deadNeed);
                corpse.ModifyTag("FISH_CARCASS_KCAL_TAG", delegate (TagState state)
                {
                    state.Enable().SetInt(storedKcal - deadDrawn);
                });
                AquacultureHelper.AddHunger(stock, species, deadDrawn, dead, 0f, 0f, 1f);
                if (storedKcal - deadDrawn <= 0)
                {
                    corpse.Destroy();
                }
            }
            if (AquacultureHelper.GetHunger(stock) >= threshold)
            {
                return;
            }
        }

        // Loose food is any other item the species can eat, excluding stock and canned food.
        // Pellets and industrial feed are drawn partially up to 85%; any other food is eaten
        // whole.
        foreach (GameItem pellet in tankGrid.childItems.Where((GameItem f) => f != stock && !AquacultureHelper.IsFish(f) && !AquacultureHelper.IsGroup(f) && !f.IsTag("CANNED_FOOD_TAG") && AquacultureHelper.CanEat(species, f)).ToList())
        {
            if (GutterflowPelletHelper.IsPellet(pellet))
            {
                float target = species.maxHunger * DISPENSER_TARGET_RATIO;
                int need2 = Mathf.CeilToInt(target - AquacultureHelper.GetHunger(stock));
                if (need2 <= 0)
                {
                    continue;
                }
                int consumed = GutterflowPelletHelper.Draw(pellet, need2);
                if (consumed > 0)
                {
                    AquacultureHelper.AddHunger(stock, species, consumed, target, 1f);
                }
                if (AquacultureHelper.GetHunger(stock) >= threshold)
                {
                    return;
                }
            }
            else if (IndustrialFishFeedHelper.IsFeed(pellet))
            {
                float target2 = species.maxHunger * DISPENSER_TARGET_RATIO;
                int need3 = Mathf.CeilToInt(target2 - AquacultureHelper.GetHunger(stock));
                if (need3 <= 0)
                {
                    continue;
                }
                int consumed2 = IndustrialFishFeedHelper.Draw(pellet, need3);
                if (consumed2 > 0)
                {
                    AquacultureHelper.AddHunger(stock, species, consumed2, target2, 0f, 1f);
                }
                if (AquacultureHelper.GetHunger(stock) >= threshold)
                {
                    return;
                }
            }
            else
            {
                // A whole item is destroyed and its full calorie value offered with maxHunger as
                // the cap, so any excess is lost. Eating one whole item ends the night's feeding
                // and skips predation.
                int kcal = pellet.GetTagReadonly("CALORIE_VALUE_TAG").GetInt();
                float meatShare = (FoodItemHelper.IsMeatFood(pellet) ? 1f : 0f);
                pellet.Destroy();
                AquacultureHelper.AddHunger(stock, species, kcal, species.maxHunger, 0f, 0f, meatShare);
                return;
            }
        }

        // Reached only when every earlier source left hunger below the threshold.
        AquacultureHelper.TryPredation(stock, species, tankGrid);
    }

    /// <summary>
    /// A living, non-herbivore fish with positive weight can eat any live stock of any species,
    /// including roe and fry clutches, that weighs at most 20% of its own weight; a 1000 g predator
    /// takes prey up to 200 g.
    /// </summary>
    public static bool CanPreyOn(GameItem predator, GameItem prey)
    {
        if (predator == prey || !AquacultureHelper.IsFish(predator) || AquacultureHelper.IsDead(predator))
        {
            return false;
        }

        if (!AquacultureHelper.IsLiveStock(prey))
        {
            return false;
        }

        FishSpecies species = AquacultureHelper.GetSpecies(predator);
        if (species == null || species.diet == FishDiet.Herbivore)
        {
            return false;
        }

        int predatorWeight = AquacultureHelper.GetWeightGrams(predator);
        if (predatorWeight <= 0)
        {
            return false;
        }

        return AquacultureHelper.GetWeightGrams(prey) <= predatorWeight * PREDATION_WEIGHT_RATIO;
    }

    /// <summary>
    /// Roe are worth their calorie value tag; fry clutches and fish are worth their meat kcal.
    /// </summary>
    public static int GetPreyKcal(GameItem prey)
    {
        if (prey.IsTag("FISH_ROE_TAG"))
        {
            return prey.GetTagReadonly("CALORIE_VALUE_TAG").GetInt();
        }
        return AquacultureHelper.GetMeatKcal(prey);
    }

    /// <summary>
    /// Inverse of the CanPreyOn limit, rounded up: the lightest predator weight that can eat this
    /// stock.
    /// </summary>
    public static int GetPredatorWeightThreshold(GameItem prey) => Mathf.CeilToInt(AquacultureHelper.GetWeightGrams(prey) / PREDATION_WEIGHT_RATIO);

    /// <summary>
    /// Eats the lightest eligible prey in the tank whole. The prey is destroyed and its kcal
    /// offered with maxHunger as the cap, logged as meat except for roe.
    /// </summary>
    private static void TryPredation(GameItem predator, FishSpecies species, GameGridInventory tankGrid)
    {
        if (species.diet == FishDiet.Herbivore ||
            AquacultureHelper.GetHunger(predator) >= species.maxHunger * FEED_THRESHOLD_RATIO)
        {
            return;
        }

        GameItem bestPrey = tankGrid.childItems.Where((GameItem p) => AquacultureHelper.CanPreyOn(predator, p)).OrderBy(AquacultureHelper.GetWeightGrams).FirstOrDefault();
        if (bestPrey == null)
        {
            return;
        }

        int preyKcal = AquacultureHelper.GetPreyKcal(bestPrey);
        bool eatsRoe = bestPrey.IsTag("FISH_ROE_TAG");
        bestPrey.Destroy();
        AquacultureHelper.AddHunger(predator, species, preyKcal, species.maxHunger, 0f, 0f, (eatsRoe ? 0f : 1f));
    }

    /// <summary>
    /// Total volume divided by 1000 (AddWaste and RunRemediation multiply ml by 1000), with integer
    /// division dropping any remainder.
    /// </summary>
    public static int GetWaterMl(GameItem waterTank)
    {
        if (waterTank != null)
        {
            return WaterHelper.GetTotalVolume(waterTank) / 1000;
        }

        return 0;
    }

    /// <summary>
    /// Higher sensitivity lowers both thresholds, and sensitivity is floored at 0.01. At
    /// sensitivity 2, damage starts at 1.5% and death at 4%.
    /// </summary>
    public static float GetWasteDamagePercent(FishSpecies species) => 3f / Mathf.Max(0.01f, species.wasteSensitivity);

    public static float GetWasteDeathPercent(FishSpecies species) => 8f / Mathf.Max(0.01f, species.wasteSensitivity);

    /// <summary>
    /// Organic waste as a percentage of total liquid volume; 0 with no tank or an empty one.
    /// </summary>
    public static float GetWastePercent(GameItem waterTank)
    {
        if (waterTank == null)
        {
            return 0f;
        }

        int total = WaterHelper.GetTotalVolume(waterTank);
        if (total <= 0)
        {
            return 0f;
        }

        int waste = waterTank.GetTagReadonly(Liquid.GetCurrentPartFromId("organic_waste")).GetInt();
        return waste / (float)total * 100f;
    }

    public static int GetTotalWaterNeedMl(GameInventory tankGrid)
    {
        if (tankGrid == null)
        {
            return 0;
        }

        return tankGrid.childItems.Where(AquacultureHelper.IsLiveStock).Sum(AquacultureHelper.GetWaterNeedMl);
    }

    /// <summary>
    /// Turns existing water into waste first, which keeps the volume unchanged, and adds new waste
    /// liquid only for what the water could not cover. For 2 ml (2000 units) with 1500 units of
    /// water, 1500 units convert and 500 are added.
    /// </summary>
    private static void AddWaste(GameItem waterTank, float wasteMl)
    {
        int ml = Mathf.RoundToInt(wasteMl * 1000f);
        if (ml <= 0)
        {
            return;
        }

        string waterPart = Liquid.GetCurrentPartFromId("water");
        string wastePart = Liquid.GetCurrentPartFromId("organic_waste");
        int currentWater = waterTank.GetTagReadonly(waterPart).GetInt();
        int converted = Mathf.Min(currentWater, ml);
        if (converted > 0)
        {
            int currentWaste = waterTank.GetTagReadonly(wastePart).GetInt();
            waterTank.ModifyTag(waterPart, delegate (TagState state)
            {
                state.Enable().SetInt(currentWater - converted);
            });
            waterTank.ModifyTag(wastePart, delegate (TagState state)
            {
                state.Enable().SetInt(currentWaste + converted);
            });
        }

        int remaining = ml - converted;
        if (remaining > 0)
        {
            WaterHelper.AddLiquid(waterTank, "organic_waste", remaining);
        }

        WaterFeatureHelper.UpdateWaterFeature(waterTank);
        SpriteHelper.UpdateWaterContainerSprite(waterTank);
    }

    /// <summary>
    /// Asks each listed contaminant to give up the full amount, limited by the purity
    /// Liquid.GetMaxPurityFromMachine returns for 1.0. Everything removed goes back into the tank
    /// as water, so volume is kept. Nothing is refreshed when nothing was removed.
    /// </summary>
    private static void RunRemediation(GameItem waterTank, float ml)
    {
        int amount = Mathf.RoundToInt(ml * 1000f);
        if (amount <= 0)
        {
            return;
        }

        string waterPart = Liquid.GetCurrentPartFromId("water");
        int removed = 0;
        foreach (string id in AquacultureHelper.REMEDIATED_LIQUIDS)
        {
            Liquid liquid = Liquid.GetLiquidFromId(id);
            if (liquid != null)
            {
                removed += WaterHelper.RemoveContaminantFromContainer(waterTank, id, amount, liquid.GetMaxPurityFromMachine(1.0));
            }
        }
        if (removed <= 0)
        {
            return;
        }

        int currentWater = waterTank.GetTagReadonly(waterPart).GetInt();
        waterTank.ModifyTag(waterPart, delegate (TagState state)
        {
            state.Enable().SetInt(currentWater + removed);
        });
        WaterFeatureHelper.UpdateWaterFeature(waterTank);
        SpriteHelper.UpdateWaterContainerSprite(waterTank);
    }

    /// <summary>
    /// Passes every non-water liquid present through the filter and turns what it removes back into
    /// water. The water feature and sprite are refreshed once at the end if anything changed.
    /// </summary>
    private static void RunFilter(GameItem waterTank, GameItem filter)
    {
        string waterPart = Liquid.GetCurrentPartFromId("water");
        bool anyChange = false;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            if (liquid.identifier == "water")
            {
                continue;
            }

            string identifier = liquid.identifier;
            string part = liquid.currentPart;
            int current = waterTank.GetTagReadonly(part).GetInt();
            if (current <= 0)
            {
                continue;
            }

            int remainingAmount = WaterHelper.HandleFilter(identifier, current, waterTank, filter);
            int removed = current - remainingAmount;
            if (removed <= 0)
            {
                continue;
            }

            // Water is re-read for each liquid, because earlier liquids in the loop have already
            // added to it.
            int currentWater = waterTank.GetTagReadonly(waterPart).GetInt();
            waterTank.ModifyTag(part, delegate (TagState state)
            {
                state.Enable().SetInt(remainingAmount);
            });
            waterTank.ModifyTag(waterPart, delegate (TagState state)
            {
                state.Enable().SetInt(currentWater + removed);
            });
            anyChange = true;
        }

        if (anyChange)
        {
            WaterFeatureHelper.UpdateWaterFeature(waterTank);
            SpriteHelper.UpdateWaterContainerSprite(waterTank);
        }
    }

    /// <summary>
    /// Water need is summed over all live stock, so every stock sees the same water ratio. A ratio
    /// below 0.5, or waste at the species' death level, sets health to zero. Otherwise damage is
    /// maxHealth * (1 - ratio) plus up to half of maxHealth, scaled between the waste damage and
    /// death levels. With max 100, ratio 0.8 and waste at 5.5% against 3% and 8%, damage is 20 + 25
    /// = 45.
    /// </summary>
    private static void ApplyWaterChecks(List<GameItem> live, GameItem waterTank, bool isPowered)
    {
        if (live.Count == 0)
        {
            return;
        }

        int availableMl = AquacultureHelper.GetWaterMl(waterTank);
        int totalNeedMl = live.Sum(AquacultureHelper.GetWaterNeedMl);
        // Stock with no water need at all count as having full water.
        float mlRatio = ((totalNeedMl <= 0) ? 1f : (availableMl / (float)totalNeedMl));
        float wastePercent = AquacultureHelper.GetWastePercent(waterTank);
        foreach (GameItem stock in live)
        {
            FishSpecies species = AquacultureHelper.GetSpecies(stock);
            if (species == null)
            {
                continue;
            }
            bool wastesMatter = !species.ignoresWaste;
            float damageAt = AquacultureHelper.GetWasteDamagePercent(species);
            float deathAt = AquacultureHelper.GetWasteDeathPercent(species);
            if (mlRatio < 0.5f || (wastesMatter && wastePercent >= deathAt))
            {
                stock.ModifyTag("FISH_HEALTH_TAG", delegate (TagState state)
                {
                    state.Enable().SetFloat(0f);
                });
                continue;
            }

            float healthDelta = 0f;
            if (mlRatio < 1f)
            {
                healthDelta += species.maxHealth * (1f - mlRatio);
            }

            if (wastesMatter && wastePercent > damageAt)
            {
                healthDelta += species.maxHealth * 0.5f * ((wastePercent - damageAt) / (deathAt - damageAt));
            }

            // Undamaged stock heal 10% on a powered night if they are roe or at least half fed.
            if (healthDelta > 0f)
            {
                AquacultureHelper.ModifyHealth(stock, 0f - healthDelta);
            }
            else if (isPowered && (stock.IsTag("FISH_ROE_TAG") || AquacultureHelper.GetHunger(stock) >= species.maxHunger * REGEN_HUNGER_RATIO))
            {
                AquacultureHelper.ModifyHealth(stock, species.maxHealth * REGEN_RATIO);
            }
        }
    }

    /// <summary>
    /// True for a living individual fish of exactly this species, at Adult stage or later, with
    /// hunger at or above breedHungerRatio of max.
    /// </summary>
    private static bool IsFedAdult(GameItem stock, FishSpecies species)
    {
        if (!AquacultureHelper.IsFish(stock) || AquacultureHelper.IsDead(stock))
        {
            return false;
        }
        if (AquacultureHelper.GetSpecies(stock) != species)
        {
            return false;
        }
        if (AquacultureHelper.GetStage(stock) < FishStage.Adult)
        {
            return false;
        }
        return AquacultureHelper.GetHunger(stock) >= species.maxHunger * species.breedHungerRatio;
    }

    /// <summary>
    /// Sex is compared as the stored string, which InitFishItem writes as MALE or FEMALE.
    /// </summary>
    private static bool HasFedAdultOfSex(GameGridInventory tankGrid, FishSpecies species, string sex) => tankGrid.childItems.Any((GameItem s) => AquacultureHelper.IsFedAdult(s, species) && s.GetTagReadonly("FISH_SEX_TAG").GetString() == sex);

    /// <summary>
    /// Each fed adult female of a breeding species rolls breedChancePercent once a night. A success
    /// spawns one roe item and hands it to TryAcceptAllOrDestroy; fertilization is handled later in
    /// AgeOne.
    /// </summary>
    private static void TryBreed(GameGridInventory tankGrid)
    {
        foreach (FishSpecies species in FishSpecies.All.Values)
        {
            if (!species.CanBreed)
            {
                continue;
            }

            foreach (GameItem female in tankGrid.childItems.Where((GameItem s) => AquacultureHelper.IsFedAdult(s, species) && s.GetTagReadonly("FISH_SEX_TAG").GetString() == "FEMALE").ToList())
            {
                if (RNG.Roll(species.breedChancePercent))
                {
                    GameItem roe = ItemSpawner.Spawn(species.roeIdentifier);
                    if (roe != null)
                    {
                        GraphUtils.TryAcceptAllOrDestroy(tankGrid, roe, "ras breeding");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds nothing for items that are neither fish nor clutches, or that have an unknown species.
    /// Otherwise it writes status tags first, then one body chosen by roe, fry, carcass or living
    /// fish, then the dev lines in dev mode.
    /// </summary>
    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!AquacultureHelper.IsFish(item) && !AquacultureHelper.IsGroup(item))
        {
            return;
        }

        FishSpecies species = AquacultureHelper.GetSpecies(item);
        if (species == null)
        {
            return;
        }

        AquacultureHelper.AddStatusLine(builder, item, species);
        if (item.IsTag("FISH_ROE_TAG"))
        {
            AquacultureHelper.CreateRoeTooltip(builder, item, species);
        }
        else if (item.IsTag("FISH_FRY_TAG"))
        {
            AquacultureHelper.CreateFryTooltip(builder, item, species);
        }
        else if (AquacultureHelper.IsDead(item))
        {
            AquacultureHelper.CreateCarcassTooltip(builder, item, species);
        }
        else
        {
            AquacultureHelper.CreateFishTooltip(builder, item, species);
        }
        if (PlayerStore.Instance.devMode)
        {
            CreateDevTooltip(builder, item, species);
        }
    }

    private static void CreateRoeTooltip(RichTextBuilder builder, GameItem item, FishSpecies species)
    {
        int roeCount = item.GetTagReadonly("FISH_GROUP_COUNT_TAG").GetInt();
        // Fertilized roe show the days left until their age reaches stageStartDays[1], floored at
        // 0.
        string roeLine = (item.IsTag("FISH_FERTILIZED_TAG") ? LocHelper.GetLocalizedMechanic("aquaculture_roe_eggs_hatch", roeCount, Mathf.Max(0, species.stageStartDays[1] - item.GetTagReadonly("FISH_AGE_TAG").GetInt())) : LocHelper.GetLocalizedMechanic("aquaculture_roe_eggs", roeCount));
        builder.AddLine(roeLine, bold: true, color: RenderHandler.ColorPalette.LightCyan);
        AquacultureHelper.AddHealthLine(builder, item, species);
        builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_water_need_clutch", AquacultureHelper.GetWaterNeedMl(item)), bold: true, color: RenderHandler.ColorPalette.LightCyan);
    }

    private static void CreateFryTooltip(RichTextBuilder builder, GameItem item, FishSpecies species)
    {
        int count = item.GetTagReadonly("FISH_GROUP_COUNT_TAG").GetInt();
        // Days left until the clutch reaches stageStartDays[2] and splits into juveniles.
        int daysToGrowth = Mathf.Max(0, species.stageStartDays[2] - item.GetTagReadonly("FISH_AGE_TAG").GetInt());
        string fryLine = LocHelper.GetLocalizedMechanic("aquaculture_fry_count", count, daysToGrowth);
        builder.AddLine(fryLine, bold: true, color: RenderHandler.ColorPalette.LightCyan);
        AquacultureHelper.AddHealthLine(builder, item, species);
        AquacultureHelper.AddHungerLine(builder, item, species);
        AquacultureHelper.AddPelletLine(builder, item);
        AquacultureHelper.AddGrowthSpeedLine(builder, item);
        builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_water_need_clutch", AquacultureHelper.GetWaterNeedMl(item)), bold: true, color: RenderHandler.ColorPalette.LightCyan);
    }

    private static void CreateCarcassTooltip(RichTextBuilder builder, GameItem item, FishSpecies species)
    {
        int kcal = item.GetTagReadonly("FISH_CARCASS_KCAL_TAG").GetInt();
        // Remaining carcass kcal, shown against the value at death.
        int maxKcal = item.GetTagReadonly("FISH_CARCASS_MAX_KCAL_TAG").GetInt();
        AquacultureHelper.AddHeaderLine(builder, item, species);
        string ageLine = LocHelper.GetLocalizedMechanic("husbandry_tooltip_age", item.GetTagReadonly("FISH_AGE_TAG").GetInt(), AquacultureHelper.GetWeightGrams(item));
        builder.AddLine(ageLine, bold: true, color: RenderHandler.ColorPalette.LightCyan);
        string carcassLine = LocHelper.GetLocalizedMechanic("aquaculture_carcass_meat", kcal, maxKcal);
        builder.AddLine(carcassLine, bold: true, color: RenderHandler.ColorPalette.LightCyan);
    }

    private static string DietKey(FishDiet diet)
    {
        return diet switch
        {
            FishDiet.Herbivore => "aquaculture_diet_herbivore",
            FishDiet.Carnivore => "aquaculture_diet_carnivore",
            _ => "aquaculture_diet_omnivore",
        };
    }

    /// <summary>
    /// Header, then age with weight and meat kcal, diet (carnivores in bold red), species traits,
    /// health and hunger bars, then power, stage countdown and egg state.
    /// </summary>
    private static void CreateFishTooltip(RichTextBuilder builder, GameItem item, FishSpecies species)
    {
        FishStage stage = AquacultureHelper.GetStage(item);
        int age = item.GetTagReadonly("FISH_AGE_TAG").GetInt();
        int weightGrams = AquacultureHelper.GetWeightGrams(item);
        AquacultureHelper.AddHeaderLine(builder, item, species);
        string ageAndMeat = LocHelper.GetLocalizedMechanic("husbandry_tooltip_age", age, weightGrams) + "  " + LocHelper.GetLocalizedMechanic("mech_feed_dispenser_meat", AquacultureHelper.GetMeatKcal(item));
        builder.AddLine(ageAndMeat, bold: true, color: RenderHandler.ColorPalette.LightCyan);
        string diet = LocHelper.GetLocalizedMechanic(AquacultureHelper.DietKey(species.diet));
        if (species.diet == FishDiet.Carnivore)
        {
            diet = RichTextBuilder.Color(RichTextBuilder.Style(diet, bold: true), RenderHandler.ColorPalette.Red);
        }
        builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_diet", diet), bold: true, color: RenderHandler.ColorPalette.LightCyan);
        if (species.ignoresWaste)
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_trait_ignores_waste"), bold: true, color: RenderHandler.ColorPalette.LightCyan);
        }
        else if (species.wasteSensitivity > 1f)
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_trait_sensitive_waste"), bold: true, color: RenderHandler.ColorPalette.LightCyan);
        }
        if (species.remediationMlPer100gPerNight > 0f)
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_trait_absorbs_contaminants"), bold: true, color: RenderHandler.ColorPalette.LightCyan);
        }
        if (species.pelletProof)
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_trait_pellet_proof"), bold: true, color: RenderHandler.ColorPalette.LightCyan);
        }
        if (species.meatGrowthBoost > 0f)
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_trait_meat_growth", Mathf.RoundToInt(species.meatGrowthBoost * 100f)), bold: true, color: RenderHandler.ColorPalette.LightCyan);
        }
        AquacultureHelper.AddHealthLine(builder, item, species);
        AquacultureHelper.AddHungerLine(builder, item, species);
        AquacultureHelper.AddPelletLine(builder, item);
        AquacultureHelper.AddGrowthSpeedLine(builder, item);
        builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_water_need", AquacultureHelper.GetWaterNeedMl(item)), bold: true, color: RenderHandler.ColorPalette.LightCyan);
        // For species with a power table, shows the output when positive, otherwise a starving
        // note, otherwise the stageStartDays[3] day.
        if (species.stagePowerPerNight != null)
        {
            int watts = AquacultureHelper.GetPowerOutput(item);
            if (watts > 0)
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_power_output", watts), bold: true, color: RenderHandler.ColorPalette.LightBlue);
            }
            else if (item.IsTag("FISH_IS_STARVING_TAG"))
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_power_starving"), bold: true, color: RenderHandler.ColorPalette.Orange);
            }
            else
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_power_from_adolescent", species.stageStartDays[3]), bold: true, color: RenderHandler.ColorPalette.LightCyan);
            }
        }
        // Before elder, shows the days to the next stage; elders instead show whether old age has
        // begun or how many days until it does.
        if (stage < FishStage.Elder)
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_next_stage", Mathf.Max(0, species.stageStartDays[(int)stage + 1] - age)), bold: true, color: RenderHandler.ColorPalette.LightCyan);
        }
        else if (age >= species.oldAgeDays)
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_old_age"), bold: true, color: RenderHandler.ColorPalette.Orange);
        }
        else
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_old_age_in", species.oldAgeDays - age), bold: true, color: RenderHandler.ColorPalette.LightCyan);
        }
        if (species.LaysEggs && stage >= FishStage.Adult)
        {
            int eggGrams = Mathf.RoundToInt(AquacultureHelper.GetEggGrams(item));
            int target = AquacultureHelper.GetEggTargetGrams(item);
            if (AquacultureHelper.IsGravid(item))
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_eggs_full", eggGrams, target), bold: true, color: RenderHandler.ColorPalette.Green);
            }
            else if (!AquacultureHelper.CanGrowEggs(item, species))
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_eggs_paused_healing", eggGrams, target, Mathf.RoundToInt(species.eggRegrowHealthRatio * 100f)), bold: true, color: RenderHandler.ColorPalette.Orange);
            }
            else
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_eggs", eggGrams, target), bold: true, color: RenderHandler.ColorPalette.LightCyan);
            }

            int jars = AquacultureHelper.GetEggJars(item);
            // Dev preview of the next surgery: its yield, its health cost as a percent of max, and
            // whether the fish is healthy enough.
            if (PlayerStore.Instance.devMode && jars > 0)
            {
                var (caviar, roe) = AquacultureHelper.GetSurgeryYield(item, species, jars);
                string yield = (caviar > 0 && roe > 0) ? caviar + " caviar + " + roe + " roe" : (caviar > 0 ? caviar + " caviar" : roe + " roe");
                int cost = Mathf.RoundToInt(AquacultureHelper.GetSurgeryHealthCost(item, species) / species.maxHealth * 100f);
                bool ok = AquacultureHelper.CanStripEggs(item);
                builder.AddLine("Surgery now: " + yield + ", -" + cost + "% health" + (ok ? "" : " (too weak)"), bold: true, color: ok ? RenderHandler.ColorPalette.Cyan : RenderHandler.ColorPalette.Orange);
            }
        }
    }

    /// <summary>
    /// Projects meat value if the fish were fed fully until stageStartDays[5]. The fully fed kcal
    /// still to come is added to the current meat feed, converted, and broken into pieces. Tainted
    /// meat keeps a quarter of its value using integer division, so 403 becomes 100. Elders get no
    /// line.
    /// </summary>
    private static void AddRaiseOutlookLine(RichTextBuilder builder, GameItem item, FishSpecies species, RenderHandler.ColorPalette color)
    {
        int age = item.GetTagReadonly("FISH_AGE_TAG").GetInt();
        int elderStart = species.stageStartDays[5];
        if (age >= elderStart)
        {
            return;
        }

        float remainingFeedKcal = Mathf.Max(0f, AquacultureHelper.GetExpectedKcalEatenAtAge(species, elderStart) - AquacultureHelper.GetExpectedKcalEatenAtAge(species, age));
        int meatKcal = Mathf.FloorToInt((AquacultureHelper.GetMeatFeedKcal(item, species) + remainingFeedKcal) * species.conversionEfficiency);
        int tierKcal = AquacultureItems.GetLeftoverScrapKcal(species, meatKcal);
        int value = AquacultureItems.BreakDownMeat(species, meatKcal).Sum(AquacultureItems.GetMeatValue) + ((tierKcal > 0) ? AquacultureItems.GetFishScrapValue(tierKcal) : 0);
        if (AquacultureHelper.IsPelletTainted(item))
        {
            value = value * 25 / 100;
        }

        string unit = ((species.diet == FishDiet.Carnivore) ? " kcal of meat" : " kcal of feed");
        // The remaining intake is labelled as meat for carnivores and as feed for the others.
        builder.AddLine("Raised to elder (day " + elderStart + "): meat worth about " + value + " credits for " + Mathf.RoundToInt(remainingFeedKcal) + unit, bold: true, color: color);
    }

    /// <summary>
    /// Developer notes for each stock kind; roe, fry and carcasses return after their own lines.
    /// </summary>
    private static void CreateDevTooltip(RichTextBuilder builder, GameItem item, FishSpecies species)
    {
        RenderHandler.ColorPalette dev = RenderHandler.ColorPalette.Gray;
        builder.AddLine("[dev]", bold: true, color: dev);
        if (item.IsTag("FISH_ROE_TAG"))
        {
            builder.AddLine(item.IsTag("FISH_FERTILIZED_TAG") ? "Fertilized: ages only inside a powered tank, then hatches into " + species.groupCount + " fry" : "Unfertilized: an adult male in the tank fertilizes it overnight; plain roe is FOOD and sells", bold: true, color: dev);
            builder.AddLine("Any hungry meat-eating tank mate swallows it once other food runs out", bold: true, color: dev);
            return;
        }

        if (item.IsTag("FISH_FRY_TAG"))
        {
            AquacultureHelper.AddConversionLine(builder, item, species, dev);
            builder.AddLine("Drain tonight about " + Mathf.RoundToInt(AquacultureHelper.GetExpectedDrainTonight(item, species)) + " kcal (pays growth for its future juveniles in advance)", bold: true, color: dev);
            builder.AddLine("Dies outside a tank; any hungry meat-eating tank mate swallows the clutch once other food runs out", bold: true, color: dev);
            return;
        }

        if (AquacultureHelper.IsDead(item))
        {
            builder.AddLine("Hungry tank mates feed on the carcass like a dispenser; it still fouls the water while it sits in the tank", bold: true, color: dev);
            int kcal = item.GetTagReadonly("FISH_CARCASS_KCAL_TAG").GetInt();
            builder.AddLine("Blade: " + AquacultureHelper.DescribeEggYield(item, species) + AquacultureHelper.DescribeYield(species, kcal, verbose: true) + ((AquacultureHelper.IsPelletTainted(item)) ? ", trash grade" : "") + AquacultureHelper.DescribeGraftYield(item, species), bold: true, color: dev);
            return;
        }

        FishStage stage = AquacultureHelper.GetStage(item);
        int weightGrams = AquacultureHelper.GetWeightGrams(item);
        AquacultureHelper.AddConversionLine(builder, item, species, dev);
        AquacultureHelper.AddRaiseOutlookLine(builder, item, species, dev);
        if (AquacultureHelper.GetTargetWeightGrams(item) > weightGrams)
        {
            builder.AddLine("Growing to " + AquacultureHelper.GetTargetWeightGrams(item) + " g by the next stage", bold: true, color: dev);
        }
        builder.AddLine("Weight follows absorbed feed: a fully fed fish is " + AquacultureHelper.GetWeightAtAge(species, item.GetTagReadonly("FISH_AGE_TAG").GetInt()) + " g at this age", bold: true, color: dev);
        builder.AddLine("Drain tonight about " + Mathf.RoundToInt(AquacultureHelper.GetExpectedDrainTonight(item, species)) + " kcal (upkeep " + species.maintenanceKcalPer100gPerNight + "/100 g of table weight + growth " + species.growthKcalPerGram + "/g)", bold: true, color: dev);
        if (stage >= FishStage.Elder)
        {
            builder.AddLine("Elder: upkeep appetite x" + 0.5f + ", everything absorbed keeps building body at " + species.growthKcalPerGram + " kcal/g", bold: true, color: dev);
        }
        builder.AddLine("Old age: " + 50 + "% a night from day " + species.oldAgeDays + " (age only counts fed nights)", bold: true, color: dev);
        if (species.stagePowerPerNight != null)
        {
            builder.AddLine("Power by stage (juvenile/adolescent/adult/elder): " + string.Join("/", species.stagePowerPerNight.Skip(2)) + " kJ a night, summed over the tank, to the RAS battery and each adjacent battery or rechargeable machine; ignores station power, blackouts and commercial power; none while starving", bold: true, color: dev);
        }
        builder.AddLine("Waste " + (weightGrams / 100f * species.wasteMlPer100gPerNight).ToString("0.0") + " ml a night; dies outside a tank", bold: true, color: dev);
        if (species.ignoresWaste)
        {
            builder.AddLine("Ignores fouled water: only low water or a dead pump can hurt it", bold: true, color: dev);
        }
        else
        {
            builder.AddLine("Waste hurts above " + AquacultureHelper.GetWasteDamagePercent(species).ToString("0.0") + "%, kills at " + AquacultureHelper.GetWasteDeathPercent(species).ToString("0.0") + "%", bold: true, color: dev);
        }
        if (species.skinGraftGrams > 0)
        {
            builder.AddLine("Skin: one graft per " + species.skinGraftGrams + " g of body weight (rounded down), on top of the meat, never trash grade", bold: true, color: dev);
        }
        if (species.remediationMlPer100gPerNight > 0f)
        {
            builder.AddLine("Absorbs " + (weightGrams / 100f * species.remediationMlPer100gPerNight).ToString("0.0") + " ml each of heavy metal, chemical and physical contaminant a night (base purifier floor), power or not", bold: true, color: dev);
        }
        if (species.diet != FishDiet.Herbivore)
        {
            builder.AddLine("Eats live tank mates up to " + Mathf.FloorToInt(weightGrams * PREDATION_WEIGHT_RATIO) + " g once other food runs out", bold: true, color: dev);
        }

        builder.AddLine("Prey for meat-eating tank mates of " + AquacultureHelper.GetPredatorWeightThreshold(item) + " g or more", bold: true, color: dev);
        if (stage >= FishStage.Adult)
        {
            builder.AddLine(species.CanBreed ? "Breeds: " + species.breedChancePercent + "% a night per fed female with a fed male in the tank" : "Raise only: never breeds in a tank", bold: true, color: dev);
        }
        if (species.LaysEggs)
        {
            if (stage < FishStage.Adult)
            {
                builder.AddLine("Starts building eggs as an adult (day " + species.stageStartDays[4] + ")", bold: true, color: dev);
            }
            else
            {
                builder.AddLine("Eggs +" + Mathf.RoundToInt(species.eggGramsPerNight) + " g a night while fed, target " + Mathf.RoundToInt(species.eggLoadBodyRatio * 100f) + "% of stage weight, " + species.eggKcalPerGram + " kcal per g", bold: true, color: dev);
            }

            builder.AddLine("Surgery jars taken so far: " + AquacultureHelper.GetSurgeryJars(item) + " (caviar up to " + species.surgeryCaviarJars + ", mixed to " + (species.surgeryCaviarJars + species.surgeryMixedJars) + ", roe after)", bold: true, color: dev);
            builder.AddLine("Surgery cost: " + Mathf.RoundToInt(species.surgeryHealthCostFull * 100f) + "% health on a full load, up to +" + Mathf.RoundToInt(species.surgeryHealthCostEarly * 100f) + "% when early; eggs regrow from " + Mathf.RoundToInt(species.eggRegrowHealthRatio * 100f) + "% health; the blade gives every full jar as caviar", bold: true, color: dev);
        }
        builder.AddLine("Blade: " + AquacultureHelper.DescribeEggYield(item, species) + AquacultureHelper.DescribeYield(species, AquacultureHelper.GetMeatKcal(item), verbose: true) + ((AquacultureHelper.IsPelletTainted(item)) ? ", trash grade" : "") + AquacultureHelper.DescribeGraftYield(item, species), bold: true, color: dev);
    }

    /// <summary>
    /// The aquaculture machine whose tank holds this stock, or null when it is not in one.
    /// </summary>
    public static GameItem GetHostRAS(GameItem stock)
    {
        GameInventory inventory = stock?.parentInventory;
        if (!AquacultureHelper.IsInTank(inventory))
        {
            return null;
        }

        // The tank grid's parent item must carry RAS_TAG to count.
        GameItem ras = inventory.GetParentItem();
        if (ras == null || !ras.IsTag("RAS_TAG"))
        {
            return null;
        }

        return ras;
    }

    /// <summary>
    /// True when a living stock is outside a tank (roe excepted) or its tank machine cannot be powered.
    /// </summary>
    public static bool WillSuffocateTonight(GameItem stock)
    {
        if (AquacultureHelper.IsDead(stock))
        {
            return false;
        }

        GameItem ras = AquacultureHelper.GetHostRAS(stock);
        if (ras == null)
        {
            return !stock.IsTag("FISH_ROE_TAG");
        }

        return !MachineHelper.CanPower(ras);
    }

    /// <summary>
    /// Status tags at the top of the tooltip: death, suffocation, hunger, water problems in the host machine, and
    /// breeding and egg state.
    /// </summary>
    private static void AddStatusLine(RichTextBuilder builder, GameItem item, FishSpecies species)
    {
        bool any = false;
        LocGenderHelper.LocGender gender = GetLocGender(item);
        // Each status appends a bracketed, gender-resolved label and records that a line break is
        // needed at the end.
        void Status(string text, RenderHandler.ColorPalette color)
        {
            builder.Add("[" + LocGenderHelper.Resolve(text, gender) + "] ", color);
            any = true;
        }

        if (AquacultureHelper.IsDead(item))
        {
            Status(LocHelper.GetLocalizedMechanic("husbandry_status_dead"), RenderHandler.ColorPalette.LightRed);
        }
        if (AquacultureHelper.WillSuffocateTonight(item))
        {
            Status(LocHelper.GetLocalizedMechanic("aquaculture_status_suffocating"), RenderHandler.ColorPalette.LightRed);
        }

        if (!AquacultureHelper.IsDead(item) && !item.IsTag("FISH_ROE_TAG"))
        {
            float hunger = AquacultureHelper.GetHunger(item);
            if (item.IsTag("FISH_IS_STARVING_TAG"))
            {
                Status(LocHelper.GetLocalizedMechanic("husbandry_status_starving"), RenderHandler.ColorPalette.Orange);
            }
            else if (hunger < species.maxHunger * FEED_THRESHOLD_RATIO)
            {
                Status(LocHelper.GetLocalizedMechanic("aquaculture_status_hungry"), RenderHandler.ColorPalette.Yellow);
            }
        }

        GameItem ras = AquacultureHelper.GetHostRAS(item);
        // Water status compares the total need of all live stock in this tank with what the water
        // slot holds. It reports no tank, low water (red below half), and toxic or polluted water
        // unless the species ignores waste.
        if (ras != null && !AquacultureHelper.IsDead(item))
        {
            GameItem waterTank = MachineRAS.GetWaterSlot(ras)?.childItem;
            int needMl = AquacultureHelper.GetTotalWaterNeedMl(MachineRAS.GetTankGrid(ras));
            int availableMl = AquacultureHelper.GetWaterMl(waterTank);
            if (waterTank == null)
            {
                Status(LocHelper.GetLocalizedMechanic("aquaculture_status_no_water"), RenderHandler.ColorPalette.LightRed);
            }
            else if (needMl > 0 && availableMl < needMl)
            {
                Status(LocHelper.GetLocalizedMechanic("aquaculture_status_low_water"), availableMl < needMl * 0.5f ? RenderHandler.ColorPalette.LightRed : RenderHandler.ColorPalette.Yellow);
            }
            float wastePercent = AquacultureHelper.GetWastePercent(waterTank);
            if (!species.ignoresWaste)
            {
                if (wastePercent >= AquacultureHelper.GetWasteDeathPercent(species))
                {
                    Status(LocHelper.GetLocalizedMechanic("aquaculture_status_toxic_water"), RenderHandler.ColorPalette.LightRed);
                }
                else if (wastePercent > AquacultureHelper.GetWasteDamagePercent(species))
                {
                    Status(LocHelper.GetLocalizedMechanic("aquaculture_status_polluted_water"), RenderHandler.ColorPalette.Yellow);
                }
            }
        }

        if (item.IsTag("FISH_ROE_TAG"))
        {
            Status(LocHelper.GetLocalizedMechanic(item.IsTag("FISH_FERTILIZED_TAG") ? "aquaculture_status_fertilized" : "aquaculture_status_unfertilized"), item.IsTag("FISH_FERTILIZED_TAG") ? RenderHandler.ColorPalette.Green : RenderHandler.ColorPalette.Teal);
        }
        if (AquacultureHelper.IsFish(item) && !AquacultureHelper.IsDead(item) && AquacultureHelper.GetStage(item) >= FishStage.Adult)
        {
            Status(species.CanBreed ? LocHelper.GetLocalizedMechanic("husbandry_status_mature") : LocHelper.GetLocalizedMechanic("aquaculture_status_raise_only"), RenderHandler.ColorPalette.Cyan);
        }
        if (AquacultureHelper.IsFish(item) && AquacultureHelper.IsGravid(item))
        {
            Status(LocHelper.GetLocalizedMechanic("aquaculture_status_gravid"), RenderHandler.ColorPalette.Green);
        }
        if (AquacultureHelper.IsFish(item) && !AquacultureHelper.IsDead(item) && species.LaysEggs && AquacultureHelper.GetStage(item) >= FishStage.Adult && !AquacultureHelper.CanGrowEggs(item, species))
        {
            Status(LocHelper.GetLocalizedMechanic("aquaculture_status_recovering"), RenderHandler.ColorPalette.Orange);
        }
        // The line break is added only when at least one status was written.
        if (any)
        {
            builder.AddLine(" ", bold: true);
        }
    }

    /// <summary>
    /// Spells out the blade's meat yield by item, with underscores shown as spaces; verbose adds the kcal covered.
    /// </summary>
    private static string DescribeYield(FishSpecies species, int kcal, bool verbose)
    {
        // Identical item ids are merged with a count, so two "a_b" pieces and one "c" read "2x a b
        // + c". Verbose mode adds the kcal covered by pieces and scrap against the input.
        List<string> pieces = AquacultureItems.BreakDownMeat(species, kcal);
        int leftover = AquacultureItems.GetLeftoverScrapKcal(species, kcal);
        if (pieces.Count == 0 && leftover == 0)
        {
            return verbose ? "nothing yet (" + kcal + " kcal, a fish scrap needs " + 25 + ")" : "nothing yet";
        }
        List<string> parts = (from g in pieces
                              group g by g into _
                              select ((_.Count() > 1) ? (_.Count() + "x ") : "") + _.Key.Replace('_', ' ')).ToList();
        if (leftover > 0)
        {
            parts.Add("fish scrap (" + leftover + " kcal)");
        }

        string list = string.Join(" + ", parts);
        if (!verbose)
        {
            return list;
        }
        return list + " (" + (pieces.Sum(AquacultureItems.GetMeatKcal) + leftover) + " of " + kcal + " kcal)";
    }

    /// <summary>
    /// Grammatical gender for localized lines: neutral without a sex tag, otherwise female or male.
    /// </summary>
    private static LocGenderHelper.LocGender GetLocGender(GameItem item)
    {
        if (!item.IsTag("FISH_SEX_TAG"))
        {
            return LocGenderHelper.LocGender.Neutral;
        }
        return (item.GetTagReadonly("FISH_SEX_TAG").GetString() == "FEMALE") ? LocGenderHelper.LocGender.Female : LocGenderHelper.LocGender.Male;
    }

    /// <summary>
    /// Sex icon, stage name and species name, resolved for grammatical gender.
    /// </summary>
    private static void AddHeaderLine(RichTextBuilder builder, GameItem item, FishSpecies species)
    {
        string sexIcon = HusbandryHelper.GetSexeDisplay(item.GetTagReadonly("FISH_SEX_TAG").GetString());
        string line = LocHelper.GetLocalizedMechanic("husbandry_tooltip_header", sexIcon, FishSpecies.GetStageDisplay(AquacultureHelper.GetStage(item)), species.GetDisplayName());
        builder.AddLine(LocGenderHelper.Resolve(line, AquacultureHelper.GetLocGender(item)), bold: true, color: RenderHandler.ColorPalette.Cyan);
    }

    /// <summary>
    /// Suffix for the blade line; empty when there are no grafts.
    /// </summary>
    private static string DescribeGraftYield(GameItem item, FishSpecies species)
    {
        int grafts = AquacultureHelper.GetSkinGraftCount(species, AquacultureHelper.GetWeightGrams(item));
        return (grafts <= 0) ? "" : " + " + grafts + "x skin graft";
    }

    /// <summary>
    /// Prefix for the blade line, counting every full jar as caviar, as a kill would.
    /// </summary>
    private static string DescribeEggYield(GameItem item, FishSpecies species)
    {
        int jars = AquacultureHelper.GetEggJars(item);
        return (!species.LaysEggs || jars <= 0) ? "" : jars + "x caviar + ";
    }

    /// <summary>
    /// Feed eaten so far and the meat it is worth, plus the pellet share when there is one.
    /// </summary>
    private static void AddConversionLine(RichTextBuilder builder, GameItem item, FishSpecies species, RenderHandler.ColorPalette color)
    {
        builder.AddLine("Fed " + Mathf.RoundToInt(AquacultureHelper.GetKcalEaten(item)) + " kcal so far, worth " + AquacultureHelper.GetMeatKcal(item) + " kcal of meat (" + Mathf.RoundToInt(species.conversionEfficiency * 100f) + "%)", bold: true, color: color);
        float pellet = AquacultureHelper.GetPelletShare(item);
        if (pellet > 0f)
        {
            builder.AddLine(Mathf.RoundToInt(pellet * 100f) + "% of it from gutterflow pellets, trash grade above " + Mathf.RoundToInt(25f) + "%", bold: true, color: color);
        }
    }

    /// <summary>
    /// Pellet share line for the casual tooltip, light red once the meat counts as trash grade.
    /// </summary>
    private static void AddPelletLine(RichTextBuilder builder, GameItem item)
    {
        // Shown only when some pellet kcal was eaten.
        float pellet = AquacultureHelper.GetPelletShare(item);
        if (!(pellet <= 0f))
        {
            bool tainted = AquacultureHelper.IsPelletTainted(item);
            string key = (tainted ? "aquaculture_pellet_share_trash" : "aquaculture_pellet_share");
            builder.AddLine(LocHelper.GetLocalizedMechanic(key, Mathf.RoundToInt(pellet * 100f)), bold: true, color: tainted ? RenderHandler.ColorPalette.LightRed : RenderHandler.ColorPalette.Yellow);
        }
    }

    /// <summary>
    /// Growth rate line, shown when the last night's diet moved it away from the normal pace.
    /// </summary>
    private static void AddGrowthSpeedLine(RichTextBuilder builder, GameItem item)
    {
        float speed = AquacultureHelper.GetGrowthSpeed(item);
        // Within 0.001 of 1 counts as normal and shows nothing; slower speeds are yellow and
        // faster speeds green.
        if (Mathf.Abs(speed - 1f) < 0.001f)
        {
            return;
        }

        RenderHandler.ColorPalette color = ((speed < 1f) ? RenderHandler.ColorPalette.Yellow : RenderHandler.ColorPalette.Green);
        builder.AddLine(LocHelper.GetLocalizedMechanic("aquaculture_growth_speed", Mathf.RoundToInt(speed * 100f)), bold: true, color: color);
    }

    private static void AddHealthLine(RichTextBuilder builder, GameItem item, FishSpecies species)
    {
        float health = AquacultureHelper.GetHealth(item);
        float max = species.maxHealth;
        // Red below 25% of max health, yellow below 60%, green otherwise; a zero max shows an
        // empty bar.
        RenderHandler.ColorPalette color = ((health < max * 0.25f) ? RenderHandler.ColorPalette.LightRed : ((health < max * 0.6f) ? RenderHandler.ColorPalette.Yellow : RenderHandler.ColorPalette.Green));
        builder.Add(LocHelper.GetLocalizedMechanic("husbandry_tooltip_health"), RenderHandler.ColorPalette.LightCyan);
        builder.AddProgressBar((max > 0f) ? (health / max) : 0f, 10, color, RenderHandler.ColorPalette.VeryDarkCyan, null, " ", addFullLength: true, bold: false);
        builder.AddLine("(" + Mathf.RoundToInt(health) + "/" + Mathf.RoundToInt(max) + ")", bold: true, color: color);
    }

    private static void AddHungerLine(RichTextBuilder builder, GameItem item, FishSpecies species)
    {
        float hunger = AquacultureHelper.GetHunger(item);
        float max = species.maxHunger;
        builder.Add(LocHelper.GetLocalizedMechanic("husbandry_tooltip_hunger"), RenderHandler.ColorPalette.LightCyan);
        // A zero max shows an empty bar rather than dividing by zero.
        builder.AddProgressBar((max > 0f) ? (hunger / max) : 0f, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan, null, " ", addFullLength: true, bold: false);
        builder.AddLine("(" + Mathf.RoundToInt(hunger) + "/" + Mathf.RoundToInt(max) + ")", bold: true, color: RenderHandler.ColorPalette.LightCyan);
    }

    /// <summary>
    /// Kcal the stock would drain on its next fed night: upkeep at the next age plus that day's growth; a fry clutch
    /// pays only for its growth.
    /// </summary>
    public static float GetExpectedDrainTonight(GameItem item, FishSpecies species)
    {
        // Uses age + 1 because TickTank ages a stock before charging its hunger. It assumes the
        // stock will age and leaves out egg growth. Roe get no gain and so show only the 5 kcal
        // floor.
        int age = item.GetTagReadonly("FISH_AGE_TAG").GetInt();
        float gainedGrams = 0f;
        if (item.IsTag("FISH_FRY_TAG"))
        {
            gainedGrams = AquacultureHelper.GetFryGainPerNight(species, Mathf.Max(1, item.GetTagReadonly("FISH_GROUP_COUNT_TAG").GetInt()));
        }
        else if (AquacultureHelper.IsFish(item))
        {
            gainedGrams = AquacultureHelper.GetWeightAtAge(species, age + 1) - AquacultureHelper.GetWeightAtAge(species, age);
        }
        return Mathf.Max(5f, AquacultureHelper.GetStockDrain(item, species, age + 1, gainedGrams));
    }
}
