/*
 * Simulates and displays farm animals whose whole state lives in string-keyed tags on game items.
 * InitAnimalItem writes those tags and hooks OnAnimalItemDayEnd, which runs once per cycle and
 * calls the per-day steps in a fixed order: aging, hunger, movement, feeding, starvation, hygiene,
 * disease, regeneration, health, overcrowding, fertility, growth, mating and pregnancy. The tick
 * stops early after any step that can set the dead tag. Other helpers build tooltip text, set up
 * surgery and blade tools, cut carcasses into meat items, and manage the vacuum robot incinerator
 * upgrade. Randomness comes from RNG.Roll percentage checks and Fisher-Yates shuffles driven by
 * UnityEngine.Random.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Components;
using TMPro;

/// <summary>
/// Every member is static or const, so the class holds no per-instance state; everything about an
/// animal is read from and written to its GameItem tags.
/// </summary>
public class HusbandryHelper
{
    /// <summary>
    /// Each constant is a tag key whose string value equals its own name. Changing a value would
    /// stop the code from finding tags that were written under the old key.
    /// </summary>
    public const string ANIMAL_ITEM_TAG = "ANIMAL_ITEM_TAG";
    public const string ANIMAL_SEXE_TAG = "ANIMAL_SEXE_TAG";
    /// <summary>
    /// MALE and FEMALE are not tags. They are the string values stored under ANIMAL_SEXE_TAG and
    /// compared with == or Equals.
    /// </summary>
    public const string MALE = "MALE";
    public const string FEMALE = "FEMALE";
    public const string ANIMAL_AGE_TAG = "ANIMAL_AGE_TAG";
    public const string ANIMAL_WEIGHT_TAG = "ANIMAL_WEIGHT_TAG";
    public const string ANIMAL_HUNGER_TAG = "ANIMAL_HUNGER_TAG";
    public const string ANIMAL_MAX_HUNGER_TAG = "ANIMAL_MAX_HUNGER_TAG";
    public const string ANIMAL_GROWTH_RATE_TAG = "ANIMAL_GROWTH_RATE_TAG";
    public const string ANIMAL_HUNGER_RATE_TAG = "ANIMAL_HUNGER_RATE_TAG";
    public const string ANIMAL_HEALTH_TAG = "ANIMAL_HEALTH_TAG";
    public const string ANIMAL_MAX_HEALTH_TAG = "ANIMAL_MAX_HEALTH_TAG";
    public const string ANIMAL_LONGEVITY_TAG = "ANIMAL_LONGEVITY_TAG";
    public const string ANIMAL_LITTER_SIZE_TAG = "ANIMAL_LITTER_SIZE_TAG";
    public const string ANIMAL_LITTER_SIZE_VARIANCE_TAG = "ANIMAL_LITTER_SIZE_VARIANCE_TAG";
    public const string ANIMAL_FERTILITY_TAG = "ANIMAL_FERTILITY_TAG";
    public const string ANIMAL_CURRENT_FERTILITY_TAG = "ANIMAL_CURRENT_FERTILITY_TAG";
    public const string ANIMAL_GESTATION_PERIOD_TAG = "ANIMAL_GESTATION_PERIOD_TAG";
    public const string ANIMAL_PREGNANT_TAG = "ANIMAL_PREGNANT_TAG";
    public const string ANIMAL_PREGNANT_PROGRESS_TAG = "ANIMAL_PREGNANT_PROGRESS_TAG";
    public const string ANIMAL_IS_DEAD_TAG = "ANIMAL_IS_DEAD_TAG";
    public const string ANIMAL_MAX_MATING_COUNT_TAG = "ANIMAL_MAX_MATING_COUNT_TAG";
    public const string ANIMAL_CURRENT_MATING_COUNT_TAG = "ANIMAL_CURRENT_MATING_COUNT_TAG";
    public const string ANIMAL_IS_STARVING_TAG = "ANIMAL_IS_STARVING_TAG";
    public const string ANIMAL_MISCARRIED_TAG = "ANIMAL_MISCARRIED_TAG";
    public const string ANIMAL_NEUTERED_TAG = "ANIMAL_NEUTERED_TAG";
    public const string ANIMAL_DISEASED_TAG = "ANIMAL_DISEASED_TAG";
    public const string ANIMAL_PRION_TAG = "ANIMAL_PRION_TAG";
    public const string BLADE_ITEM_TAG = "BLADE_ITEM_TAG";
    public const string BUTCHER_TALLY_TAG = "BUTCHER_TALLY_TAG";
    public const string ANIMAL_SPECIES_TAG = "ANIMAL_SPECIES_TAG";
    /// <summary>
    /// A species ID stored under ANIMAL_SPECIES_TAG. CreateButcherCuts only produces meat for this
    /// species.
    /// </summary>
    public const string ANIMAL_RAT = "ANIMAL_RAT";
    public const string MEAT_TYPE_TAG = "MEAT_TYPE_TAG";
    public const string VACUUM_INCINERATOR_UPGRADED_TAG = "VACUUM_INCINERATOR_UPGRADED_TAG";
    public const string VACUUM_INCINERATOR_ON_TAG = "VACUUM_INCINERATOR_ON_TAG";
    public const string ANIMAL_FECES_TAG = "ANIMAL_FECES_TAG";
    public const string ANIMAL_IMMUNITY_TAG = "ANIMAL_IMMUNITY_TAG";
    public const string ANIMAL_OVERCROWDING_TAG = "ANIMAL_OVERCROWDING_TAG";
    public const string ANIMAL_SCRACH_MARK_TAG = "ANIMAL_SCRACH_MARK_TAG";

    /// <summary>
    /// Tells which direction counts as an improvement for a stat. Tooltips use it to colour values
    /// green or red. Hunger rate is the one inverted stat, because a faster drain is worse. Tags
    /// missing from this table are treated differently by the two readers: GetStatCompareColor
    /// counts them as higher-is-better, while AddStatLine colours them purple.
    /// </summary>
    public static readonly Dictionary<string, bool> StatHigherIsBetter = new Dictionary<string, bool>
    {
        { ANIMAL_GROWTH_RATE_TAG, true },
        { ANIMAL_HUNGER_RATE_TAG, false },
        { ANIMAL_FERTILITY_TAG, true },
        { ANIMAL_LITTER_SIZE_TAG, true },
        { ANIMAL_IMMUNITY_TAG, true },
        { ANIMAL_MAX_HEALTH_TAG, true },
        { ANIMAL_HEALTH_TAG, true },
        { ANIMAL_LONGEVITY_TAG, true },
    };

    /// <summary>
    /// True only for items whose identifier is exactly "vacuum_robot" and that do not yet have the
    /// upgraded tag. Because of this, a robot can be upgraded once.
    /// </summary>
    public static bool CanUpgradeVacuumRobot(GameItem item)
    {
        if (!item.identifier.Equals("vacuum_robot"))
        {
            return false;
        }

        return !item.IsTag(VACUUM_INCINERATOR_UPGRADED_TAG);
    }

    /// <summary>
    /// Turns the incinerator on as part of the upgrade. Both tags are set before the upgrade item
    /// is consumed, and the robot's unitValue absorbs the upgrade item's value. Calls on any other
    /// item, or on an already-upgraded robot, return before anything changes.
    /// </summary>
    public static void UpgradeVacuumRobot(GameItem robot, GameItem upgradeItem)
    {
        if (!robot.identifier.Equals("vacuum_robot"))
        {
            return;
        }

        if (!CanUpgradeVacuumRobot(robot))
        {
            return;
        }

        robot.EnableTag(VACUUM_INCINERATOR_UPGRADED_TAG);
        robot.EnableTag(VACUUM_INCINERATOR_ON_TAG);
        robot.unitValue += upgradeItem.unitValue;
        StartingPerkContent.ConsumeUpgradeMaterial(upgradeItem);
        EmporiumAudioPlayer.Instance.ratchet.Play();
    }

    public static bool IsIncineratorOn(GameItem item)
    {
        return item.IsTag(VACUUM_INCINERATOR_ON_TAG);
    }

    /// <summary>
    /// Adds exactly one of three mutually exclusive hints. An upgradeable robot never has the
    /// upgraded tag, so the on/off branches are reached only for robots that were already upgraded.
    /// </summary>
    public static void CreateVacuumRobotTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.identifier.Equals("vacuum_robot"))
        {
            return;
        }

        if (CanUpgradeVacuumRobot(item))
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_vacuum_upgrade_hint"), true, RenderHandler.ColorPalette.LightGreen, false);
        }
        else if (IsIncineratorOn(item))
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_vacuum_incinerator_on"), true, RenderHandler.ColorPalette.LightGreen, false);
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_vacuum_incinerator_desc"), true, RenderHandler.ColorPalette.LightCyan, false);
        }
        else
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_vacuum_incinerator_off"), true, RenderHandler.ColorPalette.LightOrange, false);
        }
    }

    /// <summary>
    /// Uses a 5% dead band around the reference value. For example, with base 1.0, a value of 1.06
    /// exceeds 1.05 and is Green for growth rate but LightRed for hunger rate. A value of 0.97
    /// falls inside 0.95 to 1.05 and is LightCyan. When the tag is not in the table, TryGetValue
    /// fails, the negation yields true, and the stat counts as higher-is-better.
    /// </summary>
    private static RenderHandler.ColorPalette GetStatCompareColor(string tagID, float value, float baseValue)
    {
        bool higherIsBetter = !StatHigherIsBetter.TryGetValue(tagID, out bool isHigher) || isHigher;
        if (value > baseValue * 1.05f) return higherIsBetter ? RenderHandler.ColorPalette.Green : RenderHandler.ColorPalette.LightRed;
        if (value < baseValue * 0.95f) return higherIsBetter ? RenderHandler.ColorPalette.LightRed : RenderHandler.ColorPalette.Green;
        return RenderHandler.ColorPalette.LightCyan;
    }

    /// <summary>
    /// The order matters. Base stats are written before ANIMAL_FERTILITY_TAG is read to seed
    /// current fertility. Health is filled only after InitGenetics, from the expressed max-health
    /// value. The dead-audio hook is registered last.
    /// </summary>
    public static void InitAnimalItem(GameItem item, AnimalSpecies species, string forcedSex = null)
    {
        item.EnableTag(ANIMAL_ITEM_TAG);

        item.ModifyTag(ANIMAL_SPECIES_TAG, state => { state.Enable().SetString(species.speciesID); },
            false);

        IngesterHelper.InitIngester(item);

        MachineAutoButcher.InitDropOnButcher(item);

        foreach (var kvp in species.baseStats)
        {
            // A negative base stat acts as a marker meaning "roll a value between 0.5 and 1.5" for
            // this animal. `value` is declared inside the loop, so each lambda captures its own
            // value rather than the last one.
            var value = kvp.Value < 0f ? (float)RNG.GetRandomDouble(0.5f, 1.5f) : kvp.Value;
            item.ModifyTag(kvp.Key, state => { state.Enable().SetFloat(value); }, false);
        }

        GeneticHelper.InitGenetics(item, species);

        // Every animal starts at the species' first weight stage, whatever its later stage table
        // says.
        item.ModifyTag(ANIMAL_WEIGHT_TAG, state => { state.Enable().SetFloat(species.weightStages[0]); },
            false);

        // RNG.Roll takes a chance in percent throughout this file, so when no sex is forced the
        // draw is an even split between MALE and FEMALE.
        var sex = forcedSex ?? (RNG.Roll(50) ? MALE : FEMALE);
        item.ModifyTag(ANIMAL_SEXE_TAG, state => { state.Enable().SetString(sex); }, false);

        // Current fertility starts as the raw stored fertility, with no penalties. UpdateFertility
        // recomputes it from the second tick onward.
        var initialFertility = item.GetTagReadonly(ANIMAL_FERTILITY_TAG).GetFloat();
        item.ModifyTag(ANIMAL_CURRENT_FERTILITY_TAG, state => { state.Enable().SetFloat(initialFertility); },
            false);

        var maxHealth = GeneticHelper.GetExpressedValue(item, ANIMAL_MAX_HEALTH_TAG);
        item.ModifyTag(ANIMAL_HEALTH_TAG, state => { state.Enable().SetFloat(maxHealth); },
            false);

        // The assignment replaces any earlier cycle-end handler. The marker argument is ignored
        // and the item's current inventory is passed through to the daily tick.
        item.onCycleEndSlotItemFunc = (curItem, curInv, marker) => { OnAnimalItemDayEnd(curItem, curInv); };

        // OnAnimalDead calls AudioHelper.InitMeaty when an animal dies. This hook repeats that
        // call for animals that already carry the dead tag when loaded.
        item.onLoaded += curItem =>
        {
            if (curItem.IsTag(ANIMAL_IS_DEAD_TAG))
            {
                AudioHelper.InitMeaty(curItem);
            }
        };
    }

    /// <summary>
    /// Returns a level from 0 to 3 based on the share of grid cells taken by animal items. Dead
    /// animals still count because they keep ANIMAL_ITEM_TAG. Non-grid inventories and empty grids
    /// report 0. Example: a 4×5 grid has 20 cells; animals filling 15 give 0.75, which is above
    /// 0.7, so the level is 2. The comparisons are strict, so exactly 0.9 is still level 2.
    /// </summary>
    public static int GetAnimalOvercrowdingLevel(GameInventory inventory)
    {
        if (inventory is not GameGridInventory gridInv)
        {
            return 0;
        }

        var totalSlots = gridInv.inventoryShape.width * gridInv.inventoryShape.height;

        if (totalSlots <= 0)
        {
            return 0;
        }

        var occupiedSlots = 0;
        foreach (var child in inventory.childItems)
        {
            if (child.IsTag(ANIMAL_ITEM_TAG))
            {
                occupiedSlots += child.GetItemSize();
            }
        }

        var usage = (float)occupiedSlots / totalSlots;
        if (usage > 0.9f) return 3;
        if (usage > 0.7f) return 2;
        if (usage > 0.55f) return 1;
        return 0;
    }

    /// <summary>
    /// Picks the first spriteByWeight entry whose key is at or below the current weight. This only
    /// selects the right stage if the entries are ordered from the heaviest threshold down. The
    /// result is prefix_suffix_sex with an optional _d. For example, prefix "p", suffix "s", male
    /// and dead gives "p_s_m_d". Any sex value other than MALE maps to "f". The method returns null
    /// when the species is unknown or the weight is below every key.
    /// </summary>
    public static string GetAnimalSprite(GameItem gameItem)
    {
        var species = GetSpecies(gameItem);

        if (species == null)
        {
            return null;
        }

        var weight = gameItem.GetTagReadonly(ANIMAL_WEIGHT_TAG).GetFloat();
        string spriteSuffix = null;

        foreach (var kvp in species.spriteByWeight)
        {
            if (weight >= kvp.Key)
            {
                spriteSuffix = kvp.Value;
                break;
            }
        }

        if (spriteSuffix == null)
        {
            return null;
        }

        var sex = gameItem.GetTagReadonly(ANIMAL_SEXE_TAG).GetString();
        // The sex code and the dead suffix are both part of the sprite name, so a change of sex or
        // death alone can trigger a new sprite in TryChangeSprite.
        var sexCode = sex == MALE ? "m" : "f";
        var deathSuffix = gameItem.IsTag(ANIMAL_IS_DEAD_TAG) ? "_d" : "";

        return species.spritePrefix + "_" + spriteSuffix + "_" + sexCode + deathSuffix;
    }

    /// <summary>
    /// Returns true when the sprite changed and the item still has a legal place. If the new shape
    /// no longer fits its current slot, every cell of a grid parent is tried in random order. If
    /// nothing fits, or the parent is not a grid, the old sprite and shape are put back and false
    /// is returned. An item with no parent inventory keeps the new sprite unconditionally.
    /// </summary>
    public static bool TryChangeSprite(GameItem gameItem)
    {
        var newSprite = GetAnimalSprite(gameItem);

        if (newSprite == null || newSprite == gameItem.spritePath)
        {
            return false;
        }

        var previousSprite = gameItem.spritePath;
        gameItem.SetSpriteAndShape(gameItem.spriteAtlasPath, newSprite);

        if (gameItem.parentInventory == null)
        {
            return true;
        }

        if (gameItem.parentInventory.CheckInventorySlotStillValid(gameItem, gameItem.modifiedShape,
                gameItem.modifiedState))
        {
            return true;
        }

        if (gameItem.parentInventory is GameGridInventory gridInv)
        {
            var shape = gameItem.modifiedShape;

            // Listing every cell and then shuffling with Fisher-Yates gives each position an equal
            // chance of being tried first, so the item does not always settle in the top-left
            // corner.
            var slots = new List<(int x, int y)>();
            for (var y = 0; y < gridInv.inventoryShape.height; y++)
                for (var x = 0; x < gridInv.inventoryShape.width; x++)
                    slots.Add((x, y));

            for (var i = slots.Count - 1; i > 0; i--)
            {
                var j = UnityEngine.Random.Range(0, i + 1);
                (slots[i], slots[j]) = (slots[j], slots[i]);
            }

            foreach (var (x, y) in slots)
            {
                var newShape = new GridShapeBuilder(shape).SetPosition(x, y).Build();

                // TryInventorySlot only tests the placement. A positive numTransfer means the
                // shape fits at this position, and TryAcceptOnce then commits the move.
                var result = gridInv.TryInventorySlot(gameItem, newShape, null);

                if (result.numTransfer > 0)
                {
                    result.TryAcceptOnce();
                    return true;
                }
            }
        }

        // Restoring the previous sprite and shape keeps the item consistent with the slot it still
        // occupies.
        gameItem.SetSpriteAndShape(gameItem.spriteAtlasPath, previousSprite);
        return false;
    }

    public static void InitRatItem(GameItem item, string forcedSex = null)
    {
        InitAnimalItem(item, AnimalSpecies.Rat, forcedSex);
    }

    /// <summary>
    /// The order of this tick matters. Age increments before CheckOldAge reads it. Hunger decays
    /// before feeding, and starvation is judged after feeding, so an animal that just ate is not
    /// marked. Regeneration and disease damage are applied before HandleHealth checks for death.
    /// Each dead-tag check follows a step that can kill this animal. HandleOvercrowding only kills
    /// a different animal, so no check follows it.
    /// </summary>
    public static void OnAnimalItemDayEnd(GameItem item, GameInventory inventory)
    {
        // unitValue is zeroed every cycle, before the death check, so dead animals are also
        // cleared.
        item.unitValue = 0;

        if (item.IsTag(ANIMAL_IS_DEAD_TAG))
        {
            return;
        }

        item.ModifyTag(ANIMAL_AGE_TAG, state => { state.Enable().SetInt(state.GetInt() + 1); },
            false);

        CheckOldAge(item);

        if (item.IsTag(ANIMAL_IS_DEAD_TAG))
        {
            return;
        }

        HandleHunger(item);

        MoveAround(item, inventory);

        TryFeed(item, inventory);

        HandleStarvation(item);

        if (item.IsTag(ANIMAL_IS_DEAD_TAG))
        {
            return;
        }

        CheckHygiene(item, inventory);

        CheckImmunityDisease(item);

        HandleRegen(item);

        HandleDisease(item);

        HandleHealth(item);

        if (item.IsTag(ANIMAL_IS_DEAD_TAG))
        {
            return;
        }

        HandleOvercrowding(item, inventory);

        UpdateFertility(item, inventory);

        GrowAnimal(item);

        // Each animal resets its own mating count in its own tick, but partners increment it
        // during their ticks. The count an animal sees therefore depends on whether its partners
        // ran before or after it in the same cycle.
        item.ModifyTag(ANIMAL_CURRENT_MATING_COUNT_TAG, state => { state.Enable().SetInt(0); },
            false);

        CheckMate(item, inventory);

        HandlePregnancyProgress(item, inventory);

        IngesterHelper.TickIngester(item);
    }

    /// <summary>
    /// Overcrowding level 1 carries no risk. Level 2 gives a 5% chance and level 3 a 15% chance per
    /// animal per day of attacking a cage-mate. The victim is the lightest living animal of any
    /// species that is strictly lighter than the attacker. Example: with the attacker at 300 and
    /// others at 120 and 80, the 80 one dies. If none is lighter, nothing happens. The victim stays
    /// in the inventory as a dead, scratch-marked carcass.
    /// </summary>
    public static void HandleOvercrowding(GameItem item, GameInventory inventory)
    {
        var level = GetAnimalOvercrowdingLevel(inventory);
        var killChance = 0;
        if (level == 2)
        {
            killChance = 5;
        }
        else if (level >= 3)
        {
            killChance = 15;
        }

        if (killChance <= 0 || !RNG.Roll(killChance))
        {
            return;
        }

        var ownWeight = item.GetTagReadonly(ANIMAL_WEIGHT_TAG).GetFloat();

        GameItem victim = null;
        var victimWeight = float.MaxValue;

        foreach (var child in inventory.childItems)
        {
            if (child == item || !child.IsTag(ANIMAL_ITEM_TAG) || child.IsTag(ANIMAL_IS_DEAD_TAG))
            {
                continue;
            }

            var weight = child.GetTagReadonly(ANIMAL_WEIGHT_TAG).GetFloat();
            if (weight < ownWeight && weight < victimWeight)
            {
                victim = child;
                victimWeight = weight;
            }
        }

        if (victim == null)
        {
            return;
        }

        victim.EnableTag(ANIMAL_SCRACH_MARK_TAG);
        OnAnimalDead(victim, playSound: true);
    }

    /// <summary>
    /// Measures how much of the grid is taken up by feces and carcasses. An item with both tags is
    /// counted twice. Below 25% there is never disease, even under overcrowding. From 25% to 35%, a
    /// 15% roll can add 0.15; above that, a 35% roll can add 0.35. Each overcrowding level then
    /// adds 0.2. Example: usage 0.4 with a successful roll (0.35) and level 2 (+0.4) gives 0.75, so
    /// a final Roll(75) decides infection.
    /// </summary>
    public static void CheckHygiene(GameItem item, GameInventory inventory)
    {
        if (inventory is not GameGridInventory gridInv)
        {
            return;
        }

        var totalSlots = gridInv.inventoryShape.width * gridInv.inventoryShape.height;
        if (totalSlots <= 0)
        {
            return;
        }

        var occupiedSlots = 0;
        foreach (var child in inventory.childItems)
        {
            if (child.IsTag(ANIMAL_FECES_TAG))
            {
                occupiedSlots += child.GetItemSize();
            }

            if (child.IsTag(ANIMAL_IS_DEAD_TAG))
            {
                occupiedSlots += child.GetItemSize();
            }
        }

        var usage = (float)occupiedSlots / totalSlots;

        var diseaseChance = 0.0f;

        if (usage < 0.25f)
        {
            return;
        }

        if (usage < 0.35f)
        {
            if (RNG.Roll(15))
            {
                diseaseChance += 0.15f;
            }
        }
        else
        {
            if (RNG.Roll(35))
            {
                diseaseChance += 0.35f;
            }
        }

        var overcrowding = GetAnimalOvercrowdingLevel(inventory);
        if (overcrowding > 0)
        {
            diseaseChance += 0.2f * overcrowding;
        }

        var totalDiseaseChance = diseaseChance;
        // If the first roll failed and there is no overcrowding, the total stays 0 and no roll is
        // made. The largest possible total is 0.35 + 0.6 = 0.95.
        if (totalDiseaseChance > 0 && RNG.Roll((int)(totalDiseaseChance * 100f)))
        {
            item.EnableTag(ANIMAL_DISEASED_TAG);
        }
    }

    /// <summary>
    /// Scale factor for daily regeneration. It is also the cap, as a fraction of max health, on how
    /// much can be healed in one day.
    /// </summary>
    const float regenEffect = 0.3f;

    /// <summary>
    /// The daily health change is proportional to how far immunity sits from the species' regen
    /// threshold. The result is negative below the threshold, and negative values have no floor.
    /// Example: threshold 50, immunity 75, max health 100 gives (25/50)·0.3·100 = 15 health.
    /// Immunity 200 would give 90 but is capped at 30. Immunity 25 gives −15.
    /// </summary>
    public static void HandleRegen(GameItem item)
    {
        var species = GetSpecies(item);
        if (species == null)
        {
            return;
        }

        var immunity = GeneticHelper.GetCurrentStat(item, ANIMAL_IMMUNITY_TAG);
        var maxHealth = GeneticHelper.GetCurrentStat(item, ANIMAL_MAX_HEALTH_TAG);

        var regenThreshold = species.immunityRegenThreshold;
        var regenRate = (immunity - regenThreshold) / regenThreshold * regenEffect;
        regenRate = Mathf.Min(regenRate * maxHealth, maxHealth * regenEffect);
        ModifyHealth(item, regenRate);
    }

    /// <summary>
    /// The result is clamped to between 0 and the current max-health stat, so healing never
    /// overfills and damage never goes below zero. The clamp can lower health if max health has
    /// dropped.
    /// </summary>
    public static void ModifyHealth(GameItem item, float delta)
    {
        var maxHealth = GeneticHelper.GetCurrentStat(item, ANIMAL_MAX_HEALTH_TAG);
        var health = item.GetTagReadonly(ANIMAL_HEALTH_TAG).GetFloat();
        item.ModifyTag(ANIMAL_HEALTH_TAG,
            state => { state.SetFloat(Mathf.Clamp(health + delta, 0, maxHealth)); }, false);
    }

    public static void SetHealthToZero(GameItem item)
    {
        item.ModifyTag(ANIMAL_HEALTH_TAG, state => { state.SetFloat(0f); }, false);
    }

    /// <summary>
    /// Death happens at zero or below. ModifyHealth clamps at 0, so in practice this is reached at
    /// exactly zero.
    /// </summary>
    public static void HandleHealth(GameItem item)
    {
        var currentHealth = item.GetTagReadonly(ANIMAL_HEALTH_TAG).GetFloat();

        if (currentHealth <= 0)
        {
            OnAnimalDead(item);
        }
    }

    /// <summary>
    /// A diseased animal loses a quarter of its max health each day, and that loss is applied
    /// before the cure roll, so the day of recovery still costs health. The cure chance is the
    /// immunity stat truncated to a percentage; for example, 40.7 gives Roll(40). Without
    /// regeneration, four days take a healthy animal to zero.
    /// </summary>
    public static void HandleDisease(GameItem item)
    {
        if (!item.IsTag(ANIMAL_DISEASED_TAG))
        {
            return;
        }

        var maxHealth = GeneticHelper.GetCurrentStat(item, ANIMAL_MAX_HEALTH_TAG);

        ModifyHealth(item, -(maxHealth * 0.25f));

        if (RNG.Roll((int)GeneticHelper.GetCurrentStat(item, ANIMAL_IMMUNITY_TAG)))
        {
            item.DisableTag(ANIMAL_DISEASED_TAG);
        }
    }

    /// <summary>
    /// Applies a −0.2 percent bonus to growth, immunity and longevity and then sets the prion tag.
    /// CheckCannibalism skips animals that already have the tag, so on that path the penalty lands
    /// only once.
    /// </summary>
    public static void OnGetPrionDisease(GameItem item)
    {
        GeneticHelper.ModBonusPercent(item, ANIMAL_GROWTH_RATE_TAG, -0.2f);
        GeneticHelper.ModBonusPercent(item, ANIMAL_IMMUNITY_TAG, -0.2f);
        GeneticHelper.ModBonusPercent(item, ANIMAL_LONGEVITY_TAG, -0.2f);
        item.EnableTag(ANIMAL_PRION_TAG);
    }

    /// <summary>
    /// Only healthy animals below the species immunity threshold can be infected here. The chance
    /// runs from 25% at zero immunity down to 5% near the threshold. Example: threshold 60,
    /// immunity 30 gives t = 0.5, a chance of 0.15 and Roll(15). Mathf.Lerp clamps t, so negative
    /// immunity stays at 25%.
    /// </summary>
    public static void CheckImmunityDisease(GameItem item)
    {
        if (item.IsTag(ANIMAL_DISEASED_TAG))
        {
            return;
        }

        var species = GetSpecies(item);
        if (species == null)
        {
            return;
        }

        var immunity = GeneticHelper.GetCurrentStat(item, ANIMAL_IMMUNITY_TAG);
        if (immunity >= species.immunityThreshold)
        {
            return;
        }

        var infectionChance = Mathf.Lerp(0.25f, 0.05f, immunity / species.immunityThreshold);
        if (RNG.Roll((int)(infectionChance * 100f)))
        {
            item.EnableTag(ANIMAL_DISEASED_TAG);
        }
    }

    /// <summary>
    /// Requires growthStages to have at least six entries. From age growthStages[5] × longevity
    /// onward, each day carries a 75% chance of death. Example: stage 100 with longevity 1.2 puts
    /// the animal at risk from day 120.
    /// </summary>
    public static void CheckOldAge(GameItem item)
    {
        var species = GetSpecies(item);
        if (species == null)
        {
            return;
        }

        var age = item.GetTagReadonly(ANIMAL_AGE_TAG).GetInt();
        var longevityMult = GeneticHelper.GetCurrentStat(item, ANIMAL_LONGEVITY_TAG);
        if (age >= species.growthStages[5] * longevityMult && RNG.Roll(75))
        {
            OnAnimalDead(item);
        }
    }

    /// <summary>
    /// The dead tag must be set before TryChangeSprite so that GetAnimalSprite picks the "_d"
    /// variant. Pregnancy, starvation and health are cleared so a carcass shows no live status in
    /// tooltips.
    /// </summary>
    public static void OnAnimalDead(GameItem item, bool playSound = true)
    {
        if (playSound)
        {
            PlayKillSound(item);
        }

        AudioHelper.InitMeaty(item);

        item.EnableTag(ANIMAL_IS_DEAD_TAG);
        item.DisableTag(ANIMAL_PREGNANT_TAG);

        item.ModifyTag(ANIMAL_PREGNANT_PROGRESS_TAG, state => { state.SetFloat(0f); }, false);

        item.DisableTag(ANIMAL_IS_STARVING_TAG);

        SetHealthToZero(item);

        TryChangeSprite(item);
    }

    /// <summary>
    /// Does nothing when the species is unknown or has no kill sound.
    /// </summary>
    public static void PlayKillSound(GameItem item)
    {
        var species = GetSpecies(item);
        if (species?.killSoundEffect == null)
        {
            return;
        }

        AudioManager.Instance.Play2(species.killSoundEffect);
    }

    public static bool IsAnimalDead(GameItem item)
    {
        return item.IsTag(ANIMAL_IS_DEAD_TAG);
    }

    /// <summary>
    /// Hunger here is a fullness meter. Each day it drops by the genetic hunger rate and never goes
    /// below 0.
    /// </summary>
    public static void HandleHunger(GameItem item)
    {
        var species = GetSpecies(item);
        var hungerRate = GeneticHelper.GetCurrentStat(item, ANIMAL_HUNGER_RATE_TAG);
        var currentHunger = item.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat();

        var newHunger = Mathf.Max(0, currentHunger - hungerRate);
        item.ModifyTag(ANIMAL_HUNGER_TAG, state => { state.SetFloat(newHunger); },
            false);
    }

    /// <summary>
    /// Yields lazily, with the cage's slotted dispenser first and then any tagged dispensers lying
    /// loose in the same inventory.
    /// </summary>
    private static IEnumerable<GameItem> GetReachableDispensers(GameInventory inventory)
    {
        var slotted = AnimalCage.GetSlottedDispenser(inventory);
        if (slotted != null) yield return slotted;

        foreach (var child in inventory.childItems)
        {
            if (child.IsTag("FEED_DISPENSER_TAG"))
                yield return child;
        }
    }

    /// <summary>
    /// Animals at 75% of max hunger or above skip feeding. Only the first dispenser that has kcal
    /// is used. The amount drawn is the gap up to that dispenser's target ratio, rounded up and
    /// limited by what it holds. Example: max 1000, hunger 500, ratio 0.9 gives target 900 and a
    /// request of 400. With 250 available, 250 is drawn, hunger reaches 750, and the method
    /// returns. With only 100 available, hunger is 600 and the loop breaks so loose food can be
    /// tried.
    /// </summary>
    public static void TryFeed(GameItem item, GameInventory inventory)
    {
        if (item.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat() >= GetMaxHunger(item) * 0.75f)
        {
            return;
        }

        foreach (var dispenser in GetReachableDispensers(inventory))
        {
            var dispenseable = MachineFeedDispenser.GetAnimalKcal(dispenser);
            if (dispenseable <= 0) continue;

            var currHunger = item.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat();
            var dispenserTarget = GetMaxHunger(item) * MachineFeedDispenser.GetTargetRatio(dispenser);
            var request = dispenserTarget - currHunger;
            if (request <= 0f) break;

            var speciesID = item.GetTagReadonly(ANIMAL_SPECIES_TAG).GetString();
            var storedTag = MachineFeedDispenser.GetStoredTag(speciesID);
            // Stored kcal is read before drawing so a drop afterwards shows that this species' own
            // stock was eaten. That drop is what triggers the cannibalism check, guaranteed if the
            // stock is prion-tainted.
            var kcalBefore = dispenser.GetTagReadonly(storedTag).GetInt();
            var isPrion = dispenser.IsTag(MachineFeedDispenser.GetPrionStoredTag(speciesID));
            var drawn = Mathf.Min(dispenseable, Mathf.CeilToInt(request));

            MachineFeedDispenser.DrawKcal(dispenser, drawn);
            if (dispenser.GetTagReadonly(storedTag).GetInt() < kcalBefore)
                CheckCannibalism(item, speciesID, isPrion);

            item.ModifyTag(ANIMAL_HUNGER_TAG, state =>
            {
                state.SetFloat(Mathf.Min(dispenserTarget, currHunger + drawn));
            }, false);

            Debug.Log($"Animal fed {drawn} kcal from dispenser, hunger is now {item.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat()}");

            if (item.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat() >= GetMaxHunger(item) * 0.75f)
                return;

            break;
        }

        // After the dispenser step, at most one loose food item is eaten per day, skipping
        // pellets, fish feed, canned food and anything without calories. The whole item is
        // destroyed even if its calories overshoot max hunger; the excess is lost to the cap.
        foreach (var child in inventory.childItems)
        {
            if (GutterflowPelletHelper.IsPellet(child) || IndustrialFishFeedHelper.IsFeed(child) ||
                !child.IsTag("CALORIE_VALUE_TAG") || child.IsTag("CANNED_FOOD_TAG"))
            {
                continue;
            }

            var meatType = child.GetTagReadonly(MEAT_TYPE_TAG).GetString();
            var speciesID = item.GetTagReadonly(ANIMAL_SPECIES_TAG).GetString();
            // Meat cut from an animal of the same species counts as cannibalism. Meat with the
            // prion tag passes guaranteed = true, which always infects.
            if (!string.IsNullOrEmpty(meatType) && meatType.Equals(speciesID))
            {
                CheckCannibalism(item, speciesID, child.IsTag(ANIMAL_PRION_TAG));
            }

            var calories = (float)child.GetTagReadonly("CALORIE_VALUE_TAG").GetInt();
            var currentHunger = item.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat();
            child.Destroy();

            item.ModifyTag(ANIMAL_HUNGER_TAG, state =>
            {
                state.SetFloat(Mathf.Min(GetMaxHunger(item), currentHunger + calories));
            }, false);

            Debug.Log($"Animal fed with {calories} calories, hunger is now {item.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat()}");

            break;
        }
    }

    /// <summary>
    /// Does nothing for animals that already have prions or for meat of another species. Otherwise
    /// the infection chance is 100 minus rounded immunity, clamped to 0 to 100. Example: immunity
    /// 70 gives 30%, and immunity 100 or higher gives none.
    /// </summary>
    public static void CheckCannibalism(GameItem item, string speciesID, bool guaranteed = false)
    {
        if (item.IsTag(ANIMAL_PRION_TAG)) return;
        if (!item.GetTagReadonly(ANIMAL_SPECIES_TAG).GetString().Equals(speciesID)) return;

        if (guaranteed)
        {
            OnGetPrionDisease(item);
            return;
        }

        var immunity = GeneticHelper.GetCurrentStat(item, ANIMAL_IMMUNITY_TAG);
        if (RNG.Roll(Mathf.Clamp(100 - Mathf.RoundToInt(immunity), 0, 100)))
        {
            OnGetPrionDisease(item);
        }
    }

    /// <summary>
    /// Two-day grace. The first daily check at zero hunger only marks the animal as starving. A
    /// second consecutive check at zero kills it. Any positive hunger clears the mark.
    /// </summary>
    public static void HandleStarvation(GameItem item)
    {
        var hunger = item.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat();

        if (hunger <= 0)
        {
            if (item.IsTag(ANIMAL_IS_STARVING_TAG))
            {
                OnAnimalDead(item);
            }
            else
            {
                item.EnableTag(ANIMAL_IS_STARVING_TAG);
            }
        }
        else
        {
            item.DisableTag(ANIMAL_IS_STARVING_TAG);
        }
    }

    /// <summary>
    /// Computes daily weight gain as the straight-line slope of the current stage, scaled by growth
    /// rate. Example: stages at days 10 and 30 with weights 100 and 500 give 20/day. At growth 1.1
    /// that becomes 22. At hunger 100 the penalty is 0.375, giving 13.75, which rounds to 14. The
    /// 400 hunger threshold is absolute, not relative to max hunger.
    /// </summary>
    public static int GetAnimalCurrentWeightChange(GameItem item)
    {
        var species = GetSpecies(item);

        if (species == null)
        {
            return 0;
        }

        var growthStages = species.growthStages;
        var weightStages = species.weightStages;

        var age = item.GetTagReadonly(ANIMAL_AGE_TAG).GetInt();

        var stageIndex = GetStageIndex(age, growthStages);

        float weightChange;

        // Past the last stage, growth continues only while longevity is above 1 and the age is
        // below lastStage × longevity. During that extension the final segment's slope is reused.
        if (stageIndex >= growthStages.Length - 1)
        {
            var longevityMult = GeneticHelper.GetCurrentStat(item, ANIMAL_LONGEVITY_TAG);

            if (longevityMult <= 1f || age >= growthStages[growthStages.Length - 1] * longevityMult)
            {
                return 0;
            }

            stageIndex = growthStages.Length - 2;
        }

        var weightRange = weightStages[stageIndex + 1] - weightStages[stageIndex];
        var ageRange = growthStages[stageIndex + 1] - growthStages[stageIndex];
        weightChange = weightRange / (float)ageRange;

        float geneticWeightChangeModifier = GeneticHelper.GetCurrentStat(item, ANIMAL_GROWTH_RATE_TAG);
        weightChange *= geneticWeightChangeModifier;

        var currentHunger = item.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat();

        // Starving flips the change to a loss of half the normal gain's size, whatever the hunger
        // penalty would have been.
        if (item.IsTag(ANIMAL_IS_STARVING_TAG))
        {
            weightChange = -Mathf.Abs(weightChange) * 0.5f; // Reduced weight loss due to starvation
        }
        else if (currentHunger < 400)
        {
            float hungerGrowthModifier = (400 - currentHunger) / 400f * 0.5f;
            weightChange *= 1 - hungerGrowthModifier;
        }

        return Mathf.RoundToInt(weightChange);
    }

    /// <summary>
    /// Weight is floored at a quarter of the current stage's reference weight, so starvation cannot
    /// shrink an animal below that. Example: a stage weight of 400 gives a floor of 100. The sprite
    /// is refreshed after the weight is written because sprite choice depends on weight.
    /// </summary>
    public static void GrowAnimal(GameItem item)
    {
        var species = GetSpecies(item);

        if (species == null)
        {
            return;
        }

        var weightChange = GetAnimalCurrentWeightChange(item);

        var stageIndex = GetStageIndex(item.GetTagReadonly(ANIMAL_AGE_TAG).GetInt(), species.growthStages);
        var minWeight = Mathf.RoundToInt(species.weightStages[Mathf.Min(stageIndex, species.weightStages.Length - 1)] * 0.25f);

        var currentWeight = item.GetTagReadonly(ANIMAL_WEIGHT_TAG).GetFloat();
        var newWeight = Mathf.Max(minWeight, currentWeight + weightChange);
        item.ModifyTag(ANIMAL_WEIGHT_TAG, state => { state.Enable().SetFloat(newWeight); },
            false);

        TryChangeSprite(item);

        Poop(item, weightChange);
    }

    /// <summary>
    /// Spawns one dropping only on days with a gain of at least 30. Its size depends on the
    /// animal's new weight: 1000 and above is large, 600 and above is medium, anything else is
    /// small. The dropping goes into the animal's own inventory, where CheckHygiene counts it.
    /// </summary>
    public static void Poop(GameItem gameItem, int growth)
    {
        if (growth < 30)
        {
            return;
        }

        var weight = gameItem.GetTagReadonly(ANIMAL_WEIGHT_TAG).GetFloat();

        string prefab;

        if (weight >= 1000)
        {
            prefab = "feces_large";
        }
        else if (weight >= 600)
        {
            prefab = "feces_medium";
        }
        else
        {
            prefab = "feces_small";
        }

        var poop = ItemSpawner.Spawn(prefab);
        GraphUtils.TryAcceptAll(gameItem.parentInventory, poop);
    }

    /// <summary>
    /// Current fertility is the genetic stat minus penalties, each scaled by the expressed
    /// fertility. Hunger below 200 costs up to 40%, old age costs 15%, disease 75%, and
    /// overcrowding 20% per level; the result never goes below 0. Example: expressed 60, hunger 100
    /// (−12) and diseased (−45) leaves 3. The old-age test uses growthStages[4] × longevity, and is
    /// skipped for unknown species.
    /// </summary>
    public static void UpdateFertility(GameItem item, GameInventory inventory)
    {
        var genFertility = GeneticHelper.GetCurrentStat(item, ANIMAL_FERTILITY_TAG);

        var genFertilityMod = GeneticHelper.GetExpressedValue(item, ANIMAL_FERTILITY_TAG);

        float fertilityModifier = 0;

        var currentHunger = item.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat();

        if (currentHunger < 200)
        {
            fertilityModifier += genFertilityMod * (200 - currentHunger) / 200f * 0.4f;
        }

        var species = GetSpecies(item);

        var age = item.GetTagReadonly(ANIMAL_AGE_TAG).GetInt();

        var ageMod = species != null ? GeneticHelper.GetCurrentStat(item, ANIMAL_LONGEVITY_TAG) : 1f;
        if (species != null && age >= species.growthStages[4] * ageMod)
        {
            fertilityModifier += genFertilityMod * .15f;
        }

        if (item.IsTag(ANIMAL_DISEASED_TAG))
        {
            fertilityModifier += genFertilityMod * .75f;
        }

        var overcrowding = GetAnimalOvercrowdingLevel(inventory);
        if (overcrowding > 0)
        {
            fertilityModifier += genFertilityMod * 0.2f * overcrowding;
        }

        var currentFertility = Mathf.Max(0f, genFertility - fertilityModifier);
        item.ModifyTag(ANIMAL_CURRENT_FERTILITY_TAG, state => { state.Enable().SetFloat(currentFertility); },
            false);
    }

    /// <summary>
    /// Each check blocks mating. The maximum mating count is stored as a float and truncated, so
    /// 2.9 allows 2 matings.
    /// </summary>
    public static bool CanMate(GameItem item)
    {
        if (item.IsTag(ANIMAL_IS_DEAD_TAG))
        {
            return false;
        }

        if (item.IsTag(ANIMAL_IS_STARVING_TAG))
        {
            return false;
        }

        if (item.IsTag(ANIMAL_PREGNANT_TAG))
        {
            return false;
        }

        if (item.IsTag(ANIMAL_NEUTERED_TAG))
        {
            return false;
        }

        if (!IsMature(item))
        {
            return false;
        }

        if (item.GetTagReadonly(ANIMAL_CURRENT_MATING_COUNT_TAG).GetInt() >=
            (int)item.GetTagReadonly(ANIMAL_MAX_MATING_COUNT_TAG).GetFloat())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Clears the miscarried flag on any day the animal is able to mate. Candidates are living,
    /// able-to-mate animals of the same species with a different sex string, shuffled so partners
    /// vary. Each attempt counts against both animals whether or not it produces a pregnancy, and
    /// this animal stops after its own limit.
    /// </summary>
    public static void CheckMate(GameItem item, GameInventory inventory)
    {
        if (!CanMate(item))
            return;

        item.DisableTag(ANIMAL_MISCARRIED_TAG);

        var species = item.GetTagReadonly(ANIMAL_SPECIES_TAG).GetString();
        var sex = item.GetTagReadonly(ANIMAL_SEXE_TAG).GetString();
        var maxMates = (int)item.GetTagReadonly(ANIMAL_MAX_MATING_COUNT_TAG).GetFloat();
        var currentMatingCount = 0;

        var candidates = new List<GameItem>();
        foreach (var child in inventory.childItems)
        {
            if (child == item) continue;
            if (child.GetTagReadonly(ANIMAL_SPECIES_TAG).GetString() != species) continue;
            if (child.GetTagReadonly(ANIMAL_SEXE_TAG).GetString() == sex) continue;
            if (!CanMate(child)) continue;
            candidates.Add(child);
        }

        for (var i = candidates.Count - 1; i > 0; i--)
        {
            var j = UnityEngine.Random.Range(0, i + 1);
            (candidates[i], candidates[j]) = (candidates[j], candidates[i]);
        }

        foreach (var other in candidates)
        {
            if (currentMatingCount >= maxMates) break;
            if (other.IsTag(ANIMAL_PREGNANT_TAG)) continue;

            TryMate(item, other);
            currentMatingCount++;

            item.ModifyTag(ANIMAL_CURRENT_MATING_COUNT_TAG, state =>
            {
                state.SetInt(currentMatingCount);
            }, false);

            other.ModifyTag(ANIMAL_CURRENT_MATING_COUNT_TAG, state =>
            {
                state.SetInt(state.GetInt() + 1);
            }, false);
        }
    }

    /// <summary>
    /// The chance is the lower of the two current fertilities, truncated. Example: 45.8 and 70 give
    /// Roll(45). Whichever animal is not FEMALE is treated as the father.
    /// </summary>
    public static void TryMate(GameItem animal1, GameItem animal2)
    {
        if (RNG.Roll(
            (int)Mathf.Min(animal1.GetTagReadonly(ANIMAL_CURRENT_FERTILITY_TAG).GetFloat(),
                animal2.GetTagReadonly(ANIMAL_CURRENT_FERTILITY_TAG).GetFloat())))
        {
            var animal1IsFemale = animal1.GetTagReadonly(ANIMAL_SEXE_TAG).GetString().Equals(HusbandryHelper.FEMALE);
            var female = animal1IsFemale ? animal1 : animal2;
            var male = animal1IsFemale ? animal2 : animal1;
            OnPregnant(female, male);
        }
    }

    /// <summary>
    /// The pregnancy tags are set before the species lookup, so an unknown species still becomes
    /// pregnant but stores no partner genes.
    /// </summary>
    public static void OnPregnant(GameItem female, GameItem male)
    {
        female.EnableTag(ANIMAL_PREGNANT_TAG);

        female.ModifyTag(ANIMAL_PREGNANT_PROGRESS_TAG, state => { state.Enable().SetFloat(0f); },
            false);

        var species = GetSpecies(female);
        if (species == null)
        {
            return;
        }

        GeneticHelper.StorePartnerGenes(female, male, species);
    }

    /// <summary>
    /// A starving mother has a 75% chance of miscarrying each day. Otherwise progress rises by one
    /// per day and birth happens once it reaches the gestation period. Example: gestation 3 gives
    /// birth on the third tick after conception.
    /// </summary>
    public static void HandlePregnancyProgress(GameItem item, GameInventory inventory)
    {
        if (!item.IsTag(ANIMAL_PREGNANT_TAG))
        {
            return;
        }

        if (item.IsTag(ANIMAL_IS_STARVING_TAG) && RNG.Roll(75))
        {
            Miscarry(item);
            return;
        }

        var progress = item.GetTagReadonly(ANIMAL_PREGNANT_PROGRESS_TAG).GetFloat();
        var gestation = item.GetTagReadonly(ANIMAL_GESTATION_PERIOD_TAG).GetFloat();

        progress++;
        item.ModifyTag(ANIMAL_PREGNANT_PROGRESS_TAG, state => { state.SetFloat(progress); },
            false);

        if (progress >= gestation)
        {
            GiveBirth(item, inventory);
        }
    }

    /// <summary>
    /// The miscarried tag stays until the next day CheckMate finds the animal able to mate. The
    /// stored partner genes are discarded so a later pregnancy cannot inherit them.
    /// </summary>
    public static void Miscarry(GameItem item)
    {
        item.DisableTag(ANIMAL_PREGNANT_TAG);
        item.ModifyTag(ANIMAL_PREGNANT_PROGRESS_TAG, state => { state.SetFloat(0f); },
            false);
        item.EnableTag(ANIMAL_MISCARRIED_TAG);

        var species = GetSpecies(item);
        if (species != null)
        {
            GeneticHelper.ClearPartnerGenes(item, species);
        }
    }

    /// <summary>
    /// Only living animals can be operated on. Pregnant animals always qualify, even if neutered,
    /// so the operation can end a pregnancy. Non-pregnant animals qualify only if not yet neutered.
    /// </summary>
    public static bool CanOperateOnAnimal(GameItem item)
    {
        if (!item.IsTag(ANIMAL_ITEM_TAG) || IsAnimalDead(item))
        {
            return false;
        }

        return item.IsTag(ANIMAL_PREGNANT_TAG) || !item.IsTag(ANIMAL_NEUTERED_TAG);
    }

    /// <summary>
    /// A pregnant animal is only made to miscarry; it is not neutered by the same operation, and a
    /// second operation is needed for that.
    /// </summary>
    public static void OperateOnAnimal(GameItem item)
    {
        if (!CanOperateOnAnimal(item))
        {
            return;
        }

        if (item.IsTag(ANIMAL_PREGNANT_TAG))
        {
            Miscarry(item);
        }
        else
        {
            item.EnableTag(ANIMAL_NEUTERED_TAG);
        }

        var species = GetSpecies(item);
        if (species?.killSoundEffect != null)
        {
            AudioManager.Instance.Play2(species.killSoundEffect);
        }
    }

    /// <summary>
    /// The select functions are replaced outright, while the target handlers are appended with +=.
    /// Calling this twice on one tool would register the target handlers twice.
    /// </summary>
    public static void InitAnimalSurgeryTool(GameItem tool)
    {
        tool.maySelectSlotItemFunc = (_, _, _) => true;
        tool.canSelectSlotItemFunc = (_, _, _) => true;

        tool.mayThisTargetItemFunc += (s, t) => GeneralHelper.IsItemOwned(s, t) && t.IsTag(ANIMAL_ITEM_TAG) && !IsAnimalDead(t);
        tool.canThisTargetItemFunc += (s, t) => GeneralHelper.IsItemOwned(s, t) && CanOperateOnAnimal(t);
        tool.onThisTargetItemFunc += (s, t) =>
        {
            if (t.IsTag(ANIMAL_ITEM_TAG))
            {
                OperateOnAnimal(t);
            }
        };
    }

    /// <summary>
    /// Litter size is the floor of the genetic value, plus one with a chance equal to the
    /// fractional part, plus a uniform offset from −variance to +variance (Random.Range's int max
    /// is exclusive, hence +1), with a minimum of 1. Example: 4.3 with variance 1 gives 4, or 5
    /// with a 30% chance, then 3 to 6 babies. Pregnancy is cleared only after every baby is added.
    /// </summary>
    public static void GiveBirth(GameItem mother, GameInventory inventory)
    {
        var genLitterSize = GeneticHelper.GetCurrentStat(mother, ANIMAL_LITTER_SIZE_TAG);

        var variance = (int)mother.GetTagReadonly(ANIMAL_LITTER_SIZE_VARIANCE_TAG).GetFloat();

        var baseSize = Mathf.FloorToInt(genLitterSize);
        var fractional = Mathf.RoundToInt((genLitterSize - baseSize) * 100f);
        if (fractional > 0 && RNG.Roll(fractional))
        {
            baseSize++;
        }

        var numBabies = Mathf.Max(1, baseSize + UnityEngine.Random.Range(-variance, variance + 1));

        var species = GetSpecies(mother);

        for (var i = 0; i < numBabies; i++)
        {
            var child = ItemSpawner.Spawn(mother.identifier);

            if (species != null)
            {
                GeneticHelper.ApplyInheritedGenetics(child, mother, species);
            }

            TryChangeSprite(child);

            // Newborns start at a quarter of their max hunger, which is below the 75% level where
            // TryFeed stops, so they eat on their first tick.
            child.ModifyTag(ANIMAL_HUNGER_TAG, state => { state.SetFloat(GetMaxHunger(child) * 0.25f); },
                false);

            GraphUtils.EmporiumTryAdd(inventory, child);
        }

        mother.DisableTag(ANIMAL_PREGNANT_TAG);
        mother.ModifyTag(ANIMAL_PREGNANT_PROGRESS_TAG, state => { state.SetFloat(0f); },
            false);

        if (species != null)
        {
            GeneticHelper.ClearPartnerGenes(mother, species);
        }
    }

    /// <summary>
    /// Returns null for any species ID missing from AnimalSpecies.All. Every caller checks for this
    /// before using stage tables.
    /// </summary>
    public static AnimalSpecies GetSpecies(GameItem item)
    {
        var speciesID = item.GetTagReadonly(ANIMAL_SPECIES_TAG).GetString();
        AnimalSpecies.All.TryGetValue(speciesID, out var species);
        return species;
    }

    /// <summary>
    /// A stored max hunger of zero or less falls back to 1000.
    /// </summary>
    public static float GetMaxHunger(GameItem item)
    {
        var stored = item.GetTagReadonly(ANIMAL_MAX_HUNGER_TAG).GetFloat();
        return stored > 0f ? stored : 1000f;
    }

    /// <summary>
    /// Returns the highest index whose threshold the age has reached. Example: with stages {0, 5,
    /// 10, 20}, age 12 gives 2, age 25 gives 3, and age 3 gives 0. An age below the first entry
    /// also gives 0.
    /// </summary>
    public static int GetStageIndex(int age, int[] stages)
    {
        var result = 0;
        for (var i = stages.Length - 1; i >= 0; i--)
        {
            if (age >= stages[i])
            {
                result = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Maturity starts at the third growth stage, which is also the "adolescent" label.
    /// </summary>
    public static bool IsMature(GameItem item)
    {
        var species = GetSpecies(item);
        if (species == null)
        {
            return false;
        }

        return item.GetTagReadonly(ANIMAL_AGE_TAG).GetInt() >= species.growthStages[2];
    }

    /// <summary>
    /// Labels use raw age against stages 1 to 4. Unlike the fertility and old-age checks, the
    /// longevity multiplier is not applied, so an animal can show as elder before its old-age
    /// fertility penalty starts.
    /// </summary>
    public static string GetAnimalGrowthStageDisplay(GameItem item)
    {
        var species = GetSpecies(item);
        if (species == null)
        {
            return LocHelper.GetLocalizedMechanic("husbandry_stage_unknown");
        }

        var age = item.GetTagReadonly(ANIMAL_AGE_TAG).GetInt();
        var stages = species.growthStages;

        if (age >= stages[4])
        {
            return LocHelper.GetLocalizedMechanic("husbandry_stage_elder");
        }

        if (age >= stages[3])
        {
            return LocHelper.GetLocalizedMechanic("husbandry_stage_adult");
        }

        if (age >= stages[2])
        {
            return LocHelper.GetLocalizedMechanic("husbandry_stage_adolescent");
        }

        if (age >= stages[1])
        {
            return LocHelper.GetLocalizedMechanic("husbandry_stage_juvenile");
        }

        return LocHelper.GetLocalizedMechanic("husbandry_stage_infant");
    }

    /// <summary>
    /// Any value other than MALE is displayed as female.
    /// </summary>
    public static string GetSexeDisplay(string sexe)
    {
        return sexe.Equals(MALE)
            ? LocHelper.GetLocalizedMechanic("husbandry_sex_male")
            : LocHelper.GetLocalizedMechanic("husbandry_sex_female");
    }

    /// <summary>
    /// Uses the same shuffled full-grid search as TryChangeSprite but keeps the current shape. It
    /// returns false silently for non-grid parents and logs a warning only when no cell fits.
    /// </summary>
    public static bool TryMoveToRandomSpotInGrid(GameItem item)
    {
        if (item.parentInventory is not GameGridInventory parentInventory)
        {
            return false;
        }

        var currentShape = item.modifiedShape;

        var slots = new List<(int x, int y)>();
        for (var y = 0; y < parentInventory.inventoryShape.height; y++)
            for (var x = 0; x < parentInventory.inventoryShape.width; x++)
                slots.Add((x, y));

        for (var i = slots.Count - 1; i > 0; i--)
        {
            var j = UnityEngine.Random.Range(0, i + 1);
            (slots[i], slots[j]) = (slots[j], slots[i]);
        }

        foreach (var (x, y) in slots)
        {
                var newShape = new GridShapeBuilder(currentShape).SetPosition(x, y).Build();

                var result = parentInventory.TryInventorySlot(item, newShape, null);

                if (result.numTransfer > 0)
                {
                    result.TryAcceptOnce();
                    return true;
                }
        }

        Debug.LogWarning("Failed to move animal to random spot in grid");
        return false;
    }

    /// <summary>
    /// Counts any calorie item that is not canned. This is broader than TryFeed's loose-food
    /// filter, which also skips pellets and fish feed, so an inventory can look fed here while
    /// holding nothing an animal will actually eat.
    /// </summary>
    private static bool InventoryHasFood(GameInventory inventory)
    {
        foreach (var child in inventory.childItems)
        {
            var isFood = child.IsTag("CALORIE_VALUE_TAG") && !child.IsTag("CANNED_FOOD_TAG");
            if (isFood) return true;
        }

        return false;
    }

    /// <summary>
    /// Skips the current inventory and returns the first one with food, or null if none has any.
    /// </summary>
    private static GameInventory FindOtherInventoryWithFood(GameInventory[] mainInventories, GameInventory current)
    {
        // Fisher-Yates shuffle so food is not always preferred from one inventory
        var shuffled = new List<GameInventory>();
        foreach (var inv in mainInventories) if (inv != current) shuffled.Add(inv);
        for (var i = shuffled.Count - 1; i > 0; i--)
        {
            var j = UnityEngine.Random.Range(0, i + 1);
            (shuffled[i], shuffled[j]) = (shuffled[j], shuffled[i]);
        }

        foreach (var inv in shuffled)
        {
            if (InventoryHasFood(inv)) return inv;
        }

        return null;
    }

    /// <summary>
    /// In one of the three main inventories, an animal below 300 hunger never wanders. If its
    /// inventory has no food it tries to move to another one that does. Otherwise it has a 40%
    /// chance to shift to a new cell, or failing that a 30% chance (18% overall) to move to a
    /// different main inventory. Caged animals either escape into a main inventory or shift cells.
    /// Animals in mouse traps stay put, and those anywhere else shift cells.
    /// </summary>
    public static void MoveAround(GameItem gameItem, GameInventory gameInventory)
    {
        var mainInventories = new[]
        {
            EmporiumEntry.Instance.invElement,
            EmporiumEntry.Instance.backInvinvElement,
            EmporiumEntry.Instance.showcaseElement,
        };

        var isNormalInventory = false;
        foreach (var inv in mainInventories)
        {
            if (inv == gameInventory)
            {
                isNormalInventory = true;
                break;
            }
        }

        if (isNormalInventory)
        {
            var hungerLocal = gameItem.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat();
            if (hungerLocal < 300f)
            {
                if (!InventoryHasFood(gameInventory))
                {
                    GameInventory other = FindOtherInventoryWithFood(mainInventories, gameInventory);
                    if (other != null) GraphUtils.TryAcceptAll(other, gameItem);
                }
                return;
            }

            // 40% chance to move to a different free grid slot
            if (RNG.Roll(40))
            {
                TryMoveToRandomSpotInGrid(gameItem);
                return;
            }

            // 30% chance to move to a different main inventory
            if (RNG.Roll(30))
            {
                var otherInventories = new List<GameInventory>();
                foreach (var inv in mainInventories)
                {
                    if (inv != gameInventory) otherInventories.Add(inv);
                }

                GameInventory randomInventory = otherInventories[RNG.GetRandomInt(0, otherInventories.Count - 1)];
                GraphUtils.TryAcceptAll(randomInventory, gameItem);
            }
        }
        else if (gameInventory.IsTag("CAGE_TAG"))
        {
            var cage = gameInventory.GetParentItem();
            // The escape chance comes from the cage item. A failed roll only moves the animal to a
            // new spot inside the cage.
            if (cage != null && RNG.Roll(AnimalCage.GetEscapeChance(cage)))
            {
                var choice = RNG.GetRandomInt(0, 2);
                if (choice == 0)
                {
                    GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, gameItem);
                }
                else if (choice == 1)
                {
                    GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, gameItem);
                }
                else
                {
                    GraphUtils.TryAcceptAll(EmporiumEntry.Instance.showcaseElement, gameItem);
                }
            }
            else
            {
                TryMoveToRandomSpotInGrid(gameItem);
            }
        }
        else if (!gameInventory.IsTag("MOUSE_TRAP_TAG"))
        {
            TryMoveToRandomSpotInGrid(gameItem);
        }
    }

    /// <summary>
    /// Builds the animal tooltip in a fixed layout: header, age and weight, health and hunger bars,
    /// fertility (mature animals only), genetic stat lines, pregnancy bar, bracketed status tags,
    /// the immunity and overcrowding line, and the genetics section in dev mode.
    /// </summary>
    public static void CreateItemTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.IsTag(ANIMAL_ITEM_TAG))
        {
            return;
        }

        var species = GetSpecies(item);
        var sex = item.GetTagReadonly(ANIMAL_SEXE_TAG).GetString();
        var age = item.GetTagReadonly(ANIMAL_AGE_TAG).GetInt();
        var hunger = item.GetTagReadonly(ANIMAL_HUNGER_TAG).GetFloat();
        var fertility = item.GetTagReadonly(ANIMAL_FERTILITY_TAG).GetFloat();
        var currentFertility = item.GetTagReadonly(ANIMAL_CURRENT_FERTILITY_TAG).GetFloat();
        var weight = Mathf.RoundToInt(item.GetTagReadonly(ANIMAL_WEIGHT_TAG).GetFloat());
        var health = item.GetTagReadonly(ANIMAL_HEALTH_TAG).GetFloat();
        var maxHealth = GeneticHelper.GetCurrentStat(item, ANIMAL_MAX_HEALTH_TAG);

        var speciesName = species != null ? species.GetDisplayName() : LocHelper.GetLocalizedMechanic("husbandry_stage_unknown");
        var header = LocHelper.GetLocalizedMechanic("husbandry_tooltip_header", GetSexeDisplay(sex), GetAnimalGrowthStageDisplay(item), speciesName);

        var gender = sex.Equals(MALE) ? LocGenderHelper.LocGender.Male : LocGenderHelper.LocGender.Female;

        // Resolve a status-line tag through the localization table using the animal's gender.
        string Status(string key) => LocGenderHelper.Resolve(LocHelper.GetLocalizedMechanic(key), gender);

        // Shows a stat as modified when its current value differs from the expressed value by more
        // than 0.1% of that value. Example: base 1.0 and current 0.8 prints "0.8 (1)" in LightRed
        // for growth rate. This is only called when species is non-null, which the gene-scanner
        // branch relies on when reading geneticTraitIDs.
        void AddStatLine(string labelKey, string tagID)
        {
            var baseValue = GeneticHelper.GetExpressedValue(item, tagID);
            var val = GeneticHelper.GetCurrentStat(item, tagID);
            var wasModded = Mathf.Abs(val - baseValue) > baseValue * 0.001f;

            builder.Add(LocHelper.GetLocalizedMechanic(labelKey) + ": ", RenderHandler.ColorPalette.LightCyan, "", false);

            if (wasModded)
            {
                var valColor = RenderHandler.ColorPalette.LightPurple;
                if (StatHigherIsBetter.TryGetValue(tagID, out var higherIsBetter))
                {
                    valColor = (val > baseValue == higherIsBetter)
                        ? RenderHandler.ColorPalette.Green
                        : RenderHandler.ColorPalette.LightRed;
                }
                builder.Add(Mathf.Round(val * 100f) / 100f + " (" + Mathf.Round(baseValue * 100f) / 100f + ")", valColor, "", false);
            }
            else
            {
                builder.Add((Mathf.Round(baseValue * 100f) / 100f).ToString(), RenderHandler.ColorPalette.LightCyan, "", false);
            }

            // While the gene scanner is active, both raw alleles are shown, each coloured against
            // the species base value with the same 5% band as GetStatCompareColor.
            if (PlayerStore.Instance.isGeneScannerScanning && species.geneticTraitIDs.Contains(tagID))
            {
                var allele1 = item.GetTagReadonly(tagID + "_ALLELE_A").GetFloat();
                var allele2 = item.GetTagReadonly(tagID + "_ALLELE_B").GetFloat();
                var baseRef = species.geneticBaseValues[tagID];

                var a1 = Mathf.Round(allele1 * 100f) / 100f;
                var a2 = Mathf.Round(allele2 * 100f) / 100f;
                var c1 = GetStatCompareColor(tagID, allele1, baseRef);
                var c2 = GetStatCompareColor(tagID, allele2, baseRef);

                builder.Add(" (", RenderHandler.ColorPalette.DarkCyan, "", false);
                builder.Add(a1.ToString(), c1, "", false);
                builder.Add(" / ", RenderHandler.ColorPalette.DarkCyan, "", false);
                builder.Add(a2.ToString(), c2, "", false);
                builder.Add(")", RenderHandler.ColorPalette.DarkCyan, "", false);
            }

            builder.AddLine("", true);
        }

        header = LocGenderHelper.Resolve(header, gender);
        builder.AddLine(header, true, RenderHandler.ColorPalette.Cyan, false);
        builder.AddLine(LocHelper.GetLocalizedMechanic("husbandry_tooltip_age", age, weight), true,
            RenderHandler.ColorPalette.LightCyan, false);
        builder.AddLine(" ", true);

        // Health colour thresholds: below 25% of max is LightRed, below 60% is Orange, anything
        // else is Green.
        var healthColor = health < maxHealth * 0.25f ? RenderHandler.ColorPalette.LightRed :
            health < maxHealth * 0.6f ? RenderHandler.ColorPalette.Orange : RenderHandler.ColorPalette.Green;

        builder.Add(LocHelper.GetLocalizedMechanic("husbandry_tooltip_health"), RenderHandler.ColorPalette.LightCyan, "", false);
        builder.AddProgressBar(health / maxHealth, 10, healthColor, RenderHandler.ColorPalette.VeryDarkCyan, null, " ");
        builder.AddLine("(" + Mathf.RoundToInt(health) + "/" + Mathf.RoundToInt(maxHealth) + ")", true, healthColor,
            false);

        builder.Add(LocHelper.GetLocalizedMechanic("husbandry_tooltip_hunger"), RenderHandler.ColorPalette.LightCyan, "", false);
        var maxHunger = GetMaxHunger(item);
        builder.AddProgressBar(hunger / maxHunger, 10, RenderHandler.ColorPalette.LightCyan,
            RenderHandler.ColorPalette.VeryDarkCyan, null, " ");
        builder.AddLine("(" + Mathf.RoundToInt(hunger) + "/" + Mathf.RoundToInt(maxHunger) + ")", true,
            RenderHandler.ColorPalette.LightCyan, false);

        if (IsMature(item))
        {
            // Both values are compared after rounding, so tiny penalties do not trigger the
            // "current/base" form. Example: 57.4 against 60 shows 57 and 60 in LightRed.
            if (Mathf.RoundToInt(currentFertility) != Mathf.RoundToInt(fertility))
            {
                var modColorFert = currentFertility < fertility ? RenderHandler.ColorPalette.LightRed : RenderHandler.ColorPalette.Green;
                builder.Add(LocHelper.GetLocalizedMechanic("husbandry_tooltip_fertility"), RenderHandler.ColorPalette.LightCyan, "", false);
                builder.AddLine(LocHelper.GetLocalizedMechanic("husbandry_tooltip_fertility_mod", Mathf.RoundToInt(currentFertility), Mathf.RoundToInt(fertility)), true,
                    modColorFert,
                    false);
            }
            else
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("husbandry_tooltip_fertility") + Mathf.RoundToInt(fertility) + "%", true, RenderHandler.ColorPalette.LightCyan, false);
            }
        }

        if (species != null)
        {
            AddStatLine("husbandry_stat_growth_rate", ANIMAL_GROWTH_RATE_TAG);
            AddStatLine("husbandry_stat_litter_size", ANIMAL_LITTER_SIZE_TAG);
            AddStatLine("husbandry_stat_immunity",    ANIMAL_IMMUNITY_TAG);
            AddStatLine("husbandry_stat_max_health",  ANIMAL_MAX_HEALTH_TAG);
            AddStatLine("husbandry_stat_longevity", ANIMAL_LONGEVITY_TAG);
            AddStatLine("husbandry_stat_hunger_rate", ANIMAL_HUNGER_RATE_TAG);
        }

        if (item.IsTag(ANIMAL_PREGNANT_TAG))
        {
            var progress = item.GetTagReadonly(ANIMAL_PREGNANT_PROGRESS_TAG).GetFloat();
            var gestationPeriod = item.GetTagReadonly(ANIMAL_GESTATION_PERIOD_TAG).GetFloat();

            builder.Add(LocHelper.GetLocalizedMechanic("husbandry_tooltip_pregnancy"), RenderHandler.ColorPalette.LightCyan, "", false);
            builder.AddProgressBar(progress / gestationPeriod, 10, RenderHandler.ColorPalette.LightCyan,
                RenderHandler.ColorPalette.VeryDarkCyan, null, " ");
            builder.AddLine(LocHelper.GetLocalizedMechanic("husbandry_tooltip_pregnancy_days", Mathf.RoundToInt(progress), Mathf.RoundToInt(gestationPeriod)),
                true, RenderHandler.ColorPalette.LightCyan, false);
        }

        builder.AddLine(" ", true);

        if (item.IsTag(ANIMAL_IS_DEAD_TAG))
        {
            builder.Add("[" + Status("husbandry_status_dead") + "] ", RenderHandler.ColorPalette.LightRed, "", false);
        }

        if (item.IsTag(ANIMAL_IS_STARVING_TAG))
        {
            builder.Add("[" + Status("husbandry_status_starving") + "] ", RenderHandler.ColorPalette.Orange, "", false);
        }

        if (item.IsTag(ANIMAL_PREGNANT_TAG))
        {
            builder.Add("[" + Status("husbandry_status_pregnant") + "] ", RenderHandler.ColorPalette.Green, "", false);
        }

        if (item.IsTag(ANIMAL_MISCARRIED_TAG))
        {
            builder.Add("[" + Status("husbandry_status_miscarried") + "] ", RenderHandler.ColorPalette.LightRed, "", false);
        }

        if (item.IsTag(ANIMAL_NEUTERED_TAG))
        {
            builder.Add("[" + Status("husbandry_status_neutered") + "] ", RenderHandler.ColorPalette.Cyan, "", false);
        }

        if (item.IsTag(ANIMAL_DISEASED_TAG))
        {
            builder.Add("[" + Status("husbandry_status_diseased") + "] ", RenderHandler.ColorPalette.LightRed, "", false);
        }

        if (item.IsTag(ANIMAL_PRION_TAG))
        {
            builder.Add("[" + Status("husbandry_status_prion") + "] ", RenderHandler.ColorPalette.LightRed, "", false);
        }

        if (item.IsTag(ANIMAL_SCRACH_MARK_TAG))
        {
            builder.Add("[" + Status("husbandry_status_scratch_mark") + "] ", RenderHandler.ColorPalette.LightRed, "", false);
        }

        if (IsMature(item))
        {
            builder.Add("[" + Status("husbandry_status_mature") + "] ", RenderHandler.ColorPalette.Cyan, "", false);
        }

        builder.AddLine(" ", true);

        var immunity = GeneticHelper.GetCurrentStat(item, ANIMAL_IMMUNITY_TAG);
        var hasImmunityStatus = false;
        // Immunity is labelled strong at twice the regen threshold or above. It is labelled
        // compromised below the threshold, which is where HandleRegen starts draining health. The
        // flag is also set by the overcrowding line, so a single line break follows whichever of
        // them printed.
        if (species != null)
        {
            if (immunity >= species.immunityRegenThreshold * 2f)
            {
                builder.Add(Status("husbandry_status_strong_immunity") + " ", RenderHandler.ColorPalette.Green, "", false);
                hasImmunityStatus = true;
            }
            else if (immunity < species.immunityRegenThreshold)
            {
                builder.Add(Status("husbandry_status_immunocomp") + " ", RenderHandler.ColorPalette.Orange, "",
                    false);
                hasImmunityStatus = true;
            }
        }

        var overcrowdingCheckLevel = GetAnimalOvercrowdingLevel(item.parentInventory);
        if (overcrowdingCheckLevel > 0)
        {
            builder.Add(LocGenderHelper.Resolve(LocHelper.GetLocalizedMechanic("husbandry_status_overcrowding", overcrowdingCheckLevel), gender), RenderHandler.ColorPalette.LightRed, "", false);
            hasImmunityStatus = true;
        }

        if (hasImmunityStatus)
        {
            builder.AddLine("", true);
        }

        if (PlayerStore.Instance.devMode)
        {
            CreateGeneticTooltip(builder, item, species);
        }
    }

    /// <summary>
    /// The expressed value shown here is the plain average of the two alleles. "Hidden potential"
    /// appears when the better allele exceeds that average by more than 10%. Example: alleles 1.0
    /// and 1.4 average 1.2, and 1.4 is above 1.32, so the hint is shown. Partner alleles are listed
    /// only while the animal is pregnant.
    /// </summary>
    public static void CreateGeneticTooltip(RichTextBuilder builder, GameItem item, AnimalSpecies species)
    {
        if (species == null) return;

        builder.AddLine(" ", true);
        builder.AddLine("── Genetics ──", true, RenderHandler.ColorPalette.Purple, false);

        foreach (var geneID in species.geneticTraitIDs)
        {
            var allele1 = item.GetTagReadonly(geneID + "_ALLELE_A").GetFloat();
            var allele2 = item.GetTagReadonly(geneID + "_ALLELE_B").GetFloat();
            var expressed = (allele1 + allele2) / 2f;
            var baseVer = species.geneticBaseValues[geneID];

            // Tags without a readable label fall back to showing the raw gene ID.
            var statName = geneID switch
            {
                ANIMAL_GROWTH_RATE_TAG => "Growth Rate",
                ANIMAL_FERTILITY_TAG => "Fertility",
                ANIMAL_LITTER_SIZE_TAG => "Litter Size",
                ANIMAL_IMMUNITY_TAG => "Immunity",
                _ => geneID
            };

            var expColor = GetStatCompareColor(geneID, expressed, baseVer);

            var a1 = Mathf.Round(allele1 * 100f) / 100f;
            var a2 = Mathf.Round(allele2 * 100f) / 100f;
            var exp = Mathf.Round(expressed * 100f) / 100f;
            var bas = Mathf.Round(baseVer * 100f) / 100f;

            builder.Add(statName + ": ", RenderHandler.ColorPalette.LightCyan, "", false);
            builder.AddLine(exp.ToString() + " (base " + bas.ToString() + ")", true, expColor, false);

            builder.Add("  Alleles: ", RenderHandler.ColorPalette.DarkCyan, "", false);
            var c1 = GetStatCompareColor(geneID, allele1, baseVer);
            var c2 = GetStatCompareColor(geneID, allele2, baseVer);
            builder.Add("[" + a1 + "]", c1, "", false);
            builder.AddLine(" [" + a2 + "]", true, c2, false);

            if (Mathf.Max(allele1, allele2) > expressed * 1.1f)
            {
                builder.AddLine("  ^ Hidden potential", true, RenderHandler.ColorPalette.Purple, false);
            }
        }

        if (item.IsTag(ANIMAL_PREGNANT_TAG))
        {
            builder.AddLine(" ", true);
            builder.AddLine("── Partner Genes ──", true, RenderHandler.ColorPalette.Purple, false);

            foreach (var geneID in species.geneticTraitIDs)
            {
                var pA1 = item.GetTagReadonly(geneID + "_PARTNER_ALLELE_A").GetFloat();
                var pA2 = item.GetTagReadonly(geneID + "_PARTNER_ALLELE_B").GetFloat();
                var baseVer = species.geneticBaseValues[geneID];

                var statName = geneID switch
                {
                    ANIMAL_GROWTH_RATE_TAG => "Growth Rate",
                    ANIMAL_FERTILITY_TAG => "Fertility",
                    ANIMAL_LITTER_SIZE_TAG => "Litter Size",
                    _ => geneID
                };

                var a1 = Mathf.Round(pA1 * 100f) / 100f;
                var a2 = Mathf.Round(pA2 * 100f) / 100f;
                var c1 = GetStatCompareColor(geneID, pA1, baseVer);
                var c2 = GetStatCompareColor(geneID, pA2, baseVer);

                builder.Add(statName + ": ", RenderHandler.ColorPalette.LightCyan, "", false);
                builder.Add("[" + a1 + "]", c1, "", false);
                builder.AddLine(" [" + a2 + "]", true, c2, false);
            }
        }
    }

    /// <summary>
    /// Does nothing for destroyed elements or when no cuts are produced, which is every species
    /// except the rat; the carcass then stays where it is. The parent inventory is captured before
    /// CompleteButcher destroys the item, and by default the cuts go back into it. This method does
    /// not check that the animal is dead.
    /// </summary>
    public static void OnButcher(GameItem gameItem, Action<GameItem> place = null)
    {
        if (gameItem is GameItemElement element && element.IsDestroyed())
        {
            return;
        }

        var cuts = CreateButcherCuts(gameItem);

        if (cuts == null)
        {
            return;
        }

        var target = gameItem.parentInventory;
        CompleteButcher(gameItem);
        place ??= cut => GraphUtils.EmporiumTryAdd(target, cut);
        foreach (var cut in cuts)
        {
            place(cut);
        }
    }

    /// <summary>
    /// Splits the weight greedily into 400, 200, 100 and 50 portions, and any leftover adds one
    /// more 50-size cut. Example: 730 gives 1 large (330 left), 1 medium (130), 1 small (30), then
    /// 30 rounds up to 1 tiny. A diseased carcass first loses a quarter, so 800 becomes 600: 1
    /// large and 1 medium.
    /// </summary>
    public static List<GameItem> CreateButcherCuts(GameItem gameItem)
    {
        var speciesID = gameItem.GetTagReadonly(ANIMAL_SPECIES_TAG).GetString();

        if (!speciesID.Equals(ANIMAL_RAT))
        {
            return null;
        }

        var weight = Mathf.RoundToInt(gameItem.GetTagReadonly(ANIMAL_WEIGHT_TAG).GetFloat());

        if (gameItem.IsTag(ANIMAL_DISEASED_TAG))
        {
            weight = Mathf.RoundToInt(weight * 0.75f);
        }

        var remaining = weight;
        var numLarge = remaining / 400;
        remaining -= numLarge * 400;

        var numMedium = remaining / 200;
        remaining -= numMedium * 200;

        var numSmall = remaining / 100;
        remaining -= numSmall * 100;

        var numTiny = remaining / 50;

        if (remaining - numTiny * 50 > 0)
        {
            numTiny++;
        }

        // Every cut carries the species as its meat type, plus the prion tag if the carcass had
        // it. Those tags are what TryFeed later reads to decide on cannibalism.
        var isPrion = gameItem.IsTag(ANIMAL_PRION_TAG);

        var cuts = new List<GameItem>();

        for (var i = 0; i < numLarge; i++)
        {
            var item = ItemSpawner.Spawn("raw_meat");
            item.ModifyTag(MEAT_TYPE_TAG, state => { state.Enable().SetString(speciesID); },
                false);
            if (isPrion) item.EnableTag(ANIMAL_PRION_TAG);
            cuts.Add(item);
        }

        for (var i = 0; i < numMedium; i++)
        {
            var item = ItemSpawner.Spawn("small_raw_meat");
            item.ModifyTag(MEAT_TYPE_TAG, state => { state.Enable().SetString(speciesID); },
                false);
            if (isPrion) item.EnableTag(ANIMAL_PRION_TAG);
            cuts.Add(item);
        }

        for (var i = 0; i < numSmall; i++)
        {
            var item = ItemSpawner.Spawn("morsel");
            item.ModifyTag(MEAT_TYPE_TAG, state => { state.Enable().SetString(speciesID); },
                false);
            if (isPrion) item.EnableTag(ANIMAL_PRION_TAG);
            cuts.Add(item);
        }

        for (var i = 0; i < numTiny; i++)
        {
            var item = ItemSpawner.Spawn("small_morsel");
            item.ModifyTag(MEAT_TYPE_TAG, state => { state.Enable().SetString(speciesID); },
                false);
            if (isPrion) item.EnableTag(ANIMAL_PRION_TAG);
            cuts.Add(item);
        }

        return cuts;
    }

    /// <summary>
    /// The global tally is incremented before the item is destroyed.
    /// </summary>
    public static void CompleteButcher(GameItem gameItem)
    {
        PlayerStore.Instance.animalsButcheredTotal++;
        gameItem.Destroy();
    }

    public static void CreateButcherTallyTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.IsTag(BUTCHER_TALLY_TAG))
        {
            return;
        }

        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_husbandry_butcher_tracker", PlayerStore.Instance.animalsButcheredTotal), true,
            RenderHandler.ColorPalette.LightGreen, false);
    }

    /// <summary>
    /// Registers two independent handler sets, one for animals and one for fish, by appending to
    /// the target delegates. Using the blade on a living animal kills it; using it again on the
    /// carcass butchers it.
    /// </summary>
    public static void InitBladeItem(GameItem item)
    {
        item.EnableTag(BLADE_ITEM_TAG);

        AudioHelper.InitBlade(item);

        item.maySelectSlotItemFunc = (curSource, curItem, marker) => { return true; };
        item.canSelectSlotItemFunc = (curDraggingItem, curItem, marker) => { return true; };

        item.mayThisTargetItemFunc += (s, t) => GeneralHelper.IsItemOwned(s, t) && t.IsTag(ANIMAL_ITEM_TAG);

        item.canThisTargetItemFunc += (s, t) => GeneralHelper.IsItemOwned(s, t) && t.IsTag(ANIMAL_ITEM_TAG);
        item.onThisTargetItemFunc += (s, t) =>
        {
            if (t.IsTag(ANIMAL_ITEM_TAG))
            {
                if (t.IsTag(ANIMAL_IS_DEAD_TAG))
                {
                    OnButcher(t);
                    return;
                }

                OnAnimalDead(t);
            }
        };

        item.mayThisTargetItemFunc += (s, t) => GeneralHelper.IsItemOwned(s, t) && t.IsTag("FISH_ITEM_TAG");
        item.canThisTargetItemFunc += (s, t) => GeneralHelper.IsItemOwned(s, t) && t.IsTag("FISH_ITEM_TAG");
        item.onThisTargetItemFunc += (s, t) =>
        {
            if (t.IsTag("FISH_ITEM_TAG"))
            {
                AquacultureHelper.OnBladeUsed(t);
                return;
            }
        };
    }

    /// <summary>
    /// Predicts weight at a given age by walking the stage table with the growth rate applied,
    /// ignoring hunger, starvation and the longevity extension. Each stage restarts from its own
    /// reference weight instead of accumulating. Example: stages {0, 10, 30}, weights {50, 150,
    /// 550}, growth 1.5 and age 20 give 150 + 30·10 = 450. A growth rate of zero or less is treated
    /// as 1.
    /// </summary>
    public static float SimulateWeightAtAge(GameItem item, AnimalSpecies species, int age)
    {
        var geneticGrowthRate = GeneticHelper.GetCurrentStat(item, ANIMAL_GROWTH_RATE_TAG);
        if (geneticGrowthRate <= 0f) geneticGrowthRate = 1f;

        float weight = species.weightStages[0];

        for (var s = 0; s < species.growthStages.Length - 1; s++)
        {
            var stageStart = species.growthStages[s];
            var stageEnd = species.growthStages[s + 1];
            float weightAtStageStart = species.weightStages[s];

            var weightChange = ((species.weightStages[s + 1] - weightAtStageStart) / (stageEnd - stageStart)) * geneticGrowthRate;

            // An age at or before the start of the current stage keeps the weight reached so far,
            // so age 0 returns the first stage weight.
            if (age <= stageStart)
            {
                break;
            }

            var daysInStage = Mathf.Min(age, stageEnd) - stageStart;
            weight = weightAtStageStart + weightChange * daysInStage;

            if (age <= stageEnd)
            {
                break;
            }
        }

        var stageIndex = GetStageIndex(age, species.growthStages);
        // Uses the same quarter-of-stage-weight floor as GrowAnimal, so the prediction can never
        // fall below what GrowAnimal allows.
        return Mathf.Max(
            Mathf.RoundToInt(species.weightStages[Mathf.Min(stageIndex, species.weightStages.Length - 1)] * 0.25f),
            weight);
    }
}
