/*
 * Static factories build StoreEvent objects for ordinary station news. Each one fills the
 * headline, display name and description through LocHelper, then sets the duration and importance,
 * the type and area, and a list of NegociationData entries. Each entry pairs a goods category with
 * a signed value, so the same category can be pushed either way. Most events also get an
 * add-client action id, made by appending "addClientAction" to the identifier, and a few get a
 * literal on-active action id. Several events come in pairs: a parameterless Create method
 * forwards to a ...Duration variant, whose optional parameter supplies the default length.
 */
using UnityEngine;

public class EventListNormal
{

    /// <summary>
    /// The nutrifruit harvest has no parameterless twin: callers pass the length here or get 3 when
    /// they omit it. Its single FOOD entry is negative (-20), the opposite sign to the +50 of the
    /// bad harvest below. No action ids are assigned, so both keep whatever StoreEvent starts with.
    /// </summary>
    public static StoreEvent CreateNutrifruitHarvest(int duration = 3) {
        StoreEvent harvestEvent = new StoreEvent();
        harvestEvent.identifier = "nutrifruitHarvest";
        harvestEvent.newsName = LocHelper.GetLocalizedMechanic("event_normal_nutrifruit_harvest_news");
        harvestEvent.displayName = LocHelper.GetLocalizedMechanic("event_normal_nutrifruit_harvest_display");

        harvestEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_nutrifruit_harvest_desc");

        harvestEvent.duration = duration;

        harvestEvent.importance = 4;
        harvestEvent.eventType = StoreEvent.EventType.NORMALE;
        harvestEvent.eventArea = StoreEvent.EventArea.ALL;
        harvestEvent.negociationDatas.Add(new NegociationData("FOOD", -20, harvestEvent.newsName, harvestEvent.displayName));

        return harvestEvent;
    }

    /// <summary>
    /// Forwards with no arguments, so the bad harvest lasts the default 3. Call
    /// CreateBadNutrifruitHarvestDuration to choose another length.
    /// </summary>
    public static StoreEvent CreateBadNutrifruitHarvest() {
        return CreateBadNutrifruitHarvestDuration();
    }

    public static StoreEvent CreateBadNutrifruitHarvestDuration(int duration = 3) {
        StoreEvent harvestEvent = new StoreEvent();
        harvestEvent.identifier = "badNutrifruitHarvest";
        harvestEvent.newsName = LocHelper.GetLocalizedMechanic("event_normal_bad_harvest_news");
        harvestEvent.displayName = LocHelper.GetLocalizedMechanic("event_normal_bad_harvest_display");

        harvestEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_bad_harvest_desc");

        harvestEvent.duration = duration;

        // This on-active id is a fixed literal, not derived from identifier. Renaming the
        // identifier leaves it unchanged, while the add-client id below changes with it.
        harvestEvent.onActiveActionId = "badNutrifruitHarvestOnActive";

        harvestEvent.importance = 5;
        harvestEvent.eventType = StoreEvent.EventType.NORMALE;
        harvestEvent.eventArea = StoreEvent.EventArea.ALL;
        harvestEvent.negociationDatas.Add(new NegociationData("FOOD", 50, harvestEvent.newsName, harvestEvent.displayName));

        // The two parts are joined with no separator, so identifier "badNutrifruitHarvest" yields
        // "badNutrifruitHarvestaddClientAction". Every factory in this class that sets this field
        // uses the same identifier-plus-suffix form.
        harvestEvent.addClientFromEventActionId = harvestEvent.identifier + "addClientAction";

        return harvestEvent;
    }

