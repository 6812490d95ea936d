/*
 * Advances game time one turn at a time and turns the count into a calendar where each unit holds
 * ten of the one below, except the hour, which has 100 minutes. Each turn is 20 minutes. NextTurn
 * first ticks the ship's current event and transit, then runs either the raid turn or the ship
 * turn depending on whether a raid is active, and finally checks event triggers. It updates shared
 * state held by other managers: the raid room's turn count, the action points and the transit ETA.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TurnManager
{
    public int turns { get; private set;}
    private readonly RaidManager raidManager;
    private readonly ShipManager shipManager;
    private readonly CombatEventHandler eventHandler;
    public const int MINUTES_PER_TURN = 20;
    public const int MINUTES_PER_HOUR = 100;
    public const int HOURS_PER_DAY = 10;
    public const int DAYS_PER_MONTH = 10;
    public const int MONTHS_PER_YEAR = 10;
    public int START_YEAR = 2501;
    public int START_MONTH = 4;
    /// <summary>
    /// Has no initializer, so it starts at 0.
    /// </summary>
    public int START_DAY;

    public TurnManager(ShipManager shipManager, RaidManager raidManager)
    {
        this.raidManager = raidManager;
        this.shipManager = shipManager;
        ResetTurns();
    }

    public int GetMinutes()
    {
        return turns * MINUTES_PER_TURN;
    }

    public int GetHours()
    {
        return GetMinutes() / MINUTES_PER_HOUR;
    }

    public int GetDays()
    {
        // Example: 50 turns give 1000 minutes and 10 hours, so 1 day past START_DAY. GetMonths and
        // GetYears build on this value, each adding its own start offset.
        return GetHours() / HOURS_PER_DAY + START_DAY;
    }
    public int GetMonths()
    {
        return GetDays() / DAYS_PER_MONTH + START_MONTH;
    }
    public int GetYears()
    {
        return GetMonths() / MONTHS_PER_YEAR + START_YEAR;
    }

    public string GetMinutesFormatted()
    {
        // Minutes are always multiples of 20, so this yields 00, 20, 40, 60 or 80. For example, 7
        // turns give 140 minutes, shown as 40.
        int mins = GetMinutes() % MINUTES_PER_HOUR;
        if (mins >= 10)
            return "" + mins;
        else
            return "0" + mins;
    }

    public string GetHoursFormatted()
    {
        return "" + (GetHours() % HOURS_PER_DAY);
    }

    public string GetDaysFormatted()
    {
        // Adds 1 so the day shows as 1 to 10 while the count stays zero-based; months do the same
        // below.
        return "" + (GetDays() % DAYS_PER_MONTH + 1);
    }

    public string GetMonthsFormatted()
    {
        return "" + (GetMonths() % MONTHS_PER_YEAR + 1);
    }

    public string GetYearsFormatted()
    {
        return "" + GetYears();
    }

    public void ResetTurns()
    {
        turns = 0;
    }

    void NextTurnRaid()
    {
        turns++;
        raidManager.currentRoom.turns++;
        // Action points refill to 100 each raid turn, reusing the minutes-per-hour constant.
        raidManager.actionPointsRemaining = MINUTES_PER_HOUR;
        //Each item's turn end
        PowerHelper.HandlePower(true);
        PowerHelper.HandlePower(false);
        raidManager.GetAllGameItem().ForEach(i =>
        {
            i.onTurnEndSlotItemFunc?.Invoke(i, i.parentInventory, i.GetIncompleteSlotInInventory());
        });

        // Outside combat every raid character gets its turn start and end here. In combat only the
        // characters returned by GetAllCharactersNotHere do, so the ones in the current room are
        // not advanced by this loop.
        if (!raidManager.IsInCombat())
        {
            raidManager.GetAllCharacters().ForEach(c =>
            {
                c.OnTurnStart();
                c.EntityTurnDone();
            });
        }
        else
        {
            raidManager.GetAllCharactersNotHere().ForEach(c =>
            {
                c.OnTurnStart();
                c.EntityTurnDone();
            });
        }
    }

    void NextTurnShip()
    {
        turns++;
        //Each item's turn end
        PowerHelper.HandlePower(true);
        if (raidManager.station != null)
        {
            PowerHelper.HandlePower(false);
        }
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(shipManager.ship);
        List<GameCharacterItem> entities = GraphUtils.FindAllChildrenType<GameCharacterItem>(shipManager.ship);
        if(raidManager.station != null)
        {
            items.AddRange(raidManager.GetAllGameItem());
            entities.AddRange(raidManager.GetAllCharacters());
        }

        // Distinct keeps an item or character found both on the ship and in the raid from being
        // processed twice in one turn.
        items.Distinct().ToList().ForEach(i =>
        {
            i.onTurnEndSlotItemFunc?.Invoke(i, i.parentInventory, i.GetIncompleteSlotInInventory());
        });

        entities.Distinct().ToList().ForEach(c =>
        {
            // Crafty perk handling runs only in the ship turn; NextTurnRaid never calls it.
            c.HandlePerkCrafty();
            c.OnTurnStart();
            c.EntityTurnDone();
        });
    }

    public bool isProcessingTurn { get; private set; } = false;
    public void NextTurn()
    {
        isProcessingTurn = true;

        if(shipManager.currentEvent != null)
        {
            shipManager.currentEvent.IncrementTurn();
        }
        
        // Transit counts down by one each turn and ends once the ETA reaches 0 or less.
        if (shipManager.isTransit)
        {
            shipManager.transitETA -= 1;
            if(shipManager.transitETA <= 0)
            {
                shipManager.EndTransit();
            }
        }
        if (GameMaster.current.InRaid())
        {
            NextTurnRaid();
        }
        else
        {
            NextTurnShip();
        }
        // Triggers are checked after all of the turn's effects, while isProcessingTurn is still
        // true.
        EventTriggerManager.current.CheckEventTriggers();

        isProcessingTurn = false;
    }

    public void NextNTurns(int n)
    {
        // Runs n full turns in sequence; an n of 0 or less does nothing.
        for(int i = 0; i < n; i++)
        {
            NextTurn();
        }
    }
}
