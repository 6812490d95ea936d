/*
 * Describes one effect of a combat ability: its kind, targeting, affected stat, value or value
 * range, duration, repeat count, apply chance and up to three callbacks. Each tunable number has a
 * *Base twin that ApplyToBase fills from the current value. CopyFrom copies only the current
 * numbers from another effect. OnApply, OnUpdate and OnExpire hand CombatManager.Instance, the
 * target and the caster to the init, update and end callbacks. ResolveValue and RollApplyChance
 * draw from RNG.
 */
using System;
using System.Linq;
using UnityEngine;

//https://www.reddit.com/r/RPGdesign/comments/wmcsba/damage_reduction_vs_armor_piercing/

public class CombatAbilityEffect : TagSystem, DirectoryEntry
{
    public enum EffectTag
    {
        none = 0,
        survivalHunger = 1,
        survivalThirst = 2,
    }

    //Ability Effect Types
    public enum EffectType
    {
        none = 0,
        attack = 1,
        heal = 2,
        buff = 3,
        debuff = 4,
        overtimeAttack = 5,
        overtimeHeal = 6,
        callback = 7,
        setOverwatch = 8,
        setRetaliate = 9,
        stun = 10,
        berserk = 11,
        toxin = 12,
        bleeding = 13,
        burning = 14,
    }

    public enum TargetType
    {
        none = 0,
        singleEnemy = 1,
        allEnemy = 2,
        self = 3,
        singleFriendly = 4,
        allFriendly = 5,
        all = 6,
        singleFriendlyExceptSelf = 7,
    }

    /// <summary>
    /// standard uses value as it is; uniform draws between valueLow and valueHigh in ResolveValue.
    /// </summary>
    public enum ValueType
    {
        standard = 0,
        uniform = 1,
    }

    // Variables
    public bool isPermanent = false; // Stops changeEffectDuration - used for passives
    public bool isInvisible = false; // hides the ability effect info from the combat screen description
    public bool isOutOfCombat = false; // granted outside combat (events, rest), so no combat splash text on application
    public EffectType abilityEffectType { get; set; }
    public TargetType abilityTargetType { get; set; }
    public int duration { get; set; }
    public int durationBase { get; set; }
    public CombatEntity.EffectType affectedStat { get; set; }
    public int value { get; set; }
    public int valueBase { get; set; }
    /// <summary>
    /// The getter hashes name, while the setter writes identifier as "id_" plus the number (42
    /// gives "id_42"). The two touch different members. After the parameterless constructor, name
    /// is null until it is set.
    /// </summary>
    public int id
    {
        get { return name.GetHashCode(); }
        set { identifier = "id_" + value.ToString(); }
    }
    public string name { get; set; }
    public string identifier { get; set; }
    public string identifierName { get; set; }
    /// <summary>
    /// Run by OnUpdate; the init and end callbacks below run from OnApply and OnExpire.
    /// </summary>
    public Action<CombatManager, CombatEntity, CombatEntity> callback { get; set; }

    public Action<CombatManager, CombatEntity, CombatEntity> initCallback { get; set; }
    public Action<CombatManager, CombatEntity, CombatEntity> endCallback { get; set; }
    public int repeat { get; set; }
    public int repeatBase { get; set; }
    public int effectApplyChance { get; set; } // 0 to 100
    public int effectApplyChanceBase { get; set; } // 0 to 100

    public ValueType valueType { get; set; }
    public int valueLow { get; set; }
    public int valueLowBase { get; set; }
    public int valueHigh { get; set; }
    public int valueHighBase { get; set; }

    // Constructors
    public CombatAbilityEffect()
    {
        callback = null;
        affectedStat = CombatEntity.EffectType.none;
        isPermanent = false;
        isInvisible = false;
        repeat = 1;
        effectApplyChance = 100;
        valueType = ValueType.standard;
    }

    /// <summary>
    /// Every optional argument has a default. ApplyToBase at the end makes the *Base fields match
    /// the values just set.
    /// </summary>
    public CombatAbilityEffect(string identifier,
        int value = 1,
        int duration = 1,
        EffectType abilityEffectType = EffectType.none,
        TargetType abilityTargetType = TargetType.singleEnemy,
        CombatEntity.EffectType affectedStat = CombatEntity.EffectType.health,
        string name = "DEFAULT EFFECT NAME",
        int repeat = 1,
        int effectApplyChance = 100,
        ValueType valueType = ValueType.standard,
        bool isPermanent = false,
        bool isInvisible = false,
        Action<CombatManager, CombatEntity, CombatEntity> callback = null,
        int valueHigh = 0,
        int valueLow = 0,
        Action<CombatManager, CombatEntity, CombatEntity> initCallback = null,
        Action<CombatManager, CombatEntity, CombatEntity> endCallback = null
        )
    {
        this.identifier = identifier;
        this.value = value;
        this.duration = duration;
        this.abilityEffectType = abilityEffectType;
        this.abilityTargetType = abilityTargetType;
        this.affectedStat = affectedStat;
        this.name = name;
        this.valueHigh = valueHigh;
        this.valueLow = valueLow;
        this.callback = callback;
        this.initCallback = initCallback;
        this.endCallback = endCallback;
        this.isPermanent = isPermanent;
        this.isInvisible = isInvisible;
        this.repeat = repeat;
        this.valueType = valueType;
        this.effectApplyChance = effectApplyChance;
        ApplyToBase();
    }

