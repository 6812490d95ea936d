/*
 * Builds CombatAI objects whose CustomHandleTurn delegate points at one of the turn handlers
 * below, and holds those handlers. Each handler receives the CombatManager and the acting entity,
 * picks an ability and a target, then calls ChangePlayingEntityAbility before UseAbility.
 * UseAbility takes only a target and acts with whichever ability was last selected, so that order
 * matters. Several handlers cast the entity to GameCharacterItem to read its effects, tags and
 * carried items, and consumable items are expelled from their inventory after use. The Junker
 * counts its turns in an ai_stage tag on the entity, while the Xeno Herald tracks its stages
 * through CombatAIHelper.CheckStage and ResetStage.
 */
using System;
using System.Collections.Generic;

public class DirectoryCombatAI
{
	/// <summary>
	/// Each factory returns a new CombatAI that differs only in its delegate, so all of the
	/// behaviour lives in the matching CallBack method.
	/// </summary>
	public CombatAI CreateMurderousAI() //Attack damage kit, until one of the players is dead
	{
		return new CombatAI { CustomHandleTurn = CallBackMurderousAI };
	}
	
	public CombatAI CreateRaiderBossAI() //Attack damage kit on the lowest health player
	{
		return new CombatAI { CustomHandleTurn = CallBackRaiderBossAI };
	}

	public CombatAI CreateOverwatchAI() //Use the overwatch ability on itself
	{
		return new CombatAI { CustomHandleTurn = CallBackOverwatchAI };
	}

	public CombatAI CreateSadisticAI() //Attack the first target that is not bleeding, otherwise the lowest hp entity
	{
		return new CombatAI { CustomHandleTurn = CallBackSadisticAI };
	}
	
	public CombatAI CreateJunkerAI() //First turn he uses a bicarsole, then 50% he uses normal attack, 50% he uses retaliate
	{
		return new CombatAI { CustomHandleTurn = CallBackJunkerAI };
	}
	
	public CombatAI CreateDeserterMarineAI()
	{
		return new CombatAI { CustomHandleTurn = CallBackDeserterMarineAI };
	}
	
	public CombatAI CreateDeserterCombatMedicAI()
	{
		return new CombatAI { CustomHandleTurn = CallBackDeserterCombatMedicAI };
	}

	public CombatAI CreateXenoHerealdAI()
	{
		return new CombatAI { CustomHandleTurn = CallBackXenoHeraldAI };
	}
	
	public CombatAI CreateXenoHunterAI()
	{
		return new CombatAI { CustomHandleTurn = CallBackXenoHunterAI };
	}
	
	public CombatAI CreateXenoBrewerAI()
	{
		return new CombatAI { CustomHandleTurn = CallBackXenoBrewerAI };
	}
	
	public CombatAI CreateXenoDroneAI()
	{
		return new CombatAI { CustomHandleTurn = CallBackXenoDroneAI };
	}

	public CombatAI CreatePirateRookieAI()
	{
		return new CombatAI { CustomHandleTurn = CallBackPirateRookieAI };
	}
	
	public CombatAI CreatePirateVeteranAI()
	{
		return new CombatAI { CustomHandleTurn = CallBackPirateVeteranAI };
	}
	
	public CombatAI CreatePirateChiefAI()
	{
		return new CombatAI { CustomHandleTurn = CallBackPirateChiefAI };
	}
	
