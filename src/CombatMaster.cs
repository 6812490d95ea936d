/*
 * Runs one combat encounter on top of the shared CombatManager singleton. The constructor puts the
 * player party in slot 0 and the enemy party in slot 1 of the manager's parties list, then logs
 * the start and resets the manager. A player-controlled turn takes two calls. SetNextAction checks
 * the caster and target and remembers the target. Next then uses the ability and keeps resolving
 * AI-controlled entities and entities for which IsEntityLostOfAgency is true, until a
 * player-controlled entity with agency is up or combat ends. The pending target lives only in
 * currentCombatTarget, and every Next call that gets past its null check clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatMaster
{
    /// <summary>
    /// Taken from CombatManager.Instance, so every CombatMaster shares one manager and its parties
    /// list, and a new CombatMaster replaces the parties a previous one installed.
    /// </summary>
    public CombatManager combatManager;
    /// <summary>
    /// Target picked by the last successful SetNextAction; null means nothing is pending, so Next
    /// will not use an ability for the player.
    /// </summary>
    private CombatEntity currentCombatTarget;

    public CombatMaster(
        List<CombatEntity> playerTeam,
        List<CombatEntity> enemyTeam
    )
    {
        // init default parties
        combatManager = CombatManager.Instance;
        // The player team must go in first, because SetEnemyTeam throws when the parties list is
        // still empty.
        SetPlayerTeam(playerTeam);
        SetEnemyTeam(enemyTeam);
        // Runs only after both parties are in place, so the manager is reset with the new teams.
        Reset();
    }

    public CombatEntity WhichCurrentPlayer()
    {
        return combatManager.currentPlayingEntity;
    }

    // -1 means not done, 0 means players won, 1 means enemy won
    public bool IsCombatDone()
    {
        // CombatManager.IsCombatDone is called once per comparison; any result other than 0 or 1,
        // such as -1, counts as still running.
        if (
            combatManager.IsCombatDone() == 0
            || combatManager.IsCombatDone() == 1
        )
        {
            return true;
        }
        return false;
    }

    // returns true and sets the appropriate data if action is successfully selected
    public bool SetNextAction(
        CombatEntity caster,
        CombatAbility ability,
        CombatEntity target
    )
    {
        // assert that caster is in fact the current caster
        if (combatManager.currentPlayingEntity != caster)
        {
            // Only the entity whose turn it is may queue an action, and nothing is changed on this
            // path.
            return false;
        }

        // set the ability
        CombatAbility prevAbility = caster.currentSelectedAbility;
        // The new ability is set before the target check and put back to prevAbility if the target
        // is rejected, so a failed call leaves the caster's selection as it was.
        caster.currentSelectedAbility = ability;

        // assert that target is acceptable
        if (!combatManager.IsTargetValid(target))
        {
            caster.currentSelectedAbility = prevAbility;
            return false;
        }

        // store current target
        currentCombatTarget = target;
        // The target is only stored here; the ability is not used until Next confirms it.
        return true;
    }

    // player confirms action
    // AI automatically selects ability
    //
    // if list of players is depleted, returns false
    // returns true otherwise
    public bool Next()
    {
        if (combatManager.currentPlayingEntity == null)
        {
            // Returns before the stored target is cleared, so a pending target survives this early
            // exit.
            return false;
        }

        bool res = false;

        // The stored action is used only if a target was set and the entity has agency; otherwise
        // the turn falls through to the loop below. The stored target is dropped either way.
        if (
            combatManager.currentPlayingEntity.isPlayerControlled
            && currentCombatTarget != null
            && !combatManager.currentPlayingEntity.IsEntityLostOfAgency()
        )
        {
            combatManager.UseAbility(currentCombatTarget);
            res = true;
        }
        currentCombatTarget = null;

        // Resolves turns that need no input. It stops when a player-controlled entity with agency
        // holds the turn, when the player party at slot 0 is empty, or when combat is done.
        while (
            !combatManager.currentPlayingEntity.isPlayerControlled
            || combatManager.currentPlayingEntity.IsEntityLostOfAgency()
        )
        {
            if (combatManager.currentPlayingEntity.IsEntityLostOfAgency())
            {
                CombatEntity cur = combatManager.currentPlayingEntity;
                bool isAction = false;
                if (!isAction)
                {
                    // The stunned handler is tried first, and HandleLostofAgencyEntity runs only
                    // when it returns false.
                    isAction = combatManager.HandleStunnedPlayingEntity(cur);
                }
                if (!isAction)
                {
                    isAction = combatManager.HandleLostofAgencyEntity(cur);
                }
                res = true;
            }
            else
            {
                // AI turns are played only while the player party at slot 0 still has members;
                // with it empty the loop breaks without acting.
                if (combatManager.partiesList[0].list.Count > 0)
                {
                    combatManager.currentPlayingEntity.combatAI.PlayNextAction(
                        combatManager,
                        combatManager.currentPlayingEntity
                    );
                    res = true;
                }
                else
                {
                    break;
                }
            }

            // A result above -1 ends the loop even if more AI turns remain.
            if (combatManager.IsCombatDone() > -1)
            {
                break;
            }
        }

        // The action queue is advanced once per Next call, after all the turns above have been
        // resolved.
        ActionQueue.current.Next();
        return res;
    }

    // ================================================
    //
    // adders & deleters

    private void Reset()
    {
        CombatLog.log(
            "Combat started, turn " + 0,
            RenderHandler.ColorPalette.VeryLightGray
        );
        combatManager.Reset();
    }

    private void SetPlayerTeam(List<CombatEntity> list)
    {
        CombatParty newParty = new CombatParty();
        newParty.isPlayerTeam = true;
        foreach (CombatEntity elem in list)
        {
            newParty.AddMember(elem);
        }

        // Slot 0 holds the player party: it is appended on the first call and overwritten on later
        // ones.
        if (combatManager.partiesList.Count == 0)
        {
            combatManager.AddParty(newParty);
        }
        else
        {
            combatManager.partiesList[0] = newParty;
        }
    }

    private void SetEnemyTeam(List<CombatEntity> list)
    {
        CombatParty newParty = new CombatParty();
        newParty.isPlayerTeam = false;
        foreach (CombatEntity elem in list)
        {
            newParty.AddMember(elem);
        }

        // Slot 1 holds the enemy party: with only the player party present it is appended, with no
        // parties this throws, and with two or more slot 1 is replaced.
        if (combatManager.partiesList.Count == 1)
        {
            combatManager.AddParty(newParty);
        }
        else if (combatManager.partiesList.Count == 0)
        {
            throw new UnityException(
                "you need to add player team before adding enemy team to the combatManager!"
            );
        }
        else
        {
            combatManager.partiesList[1] = newParty;
        }
    }
}
