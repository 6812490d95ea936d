/*
 * Builds template character items for a directory of GameCharacterItem. Empty and the
 * CreateEmptyCharacterItem overloads return a blank item with the "Items/itematlas" "unknown"
 * sprite. Humanoid starts from that blank item and adds a character sprite, an optional
 * combat-entity builder, allegiance tags and two callbacks stored on the item. The callbacks run
 * later, outside these methods: one turns a dead character into meat when a butchering item
 * targets it, and the other builds the tooltip text. The obsolete bool overload maps onto the
 * Allegiance overload.
 */
using QFSW.QC;
using Steamworks;
using System;
using System.Linq;

public abstract class CharacterItemDirectory : Directory<GameCharacterItem>
{
    public override GameCharacterItem Empty()
    {
        return CreateEmptyCharacterItem();
    }

    public static GameCharacterItem CreateEmptyCharacterItem(string identifier = null)
    {
        return new GameCharacterItem(identifier, "Items/itematlas", "unknown", "No Name");
    }

    /// <summary>
    /// The identifier comes from TagSystem.EnumToString and identifierName from
    /// EnumToDisplayString, so the item carries both forms of the enum value.
    /// </summary>
    public static GameCharacterItem CreateEmptyCharacterItem<K>(K identifierValue) where K : Enum
    {
        return new GameCharacterItem(TagSystem.EnumToString(identifierValue), "Items/itematlas", "unknown", "No Name")
        {
            identifierName = TagSystem.EnumToDisplayString(identifierValue)
        };
    }

    [Obsolete("Humanoid(isEnemy) is deprecated, please use Humanoid(Allegiance) instead.")]
    public static GameCharacterItem Humanoid(string name = "npc", bool isEnemy = false, Func<CombatEntity, CombatAI, bool, CombatEntity> combatEntityBuilder = null, CombatAI ai = null)
    {
        // true maps to Hostile and false to Player, so Friendly and Neutral can only be reached
        // through the Allegiance overload.
        return Humanoid(name, isEnemy ? Allegiance.Hostile : Allegiance.Player, combatEntityBuilder, ai);
    }