	/// <summary>
	/// Below 20 health, with at least one other party member, it consumes its weakest ally.
	/// Otherwise it steps through stages 1 to 3: warcry on itself, mark on the priority target,
	/// then empower on a random ally. On any other stage value it repeats the stage-3 choice and
	/// calls ResetStage.
	/// </summary>
	void CallBackXenoHeraldAI(CombatManager combatManager, CombatEntity entity)
	{
		var npc = (GameCharacterItem)entity;

		// If low HP and there are some allies: Self-Consumes the weakest ally
		if (npc.health < 20 && combatManager.partiesList[entity.getTeam()].list.Count > 1)
		{
			var allyEntities = combatManager.partiesList[entity.getTeam()].list;
			CombatEntity chosenAlly = null;

			// Finds the lowest-health party member other than itself. The first non-self entry
			// seeds the choice, and only a strictly lower health replaces it, so ties keep the
			// earlier entry. With allies at 15, 8 and 8 health, the first 8 is chosen.
			foreach (var allyEntity in allyEntities)
			{
				if (chosenAlly == null && allyEntity != entity)
				{
					chosenAlly = allyEntity;
				}
				if (chosenAlly != null && allyEntity.health < chosenAlly.health && allyEntity != entity)
				{
					chosenAlly = allyEntity;
				}
			}
			// chosenAlly stays null only if every entry in the list is the entity itself; in that
			// case it scratches the priority target instead of consuming.
			if (chosenAlly == null || chosenAlly == entity)
			{
				//otherwise, it scratch
				var target1 = CombatAIHelper.getPriorityTarget(combatManager, entity);
				CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_scratch_item_ability", target1);
				return;
			}
			CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_consume_item_ability", chosenAlly);
			return;
		}

		//Check the nb of turn used and begin the normal ai behavior
		var index = CombatAIHelper.CheckStage(npc);
		if (index == 1) // first turn use
		{
			CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_warcry_item_ability", npc);
		}
		else if (index == 2) // second turn use
		{
			var target = CombatAIHelper.getPriorityTarget(combatManager, entity);
			CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_mark_item_ability", target);
		}
		else if (index == 3) // third turn use
		{
			// With more than one party member, the list without self has at least one entry for
			// the random index. With only itself, it scratches instead.
			if (combatManager.partiesList[entity.getTeam()].list.Count > 1)
			{
				List<CombatEntity> entities = CombatAIHelper.GetTeamListExceptSelf(npc, combatManager);
				int rand = RNG.GetRandomInt(0, entities.Count - 1); //random ally of his team
				CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_empower_item_ability", entities[rand]);
			}
			else //otherwise, it scratch
			{
				var target = CombatAIHelper.getPriorityTarget(combatManager, entity);
				CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_scratch_item_ability", target);
			}
		}
		else
		{
			//every 4th turn, retry the third turn
			if (combatManager.partiesList[entity.getTeam()].list.Count > 1)
			{
				// Same choice as stage 3. Only this branch calls ResetStage after acting.
				List<CombatEntity> entities = CombatAIHelper.GetTeamListExceptSelf(npc, combatManager);
				int rand = RNG.GetRandomInt(0, entities.Count - 1); //random ally of his team
				CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_empower_item_ability", entities[rand]);
			}
			else //otherwise, it scratch
			{
				var target = CombatAIHelper.getPriorityTarget(combatManager, entity);
				CombatAIHelper.AITryFindAndUse(npc, combatManager , "xeno_scratch_item_ability", target);
			}
			//resetting counter to 0
			CombatAIHelper.ResetStage(npc);
		}
	}
	
	/// <summary>
	/// The empower check comes before the prey check, so an empowered hunter knocks down even
	/// without the prey buff. It uses laceration only when it is not empowered and already has
	/// xeno_prey_acc_buff.
	/// </summary>
	void CallBackXenoHunterAI(CombatManager combatManager, CombatEntity entity)
	{
		var npc = (GameCharacterItem)entity;
		var index = CombatAIHelper.CheckStage(npc);
        // Knockdown when empowered, otherwise prey, then laceration once the prey buff is active.
        if (npc.HaveEffect("xeno_empower_effect"))
        {
	        var target = CombatAIHelper.getPriorityTarget(combatManager, entity);
			CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_knockdown_item_ability", target);
			return;
        }
        if (!npc.HaveEffect("xeno_prey_acc_buff"))
        {
	        CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_prey_item_ability", npc);
			return;
        }
        var target2 = CombatAIHelper.getPriorityTarget(combatManager, entity);
        CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_laceration_item_ability", target2);
	}
	
	/// <summary>
	/// Checks run in order and each one returns. An empowered Brewer at 10 health still heals
	/// rather than bracing. An unempowered one at 25 health braces and never reaches the irritant
	/// roll.
	/// </summary>
	void CallBackXenoBrewerAI(CombatManager combatManager, CombatEntity entity)
	{
		var npc = (GameCharacterItem)entity;
		// Heal the most wounded if empowered
        if (npc.HaveEffect("xeno_empower_effect"))
        {
	        var target = CombatAIHelper.FindMostWounded(combatManager, entity);
			CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_healing_spray_item_ability", target);
			return;
        }
        // Brace when low on health
        if (npc.health < 30)
        {
	        CombatAIHelper.AITryFindAndUse(npc, combatManager, "brace_item_ability", npc);
			return;
        }
        // If he didn't heal, he always attacks the priority target. Irritant only are used 25% of the time.
        if (RNG.Roll(25))
        {
	        var target = CombatAIHelper.getPriorityTarget(combatManager, entity);
			CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_irritant_item_ability", target);
			return;
        }
        var target2 = CombatAIHelper.getPriorityTarget(combatManager, entity);
        CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_toxin_item_ability", target2);
	}
	
