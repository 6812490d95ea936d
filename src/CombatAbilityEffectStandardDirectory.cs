/*
 * Registers, under string keys, parameterless lambdas that each build a new CombatAbilityEffect,
 * forming a lookup table of named combat effects. Each entry keeps its key equal to its name
 * argument. Each sets a value, duration, effect kind and targeting rule, and most also set the
 * stat touched and a log label. Because every lambda calls the constructor afresh, each call
 * yields a separate object, so per-instance changes such as the tags added to coagulent and
 * antitoxin stay with that instance. The using static import lets the bare EffectType and
 * TargetType resolve to CombatAbilityEffect's nested types, which is why the stat enum is always
 * spelled CombatEntity.EffectType.
 */
using static CombatAbilityEffect;

public class CombatAbilityEffectStandardDirectory : CombatAbilityEffectDirectory
{
	/// <summary>
	/// Overrides the base hook that populates the directory, and its body only makes Add calls. The
	/// constructor calls sit inside the lambdas, so an effect object is built each time a
	/// registered lambda runs rather than once here. When adding an entry, keep the key and the
	/// name argument the same, as every existing entry does.
	/// </summary>
	protected override void InitDirectory()
	{
		// Combat Cards
		Add("combat_stim_acc_buff", () => {
			// Gives one ally +20 accuracy for 3. It shares its duration and target rule with the
			// critical-chance stim below, which gives +33 instead.
			return new CombatAbilityEffect
			(
				name: "combat_stim_acc_buff",
				value: 20,
				duration: 3,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.accuracyPercentage,
				logText: "Accuracy+"
			);
		});

		Add("combat_stim_cc_buff", () => {
			return new CombatAbilityEffect
			(
				name: "combat_stim_cc_buff",
				value: 33,
				duration: 3,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.criticalChanceDealing,
				logText: "Critical Chance++"
			);
		});

		// Every stun entry uses value 1 and changes no stat, with statType none here and omitted
		// in the others. They differ only in duration (1 for stun_baton_stun, 2 for the rest) and
		// in whether they give a log label.
		Add("flashbang_stun", () => {
			return new CombatAbilityEffect
			(
				name: "flashbang_stun",
				value: 1,
				duration: 2,
				effectType: EffectType.stun,
				targetType: TargetType.singleEnemy,
				statType: CombatEntity.EffectType.none,
				logText: "Stunned"
			);
		});

		// Debuffs write their reduction as a negative value, here -30 accuracy. The effect kind
		// does not fix the sign: mark_priority_increase is a debuff at +15 and
		// brace_priority_decrease is a buff at -2.
		Add("smoke_accuracy", () => {
			return new CombatAbilityEffect
			(
				name: "smoke_accuracy",
				value: -30,
				duration: 3,
				effectType: EffectType.debuff,
				targetType: TargetType.singleEnemy,
				statType: CombatEntity.EffectType.accuracyPercentage,
				logText: "Accuracy-"
			);
		});

		// Only this entry and xeno_irritant_acc_debuff target allEnemy. The burn takes -5 from
		// health with a duration of 4.
		Add ("molotov_cocktail_burn", () => {
			return new CombatAbilityEffect
			(
				name: "molotov_cocktail_burn",
				value: -5,
				duration: 4,
				effectType: EffectType.burning,
				targetType: TargetType.allEnemy,
				statType: CombatEntity.EffectType.health,
				logText: "Burning"
			);
		});

		// A penalty aimed at an ally: lifeweed's -15 accuracy lasts 5, while the heal under the
		// next key lasts 20, so the accuracy loss has the much shorter duration.
		Add ("lifeweed_accuracy", () => {
			return new CombatAbilityEffect
			(
				name: "lifeweed_accuracy",
				value: -15,
				duration: 5,
				effectType: EffectType.debuff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.accuracyPercentage,
				logText: "Accuracy--"
			);
		});

		// Slow heals pair a small value with a long duration. If the value were applied once per
		// duration step, this would total 1 × 20 = 20 health, aloe_vera_heal 1 × 15 = 15,
		// green_stim_heal 15 × 4 = 60 and bicarsole_heal 2 × 40 = 80.
		Add("lifeweed_heal", () => {
			return new CombatAbilityEffect
			(
				name: "lifeweed_heal",
				value: 1,
				duration: 20,
				effectType: EffectType.overtimeHeal,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.health,
				logText: "Lifeweed Heal"
			);
		});
		Add("aloe_vera_heal", () => {
			return new CombatAbilityEffect
			(
				name: "aloe_vera_heal",
				value: 1,
				duration: 15,
				effectType: EffectType.overtimeHeal,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.health,
				logText: "Aloe Vera Gel Heal"
			);
		});

		// Taunt raises the user's own priority by 12 for 5. Elsewhere the mark entries push
		// priority up on an enemy, and brace_priority_decrease pushes it down on the user.
		Add("taunt_effect", () => {
			return new CombatAbilityEffect
			(
				name: "taunt_effect",
				value: 12,
				duration: 5,
				effectType: EffectType.buff,
				targetType: TargetType.self,
				statType: CombatEntity.EffectType.priority,
				logText: "Taunting"
			);
		});

		// Overwatch and retaliate pass no statType and take the constructor's default for it.
		// Their kinds, setOverwatch and setRetaliate, carry the behaviour, and value stays at 1.
		Add("overwatch_effect", () => {
			return new CombatAbilityEffect
			(
				name: "overwatch_effect",
				value: 1,
				duration: 1,
				effectType: EffectType.setOverwatch,
				targetType: TargetType.self,
				logText: "Overwatch"
			);
		});

		Add("retaliate_effect", () => {
			return new CombatAbilityEffect
			(
				name: "retaliate_effect",
				value: 1,
				duration: 3,
				effectType: EffectType.setRetaliate,
				targetType: TargetType.self,
				logText: "Retaliate"
			);
		});

		Add("berserk_effect", () => {
			return new CombatAbilityEffect
			(
				name: "berserk_effect",
				value: 1,
				duration: 3,
				effectType: EffectType.berserk,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.health,
				logText: "Berserk"
			);
		});

		// The stun baton, taser and xeno knockdown stuns omit both statType and logText and so
		// take the constructor defaults. This is the only stun with a duration of 1.
		Add("stun_baton_stun", () => {
			return new CombatAbilityEffect
			(
				name: "stun_baton_stun",
				value: 1,
				duration: 1,
				effectType: EffectType.stun,
				targetType: TargetType.singleEnemy
			);
		});

		// Unlike the baton and taser stuns, this one sets its own log label while still omitting
		// statType.
		Add("c4_breaching_stun", () => {
			return new CombatAbilityEffect
			(
				name: "c4_breaching_stun",
				value: 1,
				duration: 2,
				effectType: EffectType.stun,
				targetType: TargetType.singleEnemy,
				logText: "C4 Breaching Stun"
			);
		});

		Add("taser_stun", () => {
			return new CombatAbilityEffect
			(
				name: "taser_stun",
				value: 1,
				duration: 2,
				effectType: EffectType.stun,
				targetType: TargetType.singleEnemy
			);
		});

		// This bleeding targets singleFriendly, unlike bleed_light and bleed_heavy, which target
		// an enemy. The red stim inflicts -2 health for 10 on the ally it is used on.
		Add("red_stim_bleed", () => {
			return new CombatAbilityEffect
			(
				name: "red_stim_bleed",
				value: -2,
				duration: 10,
				effectType: EffectType.bleeding,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.health,
				logText: "Internal bleeding"
			);
		});

		// Has the largest per-step value among the heals, 15, and the shortest duration, 4.
		Add("green_stim_heal", () => {
			return new CombatAbilityEffect
			(
				name: "green_stim_heal",
				value: 15,
				duration: 4,
				effectType: EffectType.overtimeHeal,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.health,
				logText: "Green Stim healing"
			);
		});

		Add("bicarsole_heal", () => {
			return new CombatAbilityEffect
			(
				name: "bicarsole_heal",
				value: 2,
				duration: 40,
				effectType: EffectType.overtimeHeal,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.health,
				logText: "Bicarsole Healing"
			);
		});

		// The two ocutol entries give small +5 boosts to accuracy and critical chance for 50, far
		// longer than the 3-step combat stims.
		Add("ocutol_acc", () => {
			return new CombatAbilityEffect
			(
				name: "ocutol_acc",
				value: 5,
				duration: 50,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.accuracyPercentage,
				logText: "Ocutol Accuracy+"
			);
		});

		Add("ocutol_critical", () => {
			return new CombatAbilityEffect
			(
				name: "ocutol_critical",
				value: 5,
				duration: 50,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.criticalChanceDealing,
				logText: "Ocutol Crit Chance+"
			);
		});

		// Light bleed is -2 for 9 and heavy bleed is -4 for 8. Applied once per step, that totals
		// 18 against 32 health.
		Add("bleed_light", () => {
			return new CombatAbilityEffect
			(
				name: "bleed_light",
				value: -2,
				duration: 9,
				effectType: EffectType.bleeding,
				targetType: TargetType.singleEnemy,
				statType: CombatEntity.EffectType.health,
				logText: "Light Bleeding"
			);
		});

		Add("bleed_heavy", () => {
			return new CombatAbilityEffect
			(
				name: "bleed_heavy",
				value: -4,
				duration: 8,
				effectType: EffectType.bleeding,
				targetType: TargetType.singleEnemy,
				statType: CombatEntity.EffectType.health,
				logText: "Heavy Bleeding"
			);
		});

		// Death resistance is a +35 buff on the deathchance stat and lasts only 2.
		Add ("mushroom_death_resist", () => {
			return new CombatAbilityEffect
			(
				name: "mushroom_death_resist",
				value: 35,
				duration: 2,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.deathchance,
				logText: "Death Resist++"
			);
		});

		// Coagulent and antitoxin change no stat (value 0, statType none) and are marked by a tag
		// instead. That is why the object is built into a local first and returned afterwards.
		Add("coagulent", () => {
			CombatAbilityEffect effect = new CombatAbilityEffect(
			name: "coagulent",
			value: 0,
			duration: 3,
			effectType: EffectType.buff,
			targetType: TargetType.singleFriendly,
			statType: CombatEntity.EffectType.none,
			logText: "Boosted Coagulent");
			// The tag is enabled inside the lambda so every effect this key produces carries
			// antibleed. A tag added to one returned instance would not appear on the next call's
			// new object.
			effect.EnableTag("antibleed");
			return effect;
		});
		Add("antitoxin", () => {
			CombatAbilityEffect effect = new CombatAbilityEffect(
			name: "antitoxin",
			value: 0,
			duration: 3,
			effectType: EffectType.buff,
			targetType: TargetType.singleFriendly,
			statType: CombatEntity.EffectType.none,
			logText: "Anti-Toxin");
			// Follows the same pattern as coagulent, but here the tag name equals the key, whereas
			// coagulent's tag is antibleed.
			effect.EnableTag("antitoxin");

			return effect;
		});

		// Abilities
		Add("mirage_dodge", () => {
			// Mirage grants one ally +33 dodge for 3, the largest dodge bonus in the directory.
			return new CombatAbilityEffect
			(
				name: "mirage_dodge",
				value: 33,
				duration: 3,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.dodge,
				logText: "Dodge++"
			);
		});

		// The mark pair lowers one enemy's dodge by 15 and raises its priority by 15 for 3. The
		// xeno_mark pair further down has the same priority gain but a smaller -10 dodge.
		Add("mark_dodge_debuff", () => {
			return new CombatAbilityEffect
			(
				name: "mark_dodge_debuff",
				value: -15,
				duration: 3,
				effectType: EffectType.debuff,
				targetType: TargetType.singleEnemy,
				statType: CombatEntity.EffectType.dodge,
				logText: "Dodge-"
			);
		});

		Add("mark_priority_increase", () => {
			return new CombatAbilityEffect
			(
				name: "mark_priority_increase",
				value: 15,
				duration: 3,
				effectType: EffectType.debuff,
				targetType: TargetType.singleEnemy,
				statType: CombatEntity.EffectType.priority,
				logText: "Priority++"
			);
		});

		Add("diversion_priority_increase", () => {
			return new CombatAbilityEffect
			(
				name: "diversion_priority_increase",
				value: 18,
				duration: 4,
				effectType: EffectType.buff,
				targetType: TargetType.self,
				statType: CombatEntity.EffectType.priority,
				logText: "Priority++"
			);
		});

		// This is the only entry using singleFriendlyExceptSelf, so the user cannot pick itself
		// for this +10 accuracy.
		Add("spotter_accuracy_buff", () => {
			return new CombatAbilityEffect
			(
				name: "spotter_accuracy_buff",
				value: 10,
				duration: 3,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendlyExceptSelf,
				statType: CombatEntity.EffectType.accuracyPercentage,
				logText: "Acc+"
			);
		});

		// Take aim is four self effects that all last 1: +100 accuracy, +100 critical chance, +10
		// reaction and a -35 dodge penalty, the penalty written as a debuff with a negative value.
		Add("take_aim_acc_buff", () => {
			return new CombatAbilityEffect
			(
				name: "take_aim_acc_buff",
				value: 100,
				duration: 1,
				effectType: EffectType.buff,
				targetType: TargetType.self,
				statType: CombatEntity.EffectType.accuracyPercentage,
				logText: "Acc+++"
			);
		});

		Add("take_aim_crit_chance_buff", () => {
			return new CombatAbilityEffect
			(
				name: "take_aim_crit_chance_buff",
				value: 100,
				duration: 1,
				effectType: EffectType.buff,
				targetType: TargetType.self,
				statType: CombatEntity.EffectType.criticalChanceDealing,
				logText: "Crit Chance+++"
			);
		});

		Add("take_aim_dodge_debuff", () => {
			return new CombatAbilityEffect
			(
				name: "take_aim_dodge_debuff",
				value: -35,
				duration: 1,
				effectType: EffectType.debuff,
				targetType: TargetType.self,
				statType: CombatEntity.EffectType.dodge,
				logText: "Dodge--"
			);
		});

		Add("take_aim_reaction_buff", () => {
			return new CombatAbilityEffect
			(
				name: "take_aim_reaction_buff",
				value: 10,
				duration: 1,
				effectType: EffectType.buff,
				targetType: TargetType.self,
				statType: CombatEntity.EffectType.reaction,
				logText: "Reac+++"
			);
		});

		// Brace uses a buff with a negative value, -2 priority for 2. Its dodge bonus below lasts
		// only 1, so the two brace effects do not share a duration.
		Add("brace_priority_decrease", () => {
			return new CombatAbilityEffect
			(
				name: "brace_priority_decrease",
				value: -2,
				duration: 2,
				effectType: EffectType.buff,
				targetType: TargetType.self,
				statType: CombatEntity.EffectType.priority,
				logText: "Priority--"
			);
		});

		Add("brace_dodge_buff", () => {
			return new CombatAbilityEffect
			(
				name: "brace_dodge_buff",
				value: 12,
				duration: 1,
				effectType: EffectType.buff,
				targetType: TargetType.self,
				statType: CombatEntity.EffectType.dodge,
				logText: "dodge++"
			);
		});

		// The fixalin pair lasts 25. Its speed entry targets the reaction stat, so the key name
		// and the stat differ.
		Add("fixalin_dodge", () => {
			return new CombatAbilityEffect
			(
				name: "fixalin_dodge",
				value: 5,
				duration: 25,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.dodge,
				logText: "dodge+"
			);
		});

		Add("fixalin_speed", () => {
			return new CombatAbilityEffect
			(
				name: "fixalin_speed",
				value: 3,
				duration: 25,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.reaction,
				logText: "reaction+"
			);
		});

		// Raises maxHealth rather than health. spa_max_hp uses the same stat at +25.
		Add("blood_red_max_health", () => {
			return new CombatAbilityEffect
			(
				name: "blood_red_max_health",
				value: 35,
				duration: 5,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.maxHealth,
				logText: "max health++"
			);
		});

		// This is the only allFriendly entry, giving +15 accuracy for 3 to the whole side.
		Add("xeno_warcry_acc_buff", () => {
			return new CombatAbilityEffect
			(
				name: "xeno_warcry_acc_buff",
				value: 15,
				duration: 3,
				effectType: EffectType.buff,
				targetType: TargetType.allFriendly,
				statType: CombatEntity.EffectType.accuracyPercentage,
				logText: "acc++"
			);
		});

		Add("xeno_mark_dodge_debuff", () => {
			return new CombatAbilityEffect
			(
				name: "xeno_mark_dodge_debuff",
				value: -10,
				duration: 3,
				effectType: EffectType.debuff,
				targetType: TargetType.singleEnemy,
				statType: CombatEntity.EffectType.dodge,
				logText: "dodge--"
			);
		});

		Add("xeno_mark_priority_increase", () => {
			return new CombatAbilityEffect
			(
				name: "xeno_mark_priority_increase",
				value: 15,
				duration: 3,
				effectType: EffectType.debuff,
				targetType: TargetType.singleEnemy,
				statType: CombatEntity.EffectType.priority,
				logText: "priority++"
			);
		});

		// Prey trades +20 accuracy for -20 dodge on the user, both lasting 2.
		Add("xeno_prey_acc_buff", () => {
			return new CombatAbilityEffect
			(
				name: "xeno_prey_acc_buff",
				value: 20,
				duration: 2,
				effectType: EffectType.buff,
				targetType: TargetType.self,
				statType: CombatEntity.EffectType.accuracyPercentage,
				logText: "acc++"
			);
		});

		Add("xeno_prey_dodge_debuff", () => {
			return new CombatAbilityEffect
			(
				name: "xeno_prey_dodge_debuff",
				value: -20,
				duration: 2,
				effectType: EffectType.debuff,
				targetType: TargetType.self,
				statType: CombatEntity.EffectType.dodge,
				logText: "dodge--"
			);
		});

		Add("xeno_irritant_acc_debuff", () => {
			// The arguments after name are positional and bind in the constructor's parameter
			// order. A change to that order would rebind them, whereas the named form used by
			// every other entry would be unaffected.
			return new CombatAbilityEffect
			(
				name: "xeno_irritant_acc_debuff",
				-12, // value
				2, // duration
				EffectType.debuff,
				TargetType.allEnemy,
				CombatEntity.EffectType.accuracyPercentage,
				"acc--" // logText
			);
		});

		// Uses the overtimeAttack kind for -4 health over 5, rather than the bleeding or burning
		// kinds used by the other damage-over-time entries.
		Add("xeno_toxin_attack", () => {
			return new CombatAbilityEffect
			(
				name: "xeno_toxin_attack",
				value: -4,
				duration: 5,
				effectType: EffectType.overtimeAttack,
				targetType: TargetType.singleEnemy,
				statType: CombatEntity.EffectType.health,
				logText: "Xeno Toxin"
			);
		});

		Add("xeno_empower_effect", () => {
			return new CombatAbilityEffect
			(
				name: "xeno_empower_effect",
				value: 0,
				duration: 1,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.none,
				logText: "Empower"
			);
		});

		Add("xeno_knockdown_stun", () => {
			return new CombatAbilityEffect
			(
				name: "xeno_knockdown_stun",
				value: 1,
				duration: 2,
				effectType: EffectType.stun,
				targetType: TargetType.singleEnemy
			);
		});

		// Omits logText, unlike every other heal here, and gives 6 per step for 5.
		Add("xeno_healing_spray_heal", () => {
			return new CombatAbilityEffect
			(
				name: "xeno_healing_spray_heal",
				value: 6,
				duration: 5,
				effectType: EffectType.overtimeHeal,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.health
			);
		});

		// spa_heal and spa_heal2 have identical numbers, 1 for 100, and differ only in key and log
		// label. Neither passes isOutOfCombat.
		Add("spa_heal", () => {
			return new CombatAbilityEffect
			(
				name: "spa_heal",
				value: 1,
				duration: 100,
				effectType: EffectType.overtimeHeal,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.health,
				logText: "Spa Rested"
			);
		});

		Add("spa_heal2", () => {
			return new CombatAbilityEffect
			(
				name: "spa_heal2",
				value: 1,
				duration: 100,
				effectType: EffectType.overtimeHeal,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.health,
				logText: "Spa Rested+"
			);
		});

		// Only the four spa stat buffs set isOutOfCombat to true. Every other entry, the spa heals
		// included, leaves it at the constructor default.
		Add("spa_acc", () => {
			return new CombatAbilityEffect
			(
				name: "spa_acc",
				value: 5,
				duration: 100,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.accuracyPercentage,
				logText: "Spa Accuracy Buff",
				isOutOfCombat: true
			);
		});

		Add("spa_cc", () => {
			return new CombatAbilityEffect
			(
				name: "spa_cc",
				value: 4,
				duration: 100,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.criticalChanceDealing,
				logText: "Spa Critical Chance",
				isOutOfCombat: true
			);
		});

		Add("spa_dodge", () => {
			return new CombatAbilityEffect
			(
				name: "spa_dodge",
				value: 4,
				duration: 100,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.dodge,
				logText: "Spa Dodge",
				isOutOfCombat: true
			);
		});

		// All spa entries share the 100 duration. This +25 maxHealth is below
		// blood_red_max_health's +35 but lasts 100 / 5 = 20 times as long.
		Add("spa_max_hp", () => {
			return new CombatAbilityEffect
			(
				name: "spa_max_hp",
				value: 25,
				duration: 100,
				effectType: EffectType.buff,
				targetType: TargetType.singleFriendly,
				statType: CombatEntity.EffectType.maxHealth,
				logText: "Spa Max Health",
				isOutOfCombat: true
			);
		});
	}
}