    /// <summary>
    /// The method name and the identifier differ: the event is keyed as "seedShortage", so its
    /// add-client id becomes "seedShortageaddClientAction". The duration is fixed at 2 with no
    /// parameter, and there are two entries: FOOD at 33 and SEED at 50.
    /// </summary>
    public static StoreEvent CreateSeedHeist()
    {
        StoreEvent harvestEvent = new StoreEvent();
        harvestEvent.identifier = "seedShortage";
        harvestEvent.newsName = LocHelper.GetLocalizedMechanic("event_normal_seed_heist_news");
        harvestEvent.displayName = LocHelper.GetLocalizedMechanic("event_normal_seed_heist_display");

        harvestEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_seed_heist_desc");

        harvestEvent.duration = 2;

        harvestEvent.importance = 4;
        harvestEvent.eventType = StoreEvent.EventType.NORMALE;
        harvestEvent.eventArea = StoreEvent.EventArea.ALL;
        harvestEvent.negociationDatas.Add(new NegociationData("FOOD", 33, harvestEvent.newsName, harvestEvent.displayName));
        harvestEvent.negociationDatas.Add(new NegociationData("SEED", 50, harvestEvent.newsName, harvestEvent.displayName));

        harvestEvent.addClientFromEventActionId = harvestEvent.identifier + "addClientAction";

        return harvestEvent;
    }

    /// <summary>
    /// Forwards with defaults, giving a counterfeit-supplies event of duration 2.
    /// </summary>
    public static StoreEvent CreateCounterfeitMedicalSuppliesDiscovered()
    {
        return CreateCounterfeitMedicalSuppliesDiscoveredDuration();
    }

    public static StoreEvent CreateCounterfeitMedicalSuppliesDiscoveredDuration(int duration = 2)
    {
        StoreEvent harvestEvent = new StoreEvent();
        // The identifier does not follow the method name, and the derived add-client id below is
        // built from this identifier, not from the method name.
        harvestEvent.identifier = "medicalSuppliesShortage";
        harvestEvent.newsName = LocHelper.GetLocalizedMechanic("event_normal_counterfeit_med_news");
        harvestEvent.displayName = LocHelper.GetLocalizedMechanic("event_normal_counterfeit_med_display");

        harvestEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_counterfeit_med_desc");

        harvestEvent.duration = duration;

        harvestEvent.importance = 6;
        harvestEvent.eventType = StoreEvent.EventType.NORMALE;
        harvestEvent.eventArea = StoreEvent.EventArea.ALL;
        harvestEvent.onActiveActionId = "medicalSuppliesShortageOnActive";

        harvestEvent.negociationDatas.Add(new NegociationData("MEDICAL", 50, harvestEvent.newsName, harvestEvent.displayName));

        harvestEvent.addClientFromEventActionId = harvestEvent.identifier + "addClientAction";

        return harvestEvent;
    }

    /// <summary>
    /// Forwards with defaults, so the breakdown lasts 3.
    /// </summary>
    public static StoreEvent CreateWaterTreatmentPlantBreakdown()
    {
        return CreateWaterTreatmentPlantBreakdownDuration();
    }

    public static StoreEvent CreateWaterTreatmentPlantBreakdownDuration(int duration = 3)
    {
        StoreEvent harvestEvent = new StoreEvent();
        harvestEvent.identifier = "water_treatment_breakdown";
        harvestEvent.newsName = LocHelper.GetLocalizedMechanic("event_normal_water_breakdown_news");
        harvestEvent.displayName = LocHelper.GetLocalizedMechanic("event_normal_water_breakdown_display");

        harvestEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_water_breakdown_desc");

        harvestEvent.duration = duration;

        harvestEvent.importance = 6;
        harvestEvent.eventType = StoreEvent.EventType.NORMALE;
        harvestEvent.eventArea = StoreEvent.EventArea.ALL;
        // The breakdown and the scheduled maintenance below use the same four categories in the
        // same order. The breakdown values 50, 50, 45, 40 each sit 15 above the maintenance values
        // 35, 35, 30, 25.
        harvestEvent.negociationDatas.Add(new NegociationData("WATER", 50, harvestEvent.newsName, harvestEvent.displayName));
        harvestEvent.negociationDatas.Add(new NegociationData("WATER_RATION", 50, harvestEvent.newsName, harvestEvent.displayName));
        harvestEvent.negociationDatas.Add(new NegociationData("BREVAGE", 45, harvestEvent.newsName, harvestEvent.displayName));
        harvestEvent.negociationDatas.Add(new NegociationData("WATER_PURIFICATION_SUPPLY", 40, harvestEvent.newsName, harvestEvent.displayName));

        harvestEvent.addClientFromEventActionId = harvestEvent.identifier + "addClientAction";

        return harvestEvent;
    }