    public static GameCharacterItem Humanoid(string name = "npc", Allegiance allegiance = Allegiance.Player, Func<CombatEntity, CombatAI, bool, CombatEntity> combatEntityBuilder = null, CombatAI ai = null)
    {
        GameCharacterItem gci = CreateEmptyCharacterItem();

        // Only Hostile gets the red sprite; Player, Friendly and Neutral all get the yellow one.
        gci.SetCharacterSprite("Items/characteratlas", allegiance == Allegiance.Hostile ? "empty_character_red" : "empty_character_yellow");

        // builds the Combat Entity
        if (combatEntityBuilder != null)
        {
            // The third argument is true for every allegiance except Hostile. The returned
            // CombatEntity is discarded, so the builder only has an effect through what it does to
            // gci itself.
            combatEntityBuilder(gci, ai, allegiance != Allegiance.Hostile);
        }

        // This is set before gci.name is reassigned below; the lambda reads gci.name at the moment
        // it is invoked.
        gci.ModifyTag("class_name", (TagState state) => {
            state.Enable().SetString(gci.name);
        });
        gci.name = name;

        // Neutral falls through all three checks and gets none of the enemy, player or friendly
        // tags.
        if (allegiance == Allegiance.Hostile)
        {
            gci.EnableTag("enemy");
        }
        if (allegiance == Allegiance.Player)
        {
            gci.EnableTag("player");
        }
        if (allegiance == Allegiance.Friendly)
        {
            gci.EnableTag("friendly");
        }

        #region events

        gci.onItemTargetSlotItemFunc = (GameItem otherItem, GameItem thisItem, GameInventory thisInventory, SlotMarker thisSlot) =>
        {
            // The whole handler does nothing while GameMaster.current reports combat.
            if (GameMaster.current.InCombat()) { return; }

            #region butchering
            // Both conditions must hold: the incoming item has the butchering tag, and the target
            // is a GameCharacterItem whose isDead is set.
            if (otherItem.IsTag("butchering") && thisItem is GameCharacterItem gciDead && gciDead.isDead)
            {
                // Unloading happens before Destroy at the end of this block, so whatever the body
                // holds is unloaded first.
                thisItem.TryUnloadAll();

                // A human yields 2 raw_meat, 4 small_raw_meat and 1 fat_meat into the inventory
                // holding the body. A xeno yields 1 raw_xeno_meat and 2 small_raw_xeno_meat. Any
                // other species yields nothing but is still destroyed.
                if (gciDead.IsTag("SPECIES_HUMAN"))
                {
                    GraphUtils.TryAcceptAll(thisInventory, DirectoryMaster.Item("raw_meat").SetAmount(2));
                    GraphUtils.TryAcceptAll(thisInventory, DirectoryMaster.Item("small_raw_meat").SetAmount(4));
                    GraphUtils.TryAcceptAll(thisInventory, DirectoryMaster.Item("fat_meat").SetAmount(1));
                }
                else if (gciDead.IsTag("SPECIES_XENO"))
                {
                    GraphUtils.TryAcceptAll(thisInventory, DirectoryMaster.Item("raw_xeno_meat").SetAmount(1));
                    GraphUtils.TryAcceptAll(thisInventory, DirectoryMaster.Item("small_raw_xeno_meat").SetAmount(2));
                }

                thisItem.Destroy();
            }
            #endregion
        };

        gci.tooltipRichTextFunc = (GameItem item, GameInventory _, SlotMarker _, GridShape _, TagSystem _) =>
        {
            RichTextBuilder itemText = new RichTextBuilder(40);
            if (item is GameCharacterItem igci)
            {
                itemText.AddLine(item.name + " (" + igci.GetTagReadonly("class_name").valueString + ")", true, RenderHandler.ColorPalette.None, true);

                // Health part
                itemText.Add("Health: ", RenderHandler.ColorPalette.LightRed);
                // The bar gets the health ratio, so health 30 of maxHealth 40 passes 0.75.
                itemText.AddProgressBar((float)igci.health / (float)igci.maxHealth, 10, RenderHandler.ColorPalette.LightRed, RenderHandler.ColorPalette.VeryDarkRed, null, " ");
                itemText.AddLine("(" + igci.health.ToString() + "/" + ((float)igci.maxHealth).ToString() + ")", true, RenderHandler.ColorPalette.LightRed);

                // Armor part
                int armorAmount = 0;
                int armorMax = 0;
                (armorAmount, armorMax) = igci.GetTotalCurrentArmorValue();
                if (armorMax > 0)
                {
                    itemText.Add(" Armor: ", RenderHandler.ColorPalette.LightCyan);
                    itemText.AddProgressBar(armorAmount / (float)armorMax, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan, null, " ");
                    itemText.AddLine("(" + armorAmount.ToString() + "/" + ((float)armorMax).ToString() + ")", true, RenderHandler.ColorPalette.LightCyan);
                }

                // Morale
                itemText.Add("Morale: ", RenderHandler.ColorPalette.LightPurple);
                itemText.AddProgressBar(igci.currentMorale / (float)igci.maxMorale, 10, RenderHandler.ColorPalette.LightPurple, RenderHandler.ColorPalette.DarkPurple, null, " ");
                // The label prints the raw currentMorale with a percent sign, while the bar uses
                // the ratio to maxMorale.
                itemText.AddLine("(" + igci.currentMorale.ToString() + "%)", true, RenderHandler.ColorPalette.LightPurple);

                // Thirst
                itemText.Add("Thirst: ", RenderHandler.ColorPalette.LightTurquoise);
                itemText.AddProgressBar(igci.currentThirst / (float)igci.maxThirst, 10, RenderHandler.ColorPalette.LightTurquoise, RenderHandler.ColorPalette.DarkTurquoise, null, " ");
                // The label divides currentThirst by 10, so a thirst of 650 shows as 65%.
                itemText.AddLine("(" + (igci.currentThirst / 10).ToString() + "%)", true, RenderHandler.ColorPalette.LightTurquoise);

                // Rate / roll part
                itemText.AddLine(" ");
                itemText.AddLine("Accuracy     : " + igci.accuracyPercentage.ToString() + "%", true, RenderHandler.ColorPalette.LightCyan);
                itemText.AddLine("Crital Chance: " + igci.criticalChanceDealing.ToString() + "%", true, RenderHandler.ColorPalette.LightYellow);
                itemText.AddLine("Dodge        : " + igci.dodge.ToString() + "%", true, RenderHandler.ColorPalette.LightBlue);
                // Death Resist is shown as 100 minus deathchance, so a deathchance of 15 shows as
                // 85%.
                itemText.AddLine("Death Resist : " + (100 - igci.deathchance).ToString() + "%", true, RenderHandler.ColorPalette.LightGray);

                itemText.AddLine("Priority     : " + igci.priority.ToString(), true, RenderHandler.ColorPalette.Yellow);
                itemText.AddLine("Reaction     : " + igci.reaction.ToString(), true, RenderHandler.ColorPalette.LightGreen);

                itemText.AddLine(" ");
                itemText.AddLine(igci.shortDescription);

                // Section for status
                if (igci.abilityEffects.Any())
                {
                    // The header appears whenever any effect exists, even if every effect turns
                    // out to be invisible.
                    itemText.NextLine().AddLine("Status: ");
                }
                foreach (CombatAbilityEffect cae in igci.abilityEffects)
                {
                    string displayText = cae.name;
                    // An effect with a null or empty name is shown as "UNKNOWN_" followed by its
                    // type name, all in upper case.
                    if (displayText == null || displayText.Length == 0)
                    {
                        displayText = ("unknown_" + cae.abilityEffectType.ToString()).ToUpperInvariant();
                    }
                    // Invisible effects are skipped. Permanent effects show only their name, and
                    // the others add their duration in parentheses. Each entry is passed ", " as
                    // its separator.
                    if (!cae.isInvisible)
                    {
                        if (cae.isPermanent)
                        {
                            itemText.Add(displayText, RenderHandler.ColorPalette.None, ", ");
                        }
                        else
                        {
                            itemText.Add(displayText + " (" + cae.duration.ToString() + ")", RenderHandler.ColorPalette.None, ", ");
                        }
                    }
                }
            }
            else
            {
                // Items that are not GameCharacterItem get only their name in the tooltip.
                itemText.AddLine(item.name, true, RenderHandler.ColorPalette.None, true);
            }

            return itemText;
        };
        #endregion


        return gci;
    }

    public enum Allegiance
    {
        /// <summary>
        /// The values are explicit, from 0 to 3.
        /// </summary>
        Player = 0,
        Friendly = 1,
        Neutral = 2,
        Hostile = 3
    }
}