    /// <summary>
    /// Directory form: name is the lookup key (kept as identifier), logText the shown name, statType health if not given.
    /// statType is nullable so that positional calls of the constructor above stay bound to it, not to this one.
    /// </summary>
    public CombatAbilityEffect(string name, int value, int duration, EffectType effectType, TargetType targetType,
        CombatEntity.EffectType? statType = null,
        string logText = null,
        bool isOutOfCombat = false)
        : this(name, value, duration, effectType, targetType, statType ?? CombatEntity.EffectType.health, logText ?? name)
    {
        // The chained constructor has already set every other field and the base values.
        this.isOutOfCombat = isOutOfCombat;
    }

    // Methods
    public CombatAbilityEffect DeepCopy()
    {
        // Copies only the fields below. All *Base fields get default-constructor values. The
        // callbacks are shared, not cloned.
        var copy = new CombatAbilityEffect();
        copy.abilityEffectType = this.abilityEffectType;
        copy.abilityTargetType = this.abilityTargetType;
        copy.affectedStat = this.affectedStat;
        copy.duration = this.duration;
        copy.value = this.value;
        copy.callback = this.callback;
        copy.initCallback = this.initCallback;
        copy.endCallback = this.endCallback;
        copy.name = this.name;
        copy.identifier = this.identifier;
        copy.isInvisible = this.isInvisible;
        copy.isPermanent = this.isPermanent;
        copy.repeat = this.repeat;
        copy.effectApplyChance = this.effectApplyChance;
        copy.valueType = this.valueType;
        copy.valueLow = this.valueLow;
        copy.valueHigh = this.valueHigh;
        copy.isOutOfCombat = this.isOutOfCombat;
        // Checked after the copy is built, so an update callback with zero duration makes DeepCopy
        // throw instead of returning.
        if (this.callback != null && this.duration == 0)
        {
            throw new UnityException("Warning: CombatAbilityEffect onUpdate Callback is not null but duration is 0. Callback will never be executed, do you mean to use initCallback Instead?");
        }
        return copy;
    }

    public bool IsBuff()
    {
        // Debuffs count too: true for buff and debuff alike.
        if (abilityEffectType == EffectType.buff || abilityEffectType == EffectType.debuff) return true;
        return false;
    }

    public bool IsOvertime()
    {
        // Five types count as over time: overtimeAttack, overtimeHeal, toxin, burning and
        // bleeding.
        if (abilityEffectType == EffectType.overtimeAttack || abilityEffectType == EffectType.overtimeHeal || abilityEffectType == EffectType.toxin || abilityEffectType == EffectType.burning || abilityEffectType == EffectType.bleeding) return true;
        return false;
    }

    public bool IsInstant()
    {
        // Only attack and heal count as instant.
        if (abilityEffectType == EffectType.attack || abilityEffectType == EffectType.heal) return true;
        return false;
    }


    public void OnExpire(CombatEntity target, CombatEntity caster = null)
    {
        if (endCallback != null)
        {
            // With no caster known at expiry, the target stands in for it.
            endCallback.Invoke(CombatManager.Instance, target, caster ?? target);
        }
    }


    public void OnApply(CombatEntity target, CombatEntity caster)
    {
        if (initCallback != null)
        {
            // Arguments go in the order manager, target, caster, matching the callback signature.
            initCallback.Invoke(CombatManager.Instance, target, caster);
        }
    }

    public void OnUpdate(CombatEntity target, CombatEntity caster)
    {
        if (callback != null)
        {
            callback.Invoke(CombatManager.Instance, target, caster);
        }
    }

    public void DecrementDuration()
    {
        // Permanent effects keep their duration. Others lose one per call with no lower bound, so
        // a duration can pass below zero.
        if (!isPermanent) duration = duration - 1;
    }

    public bool IsArmorPercing()
    {
        // Of the over-time types, only toxin and bleeding count here; burning does not.
        if (abilityEffectType == EffectType.toxin || abilityEffectType == EffectType.bleeding) return true;
        return false;
    }

   

    public int ResolveValue()
    {
        if (valueType == ValueType.standard)
        {
            return value;
        }
        else if (valueType == ValueType.uniform)
        {
            // The bounds are put in order before the draw. For example, valueLow 8 and valueHigh 3
            // call GetRandomInt(3, 8); equal bounds take the else branch with the same pair.
            if (valueLow < valueHigh)
            {
                return RNG.GetRandomInt(valueLow, valueHigh);
            }
            else
            {
                return RNG.GetRandomInt(valueHigh, valueLow);
            }
        }

        // Reached only for a ValueType outside the two named members.
        return value;
    }

    public bool RollApplyChance()
    {
        // Passes the 0 to 100 chance straight to RNG.Roll.
        return RNG.Roll(effectApplyChance);
    }

    /// <summary>
    /// Copies only the six tunable numbers. Type, target, stat, name, identifier, callbacks, flags
    /// and *Base fields stay as they were. Returns this so calls can chain.
    /// </summary>
    public CombatAbilityEffect CopyFrom(CombatAbilityEffect origin)
    {
        this.duration = origin.duration;
        this.value = origin.value;
        this.repeat = origin.repeat;
        this.effectApplyChance = origin.effectApplyChance;
        this.valueLow = origin.valueLow;
        this.valueHigh = origin.valueHigh;
        return this;
    }

    public void ApplyToBase()
    {
        // Snapshots each current tunable number into its *Base twin; valueType, flags and
        // callbacks have no twin.
        durationBase = duration;
        valueBase = value;
        repeatBase = repeat;
        effectApplyChanceBase = effectApplyChance;
        valueLowBase = valueLow;
        valueHighBase = valueHigh;
    }

    public void HandlePerkOnEffectApply()
    {
        if (PerkDirectory.onEffectApplyPerks.Contains(identifier) && !identifier.Equals("perk_hemophilia") && !identifier.Equals("perk_thrombophilia") && !identifier.Equals("perk_venom_adapdation"))
        {
        }
    }
}
