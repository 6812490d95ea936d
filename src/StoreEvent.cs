/*
 * Models a timed store event that changes prices through its negotiation entries, shifts faction
 * and unrest values, and runs named actions on activation, at each day start and on removal. The
 * lifecycle is OnEventActive once, then OnDayStart and OnDayEnd each day while duration counts
 * down, then OnEventRemove, which passes the event to the manager's ApplyCooldownAfterEnd. Actions
 * are looked up by string id in StoreEventActionDict, so the ids must match its keys. Fields
 * marked ES3Serializable are saved; the AddClientFromEvent delegate has no such attribute.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class StoreEvent
{
    [ES3Serializable] public EventType eventType;
    [ES3Serializable] public EventArea eventArea;
    [ES3Serializable] public string identifier;
    [ES3Serializable] public string newsName;
    [ES3Serializable] public string newsDescription;
    [ES3Serializable] public string displayName = "";
    [ES3Serializable] public int duration;
    [ES3Serializable] public int totalDuration;
    [ES3Serializable] public int cooldown = 3;
    [ES3Serializable] public int startDay = -1;
    [ES3Serializable] public int currentDay;
    [ES3Serializable] public bool isPermanent;
    [ES3Serializable] public bool isHidden;
    [ES3Serializable] public bool isDurationVisible;

    [ES3Serializable] public List<NegociationData> negociationDatas;

    public Action AddClientFromEvent;



    [ES3Serializable] public string onUpdateActionId;
    [ES3Serializable] public string onActiveActionId;
    [ES3Serializable] public string onRemovedActionId;
    [ES3Serializable] public string addClientFromEventActionId;

    [ES3Serializable] public int importance;

    [ES3Serializable] public bool IsPriority;
    [ES3Serializable] public List<string> imcompatibleEvents;

    [ES3Serializable] public bool IsKnown;
    [ES3Serializable] public bool isHiddenFromNewsPaper;
    [ES3Serializable] public string sourceFaction = "";
    [ES3Serializable] public bool isFactionOperation;
    [ES3Serializable] public int civilUnrestMod;
    [ES3Serializable] public int upperLevelFriendlinessMod;
    [ES3Serializable] public int secPowerMod;
    [ES3Serializable] public int revPowerMod;
    [ES3Serializable] public int bmPowerMod;
    [ES3Serializable] public bool isLockDown;
    [ES3Serializable] public bool isBlockByLockDown;

    /// <summary>
    /// Gives each event its own empty lists so factories can call Add straight away. duration
    /// starts at 1 and newsName at a placeholder until a factory overwrites them.
    /// </summary>
    public StoreEvent() 
    {
        newsName = "UNDEFINED";
        duration = 1;
        isPermanent = false;
        isHidden = false;
        isDurationVisible = false;
        imcompatibleEvents = new List<string>();
        negociationDatas = new List<NegociationData>();
    }
    public void OnEventActive() 
    {
        // Copies duration into totalDuration before OnDayEnd starts decrementing it, and records
        // the activation day from the station's counter.
        totalDuration = duration;
        startDay = StoreStation.Instance.dayCounter;

        List<StoreRequest> requests = PlayerStore.Instance.storeRequests;
        // Counts the requests before the action runs so that only requests the action appends get
        // tagged afterwards. A null list counts as zero.
        int requestCountBefore = requests?.Count ?? 0;

        if (!string.IsNullOrEmpty(onActiveActionId) &&
            StoreEventActionDict.actions.TryGetValue(onActiveActionId, out var action))
        {
            action?.Invoke();
        }

        if (requests != null)
        {
            // For example, 3 requests before the action and 5 after means indexes 3 and 4 get this
            // event's identifier.
            for (int i = requestCountBefore; i < requests.Count; i++)
            {
                requests[i].sourceEventId = identifier;
            }
        }

        if (isLockDown)
        {
            // Iterates a ToList snapshot, so the loop does not depend on the active set staying
            // unchanged while DeactivateEvent runs.
            foreach (var ev in StoreStation.Instance.storeEventManager.GetActiveEvents().ToList())
            {
                if (ev.isBlockByLockDown)
                {
                    StoreStation.Instance.storeEventManager.DeactivateEvent(ev);
                }
            }
        }
        
    }
    public void OnDayStart() 
    {
        // currentDay counts the days since activation and increases for permanent events as well.
        currentDay += 1;
        
         if (!string.IsNullOrEmpty(onUpdateActionId) &&
            StoreEventActionDict.actions.TryGetValue(onUpdateActionId, out var action))
        {
            action?.Invoke();
        }
    }
    public void OnDayEnd() 
    {
       
        // Permanent events never count down, so their duration stays at its set value.
        if (!isPermanent)
        {
            duration -= 1;
        }
    }
    public void OnEventRemove() 
    {
        if (!string.IsNullOrEmpty(onRemovedActionId) &&
            StoreEventActionDict.actions.TryGetValue(onRemovedActionId, out var action))
        {
            action?.Invoke();
        }

        StoreStation.Instance.storeEventManager.ApplyCooldownAfterEnd(this);
    }
    public void PrintEvent() 
    {
        Debug.Log(newsName);
    }
    public bool IsItemAffectedByThisEvent(GameItem gameItem) 
    {
        foreach (var data in negociationDatas) 
        {
            if (data.IsNegociationDataAffectItem(gameItem)) 
            {
                return true;
            }
        }
        return false;
    }
    private string GetSlipEventName() 
    {
        if (!string.IsNullOrEmpty(displayName)) 
        {
            return displayName;
        }
        return newsName;
    }

    private string BuildSlipBody(int daysUntil) 
    {
        string eventName = GetSlipEventName();
        if (daysUntil == 0) 
        {
            return LocHelper.GetLocalizedMechanic("mech_intel_slip_body_today", eventName, duration);
        }
        return LocHelper.GetLocalizedMechanic("mech_intel_slip_body_days", eventName, daysUntil, duration);
    }

    /// <summary>
    /// Builds a countdown slip whose SLIP_DATA tag holds the days remaining. At each cycle end the
    /// value is decremented, and when it would drop below zero the slip is destroyed. Example with
    /// timer 1: the slip is created showing 1 day, the next cycle shows the today text with 0, and
    /// the cycle after that computes -1 and destroys it. Each time the body is rebuilt, it reads
    /// this event's current duration through the captured reference.
    /// </summary>
    public GameItem CreateSlip(int timer) 
    {
        GameItem slip = DirectoryMaster.Item("slip");
        slip.name = LocHelper.GetLocalizedMechanic("mech_intel_slip_name");

        slip.ModifyTag("SLIP_TITLE", (state) => 
        {
            state.Enable().SetString(LocHelper.GetLocalizedMechanic("mech_intel_slip_title"));
        });

        slip.ModifyTag("SLIP_BODY", (state) => 
        {
            state.Enable().SetString(BuildSlipBody(timer));
        });
        slip.ModifyTag("SLIP_DATA", (state) => 
        {
            state.Enable().SetInt(timer);
        });
        slip.onCycleEndSlotItemFunc = (curItem, _, _) =>
        {
            int dueDate = curItem.GetTagReadonly("SLIP_DATA").GetInt() - 1;
            if (dueDate < 0) 
            {
                curItem.Destroy();
                return;
            }
            curItem.ModifyTag("SLIP_DATA", (state) => 
            {
                state.Enable().SetInt(dueDate);
            });
            curItem.ModifyTag("SLIP_BODY", (state) => 
            {
                state.Enable().SetString(BuildSlipBody(dueDate));
            });
        };
        return slip;
    }
    /// <summary>
    /// Returns this so the call can be chained onto a factory result.
    /// </summary>
    public StoreEvent CreateAndAddSlip(int timer) 
    {
         PlayerStore.Instance.AddDirectSellingItemToTable(CreateSlip(timer));
         return this;
    }

    public void InitNormalEvent() 
    {
        eventType = EventType.NORMALE;
        eventArea = EventArea.ALL;
        // Builds the add-client key for StoreEventActionDict, so "crackdown" becomes
        // "crackdownaddClientAction". identifier must already be set.
        addClientFromEventActionId = identifier + StoreEventActionDict.ADD_CLIENT_ACTION;
    }

    public void InitOperation(string faction) 
    {
        isFactionOperation = true;
        sourceFaction = faction;
    }

    public string GetDisplayName() 
    {
        if (!string.IsNullOrEmpty(displayName)) 
        {
            return displayName;
        }
        return newsName;
    }

    /// <summary>
    /// Writes one line per non-zero entry and prefixes positive values with "+". Entries of +40 and
    /// -10 give "+40% " and "-10% " lines, each followed by the type's display name.
    /// </summary>
    public string GetEventPriceEffect() 
    {
        string priceEffect = ""; 
        foreach (var data in negociationDatas) 
        {
            if (data.value == 0) 
            {
                continue;
            }
           
            if (data.value > 0) 
            {
                priceEffect += "+";
            }
            priceEffect += data.value.ToString() + "% " + TypeHelper.GetTypeDisplayName(data.itemType) + "\n";
        }
        return priceEffect;
    }
    /// <summary>
    /// Both this check and IsShortage sum all entry values, so a zero sum or an empty list makes
    /// both return false.
    /// </summary>
    public bool IsSurplus() 
    {
        int netDemand = 0;
        foreach (var data in negociationDatas) 
        {
            netDemand += data.value; 
        }

        return netDemand > 0;
    }

    public bool IsShortage() 
    {
        int netDemand = 0;
         foreach (var data in negociationDatas) 
        {
            netDemand += data.value; 
        }

        return netDemand < 0;
    }

    public enum EventArea
    {
        UPPER,
        LOWER,
        ALL
    }
     public enum EventType
    {
        NORMALE,
        THREAT,
        COSMETIC,
        INNATE,
        water
    }

}
