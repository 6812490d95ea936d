/*
 * Static helpers for the overlay UI: centering text in fixed-width character lines, rebuilding the
 * top-right status panel from the ship, raid and turn managers, turning a GameItem into a dialogue
 * choice item, and guarding dock, undock and jump actions behind checks and confirmation dialogs.
 * The guard methods take a continuation and call it only once their check passes or the player
 * confirms, so they can be nested to run several checks in sequence. On a failed check they show a
 * problem dialog with no confirm callback, so the continuation is never run.
 */
using System.Linq;
using UnityEngine;

public class OverlayHelper
{
    public const string CHOICE_PREVIEW_TAG = "CHOICE_PREVIEW_TAG";
    private const int CONFIRMATION_TEXT_WIDTH = 50;

    public static string GetSpacesCentered(int width, string str)
    {
        // Returns only the left padding, not the text: width 10 and "abc" gives (10 - 3) / 2 = 3
        // spaces; text as wide as or wider than width gives an empty string.
        int l = (width - str.Length) / 2;
        if (l > 0)
        {
            str = new string(' ', l);
        }
        else
        {
            str = "";
        }

        return str;
    }
    public static string GetLineCentered(int width, string str)
    {
        // Integer division floors the padding: width 10 and "abcd" gives 3 leading spaces, while a
        // 9-character string in width 10 gives none and is returned unchanged.
        int l = (width - str.Length) / 2;
        if (l > 0)
        {
            str = new string(' ', l) + str;
        } else if (str.Length > width) {
            str = str.Substring(0, width - 3) + "...";
        }

        return str;
    }

    public static void AddLineCentered(int width, string str, RichTextBuilder builder)
    {
        builder.AddLine(GetLineCentered(width, str));
    }

    public static void UpdateTopRightElement(RichTextElement topRightElement)
    {
        if (topRightElement == null) return;
        ShipManager shipManager = GameMaster.current.shipManager;
        TurnManager turnManager = GameMaster.current.turnManager;
        if (shipManager == null || turnManager == null) return;

        RichTextBuilder textBuilder = new RichTextBuilder(100);
        // Converts the element's pixel width into a character count so each line can be centered
        // in fixed-width cells.
        int width = topRightElement.fixedWidth / UISettings.current.fontWidth;
        // Three layouts: docked during a raid shows the station name, in transit shows the next
        // point of interest, and in orbit prefers the raid station name and falls back to the next
        // point of interest; "???" fills in whenever no name is available.
        if (GameMaster.current.InRaid())
        {
            AddLineCentered(width, "Docked:", textBuilder);
            if (GameMaster.current.raidManager.station != null) {
                string name = GameMaster.current.raidManager.station.stationName;
                AddLineCentered(width, name, textBuilder);
            }
            else {
                AddLineCentered(width, "???", textBuilder);
            }
        }
        else
        {
            if (shipManager.isTransit) {
                AddLineCentered(width, "In Transit to:", textBuilder);
                if (GameMaster.current.shipManager.nextPOI != null) {
                    string name = GameMaster.current.shipManager.nextPOI.displayName;
                    AddLineCentered(width, name, textBuilder);
                } else {
                    AddLineCentered(width, "???", textBuilder);
                }
            } else {
                AddLineCentered(width, "In Orbit:", textBuilder);
                if (GameMaster.current.raidManager.station != null) {
                    string name = GameMaster.current.raidManager.station.stationName;
                    AddLineCentered(width, name, textBuilder);
                } else if (GameMaster.current.shipManager.nextPOI != null) {
                    string name = GameMaster.current.shipManager.nextPOI.displayName;
                    AddLineCentered(width, name, textBuilder);
                } else {
                    AddLineCentered(width, "???", textBuilder);
                }
            }
        }

        // The last line joins hours:minutes and day/month year with four spaces, each part
        // formatted by the turn manager.
        string time = turnManager.GetHoursFormatted() + ":" + turnManager.GetMinutesFormatted();
        string date = turnManager.GetDaysFormatted() + "/" + turnManager.GetMonthsFormatted() + " " + turnManager.GetYearsFormatted();
        AddLineCentered(width, time + "    " + date, textBuilder);
        topRightElement.SetRichText(textBuilder.Build(), 10000);
    }

    public static void TransformItemChoice(GameItem choiceItem, bool isRealItem = false)
    {
        // Real items keep their state and value; only stand-alone choice items are wiped and set
        // to value 0.
        if (!isRealItem)
        {
            choiceItem.state.Clear();
            choiceItem.modifiedState.Clear();
            choiceItem.SetValue(0);
        }
        // Everything from here applies to both kinds: no effects or bonus accuracy, activation
        // always allowed, marked owned, no selection or targeting rules, no stacking, one per
        // slot, no removal from an inventory, no activation callback and no item features.
        choiceItem.effects = new();
        choiceItem.bonusAccuracy = 0;
        choiceItem.activateDefault = true;
        choiceItem.mayActivateSlotItemFunc = (_, _, _) => { return true; };
        choiceItem.canActivateSlotItemFunc = (_, _, _) => { return true; };
        GeneralHelper.SetItemOwned(choiceItem, true);
        choiceItem.maySelectSlotItemFunc = null;
        choiceItem.mayItemTargetItemFunc = null;
        choiceItem.mayItemTargetSlotItemFunc = null;
        choiceItem.mayItemTargetThisFunc = null;
        choiceItem.maySlotItemTargetItemFunc = null;
        choiceItem.mayThisTargetItemFunc = null;
        choiceItem.mayStackItemFunc = (_, _) => { return false; };
        choiceItem.mayInventoryAddItemFunc = (_, _) => { return true; };
        choiceItem.maxSlotAddItemFunc = (_, _, _) => { return 1; };
        choiceItem.mayInventoryRemoveItemFunc = (_, _) => { return false; };
        choiceItem.onActivateSlotItemFunc = null;
        choiceItem.itemFeatures.Clear();
    }

