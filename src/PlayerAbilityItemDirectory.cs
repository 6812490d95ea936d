/*
 * Registers the player's combat ability items under string keys, each with a factory lambda that
 * builds a fresh GameItem when it runs. Most factories go through CreateStandardCombatAbilityItem.
 * It takes an empty item from the base directory and gives it a sprite from the ability atlas. It
 * then calls InitCombatItem to set the name, targeting rules and effects looked up in
 * DirectoryMaster. Finally it adds inventory rules: the item only enters inventories tagged
 * "ability", takes on the name of the character that slots it, and is refused by slots of any
 * other character. Proficiency items append slot add and remove handlers that set or clear integer
 * tags on the owning character. CreateGenericCombatAbilityItem applies the same inventory rules
 * but takes targeting, name and description from a CombatAbility record.
 */
using System;
using UnityEngine;

public class PlayerAbilityItemDirectory : ItemDirectory
{
	/// <summary>
	/// Each Add pairs a key with a lambda, so no item is built here. Keys need not match sprite
	/// names: "diversion_item_ability" builds an item whose sprite is "diversion".
	/// </summary>
	protected override void InitDirectory()
	{
		Add("wait", () => WaitAbilityItem("wait", "wait"));
		Add("overwatch", () => OverwatchAbilityItem("overwatch", "overwatch"));
		Add("diversion_item_ability", () => Diversion("diversion", "diversion_ability"));
		Add("medical_assist_item_ability", () => MedicalAssist("medical_assist", "medical_assist_ability"));
		// The proficiency entries pass level 1, so the item name has no " II" suffix and the
		// generic description says "once".
		Add("medical_proficiency", () => MedicalProficiency("medical_proficiency", new string[] { "null" }, 1));
		Add("tactical_proficiency", () => GenericProficiency("tactical_proficiency", 1, "TACTICAL_PROFICIENCY", "TACTICAL_PROFICIENCY_CURRENT", "Tactical Equipment Proficiency", "tactical equipment"));
		Add("technical_proficiency", () => GenericProficiency("technical_proficiency", 1, "TECHNICAL_PROFICIENCY", "TECHNICAL_PROFICIENCY_CURRENT", "Technical Equipment Proficiency", "technical equipment"));
		Add("retaliate", () => CreateGenericCombatAbilityItem("retaliate", "retaliate"));
		Add("brace_item_ability", () => CreateGenericCombatAbilityItem("brace", "brace_ability"));
		Add("mark_item_ability", () => CreateGenericCombatAbilityItem("mark", "mark_ability"));
	}

	/// <summary>
	/// Builds a Medical Equipment Proficiency item whose effect list holds only the key "null".
	/// InitCombatItem looks that key up to choose targeting. Slot handlers then copy the level onto
	/// the owning character's MEDICAL_PROFICIENCY and MEDICAL_PROFICIENCY_CURRENT tags.
	/// </summary>
	private GameItem MedicalProficiency(string spriteName, string[] effectList, int level)
	{
		string text = "Medical Equipment Proficiency";
		if (level == 2)
		{
			text += " II";
		}
		GameItem gameItem = this.CreateStandardCombatAbilityItem(spriteName, effectList, 1000, text, true, false);
		GameItem gameItem2 = gameItem;
		// Delegate.Combine appends to the handler CreateStandardCombatAbilityItem already set. The
		// character-binding handler therefore runs first and this one after; a plain assignment
		// would drop the binding.
		gameItem2.onSlotAddItemFunc = (Action<GameItem, GameInventory, SlotMarker>)Delegate.Combine(gameItem2.onSlotAddItemFunc, new Action<GameItem, GameInventory, SlotMarker>(delegate(GameItem item, GameInventory inv, SlotMarker _)
		{
			// Walks up from the inventory to the character that owns it; when there is no such
			// parent, nothing is tagged.
			GameCharacterItem gameCharacterItem = GraphUtils.FindParentType<GameCharacterItem>(inv, null, null);
			if (gameCharacterItem != null)
			{
				gameCharacterItem.EnableTag("MEDICAL_PROFICIENCY", false);
				// Both the base and CURRENT tags start at the same value, e.g. level 1 sets both
				// to 1.
				gameCharacterItem.SetTagInt("MEDICAL_PROFICIENCY", level);
				gameCharacterItem.EnableTag("MEDICAL_PROFICIENCY_CURRENT", false);
				gameCharacterItem.SetTagInt("MEDICAL_PROFICIENCY_CURRENT", level);
			}
		}));
		GameItem gameItem3 = gameItem;
		// On removal both tags are disabled and reset to 0, so the character no longer carries the
		// level.
		gameItem3.onSlotRemoveItemFunc = (Action<GameItem, GameInventory, SlotMarker>)Delegate.Combine(gameItem3.onSlotRemoveItemFunc, new Action<GameItem, GameInventory, SlotMarker>(delegate(GameItem item, GameInventory inv, SlotMarker _)
		{
			GameCharacterItem gameCharacterItem = GraphUtils.FindParentType<GameCharacterItem>(inv, null, null);
			if (gameCharacterItem != null)
			{
				gameCharacterItem.DisableTag("MEDICAL_PROFICIENCY", false);
				gameCharacterItem.SetTagInt("MEDICAL_PROFICIENCY", 0);
				gameCharacterItem.DisableTag("MEDICAL_PROFICIENCY_CURRENT", false);
				gameCharacterItem.SetTagInt("MEDICAL_PROFICIENCY_CURRENT", 0);
			}
		}));
		return gameItem;
	}

