/*
 * Holds one side of a battle as a list of CombatEntity members plus a flag saying whether it is
 * the player side. CombatMaster builds each party by setting that flag and then adding members,
 * and AddMember copies the flag onto each member's isPlayerControlled. Turn order inside the party
 * comes from each member's action and reaction values. AI targeting helpers pick a member by
 * weighted priority or by lowest health.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatParty
{
    public List<CombatEntity> list { get; set; }
    public bool isPlayerTeam { get; set; }

    public CombatParty()
    {
        list = new List<CombatEntity>();
    }

    public bool IsPartyWiped()
    {
        // Counts only list membership, so members still in the list count as present whatever
        // their isDeadLogic flag.
        if (list.Count == 0)
        {
            return true;
        }
        return false;
    }

    // the logic layer to determine if party wiped
    public bool IsPartyWipedLogic()
    {
        if (list.Count == 0)
        {
            return true;
        }
        // Each member is cast to GameCharacterItem to read isDeadLogic, so a member that is not a
        // GameCharacterItem makes this throw InvalidCastException. An empty party counts as wiped
        // before any cast.
        foreach (var entity in list)
        {
            if (!((GameCharacterItem)entity).isDeadLogic)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsPartyTurnFinished()
    {
        // Finished once the action values of all members sum to zero; for example, actions 1, 0, 0
        // sum to 1, so the party still has a turn to play.
        int totalAction = 0;
        foreach (CombatEntity entity in list)
        {
            totalAction += entity.action;
        }
        // When totalAction == 0
        // that means everyone in the party is done playing
        if (totalAction == 0)
        {
            return true;
        }
        return false;
    }

    // this one only looks at action, not cooldown since AIs do not track cooldown atm
    public CombatEntity GetNextPlayingEntity()
    {
        CombatEntity cur = null;
        // Picks the living member with action left and the highest reaction. The strict comparison
        // keeps the earlier member on ties, so reactions 5, 8, 8 choose the second member. Returns
        // null when no member qualifies.
        int curReaction = int.MinValue;
        foreach (CombatEntity elem in list)
        {
            if (
                elem.action > 0
                && elem.reaction > curReaction
                && !((GameCharacterItem)elem).isDeadLogic
            )
            {
                cur = elem;
                curReaction = elem.reaction;
            }
        }
        return cur;
    }

    public void AddMember(CombatEntity newMember)
    {
        // isPlayerTeam has to be set before members are added, because each member takes its
        // isPlayerControlled value from it here.
        if (isPlayerTeam)
        {
            newMember.isPlayerControlled = true;
        }
        else
        {
            newMember.isPlayerControlled = false;
        }
        list.Add(newMember);
    }

    public CombatEntity RemoveMember(CombatEntity elem)
    {
        // Returns the removed member, or null when it was not in the party.
        if (list.Contains(elem))
        {
            list.Remove(elem);
            return elem;
        }
        return null;
    }

    public void ResetEntitiesAction()
    {
        foreach (CombatEntity elem in list)
        {
            elem.resetCurrentAction();
        }
    }

    public void AfterBattleCleanUp()
    {
        foreach (CombatEntity elem in list)
        {
            elem.CleanUpProficiency();
        }
    }

    // get priority target by weighted randoms
    // higher priority means more likely to be targetted
    public CombatEntity getPriorityTarget()
    {
        int priorSum = 0;
        foreach (CombatEntity elem in list)
        {
            priorSum += elem.priority;
        }

        // Random.Range with int arguments excludes the upper bound, so the roll lies in
        // 0..priorSum-1. For example, priorities 2, 3, 5 sum to 10: rolls 0-1 pick the first
        // member, 2-4 the second and 5-9 the third. Dead members are weighted like any other.
        int randomNum = UnityEngine.Random.Range(0, priorSum);

        int curSum = 0;
        foreach (CombatEntity elem in list)
        {
            if (randomNum < curSum + elem.priority)
            {
                return elem;
            }
            curSum += elem.priority;
        }

        return null;
    }

    public CombatEntity getLowestHealthEntity()
    {
        // Only a strictly lower health replaces the current pick, so ties keep the earlier member.
        // An empty party yields null, and dead members are not skipped.
        CombatEntity tempEntity = null;
        foreach (CombatEntity elem in list)
        {
            if (tempEntity == null)
            {
                tempEntity = elem;
            }
            else if (tempEntity.health > elem.health)
            {
                tempEntity = elem;
            }
        }
        return tempEntity;
    }
}
