/*
 * Keeps a registry of module effects and the helpers that attach up to two of them to a game item
 * through two string tags. Each effect has a localized name and description and optional hooks.
 * The static constructor builds the registry once, and AddEffectToModule stores an identifier in
 * the first free slot and runs its creation hook, which may scale base stats or change unit value.
 * Temporary stats are rebuilt in two passes: every module's temporary percentages are first reset
 * to its permanent bonus, then each module's effect hooks add or set their situational bonus. Use
 * hooks, run through ActivateOnUseAction, may change permanent bonuses, so a full recompute always
 * follows them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ModuleEffectHelper
{
    /// <summary>
    /// One registered effect: its identifier, where it may be rolled, its localized text, and hooks
    /// that callers check for null before invoking.
    /// </summary>
    public class ModuleEffect
    {
        /// <summary>
        /// Read only by InitRandomEffect: ModuleOnly effects are never rolled for nodes, NodeOnly
        /// never for other items, and Universal for both.
        /// </summary>
        public enum ModuleEffectType
        {
            Universal,
            ModuleOnly,
            NodeOnly,
        }

        public ModuleEffectType effectType;
        public string identifier;
        public string displayName;
        public string description;
        /// <summary>
        /// Run once when the effect is added; the int is the slot, 1 or 2, that the effect went
        /// into.
        /// </summary>
        public Action<GameItem, int> onCreateAction;
        public Action<GameItem> onRemoveAction;
        /// <summary>
        /// Run on every temporary-stat recompute, after the item's temporary values were reset;
        /// through ComputeTemporaryStat the inventory argument is null.
        /// </summary>
        public Action<GameItem, GameInventory> onAnyAction;
        /// <summary>
        /// Run each time the module is used, before the grid's temporary stats are recomputed.
        /// </summary>
        public Action<GameItem> onUsedAction;
        /// <summary>
        /// Identifiers that may not share an item with this one. AddEffectToModule consults only
        /// the first slot's list, so every pair below is listed on both sides.
        /// </summary>
        public List<string> incompatibleWithEffects;

        /// <summary>
        /// Effects default to Universal with an empty list, so an effect that sets no list
        /// conflicts with nothing.
        /// </summary>
        public ModuleEffect()
        {
            effectType = ModuleEffectType.Universal;
            incompatibleWithEffects = new List<string>();
        }
    }

    /// <summary>
    /// Registry keyed by identifier, assigned once at the end of the static constructor; item tags
    /// store only identifiers, and every lookup from an item goes through this dictionary.
    /// </summary>
    public static Dictionary<string, ModuleEffect> moduleEffects;

    // Tags
    public const string MODULE_EFFECT1_TAG = "MODULE_EFFECT1_TAG";
    /// <summary>
    /// Each item holds at most two effects, one identifier per tag, and slot 1 is filled first.
    /// </summary>
    public const string MODULE_EFFECT2_TAG = "MODULE_EFFECT2_TAG";

    public const string MODULE_EFFECT_PREMIUM = "MODULE_EFFECT_PREMIUM";
    /// <summary>
    /// Stat multipliers are handed to ModuleHelper.SetBaseStatMult on creation; value adjustments
    /// are multiplied by the module tier in AdjustValue.
    /// </summary>
    private const float PREMIUM_STAT_MULT = 1.2f;
    private const int PREMIUM_VALUE_ADJUST = 40;
    public const string MODULE_EFFECT_INFERIOR = "MODULE_EFFECT_INFERIOR";
    private const float INFERIOR_STAT_MULT = 0.8f;
    private const int INFERIOR_VALUE_ADJUST = -40;
    public const string MODULE_EFFECT_RECEIVER = "MODULE_EFFECT_RECEIVER";
    private const int RECEIVER_VALUE_ADJUST = 15;
    /// <summary>
    /// Percent of the module's own base bonuses added for each adjacent NODE-tagged item.
    /// </summary>
    private const int RECEIVER_BONUS_PER_NODE = 10;
    public const string MODULE_EFFECT_TOP_MOUNT = "MODULE_EFFECT_TOP_MOUNT";
    private const int TOP_MOUNT_VALUE_ADJUST = 15;
    private const int TOP_MOUNT_BONUS = 20;
    public const string MODULE_EFFECT_SIDE_MOUNT = "MODULE_EFFECT_SIDE_MOUNT";
    private const int SIDE_MOUNT_VALUE_ADJUST = 15;
    private const int SIDE_MOUNT_BONUS = 20;
    public const string MODULE_EFFECT_NEGATIVE_FEEDBACK = "MODULE_EFFECT_NEGATIVE_FEEDBACK";
    private const float NEGATIVE_FEEDBACK_STAT_MULT = 1.25f;
    /// <summary>
    /// The summed negative bonuses of neighbours are divided by this; the description shows 100 / 4
    /// = 25.
    /// </summary>
    private const int NEGATIVE_FEEDBACK_PENALTY_DIVISOR = 4;
    public const string MODULE_EFFECT_DEGRADING = "MODULE_EFFECT_DEGRADING";
    private const float DEGRADING_STAT_MULT = 2f;
    private const int DEGRADING_LOSS_PER_USE = 1;
    public const string MODULE_EFFECT_LEARNING_ALGORITHM = "MODULE_EFFECT_LEARNING_ALGORITHM";
    /// <summary>
    /// Per-stat ceilings for the learning effect, written once by InitLearningAlgo and read on
    /// every use.
    /// </summary>
    public const string LEARNING_ALGO_MAX_PERFORMANCE_INT = "LEARNING_ALGO_MAX_PERFORMANCE_INT";
    public const string LEARNING_ALGO_MAX_EFFICIENCY_INT = "LEARNING_ALGO_MAX_EFFICIENCY_INT";
    public const string LEARNING_ALGO_MAX_QUALITY_INT = "LEARNING_ALGO_MAX_QUALITY_INT";
    private const int LEARNING_ALGO_MAX_MULT = 2;
    private const int LEARNING_ALGO_GAIN_PER_USE = 1;
    public const string MODULE_EFFECT_OVERVOLTED = "MODULE_EFFECT_OVERVOLTED";
    private const float OVERVOLTED_STAT_MULT = 2f;
    private const int OVERVOLTED_RUIN_CHANCE = 10;
    public const string NODE_EFFECT_SUPPORT = "NODE_EFFECT_SUPPORT";
    /// <summary>
    /// Support nodes take one fifth of their neighbours' summed bonuses; the description shows 100
    /// / 5 = 20.
    /// </summary>
    private const int SUPPORT_NODE_BONUS_DIVISOR = 5;

    /// <summary>
    /// Builds every effect into a local dictionary and publishes it last. Dictionary.Add throws on
    /// a repeated key, so each identifier must be unique. Descriptions are localized once here,
    /// with their numbers formatted from the constants.
    /// </summary>
    static ModuleEffectHelper()
    {
        Dictionary<string, ModuleEffect> effects = new();
        ModuleEffect effect;
        effect = new ModuleEffect();
        effect.identifier = MODULE_EFFECT_PREMIUM;
        effect.effectType = ModuleEffect.ModuleEffectType.ModuleOnly;
        effect.displayName = LocHelper.GetLocalizedMechanic("mech_module_effect_premium_name");
        // The shown percentage is the multiplier's excess over one times 100, cast to int, which
        // truncates any fraction.
        effect.description = LocHelper.GetLocalizedMechanic("mech_module_effect_premium_desc", (int)((PREMIUM_STAT_MULT - 1f) * 100f));
        effect.onCreateAction = (item, slot) =>
        {
            ModuleHelper.SetBaseStatMult(item, ModuleEffectHelper.PREMIUM_STAT_MULT, 1f);
            AdjustValue(item, ModuleEffectHelper.PREMIUM_VALUE_ADJUST);
        };
        effect.onAnyAction = (item, inventory) =>
        {
        };
        effect.incompatibleWithEffects = new List<string> { MODULE_EFFECT_INFERIOR, MODULE_EFFECT_LEARNING_ALGORITHM };
        effects.Add(effect.identifier, effect);

        effect = new ModuleEffect();
        effect.identifier = MODULE_EFFECT_INFERIOR;
        effect.effectType = ModuleEffect.ModuleEffectType.ModuleOnly;
        effect.displayName = LocHelper.GetLocalizedMechanic("mech_module_effect_inferior_name");
        effect.description = LocHelper.GetLocalizedMechanic("mech_module_effect_inferior_desc", (int)((1f - INFERIOR_STAT_MULT) * 100f));
        effect.onCreateAction = (item, slot) =>
        {
            ModuleHelper.SetBaseStatMult(item, ModuleEffectHelper.INFERIOR_STAT_MULT, 1f);
            AdjustValue(item, ModuleEffectHelper.INFERIOR_VALUE_ADJUST);
        };
        effect.onAnyAction = (item, inventory) =>
        {
        };
        effect.incompatibleWithEffects = new List<string> { MODULE_EFFECT_PREMIUM, MODULE_EFFECT_LEARNING_ALGORITHM };
        effects.Add(effect.identifier, effect);

        effect = new ModuleEffect();
        effect.identifier = MODULE_EFFECT_RECEIVER;
        effect.effectType = ModuleEffect.ModuleEffectType.ModuleOnly;
        effect.displayName = LocHelper.GetLocalizedMechanic("mech_module_effect_receiver_name");
        effect.description = LocHelper.GetLocalizedMechanic("mech_module_effect_receiver_desc", RECEIVER_BONUS_PER_NODE);
        effect.onCreateAction = (item, slot) =>
        {
            ModuleEffectHelper.AdjustValue(item, RECEIVER_VALUE_ADJUST);
        };
        effect.onAnyAction = (item, inventory) =>
        {
            // Each neighbour carrying the NODE tag adds 10 percent of this module's base bonuses.
            // Example: base performance 30 with two such neighbours gives 20 percent, so temporary
            // performance grows by 30 * 20 / 100 = 6.
            List<GameItem> adjacent = item.FindAdjacentType<GameItem>();
            int count = 0;
            foreach (GameItem item2 in adjacent)
            {
                if (item2.IsTag("NODE"))
                {
                    count++;
                }
            }
            ModuleEffectHelper.ModifyTempStatFromBaseByPercentage(item, ModuleEffectHelper.RECEIVER_BONUS_PER_NODE * count);
        };
        effects.Add(effect.identifier, effect);

        effect = new ModuleEffect();
        effect.identifier = MODULE_EFFECT_TOP_MOUNT;
        effect.effectType = ModuleEffect.ModuleEffectType.ModuleOnly;
        effect.displayName = LocHelper.GetLocalizedMechanic("mech_module_effect_top_mount_name");
        effect.description = LocHelper.GetLocalizedMechanic("mech_module_effect_top_mount_desc", ModuleEffectHelper.TOP_MOUNT_BONUS);
        effect.onCreateAction = (item, slot) =>
        {
            ModuleEffectHelper.AdjustValue(item, ModuleEffectHelper.TOP_MOUNT_VALUE_ADJUST);
        };
        effect.onAnyAction = (item, inventory) =>
        {
            // The bonus applies only while the shape touches the top edge; the side-mount variant
            // below checks only the left edge.
            if (item.modifiedShape.IsTouchingTop())
            {
                ModuleEffectHelper.ModifyTempStatFromBaseByPercentage(item, ModuleEffectHelper.TOP_MOUNT_BONUS);
            }
        };
        effects.Add(effect.identifier, effect);

        effect = new ModuleEffect();
        effect.identifier = MODULE_EFFECT_SIDE_MOUNT;
        effect.effectType = ModuleEffect.ModuleEffectType.ModuleOnly;
        effect.displayName = LocHelper.GetLocalizedMechanic("mech_module_effect_side_mount_name");
        effect.description = LocHelper.GetLocalizedMechanic("mech_module_effect_side_mount_desc", ModuleEffectHelper.SIDE_MOUNT_BONUS);
        effect.onCreateAction = (item, slot) =>
        {
            ModuleEffectHelper.AdjustValue(item, SIDE_MOUNT_VALUE_ADJUST);
        };
        effect.onAnyAction = (item, inventory) =>
        {
            if (item.modifiedShape.IsTouchingLeft())
            {
                ModuleEffectHelper.ModifyTempStatFromBaseByPercentage(item, ModuleEffectHelper.SIDE_MOUNT_BONUS);
            }
        };
        effects.Add(effect.identifier, effect);

        effect = new ModuleEffect();
        effect.identifier = MODULE_EFFECT_OVERVOLTED;
        effect.effectType = ModuleEffect.ModuleEffectType.ModuleOnly;
        effect.displayName = LocHelper.GetLocalizedMechanic("mech_module_effect_overvolted_name");
        // Shows the multiplier as 2 * 100 = 200 and passes the ruin chance through unchanged.
        effect.description = LocHelper.GetLocalizedMechanic("mech_module_effect_overvolted_desc", ((int)(ModuleEffectHelper.OVERVOLTED_STAT_MULT * 100f)), ModuleEffectHelper.OVERVOLTED_RUIN_CHANCE);
        effect.onCreateAction = (item, slot) =>
        {
            ModuleHelper.SetBaseStatMult(item, ModuleEffectHelper.OVERVOLTED_STAT_MULT, 1f);
        };
        effect.onUsedAction = (item) =>
        {
            // On a successful roll the module is replaced: its parent inventory is read before
            // Destroy, so the ruined module spawned afterwards is offered to that same inventory
            // through GraphUtils.TryAcceptAll.
            if (RNG.Roll(ModuleEffectHelper.OVERVOLTED_RUIN_CHANCE))
            {
                GameInventory inv = item.parentInventory;
                item.Destroy();
                GameItem ruinedItem = ItemSpawner.Spawn("system_module_ruined");
                GraphUtils.TryAcceptAll(inv, ruinedItem);
            }
        };
        effect.incompatibleWithEffects = new List<string> { MODULE_EFFECT_LEARNING_ALGORITHM };
        effects.Add(effect.identifier, effect);

        effect = new ModuleEffect();
        effect.identifier = MODULE_EFFECT_DEGRADING;
        effect.effectType = ModuleEffect.ModuleEffectType.ModuleOnly;
        effect.displayName = LocHelper.GetLocalizedMechanic("mech_module_effect_degrading_name");
        effect.description = LocHelper.GetLocalizedMechanic("mech_module_effect_degrading_desc", ModuleEffectHelper.DEGRADING_LOSS_PER_USE);
        effect.onCreateAction = (item, slot) =>
        {
            // Base stats start doubled, and each use then takes one point from every positive
            // bonus through Degrade.
            ModuleHelper.SetBaseStatMult(item, ModuleEffectHelper.DEGRADING_STAT_MULT, 1f);
        };
        effect.onUsedAction = (item) =>
        {
            ModuleEffectHelper.Degrade(item, ModuleEffectHelper.DEGRADING_LOSS_PER_USE);
        };
        effect.incompatibleWithEffects = new List<string> { MODULE_EFFECT_LEARNING_ALGORITHM };
        effects.Add(effect.identifier, effect);

        effect = new ModuleEffect();
        effect.identifier = MODULE_EFFECT_LEARNING_ALGORITHM;
        effect.effectType = ModuleEffect.ModuleEffectType.ModuleOnly;
        effect.displayName = LocHelper.GetLocalizedMechanic("mech_module_effect_learning_algorithm_name");
        effect.description = LocHelper.GetLocalizedMechanic("mech_module_effect_learning_algorithm_desc", ModuleEffectHelper.LEARNING_ALGO_GAIN_PER_USE);
        // Turns the current bonuses into ceilings and restarts them at zero; each use then climbs
        // back toward those ceilings.
        effect.onCreateAction = (item, slot) =>
        {
            InitLearningAlgo(item);
        };
        effect.onUsedAction = (item) =>
        {
            OnUsedLearningAlgo(item);
        };
        // Each of these five effects calls SetBaseStatMult at creation and lists this effect back
        // in its own incompatibility list.
        effect.incompatibleWithEffects = new List<string> { MODULE_EFFECT_DEGRADING, MODULE_EFFECT_OVERVOLTED, MODULE_EFFECT_PREMIUM, MODULE_EFFECT_INFERIOR, MODULE_EFFECT_NEGATIVE_FEEDBACK };
        effects.Add(effect.identifier, effect);

        effect = new ModuleEffect();
        effect.identifier = MODULE_EFFECT_NEGATIVE_FEEDBACK;
        effect.effectType = ModuleEffect.ModuleEffectType.ModuleOnly;
        effect.displayName = LocHelper.GetLocalizedMechanic("mech_module_effect_negative_feedback_name");
        effect.description = LocHelper.GetLocalizedMechanic("mech_module_effect_negative_feedback_desc", ((int)((ModuleEffectHelper.NEGATIVE_FEEDBACK_STAT_MULT - 1f) * 100f)), 100 / ModuleEffectHelper.NEGATIVE_FEEDBACK_PENALTY_DIVISOR);
        effect.onCreateAction = (item, slot) =>
        {
            ModuleHelper.SetBaseStatMult(item, ModuleEffectHelper.NEGATIVE_FEEDBACK_STAT_MULT, 1f);
        };
        effect.onAnyAction = (item, inventory) =>
        {
            // Adds a quarter of the negative permanent bonuses of adjacent items, skipping the
            // item itself; positive bonuses are ignored. Integer division truncates toward zero:
            // neighbours at -10 and -7 give -17 / 4 = -4 added to the temporary value.
            List<GameItem> adjacent = item.FindAdjacentType<GameItem>();

            int totalNegativePerformance = 0;
            int totalNegativeEfficiency = 0;
            int totalNegativeQuality = 0;
            foreach (GameItem item2 in adjacent)
            {
                if (item2 != item)
                {
                    int perf = item2.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_PERFORMANCE_INT).GetInt();
                    int eff = item2.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_EFFICIENCY_INT).GetInt();
                    int qual = item2.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_QUALITY_INT).GetInt();
                    if (perf < 0)
                    {
                        totalNegativePerformance += perf;
                    }
                    if (eff < 0)
                    {
                        totalNegativeEfficiency += eff;
                    }
                    if (qual < 0)
                    {
                        totalNegativeQuality += qual;
                    }
                }
            }
            int currentTempPerformance = item.GetTagReadonly(ModuleHelper.TEMP_PERCENTAGE_PERFORMANCE_INT).GetInt();
            int currentTempEfficiency = item.GetTagReadonly(ModuleHelper.TEMP_PERCENTAGE_EFFICIENCY_INT).GetInt();
            int currentTempQuality = item.GetTagReadonly(ModuleHelper.TEMP_PERCENTAGE_QUALITY_INT).GetInt();
            // The tag is enabled as it is set, and the penalty is added on top of whatever the
            // reset and earlier hooks already placed in the temporary value.
            item.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_PERFORMANCE_INT, state => state.Enable().SetInt(currentTempPerformance + (totalNegativePerformance / ModuleEffectHelper.NEGATIVE_FEEDBACK_PENALTY_DIVISOR)), false);
            item.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_EFFICIENCY_INT, state => state.Enable().SetInt(currentTempEfficiency + (totalNegativeEfficiency / ModuleEffectHelper.NEGATIVE_FEEDBACK_PENALTY_DIVISOR)), false);
            item.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_QUALITY_INT, state => state.Enable().SetInt(currentTempQuality + (totalNegativeQuality / ModuleEffectHelper.NEGATIVE_FEEDBACK_PENALTY_DIVISOR)), false);
        };
        effect.incompatibleWithEffects = new List<string> { MODULE_EFFECT_LEARNING_ALGORITHM };
        effects.Add(effect.identifier, effect);

        effect = new ModuleEffect();
        effect.identifier = NODE_EFFECT_SUPPORT;
        effect.effectType = ModuleEffect.ModuleEffectType.NodeOnly;
        effect.displayName = LocHelper.GetLocalizedMechanic("mech_module_effect_support_node_name");
        effect.description = LocHelper.GetLocalizedMechanic("mech_module_effect_support_node_desc", 100 / ModuleEffectHelper.SUPPORT_NODE_BONUS_DIVISOR);
        effect.onCreateAction = (item, slot) =>
        {
        };
        effect.onAnyAction = (item, inventory) =>
        {
            // Sums every bonus, positive or negative, of adjacent items typed MODULE, and sets the
            // node's temporary value to one fifth of that sum. Example: neighbours at 12 and 8
            // performance give 20 / 5 = 4.
            List<GameItem> adjacent = item.FindAdjacentType<GameItem>();

            int bonusPerformance = 0;
            int bonusEfficiency = 0;
            int bonusQuality = 0;
            foreach (GameItem item2 in adjacent)
            {
                if (item2 != item && item2.IsGameItemType("MODULE"))
                {
                    bonusPerformance += item2.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_PERFORMANCE_INT).GetInt();
                    bonusEfficiency += item2.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_EFFICIENCY_INT).GetInt();
                    bonusQuality += item2.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_QUALITY_INT).GetInt();
                }
            }
            // SetInt replaces the value rather than adding to it, so what ResetAllTempStat or an
            // earlier hook left on this node is discarded.
            item.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_PERFORMANCE_INT, state => state.Enable().SetInt(bonusPerformance / ModuleEffectHelper.SUPPORT_NODE_BONUS_DIVISOR), false);
            item.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_EFFICIENCY_INT, state => state.Enable().SetInt(bonusEfficiency / ModuleEffectHelper.SUPPORT_NODE_BONUS_DIVISOR), false);
            item.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_QUALITY_INT, state => state.Enable().SetInt(bonusQuality / ModuleEffectHelper.SUPPORT_NODE_BONUS_DIVISOR), false);
        };
        effects.Add(effect.identifier, effect);

        // Assigned only after every effect is added, so the static field never holds a partly
        // built registry.
        ModuleEffectHelper.moduleEffects = effects;
    }

    /// <summary>
    /// Marks the item as a NODE, initializes it as a universal module with zero bonuses, then drops
    /// the MODULE type, so checks such as the support effect's neighbour filter do not count it as
    /// a module.
    /// </summary>
    public static void InitNode(GameItem gameItem)
    {
        gameItem.SetGameItemType("NODE");
        ModuleHelper.InitModuleItem(gameItem, "MODULE_TYPE_UNIVERSAL", 0, 0, 0, true);
        gameItem.RemoveGameItemType("MODULE");
    }

    /// <summary>
    /// Adds a name line and a description line for each filled slot. Every stored identifier must
    /// be registered, because the dictionary indexer throws KeyNotFoundException for a missing key.
    /// </summary>
    public static void CreateModuleEffectTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(MODULE_EFFECT1_TAG))
        {
            string identifier = item.GetTagReadonly(MODULE_EFFECT1_TAG).GetString();
            string displayName = ModuleEffectHelper.moduleEffects[identifier].displayName;
            string description = ModuleEffectHelper.moduleEffects[identifier].description;
            builder.AddLine(displayName, true, RenderHandler.ColorPalette.LightBlue, true);
            builder.AddLine(description, true, RenderHandler.ColorPalette.LightBlue, false);
        }
        if (item.IsTag(MODULE_EFFECT2_TAG))
        {
            string identifier = item.GetTagReadonly(MODULE_EFFECT2_TAG).GetString();
            string displayName = ModuleEffectHelper.moduleEffects[identifier].displayName;
            string description = ModuleEffectHelper.moduleEffects[identifier].description;
            builder.AddLine(displayName, true, RenderHandler.ColorPalette.LightBlue, true);
            builder.AddLine(description, true, RenderHandler.ColorPalette.LightBlue, false);
        }
    }

    /// <summary>
    /// Puts the effect in the first free slot and runs its creation hook with that slot number.
    /// Slot 1 is taken with no checks; slot 2 is refused when it would repeat slot 1 or appears in
    /// slot 1's incompatibility list. With both slots filled nothing happens. An unregistered
    /// identifier is still stored but runs no hook.
    /// </summary>
    public static void AddEffectToModule(GameItem item, string effectIdentifier)
    {
        if (!item.IsTag(MODULE_EFFECT1_TAG))
        {
            item.ModifyTag(ModuleEffectHelper.MODULE_EFFECT1_TAG, state => state.Enable().SetString(effectIdentifier));

            if (ModuleEffectHelper.moduleEffects.ContainsKey(effectIdentifier) && ModuleEffectHelper.moduleEffects[effectIdentifier].onCreateAction != null)
            {
                ModuleEffectHelper.moduleEffects[effectIdentifier].onCreateAction(item, 1);
            }
        }
        else if (!item.IsTag(MODULE_EFFECT2_TAG))
        {
            if (item.IsTag(MODULE_EFFECT1_TAG) && item.GetTagReadonly(MODULE_EFFECT1_TAG).GetString().Equals(effectIdentifier))
            {
                return;
            }
            string otherIdentifier = item.GetTagReadonly(MODULE_EFFECT1_TAG).GetString();
            if (ModuleEffectHelper.moduleEffects.ContainsKey(otherIdentifier) && ModuleEffectHelper.moduleEffects[otherIdentifier].incompatibleWithEffects.Contains(effectIdentifier))
            {
                return;
            }
            item.ModifyTag(ModuleEffectHelper.MODULE_EFFECT2_TAG, state => state.Enable().SetString(effectIdentifier));

            if (ModuleEffectHelper.moduleEffects.ContainsKey(effectIdentifier) && ModuleEffectHelper.moduleEffects[effectIdentifier].onCreateAction != null)
            {
                ModuleEffectHelper.moduleEffects[effectIdentifier].onCreateAction(item, 2);
            }
        }
    }

    /// <summary>
    /// Clears whichever slot holds the identifier, slot 1 first, after running its removal hook. No
    /// registered effect sets onRemoveAction, so changes made at creation stay. Slot 2 is not moved
    /// into slot 1, so a later AddEffectToModule fills slot 1 again without the duplicate or
    /// incompatibility checks.
    /// </summary>
    public static void RemoveEffectFromModule(GameItem item, string effectIdentifier)
    {
        if (item.IsTag(MODULE_EFFECT1_TAG) && item.GetTagReadonly(MODULE_EFFECT1_TAG).GetString() == effectIdentifier)
        {
            if (ModuleEffectHelper.moduleEffects.ContainsKey(effectIdentifier) && ModuleEffectHelper.moduleEffects[effectIdentifier].onRemoveAction != null)
            {
                ModuleEffectHelper.moduleEffects[effectIdentifier].onRemoveAction(item);
            }
            // The identifier is blanked before the tag is disabled, so the disabled tag does not
            // keep the old string.
            item.ModifyTag(ModuleEffectHelper.MODULE_EFFECT1_TAG, state => state.SetString(""));
            item.DisableTag(ModuleEffectHelper.MODULE_EFFECT1_TAG);
        }
        else if (item.IsTag(MODULE_EFFECT2_TAG) && item.GetTagReadonly(MODULE_EFFECT2_TAG).GetString() == effectIdentifier)
        {
            if (ModuleEffectHelper.moduleEffects.ContainsKey(effectIdentifier) && ModuleEffectHelper.moduleEffects[effectIdentifier].onRemoveAction != null)
            {
                ModuleEffectHelper.moduleEffects[effectIdentifier].onRemoveAction(item);
            }
            item.ModifyTag(ModuleEffectHelper.MODULE_EFFECT2_TAG, state => state.SetString(""));
            item.DisableTag(ModuleEffectHelper.MODULE_EFFECT2_TAG);
        }
    }

    /// <summary>
    /// Runs the onAnyAction of each filled slot, slot 1 first; each hook adds to or sets the
    /// temporary values left by the one before it.
    /// </summary>
    public static void HandleModuleEffectAction(GameItem item, GameInventory inventory)
    {
        if (item.IsTag(MODULE_EFFECT1_TAG))
        {
            string identifier = item.GetTagReadonly(MODULE_EFFECT1_TAG).GetString();
            if (ModuleEffectHelper.moduleEffects.ContainsKey(identifier) && ModuleEffectHelper.moduleEffects[identifier].onAnyAction != null)
            {
                ModuleEffectHelper.moduleEffects[identifier].onAnyAction(item, inventory);
            }
        }
        if (item.IsTag(MODULE_EFFECT2_TAG))
        {
            string identifier = item.GetTagReadonly(MODULE_EFFECT2_TAG).GetString();
            if (ModuleEffectHelper.moduleEffects.ContainsKey(identifier) && ModuleEffectHelper.moduleEffects[identifier].onAnyAction != null)
            {
                ModuleEffectHelper.moduleEffects[identifier].onAnyAction(item, inventory);
            }
        }
    }

    /// <summary>
    /// Sets each temporary percentage back to the module's permanent bonus, the starting point
    /// every onAnyAction builds on. These calls omit the false argument that the hooks pass to
    /// ModifyTag.
    /// </summary>
    public static void ResetAllTempStat(GameItem module)
    {
        int permanentPerformance = module.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_PERFORMANCE_INT).GetInt();
        int permanentEfficiency = module.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_EFFICIENCY_INT).GetInt();
        int permanentQuality = module.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_QUALITY_INT).GetInt();
        module.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_PERFORMANCE_INT, state => state.SetInt(permanentPerformance));
        module.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_EFFICIENCY_INT, state => state.SetInt(permanentEfficiency));
        module.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_QUALITY_INT, state => state.SetInt(permanentQuality));
    }

    /// <summary>
    /// Resets every module before any hook runs. The hooks read only the permanent bonuses of
    /// neighbours, so once all are reset each module starts from its own base whatever the list
    /// order.
    /// </summary>
    public static void ComputeAllModuleTempStat(List<GameItem> moduleList)
    {
        foreach (GameItem module in moduleList)
        {
            ModuleEffectHelper.ResetAllTempStat(module);
        }
        foreach (GameItem module in moduleList)
        {
            ModuleEffectHelper.ComputeTemporaryStat(module);
        }
    }

    /// <summary>
    /// Plays the insert sound, rebuilds every module's temporary stats, then passes the summed
    /// quality bonus from ModuleHelper to the achievement tracker.
    /// </summary>
    public static void OnAddedModuleToGrid(GameItem module, GameItem machine, List<GameItem> moduleList)
    {
        AudioManager.Instance.Play3("module_insert");
        ModuleEffectHelper.ComputeAllModuleTempStat(moduleList);

        AchievementTracker.Instance.CheckOverload(ModuleHelper.SumQualityBonus(moduleList));
    }

    /// <summary>
    /// Recomputes the modules still in the list; the removed module is no longer among them, so it
    /// is reset on its own afterwards.
    /// </summary>
    public static void OnRemovedModuleFromGrid(GameItem module, GameItem machine, List<GameItem> moduleList)
    {
        AudioManager.Instance.Play3("module_remove");
        ModuleEffectHelper.ComputeAllModuleTempStat(moduleList);
        ModuleEffectHelper.ResetAllTempStat(module); // To disable all the temp flag after computation
    }

    // Computes the temp stat (total extra)
    public static void ComputeTemporaryStat(GameItem item)
    {
        // Passes a null inventory; none of the registered onAnyAction hooks reads it.
        HandleModuleEffectAction(item, null);
    }

    /// <summary>
    /// Adds the given percentage of each permanent bonus to the matching temporary value. The
    /// product is divided by 100 with integer truncation, so small bases may add nothing: base 7 at
    /// 10 percent adds 70 / 100 = 0, while base -15 at 20 percent adds -3.
    /// </summary>
    public static void ModifyTempStatFromBaseByPercentage(GameItem item, int percentage)
    {
        int basePerformance = item.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_PERFORMANCE_INT).GetInt();
        int baseEfficiency = item.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_EFFICIENCY_INT).GetInt();
        int baseQuality = item.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_QUALITY_INT).GetInt();
        int currentTempPerformance = item.GetTagReadonly(ModuleHelper.TEMP_PERCENTAGE_PERFORMANCE_INT).GetInt();
        int currentTempEfficiency = item.GetTagReadonly(ModuleHelper.TEMP_PERCENTAGE_EFFICIENCY_INT).GetInt();
        int currentTempQuality = item.GetTagReadonly(ModuleHelper.TEMP_PERCENTAGE_QUALITY_INT).GetInt();
        item.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_PERFORMANCE_INT, state => state.SetInt(currentTempPerformance + ((basePerformance * percentage) / 100)), false); // NO NOTIFY because ComputeTempStat custom behaviour already enforced
        item.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_EFFICIENCY_INT, state => state.SetInt(currentTempEfficiency + ((baseEfficiency * percentage) / 100)), false); // NO NOTIFY because ComputeTempStat custom behaviour already enforced
        item.ModifyTag(ModuleHelper.TEMP_PERCENTAGE_QUALITY_INT, state => state.SetInt(currentTempQuality + ((baseQuality * percentage) / 100)), false); // NO NOTIFY because ComputeTempStat custom behaviour already enforced
    }

    /// <summary>
    /// Lowers each positive permanent bonus by amount, never below zero; zero and negative bonuses
    /// stay as they are. Example: 5, 0 and -3 with amount 1 become 4, 0 and -3.
    /// </summary>
    public static void Degrade(GameItem gameItem, int amount)
    {
        int basePerformance = gameItem.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_PERFORMANCE_INT).GetInt();
        int baseEfficiency = gameItem.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_EFFICIENCY_INT).GetInt();
        int baseQuality = gameItem.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_QUALITY_INT).GetInt();
        if (basePerformance > 0)
            gameItem.ModifyTag(ModuleHelper.BONUS_PERCENTAGE_PERFORMANCE_INT, state => state.SetInt(Mathf.Max(0, basePerformance - amount)));
        if (baseEfficiency > 0)
            gameItem.ModifyTag(ModuleHelper.BONUS_PERCENTAGE_EFFICIENCY_INT, state => state.SetInt(Mathf.Max(0, baseEfficiency - amount)));
        if (baseQuality > 0)
            gameItem.ModifyTag(ModuleHelper.BONUS_PERCENTAGE_QUALITY_INT, state => state.SetInt(Mathf.Max(0, baseQuality - amount)));
    }

    /// <summary>
    /// For each positive bonus, stores twice its value as the ceiling and sets the bonus to zero;
    /// stats at zero or below get no ceiling tag. Temporary values are then reset so they match the
    /// zeroed bonuses. Example: performance 15 gets a ceiling of 30 and starts at 0.
    /// </summary>
    public static void InitLearningAlgo(GameItem gameItem)
    {
        int basePerformance = gameItem.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_PERFORMANCE_INT).GetInt();
        int baseEfficiency = gameItem.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_EFFICIENCY_INT).GetInt();
        int baseQuality = gameItem.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_QUALITY_INT).GetInt();
        if (basePerformance > 0)
        {
            gameItem.ModifyTag(ModuleEffectHelper.LEARNING_ALGO_MAX_PERFORMANCE_INT, state => state.Enable().SetInt(basePerformance * ModuleEffectHelper.LEARNING_ALGO_MAX_MULT));
            gameItem.ModifyTag(ModuleHelper.BONUS_PERCENTAGE_PERFORMANCE_INT, state => state.SetInt(0));
        }
        if (baseEfficiency > 0)
        {
            gameItem.ModifyTag(ModuleEffectHelper.LEARNING_ALGO_MAX_EFFICIENCY_INT, state => state.Enable().SetInt(baseEfficiency * ModuleEffectHelper.LEARNING_ALGO_MAX_MULT));
            gameItem.ModifyTag(ModuleHelper.BONUS_PERCENTAGE_EFFICIENCY_INT, state => state.SetInt(0));
        }
        if (baseQuality > 0)
        {
            gameItem.ModifyTag(ModuleEffectHelper.LEARNING_ALGO_MAX_QUALITY_INT, state => state.Enable().SetInt(baseQuality * ModuleEffectHelper.LEARNING_ALGO_MAX_MULT));
            gameItem.ModifyTag(ModuleHelper.BONUS_PERCENTAGE_QUALITY_INT, state => state.SetInt(0));
        }
        ResetAllTempStat(gameItem);
    }

    /// <summary>
    /// Raises each bonus by one while it is below its ceiling, so performance starting at 0 with
    /// ceiling 30 reaches 30 after 30 uses and then stays there.
    /// </summary>
    public static void OnUsedLearningAlgo(GameItem gameItem)
    {
        int maxPerformance = gameItem.GetTagReadonly(ModuleEffectHelper.LEARNING_ALGO_MAX_PERFORMANCE_INT).GetInt();
        int maxEfficiency = gameItem.GetTagReadonly(ModuleEffectHelper.LEARNING_ALGO_MAX_EFFICIENCY_INT).GetInt();
        int maxQuality = gameItem.GetTagReadonly(ModuleEffectHelper.LEARNING_ALGO_MAX_QUALITY_INT).GetInt();
        int currentPerformance = gameItem.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_PERFORMANCE_INT).GetInt();
        int currentEfficiency = gameItem.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_EFFICIENCY_INT).GetInt();
        int currentQuality = gameItem.GetTagReadonly(ModuleHelper.BONUS_PERCENTAGE_QUALITY_INT).GetInt();
        if (currentPerformance < maxPerformance)
            gameItem.ModifyTag(ModuleHelper.BONUS_PERCENTAGE_PERFORMANCE_INT, state => state.SetInt(currentPerformance + ModuleEffectHelper.LEARNING_ALGO_GAIN_PER_USE));
        if (currentEfficiency < maxEfficiency)
            gameItem.ModifyTag(ModuleHelper.BONUS_PERCENTAGE_EFFICIENCY_INT, state => state.SetInt(currentEfficiency + ModuleEffectHelper.LEARNING_ALGO_GAIN_PER_USE));
        if (currentQuality < maxQuality)
            gameItem.ModifyTag(ModuleHelper.BONUS_PERCENTAGE_QUALITY_INT, state => state.SetInt(currentQuality + ModuleEffectHelper.LEARNING_ALGO_GAIN_PER_USE));
    }

    /// <summary>
    /// Scales the value change by the module tier and keeps unit value at least 1. Example: a tier
    /// 3 module gains 3 * 40 = 120 from the premium effect; with the inferior effect a unit value
    /// of 100 would fall to -20 and is raised to 1.
    /// </summary>
    public static void AdjustValue(GameItem item, int value)
    {
        int count = item.GetTagReadonly(ModuleHelper.MODULE_TIER_INT).GetInt();
        item.unitValue += value * count;
        if (item.unitValue < 1)
        {
            item.unitValue = 1;
        }
    }

    /// <summary>
    /// Runs each slot's use hook, then rebuilds temporary stats for every item in the grid and lets
    /// ModuleHelper compute and apply the grid's effects on the machine. The recompute must follow
    /// the hooks, because the degrading and learning hooks change the permanent bonuses that
    /// temporary values start from.
    /// </summary>
    public static void ActivateOnUseAction(GameItem item, GameInventory moduleGrid, GameItem machine)
    {
        if (item.IsTag(MODULE_EFFECT1_TAG))
        {
            string identifier = item.GetTagReadonly(MODULE_EFFECT1_TAG).GetString();
            if (ModuleEffectHelper.moduleEffects.ContainsKey(identifier))
            {
                ModuleEffectHelper.moduleEffects[identifier].onUsedAction?.Invoke(item);
            }
        }
        if (item.IsTag(MODULE_EFFECT2_TAG))
        {
            string identifier = item.GetTagReadonly(MODULE_EFFECT2_TAG).GetString();
            if (ModuleEffectHelper.moduleEffects.ContainsKey(identifier))
            {
                ModuleEffectHelper.moduleEffects[identifier].onUsedAction?.Invoke(item);
            }
        }
        ModuleEffectHelper.ComputeAllModuleTempStat(moduleGrid.childItems);
        ModuleHelper.ComputeModuleEffect(moduleGrid, null, machine);
        ModuleHelper.ApplyBasicModuleEffect(moduleGrid, null, machine);
    }

    /// <summary>
    /// Gives an item random effects, except that a non-node gets none while the intro was not
    /// skipped and the day counter is below 21. The pool keeps only effects whose type matches the
    /// item kind.
    /// </summary>
    public static void InitRandomEffect(GameItem gameItem, int count = -1)
    {
        bool isNode = gameItem.IsGameItemType("NODE");
        if (!isNode && !PlayerStore.Instance.skipIntro && StoreStation.Instance.dayCounter < 21)
        {
            return;
        }
        List<string> availableEffects = new List<string>(ModuleEffectHelper.moduleEffects.Keys);
        for (int i = availableEffects.Count - 1; i >= 0; i--)
        {
            string key = availableEffects[i];
            ModuleEffect effect = ModuleEffectHelper.moduleEffects[key];
            if (isNode && effect.effectType == ModuleEffect.ModuleEffectType.ModuleOnly)
            {
                availableEffects.RemoveAt(i);
            }
            else if (!isNode && effect.effectType == ModuleEffect.ModuleEffectType.NodeOnly)
            {
                availableEffects.RemoveAt(i);
            }
        }
        // Without an explicit count, RNG.GetRandomInt(0, 2) picks one; nodes always get exactly
        // one, whatever count was passed.
        if (count == -1)
            count = RNG.GetRandomInt(0, 2);
        if (isNode)
            count = 1;

        // Each pick leaves the pool, so one item never rolls the same effect twice. A pick that
        // AddEffectToModule refuses as incompatible still uses up an attempt. Support is the only
        // registered effect that is not ModuleOnly, so every node receives it.
        for (int i = 0; i < count; i++)
        {
            if (availableEffects.Count == 0)
                break;
            int roll = RNG.GetRandomInt(0, availableEffects.Count - 1);
            string key = availableEffects[roll];
            availableEffects.RemoveAt(roll);
            ModuleEffectHelper.AddEffectToModule(gameItem, key);
        }
    }
}
