/*
 * Holds the expedition state: acquired hirelings, known locations starting with the dumping
 * grounds, and ongoing expeditions. UnlockExpedition sets the flag once and mints the first
 * hireling, and until then OnDayEnd does nothing. CreateExpedition records an expedition and marks
 * the hireling hired, and DeleteExpedition drops it.
 */
using System.Collections.Generic;

public class ExpeditionData
{
    public List<Hireling> hirelings; // all hirelings acquired
    public List<ExpeditionLocation> expeditionLocations; // all expedition locations
    public List<Expedition> ongoingExpeditions; // all ongoing expeditions
    public bool isExpeditionUnlocked = false; // flag to check if expedition is unlocked

    public ExpeditionData() {
        hirelings = new List<Hireling>();
        expeditionLocations = new List<ExpeditionLocation>();
        ongoingExpeditions = new List<Expedition>();
        expeditionLocations.Add(ExpeditionLocationList.DumpingGrounds()); // start with dumping grounds unlocked
    }

    public void OnDayEnd() {
        if(!isExpeditionUnlocked) return;
        // ExecuteExpedition must not add to or remove from ongoingExpeditions, since changing a
        // List during foreach throws InvalidOperationException.
        foreach (Expedition expedition in ongoingExpeditions) {
            expedition.ExecuteExpedition();
        }
    }

    public void MintHireling(Hireling hireling) {
        hirelings.Add(hireling);
        ExpeditionHelper.MintHirelingEquipment(hireling.id);
    }

    public void UnlockExpedition() {
        if(isExpeditionUnlocked) return; // already unlocked, do nothing
        isExpeditionUnlocked = true;
        MintHireling(HirelingListUnique.Juan());
        GraphUtils.EmporiumTryAdd(ItemSpawner.Spawn("sign_expedition"));
    }

    public void CreateExpedition(Hireling hireling, ExpeditionLocation expeditionLocation) {
        Expedition newExpedition = new Expedition(hireling, expeditionLocation);
        // Hireling.GetCurrentExpedition later finds this entry by matching the hireling id.
        ongoingExpeditions.Add(newExpedition);
        hireling.Hire(expeditionLocation.id);
        ExpeditionHelper.RemoveHirelingEquipmentFromStore(hireling.id);
    }

    public void DeleteExpedition(Expedition expedition) {
        ongoingExpeditions.Remove(expedition);
    }
    
    

}
