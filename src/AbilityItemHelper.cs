/*
 * Turns an item's combat data into tooltip lines written into a caller-supplied RichTextBuilder.
 * CreateHoverTargetTooltip adds one hit-chance line for a specific character target.
 * CreateToolTipFromEffects writes one sentence per effect and then an optional accuracy-modifier
 * line. Both methods treat a bonusAccuracy of ALWAYS_HIT as a guaranteed hit and print no accuracy
 * figures for it.
 */
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class AbilityItemHelper
{
    /// <summary>
    /// Sentinel value for bonusAccuracy rather than a real percentage; any other value is added as
    /// a normal modifier.
    /// </summary>
    private const int ALWAYS_HIT = 1000;

    // Builds the per-target hover preview shown in the tooltip while the cursor is over
    // a character. Shows total hit chance vs. that target — the ability's accuracy
    // stacked on the attacker's accuracyPercentage, minus the target's dodge.
    // Items without effects, always-hit items and non-character targets leave the
    // builder untouched.
    public static void CreateHoverTargetTooltip(RichTextBuilder builder, GameItem source, GameItem target)
    {
        if (source.effects.Count == 0 || source.bonusAccuracy == ALWAYS_HIT)
            return;
        if (target is not GameCharacterItem targetCharacter)
            return;

        // The attacker is the GameCharacterItem that GraphUtils finds as a parent of the ability
        // item, so its accuracy is the owner's.
        GameCharacterItem attacker = GraphUtils.FindParentType<GameCharacterItem>(source);
        int attackerAccuracy = attacker.accuracyPercentage;
        // Worked example: an attacker with 70 accuracy, an ability with +10 and a target with 25
        // dodge give 70 + 10 - 25 = 55. The result is not clamped, so it can show above 100 or
        // below 0.
        int total = attackerAccuracy + source.bonusAccuracy - targetCharacter.dodge;

        // The empty line separates the hit chance from whatever the builder already holds.
        builder.AddLine("");
        builder.AddLine("Total hit chance:" + total, true, RenderHandler.ColorPalette.LightTurquoise);
    }

    public static void CreateToolTipFromEffects(RichTextBuilder builder, GameItem item)
    {
        if (item.effects == null || item.effects.Count == 0)
            return;

        // Each effect's sentence is built in a fixed order: repeat count, apply chance, verb,
        // target, amount, stat, duration. With repeat 2, chance 50, attack on singleEnemy, uniform
        // 3 to -5 on health for 2 turns, the line reads "x2 50% chance of Damage an enemy by 3-5
        // HP /turn for 2 turns".
        foreach (CombatAbilityEffect effect in item.effects)
        {
            // Callback and none effects have nothing to describe, so they produce no line at all.
            if (effect.abilityEffectType == CombatAbilityEffect.EffectType.callback
                || effect.abilityEffectType == CombatAbilityEffect.EffectType.none)
            {
                continue;
            }
            string content = "";
            // The colour stays LightCyan for any effect type that none of the branches below
            // matches.
            RenderHandler.ColorPalette color = RenderHandler.ColorPalette.LightCyan;
            // A repeat of 1 is the normal case and gets no "x1" prefix.
            if (effect.repeat != 1)
            {
                content += "x" + effect.repeat + " ";
            }
            // A chance of exactly 100 is left unstated, so only partial chances are printed.
            if (effect.effectApplyChance != 100)
            {
                content += effect.effectApplyChance + "% chance of ";
            }

            if (effect.abilityEffectType == CombatAbilityEffect.EffectType.heal)
            {
                content += "Heal ";
                color = RenderHandler.ColorPalette.LightGreen;
            }
            // This is a separate if rather than part of the else-if chain. Heal is not matched by
            // any later branch, so heal still gets only the single "Heal " from above.
            if (effect.abilityEffectType == CombatAbilityEffect.EffectType.overtimeHeal)
            {
                content += "Heal ";
                color = RenderHandler.ColorPalette.LightGreen;
            }
            else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.attack)
            {
                content += "Damage ";
                color = RenderHandler.ColorPalette.VeryLightRed;
            }
            else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.overtimeAttack)
            {
                content += "Damage ";
                color = RenderHandler.ColorPalette.VeryLightRed;
            }
            else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.bleeding)
            {
                content += "Bleed ";
                color = RenderHandler.ColorPalette.VeryLightRed;
            }
            else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.burning)
            {
                content += "Burn ";
                color = RenderHandler.ColorPalette.Red;
            }
            else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.toxin)
            {
                content += "Poison ";
                color = RenderHandler.ColorPalette.Green;
            }
            else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.buff)
            {
                content += "Buff ";
                color = RenderHandler.ColorPalette.LightOrange;
            }
            else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.debuff)
            {
                content += "Debuff ";
                color = RenderHandler.ColorPalette.Gray;
            }
            else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.stun)
            {
                content += "Stun ";
                color = RenderHandler.ColorPalette.LightYellow;
            }
            else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.setOverwatch)
            {
                content += "Set overwatch ";
                color = RenderHandler.ColorPalette.LightOrange;
            }
            else if (effect.abilityEffectType == CombatAbilityEffect.EffectType.setRetaliate)
            {
                content += "Set retaliate ";
                color = RenderHandler.ColorPalette.LightOrange;
            }
            // Target types not listed here add no words, and the sentence runs straight on to the
            // amount.
            if (effect.abilityTargetType == CombatAbilityEffect.TargetType.singleEnemy)
            {
                content += "an enemy ";
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.allEnemy)
            {
                content += "all enemies ";
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.all)
            {
                content += "all ";
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.self)
            {
                content += "self ";
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.singleFriendly)
            {
                content += "an ally ";
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.singleFriendlyExceptSelf)
            {
                content += "an ally except self ";
            }
            else if (effect.abilityTargetType == CombatAbilityEffect.TargetType.allFriendly)
            {
                content += "all allies ";
            }

            // The amount is left out for stun, overwatch and retaliate, and for effects with no
            // affected stat, because those have no number to apply.
            if (effect.abilityEffectType != CombatAbilityEffect.EffectType.stun &&
                effect.affectedStat != CombatEntity.EffectType.none
                && effect.abilityEffectType != CombatAbilityEffect.EffectType.setOverwatch
                && effect.abilityEffectType != CombatAbilityEffect.EffectType.setRetaliate)
            {
                if (effect.valueType == CombatAbilityEffect.ValueType.uniform)
                {
                    // Abs removes the sign from both ends of the range, so negative damage values
                    // read as plain magnitudes. For example, -3 and -8 show as "by 3-8".
                    content += "by " + System.Math.Abs(effect.valueLow) + "-" + System.Math.Abs(effect.valueHigh) + " ";
                }
                else
                {
                    // Non-uniform values are printed as stored, including any minus sign.
                    content += "by " + effect.value + " ";
                }
            }

            // The stat name follows the amount, giving phrases such as "by 5 dodge".
            if (effect.affectedStat != CombatEntity.EffectType.none)
            {
                if (effect.affectedStat == CombatEntity.EffectType.health)
                {
                    content += "HP ";
                }
                else if (effect.affectedStat == CombatEntity.EffectType.accuracyPercentage)
                {
                    content += "accuracy ";
                }
                else if (effect.affectedStat == CombatEntity.EffectType.dodge)
                {
                    content += "dodge ";
                }
                else if (effect.affectedStat == CombatEntity.EffectType.priority)
                {
                    content += "priority ";
                }
                else if (effect.affectedStat == CombatEntity.EffectType.reaction)
                {
                    content += "reaction ";
                }
                else if (effect.affectedStat == CombatEntity.EffectType.maxHealth)
                {
                    content += "Max HP ";
                }
                else if (effect.affectedStat == CombatEntity.EffectType.criticalChanceDealing)
                {
                    content += "crit chance ";
                }
                else if (effect.affectedStat == CombatEntity.EffectType.criticalChanceReceving)
                {
                    content += "crit chance resistance ";
                }
                else if (effect.affectedStat == CombatEntity.EffectType.none && effect.abilityEffectType != CombatAbilityEffect.EffectType.stun)
                {
                    content += "with " + effect.name + " ";
                }
            }
            // A duration of 0 means the effect is instant and gets no duration text.
            if (effect.duration != 0)
            {
                // Only damage and heal types repeat each turn, so only they get the "/turn"
                // marker. Buffs and stuns just state how long they last.
                if (effect.abilityEffectType == CombatAbilityEffect.EffectType.attack
                    || effect.abilityEffectType == CombatAbilityEffect.EffectType.overtimeAttack
                    || effect.abilityEffectType == CombatAbilityEffect.EffectType.bleeding
                    || effect.abilityEffectType == CombatAbilityEffect.EffectType.burning
                    || effect.abilityEffectType == CombatAbilityEffect.EffectType.toxin
                    || effect.abilityEffectType == CombatAbilityEffect.EffectType.heal
                    || effect.abilityEffectType == CombatAbilityEffect.EffectType.overtimeHeal)
                {
                    content += "/turn ";
                }
                // Picks the singular "turn" for a duration of 1 and "turns" otherwise.
                if (effect.duration == 1)
                {
                    content += "for " + effect.duration + " turn";
                }
                else
                {
                    content += "for " + effect.duration + " turns";
                }
            }
            builder.AddLine(content, true, color);
        }

        // The accuracy line appears only for a real, nonzero modifier. Items that always hit and
        // items with 0 show nothing here.
        if (item.bonusAccuracy != ALWAYS_HIT && item.bonusAccuracy != 0)
        {
            string content = "Accuracy Modifier: ";
            if (item.bonusAccuracy == ALWAYS_HIT)
            {
                content += "ALWAYS ACCURATE";
            }
            else if (item.bonusAccuracy > 0)
            {
                content += "+";
                content += item.bonusAccuracy.ToString();
            }
            else
            {
                content += item.bonusAccuracy.ToString();
            }
            builder.AddLine(content, true, RenderHandler.ColorPalette.LightCyan);
        }
    }
}