    /// <summary>
    /// Forwards with defaults, so the maintenance lasts 2.
    /// </summary>
    public static StoreEvent CreateScheduledTreatmentPlantMaintenance()
    {
        return CreateScheduledTreatmentPlantMaintenanceDuration();
    }
    public static StoreEvent CreateScheduledTreatmentPlantMaintenanceDuration(int duration = 2)
    {
        StoreEvent harvestEvent = new StoreEvent();
        harvestEvent.identifier = "scheduled_treatment_maintenance";
        harvestEvent.newsName = LocHelper.GetLocalizedMechanic("event_normal_water_maintenance_news");
        harvestEvent.displayName = LocHelper.GetLocalizedMechanic("event_normal_water_maintenance_display");

        harvestEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_water_maintenance_desc");

        harvestEvent.duration = duration;

        harvestEvent.importance = 4;
        harvestEvent.eventType = StoreEvent.EventType.NORMALE;
        harvestEvent.eventArea = StoreEvent.EventArea.ALL;
        harvestEvent.negociationDatas.Add(new NegociationData("WATER", 35, harvestEvent.newsName, harvestEvent.displayName));
        harvestEvent.negociationDatas.Add(new NegociationData("WATER_RATION", 35, harvestEvent.newsName, harvestEvent.displayName));
        harvestEvent.negociationDatas.Add(new NegociationData("BREVAGE", 30, harvestEvent.newsName, harvestEvent.displayName));
        harvestEvent.negociationDatas.Add(new NegociationData("WATER_PURIFICATION_SUPPLY", 25, harvestEvent.newsName, harvestEvent.displayName));

        harvestEvent.addClientFromEventActionId = harvestEvent.identifier + "addClientAction";

        return harvestEvent;
    }

    public static StoreEvent CreateMinerReturnFromIceAsteroid()
    {
        return CreateMinerReturnFromIceAsteroidDuration();
    }

    /// <summary>
    /// This is the only water event set to area LOWER, and its entries are all negative: -25, -25,
    /// -20, -15 across the same four water categories that the breakdown and maintenance events
    /// raise.
    /// </summary>
    public static StoreEvent CreateMinerReturnFromIceAsteroidDuration(int duration = 2)
    {
        StoreEvent harvestEvent = new StoreEvent();
        harvestEvent.identifier = "miner_return_ice_asteroid";
        harvestEvent.newsName = LocHelper.GetLocalizedMechanic("event_normal_ice_asteroid_news");
        harvestEvent.displayName = LocHelper.GetLocalizedMechanic("event_normal_ice_asteroid_display");

        harvestEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_ice_asteroid_desc");

        harvestEvent.duration = duration;

        harvestEvent.importance = 4;
        harvestEvent.eventType = StoreEvent.EventType.NORMALE;
        harvestEvent.eventArea = StoreEvent.EventArea.LOWER;
        harvestEvent.negociationDatas.Add(new NegociationData("WATER", -25, harvestEvent.newsName, harvestEvent.displayName));
        harvestEvent.negociationDatas.Add(new NegociationData("WATER_RATION", -25, harvestEvent.newsName, harvestEvent.displayName));
        harvestEvent.negociationDatas.Add(new NegociationData("BREVAGE", -20, harvestEvent.newsName, harvestEvent.displayName));
        harvestEvent.negociationDatas.Add(new NegociationData("WATER_PURIFICATION_SUPPLY", -15, harvestEvent.newsName, harvestEvent.displayName));

        harvestEvent.addClientFromEventActionId = harvestEvent.identifier + "addClientAction";

        return harvestEvent;
    }

