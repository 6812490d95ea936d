/// <summary>
/// Describes points of interest on the overworld map and how a station point is rolled up. Each
/// point gets a random distance between 20 and 100 in the base constructor, which empty space then
/// rerolls to between 10 and 90, and starts with spawn odds of 10. PrepareEncounter fills in a
/// station: it rolls hostility with chance 75, a size weighted 0/35/25 for small, medium and large,
/// and one of five weighted types, then builds a display name and generates the Station from a
/// standard schematic with those values. Non-hostile stations, including any forced to trade, are
/// named "Trade Station".
/// </summary>
public abstract class OverworldPOI
{
    public string displayName;
    public string identifier;
    public string customSpritePath;
    public int spawnOdd;
    public int defaultSpawnOdd;
    public int distance;
    public OverworldPOI() {
        distance = RNG.GetRandomInt(20, 100);
        spawnOdd = 10;
        defaultSpawnOdd = 10;
    }
}

public class OverworldSpace : OverworldPOI
{
    public bool isEventTriggered;

    public OverworldSpace() {
        isEventTriggered = false;
        // Runs after the base constructor, so the base distance roll is discarded and replaced.
        distance = RNG.GetRandomInt(10, 90);
    }
}

#pragma warning disable 0414
public class OverworldStation : OverworldPOI
{
    const int MILITARY_STATION_CHANCE = 15;
    const int HYDROPONIC_STATION_CHANCE = 20;
    const int HOSTIPITAL_STATION_CHANCE = 20;
    const int RESEARCH_STATION_CHANCE = 15;
    const int WAYSTATION_STATION_CHANCE = 20;
    const int STATION_SIZE_LARGE_CHANCE = 25;
    const int STATION_SIZE_MEDIUM_CHANCE = 35;
    const int STATION_SIZE_SMALL_CHANCE = 0;
    const int STATION_HOSTILE_CHANCE = 75;

    public bool isHostile;
    public Schematic.StationSize size;
    public StationType type;
    public Station generatedStation;

    public void GenerateDisplayName(bool isTrade)
    {
        displayName = "";
        customSpritePath = "trade_station";

        if (size == global::Schematic.StationSize.small)
        {
            displayName += "Small ";
        }
        else if (size == global::Schematic.StationSize.medium)
        {
            // Medium stations get no size prefix; this leaves the empty name as it is.
            displayName = displayName ?? "";
        }
        else if (size == global::Schematic.StationSize.large)
        {
            displayName += "Large ";
        }

        if (type == StationType.Waystation)
        {
            displayName += "Waystation";
        }
        else if (type == StationType.Hospital)
        {
            displayName += "Hospital Station";
        }
        else if (type == StationType.Military)
        {
            displayName += "Military Station";
        }
        else if (type == StationType.Hydroponics)
        {
            displayName += "Hydroponics Station";
        }
        else if (type == StationType.Research)
        {
            displayName += "Research Station";
        }

        // A trade station replaces the whole built name, so size and type never show: a hostile
        // large hospital reads "Large Hospital Station", a non-hostile one "Trade Station".
        if (isTrade)
        {
            displayName = "Trade Station";
            customSpritePath = "trade_station";
        }
    }

    public OverworldStation PrepareEncounter(bool forceTrade = false)
    {
        isHostile = PickStationHostility();
        size = PickStationSize();
        type = PickStationType();
        // Hostility, size and type are all rolled before forceTrade applies, so forcing trade
        // still draws the same random numbers and keeps the rolled size and type.
        if (forceTrade)
        {
            isHostile = false;
        }
        GenerateDisplayName(!isHostile);
        generatedStation = SchematicStandard.SchematicStandardPrepare(size, displayName, type, isHostile).Generate();
        return this;
    }

    public static bool PickStationHostility()
    {
        if (RNG.Roll(STATION_HOSTILE_CHANCE))
        {
            return true;
        }
        return false;
    }

    public static Schematic.StationSize PickStationSize()
    {
        int[] spawnChance = { STATION_SIZE_SMALL_CHANCE, STATION_SIZE_MEDIUM_CHANCE, STATION_SIZE_LARGE_CHANCE };
        Schematic.StationSize[] size = { Schematic.StationSize.small, Schematic.StationSize.medium, Schematic.StationSize.large };
        int index = RNG.GetOdd(spawnChance);
        return size[index];
    }

    public static StationType PickStationType()
    {
        // RNG.GetOdd returns an index into the weights, which is used on the types array, so both
        // arrays must keep the same order and length.
        int[] spawnChance = { MILITARY_STATION_CHANCE, HYDROPONIC_STATION_CHANCE, HOSTIPITAL_STATION_CHANCE, RESEARCH_STATION_CHANCE, WAYSTATION_STATION_CHANCE };
        StationType[] types = { StationType.Military, StationType.Hydroponics, StationType.Hospital, StationType.Research, StationType.Waystation };
        int index = RNG.GetOdd(spawnChance);
        return types[index];
    }

    public enum StationType
    {
        None,
        Waystation,
        Military,
        Hydroponics,
        Hospital,
        Research
    }
}
#pragma warning restore 0414
