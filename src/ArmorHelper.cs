/*
 * Applies incoming damage to a character's armor items and keeps the integer tags that describe
 * each piece of armor. All armor state lives in named tags on each GameItem, read with
 * GetTagReadonly and written with ModifyTag. InitArmorItem creates those tags, the repair methods
 * and ModifyArmor rewrite the current and max values, and the two damage methods use up current
 * armor. Both damage methods take damage as a negative number, return the part armor did not
 * absorb, and may queue a short action that logs and floats the absorbed amount. The tooltip and
 * GetArmorItemValue only read the tags.
 */
using System.Collections.Generic;

public class ArmorHelper
{
    /// <summary>
    /// Marks an item as armor: InitArmorItem enables it and sets it as the item type, and IsTag
    /// checks on it gate the tooltip and GetArmorItemValue.
    /// </summary>
    public const string ARMOR_TAG = "armor_item";
    public const string DEFAULT_ARMOR_VALUE = "default_armor_value";
    public const string CURRENT_MAX_ARMOR_VALUE = "current_max_armor_value";
    public const string CURRENT_ARMOR_VALUE = "current_armor_value";
    public const string ARMOR_EFFICIENCY = "armor_efficiency";
    public const string ARMOR_MITIGATION = "armor_mitigation"; // chance to not lost armor when hit
    public const string ARMOR_PROTECTION = "armor_protection"; // direct mitigation on hit
    public const string ARMOR_RESILIENCE = "armor_resilience"; // marigin of mitigation value when armor value is empty
    public const string ARMOR_ACCURACY_MODIFIER = "armor_accuracy_modifier";
    public const string ARMOR_DODGE_MODIFIER = "armor_dodge_modifier";
    /// <summary>
    /// Absorbs one point of damage per armored item per pass, cycling through the list until the
    /// damage is gone or no item has armor left. For example, with damage -5, items at armor 2 and
    /// 1, and every mitigation roll failing: pass one takes 2→1 and 1→0, leaving 3; pass two takes
    /// 1→0, leaving 2. The loop then stops and 2 is returned, with 3 absorbed.
    /// </summary>
    public static int DistributeDamage(List<GameItem> allArmorItem, int damage, GameCharacterItem entity)
    {
        int remainingDamage = damage * -1; // What is being taken from their HP bar
        int absorbedDamdage = 0;

        while (remainingDamage > 0 && AnyArmorValueRemain(allArmorItem))
        {
            foreach (GameItem item in allArmorItem)
            {
                int currentArmorValue = item.GetTagReadonly(CURRENT_ARMOR_VALUE).GetInt();
                if (currentArmorValue > 0 && remainingDamage > 0)
                {
                    // A successful mitigation roll still absorbs the point but leaves the armor
                    // value untouched. The loop still ends because remainingDamage drops on every
                    // absorbed point.
                    if (!RNG.Roll(item.GetTagReadonly(ARMOR_MITIGATION).GetInt()))
                    {
                        item.ModifyTag(CURRENT_ARMOR_VALUE, (state) =>
                        {
                            state.SetInt(currentArmorValue - 1);
                        });
                    }
                    remainingDamage--;
                    absorbedDamdage++;
                }

                if (remainingDamage <= 0)
                {
                    // When every point is absorbed, the method returns 0 here, before the log
                    // action below is queued.
                    return 0;
                }
            }
        }

        

        if (absorbedDamdage != 0) ActionQueue.current.Add(new EmptyAction(0.2f).SetBeginFunc(() =>
        {
            CombatLog.log(entity.name + "'s armor was able to defend against " + absorbedDamdage + " damage!", RenderHandler.ColorPalette.VeryLightGray);
            SplashTextManager.Instance.DisplayFloatText(entity, (-absorbedDamdage).ToString(), SplashTextManager.TextMode.ArmorDamage);
        }));
        return remainingDamage;
    }

