/*
 * Runs the thirst cycle for characters. Each UpdateSurvival tick drains thirst from player-tagged
 * entities and lets their canteen and liquid containers respond. It then applies the single
 * thirst-tier effect that matches the new value. A thirst of zero kills the entity. A perk can
 * trade extra thirst for one point of healing per tick.
 */
using System;

public class Survival
{
    static readonly int MAX_THIRST = 1000;
    public static readonly int THIRST_LOSS = 15;
    static readonly int THIRST_LOSS_IN_BASE = 7;

    /// <summary>
    /// Tier bounds on the 0..1000 scale: 0 is extreme dehydration, 1..150 dehydration, 151..500
    /// thirsty, 501..799 no effect, and 800 or more well hydrated.
    /// </summary>
    static readonly int EXTREME_DEHYDRATION_THRESHOLD = 0;
    static readonly int DEHYDRATION_THRESHOLD = 150;
    static readonly int THIRST_THRESHOLD = 500;
    static readonly int WELL_HYDRATED = 800;

    public static void UpdateSurvival(GameCharacterItem entity, bool isInBase=false)
    {
        // The perk check runs before the player-tag test, so it can drain non-player entities too.
        // Example: a damaged player outside the base with the perk and thirst 510 drops to 495 and
        // heals 1, then drops to 480, which gives the "thirsty" tier.
        HandleRestorativeMetabolismPerk(entity);
        if (entity.IsTag("player"))
        {
            if (isInBase)
            {
                entity.currentThirst -= THIRST_LOSS_IN_BASE;
                CanteenHelper.CheckCanteen(entity);
                LiquidContainerHelper.CheckLiquidContainers(entity);
            }
            else
            {
                entity.currentThirst -= THIRST_LOSS;
                CanteenHelper.CheckCanteen(entity);
                LiquidContainerHelper.CheckLiquidContainers(entity);
            }
        }
        if (entity.currentThirst < 0)
        {
            entity.currentThirst = 0;
        }
        CheckSurvivalEffect(entity);
    }

    public static void CheckSurvivalEffect(GameCharacterItem entity)
    {
        // The clamp uses the fixed MAX_THIRST, not the entity's maxThirst. Effects tagged
        // survivalHunger are also stripped on every call.
        entity.currentThirst = Math.Clamp(entity.currentThirst, 0, MAX_THIRST);
        entity.RemoveEffectByTag(CombatAbilityEffect.EffectTag.survivalHunger);
        if (entity.currentThirst == EXTREME_DEHYDRATION_THRESHOLD)
        {
            CombatAbilityEffect effect = DirectoryMaster.CombatAbilityEffect("extreme_dehydration");
            AddSurvivalEffect(entity, effect);
        }
        else if (entity.currentThirst <= DEHYDRATION_THRESHOLD)
        {
            CombatAbilityEffect effect = DirectoryMaster.CombatAbilityEffect("dehydration");
            AddSurvivalEffect(entity, effect);
        }
        else if (entity.currentThirst <= THIRST_THRESHOLD)
        {
            CombatAbilityEffect effect = DirectoryMaster.CombatAbilityEffect("thirsty");
            AddSurvivalEffect(entity, effect);
        }
        else if (entity.currentThirst >= WELL_HYDRATED)
        {
            CombatAbilityEffect effect = DirectoryMaster.CombatAbilityEffect("well_hydrated");
            AddSurvivalEffect(entity, effect);
        }
        else
        {
            entity.RemoveEffectByTag(CombatAbilityEffect.EffectTag.survivalThirst);
        }
        // After the clamp this only matches exactly 0, so the extreme dehydration effect is added
        // just before the kill.
        if (entity.currentThirst <= 0)
        {
            entity.KillCurrentEntity();
        }
    }

    public static void AddSurvivalEffect(CombatEntity entity, CombatAbilityEffect effect)
    {
        // Only survivalThirst effects are accepted. An effect the entity already has is skipped,
        // so the tier is not reapplied every tick. Otherwise other thirst tiers are removed first,
        // so at most one is active. The entity is both the target and the source.
        if (effect.IsTag(CombatAbilityEffect.EffectTag.survivalThirst)
            && !entity.HaveEffect(effect.identifier))
        {
            entity.RemoveEffectByTag(CombatAbilityEffect.EffectTag.survivalThirst);
            entity.AppliedCombatEffect(effect, entity);
        }
    }

    public static void ConsumeDrink(GameCharacterItem entity)
    {
        // currentThirst is not changed here. The effect tier is only recomputed from the current
        // value.
        CheckSurvivalEffect(entity);
    }

    public static void FullyRestore(GameCharacterItem entity)
    {
        // Effects are not refreshed here, and the next CheckSurvivalEffect call caps the value at
        // 1000.
        entity.currentThirst = entity.maxThirst;
    }

    public static void HandleRestorativeMetabolismPerk(GameCharacterItem entity)
    {
        if (entity.HaveEffect("perk_restorative_metabolism") && entity.health < entity.maxHealth && entity.currentThirst > THIRST_THRESHOLD)
        {
            entity.currentThirst -= Survival.THIRST_LOSS;
            entity.HealEntity(1);
        }
    }
}
