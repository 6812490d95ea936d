/*
 * Holds a location's descriptive data. PullPOI rolls the POITable through TableMaster and builds a
 * new POI from the rolled id.
 */
using System.Collections.Generic;

public class ExpeditionLocation
{
    public string id;
    public string displayName;
    public string description;
    public int dangerRating;
    public int footTraffic;
    public int legality;
    public List<string> possibleDanger;
    public List<string> possibleLoot;
    public bool isUnlocked;
    public string POITable;

    public ExpeditionPoi PullPOI() {
        return ExpeditionPoiList.CreateExpeditionPoi(TableMaster.Roll(POITable));
    }

    public bool IsDumpingGrounds()
    {
        // The comparison is exact and case-sensitive; a null id throws.
        return this.id.Equals("dumping_grounds");
    }
}
