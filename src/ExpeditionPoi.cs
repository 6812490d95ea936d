public class ExpeditionPoi {
    public string id;
    public string displayName;
    public string actionDisplay;
    public int value = 10; // value of loot, higher values give more loot
    public int danger = 10; // difficulty of POI, higher values are more dangerous
    public bool isRepeatable = true; // some pois are one-time things like an ambush
    public int successChance = 100; // % chance for a poi action
    public string lootTable; // loot table id (null for none)
    public string lootTableGroup; // loot table group id (null for none)

    public ExpeditionPoiType poiType;
    public enum ExpeditionPoiType {
        Scavenge,
        Combat,
        Thieving
    }

    /// <summary>
    /// Share of value in value plus danger, from 0 to 1. Example: value 40 and danger 10 give 40 /
    /// 50 = 0.8; the defaults 10 and 10 give 0.5. If both are 0, the float division gives NaN
    /// rather than throwing.
    /// </summary>
    public float GetRewardRiskFactor() {
        return value / (float)(value + danger);
    }

    public GameItem PullLoot() {
        // The group wins when both fields are set. The group is checked only for null, the table
        // for null or empty. Any failed roll, or neither field set, logs an error and returns
        // null.
        if(lootTableGroup != null) {
            string id = TableGroupMaster.Roll(lootTableGroup);
            if(id == null) {
                UnityEngine.Debug.LogError("Expedition POI " + this.id + " rolled null from loot table group " + lootTableGroup + ". Did you mean to set to table instead of tableGroup in the POI definition?");
                return null;
            }
            return ItemSpawner.Spawn(id);
        }else if(!string.IsNullOrEmpty(lootTable)) {
            string lootTableId = TableMaster.Roll(lootTable);
            if(lootTableId == null) {
                UnityEngine.Debug.LogError("Expedition POI " + this.id + " rolled null from loot table " + lootTable + ". Did you mean to set to tableGroup instead of table in the POI definition?");
                return null;
            }
            return ItemSpawner.Spawn(lootTableId);
        }else {
            UnityEngine.Debug.LogError("Expedition POI " + this.id + " has no loot table or loot table group defined.");
            return null;
        }
    }
}