    /// <summary>
    /// Unlike its neighbours, this factory never assigns eventType, so it keeps StoreEvent's
    /// initial value. It is one of two events in this class with a cooldown: 10 here, against 5 for
    /// the oxymore wave. Three equal entries of 33 cover WEAPON, AMMUNITION and ARMOR.
    /// </summary>
    public static StoreEvent CreateLowerLevelMobJustice()
    {
        StoreEvent newEvent = new StoreEvent();
        newEvent.identifier = "lower_level_mob_justice";
        newEvent.newsName = LocHelper.GetLocalizedMechanic("event_normal_mob_justice_news");
        newEvent.displayName = LocHelper.GetLocalizedMechanic("event_normal_mob_justice_display");

        newEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_mob_justice_desc");

        newEvent.duration = 1;
        newEvent.cooldown = 10;

        newEvent.importance = 5;
        newEvent.eventArea = StoreEvent.EventArea.LOWER;

        // negociation buble
        newEvent.negociationDatas.Add(new NegociationData("WEAPON", 33, newEvent.newsName, newEvent.displayName));
        newEvent.negociationDatas.Add(new NegociationData("AMMUNITION", 33, newEvent.newsName, newEvent.displayName));
        newEvent.negociationDatas.Add(new NegociationData("ARMOR", 33, newEvent.newsName, newEvent.displayName));

        newEvent.addClientFromEventActionId = newEvent.identifier + "addClientAction";

        return newEvent;
    }

    /// <summary>
    /// Forwards with defaults, so the excavation event lasts 1.
    /// </summary>
    public static StoreEvent CreateStoreRoomExcavated()
    {
        return CreateStoreRoomExcavatedDuration();
    }

    /// <summary>
    /// The single HOUSEHOLD_GOOD entry is negative (-20), like the harvest and mining-return
    /// entries.
    /// </summary>
    public static StoreEvent CreateStoreRoomExcavatedDuration(int duration = 1)
    {
        StoreEvent newEvent = new StoreEvent();
        newEvent.identifier = "storeroom_excavated";
        newEvent.newsName = LocHelper.GetLocalizedMechanic("event_normal_storeroom_news");
        newEvent.displayName = LocHelper.GetLocalizedMechanic("event_normal_storeroom_display");

        newEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_storeroom_desc");

        newEvent.duration = duration;

        newEvent.importance = 3;
        newEvent.eventType = StoreEvent.EventType.NORMALE;
        newEvent.eventArea = StoreEvent.EventArea.LOWER;

        // negociation buble
        newEvent.negociationDatas.Add(new NegociationData("HOUSEHOLD_GOOD", -20, newEvent.newsName, newEvent.displayName));

        newEvent.addClientFromEventActionId = newEvent.identifier + "addClientAction";

        return newEvent;
    }

    /// <summary>
    /// Forwards with defaults, so the mining return lasts 1.
    /// </summary>
    public static StoreEvent CreateMiningExpeditionReturn()
    {
        return CreateMiningExpeditionReturnDuration();
    }

    /// <summary>
    /// Sets the same fields as the storeroom event, but with one MATERIAL entry of -25. The
    /// construction project and meteor shower push that same category the other way, to +30 and
    /// +50.
    /// </summary>
    public static StoreEvent CreateMiningExpeditionReturnDuration(int duration = 1)
    {
        StoreEvent newEvent = new StoreEvent();
        newEvent.identifier = "miningExpeditionReturn";
        newEvent.newsName = LocHelper.GetLocalizedMechanic("event_normal_mining_return_news");
        newEvent.displayName = LocHelper.GetLocalizedMechanic("event_normal_mining_return_display");

        newEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_mining_return_desc");

        newEvent.duration = duration;

        newEvent.importance = 3;
        newEvent.eventType = StoreEvent.EventType.NORMALE;
        newEvent.eventArea = StoreEvent.EventArea.LOWER;

        // negociation buble
        newEvent.negociationDatas.Add(new NegociationData("MATERIAL", -25, newEvent.newsName, newEvent.displayName));

        newEvent.addClientFromEventActionId = newEvent.identifier + "addClientAction";

        return newEvent;
    }

