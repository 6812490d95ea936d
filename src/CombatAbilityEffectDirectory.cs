/*
 * Creates blank CombatAbilityEffect objects with only the identifier fields set; Empty leaves the
 * identifier null, while the enum overload fills identifier and identifierName through TagSystem
 * from the same enum value.
 */
using System;

public abstract class CombatAbilityEffectDirectory : Directory<CombatAbilityEffect>
{
    public override CombatAbilityEffect Empty()
    {
        return CreateEmptyCombatAbilityEffect();
    }
    public static CombatAbilityEffect CreateEmptyCombatAbilityEffect(string identifier = null)
    {
        return new CombatAbilityEffect() { identifier = identifier};
    }
    public static CombatAbilityEffect CreateEmptyCombatAbilityEffect<K>(K identifierValue) where K : Enum
    {
        var identifier = TagSystem.EnumToString(identifierValue);
        return new CombatAbilityEffect() { identifier = identifier, identifierName = TagSystem.EnumToDisplayString(identifierValue)};
    }
}
