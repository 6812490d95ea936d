/*
 * Runs one turn for an AI-controlled combat entity. A CustomHandleTurn delegate runs when it is
 * set; otherwise the entity's weapon ability is used on the priority target of the first party.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class CombatAI
{
    private CombatManager combatManager;
    private CombatEntity parentEntity;

    /// <summary>
    /// Optional per-entity turn logic; null selects the default weapon attack.
    /// </summary>
    public Action<CombatManager, CombatEntity> CustomHandleTurn;
    public CombatAI()
    {
    }

    void DefaultHandleTurn(CombatManager combatManager, CombatEntity entity)
    {
        combatManager.ChangePlayingEntityAbility(entity.GetEntityWeaponAbility());
        combatManager.UseAbility(combatManager.partiesList[0].getPriorityTarget());
    }

    public void PlayNextAction(CombatManager combatManager, CombatEntity entity) {
        if (CustomHandleTurn == null) DefaultHandleTurn(combatManager, entity);
        else
        {
            try
            {
                CustomHandleTurn(combatManager, entity);
            }
            catch (Exception e){
                // Any exception from the custom handler is swallowed here, and the turn falls back
                // to the "brace_item_ability" entry for the same entity.
                GraphUtils.TryAcceptAll((GameCharacterItem)entity, DirectoryMaster.Item("brace_item_ability"));
                CombatAIHelper.AITryFindAndUse((GameCharacterItem)entity, combatManager, "brace_item_ability", entity);
            }
        }
    }

    
}