    /// <summary>
    /// Assigns the identifier, text, duration, importance and on-active id first. It then calls
    /// InitNormalEvent instead of setting eventType and eventArea here, and only after that adds
    /// the MATERIAL entry. The headline and display name both resolve the news key, so the two
    /// strings match. No add-client action id is set.
    /// </summary>
    public static StoreEvent CreateConstructionProject()
    {
        StoreEvent constructionProject = new StoreEvent();
        constructionProject.identifier = "construction_project";
        constructionProject.newsName = LocHelper.GetLocalizedMechanic("event_normal_construction_news");
        constructionProject.displayName = LocHelper.GetLocalizedMechanic("event_normal_construction_news");
        constructionProject.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_construction_desc");
        constructionProject.duration = 3;
        constructionProject.importance = 4;
        constructionProject.onActiveActionId = "construction_projectOnActive";
        constructionProject.InitNormalEvent();

        constructionProject.negociationDatas.Add(new NegociationData("MATERIAL", 30, constructionProject.newsName, constructionProject.displayName));
        return constructionProject;
    }

    /// <summary>
    /// Follows the construction project's order step by step, but with importance 7 and MATERIAL at
    /// +50 rather than +30. Again both names come from the news key, and only an on-active id is
    /// set.
    /// </summary>
    public static StoreEvent CreateMeteorShower()
    {
        StoreEvent meteorShower = new StoreEvent();
        meteorShower.identifier = "meteorShower";
        meteorShower.newsName = LocHelper.GetLocalizedMechanic("event_normal_meteor_shower_news");
        meteorShower.displayName = LocHelper.GetLocalizedMechanic("event_normal_meteor_shower_news");
        meteorShower.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_meteor_shower_desc");
        meteorShower.duration = 3;
        meteorShower.importance = 7;
        meteorShower.onActiveActionId = "meteorShowerOnActive";
        meteorShower.InitNormalEvent();
        
        meteorShower.negociationDatas.Add(new NegociationData("MATERIAL", 50, meteorShower.newsName, meteorShower.displayName));
        return meteorShower;
    }


    /// <summary>
    /// Goes through InitNormalEvent like the construction project but sets no action id of either
    /// kind. Its ENERGY_CELL value of 66 is the largest of the three power events: maintenance 33,
    /// station blackout 50, shortage 66.
    /// </summary>
    public static StoreEvent CreatePowerShortage()
    {
        StoreEvent blackout = new StoreEvent();
        blackout.identifier = "powerShortage";
        blackout.newsName = LocHelper.GetLocalizedMechanic("event_normal_power_shortage_news");
        blackout.displayName = LocHelper.GetLocalizedMechanic("event_normal_power_shortage_display");
        blackout.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_power_shortage_desc");
        blackout.duration = 2;
        blackout.importance = 7;
        blackout.InitNormalEvent();

        // negociation buble
        blackout.negociationDatas.Add(new NegociationData("ENERGY_CELL", 66, blackout.newsName, blackout.displayName));
        return blackout;
    }

    /// <summary>
    /// Like StationWideBlackout and CruiseShipDocked, this factory has no Create prefix. It sets
    /// eventType and eventArea itself rather than through InitNormalEvent, and it assigns the
    /// add-client id before adding the negotiation entry.
    /// </summary>
    public static StoreEvent SchedulePowerPlantMaintenance()
    {
        StoreEvent maintenance = new StoreEvent();
        maintenance.identifier = "powerPlantMaintenance";
        maintenance.newsName = LocHelper.GetLocalizedMechanic("event_normal_power_maintenance_news");
        maintenance.displayName = LocHelper.GetLocalizedMechanic("event_normal_power_maintenance_display");

        maintenance.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_power_maintenance_desc");

        maintenance.duration = 1;

        maintenance.importance = 4;
        maintenance.eventType = StoreEvent.EventType.NORMALE;
        maintenance.eventArea = StoreEvent.EventArea.ALL;

        maintenance.addClientFromEventActionId = maintenance.identifier + "addClientAction";

        maintenance.negociationDatas.Add(new NegociationData("ENERGY_CELL", 33, maintenance.newsName, maintenance.displayName));
        return maintenance;
    }

