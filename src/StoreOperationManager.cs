/*
 * Tracks five faction meters for the store station and, each day, lets each faction queue at most
 * one operation as a future store event. OnDayStart runs the faction handlers in a fixed order.
 * Each handler adjusts its meter, fills the shared availableOperations list with the candidate IDs
 * whose conditions hold, and calls QueueOperation. QueueOperation picks one candidate at random
 * and queues the matching blueprint. A faction is skipped while it already has an operation active
 * or queued, and a candidate is rejected if that same operation is active, queued or on cooldown;
 * afterwards, queued operations are revealed to the player for factions whose perk is unlocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreOperationManager
{
    /// <summary>
    /// Meters are meant to stay within 0 to 100; each handler clamps its own meter at the end, but
    /// only when it gets past its early-day return.
    /// </summary>
    [ES3Serializable] public int lowerLevelUnrest = 25; //0-100;  
    [ES3Serializable] public int upperLevelFriendliness = 50; //0-100;
    [ES3Serializable] public int revPower = 0; //0-100
    [ES3Serializable] public int secPower = 0; //0-100
    [ES3Serializable] public int blackMarketPower = 0; //0-100

    /// <summary>
    /// Scratch list of candidate operation IDs for the faction being handled; QueueOperation
    /// empties it after each pick.
    /// </summary>
    [ES3Serializable] public List<string> availableOperations = new();

    /// <summary>
    /// Identifiers here must match the strings passed to AddPossibleOperation exactly, or
    /// QueueOperation logs an error and queues nothing. The list is static and excluded from
    /// saving, so it comes from code rather than from save data.
    /// </summary>
    [ES3NonSerializable] public static List<StoreEventBlueprint> operationBlueprints = new() {

//Revolution Operation
        new StoreEventBlueprint(OperationListRev.MobilizationSecret, 10, "rev_mobilization_secret"),
        new StoreEventBlueprint(OperationListRev.Mobilization, 10, "rev_mobilization"),
        new StoreEventBlueprint(OperationListRev.RaidUpperLevel, 10, "rev_raid_upper_level"),
        new StoreEventBlueprint(OperationListRev.RaidSecurity, 10, "raid_security"),

//Security Operation
        new StoreEventBlueprint(OperationListSec.IncreasePatrols, 10, "sec_increase_patrols"),
        new StoreEventBlueprint(OperationListSec.Crackdown, 10, "crackdown"),
        new StoreEventBlueprint(OperationListSec.RaidBlackMarket, 10, "sec_raid_black_market"),
        new StoreEventBlueprint(OperationListSec.RaidRevolution, 10, "sec_raid_revolution"),
        new StoreEventBlueprint(OperationListSec.BudgetIncrease, 10, "sec_budget_increase"),
        new StoreEventBlueprint(OperationListSec.MartialLaw, 10, "sec_martial_law"),

//Lower Level Operation
        new StoreEventBlueprint(OperationListLL.Riot, 10, "ll_riot"),
        new StoreEventBlueprint(OperationListLL.WorkerStrike, 10, "ll_worker_strike"),

//Upper Level Operation
        new StoreEventBlueprint(OperationListUL.MedicalAid, 10, "ul_medical_aid"),
        new StoreEventBlueprint(OperationListUL.HouseholdRelief, 10, "ul_household_relief"),

//Black Market Operation
        new StoreEventBlueprint(OperationListBM.GangWar, 10, "bm_gang_war"),
        new StoreEventBlueprint(OperationListBM.IllegalWeaponShipment, 10, "bm_illegal_weapon_shipment")

    };

    public void OnDayStart()
    {
        Debug.Log("Handling Operation");
        // The lower level handler runs first, so its daily drift in lowerLevelUnrest is applied
        // before the security and upper level handlers read that meter.
        HandleLowerLevel();
        HandleRevolution();
        HandleSecurity();
        HandleUpperLevel();
        HandleBlackMarket();

        int discoveryCount = 0;
        // Reveals queued faction operations from factions whose matching perk is unlocked,
        // including operations queued by the handlers just above.
        foreach (var evt in StoreStation.Instance.storeEventManager.futurEvents)
        {
            if (evt.isFactionOperation && !evt.IsKnown && CanPlayerKnowFactionOperation(evt.sourceFaction))
            {
                evt.IsKnown = true;
                discoveryCount++;
            }
        }
        // Raises a single notice however many operations were revealed.
        if (discoveryCount > 0)
        {
            NightLog.FactionOperationDateShared();
        }
        foreach (var evt in StoreStation.Instance.storeEventManager.futurEvents)
        {
            if (evt.isFactionOperation)
            {
                Debug.Log("Currently Queued Operation: " + evt.identifier);
            }
        }
    }

    public void HandleBlackMarket()
    {
        // Before day 10 the whole handler returns early, skipping both the operation and the
        // clamp.
        if (StoreStation.Instance.dayCounter <= 9)//Lets exclude the early game for now.
        {
            return;
        }
        if (CanFactionQueueOperation("FACTION_BLACK_MARKET"))
        {
            // Illegal weapon shipment is always a candidate; gang war joins it at 85 or more, and
            // the random pick then chooses between the two.
            if (blackMarketPower >= 85)
            {
                AddPossibleOperation("bm_gang_war");
            }
            AddPossibleOperation("bm_illegal_weapon_shipment");
            QueueOperation();
        }

        if (blackMarketPower < 0)
        {
            blackMarketPower = 0;
        }
        if (blackMarketPower > 100)
        {
            blackMarketPower = 100;
        }
    }

    public void HandleUpperLevel()
    {
        // Friendliness always rises, by 2 at 48 or below and by 1 above that; for example, 48 and
        // 49 both become 50. The clamp below caps it at 100.
        if (upperLevelFriendliness <= 48)
        {
            upperLevelFriendliness += 2;
        }
        else
        {
            upperLevelFriendliness++;
        }

        if (CanFactionQueueOperation("FACTION_UPPER_LEVEL"))
        {
            // Both operations need friendliness of at least 50. Medical aid also needs unrest of
            // 50 or more, and household relief needs 35 or less, so with unrest from 36 to 49
            // nothing is added and QueueOperation only logs.
            if (upperLevelFriendliness >= 50 && lowerLevelUnrest >= 50)
            {
                AddPossibleOperation("ul_medical_aid");
            }
            if (upperLevelFriendliness >= 50 && lowerLevelUnrest <= 35)
            {
                AddPossibleOperation("ul_household_relief");
            }
            QueueOperation();
        }

        if (upperLevelFriendliness < 0)
        {
            upperLevelFriendliness = 0;
        }
        if (upperLevelFriendliness > 100)
        {
            upperLevelFriendliness = 100;
        }
    }

    public void HandleLowerLevel()
    {
        // Unrest drifts by 2 per day toward 25: 30 becomes 28, 20 becomes 22, and values from 24
        // to 26 stay unchanged.
        if (lowerLevelUnrest >= 27)
        {
            lowerLevelUnrest -= 2;
        }
        else if (lowerLevelUnrest <= 23)
        {
            lowerLevelUnrest += 2;
        }

        if (CanFactionQueueOperation("FACTION_LOWER_LEVEL"))
        {
            // At 85 or more, both riot and worker strike are candidates; from 50 to 84, only the
            // strike is.
            if (lowerLevelUnrest >= 85)
            {
                AddPossibleOperation("ll_riot");
            }

            if (lowerLevelUnrest >= 50)
            {
                AddPossibleOperation("ll_worker_strike");
            }
            QueueOperation();
        }

        if (lowerLevelUnrest < 0)
        {
            lowerLevelUnrest = 0;
        }
        if (lowerLevelUnrest > 100)
        {
            lowerLevelUnrest = 100;
        }
    }

    public void HandleRevolution()
    {
        if (StoreStation.Instance.dayCounter <= 7)//Lets exclude the early game for now.
        {
            return;
        }
        // Starts collecting from an empty candidate list.
        availableOperations.Clear();

        if (CanFactionQueueOperation("FACTION_REVOLUTION"))
        {
            // Thresholds overlap: at 20 only rev_raid_upper_level qualifies, at 25 the secret
            // mobilization and both raids qualify, and at 50 open mobilization replaces the secret
            // one. This handler does not change revPower itself.
            if (revPower <= 25)
            {
                AddPossibleOperation("rev_mobilization_secret");
            }

            if (revPower >= 50)
            {
                AddPossibleOperation("rev_mobilization");
            }

            if (revPower >= 15)
            {
                AddPossibleOperation("rev_raid_upper_level");
            }

            if (revPower >= 25)
            {
                AddPossibleOperation("raid_security");
            }

            QueueOperation();
        }

        if (revPower < 0)
        {
            revPower = 0;
        }
        if (revPower > 100)
        {
            revPower = 100;
        }
    }

    public void HandleSecurity()
    {
        if (StoreStation.Instance.dayCounter <= 5)//Lets exclude the early game for now.
        {
            return;
        }
        availableOperations.Clear();

        // From day 6, security gains 4 power per day and is capped before the checks, so the
        // conditions never see more than 100.
        secPower += 4;

        if (secPower > 100)
        {
            secPower = 100;
        }

        if (CanFactionQueueOperation("FACTION_SECURITY"))
        {
            // Conditions compare secPower with the other meters as they stand after today's
            // earlier handlers. For example, secPower 20 with blackMarketPower 40 adds crackdown,
            // sec_raid_black_market and sec_increase_patrols, since 40 is at least 33.
            if (secPower >= 20 && blackMarketPower >= 40)
            {
                AddPossibleOperation("crackdown");
            }

            if (secPower >= 20 && (revPower >= 33 || lowerLevelUnrest >= 33 || blackMarketPower >= 33))
            {
                AddPossibleOperation("sec_increase_patrols");
            }

            if (secPower >= 15 && revPower >= 40)
            {
                AddPossibleOperation("sec_raid_revolution");
            }

            if (secPower >= 15 && blackMarketPower >= 40)
            {
                AddPossibleOperation("sec_raid_black_market");
            }

            if (secPower >= 50 && (revPower >= 65 || lowerLevelUnrest >= 65 || blackMarketPower >= 65))
            {
                AddPossibleOperation("sec_martial_law");
            }

            // Reachable only when secPower was 1 or less before today's +4; for example, 0 becomes
            // 4.
            if (secPower <= 5)
            {
                AddPossibleOperation("sec_budget_increase");
            }

            QueueOperation();
        }

        if (secPower < 0)
        {
            secPower = 0;
        }
        if (secPower > 100)
        {
            secPower = 100;
        }
    }

    /// <summary>
    /// Picks one candidate at random, queues the blueprint with the same identifier as a future
    /// event, and then clears the list. An empty list only logs and returns.
    /// </summary>
    public void QueueOperation()
    {
        if (availableOperations.Count == 0)
        {
            Debug.Log("No Available Operation to Queue");
            return;
        }
        string operation = RNG.GetRandomElement(availableOperations);
        bool found = false;
        foreach (StoreEventBlueprint blueprint in operationBlueprints)
        {
            if (blueprint.identifier.Equals(operation))
            {
                Debug.Log("Queueing New Operation: " + operation);
                found = true;

                // Calls the blueprint's factory, so each queued operation is a freshly built
                // event.
                StoreStation.Instance.storeEventManager.QueueFuturEvent(blueprint.storeEventFunc(), 4, false);
                break;
            }
        }
        if (!found)
        {
            Debug.Log("Error: Operation Blueprint not found for " + operation + " Did you forget to add it to the list?");
        }
        availableOperations.Clear();
    }

    /// <summary>
    /// Each faction has one perk that reveals its operations; any other faction string returns
    /// false.
    /// </summary>
    public bool CanPlayerKnowFactionOperation(string faction)
    {
        if (faction.Equals("FACTION_LOWER_LEVEL") && StoreReputation.IsPerkUnlocked("LLTIPS"))
        {
            return true;
        }
        if (faction.Equals("FACTION_SECURITY") && StoreReputation.IsPerkUnlocked("SEC_TRUSTED"))
        {
            return true;
        }
        if (faction.Equals("FACTION_UPPER_LEVEL") && StoreReputation.IsPerkUnlocked("UL_GOSSIP"))
        {
            return true;
        }
        if (faction.Equals("FACTION_REVOLUTION") && StoreReputation.IsPerkUnlocked("REV_FRIEND"))
        {
            return true;
        }
        if (faction.Equals("FACTION_BLACK_MARKET") && StoreReputation.IsPerkUnlocked("BM_NETWORK"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Enforces one operation per faction at a time: any active or queued faction operation from
    /// the same faction blocks new ones.
    /// </summary>
    public bool CanFactionQueueOperation(string faction)
    {
        //Check active
        foreach (StoreEvent evt in StoreStation.Instance.storeEventManager.GetActiveEvents())
        {
            if (evt.isFactionOperation && evt.sourceFaction.Equals(faction))
            {
                return false;
            }
        }
        //Check queued
        foreach (StoreEvent evt in StoreStation.Instance.storeEventManager.futurEvents)
        {
            if (evt.isFactionOperation && evt.sourceFaction.Equals(faction))
            {
                return false;
            }
        }
        return true;
    }

    public bool AddPossibleOperation(string operationID)
    {
        // Duplicates are ignored, so offering the same ID twice does not change the odds of the
        // random pick.
        if (!availableOperations.Contains(operationID) && CanQueueThisOperation(operationID))
        {
            availableOperations.Add(operationID);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks the specific operation, separately from the per-faction check: being active, on
    /// cooldown or already queued each rule it out.
    /// </summary>
    public bool CanQueueThisOperation(string operationID)
    {
        if (IsOperationActive(operationID))
        {
            return false;
        }
        if (IsOperationOnCooldown(operationID))
        {
            return false;
        }
        if (IsOperationInQueue(operationID))
        {
            return false;
        }
        return true;
    }

    public bool IsOperationActive(string operationID)
    {
        foreach (StoreEvent evt in StoreStation.Instance.storeEventManager.GetActiveEvents())
        {
            if (evt.identifier.Equals(operationID))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsOperationInQueue(string operationID)
    {
        foreach (StoreEvent evt in StoreStation.Instance.storeEventManager.futurEvents)
        {
            if (evt.identifier.Equals(operationID))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsOperationOnCooldown(string operationID)
    {
        // An operation is on cooldown when its eventTracker entry is above zero; an ID with no
        // entry counts as not on cooldown.
        if (StoreStation.Instance.storeEventManager.eventTracker.TryGetValue(operationID, out int value) && value > 0)
        {
            return true;
        }
        return false;
    }
}
