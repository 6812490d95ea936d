/*
 * Defines what every combatant exposes, plus the static routine that turns a cast into pending
 * effects. HandleAbilityTarget reads the caster's selected ability, queues its name and an attempt
 * line, and fills each target's abilityEffectsToBeApplied. CombatManager.AppliedEffectsOnTargets
 * later rolls hits, then applies and clears those entries. UseAbility chains both steps for casts
 * made outside the turn loop and then advances the action queue. CombatEntityStat pairs a stat id
 * with a current and a base value.
 */
using System;
using System.Collections.Generic;

public interface CombatEntity : DirectoryEntry
{
    /// <summary>
    /// Values 7 and 8 are unassigned, so the numbers are not contiguous. EFFECT_TYPE_COUNT's 17 is
    /// one past the highest value, dodge = 16, not the count of the 15 named members.
    /// </summary>
    public enum EffectType
    {
        health = 0,
        maxHealth = 1,
        reaction = 2,
        action = 3,
        maxAction = 4,
        accuracyPercentage = 5,
        damagePercentage = 6,
        deathchance = 9,

        criticalChanceDealing = 10,
        criticalChanceReceving = 11,
        criticalDamageModifierDealing = 12,
        criticalDamageModifierReceving = 13,
        priority = 14,
        none = 15,
        dodge = 16
    }

    // if you
    // remove/insert/change their effect, make sure to change this,
    // and any instance that use this, including the directory.xml node check thingie
    public const int EFFECT_TYPE_COUNT = 17;

    // status
    int health { get; set; }
    int maxHealth { get; set; }
    int reaction { get; set; }
    int action { get; set; }
    int maxAction { get; set; }

    int accuracyPercentage { get; set; }
    int damagePercentage { get; set; }
    int deathchance { get; set; }
    int criticalChanceDealing { get; set; }
    int criticalChanceReceving { get; set; }
    int criticalDamageModifierDealing { get; set; }
    int criticalDamageModifierReceving { get; set; }
    int priority { get; set; } // for extra turn
    int dodge { get; set; } // chance of total miss to target
    string name { get; set; }

    // collection
    List<CombatAbilityEffect> abilityEffects { get; set; }
    // this is used as a pipeline before active/inactive/dead effect changed
    // based on this. 
    List<CombatAbilityEffect> abilityEffectsToBeApplied { get; set; }
    CombatAI combatAI { get; set; }
    bool isPlayerControlled { get; set; }
    bool isDead { get; set; }
    CombatAbility currentSelectedAbility { get; set; }

    /// <summary>
    /// CombatManager treats a true result as the turn already being over and moves straight on to
    /// the next entity.
    /// </summary>
    bool OnTurnStart();
    CombatAbility GetSelectedAbility();
    void KillCurrentEntity();
    CombatAbility CastSelectedAbility();
    bool IsAnyAbilitySelected();
    void resetCurrentAction();
    int getTeam();
    int getAdverseTeam();
    void ResolveEffect(CombatAbilityEffect effect, CombatEntity caster);
    void ReverseBuffStat(CombatAbilityEffect effect);
    void SelectAbility(CombatAbility combatAbility);
    void AppliedCombatEffect(CombatAbilityEffect effect, CombatEntity caster);
    void AppliedOverTimeEffect(CombatAbilityEffect effect);
    void AppliedStatToEffect(CombatAbilityEffect effect);
    bool DamageEntity(int damage, bool isArmorPercing = false);
    void HealEntity(int healing);
    void UpdateCombatEffect();

    int RemoveEffectByID(string identifier);
    int RemoveEffectByTag(CombatAbilityEffect.EffectTag tag);

    void EntityTurnDone();
    void CleanUpProficiency();
    void OnCombatStart();
    bool IsBleeding();
    bool IsStunned();
    bool IsEntityLostOfAgency();
    public void CancelOverwatch();
    public void CancelRetaliate();

    public void ForceUpdateEffect();
    public void ForceUpdateThisEffect(CombatAbilityEffect effect);
    
    public bool CheckDeathDoor();

    bool HaveEffect(CombatAbilityEffect.EffectTag tag);
    bool HaveEffect(String identifier);
    bool HasEffectType(CombatAbilityEffect.EffectType effectType);
    bool HasEffect(CombatAbilityEffect effect);
    CombatAbility GetEntityWeaponAbility();