	/// <summary>
	/// Shared builder for tactical and technical proficiency. The tag names, display name and
	/// equipment wording arrive as parameters, and the lambdas capture them, so each item writes
	/// the tags its caller passed.
	/// </summary>
	private GameItem GenericProficiency(string spriteName, int level, string proficiencyType, string proficiencyCurrent, string proficiencyName, string affectedItemName)
	{
		string text = proficiencyName;
		string text2 = "once";
		// Level 2 adds " II" to the name and turns "once" into "twice". Any other level keeps the
		// first wording. E.g. level 2 with "Tactical Equipment Proficiency" gives "Tactical
		// Equipment Proficiency II".
		if (level == 2)
		{
			text += " II";
			text2 = "twice";
		}
		string[] effectList = new string[]
		{
			"null"
		};
		GameItem gameItem = this.CreateStandardCombatAbilityItem(spriteName, effectList, 1000, text, true, false);
		// With "tactical equipment" at level 1 this reads "...can use most tactical equipment
		// during combat once per turn without ending their turn."
		gameItem.shortDescription = "This person is experienced with " + affectedItemName + " and can use most " + affectedItemName + " during combat " + text2 + " per turn without ending their turn.";
		GameItem gameItem2 = gameItem;
		gameItem2.onSlotAddItemFunc = (Action<GameItem, GameInventory, SlotMarker>)Delegate.Combine(gameItem2.onSlotAddItemFunc, new Action<GameItem, GameInventory, SlotMarker>(delegate(GameItem item, GameInventory inv, SlotMarker _)
		{
			GameCharacterItem gameCharacterItem = GraphUtils.FindParentType<GameCharacterItem>(inv, null, null);
			if (gameCharacterItem != null)
			{
				// Tags are keyed by the captured strings, e.g. TACTICAL_PROFICIENCY and
				// TACTICAL_PROFICIENCY_CURRENT for the tactical entry.
				gameCharacterItem.EnableTag(proficiencyType, false);
				gameCharacterItem.SetTagInt(proficiencyType, level);
				gameCharacterItem.EnableTag(proficiencyCurrent, false);
				gameCharacterItem.SetTagInt(proficiencyCurrent, level);
			}
		}));
		// Appends a remove handler that mirrors the add handler: both tags are disabled and set
		// back to 0.
		gameItem.onSlotRemoveItemFunc = (Action<GameItem, GameInventory, SlotMarker>)Delegate.Combine(gameItem.onSlotRemoveItemFunc, new Action<GameItem, GameInventory, SlotMarker>(delegate(GameItem item, GameInventory inv, SlotMarker _)
		{
			GameCharacterItem gameCharacterItem = GraphUtils.FindParentType<GameCharacterItem>(inv, null, null);
			if (gameCharacterItem != null)
			{
				gameCharacterItem.DisableTag(proficiencyType, false);
				gameCharacterItem.SetTagInt(proficiencyType, 0);
				gameCharacterItem.DisableTag(proficiencyCurrent, false);
				gameCharacterItem.SetTagInt(proficiencyCurrent, 0);
			}
		}));
		return gameItem;
	}

	/// <summary>
	/// Builds a single-effect ability that is barred outside combat. Who it may target comes from
	/// the target type of the "diversion_priority_increase" effect.
	/// </summary>
	private GameItem Diversion(string spriteName, string combatAbilityIdentifier)
	{
		GameItem gameItem = this.CreateStandardCombatAbilityItem(spriteName, new string[]
		{
			"diversion_priority_increase"
		}, 1000, "Diversion", true, false);
		gameItem.canUseOutsideCombat = false;
		return gameItem;
	}