    /// <summary>
    /// Importance 9 is the highest in this class. Besides ENERGY_CELL at 50, the blackout raises
    /// WEAPON and AMMUNITION by 25 each, and both names come from the news key.
    /// </summary>
    public static StoreEvent StationWideBlackout()
    {
        StoreEvent blackout = new StoreEvent();
        blackout.identifier = "stationWideBlackout";
        blackout.newsName = LocHelper.GetLocalizedMechanic("event_normal_blackout_news");
        blackout.displayName = LocHelper.GetLocalizedMechanic("event_normal_blackout_news");

        blackout.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_blackout_desc");

        blackout.duration = 2;

        blackout.importance = 9;
        blackout.eventType = StoreEvent.EventType.NORMALE;
        blackout.eventArea = StoreEvent.EventArea.ALL;

        blackout.addClientFromEventActionId = blackout.identifier + "addClientAction";

        blackout.negociationDatas.Add(new NegociationData("ENERGY_CELL", 50, blackout.newsName, blackout.displayName));
        blackout.negociationDatas.Add(new NegociationData("WEAPON", 25, blackout.newsName, blackout.displayName));
        blackout.negociationDatas.Add(new NegociationData("AMMUNITION", 25, blackout.newsName, blackout.displayName));
        return blackout;
    }

    /// <summary>
    /// Most fields are set in an object initializer. The add-client id is assigned afterwards
    /// because it reads cruiseShip.identifier, which cannot be referenced inside the initializer.
    /// No negotiation entries are added.
    /// </summary>
    public static StoreEvent CruiseShipDocked()
    {
        StoreEvent cruiseShip = new StoreEvent()
        {
            identifier = "cruiseShipDocked",
            newsName = LocHelper.GetLocalizedMechanic("event_normal_cruise_ship_news"),
            displayName = LocHelper.GetLocalizedMechanic("event_normal_cruise_ship_display"),

            newsDescription = LocHelper.GetLocalizedMechanic("event_normal_cruise_ship_desc"),

            duration = 2,

            importance = 3,
            eventType = StoreEvent.EventType.NORMALE,
            eventArea = StoreEvent.EventArea.ALL
        };

        cruiseShip.addClientFromEventActionId = cruiseShip.identifier + "addClientAction";

        return cruiseShip;
    }

    /// <summary>
    /// Cooldown 5, and a single MEDICAL entry of 25. The headline and display name both use the
    /// news key.
    /// </summary>
    public static StoreEvent CreateOxymoreWave() {
        StoreEvent oxymoreEvent = new StoreEvent();
        oxymoreEvent.identifier = "oxymoreWave";
        oxymoreEvent.newsName = LocHelper.GetLocalizedMechanic("event_normal_oxymore_news");
        oxymoreEvent.displayName = LocHelper.GetLocalizedMechanic("event_normal_oxymore_news");

        oxymoreEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_normal_oxymore_desc");

        oxymoreEvent.duration = 2;
        oxymoreEvent.cooldown = 5;

        oxymoreEvent.importance = 5;
        oxymoreEvent.eventType = StoreEvent.EventType.NORMALE;
        oxymoreEvent.eventArea = StoreEvent.EventArea.ALL;
        oxymoreEvent.negociationDatas.Add(new NegociationData("MEDICAL", 25, oxymoreEvent.newsName, oxymoreEvent.displayName));

        oxymoreEvent.addClientFromEventActionId = oxymoreEvent.identifier + "addClientAction";

        return oxymoreEvent;
    }
}