    /// <summary>
    /// Per effect, it collects that effect's targets, adds an entry from DirectoryMaster filled
    /// from the effect to each target's pending list, and records each target once, in first-seen
    /// order. Example: an ability with a singleEnemy effect and then a self effect leaves one entry
    /// on the target and one on the caster, and returns [target, caster].
    /// </summary>
    public static List<CombatEntity> HandleAbilityTarget(CombatEntity caster, CombatEntity target, List<CombatEntity> party0, List<CombatEntity> party1)
    {
        // Whatever CastSelectedAbility returns is the ability resolved below. Its name splash is
        // queued at zero delay, ahead of the attempt line.
        CombatAbility ability = caster.CastSelectedAbility();
        // do action
        ActionQueue.current.Add(new EmptyAction(0d).SetBeginFunc(
            () =>
            {
                SplashTextManager.Instance.DisplayFloatText(ability.name, SplashTextManager.TextMode.Buffed);
            }));

        CombatEntity currentPlayingEntity = caster;
        List<CombatEntity> targetParty = new List<CombatEntity>();
        List<CombatEntity> targetEntityUniqueList = new List<CombatEntity>();

        // check is 0 only for the first effect, so the attempt line is queued once per cast,
        // worded after the first effect's target type.
        int check = 0;
        float delay = 0.1f;

        foreach (var effect in ability.effects)
        {
            // The all type adds both parties, the caster included.
            if (effect.abilityTargetType == CombatAbilityEffect.TargetType.all)
            {
                targetParty.AddRange(party0);
                targetParty.AddRange(party1);

                if (check == 0)
                {
                    ActionQueue.current.Add(new EmptyAction(delay).SetBeginFunc(
                        () =>
                        {
                            CombatLog.log(currentPlayingEntity.name + " attempt to use " + ability.name + " on all.",
                                RenderHandler.ColorPalette.VeryLightGray);
                        }));
                }
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.singleEnemy)
            {
                targetParty.Add(target);

                if (check == 0)
                {
                    ActionQueue.current.Add(new EmptyAction(delay).SetBeginFunc(
                        () =>
                        {
                            CombatLog.log(currentPlayingEntity.name + " attempt to use " + ability.name + " on " + target.name,
                                RenderHandler.ColorPalette.VeryLightGray);
                        }));
                }
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.singleFriendly)
            {
                targetParty.Add(target);

                if (check == 0)
                {
                    ActionQueue.current.Add(new EmptyAction(delay).SetBeginFunc(
                        () =>
                        {
                            CombatLog.log(currentPlayingEntity.name + " attempt to use " + ability.name + " on " + target.name,
                                RenderHandler.ColorPalette.VeryLightGray);
                        }));
                }
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.singleFriendlyExceptSelf)
            {
                targetParty.Add(target);

                if (check == 0)
                {
                    ActionQueue.current.Add(new EmptyAction(delay).SetBeginFunc(
                        () =>
                        {

                            CombatLog.log(currentPlayingEntity.name + " attempt to use " + ability.name + " on " + target.name,
                                RenderHandler.ColorPalette.VeryLightGray);
                        }));
                }
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.allEnemy)
            {
                // allEnemy and allFriendly map player control to a party index. A
                // player-controlled caster treats party1 as enemies and party0 as friends; any
                // other caster gets the reverse.
                if (currentPlayingEntity.isPlayerControlled)
                {
                    targetParty.AddRange(party1);
                }
                else
                {
                    targetParty.AddRange(party0);
                }

                if (check == 0)
                {
                    ActionQueue.current.Add(new EmptyAction(delay).SetBeginFunc(
                        () =>
                        {
                            CombatLog.log(currentPlayingEntity.name + " attempt to use " + ability.name + " on all enemies.",
                                RenderHandler.ColorPalette.VeryLightGray);
                        }));
                }
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.allFriendly)
            {
                if (currentPlayingEntity.isPlayerControlled)
                {
                    targetParty.AddRange(party0);
                }
                else
                {
                    targetParty.AddRange(party1);
                }

                if (check == 0)
                {
                    ActionQueue.current.Add(new EmptyAction(delay).SetBeginFunc(
                        () =>
                        {
                            CombatLog.log(currentPlayingEntity.name + " attempt to use " + ability.name + " on all friendlies.",
                                RenderHandler.ColorPalette.VeryLightGray);
                        }));
                }
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.self)
            {
                targetParty.Add(currentPlayingEntity);

                if (check == 0)
                {

                    ActionQueue.current.Add(new EmptyAction(delay).SetBeginFunc(
                        () =>
                        {

                            CombatLog.log(currentPlayingEntity.name + " attempt to use " + ability.name + " on themself.",
                                RenderHandler.ColorPalette.VeryLightGray);
                        }));

                }
            }

            check = 1;
            // additional logic for different targeting
            foreach (var item in targetParty)
            {
                // An entity named by several effects gets one pending entry per effect but appears
                // once in the returned list.
                CombatAbilityEffect au = DirectoryMaster.CombatAbilityEffect(effect.identifier).CopyFrom(effect);

                item.abilityEffectsToBeApplied.Add(au);

                if (!targetEntityUniqueList.Contains(item))
                {
                    targetEntityUniqueList.Add(item);
                }
            }
            // Cleared so that the next effect starts with an empty target set.
            targetParty.Clear();

        }

        return targetEntityUniqueList;
    }

    /// <summary>
    /// Success means at least one target was found, decided before any hit roll, so an ability that
    /// misses every target still returns true. After applying, it calls ActionQueue.current.Next().
    /// Unlike CombatManager.UseAbility, it spends no action and does not call ManageTurn.
    /// </summary>
    public static bool UseAbility(CombatEntity caster, CombatAbility ability, CombatEntity target, List<CombatEntity> party0, List<CombatEntity> party1)
    {
        caster.currentSelectedAbility = ability;
        var targetUniqueList = HandleAbilityTarget(caster, target, party0, party1);

        bool isActionSuccessful = targetUniqueList.Count > 0;

        CombatManager.Instance.AppliedEffectsOnTargets(targetUniqueList, caster.currentSelectedAbility, caster);

        ActionQueue.current.Next();

        return isActionSuccessful;
    }
}

/// <summary>
/// Only statId is set by the constructor; statValue and baseStatValue stay 0 until assigned.
/// </summary>
public class CombatEntityStat
{
    public int statValue { get; set; }
    public int statId { get; set; }
    public int baseStatValue { get; set; }

    public CombatEntityStat(int statId)
    {
        this.statId = statId;
    }
}
