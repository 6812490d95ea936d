/*
 * Lazily created singleton holding station-wide state that ES3 saves: the event and operation
 * managers, day counter, order, traffic, happiness and the day's two purity values. StartDay moves
 * the station one day forward, and ResetData drops the instance so the next Instance access builds
 * a fresh one with starting values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoreStation{
    private static StoreStation instance = null;
    // Use a lock object to ensure thread safety
    private static readonly System.Object padlock = new System.Object();
    public const int STARTING_ORDER = 80;

    [ES3Serializable]
    public StoreEventManager storeEventManager;
    [ES3Serializable]
    public StoreOperationManager storeOperationManager;
    [ES3Serializable]
    public int dayCounter;  
    [ES3Serializable]
    public int order = STARTING_ORDER;
    [ES3Serializable]
    public int traffic = 100;
    [ES3Serializable]
    public int happiness = 80;
    [ES3Serializable]
    public int todayGutterflowPurity = 8000;
    [ES3Serializable]
    public int todayRustwaterPurity = 9000;

    public StoreStation(){
        storeEventManager = new StoreEventManager();
        storeOperationManager = new StoreOperationManager();
    }

    public static StoreStation Instance{ 
        get{
            // The lock ensures that concurrent first accesses create only one StoreStation.
            lock (padlock) 
            {
                if (instance == null)
                    instance = new StoreStation();
                return instance;
            }
        }
    }
    public static void ResetData(){
        instance = null;
    }                       
    public void StartDay(){
        dayCounter++;
        storeEventManager.OnDayStart();
        // Checked after the increment, so it runs on days 5, 10, 15 and so on; the count drops by
        // one and the > 0 test keeps it from going negative.
        if(dayCounter % 5 == 0 && PlayerStore.Instance.wrongfulReportCount > 0){
            PlayerStore.Instance.wrongfulReportCount--;
        }
        // Daily Gutterflow purity
        todayGutterflowPurity = RNG.GetRandomInt(8000, 8999);
        todayRustwaterPurity = RNG.GetRandomInt(9000, 9150);

        HandleFaction();        
        HandleOrder();
        HandleStoreRequests();
        foreach(var network in PlayerStore.Instance.networkUpgrade.Values){
            network.OnDayStart();
        }
    }
    public void HandleFaction(){
        foreach(var faction in PlayerStore.Instance.storeReputations){
            // The cooldown is clamped at zero: 1 becomes 0, and 0 becomes -1 and is reset to 0.
            // Influence grows by strength every day with no cap here.
            faction.actionCooldown--;
            if(faction.actionCooldown < 0)faction.actionCooldown = 0;
            faction.influence += faction.strength;
        }
    }      
    public void HandleOrder(){
    }
    public void HandleStoreRequests(){
        var requests = PlayerStore.Instance.storeRequests;
        // The loop runs backward so RemoveAt doesn't shift requests not yet visited. A request
        // with duration 1 reaches 0 and is removed the same day.
        for(int i = requests.Count - 1; i >= 0; i--){
            var request = requests[i];
            request.duration--;
            if(request.duration <= 0){
                requests.RemoveAt(i);
                
            }
        }             
        // Runs after pruning, so StoreRequest.StartDay and the PC refresh see only the requests
        // still alive.
        StoreRequest.StartDay();       
        PCUIManager.Instance.storePC.RefreshState();
    }                  
    public static int GetDayCounter(){
        if(Instance == null)return 0;
        return Instance.dayCounter;
    }
    public bool IsStationOnLockdown(){
        // True if any active event has isLockDown set.
        foreach(var e in storeEventManager.GetActiveEvents()){
            if(e.isLockDown)return true;
        }
        return false;
    }
}
