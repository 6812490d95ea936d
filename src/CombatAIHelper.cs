using System;
using System.Collections.Generic;

// Helper class for AI routine actions during combat.
public class CombatAIHelper
{
    // Picks a random string from a list.
    public static string GetOneFromList(string[] list)
    {
        // The int overload of Random.Range excludes the upper bound, so the index is always valid;
        // an empty array throws.
        return list[UnityEngine.Random.Range(0, list.Length)];
    }

    // Gets all GameCharacterItem entities of a specific team that have active effects matching the list.
    public static List<GameCharacterItem> FindTargetWithEffectActive(CombatManager combatManager, CombatEntity entity, string[] listEffect, bool getTargetFromOtherTeam)
    {
        int teamIndex = entity.getTeam();
        if (getTargetFromOtherTeam)
        {
            teamIndex = entity.getAdverseTeam();
        }
        List<CombatEntity> partyList = combatManager.partiesList[teamIndex].list;
        List<GameCharacterItem> gameCharacterItemList = new List<GameCharacterItem>();
        // Every entry in the party list must be a GameCharacterItem, or the cast in this loop
        // throws.
        foreach (GameCharacterItem gameCharacterItem in partyList)
        {
            if (gameCharacterItem.HaveEffects(listEffect))
            {
                gameCharacterItemList.Add(gameCharacterItem);
            }
        }
        return gameCharacterItemList;
    }

    // Searches for the most wounded GameCharacterItem target on the same team.
    public static GameCharacterItem FindMostWounded(CombatManager combatManager, CombatEntity entity)
    {
        int teamIndex = entity.getTeam();
        List<CombatEntity> partyList = combatManager.partiesList[teamIndex].list;
        // Throws on an empty party. Ties keep the earlier entry because the comparison is strict.
        GameCharacterItem mostWounded = (GameCharacterItem)partyList[0];
        foreach (CombatEntity item in partyList)
        {
            if (item.health < mostWounded.health)
            {
                mostWounded = (GameCharacterItem)item;
            }
        }
        // Returns null when even the lowest health on the team is 65 or more.
        if (mostWounded.health < 65)
        {
            return mostWounded;
        }
        return null;
    }

    // Gets a random target from the provided list, weighted by priority.
    public static CombatEntity getPriorityTarget(List<GameCharacterItem> list)
    {
        int sumPriority = 0;
        foreach (CombatEntity combatEntity in list)
        {
            sumPriority += combatEntity.priority;
        }
        // The roll runs from 0 to sumPriority - 1. Example: priorities 2 and 3 give rolls 0 to 4;
        // rolls 0 to 2 pick the first and 3 to 4 the second. An empty list returns null.
        int maxPriority = UnityEngine.Random.Range(0, sumPriority);
        int accumulated = 0;
        foreach (CombatEntity combatEntity2 in list)
        {
            if (maxPriority <= accumulated + combatEntity2.priority)
            {
                return combatEntity2;
            }
            accumulated += combatEntity2.priority;
        }
        return null;
    }

    // Gets the priority target for the given entity, from the same or adverse team.
    public static CombatEntity getPriorityTarget(CombatManager combatManager, CombatEntity entity, bool getTargetFromOtherTeam = true)
    {
        if (getTargetFromOtherTeam)
        {
            return combatManager.partiesList[entity.getAdverseTeam()].getPriorityTarget();
        }
        return combatManager.partiesList[entity.getTeam()].getPriorityTarget();
    }

    // Increments and returns the current AI stage of the character item.
    public static int CheckStage(GameCharacterItem gci)
    {
        if (gci.IsTag("ai_stage"))
        {
            // Each call advances the stage: the first call returns 1, the next 2, and so on.
            int stage = gci.GetTagInt("ai_stage") + 1;
            gci.SetTagInt("ai_stage", stage);
            return stage;
        }
        gci.EnableTag("ai_stage", false);
        int initialStage = 1;
        gci.SetTagInt("ai_stage", initialStage);
        return initialStage;
    }

    // Resets the AI stage of the character item to zero.
    public static void ResetStage(GameCharacterItem gci)
    {
        // Setting 0 means the next CheckStage returns 1.
        int initialStage = 0;
        if (gci.IsTag("ai_stage"))
        {
            gci.SetTagInt("ai_stage", initialStage);
            return;
        }
        gci.EnableTag("ai_stage", false);
        gci.SetTagInt("ai_stage", initialStage);
    }

    // This is an AI helper method to use a piece of equipment on a target.
    public static bool AITryFindAndUse(GameCharacterItem gci, CombatManager combatManager, string identifier, CombatEntity target, bool isConsumeItem = false)
    {
        GameItem gameItem = GraphUtils.FindChildType<GameItem>(gci, (GameItem item) =>
        {
            return item.identifier == identifier;
        });
        if (gameItem == null)
        {
            return false;
        }
        // The item must be made the playing ability before UseAbility, which acts with whatever
        // ability is current.
        combatManager.ChangePlayingEntityAbility(gameItem);
        combatManager.UseAbility(target);
        // Expelled only after use, so the item is still held while the ability resolves; an item
        // with no inventory is not expelled.
        if (isConsumeItem)
        {
            gameItem.parentInventory?.Expel(gameItem);
        }
        return true;
    }

    // Returns the team list minus the entity itself (so they don't target themselves).
    public static List<CombatEntity> GetTeamListExceptSelf(GameCharacterItem gci, CombatManager combatManager)
    {
        List<CombatEntity> list = combatManager.partiesList[gci.getTeam()].list;
        List<CombatEntity> list2 = new List<CombatEntity>();
        foreach (CombatEntity next in list)
        {
            // Casting to object forces a reference comparison, so an overloaded equality operator
            // cannot drop or keep the wrong entry.
            if ((object)next != (object)gci)
            {
                list2.Add(next);
            }
        }
        return list2;
    }

    // Use a GameItem on a target GameCharacterItem.
    public static bool UseItemOnTarget(CombatManager combatManager, GameItem gameItem, GameCharacterItem target, bool expel)
    {
        // Returns true whatever the ability's outcome; only the call order is guaranteed.
        combatManager.ChangePlayingEntityAbility(gameItem);
        combatManager.UseAbility(target);
        if (expel)
        {
            gameItem.parentInventory?.Expel(gameItem);
        }
        return true;
    }
}
