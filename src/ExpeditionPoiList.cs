/*
 * Maps POI ids to builder functions. CreateExpeditionPoi looks up an id, such as one rolled by
 * ExpeditionLocation.PullPOI, and invokes its builder. An unknown id logs an error and returns
 * null.
 */
using System;
using System.Collections.Generic;

public class ExpeditionPoiList
{
    /// <summary>
    /// Keys must match each builder's own id field and the ids the location tables roll. The
    /// lambdas run a builder on each lookup, so every call yields a new object.
    /// </summary>
    public static readonly Dictionary<string, Func<ExpeditionPoi>> AllPOI = new()
    {
        { "junk_pile", () => JunkPile() },
        { "fresh_scrap_pile", () => FreshScrapPile() },
        { "scrap_pile", () => ScrapPile() }
        
    };

    /// <summary>
    /// A null id throws ArgumentNullException from ContainsKey instead of reaching the error log.
    /// </summary>
    public static ExpeditionPoi CreateExpeditionPoi(string id) {
        if (AllPOI.ContainsKey(id)) {
            return AllPOI[id]();
        } else {
            UnityEngine.Debug.LogError("Expedition POI with id " + id + " not found.");
            return null;
        }
    }

    /// <summary>
    /// Uses a single lootTable, while the other two use lootTableGroup, which PullLoot checks
    /// first.
    /// </summary>
    public static ExpeditionPoi JunkPile() {
        return new ExpeditionPoi {
            id = "junk_pile",
            displayName = "Worthless Junk Pile",
            value = 10,
            danger = 10,
            successChance = 85,
            actionDisplay = "I try scavenging the worthless junk pile...",
            poiType = ExpeditionPoi.ExpeditionPoiType.Scavenge,
            lootTable = "junkTable",
            isRepeatable = true
        };
    }
    /// <summary>
    /// GetRewardRiskFactor gives 40/(40+10)=0.8 here, against 0.5 for the junk pile and 20/30≈0.67
    /// for the scrap pile.
    /// </summary>
    public static ExpeditionPoi FreshScrapPile() {
        return new ExpeditionPoi {
            id = "fresh_scrap_pile",
            displayName = "Fresh Scrap Pile",
            value = 40,
            danger = 10,
            successChance = 85,
            actionDisplay = "I try scavenging the fresh scrap pile...",
            poiType = ExpeditionPoi.ExpeditionPoiType.Scavenge,
            lootTableGroup = "dumpingGroundFreshTG",
            isRepeatable = true
        };
    }

    public static ExpeditionPoi ScrapPile() {
        return new ExpeditionPoi {
            id = "scrap_pile",
            displayName = "Scrap Pile",
            value = 20,
            danger = 10,
            successChance = 85,
            actionDisplay = "I try scavenging the scrap pile...",
            poiType = ExpeditionPoi.ExpeditionPoiType.Scavenge,
            lootTableGroup = "dumpingGroundTG",
            isRepeatable = true
        };
    }
}