    /// <summary>
    /// Runs three stages in order on the same remainingDamage: resilience on empty armor, flat
    /// protection, then efficiency rolls one point at a time. What is left after all three is
    /// returned as HP damage.
    /// </summary>
    public static int DistributeDamageWithEfficiency(List<GameItem> allArmorItem, int damage, GameCharacterItem entity)
    {
        int remainingDamage = damage * -1; // What is being taken from their HP bar
        int absorbedDamdage = 0;

        // Damage by ARMOR_RESILIENCE first when !HasArmorValue
        foreach (GameItem item in allArmorItem)
        {
            int currentArmorValue = item.GetTagReadonly(CURRENT_ARMOR_VALUE).GetInt();
            int resilience = item.GetTagReadonly(ARMOR_RESILIENCE).GetInt();

            // Only items whose armor is already empty use resilience, and this stage never writes
            // any tag. For example, with 7 damage and resilience 3, the item blocks 3 and 4 damage
            // remains.
            if (currentArmorValue <= 0 && resilience > 0)
            {
                int blockedDamage = 0;
                if (remainingDamage > resilience)
                {
                    blockedDamage = resilience;
                }
                else
                {
                    blockedDamage = remainingDamage;
                }

                remainingDamage -= blockedDamage;
                absorbedDamdage += blockedDamage;
            }
        }

        // Damage by ARMOR_PROTECTION first
        foreach (GameItem item in allArmorItem)
        {
            int protection = item.GetTagReadonly(ARMOR_PROTECTION).GetInt();
            int armorValue = item.GetTagReadonly(CURRENT_ARMOR_VALUE).GetInt();

            // Items with no protection or no armour value are skipped while damage remains.
            if ((protection <= 0 || armorValue <= 0) && remainingDamage >= 1)
            {
                continue;
            }

            // The item blocks the smaller of the remaining damage and its protection. For example,
            // with protection 4, armor 10 and 6 damage, it blocks 4, the armor drops to 6, and 2
            // damage remains.
            int blockedDamage = 0;
            if (remainingDamage > protection)
            {
                blockedDamage = protection;
            }
            else
            {
                blockedDamage = remainingDamage;
            }

            remainingDamage -= blockedDamage;
            absorbedDamdage += blockedDamage;

            // Armor goes down by the full blocked amount and is not clamped here, so protection
            // larger than the current armor can leave a negative value.
            item.ModifyTag(CURRENT_ARMOR_VALUE, (state) =>
            {
                state.SetInt(armorValue - blockedDamage);
            });

            if (remainingDamage < 1)
            {
                break;
            }
        }

        // Damage by ARMOR_EFFICIENCY
        int efficiencyPoints = remainingDamage;
        // The number of rounds is fixed to the damage left after the first two stages. Each round
        // absorbs at most one point, so rounds where no item wins its efficiency roll leave that
        // point to go through to HP.
        for (int j = 0; j < efficiencyPoints; j++)
        {
            // Items are tried in list order, and the first armored item that passes its efficiency
            // roll takes the point. Earlier items in the list are therefore favored.
            foreach (GameItem item in allArmorItem)
            {
                int currentArmorValue = item.GetTagReadonly(CURRENT_ARMOR_VALUE).GetInt();
                int efficiency = item.GetTagReadonly(ARMOR_EFFICIENCY).GetInt();

                // Require currentArmorValue
                if (currentArmorValue <= 0)
                {
                    continue;
                }

                // Require remainingDamage
                if (remainingDamage <= 0)
                {
                    break;
                }

                // Damage if RNG.Roll(efficiency)
                if (!RNG.Roll(efficiency))
                {
                    continue;
                }

                // Damage if !RNG.Roll(ARMOR_MITIGATION)
                if (!RNG.Roll(item.GetTagReadonly(ARMOR_MITIGATION).GetInt()))
                {
                    item.ModifyTag(CURRENT_ARMOR_VALUE, (state) =>
                    {
                        state.SetInt(currentArmorValue - 1);
                    });
                }

                // Damage eat happent
                remainingDamage--;
                absorbedDamdage++;
                // Ends the round after one absorbed point, so the next round starts again from the
                // first item.
                break;
            }
        }

        if (absorbedDamdage != 0) ActionQueue.current.Add(new EmptyAction(0.2f).SetBeginFunc(() =>
        {
            CombatLog.log(entity.name + "'s armor was able to defend against " + absorbedDamdage + " damage!", RenderHandler.ColorPalette.VeryLightGray);
            SplashTextManager.Instance.DisplayFloatText(entity, (-absorbedDamdage).ToString(), SplashTextManager.TextMode.ArmorDamage);
        }));

        return remainingDamage;
    }

    /// <summary>
    /// Scans the whole list with no early exit. It returns true if any item has current armor above
    /// zero, and false for an empty list.
    /// </summary>
    public static bool AnyArmorValueRemain(List<GameItem> allArmorItem)
    {
        bool any = false;
        foreach (GameItem item in allArmorItem)
        {
            if (item.GetTagReadonly(CURRENT_ARMOR_VALUE).GetInt() > 0)
            {
                any = true;
            }
        }
        return any;
    }

