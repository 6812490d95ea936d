/*
 * Registers five named effect factories with the base directory during initialization, each key
 * mapped to a lambda that builds a new CombatAbilityEffect whose first argument repeats that key.
 * Four thirst levels share the survivalThirst tag, and "dead" stands apart with no tag, target or
 * entity effect.
 */
using System;
using UnityEngine;

/// <summary>
/// Directory of permanent effects.
/// These effects should be permanent for their owners, thus their duration is
/// always 999.
/// </summary>
public class CombatAbilityEffectPermanentDirectory : CombatAbilityEffectDirectory
{
     /// <summary>
     /// Each key passed to Add must match the id given to its constructor, or a lookup by key would
     /// return an effect whose id differs.
     /// </summary>
     protected override void InitDirectory()
     {
          Add("extreme_dehydration", () =>
               {
                    // The three thirst debuffs differ only in name and the second argument, which
                    // runs -6, -4, -2 from most to least severe.
                    CombatAbilityEffect ae = new CombatAbilityEffect("extreme_dehydration", -6, 999, CombatAbilityEffect.EffectType.debuff, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.accuracyPercentage, "Extreme Dehydration", 1, 100, CombatAbilityEffect.ValueType.standard, true, false);
                    // The tag is applied after construction, so every thirst entry needs its own
                    // EnableTag call.
                    ae.EnableTag(CombatAbilityEffect.EffectTag.survivalThirst);

                    return ae;
               });

          Add("dehydration", () =>
               {
                    CombatAbilityEffect ae = new CombatAbilityEffect("dehydration", -4, 999, CombatAbilityEffect.EffectType.debuff, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.accuracyPercentage, "Dehydration", 1, 100, CombatAbilityEffect.ValueType.standard, true, false);
                    ae.EnableTag(CombatAbilityEffect.EffectTag.survivalThirst);

                    return ae;
               });

          Add("thirsty", () =>
               {
                    CombatAbilityEffect ae = new CombatAbilityEffect("thirsty", -2, 999, CombatAbilityEffect.EffectType.debuff, CombatAbilityEffect.TargetType.singleFriendly, CombatEntity.EffectType.accuracyPercentage, "Thirsty", 1, 100, CombatAbilityEffect.ValueType.standard, true, false);
                    ae.EnableTag(CombatAbilityEffect.EffectTag.survivalThirst);

                    return ae;
               });

          Add("well_hydrated", () =>
               {
                    // This is the only buff here, and it targets self rather than singleFriendly,
                    // with a positive value of 5.
                    CombatAbilityEffect ae = new CombatAbilityEffect("well_hydrated", 5, 999, CombatAbilityEffect.EffectType.buff, CombatAbilityEffect.TargetType.self, CombatEntity.EffectType.accuracyPercentage, "Well Hydrated", 1, 100, CombatAbilityEffect.ValueType.standard, true, false);
                    ae.EnableTag(CombatAbilityEffect.EffectTag.survivalThirst);

                    return ae;
               });

          Add("dead", () =>
               {
                    // No tag is enabled, so the effect can be returned straight from the
                    // constructor.
                    return new CombatAbilityEffect("dead", 1, 999, CombatAbilityEffect.EffectType.debuff, CombatAbilityEffect.TargetType.none, CombatEntity.EffectType.none, "Dead", 1, 100, CombatAbilityEffect.ValueType.standard, true, false);
               });
     }
}