    public static void CheckDockValidParty(System.Action next)
    {
        // The party is valid if any GameCharacterItem found under the ship node is not dead; a
        // ship with no characters fails.
        if (GraphUtils.FindChildrenType<GameCharacterItem>(GameMaster.current.shipManager.ship).Any(gci => !gci.isDead))
        {
            if (next != null)
            {
                next();
            }
        }
        else
        {
            // No confirm callback is passed, so next is dropped and the player can only dismiss
            // the message.
            OverlayHandler.current.ShowConfirmation("Problem", new RichTextBuilder(50).AddLine("This ship cannot dock without a valid party inside.").Build(), null, null,
                true, false, "Confirm", "Cancel", ButtonElement.Color.Green, ButtonElement.Color.Red);
        }
    }

    public static void ConfirmDock(System.Action next)
    {
        // next runs only from the confirm callback; cancelling runs nothing.
        OverlayHandler.current.ShowConfirmation("Confirmation", new RichTextBuilder(CONFIRMATION_TEXT_WIDTH)
            .AddLine("Are you sure you want to dock the ship?", true, RenderHandler.ColorPalette.None, true)
            .AddLine()
            .AddLine("Docking the ship will not use a turn.")
            .AddLine("Your ship will land and arrive at the hangar immediately.")
            .Build(), () =>
        {
            if (next != null)
            {
                next();
            }
        }, null, true, true, "Confirm", "Cancel", ButtonElement.Color.Green, ButtonElement.Color.Red);
    }

    public static void CheckUndockValidParty(System.Action next)
    {
        if (GraphUtils.FindChildrenType<GameCharacterItem>(GameMaster.current.shipManager.ship).Any(gci => !gci.isDead))
        {
            if (next != null)
            {
                next();
            }
        }
        else
        {
            OverlayHandler.current.ShowConfirmation("Problem", new RichTextBuilder(CONFIRMATION_TEXT_WIDTH).AddLine("This ship cannot undock without a valid party inside.").Build(), null, null,
                true, false, "Confirm", "Cancel", ButtonElement.Color.Green, ButtonElement.Color.Red);
        }
    }

    public static void ConfirmUndock(System.Action next)
    {
        OverlayHandler.current.ShowConfirmation("Confirmation", new RichTextBuilder(CONFIRMATION_TEXT_WIDTH)
            .AddLine("Are you sure you want to undock the ship?", true, RenderHandler.ColorPalette.None, true)
            .AddLine()
            .AddLine("Any character or item left behind may potentially be lost forever!")
            .Build(), () =>
        {
            if (next != null)
            {
                next();
            }
        }, null, true, true, "Confirm", "Cancel", ButtonElement.Color.Green, ButtonElement.Color.Red);
    }

    public static void WarnUndockMissingCharacters(System.Action next)
    {
        // Deferred query for player characters from the raid manager whose parent chain does not
        // include the ship; Any and the loop below each re-run it.
        var missingCharacters = GameMaster.current.raidManager.GetAllPlayerCharacters().Where(gci => !GraphUtils.FindParentEquals(gci, GameMaster.current.shipManager.ship));
        if (missingCharacters.Any()) {
            RichTextBuilder builder = new RichTextBuilder(CONFIRMATION_TEXT_WIDTH);
            builder.AddLine("Warning, some characters will be left behind!", true, RenderHandler.ColorPalette.LightRed, true, false, true)
                .AddLine();
            foreach (GameCharacterItem gci in missingCharacters) {
                builder.AddLine(gci.GetDisplayName(false));
            }
            builder.AddLine()
                   .AddLine("Are you sure you want to continue?");

            // next waits for confirmation here, but runs at once when nobody would be left behind.
            OverlayHandler.current.ShowConfirmation("Confirmation", builder.Build(), () => {
                next?.Invoke();
            }, null, true, true, "Confirm", "Cancel", ButtonElement.Color.Green, ButtonElement.Color.Red);
        } else {
            next?.Invoke();
        }
    }

    public static void CheckFuelConfirmation(System.Action next, int distance)
    {
        // The fuel check uses the jump distance; on confirm the jump sound plays before control
        // passes to next.
        if (PropulsionHelper.HasEnoughFuel(distance))
        {
            OverlayHandler.current.ShowConfirmation("Confirmation", new RichTextBuilder(CONFIRMATION_TEXT_WIDTH)
                .AddLine("Are you sure you want to leave?", true, RenderHandler.ColorPalette.None, true)
                .AddLine()
                .AddLine("This action will end the current turn.")
                .AddLine("Any item or character left here might be lost forever!")
                .Build(), () =>
            {
                AudioHelper.ShuttleJump();
                if (next != null)
                {
                    next();
                }
            }, null, true, true, "Confirm", "Cancel", ButtonElement.Color.Green, ButtonElement.Color.Red);
        }
        else
        {
            OverlayHandler.current.ShowConfirmation("Problem", new RichTextBuilder(CONFIRMATION_TEXT_WIDTH)
                .AddLine("Not enough fuel to jump to this destination!")
                .Build(), null, null, true, false, "Confirm", "Cancel", ButtonElement.Color.Green, ButtonElement.Color.Red);
        }
    }
}