	private GameItem Spotter(string spriteName, string combatAbilityIdentifier)
	{
		GameItem gameItem = this.CreateStandardCombatAbilityItem(spriteName, new string[]
		{
			"spotter_accuracy_buff"
		}, 1000, "Spotter", true, false);
		gameItem.canUseOutsideCombat = false;
		return gameItem;
	}

	/// <summary>
	/// Both effects are added in order, but only the first, "take_aim_acc_buff", decides targeting
	/// in InitCombatItem.
	/// </summary>
	private GameItem TakeAim(string spriteName, string combatAbilityIdentifier)
	{
		GameItem gameItem = this.CreateStandardCombatAbilityItem(spriteName, new string[]
		{
			"take_aim_acc_buff",
			"take_aim_reaction_buff"
		}, 1000, "Take Aim", true, false);
		gameItem.canUseOutsideCombat = false;
		return gameItem;
	}

	/// <summary>
	/// Built through the CombatAbility path, so name and description come from the
	/// "medical_assist_ability" record. It then calls EnableProficiency with MEDICAL_PROFICIENCY,
	/// the same tag MedicalProficiency sets on characters.
	/// </summary>
	private GameItem MedicalAssist(string spriteName, string combatAbilityIdentifier)
	{
		GameItem gameItem = this.CreateGenericCombatAbilityItem(spriteName, combatAbilityIdentifier);
		gameItem.EnableProficiency("MEDICAL_PROFICIENCY");
		return gameItem;
	}

	/// <summary>
	/// Wait keeps the default canUseOutsideCombat field value; Overwatch and Diversion set it to
	/// false afterwards.
	/// </summary>
	private GameItem WaitAbilityItem(string spriteName, string combatAbilityIdentifier)
	{
		return this.CreateStandardCombatAbilityItem(spriteName, new string[]
		{
			"wait"
		}, 1000, "Wait", true, false);
	}

	private GameItem OverwatchAbilityItem(string spriteName, string combatAbilityIdentifier)
	{
		GameItem gameItem = this.CreateStandardCombatAbilityItem(spriteName, new string[]
		{
			"overwatch_effect"
		}, 1000, "Overwatch", true, false);
		gameItem.canUseOutsideCombat = false;
		return gameItem;
	}