    /// <summary>
    /// Writes nothing for items without the armor tag or with a max armor of 0 or below. Efficiency
    /// is always listed, and the other stats only when they are nonzero.
    /// </summary>
    public static void CreateArmorItemTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(ARMOR_TAG))
        {
            int currentArmorValue = item.GetTagReadonly(CURRENT_ARMOR_VALUE).GetInt();
            int maxArmorValue = item.GetTagReadonly(CURRENT_MAX_ARMOR_VALUE).GetInt();
            int efficiency = item.GetTagReadonly(ARMOR_EFFICIENCY).GetInt();
            int mitigation = item.GetTagReadonly(ARMOR_MITIGATION).GetInt();
            int protection = item.GetTagReadonly(ARMOR_PROTECTION).GetInt();
            int resilience = item.GetTagReadonly(ARMOR_RESILIENCE).GetInt();
            int accuracyModifier = item.GetTagReadonly(ARMOR_ACCURACY_MODIFIER).GetInt();
            int dodgeModifier = item.GetTagReadonly(ARMOR_DODGE_MODIFIER).GetInt();
            if (maxArmorValue > 0)
            {
                builder.AddLine("Efficiency: " + efficiency + "%", ignoreEmpty: true, RenderHandler.ColorPalette.LightCyan);
                if (mitigation != 0)
                {
                    builder.AddLine("Mitigation: " + mitigation + "%", ignoreEmpty: true, RenderHandler.ColorPalette.LightCyan);
                }
                if (protection != 0)
                {
                    builder.AddLine("Protection: " + protection, ignoreEmpty: true, RenderHandler.ColorPalette.LightCyan);
                }
                if (resilience != 0)
                {
                    builder.AddLine("Resilience: " + resilience, ignoreEmpty: true, RenderHandler.ColorPalette.LightCyan);
                }
                if (accuracyModifier != 0)
                {
                    builder.AddLine("Accuracy  : " + accuracyModifier, ignoreEmpty: true, RenderHandler.ColorPalette.LightOrange);
                }
                if (dodgeModifier != 0)
                {
                    builder.AddLine("Dodge     : " + dodgeModifier, ignoreEmpty: true, RenderHandler.ColorPalette.LightOrange);
                }

                builder.Add(" Armor: ", RenderHandler.ColorPalette.LightCyan);
                // The fill is current divided by max as a float. For example, 3 of 12 gives 0.25.
                // The max > 0 check above keeps this from dividing by zero.
                builder.AddProgressBar(currentArmorValue / (float)maxArmorValue, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan, null, " ", addFullLength: true, bold: false);
                builder.AddLine("(" + currentArmorValue.ToString() + "/" + maxArmorValue.ToString() + ")", ignoreEmpty: true, RenderHandler.ColorPalette.LightCyan);
            }
        }
    }

    /// <summary>
    /// Sets current armor to the current max, without checking the armor tag or the sign of the
    /// max.
    /// </summary>
    public static void RepairArmorWithoutLoss(GameItem item) 
    {
        int maxArmorValue = item.GetTagReadonly(CURRENT_MAX_ARMOR_VALUE).GetInt();
        item.ModifyTag(CURRENT_ARMOR_VALUE, (state) =>
        {
            state.SetInt(maxArmorValue);
        });
    }

    /// <summary>
    /// Lowers the max by one and refills current armor to that new max. For example, a max of 8
    /// leaves both values at 7. Nothing happens when the max is already 0 or below.
    /// </summary>
    public static void RepairArmorWithLoss(GameItem item)
    {
        int maxArmorValue = item.GetTagReadonly(CURRENT_MAX_ARMOR_VALUE).GetInt();
        if (maxArmorValue > 0)
        {
            item.ModifyTag(CURRENT_MAX_ARMOR_VALUE, (state) =>
            {
                state.SetInt(maxArmorValue - 1);
            });
            item.ModifyTag(CURRENT_ARMOR_VALUE, (state) =>
            {
                state.SetInt(maxArmorValue - 1);
            });
        }
    }

    /// <summary>
    /// Adds repairAmount to current armor and caps the result at the current max. For example,
    /// current 5 + 4 with a max of 7 gives 7. The new value is only written when the max is above
    /// zero.
    /// </summary>
    public static void RepairArmorWithAmount(GameItem item, int repairAmount)
    {
        int maxArmorValue = item.GetTagReadonly(CURRENT_MAX_ARMOR_VALUE).GetInt();
        int currentArmor = item.GetTagReadonly(CURRENT_ARMOR_VALUE).GetInt();
        int newArmorValue = currentArmor + repairAmount;
        if (newArmorValue > maxArmorValue)
        {
            newArmorValue = maxArmorValue;
        }

        if (maxArmorValue > 0)
        {
            item.ModifyTag(CURRENT_ARMOR_VALUE, (state) =>
            {
                state.SetInt(newArmorValue);
            });
        }
    }

    public static void InitArmorItem(GameItem item, int defaultArmorValue, int efficiency, int mitigation, int protection, int resilience = 0, int accuracyModifier = 0, int dodgeModifier = 0)
    {
        // The default, max and current armor all start at defaultArmorValue. DEFAULT_ARMOR_VALUE
        // is not changed by any repair or damage method here.
        item.EnableTag(ARMOR_TAG, false);
        item.ModifyTag(DEFAULT_ARMOR_VALUE, (state) =>
        {
            state.Enable().SetInt(defaultArmorValue);
        });
        item.ModifyTag(CURRENT_MAX_ARMOR_VALUE, (state) =>
        {
            state.Enable().SetInt(defaultArmorValue);
        });
        item.ModifyTag(CURRENT_ARMOR_VALUE, (state) =>
        {
            state.Enable().SetInt(defaultArmorValue);
        });
        item.ModifyTag(ARMOR_EFFICIENCY, (state) =>
        {
            state.Enable().SetInt(efficiency);
        });
        item.ModifyTag(ARMOR_MITIGATION, (state) =>
        {
            state.Enable().SetInt(mitigation);
        });
        item.ModifyTag(ARMOR_PROTECTION, (state) =>
        {
            state.Enable().SetInt(protection);
        });
        item.ModifyTag(ARMOR_RESILIENCE, (state) =>
        {
            state.Enable().SetInt(resilience);
        });
        item.ModifyTag(ARMOR_ACCURACY_MODIFIER, (state) =>
        {
            state.Enable().SetInt(accuracyModifier);
        });
        item.ModifyTag(ARMOR_DODGE_MODIFIER, (state) =>
        {
            state.Enable().SetInt(dodgeModifier);
        });

        item.SetType(ARMOR_TAG);
        item.SetGameItemType("ARMOR");

        // The slot handlers capture the accuracyModifier and dodgeModifier parameters, not the
        // tags, so later tag edits do not change what is added or removed. Handlers are appended
        // with +=, so each call to InitArmorItem on the same item adds another pair.
        item.onSlotAddItemFunc += (i, g, s) =>
        {
            // The bonus goes to the nearest parent GameItem that is a GameCharacterItem. If there
            // is none, nothing changes.
            GameCharacterItem character = GraphUtils.FindParentType<GameItem>(i) as GameCharacterItem;
            if (character != null)
            {
                character.accuracyPercentage += accuracyModifier;
                character.dodge += dodgeModifier;
            }
        };

        // Subtracts exactly what the add handler gave, which keeps the character's accuracy and
        // dodge balanced across equip and unequip.
        item.onSlotRemoveItemFunc += (i, g, s) =>
        {
            GameCharacterItem character = GraphUtils.FindParentType<GameItem>(i) as GameCharacterItem;
            if (character != null)
            {
                character.accuracyPercentage -= accuracyModifier;
                character.dodge -= dodgeModifier;
            }
        };
    }

    /// <summary>
    /// Subtracts both amounts from the current values with no clamping, so negative arguments raise
    /// armor and large ones can push it below zero. Both tags are enabled as they are written.
    /// </summary>
    public static void ModifyArmor(GameItem item, int removeArmorValue, int removeMaxArmorValue)
    {
        int currentArmor = item.GetTagReadonly(CURRENT_ARMOR_VALUE).GetInt();
        int maxArmor = item.GetTagReadonly(CURRENT_MAX_ARMOR_VALUE).GetInt();

        item.ModifyTag(CURRENT_MAX_ARMOR_VALUE, (state) =>
        {
            state.Enable().SetInt(maxArmor - removeMaxArmorValue);
        });

        item.ModifyTag(CURRENT_ARMOR_VALUE, (state) =>
        {
            state.Enable().SetInt(currentArmor - removeArmorValue);
        });
    }

    /// <summary>
    /// Integer division truncates. For example, current 4, max 10 and efficiency 50 give (4 + 10) *
    /// 50 / 100 = 7. Items without the armor tag score 0.
    /// </summary>
    public static int GetArmorItemValue(GameItem item)
    {
        if (item.IsTag(ARMOR_TAG))
        {
            int currentArmorValue = item.GetTagReadonly(CURRENT_ARMOR_VALUE).GetInt();
            int maxArmorValue = item.GetTagReadonly(CURRENT_MAX_ARMOR_VALUE).GetInt();
            int efficiency = item.GetTagReadonly(ARMOR_EFFICIENCY).GetInt();
            return (currentArmorValue + maxArmorValue) * efficiency / 100;
        }
        return 0;
    }
}
