/*
 * Registers a fixed set of perks as CombatAbilityEffect factories, each lambda building a fresh
 * effect on every call so that no two callers share an instance. Beside the factories, two static
 * lists tag identifiers for other code to look up: craftPerks and onEffectApplyPerks. Both lists
 * are rebuilt at the start of InitDirectory, so a run after DirectoryMaster.Reset starts them
 * empty. Tags are appended whether or not the matching Add succeeded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PerkDirectory : CombatAbilityEffectDirectory
{
	/// <summary>
	/// Holds the identifiers of perks that bear on crafting; perk_crafty and perk_pyromaniac are
	/// added below.
	/// </summary>
	public static List<string> craftPerks;
	/// <summary>
	/// Holds the identifiers of perks that act when an effect is applied; perk_hemophilia,
	/// perk_thrombophilia and perk_venom_adapdation are added below.
	/// </summary>
	public static List<string> onEffectApplyPerks;
	protected override void InitDirectory()
	{
		// New list instances are assigned rather than cleared, so code holding an earlier
		// reference keeps the old contents.
		craftPerks = new List<string>();
		onEffectApplyPerks = new List<string>();
		
		// Every perk shares the same constructor arguments after the display name; they differ in
		// identifier, the signed number after it, buff or debuff, the CombatEntity.EffectType, and
		// the display name. This one and perk_discret are a +5 / -3 pair on priority.
		Add("perk_annoying", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_annoying", 5, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.priority, "Annoying",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		
		Add("perk_discret", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_discret", -3, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.priority, "Inconspicuous",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		
		// perk_healthy and perk_sickly mirror each other on maxHealth, at +25 as a buff and -25 as
		// a debuff.
		Add("perk_healthy", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_healthy", 25, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.maxHealth, "Picture of Health",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		
		Add("perk_sickly", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_sickly", -25, 999,
				CombatAbilityEffect.EffectType.debuff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.maxHealth, "Poor Constitution",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		
		// A negative number on deathchance, -20 here, is still marked as a buff.
		Add("perk_tenacious", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_tenacious", -20, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.deathchance, "Tenacious",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		
		// Two identifiers share the display name "Center Mass": this one at +200 on
		// accuracyPercentage and the next at -200 on deathchance, both as buffs.
		Add("perk_center_mass_acc_buff", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_center_mass_acc_buff", 200, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.accuracyPercentage, "Center Mass",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		
		Add("perk_center_mass_cc_debuff", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_center_mass_cc_debuff", -200, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.deathchance, "Center Mass",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		
		// From here on, perks carry 0 with EffectType.none, so these arguments apply no stat
		// change; what they do depends on the tag lists or on other code that reads the
		// identifier.
		Add("perk_hemophilia", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_hemophilia", 0, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.none, "Hemophilia",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		// Tagging happens right after registration, using the same identifier string as the Add
		// key.
		onEffectApplyPerks.Add("perk_hemophilia");
		
		Add("perk_thrombophilia", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_thrombophilia", 0, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.none, "Thrombophilia",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		onEffectApplyPerks.Add("perk_thrombophilia");
		
		Add("perk_venom_adapdation", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_venom_adapdation", 0, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.none, "Venom Adapdation",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		onEffectApplyPerks.Add("perk_venom_adapdation");
		
		// perk_phagophobia and perk_trypanophobia are debuffs with no stat change and no tag in
		// either list.
		Add("perk_phagophobia", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_phagophobia", 0, 999,
				CombatAbilityEffect.EffectType.debuff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.none, "Medical Phagophobia",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		
		Add("perk_trypanophobia", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_trypanophobia", 0, 999,
				CombatAbilityEffect.EffectType.debuff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.none, "Trypanophobia",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		
		Add("perk_crafty", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_crafty", 0, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.none, "Crafty",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		// Marks perk_crafty as a crafting perk; perk_pyromaniac is added to the same list just
		// below.
		craftPerks.Add("perk_crafty");
		
		Add("perk_pyromaniac", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_pyromaniac", 0, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.none, "Pyromaniac",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
		craftPerks.Add("perk_pyromaniac");
		
		// Registered as a buff with no stat change and added to neither list.
		Add("perk_restorative_metabolism", () => {
			CombatAbilityEffect newAbility = new CombatAbilityEffect("perk_restorative_metabolism", 0, 999,
				CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self,
				CombatEntity.EffectType.none, "Restorative Metabolism",
				1, 100, CombatAbilityEffect.ValueType.standard, true, true, null, 0, 0, null, null);
			
			return newAbility;
		});
	}
}