	/// <summary>
	/// Empowerment is the only condition checked; no health or stage state is read.
	/// </summary>
	void CallBackXenoDroneAI(CombatManager combatManager, CombatEntity entity)
	{
		var npc = (GameCharacterItem)entity;
        // Lacerate the priority target when empowered
        if (npc.HaveEffect("xeno_empower_effect"))
        {
	        var target = CombatAIHelper.getPriorityTarget(combatManager, entity);
			CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_laceration_item_ability", target);
			return;
        }
        var target2 = CombatAIHelper.getPriorityTarget(combatManager, entity);
        CombatAIHelper.AITryFindAndUse(npc, combatManager, "xeno_scratch_item_ability", target2); // Always scratch if not empower
	}
	
	/// <summary>
	/// Selects the entity's weapon ability and aims it at the lowest-health entity of
	/// partiesList[0], whichever team the acting entity belongs to.
	/// </summary>
	void CallBackMurderousAI(CombatManager combatManager, CombatEntity entity)
	{
		//Attack damage kit
		combatManager.ChangePlayingEntityAbility(entity.GetEntityWeaponAbility());
		combatManager.UseAbility(combatManager.partiesList[0].getLowestHealthEntity());
	}
	
	/// <summary>
	/// Same choice as CallBackMurderousAI: weapon ability on the lowest-health entity of party 0.
	/// </summary>
	void CallBackRaiderBossAI(CombatManager combatManager, CombatEntity entity)
	{
		//Attack damage kit
		combatManager.ChangePlayingEntityAbility(entity.GetEntityWeaponAbility());
		combatManager.UseAbility(combatManager.partiesList[0].getLowestHealthEntity());
	}
	
	/// <summary>
	/// The overwatch ability is fetched from DirectoryMaster rather than from the entity's items,
	/// and the entity itself is the target.
	/// </summary>
	void CallBackOverwatchAI(CombatManager combatManager, CombatEntity entity)
	{
		//Use standard overwatch ability
		
		var ability = DirectoryMaster.CombatAbility("overwatch");
		combatManager.ChangePlayingEntityAbility(ability);
		combatManager.UseAbility(entity);
	}
	
	void CallBackJunkerAI(CombatManager combatManager, CombatEntity entity)
	{
		// UnityEngine.Random.Range with int arguments excludes the upper bound, so rand is 1 or 2,
		// each about half the time. It is drawn every turn but only read after the first.
		int rand = UnityEngine.Random.Range(1, 3);

		var npc = (GameCharacterItem)entity;

		//let see if the ai already fire.
		if (npc.IsTag("ai_stage"))
		{
			var turn = npc.GetTagInt("ai_stage");
			npc.SetTagInt("ai_stage",turn + 1);
		}
		else
		{
			npc.EnableTag("ai_stage");
			npc.SetTagInt("ai_stage", 1);
		}

		if(npc.GetTagInt("ai_stage") == 1)
		{
			// Searches the character's item graph for a bicarsole_pill, uses it on the Junker
			// itself and then expels it. Without a pill, the first turn becomes a weapon attack on
			// party 0's priority target.
			var item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "bicarsole_pill", null);
			if (item != null)
			{
				combatManager.ChangePlayingEntityAbility(item);
				combatManager.UseAbility(npc);
				item.parentInventory?.Expel(item); //Remove item
			}
			else
			{
				combatManager.ChangePlayingEntityAbility(entity.GetEntityWeaponAbility());
				combatManager.UseAbility(combatManager.partiesList[0].getPriorityTarget());
			}
		}

