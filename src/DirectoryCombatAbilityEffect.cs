/*
 * Builds a lookup of ability effect templates keyed by integer id, created once on first access
 * through the locked Instance property. Each entry sets an effect type, a target type and, where
 * used, an affected stat, a value and a duration. Attack, bleeding and damage-over-time entries
 * carry negative values, while heal entries carry positive ones. Callback-type entries point at
 * one of the private methods at the bottom, which receive the CombatManager, the target and the
 * caster. Every dictionary key matches the id stored in its entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class DirectoryCombatAbilityEffect
{
    /// <summary>
    /// Created lazily by Instance and then reused; the private constructor keeps other code from
    /// making more directories.
    /// </summary>
    private static DirectoryCombatAbilityEffect instance = null;
    /// <summary>
    /// Lock object that serialises the null check and creation in Instance, so racing threads
    /// cannot build two directories.
    /// </summary>
    private static readonly object padlock = new object();

    /// <summary>
    /// Filled once in the constructor. Dictionary.Add throws ArgumentException if the same id is
    /// added twice, so every new entry needs an unused key.
    /// </summary>
    public Dictionary<int, CombatAbilityEffect> EffectList;

    private DirectoryCombatAbilityEffect()
    {
        EffectList = new Dictionary<int, CombatAbilityEffect>();

        {
            // Id 0: damage over time on one enemy, health change -1 with duration 3.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.overtimeAttack;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.health;
            data.duration = 3;
            data.value = -1;
            data.id = 0;
            EffectList.Add(0, data);
        }
        {
            // Id 1: instant heal of 20 health with target type all and duration 0.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.heal;
            data.abilityTargetType = CombatAbilityEffect.TargetType.all;
            data.affectedStat = CombatEntity.EffectType.health;
            data.duration = 0;
            data.value = 20;
            data.id = 1;
            EffectList.Add(1, data);
        }
        {
            // Id 2: instant 20 health damage with target type all.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.attack;
            data.abilityTargetType = CombatAbilityEffect.TargetType.all;
            data.affectedStat = CombatEntity.EffectType.health;
            data.duration = 0;
            data.value = -20;
            data.id = 2;
            EffectList.Add(2, data);
        }
        {
            // Id 3: heal over time on one friendly, 2 health with duration 5.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.overtimeHeal;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleFriendly;
            data.affectedStat = CombatEntity.EffectType.health;
            data.duration = 5;
            data.value = 2;
            data.id = 3;
            EffectList.Add(3, data);
        }
        {
            // Id 4: named buff raising accuracyPercentage by 25 for duration 3.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.buff;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleFriendly;
            data.affectedStat = CombatEntity.EffectType.accuracyPercentage;
            data.duration = 3;
            data.value = 25;
            data.id = 4;
            data.name = "Accuracy++";
            EffectList.Add(4, data);
        }
        {
            // Id 5: named buff raising criticalChanceDealing by 20 for duration 3.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.buff;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleFriendly;
            data.affectedStat = CombatEntity.EffectType.criticalChanceDealing;
            data.duration = 3;
            data.value = 20;
            data.id = 5;
            data.name = "Critical Chance++";
            EffectList.Add(5, data);
        }
        {
            // Id 6: 50 health damage with target type all. Duration is never assigned, so it keeps
            // the CombatAbilityEffect default, as in the other attack entries without one.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.attack;
            data.abilityTargetType = CombatAbilityEffect.TargetType.all;
            data.affectedStat = CombatEntity.EffectType.health;
            data.value = -50;
            data.id = 6;
            EffectList.Add(6, data);
        }
        {
            // Id 7: single-enemy hit for 35 health.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.attack;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.health;
            data.value = -35;
            data.id = 7;
            EffectList.Add(7, data);
        }
        {
            // Id 8: named stun on one enemy for duration 2, with affectedStat none and no value
            // set.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.stun;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.none;
            data.duration = 2;
            data.id = 8;
            data.name = "Stunned";
            EffectList.Add(8, data);
        }
        {
            // Id 9: named debuff lowering accuracyPercentage by 30 on one enemy for duration 3.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.debuff;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.accuracyPercentage;
            data.value = -30;
            data.duration = 3;
            data.id = 9;
            data.name = "Accuracy-";
            EffectList.Add(9, data);
        }
        {
            // Id 10: self-targeted callback whose method only writes a debug log line.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.callback;
            data.abilityTargetType = CombatAbilityEffect.TargetType.self;
            data.callback = CallbackCombatScavenge;
            data.id = 10;
            EffectList.Add(10, data);
        }
        {
            // Id 12: self buff on the priority stat, value 12 for duration 5.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.buff;
            data.abilityTargetType = CombatAbilityEffect.TargetType.self;
            data.affectedStat = CombatEntity.EffectType.priority;
            data.value = 12;
            data.duration = 5;
            data.id = 12;
            EffectList.Add(12, data);
        }
        {
            // Id 13: sets overwatch on the caster for duration 1, with no stat or value.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.setOverwatch;
            data.abilityTargetType = CombatAbilityEffect.TargetType.self;
            data.duration = 1;
            data.id = 13;
            EffectList.Add(13, data);
        }
        {
            // Id 14: sets retaliate on the caster for duration 3.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.setRetaliate;
            data.abilityTargetType = CombatAbilityEffect.TargetType.self;
            data.duration = 3;
            data.id = 14;
            EffectList.Add(14, data);
        }
        {
            // Id 15: self-targeted callback type with health value -80 that uses initCallback
            // rather than callback; CallbackEventC4 adds a C4 combat event through the manager's
            // event handler.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.callback;
            data.abilityTargetType = CombatAbilityEffect.TargetType.self;
            data.affectedStat = CombatEntity.EffectType.health;
            data.value = -80;
            data.id = 15;
            data.initCallback = CallbackEventC4;
            EffectList.Add(15, data);
        }
        {
            // Id 16: berserk on one friendly for duration 3.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.berserk;
            data.abilityTargetType =
                CombatAbilityEffect.TargetType.singleFriendly;
            data.duration = 3;
            data.id = 16;
            EffectList.Add(16, data);
        }
        {
            // Id 17: single-enemy hit for 15 health.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.attack;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.health;
            data.value = -15;
            data.id = 17;
            EffectList.Add(17, data);
        }
        {
            // Id 18: unnamed stun on one enemy for duration 1.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.stun;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.none;
            data.duration = 1;
            data.id = 18;
            EffectList.Add(18, data);
        }
        {
            // Id 19: single-enemy hit for 10 health.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.attack;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.health;
            data.value = -10;
            data.id = 19;
            EffectList.Add(19, data);
        }
        {
            // Id 20: unnamed stun for duration 2, matching id 8 apart from the name.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.stun;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.none;
            data.duration = 2;
            data.id = 20;
            EffectList.Add(20, data);
        }
        {
            // Id 21: damage over time of 4 health with duration 5, on one friendly target.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.overtimeAttack;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleFriendly;
            data.affectedStat = CombatEntity.EffectType.health;
            data.duration = 5;
            data.value = -4;
            data.id = 21;
            EffectList.Add(21, data);
        }
        {
            // Id 22: instant heal of 40 health on one friendly.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.heal;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleFriendly;
            data.affectedStat = CombatEntity.EffectType.health;
            data.duration = 0;
            data.value = 40;
            data.id = 22;
            EffectList.Add(22, data);
        }
        {
            // Id 23: effect type none on one friendly, with no stat, value or duration set.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.none;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleFriendly;
            data.id = 23;
            EffectList.Add(23, data);
        }
        {
            // Id 24: heal over time of 15 health on one friendly for duration 4.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.overtimeHeal;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleFriendly;
            data.affectedStat = CombatEntity.EffectType.health;
            data.duration = 4;
            data.value = 15;
            data.id = 24;
            EffectList.Add(24, data);
        }
        {
            // Id 25: single-enemy hit for 17 health.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.attack;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.health;
            data.value = -17;
            data.id = 25;
            EffectList.Add(25, data);
        }
        {
            // Id 26: bleeding on one enemy, health change -3 with duration 3.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.bleeding;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.health;
            data.duration = 3;
            data.value = -3;
            data.id = 26;
            EffectList.Add(26, data);
        }
        {
            // Id 27: single-enemy hit for 22 health; ids 29 and 30 repeat these settings under
            // their own ids.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.attack;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.health;
            data.value = -22;
            data.id = 27;
            EffectList.Add(27, data);
        }
        {
            // Id 28: bleeding on one enemy, health change -6 with duration 3.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.bleeding;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.health;
            data.duration = 3;
            data.value = -6;
            data.id = 28;
            EffectList.Add(28, data);
        }
        {
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.attack;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.health;
            data.value = -22;
            data.id = 29;
            EffectList.Add(29, data);
        }
        {
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.attack;
            data.abilityTargetType = CombatAbilityEffect.TargetType.singleEnemy;
            data.affectedStat = CombatEntity.EffectType.health;
            data.value = -22;
            data.id = 30;
            EffectList.Add(30, data);
        }
        {
            // Id 31: callback on one friendly; CallbackEventBandage strips the target's effects
            // with string ids bleed_light and bleed_heavy.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.callback;
            data.abilityTargetType =
                CombatAbilityEffect.TargetType.singleFriendly;
            data.callback = CallbackEventBandage;
            data.id = 31;
            EffectList.Add(31, data);
        }
        {
            // Id 32: unnamed buff raising deathchance by 35 on one friendly for duration 2.
            CombatAbilityEffect data = new CombatAbilityEffect();
            data.abilityEffectType = CombatAbilityEffect.EffectType.buff;
            data.abilityTargetType =
                CombatAbilityEffect.TargetType.singleFriendly;
            data.id = 32;
            data.duration = 2;
            data.affectedStat = CombatEntity.EffectType.deathchance;
            data.value = 35;
            EffectList.Add(32, data);
        }
    }

    // defining a list of callback functions

    private void CallbackCombatScavenge(
        CombatManager combatManager,
        CombatEntity target,
        CombatEntity caster
    )
    {
        // Only logs through Debug.Log and uses none of its three arguments.
        Debug.Log("Combat Scavenge Called");
    }

    private void CallbackEventC4(
        CombatManager combatManager,
        CombatEntity target,
        CombatEntity caster
    )
    {
        // A new C4 event is created on every call and registered with the event handler of the
        // manager passed in, together with that manager.
        combatManager.combatEventHandler.AddEvent(
            DirectoryCombatEvent.Instance.CreateC4Event(),
            combatManager
        );
    }

    private void CallbackEventBandage(
        CombatManager combatManager,
        CombatEntity target,
        CombatEntity caster
    )
    {
        // Effects are removed by string id, a separate scheme from this directory's integer keys;
        // both removals are attempted on every call.
        target.RemoveEffectByID("bleed_light");
        target.RemoveEffectByID("bleed_heavy");
    }

    /// <summary>
    /// Every access takes the lock, even after the instance exists; the first access runs the
    /// constructor and builds all entries.
    /// </summary>
    public static DirectoryCombatAbilityEffect Instance
    {
        get
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new DirectoryCombatAbilityEffect();
                }

                return instance;
            }
        }
    }
}
