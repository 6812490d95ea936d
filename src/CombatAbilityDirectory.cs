/*
 * Builds blank CombatAbility objects for the directory: Empty gives one with a null identifier,
 * and the static helpers start from an empty item and set a string identifier or, for an enum key,
 * both its string and display forms.
 */
using System;

public abstract class CombatAbilityDirectory : Directory<CombatAbility>
{
    public override CombatAbility Empty()
    {
        return CreateEmptyCombatAbility();
    }
    public static CombatAbility CreateEmptyCombatAbility(string identifier = null)
    {
        var item = ItemDirectory.CreateEmptyItem(identifier);
        item.identifier = identifier;
        return item;
    }
    public static CombatAbility CreateEmptyCombatAbility<K>(K identifierValue) where K : Enum
    {
        var identifier = TagSystem.EnumToString(identifierValue);
        var item = ItemDirectory.CreateEmptyItem(identifier);
        item.identifier = identifier;
        item.identifierName = TagSystem.EnumToDisplayString(identifierValue);
        return item;
    }
}
