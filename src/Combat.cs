/*
 * Runs turn-based combat between two parties, with index 0 as the player side and index 1 as the
 * other side. StartNewTurn resets actions, ticks turn-start events and picks an entity by
 * reaction. UseAbility then resolves targets, overwatch, hit rolls, effects and retaliation.
 * ManageTurn chooses the next entity, or, once every party is done, ticks turn-end events and
 * starts a new turn. Log lines and splash text go into ActionQueue as delayed EmptyActions, so
 * state changes happen at once while their messages appear later. CombatEventHandler keeps
 * countdown events, and CombatManager is reached through its lazily created Instance.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Random = System.Random;

/// <summary>
/// Holds a countdown: duration is the number of remaining updates. InitCallback fires when
/// CombatEventHandler.AddEvent stores the event, UpdateCallback fires on each update that does not
/// reach zero, and ExpiredCallback fires on the update that does.
/// </summary>
public class CombatEvent
{
    public enum EventType
    {
        Countdown = 0
    }

    public enum TargetType
    {
        PlayerTeam = 0,
        AiTeam = 1,
        All = 2,
        None = 3,
        Special = 4
    }

    public enum UpdateType
    {
        TurnStart = 0,
        TurnEnd = 1
    }

    public string name { get; set; }
    public TargetType targetType { get; set; }
    public EventType eventType { get; set; }
    public UpdateType updateType { get; set; }
    /// <summary>
    /// Only an exact hit of zero expires the event, so an event added with a duration of 0 or below
    /// goes negative and UpdateEvent never reports it as expired.
    /// </summary>
    public int duration { get; set; }
    public string description { get; set; }
    public Action<CombatManager, CombatEvent> InitCallback { get; set; }
    public Action<CombatManager, CombatEvent> UpdateCallback { get; set; }
    public Action<CombatManager, CombatEvent> ExpiredCallback { get; set; }

    #region Misc

    /// <summary>
    /// Example: duration 3. The first call leaves 2 and runs UpdateCallback, and the second leaves
    /// 1 and runs it again. The third reaches 0, runs only ExpiredCallback, and returns true so the
    /// handler removes the event.
    /// </summary>
    public bool UpdateEvent(CombatManager combatManager)
    {
        duration -= 1;

        if (duration == 0)
        {
            if (ExpiredCallback != null)
            {
                ExpiredCallback(combatManager, this);
            }

            return true;
        }

        if (UpdateCallback != null)
        {
            UpdateCallback(combatManager, this);
        }

        return false;
    }

    #endregion
}

/// <summary>
/// Keeps the active events and ticks each one only in the phase named by its updateType.
/// </summary>
public class CombatEventHandler
{
    /// <summary>
    /// Static, so every handler instance shares this scratch list. Expired events are gathered here
    /// during the loop and removed afterwards, because removing from events inside the foreach
    /// would make List enumeration throw.
    /// </summary>
    private static List<CombatEvent> eventsToBeRemoved = new List<CombatEvent>();

    public List<CombatEvent> events { get; set; }

    #region Constructor

    public CombatEventHandler()
    {
        events = new List<CombatEvent>();
    }

    #endregion

    #region Logic

    /// <summary>
    /// InitCallback runs before the event is stored, so inside it the event is not yet in events.
    /// Calling AddEvent from a callback while HandleTurnStartEvents or HandleTurnEndEvents is
    /// looping changes the list being enumerated, which List&lt;T&gt; rejects with an exception.
    /// </summary>
    public void AddEvent(CombatEvent addedEvent, CombatManager combatManager)
    {
        if (addedEvent.InitCallback != null)
        {
            addedEvent.InitCallback(combatManager, addedEvent);
        }

        events.Add(addedEvent);
    }

    /// <summary>
    /// Ticks only TurnStart events; TurnEnd events keep their duration until HandleTurnEndEvents
    /// runs. StartNewTurn calls this once per turn.
    /// </summary>
    public void HandleTurnStartEvents(CombatManager combatManager)
    {
        foreach (CombatEvent c in events)
        {
            if (c.updateType == CombatEvent.UpdateType.TurnStart)
            {
                if (c.UpdateEvent(combatManager))
                {
                    eventsToBeRemoved.Add(c);
                }
            }
        }

        RemoveExpiredEvent();
    }

    /// <summary>
    /// Mirror of HandleTurnStartEvents for TurnEnd events. ManageTurn calls it once every party has
    /// finished, before the turn manager advances.
    /// </summary>
    public void HandleTurnEndEvents(CombatManager combatManager)
    {
        foreach (CombatEvent c in events)
        {
            if (c.updateType == CombatEvent.UpdateType.TurnEnd)
            {
                if (c.UpdateEvent(combatManager))
                {
                    eventsToBeRemoved.Add(c);
                }
            }
        }

        RemoveExpiredEvent();
    }

    /// <summary>
    /// Removes by reference. Clearing afterwards keeps an already removed event from being removed
    /// again on the next pass.
    /// </summary>
    public void RemoveExpiredEvent()
    {
        foreach (CombatEvent c in eventsToBeRemoved)
        {
            events.Remove(c);
        }

        eventsToBeRemoved.Clear();
    }

    public void HandleBattleStartEvents()
    {
    }

    public void HandleBattleEndEvents()
    {
    }

    #endregion
}

/// <summary>
/// Static helpers that append one rich-text line to OverlayHandler.current's log. log takes a
/// color, slog always uses red, and vlog forwards to log only while IsVerbose is set.
/// </summary>
public class CombatLog
{
    /// <summary>
    /// Read at call time by vlog. The roll details from IsAbilityHit go through vlog, so they show
    /// only while this is true.
    /// </summary>
    public static bool IsVerbose = false;

    // log function to be called
    public static void log(string message, RenderHandler.ColorPalette color = RenderHandler.ColorPalette.VeryLightGray)
    {
        OverlayHandler.current.AppendLog(new RichTextBuilder(100).Add(message, color), true);
    }

    public static void slog(string message)
    {
        RichTextBuilder builder = new RichTextBuilder(100);
        OverlayHandler.current.AppendLog(builder.Add(message, RenderHandler.ColorPalette.Red, " "), true);
    }

    public static void vlog(string message)
    {
        if (IsVerbose)
        {
            log(message);
        }
    }

}

/// <summary>
/// Owns the parties, the turn counter and the current playing entity, and drives the turn loop.
/// Most methods index partiesList[0] and partiesList[1] directly, so both parties must be added
/// before a turn starts.
/// </summary>
public class CombatManager
{

    #region Variables

    private static CombatManager instance = null;
    private static readonly object padlock = new object();

    /// <summary>
    /// Creates the shared manager on first access. The lock makes concurrent first accesses get one
    /// instance. The constructor is public, so new CombatManager() elsewhere yields an instance
    /// separate from this one.
    /// </summary>
    public static CombatManager Instance
    {
        get
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new CombatManager();
                }
                return instance;
            }
        }
    }

    /// <summary>
    /// True when every party reports its turn finished. With no parties it also returns true.
    /// </summary>
    public bool IsTurnDone()
    {
        foreach (var item in partiesList)
        {
            if (!item.IsPartyTurnFinished())
            {
                return false;
            }
        }
        return true;
    }

    public List<CombatParty> partiesList { get; set; }
    public int currentTurn { get; set; }
    public CombatManagerMono combatManagerMono;
    public Random random;
    public CombatEntity currentPlayingEntity;
    public CombatEventHandler combatEventHandler;

    #endregion

    #region Constructor

    public CombatManager()
    {

        currentTurn = 0;

        partiesList = new List<CombatParty>();

        random = new Random();

        combatEventHandler = new CombatEventHandler();
    }

    #endregion

    #region Combat Managing Misc

    public const float ANIMATION_DELAY_NONE = 0f;
    public const float ANIMATION_DELAY = 0.3f;
    public const float ANIMATION_DELAY_LONG = 0.5f;
    public const float ANIMATION_DELAY_VERY_LONG = 0.7f;

    public const float ANIMATION_DELAY_SHORT = 0.2f;
    public const float ANIMATION_DELAY_VERY_SHORT = 0.1f;

    /// <summary>
    /// return animation delay for action queue based on the setting
    /// </summary>
    /// <returns></returns>
    public static float GetActionQueueDelay()
    {
        // While the turn manager is processing a turn, no delay is returned, so queued actions run
        // back to back; otherwise the long delay applies.
        if (GameMaster.current.turnManager.isProcessingTurn)
        {
            return ANIMATION_DELAY_NONE;
        }
        else
        {
            return ANIMATION_DELAY_LONG;
        }
    }

    #endregion

    #region Combat Managing Logic

    /// <summary>
    /// add party to parties list
    /// </summary>
    /// <param name="party"></param>
    public void AddParty(CombatParty party)
    {
        partiesList.Add(party);
    }

    /// <summary>
    /// get whos the next in line to to playing in combat
    /// </summary>
    /// <returns>CombatEntity</returns>
    public CombatEntity GetNextPlayingEntity()
    {
        // Each party that still has turns left offers its own next entity, and between two
        // candidates the higher reaction wins. Example: reactions 7 and 4 pick the first.
        // Reactions 5 and 5 pick either with equal odds, since random.Next(0, 2) excludes its
        // upper bound. No candidate, or more than two, yields null. StartNewTurn and ManageTurn
        // use the result without a null check, so some unfinished party must offer an entity.
        List<CombatEntity> nextEntitiesList = new List<CombatEntity>();

        foreach (var item in partiesList)
        {
            if (!item.IsPartyTurnFinished())
            {
                var x = item.GetNextPlayingEntity();

                if (x != null)
                {
                    nextEntitiesList.Add(x);
                }
            }
        }

        CombatEntity workingEntity;

        if (nextEntitiesList.Count == 1)
        {
            workingEntity = nextEntitiesList[0];
        }
        else if (nextEntitiesList.Count == 2)
        {
            if (nextEntitiesList[0].reaction > nextEntitiesList[1].reaction)
            {
                workingEntity = (nextEntitiesList[0]);
            }
            else if (nextEntitiesList[0].reaction < nextEntitiesList[1].reaction)
            {
                workingEntity = (nextEntitiesList[1]);
            }
            else // tie breaker
            {
                workingEntity = (nextEntitiesList[random.Next(0, 2)]);
            }
        }
        else
        {
            Debug.Log("can't find next playing entity");
            workingEntity = (null);
        }

        return workingEntity;
    }

    /// <summary>
    /// The banner is only queued, but currentPlayingEntity changes right away. Code that runs
    /// before the queue reaches the banner already sees the new entity.
    /// </summary>
    public void SetPlayingEntity(CombatEntity entity)
    {
        ActionQueue.current.Add(new EmptyAction(ANIMATION_DELAY_LONG).SetBeginFunc(
            () =>
            {
                CombatLog.log("―" + entity.name + "'s Turn to play―", RenderHandler.ColorPalette.VeryLightGray);

                SplashTextManager.Instance.DisplayFloatText(entity, entity.name + "'s Turn", SplashTextManager.TextMode.Heal);
            }));

        currentPlayingEntity = entity;
    }

    /// <summary>
    /// return 0 if player won
    /// return 1 if player loss
    /// return -1 if combat still ongoing
    /// </summary>
    /// <returns></returns>
    public int IsCombatDone()
    {
        // concretely we can create a delegate to atatch to win or lose condition
        // then create logic to call these delegation
        // thus these function never called everytime on every turn except only when
        // they are attached to the delegation

        int result = -1;

        // Party 0 is checked first, so if both sides are wiped at once the result is a loss (1).
        if (partiesList[0].IsPartyWiped() == true)
        {
            result = 1;
            return result;
        }
        else if (partiesList[1].IsPartyWiped() == true)
        {
            result = 0;
            return result;
        }

        return result;
    }

    /// <summary>
    /// return 0 if player won
    /// return 1 if player loss
    /// return -1 if combat still ongoing
    /// </summary>
    /// <returns></returns>
    public int IsCombatDoneLogic()
    {
        // Same result codes and check order as IsCombatDone, but based on IsPartyWipedLogic.
        // ManageTurn uses this version, while the action queued by EntityDied uses IsCombatDone
        // after the dead entity has been removed.
        int result = -1;

        if (partiesList[0].IsPartyWipedLogic() == true)
        {
            result = 1;
            return result;
        }
        else if (partiesList[1].IsPartyWipedLogic() == true)
        {
            result = 0;
            return result;
        }

        return result;
    }

    /// <summary>
    /// Order: bump the turn, reset both parties' actions, queue the banner, tick turn-start events,
    /// then choose and announce the first entity. The banner lambda reads currentTurn when it runs,
    /// not when it is queued. If OnTurnStart returns true, ManageTurn moves on at once, and
    /// ManageTurn may call StartNewTurn again.
    /// </summary>
    public void StartNewTurn()
    {
        currentTurn += 1;

        // reset parties action
        partiesList[0].ResetEntitiesAction();
        partiesList[1].ResetEntitiesAction();

        ActionQueue.current.Add(new EmptyAction(ANIMATION_DELAY_LONG).SetBeginFunc(
            () =>
        {

            CombatLog.log("*Turn " + currentTurn.ToString() + " Started*", RenderHandler.ColorPalette.VeryLightGray);

            SplashTextManager.Instance.DisplayFloatText("*Turn " + currentTurn.ToString() + " Started*", SplashTextManager.TextMode.Heal);

        }));

        // start up events
        combatEventHandler.HandleTurnStartEvents(this);

        // pick playing entity
        var y = GetNextPlayingEntity();

        SetPlayingEntity(y);

        if (currentPlayingEntity.OnTurnStart())
        {
            // if yes skip turn, check new turn
            ManageTurn();
        }
    }

    /// <summary>
    /// targeting and perform selected ability
    /// </summary>
    /// <param name="target"></param>
    public void UseAbility(CombatEntity target)
    {
        // HandleAbilityTarget turns the selected ability into pending effects on each target.
        // Overwatch is checked before the caster's own effects are applied, so the watchers' shots
        // resolve first.
        var targetUniqueList = CombatEntity.HandleAbilityTarget(currentPlayingEntity, target, partiesList[0].list, partiesList[1].list);

        // check overwatch
        CheckOverwatch(currentPlayingEntity);

        // perform ability

        AppliedEffectsOnTargets(targetUniqueList, currentPlayingEntity.currentSelectedAbility, currentPlayingEntity);

        // When a proficiency charge is consumed, no action is spent, EntityTurnDone is not called,
        // and the caster is tagged action_free_mode. Otherwise one action is spent, the entity's
        // turn is closed and the tag removed. Both paths cast currentPlayingEntity to
        // GameCharacterItem, so the entity must be one.
        if (CheckActionFreePassive(currentPlayingEntity, currentPlayingEntity.currentSelectedAbility))
        {
            (currentPlayingEntity as GameCharacterItem).EnableTag("action_free_mode");

            ActionQueue.current.Add(new EmptyAction(ANIMATION_DELAY_SHORT).SetBeginFunc(
                () =>
                {
                    CombatLog.log(target.name + "'s proficiency allow them to perform this action without ending their turn!",
                      RenderHandler.ColorPalette.VeryLightGray);

                    
                    SplashTextManager.Instance.DisplayFloatText(target, "Proficiency", SplashTextManager.TextMode.Heal);

                }));
        }
        else
        {
            // next turn
            currentPlayingEntity.action -= 1;

            currentPlayingEntity.EntityTurnDone();

            (currentPlayingEntity as GameCharacterItem).DisableTag("action_free_mode");
        }

        // Runs on both paths, to check for victory and to choose who plays next.
        ManageTurn();
    }

    /// <summary>
    /// Spends a charge as a side effect, so calling it twice spends two. The ability's proficiency
    /// tag holds the name of a tag on the caster, and that name plus _CURRENT holds the remaining
    /// charges. Example: with 2 charges the count is set to 1 and the method returns true; with 0
    /// charges nothing changes and it returns false.
    /// </summary>
    public bool CheckActionFreePassive(CombatEntity caster, CombatAbility ability)
    {
        if ((ability as GameItem).IsTag("proficiency"))
        {
            var proficiency = (ability as GameItem).GetTagReadonly("proficiency").GetString();

            if ((caster as GameCharacterItem).IsTag(proficiency))
            {
                var proficiencyQuota = (caster as GameCharacterItem).GetTagReadonly(proficiency + "_CURRENT").GetInt();
                if (proficiencyQuota > 0)
                {
                    (caster as GameCharacterItem).SetTagInt(proficiency + "_CURRENT", proficiencyQuota - 1);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Resolves an ability outside the turn order, as overwatch and retaliation do. It overwrites
    /// the caster's currentSelectedAbility, but it spends no action, ends no turn, does not call
    /// ManageTurn and does not check overwatch.
    /// </summary>
    public void UseAbilityOutsidePlayingTurn(CombatEntity caster, CombatEntity target, CombatAbility castersAbility)
    {
        caster.currentSelectedAbility = castersAbility;
        var targetUniqueList = CombatEntity.HandleAbilityTarget(caster, target,
            partiesList[0].list, partiesList[1].list);

        AppliedEffectsOnTargets(targetUniqueList, castersAbility, caster);
    }

    /// <summary>
    /// Only abilities flagged triggerOverwatch provoke overwatch. The adverse party is copied
    /// before looping, so changes to that party during the reactions do not affect the loop. The
    /// caster's isDeadLogic is checked again for each watcher, so once the caster is logically dead
    /// the remaining watchers hold fire.
    /// </summary>
    public void CheckOverwatch(CombatEntity originalCaster)
    {
        if (!originalCaster.currentSelectedAbility.triggerOverwatch)
        {
            return;
        }

        int adverseTeamNumber = originalCaster.getAdverseTeam();
        List<CombatEntity> workingEntities = new List<CombatEntity>();
        workingEntities.AddRange(partiesList[adverseTeamNumber].list);

        foreach (var workingEntity in workingEntities)
        {
            if (workingEntity.HasEffectType(CombatAbilityEffect.EffectType.setOverwatch) && !workingEntity.isDead && !(originalCaster as GameCharacterItem).isDeadLogic)
            {

                ActionQueue.current.Add(new EmptyAction(ANIMATION_DELAY_LONG).SetBeginFunc(
                    () =>
                    {
                        CombatLog.log(originalCaster.name + " triggers " + workingEntity.name + "'s overwatch!", RenderHandler.ColorPalette.VeryLightGray);

                        SplashTextManager.Instance.DisplayFloatText(workingEntity, "Overwatch Triggered", SplashTextManager.TextMode.Buffed);
                    }));

                var ability = workingEntity.GetEntityWeaponAbility();
                ability.triggerOverwatch = false;

                UseAbilityOutsidePlayingTurn(workingEntity, originalCaster, ability);
            }
        }
    }

    /// <summary>
    /// Rolls rng in 0..99, since UnityEngine.Random.Range excludes its int maximum, and splits the
    /// roll into bands. With dodge 0 or more, a roll below missChance misses, a roll below
    /// missChance + dodge is dodged, and anything higher hits. Example: accuracy 85 and dodge 10
    /// give missChance 15 and total 25; a roll of 7 misses, 20 is dodged and 60 hits. With accuracy
    /// 110 and dodge 20, missChance is -10, so rolls 0..9 are dodged and the rest hit.
    /// </summary>
    public static bool IsAbilityHit(CombatEntity caster, CombatAbility ability, CombatEntity target)
    {
        int rng = UnityEngine.Random.Range(0, 100);

        int accuracy = caster.accuracyPercentage + ability.bonusAccuracy;
        int missChance = (100 - accuracy);
        
        int totalMissChance = (missChance +
            target.dodge);

        float delay = ANIMATION_DELAY_NONE;

        // A total miss chance of zero or less, or an always-accurate ability, hits without a roll
        // check. The log lambda captures missChance after it is set to 0, so it reports 0.
        if (totalMissChance <= 0 || ability.IsAlwaysAccurate())
        {
            missChance = 0;

            ActionQueue.current.Add(new EmptyAction(delay).SetBeginFunc(
                () =>
                {
                    CombatLog.vlog(caster.name + "'s ability connected by rolling a " + rng.ToString() + ", they needed at least " + missChance.ToString() + " to connect.");
                }));

            return true;
        }

        if (target.dodge >= 0)
        {
            if (rng < missChance)
            {
                ActionQueue.current.Add(new EmptyAction(delay).SetBeginFunc(
                    () =>
                    {

                        CombatLog.log(caster.name + " missed!", RenderHandler.ColorPalette.VeryLightGray);

                        CombatLog.vlog("they rolled a " + rng.ToString() + ", they needed at least " + totalMissChance.ToString() + " to connect.");
                    }));

                return false;
            }
            else if (rng < (missChance + target.dodge))
            {
                ActionQueue.current.Add(new EmptyAction(delay).SetBeginFunc(
                    () =>
                    {

                        CombatLog.log(target.name + " dodged!", RenderHandler.ColorPalette.VeryLightGray);

                        CombatLog.vlog("they rolled a " + rng.ToString() + ", they needed at least " + totalMissChance.ToString() + " to connect.");
                    }));

                return false;
            }
            else
            {
                // hit, no message

                ActionQueue.current.Add(new EmptyAction(delay).SetBeginFunc(
                    () =>
                    {
                        CombatLog.vlog(caster.name + "'s ability connected by rolling a " + rng.ToString() + ", they needed at least " + totalMissChance.ToString() + " to connect.");
                    }));

                return true;
            }
        }
        else
        {
            // Negative dodge shrinks the miss band instead of adding a dodge band. Example:
            // missChance 15 and dodge -5 give a miss on 0..9, a hit with the low-dodge message on
            // 10..14, and a silent hit from 15 up. These messages use the long delay, while the
            // other branches use zero delay.
            if (rng < (missChance + target.dodge))
            {
                ActionQueue.current.Add(new EmptyAction(ANIMATION_DELAY_LONG).SetBeginFunc(
                () =>
                {
                    CombatLog.log(caster.name + " missed!", RenderHandler.ColorPalette.VeryLightGray);

                    CombatLog.vlog("they rolled a " + rng.ToString() + ", they needed at least " + totalMissChance.ToString() + " to connect.");

                }));

                return false;
            }
            else if (rng < missChance)
            {
                ActionQueue.current.Add(new EmptyAction(ANIMATION_DELAY_LONG).SetBeginFunc(
                    () =>
                    {
                        CombatLog.log(caster.name + " hit due to " + target.name + "'s low dodge!", RenderHandler.ColorPalette.VeryLightGray);

                        CombatLog.vlog(caster.name + "'s ability connected by rolling a " + rng.ToString() + ", they needed at least " + totalMissChance.ToString() + " to connect.");
                    }));


                return true;
            }
            else
            {
                // hit, no message

                ActionQueue.current.Add(new EmptyAction(ANIMATION_DELAY_LONG).SetBeginFunc(
                                    () =>
                                    {
                                        CombatLog.vlog(caster.name + "'s ability connected by rolling a " + rng.ToString() + ", they needed at least " + totalMissChance.ToString() + " to connect.");
                                    }));

                return true;
            }
        }
    }

    /// <summary>
    /// Fires when the receiver carries setRetaliate, both entities pass the death checks, and they
    /// are on opposite teams. AppliedEffectsOnTargets calls it for every target, hit or miss. The
    /// counterattack goes back through AppliedEffectsOnTargets, which calls this again with the
    /// roles swapped, so a caster that also retaliates answers in turn while both still qualify.
    /// </summary>
    public void CheckRetalation(CombatEntity originalCaster, CombatEntity originalReceiver)
    {
        if (originalReceiver.HasEffectType(CombatAbilityEffect.EffectType.setRetaliate) && !originalCaster.isDead && !(originalCaster as GameCharacterItem).isDeadLogic && !(originalReceiver as GameCharacterItem).isDeadLogic && !IsSameTeam(originalCaster, originalReceiver))
        {

            ActionQueue.current.Add(new EmptyAction(ANIMATION_DELAY_LONG).SetBeginFunc(
           () =>
           {
               CombatLog.log(originalReceiver.name + " retaliate against " + originalCaster.name + "!", RenderHandler.ColorPalette.VeryLightGray);

               SplashTextManager.Instance.DisplayFloatText(originalReceiver, "Retaliate Triggered", SplashTextManager.TextMode.Buffed);

           }));

            var ability = originalReceiver.GetEntityWeaponAbility();
            ability.triggerOverwatch = false;

            UseAbilityOutsidePlayingTurn(originalReceiver, originalCaster, ability);
        }
    }

    /// <summary>
    /// encampasses checking winning condition and all kind of stuff
    ///
    /// if playing entity not in 0, it is because of end turn. in this case
    /// 1. go back 0, then find another playing entity (this is the only case reset playing entity not called)
    /// 2. after that, check win condition
    /// 3. else, then trigger effects
    /// 4. then call end turn again, automatically, searching for playing entity
    /// </summary>
    public void ManageTurn()
    {
        // check winning condition
        var result = IsCombatDoneLogic();
        // When combat is finished (0 or 1), this method does nothing more. Cleanup is driven by
        // the action that EntityDied queues.
        if (result != 0 && result != 1)
        {
            // check end of turn
            if (IsTurnDone() == false)
            {
                var x = GetNextPlayingEntity();

                bool isAgainTrigger = false;

                // When the picked entity carries action_free_mode, the tag is cleared and x
                // becomes currentPlayingEntity directly, so no turn banner is queued and OnTurnStart
                // does not run again. Expects x to be a non-null GameCharacterItem.
                if ((x as GameCharacterItem).IsTag("action_free_mode"))
                {
                    (x as GameCharacterItem).DisableTag("action_free_mode");
                    currentPlayingEntity = x;
                }
                else
                {
                    // update highlighting info overlay
                    SetPlayingEntity(x);
                    // check whether playing entity is stunned/losts of agency
                    isAgainTrigger = currentPlayingEntity.OnTurnStart();
                }

                // A true result from OnTurnStart means that entity's turn is already over, so the
                // method recurses to pick the next one. On false it returns, and the entity stays
                // currentPlayingEntity until UseAbility is called.
                if (isAgainTrigger)
                {
                    ManageTurn();
                }
            }
            else
            {
                // Once every party is done, turn-end events tick first. Then the turn manager
                // advances and StartNewTurn begins the next turn, which may itself call
                // ManageTurn.
                combatEventHandler.HandleTurnEndEvents(this);

                GameMaster.current.turnManager.NextTurn();
                StartNewTurn();
            }
        }
    }

    /// <summary>
    /// Resets only party 0's actions before choosing an entity, then sets the turn counter to zero.
    /// Party 1 and the event list are left as they are.
    /// </summary>
    public void Reset()
    {
        partiesList[0].ResetEntitiesAction();
        var x = GetNextPlayingEntity();
        SetPlayingEntity(x);

        currentTurn = 0;
    }

    /// <summary>
    /// thisd function call the 'hose function to be called after combat ends
    /// down the line. this function track all things that happen during combat logic
    /// eg. add certain penlaty to player,adding/swapping new crew etc
    /// </summary>
    /// <param name="winningTeam"></param>
    public void PostCombatCleanup(int winningTeam)
    {
        // Only a win by team 0 resets and cleans up party 0; any other value just logs.
        CombatLog.log("Combat finished, team " + winningTeam.ToString() + " Won.", RenderHandler.ColorPalette.Yellow);

        if (winningTeam == 0)
        {
            // player win
            partiesList[0].ResetEntitiesAction();
            partiesList[0].AfterBattleCleanUp();
        }
    }

    /// <summary>
    /// called when an entity dies by gamecharacter entity logic
    /// - start a delay for animation
    /// - remove from total parties list also the actual list
    /// </summary>
    public void EntityDied(CombatEntity diedEntity)
    {
        // we use delay to keep this function down until after the current entity animation is finished

        ActionQueue.current.Add(new EmptyAction(ANIMATION_DELAY_LONG).SetBeginFunc(
            () =>
            {
                // Runs when the action queue reaches it, after the long delay; until then the dead
                // entity stays in its party list. It is removed from both parties by reference,
                // and the wipe check here uses IsCombatDone, not the Logic version.
                partiesList[0].RemoveMember(diedEntity);
                partiesList[1].RemoveMember(diedEntity);

                int result = IsCombatDone();
                if (result == 0 || result == 1)
                {
                    PostCombatCleanup(result);
                }
            }));
    }

    /// <summary>
    /// Returns a new list, party 0 first and then party 1, so callers may remove from it without
    /// touching the parties. Its capacity is preset to the combined size.
    /// </summary>
    public List<CombatEntity> GetMergeParty()
    {
        List<CombatEntity> mergeParty = new List<CombatEntity>
            (partiesList[0].list.Count + partiesList[1].list.Count);

        mergeParty.AddRange(partiesList[0].list);
        mergeParty.AddRange(partiesList[1].list);

        return mergeParty;
    }

    /// <summary>
    /// called when the playing entity select an ability in combat
    /// to set playingentity/entity ability to that selected ability
    /// and to highlight possible target on combat screen
    /// </summary>
    /// <param name="combatAbility"></param>
    public void ChangePlayingEntityAbility(CombatAbility combatAbility)
    {
        currentPlayingEntity.SelectAbility(combatAbility);
    }

    /// <summary>
    /// Judges only the first effect's target type, so the selected ability needs at least one
    /// effect. Enemy types reject allies, friendly types reject enemies, and the except-self type
    /// also rejects the caster. Any other type, such as all or self, accepts every entity.
    /// </summary>
    public bool IsTargetValid(CombatEntity entity)
    {
        CombatAbilityEffect.TargetType targetType = currentPlayingEntity.GetSelectedAbility().effects[0].abilityTargetType;

        if (targetType == CombatAbilityEffect.TargetType.singleEnemy)
        {
            if (IsSameTeam(currentPlayingEntity, entity))
            {
                return false;
            }
        }
        else if (targetType == CombatAbilityEffect.TargetType.allEnemy)
        {
            if (IsSameTeam(currentPlayingEntity, entity))
            {
                return false;
            }
        }
        else if (targetType == CombatAbilityEffect.TargetType.singleFriendly)
        {
            if (!IsSameTeam(currentPlayingEntity, entity))
            {
                return false;
            }
        }
        else if (targetType == CombatAbilityEffect.TargetType.singleFriendlyExceptSelf)
        {
            if (!IsSameTeam(currentPlayingEntity, entity) || entity == currentPlayingEntity)
            {
                return false;
            }
        }
        else if (targetType == CombatAbilityEffect.TargetType.allFriendly)
        {
            if (!IsSameTeam(currentPlayingEntity, entity))
            {
                return false;
            }
        }


        return true;
    }

    /// <summary>
    /// return true if the character is same team
    /// </summary>
    public static bool IsSameTeam(CombatEntity entity1, CombatEntity entity2)
    {
        // Team is decided by isPlayerControlled alone: two entities are allies when the flag
        // matches, whichever party list they sit in.
        if (entity1.isPlayerControlled && entity2.isPlayerControlled)
        {
            return true;
        }
        else if (entity1.isPlayerControlled == false && entity2.isPlayerControlled == false)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// use only at managenextturn
    /// </summary>
    /// <param name="workingEntity"></param>
    /// <returns></returns>
    public bool HandleStunnedPlayingEntity(CombatEntity workingEntity)
    {
        // A stunned entity spends one action and has its turn closed before ManageTurn picks the
        // next entity. The true result tells the caller the turn was used up here.
        if (workingEntity.IsStunned())
        {
            // lost action
            workingEntity.action -= 1;

            ActionQueue.current.Add(new EmptyAction(ANIMATION_DELAY_LONG).SetBeginFunc(
            () =>
            {
                CombatLog.log(workingEntity.name + "'s stunned and lost their turn!", RenderHandler.ColorPalette.VeryLightGray);

                SplashTextManager.Instance.DisplayFloatText(workingEntity, "Stunned", SplashTextManager.TextMode.Stun);
            }));

            // next
            workingEntity.EntityTurnDone();

            ManageTurn();

            return true;
        }

        return false;
    }

    /// <summary>
    /// use only by managenextturn
    /// </summary>
    /// <param name="workingEntity"></param>
    /// <returns></returns>
    public bool HandleLostofAgencyEntity(CombatEntity workingEntity)
    {
        // This line is logged at once instead of through the action queue, so it can appear before
        // earlier queued messages. The random target may be an ally. UseAbility then spends the
        // action and calls ManageTurn itself.
        if (workingEntity.HasEffectType(CombatAbilityEffect.EffectType.berserk))
        {
            // attack somebody at random
            CombatLog.log(workingEntity.name + " is berserk and decided to attack randomly", RenderHandler.ColorPalette.VeryLightGray);

            ChangePlayingEntityAbility(workingEntity.GetEntityWeaponAbility());

            UseAbility(GetRandomTargetExceptSelf(workingEntity));

            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies the same effect object to every entity in both parties, caster included, with no hit
    /// roll.
    /// </summary>
    public void AppliedCombatEffectToAll(CombatAbilityEffect effect, CombatEntity caster)
    {
        foreach (var item in GetMergeParty())
        {
            item.AppliedCombatEffect(effect, caster);
        }
    }

    /// <summary>
    /// used by hostile entity to target character
    /// </summary>
    /// <returns></returns>
    public CombatEntity GetRandomTargetExceptSelf(CombatEntity entity)
    {
        // Works on the merged copy, so removing the entity leaves the parties unchanged. Example:
        // with 4 entities in total, 3 candidates remain, each equally likely. If the entity is
        // alone, it is returned as its own target.
        List<CombatEntity> totalList = GetMergeParty();

        totalList.Remove(entity);

        if (totalList.Count == 0)
        {
            return entity;
        }

        return totalList[random.Next(0, totalList.Count)];
    }

    /// <summary>
    /// The currentPlayingEntity parameter hides the field of the same name, so overwatch and
    /// retaliation casters are used here, not the turn owner. Each target gets its own hit roll. On
    /// a hit, every pending effect is applied repeat times, each time from a directory entry whose
    /// value is resolved separately, and only if both entities are alive and the apply chance
    /// succeeds. Example: repeat 3 means three resolutions and three apply rolls.
    /// </summary>
    public void AppliedEffectsOnTargets(List<CombatEntity> targetEntityUniqueList, CombatAbility ability, CombatEntity currentPlayingEntity)
    {
        // perform ability's effects to targets
        foreach (var targetedEntity in targetEntityUniqueList)
        {
            Debug.Log(currentPlayingEntity.name + " use " + ability.name + " on " + targetedEntity.name);

            if (IsAbilityHit(currentPlayingEntity, ability, targetedEntity) == true)
            {
                foreach (var effect in targetedEntity.abilityEffectsToBeApplied)
                {
                    for (int count = 0; count < effect.repeat; count++)
                    {
                        CombatAbilityEffect abilityEffect = DirectoryMaster.CombatAbilityEffect
                            (effect.identifier).CopyFrom(effect);

                        // use the duplicate so we arent overwriting the original db
                        abilityEffect.value = abilityEffect.ResolveValue();

                        // dice roll logic
                        if (!targetedEntity.isDead && !currentPlayingEntity.isDead &&
                            abilityEffect.RollApplyChance())
                        {
                            targetedEntity.AppliedCombatEffect(abilityEffect, currentPlayingEntity);

                            // not in combat
                            if (!GameMaster.current.raidManager.IsInCombat())
                            {
                                // Runs only when raidManager reports no combat: the effect is
                                // updated at once and the character is validated.
                                targetedEntity.ForceUpdateThisEffect(abilityEffect);

                                (targetedEntity as GameCharacterItem).Validate();
                            }
                        }
                    }

                }

                targetedEntity.abilityEffectsToBeApplied.Clear();
            }
            else // if hit miss/dodge
            {
                ActionQueue.current.Add
                    (new EmptyAction(ANIMATION_DELAY_LONG).SetBeginFunc(() =>
                    {
                        SplashTextManager.Instance.DisplayFloatText(targetedEntity,
                             "Missed!", SplashTextManager.TextMode.Miss);
                    }));
            }

            // Clearing on both paths keeps entries queued for a missed target from carrying into
            // the next ability aimed at it.
            targetedEntity.abilityEffectsToBeApplied.Clear();

            // retaliation is like an overwatch, but it trigger whenever you get hit.
            CheckRetalation(currentPlayingEntity, targetedEntity);

        }
    }

    #endregion
}

public class CombatManagerMono : MonoBehaviour
{
}