	/// <summary>
	/// Sets up an existing item as a combat item. effectList must hold at least one entry:
	/// targeting reads effectList[0], and an empty array throws IndexOutOfRangeException.
	/// </summary>
	public static GameItem InitCombatItem(GameItem item, string[] effectList, int bonusAccuracy, string name, bool canUseOutsideCombat = true, bool triggerOverwatch = false)
	{
		item.name = name;
		// Slot selection is always allowed; the target predicates below do the filtering.
		item.maySelectSlotItemFunc = ((GameItem _, GameInventory _, SlotMarker _) => true);
		item.canSelectSlotItemFunc = ((GameItem _, GameInventory _, SlotMarker _) => true);
		item.triggerOverwatch = triggerOverwatch;
		// Only the first effect's target type is read; later effects are added but do not change
		// targeting.
		CombatAbilityEffect.TargetType abilityTargetType = DirectoryMaster.CombatAbilityEffect(effectList[0]).abilityTargetType;
		// The may and can functions get the same predicate in every case. A target type not listed
		// leaves both functions as they already were on the item.
		switch (abilityTargetType)
		{
		case CombatAbilityEffect.TargetType.self:
			// Self: the target must be the character that owns the ability item, found by walking
			// up from the source item s.
			item.mayItemTargetItemFunc = ((GameItem s, GameItem t) => GraphUtils.FindParentType<GameCharacterItem>(s, null, null) == t);
			item.canItemTargetItemFunc = ((GameItem s, GameItem t) => GraphUtils.FindParentType<GameCharacterItem>(s, null, null) == t);
			break;
		case CombatAbilityEffect.TargetType.singleFriendly:
			// Friendly means any character not tagged "enemy". allFriendly uses the same
			// per-target test, and singleEnemy shares its test with allEnemy.
			item.mayItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem);
			item.canItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem);
			break;
		case CombatAbilityEffect.TargetType.singleFriendlyExceptSelf:
			item.mayItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem && GraphUtils.FindParentType<GameCharacterItem>(s, null, null) != t);
			item.canItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem && GraphUtils.FindParentType<GameCharacterItem>(s, null, null) != t);
			break;
		case CombatAbilityEffect.TargetType.singleEnemy:
			item.mayItemTargetItemFunc = ((GameItem s, GameItem t) => t.IsTag("enemy"));
			item.canItemTargetItemFunc = ((GameItem s, GameItem t) => t.IsTag("enemy"));
			break;
		case CombatAbilityEffect.TargetType.allFriendly:
			item.mayItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem);
			item.canItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem);
			break;
		case CombatAbilityEffect.TargetType.allEnemy:
			item.mayItemTargetItemFunc = ((GameItem s, GameItem t) => t.IsTag("enemy"));
			item.canItemTargetItemFunc = ((GameItem s, GameItem t) => t.IsTag("enemy"));
			break;
		case CombatAbilityEffect.TargetType.all:
			item.mayItemTargetItemFunc = ((GameItem s, GameItem t) => t is GameCharacterItem);
			item.canItemTargetItemFunc = ((GameItem s, GameItem t) => t is GameCharacterItem);
			break;
		}
		// Casting is handed to the current raid manager with the source item and the chosen
		// target.
		item.onItemTargetItemFunc = delegate(GameItem s, GameItem t)
		{
			GameMaster.current.raidManager.CastAbility(s, t);
		};
		// Effects are resolved from DirectoryMaster and appended in list order.
		for (int i = 0; i < effectList.Length; i++)
		{
			item.effects.Add(DirectoryMaster.CombatAbilityEffect(effectList[i]));
		}
		item.bonusAccuracy = bonusAccuracy;
		return item;
	}

	/// <summary>
	/// InitCombatItem runs first and the handlers below are assigned after it, so they replace
	/// anything it set on the same fields. Callers that use Delegate.Combine afterwards extend
	/// these handlers rather than replace them.
	/// </summary>
	private GameItem CreateStandardCombatAbilityItem(string spriteName, string[] effectList, int bonusAccuracy, string name, bool canUseOutsideCombat = true, bool triggerOverwatch = false)
	{
		GameItem gameItem = base.Empty().SetSpriteAndShape("Items/abilityatlas", spriteName);
		PlayerAbilityItemDirectory.InitCombatItem(gameItem, effectList, bonusAccuracy, name, canUseOutsideCombat, triggerOverwatch);
		gameItem.mayInventoryAddItemFunc = delegate(GameItem item, GameInventory inv)
		{
			if (!inv.IsTag("ability"))
			{
				return false;
			}
			return true;
		};
		// Returns how many of this item a slot accepts: 1 normally, 0 when the item's "character"
		// tag names someone other than the inventory's owner. An item tagged for character A is
		// refused by B. With no owning character the compared value is null, so a tagged item is
		// refused there too.
		gameItem.maxSlotAddItemFunc = delegate(GameItem item, GameInventory inv, SlotMarker _)
		{
			if (item.IsTag("character"))
			{
				GameCharacterItem gameCharacterItem = GraphUtils.FindParentType<GameCharacterItem>(inv, null, null);
				string value = (gameCharacterItem != null) ? gameCharacterItem.name : null;
				if (item.GetTagReadonly("character").valueString != value)
				{
					return 0;
				}
			}
			return 1;
		};
		// Writes the owner's name into the item's "character" tag on every add. With no owning
		// character the tag is left unchanged.
		gameItem.onSlotAddItemFunc = delegate(GameItem item, GameInventory inv, SlotMarker _)
		{
			GameCharacterItem gameCharacterItem = GraphUtils.FindParentType<GameCharacterItem>(inv, null, null);
			string characterName = (gameCharacterItem != null) ? gameCharacterItem.name : null;
			if (characterName != null)
			{
				item.ModifyTag("character", delegate(TagState state)
				{
					state.Enable().SetString(characterName);
				}, false);
			}
		};
		gameItem.onItemTargetItemFunc = delegate(GameItem s, GameItem t)
		{
			GameMaster.current.raidManager.CastAbility(s, t);
		};
		gameItem.EnableTag("ability", false);
		return gameItem;
	}

	/// <summary>
	/// Uses the same inventory and binding rules as the standard builder, but targeting comes from
	/// the CombatAbility's primary target. No effects or bonus accuracy are set here, and the item
	/// keeps a reference to the ability.
	/// </summary>
	[Obsolete("CreateGenericCombatAbilityItem is not supported, please use CreateStandardCombatAbilityItem()")]
	private GameItem CreateGenericCombatAbilityItem(string spriteName, string combatAbilityIdentifier)
	{
		GameItem gameItem = base.Empty().SetSpriteAndShape("Items/abilityatlas", spriteName);
		gameItem.maySelectSlotItemFunc = ((GameItem _, GameInventory _, SlotMarker _) => true);
		gameItem.canSelectSlotItemFunc = ((GameItem _, GameInventory _, SlotMarker _) => true);
		CombatAbility combatAbility = DirectoryMaster.CombatAbility(combatAbilityIdentifier);
		CombatAbilityEffect.TargetType primaryTarget = combatAbility.GetPrimaryTarget();
		switch (primaryTarget)
		{
		case CombatAbilityEffect.TargetType.self:
			gameItem.mayItemTargetItemFunc = ((GameItem s, GameItem t) => GraphUtils.FindParentType<GameCharacterItem>(s, null, null) == t);
			gameItem.canItemTargetItemFunc = ((GameItem s, GameItem t) => GraphUtils.FindParentType<GameCharacterItem>(s, null, null) == t);
			break;
		case CombatAbilityEffect.TargetType.singleFriendly:
			gameItem.mayItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem);
			gameItem.canItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem);
			break;
		case CombatAbilityEffect.TargetType.singleFriendlyExceptSelf:
			gameItem.mayItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem && GraphUtils.FindParentType<GameCharacterItem>(s, null, null) != t);
			gameItem.canItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem && GraphUtils.FindParentType<GameCharacterItem>(s, null, null) != t);
			break;
		case CombatAbilityEffect.TargetType.singleEnemy:
			gameItem.mayItemTargetItemFunc = ((GameItem s, GameItem t) => t.IsTag("enemy"));
			gameItem.canItemTargetItemFunc = ((GameItem s, GameItem t) => t.IsTag("enemy"));
			break;
		case CombatAbilityEffect.TargetType.allFriendly:
			gameItem.mayItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem);
			gameItem.canItemTargetItemFunc = ((GameItem s, GameItem t) => !t.IsTag("enemy") && t is GameCharacterItem);
			break;
		case CombatAbilityEffect.TargetType.allEnemy:
			gameItem.mayItemTargetItemFunc = ((GameItem s, GameItem t) => t.IsTag("enemy"));
			gameItem.canItemTargetItemFunc = ((GameItem s, GameItem t) => t.IsTag("enemy"));
			break;
		case CombatAbilityEffect.TargetType.all:
			gameItem.mayItemTargetItemFunc = ((GameItem s, GameItem t) => t is GameCharacterItem);
			gameItem.canItemTargetItemFunc = ((GameItem s, GameItem t) => t is GameCharacterItem);
			break;
		}
		gameItem.mayInventoryAddItemFunc = delegate(GameItem item, GameInventory inv)
		{
			if (!inv.IsTag("ability"))
			{
				return false;
			}
			return true;
		};
		gameItem.maxSlotAddItemFunc = delegate(GameItem item, GameInventory inv, SlotMarker _)
		{
			if (item.IsTag("character"))
			{
				GameCharacterItem gameCharacterItem = GraphUtils.FindParentType<GameCharacterItem>(inv, null, null);
				string value = (gameCharacterItem != null) ? gameCharacterItem.name : null;
				if (item.GetTagReadonly("character").valueString != value)
				{
					return 0;
				}
			}
			return 1;
		};
		gameItem.onSlotAddItemFunc = delegate(GameItem item, GameInventory inv, SlotMarker _)
		{
			GameCharacterItem gameCharacterItem = GraphUtils.FindParentType<GameCharacterItem>(inv, null, null);
			string characterName = (gameCharacterItem != null) ? gameCharacterItem.name : null;
			if (characterName != null)
			{
				item.ModifyTag("character", delegate(TagState state)
				{
					state.Enable().SetString(characterName);
				}, false);
			}
		};
		gameItem.onItemTargetItemFunc = delegate(GameItem s, GameItem t)
		{
			GameMaster.current.raidManager.CastAbility(s, t);
		};
		gameItem.EnableTag("ability", false);
		// Name and short description are copied from the stored ability, so they follow the
		// directory record rather than any value passed in.
		gameItem.ability = combatAbility;
		gameItem.name = gameItem.ability.name;
		gameItem.shortDescription = gameItem.ability.shortDescription;
		return gameItem;
	}
}