		else if (rand == 1)
		{
			var ability = DirectoryMaster.CombatAbility("retaliate");
			combatManager.ChangePlayingEntityAbility(ability);
			combatManager.UseAbility(entity);
		}
		else if (rand == 2)
		{
			combatManager.ChangePlayingEntityAbility(entity.GetEntityWeaponAbility());
			combatManager.UseAbility(combatManager.partiesList[0].getPriorityTarget());
		}
	}
	
	void CallBackPirateRookieAI(CombatManager combatManager, CombatEntity entity) //Injectors are used first ; then overwatch and grenades ; else, default attack
	{
		var npc = (GameCharacterItem)entity;
		GameItem item = null;
		item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "green_injector" || item.identifier == "red_injector" || item.identifier == "blue_injector", null);
		// Green, red or blue injectors are used only at 45 health or less. At 46 health this step
		// is skipped even when one is carried.
		if (item != null && entity.health <= 45)
		{
			combatManager.ChangePlayingEntityAbility(item);
			combatManager.UseAbility(npc);
			item.parentInventory?.Expel(item); //Remove item
			return;
		}
		// A turquoise injector is used whenever one is carried, at any health.
		item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "turquoise_injector", null);
		if (item != null)
		{
			combatManager.ChangePlayingEntityAbility(item);
			combatManager.UseAbility(npc);
			item.parentInventory?.Expel(item); //Remove item
			return;
		}
		item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "overwatch", null);
		// The roll happens before the item check, so RNG is drawn even when no overwatch item is
		// carried. The overwatch item is not expelled, so it can be chosen again on later turns.
		if (RNG.Roll(75) && item != null)
		{
			combatManager.ChangePlayingEntityAbility(item);
			combatManager.UseAbility(entity);
			return;
		}
		item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "smoke_grenade" || item.identifier == "flashbang_grenade" || item.identifier == "frag_grenade", null);
		// Grenades go to party 0's priority target on a 40% roll and are expelled after use;
		// failing every roll leads to the weapon attack below.
		if (RNG.Roll(40) && item != null)
		{
			combatManager.ChangePlayingEntityAbility(item);
			combatManager.UseAbility(combatManager.partiesList[0].getPriorityTarget());
			item.parentInventory?.Expel(item); //Remove item
			return;
		}
		var ability = entity.GetEntityWeaponAbility();
		combatManager.ChangePlayingEntityAbility(ability);
		combatManager.UseAbility(combatManager.partiesList[0].getPriorityTarget());
	}
	
	void CallBackPirateVeteranAI(CombatManager combatManager, CombatEntity entity)
	{
		var npc = (GameCharacterItem)entity;
	}
	
	void CallBackPirateChiefAI(CombatManager combatManager, CombatEntity entity)
	{
		var npc = (GameCharacterItem)entity;
	}
	
	/// <summary>
	/// The weapon ability is selected up front. The two UseAbility calls that skip
	/// ChangePlayingEntityAbility, the marked-target case and the final fallback, therefore attack
	/// with the weapon.
	/// </summary>
	void CallBackDeserterMarineAI(CombatManager combatManager, CombatEntity entity)
	{
		var npc = (GameCharacterItem)entity;
		var ability = entity.GetEntityWeaponAbility();
		combatManager.ChangePlayingEntityAbility(ability);

		var debuffgrenades = new string[] {"overwatch_effect", "retaliate_effect" };

		// Collects targets showing overwatch_effect or retaliate_effect. If any exist and a
		// grenade is carried, the grenade goes to the priority target among them before any other
		// option is considered.
		var DebuffedTarget = CombatAIHelper.FindTargetWithEffectActive(combatManager, entity, debuffgrenades, true);

		GameItem item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "smoke_grenade" || item.identifier == "flashbang_grenade" || item.identifier == "frag_grenade", null);

		if (DebuffedTarget.Count != 0 && item != null)
		{
			combatManager.ChangePlayingEntityAbility(item);
			combatManager.UseAbility(CombatAIHelper.getPriorityTarget(DebuffedTarget));
			item.parentInventory?.Expel(item); //Remove item
			return;
		}
		item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "smoke_grenade" || item.identifier == "flashbang_grenade" || item.identifier == "frag_grenade", null);
		// The second grenade chance needs both a 50% roll and the marine itself below 45 health.
		if (RNG.Roll(50) && item != null && entity.health < 45)
		{
			combatManager.ChangePlayingEntityAbility(item);
			combatManager.UseAbility(combatManager.partiesList[0].getPriorityTarget());
			item.parentInventory?.Expel(item); //Remove item
			return;
		}
		item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "overwatch", null);
		if (RNG.Roll(20) && item != null)
		{
			combatManager.ChangePlayingEntityAbility(item);
			combatManager.UseAbility(entity);
			return;
		}
		item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "mark_item_ability", null);
		if (RNG.Roll(20) && item != null)
		{
			var target = combatManager.partiesList[0].getPriorityTarget();
			// When the priority target already has mark_dodge_debuff, the mark is not used again
			// and the preselected weapon ability hits that target.
			if (target.HaveEffect("mark_dodge_debuff"))
			{
				combatManager.UseAbility(combatManager.partiesList[0].getPriorityTarget());
				return;
			}
			combatManager.ChangePlayingEntityAbility(item);
			combatManager.UseAbility(target);
			return;
		}
		combatManager.UseAbility(combatManager.partiesList[0].getPriorityTarget());
	}
	
	/// <summary>
	/// Healing comes first: a green or red injector goes to the most wounded entity whenever both
	/// exist. After that come a 33% turquoise injector, a 75% bandage on a bleeding target, and
	/// finally a weapon attack on party 0's priority target.
	/// </summary>
	void CallBackDeserterCombatMedicAI(CombatManager combatManager, CombatEntity entity)
	{
		var npc = (GameCharacterItem)entity;
		var ability = entity.GetEntityWeaponAbility();
		combatManager.ChangePlayingEntityAbility(ability);

		var target = CombatAIHelper.FindMostWounded(combatManager, entity);

		GameItem item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "green_injector" || item.identifier == "red_injector", null);

		if (item != null && target != null)
		{
			combatManager.ChangePlayingEntityAbility(item);
			combatManager.UseAbility(target);
			item.parentInventory?.Expel(item); //Remove item
			return;
		}
		item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "turquoise_injector", null);
		if (RNG.Roll(33) && item != null)
		{
			combatManager.ChangePlayingEntityAbility(item);
			combatManager.UseAbility(CombatAIHelper.getPriorityTarget(combatManager, entity, false));
			item.parentInventory?.Expel(item); //Remove item
			return;
		}
		item = GraphUtils.FindChildType<GameItem>(npc, (GameItem item) => item.identifier == "bandage_item", null);
		var bleedstatus = new string[] { "bleed_light", "bleed_heavy" };
		// Finds entities with bleed_light or bleed_heavy. The bandage is used only when at least
		// one is found, and it goes to the priority target among them.
		List<GameCharacterItem> BleedingOne = CombatAIHelper.FindTargetWithEffectActive(combatManager, entity, bleedstatus, false);
		if (RNG.Roll(75) && item != null && BleedingOne.Count != 0)
		{
			combatManager.ChangePlayingEntityAbility(item);
			combatManager.UseAbility(CombatAIHelper.getPriorityTarget(BleedingOne));
			item.parentInventory?.Expel(item); //Remove item
			return;
		}
		ability = entity.GetEntityWeaponAbility();
		combatManager.ChangePlayingEntityAbility(ability);
		combatManager.UseAbility(combatManager.partiesList[0].getPriorityTarget());
	}
	
	/// <summary>
	/// Scans the adverse party in list order and attacks the first entity that is not bleeding;
	/// targetChosen records whether the loop found one. If every entity is bleeding, the
	/// lowest-health entity of that party is attacked instead. Unlike most handlers here, the party
	/// index comes from getAdverseTeam rather than being fixed at 0.
	/// </summary>
	void CallBackSadisticAI(CombatManager combatManager, CombatEntity entity)
	{
		// Attacks the first target that is not bleeding
		var ability = entity.GetEntityWeaponAbility();
		combatManager.ChangePlayingEntityAbility(ability);
		var teamId = entity.getAdverseTeam();
		var targetChosen = false;
		foreach (var targetEntity in combatManager.partiesList[teamId].list)
		{
			if (targetEntity.IsBleeding()) continue;
			targetChosen = true;
			combatManager.UseAbility(targetEntity);
			break;
		}

		if (!targetChosen)
		{
			// Else, uses its attack on the lowest health target
			combatManager.UseAbility(combatManager.partiesList[teamId].getLowestHealthEntity());
		}
	}

	/// <summary>
	/// Created lazily on the first Instance read. Every read takes the padlock lock, so concurrent
	/// first reads cannot build two objects through this property.
	/// </summary>
	static DirectoryCombatAI instance = null;
	static readonly object padlock = new object();
	public static DirectoryCombatAI Instance
	{
		get
		{
			lock (padlock)
			{
				if (instance == null)
				{
					instance = new DirectoryCombatAI();
				}
				return instance;
			}
		}
	}

}
