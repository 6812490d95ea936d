/*
 * Registers named factories for instant combat ability effects and holds the callback methods that
 * some of those effects run. InitDirectory pairs each string key with a lambda that builds a new
 * CombatAbilityEffect from positional arguments, so every call of a factory yields a separate
 * instance. Callback entries pass in one of this class's methods, which receives the combat
 * manager, the target and the caster. The bleed and stun callbacks change the target's effects at
 * once, then queue a half-second EmptyAction on ActionQueue.current whose begin function writes
 * the combat log and floating text, so that feedback appears only when the queue reaches it.
 */
using UnityEngine;

/// <summary>
/// The entries are filled in by overriding InitDirectory, which hands each key and factory to the
/// base directory's Add.
/// </summary>
public class CombatAbilityEffectInstantDirectory : CombatAbilityEffectDirectory
{
    /// <summary>
    /// In every entry the key matches the first constructor argument, so an effect built from a
    /// factory carries the name it was looked up by. Damage entries pass negative values and heal
    /// entries positive ones, e.g. weapon_attack uses -30 and red_stim_heal uses 55.
    /// </summary>
    protected override void InitDirectory()
    {
        // mass_heal and c4_damage use TargetType.all, whereas dev_damage_all and frag_damage use
        // allEnemy.
        Add("mass_heal", () => new CombatAbilityEffect("mass_heal", 20, 0, CombatAbilityEffect.EffectType.heal, CombatAbilityEffect.TargetType.all, CombatEntity.EffectType.health));
        Add("dev_damage_all", () => new CombatAbilityEffect("dev_damage_all", -1000, 0, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.allEnemy, CombatEntity.EffectType.health));
        Add("c4_damage", () => new CombatAbilityEffect("c4_damage", -50, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.all, CombatEntity.EffectType.health));

        // This shorter overload gives only the name, value, an integer, the two effect types and
        // the target type; the trailing parameters take the constructor's defaults.
        Add("weapon_attack", () => new CombatAbilityEffect("weapon_attack", -30, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health));
        Add("glock_attack", () => new CombatAbilityEffect("glock_attack", -24, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health));

        // ump_attack and laser_autocanon_attack pass ValueType.uniform with value 1 and end with a
        // negative integer pair (-8,-6 and -15,-8), where standard entries pass 0,0. They also
        // pass 5 and 3 in the slot most entries fill with 1, and 80 and 85 where most use 100.
        Add("ump_attack", () => new CombatAbilityEffect("ump_attack", 1, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy,CombatEntity.EffectType.health,"DEFAULT EFFECT NAME",5,80,CombatAbilityEffect.ValueType.uniform,false,false,null,-8,-6));
        Add("laser_autocanon_attack", () => new CombatAbilityEffect("laser_autocanon_attack", 1, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 3, 85, CombatAbilityEffect.ValueType.uniform, false, false, null, -15, -8));
        
        // combat_scavenge passes its callback in the slot after the two false flags, where the
        // other callback entries pass null. Those entries put their callback after the two
        // trailing integers instead.
        Add("combat_scavenge", () => new CombatAbilityEffect("combat_scavenge", 1, 1, CombatAbilityEffect.EffectType.callback, CombatAbilityEffect.TargetType.self, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, CallbackCombatScavenge));
        // A callback-type entry targeting self; its callback ignores target and caster and only
        // queues a C4 event on the combat manager.
        Add("event_c4_effect", () => new CombatAbilityEffect("event_c4_effect", -80, 1, CombatAbilityEffect.EffectType.callback, CombatAbilityEffect.TargetType.self, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false,null,0,0, CallbackEventC4));
        Add("storm_effect", () => new CombatAbilityEffect("storm_effect", -15, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health));
        Add("frag_damage", () => new CombatAbilityEffect("frag_damage", -25, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.allEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        Add("stun_baton_damage", () => new CombatAbilityEffect("stun_baton_damage", -10, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        Add("red_stim_heal", () => new CombatAbilityEffect("red_stim_heal", 55, 0, CombatAbilityEffect.EffectType.heal, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        Add("white_stim_heal", () => new CombatAbilityEffect("white_stim_heal", 55, 0, CombatAbilityEffect.EffectType.heal, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        // blue_stim_heal has value 0 and ValueType.uniform, and it ends with the pair 20,5. It
        // also passes 3 and 50 in the slots where most entries use 1 and 100.
        Add("blue_stim_heal", () => new CombatAbilityEffect("blue_stim_heal", 0, 0, CombatAbilityEffect.EffectType.heal, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 3, 50, CombatAbilityEffect.ValueType.uniform, false, false, null,20,5));
        // Both "null" and "wait" use EffectType.none and pass null for the two trailing reference
        // parameters. They differ only in value (1 against 0) and target type (singleFriendly
        // against self).
        Add("null", () => new CombatAbilityEffect("null", 1, 1, CombatAbilityEffect.EffectType.none, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0, null, null));
        Add("wait", () => new CombatAbilityEffect("wait", 0, 0, CombatAbilityEffect.EffectType.none, CombatAbilityEffect.TargetType.self, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0, null, null));
        
        Add("knife_attack", () => new CombatAbilityEffect("knife_attack", -13, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        Add("combat_knife_attack", () => new CombatAbilityEffect("combat_knife_attack", -15, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        
        Add("cleaver_attack", () => new CombatAbilityEffect("cleaver_attack", -17, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        Add("combat_machete_attack", () => new CombatAbilityEffect("combat_machete_attack", -22, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        
        Add("baseball_bat_attack", () => new CombatAbilityEffect("baseball_bat_attack", -13, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        Add("lead_pipe_attack", () => new CombatAbilityEffect("lead_pipe_attack", -12, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        
        Add("hatchet_attack", () => new CombatAbilityEffect("hatchet_attack", -18, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        Add("crowbar_attack", () => new CombatAbilityEffect("crowbar_attack", -15, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        Add("fireaxe_attack", () => new CombatAbilityEffect("fireaxe_attack", -24, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        Add("fireaxe_big_attack", () => new CombatAbilityEffect("fireaxe_big_attack", -33, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        
        // This is the only entry here with EffectType.stun, and it pairs that with
        // CombatEntity.EffectType.none and value 0. It passes 10 where most entries pass 100. The
        // stun callbacks below look up effects of this type on their target.
        Add("blunt_melee_stun", () => new CombatAbilityEffect("blunt_melee_stun", 0, 1, CombatAbilityEffect.EffectType.stun, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.none, "DEFAULT EFFECT NAME", 1, 10, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        
        // The three bleed entries differ only in display name and callback, and each callback
        // strips a different set of effect IDs.
        Add("bandage_stop_bleed", () => new CombatAbilityEffect("bandage_stop_bleed", 1, 1, CombatAbilityEffect.EffectType.callback, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0, CallbackEventBandage));
        Add("bandage_stop_light_bleed", () => new CombatAbilityEffect("bandage_stop_light_bleed", 1, 1, CombatAbilityEffect.EffectType.callback, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0, CallbackEventLightBandage));
        Add("stop_bleed", () => new CombatAbilityEffect("stop_bleed", 1, 1, CombatAbilityEffect.EffectType.callback, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.health, "Stop Bleed", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0, CallbackEventStopBleed));

        // Both stun helpers use singleFriendlyExceptSelf and CombatEntity.EffectType.none. Their
        // callbacks cast the target to GameCharacterItem.
        Add("medical_assist_stun_reduce", () => new CombatAbilityEffect("medical_assist_stun_reduce", 1, 1, CombatAbilityEffect.EffectType.callback, CombatAbilityEffect.TargetType.singleFriendlyExceptSelf, CombatEntity.EffectType.none, "Stun Mitigation",  1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0, CallbackEventStunReduction));
        Add("smelling_salt_stun_remove", () => new CombatAbilityEffect("smelling_salt_stun_remove", 1, 1, CombatAbilityEffect.EffectType.callback, CombatAbilityEffect.TargetType.singleFriendlyExceptSelf, CombatEntity.EffectType.none, "Stun Remove", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0, CallbackEventStunRemove));

        Add("blood_red_heal", () => new CombatAbilityEffect("blood_red_heal", 35, 0, CombatAbilityEffect.EffectType.heal, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        
        Add("xeno_scratch_attack", () => new CombatAbilityEffect("xeno_scratch_attack", -20, 0, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        Add("xeno_laceration_attack", () => new CombatAbilityEffect("xeno_laceration_attack", -30, 0, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        // The consume pair splits into a -999 attack aimed at a single friendly target and a
        // 100-point self heal.
        Add("xeno_consume_attack", () => new CombatAbilityEffect("xeno_consume_attack", -999, 0, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));
        Add("xeno_consume_heal", () => new CombatAbilityEffect("xeno_consume_heal", 100, 0, CombatAbilityEffect.EffectType.heal, CombatAbilityEffect.TargetType.self, CombatEntity.EffectType.health, "DEFAULT EFFECT NAME", 1, 100, CombatAbilityEffect.ValueType.standard, false, false, null, 0, 0));



        // This overload adds a display name after the target and entity effect types, and leaves
        // the remaining parameters at their defaults.
        Add("c4_breaching_damage", () => new CombatAbilityEffect("c4_breaching_damage", -30, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "C4 Breaching"));

        // The normal and charged hand-canon entries differ only in value (-1 against -40) and
        // display name.
        Add("energy_hand_canon_normal", () => new CombatAbilityEffect("energy_hand_canon_normal", -1, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "Energy Hand Canon Attack"));
        Add("energy_hand_canon_charged", () => new CombatAbilityEffect("energy_hand_canon_charged", -40, 1, CombatAbilityEffect.EffectType.attack, CombatAbilityEffect.TargetType.singleEnemy, CombatEntity.EffectType.health, "Energy Hand Canon Charged Attack"));
    }

    /// <summary>
    /// Only writes a debug message. It changes no combat state and queues no action.
    /// </summary>
    void CallbackCombatScavenge(CombatManager combatManager,CombatEntity target, CombatEntity caster){
        Debug.Log("Combat Scavenge Called");
    }

    /// <summary>
    /// Each call asks DirectoryCombatEvent.Instance for a fresh C4 event and adds it, together with
    /// the manager, to the manager's combatEventHandler; target and caster are not used.
    /// </summary>
    void CallbackEventC4(CombatManager combatManager, CombatEntity target, CombatEntity caster)
    {
        combatManager.combatEventHandler.AddEvent(DirectoryCombatEvent.Instance.CreateC4Event(), combatManager);
    }
    
    /// <summary>
    /// Removes both the light and the heavy bleed IDs before queueing feedback. The queued message
    /// is the same whether or not either effect was present.
    /// </summary>
    void CallbackEventBandage(CombatManager combatManager, CombatEntity target, CombatEntity caster)
    {
        target.RemoveEffectByID("bleed_light");
        target.RemoveEffectByID("bleed_heavy");

        // The removal happens at once, but the log line and floating text wait on
        // ActionQueue.current for their 0.5-second action to begin. The lambda captures target, so
        // the name is read when the action starts.
        ActionQueue.current.Add(new EmptyAction(0.5f).SetBeginFunc(() =>
        {
            CombatLog.log(target.name + "'s bleeding removed", RenderHandler.ColorPalette.VeryLightGray);
            SplashTextManager.Instance.DisplayFloatText(target, target.name + "'s bleeding removed", SplashTextManager.TextMode.Stun);
        }));
    }
    
    /// <summary>
    /// Strips only bleed_light, so a heavy bleed survives this callback.
    /// </summary>
    void CallbackEventLightBandage(CombatManager combatManager, CombatEntity target, CombatEntity caster)
    {
        target.RemoveEffectByID("bleed_light");

        ActionQueue.current.Add(new EmptyAction(0.5f).SetBeginFunc(() =>
        {
            CombatLog.log(target.name + "'s bleeding removed", RenderHandler.ColorPalette.VeryLightGray);
            // The combat log line says the bleeding was removed, while the floating text names
            // light bleeding.
            SplashTextManager.Instance.DisplayFloatText(target, target.name + "'s light bleeding removed", SplashTextManager.TextMode.Stun);
        }));
    }
    
    /// <summary>
    /// The broadest bleed cleanup: beyond the two bandage IDs it also removes red_stim_bleed.
    /// </summary>
    void CallbackEventStopBleed(CombatManager combatManager, CombatEntity target, CombatEntity caster)
    {
        target.RemoveEffectByID("bleed_light");
        target.RemoveEffectByID("bleed_heavy");
        target.RemoveEffectByID("red_stim_bleed");

        ActionQueue.current.Add(new EmptyAction(0.5f).SetBeginFunc(() =>
        {
            CombatLog.log(target.name + "'s bleeding removed", RenderHandler.ColorPalette.VeryLightGray);
            SplashTextManager.Instance.DisplayFloatText(target, target.name + "'s bleeding removed", SplashTextManager.TextMode.Stun);
        }));
    }
    
    /// <summary>
    /// Shortens one stun on the target by a single turn of duration. The stun is removed only when
    /// the decrement lands exactly on zero.
    /// </summary>
    void CallbackEventStunReduction(CombatManager combatManager, CombatEntity target, CombatEntity caster)
    {
        // The explicit cast throws InvalidCastException if the target is a CombatEntity that is
        // not a GameCharacterItem.
        CombatAbilityEffect stun = ((GameCharacterItem)target).GetEffectByType(CombatAbilityEffect.EffectType.stun);
        if (stun != null)
        {
            // The duration is changed on the live effect object held by the target, so the
            // reduction persists. For example, a stun of 2 becomes 1 and takes the "decreased"
            // branch, and a second use brings it to 0 and removes it.
            stun.duration--;
            // The check is strict equality, so a duration already at 0 becomes -1 and takes the
            // "decreased" branch instead of removal.
            if (stun.duration == 0)
            {
                ((GameCharacterItem)target).RemoveEffect(stun);
                
                ActionQueue.current.Add(new EmptyAction(0.5f).SetBeginFunc(() =>
                {
                    CombatLog.log(target.name + "'s stun is removed", RenderHandler.ColorPalette.VeryLightGray);
                    SplashTextManager.Instance.DisplayFloatText(target, target.name + "'s stun is removed", SplashTextManager.TextMode.Heal);
                }));
            }
            else
            {
                ActionQueue.current.Add(new EmptyAction(0.5f).SetBeginFunc(() =>
                {
                    CombatLog.log(target.name + "'s stun duration decreased", RenderHandler.ColorPalette.VeryLightGray);
                    SplashTextManager.Instance.DisplayFloatText(target, target.name + "'s duration decreased", SplashTextManager.TextMode.Heal);
                }));
            }
        }
        else
        {
            // With no stun present only a log line is queued, and no floating text is shown.
            ActionQueue.current.Add(new EmptyAction(0.5f).SetBeginFunc(() =>
            {
                CombatLog.log(target.name + " get received any help from Medical Assistance", RenderHandler.ColorPalette.VeryLightGray);
            }));
        }
    }
    
    /// <summary>
    /// Unlike the reduction callback, this removes the stun effect whole, whatever its remaining
    /// duration.
    /// </summary>
    void CallbackEventStunRemove(CombatManager combatManager, CombatEntity target, CombatEntity caster)
    {
        CombatAbilityEffect stun = ((GameCharacterItem)target).GetEffectByType(CombatAbilityEffect.EffectType.stun);
        if (stun != null)
        {
            ((GameCharacterItem)target).RemoveEffect(stun);
            
            ActionQueue.current.Add(new EmptyAction(0.5f).SetBeginFunc(() =>
            {
                CombatLog.log(target.name + "'s stun is removed", RenderHandler.ColorPalette.VeryLightGray);
                SplashTextManager.Instance.DisplayFloatText(target, target.name + "'s stun is removed", SplashTextManager.TextMode.Heal);
            }));
        }
        else
        {
            // As in the reduction callback, the no-stun case queues only a log line and shows no
            // floating text.
            ActionQueue.current.Add(new EmptyAction(0.5f).SetBeginFunc(() =>
            {
                CombatLog.log(target.name + " didn't have any stun effect to be removed.", RenderHandler.ColorPalette.VeryLightGray);
            }));
        }
    }
}
