/*
 * Creates Room objects for each room kind. Each Create method builds a Room with a fixed display
 * name and the caller's Room.Type, attaches loot from a DropDirectory table for most kinds, and
 * sets a theme. The Instance singleton maps every RoomPrefab except None to one of these methods,
 * so a room can be built from an enum value; the map is filled once, under a lock, on the first
 * Instance read. CreateCustomRoom handles a caller-chosen name and optional drop source, and three
 * Create methods have no RoomPrefab key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoomFactory
{
    /// <summary>
    /// Keys for RoomDictionary. Every value except None is registered in Instance; several keys map
    /// to differently named methods, e.g. research_lab to CreateLabRoom and engineering_bay to
    /// CreateEngineering.
    /// </summary>
    public enum RoomPrefab
    {
        /// <summary>
        /// None has no dictionary entry: the indexer throws KeyNotFoundException for it, and
        /// TryGetValue returns false.
        /// </summary>
        None,
        hydroponics,
        crew_quarter,
        kitchen,
        cafeteria,
        infirmary,
        workshop,
        supply_depot,
        kitchen_freezer,
        power_bay,
        checkpoint,
        bridge,
        engineering_bay,
        security,
        hallway,
        armory,
        operation_theater,
        bar,
        hydroponics_storage,
        medbay,
        medbay_reception,
        barack,
        medical_storage,
        hotel_room,
        hotel_reception,
        marketplace,
        marketplace_clinic,
        marketplace_trader,
        marketplace_military_surplus,
        research_lab,
        research_lab_medical,
        research_lab_defense,
        research_lobby,
        trader_foundry,
        trader_energy_farm,
        trader_nutrifruit_farm,
    }

    /// <summary>
    /// Built by the Instance getter; as a public field, entries can also be added or replaced
    /// outside Instance.
    /// </summary>
    public Dictionary<RoomPrefab, Func<Room.Type, Room>> RoomDictionary;
    /// <summary>
    /// Stays null until the first Instance read, so the dictionary is only built once a room is
    /// requested by prefab.
    /// </summary>
    private static RoomFactory instance = null;
    /// <summary>
    /// Private lock object used only by the Instance getter.
    /// </summary>
    private static readonly object padlock = new object();
    /// <summary>
    /// Every read takes the lock, not only the first, so concurrent reads wait on each other;
    /// creation and filling happen inside the same lock, so no caller of Instance can see a partly
    /// filled dictionary.
    /// </summary>
    public static RoomFactory Instance
    {
        get
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    // The field is assigned before the entries are added, but only code holding
                    // this lock could observe that gap.
                    instance = new RoomFactory();
                    instance.RoomDictionary = new Dictionary<RoomPrefab, Func<Room.Type, Room>>();
                    // Static methods convert to Func<Room.Type, Room> through their one parameter;
                    // the default Room.Type.None is not carried into the delegate, so an
                    // invocation must pass a type, e.g.
                    // RoomDictionary[RoomPrefab.hydroponics](Room.Type.None) gives the same as
                    // CreateHydroponic().
                    instance.RoomDictionary[RoomPrefab.hydroponics] = CreateHydroponic;
                    instance.RoomDictionary[RoomPrefab.crew_quarter] = CreateCrewQuarter;
                    instance.RoomDictionary[RoomPrefab.kitchen] = CreateKitchen;
                    instance.RoomDictionary[RoomPrefab.cafeteria] = CreateCafeteria;
                    instance.RoomDictionary[RoomPrefab.infirmary] = CreateInfirmary;
                    instance.RoomDictionary[RoomPrefab.workshop] = CreateWorkshop;
                    instance.RoomDictionary[RoomPrefab.supply_depot] = CreateSupplyDepot;
                    // kitchen_freezer builds the room named "Freezer Room".
                    instance.RoomDictionary[RoomPrefab.kitchen_freezer] = CreateFreezerRoom;
                    instance.RoomDictionary[RoomPrefab.power_bay] = CreatePowerBay;
                    // Unlike RoomPrefab.security, this key builds a room that carries loot.
                    instance.RoomDictionary[RoomPrefab.checkpoint] = CreateSecurityCheckpoint;
                    instance.RoomDictionary[RoomPrefab.bridge] = CreateBridge;
                    instance.RoomDictionary[RoomPrefab.engineering_bay] = CreateEngineering;
                    instance.RoomDictionary[RoomPrefab.security] = CreateSecurity;
                    instance.RoomDictionary[RoomPrefab.hallway] = CreateHallway;
                    instance.RoomDictionary[RoomPrefab.armory] = CreateArmory;
                    instance.RoomDictionary[RoomPrefab.operation_theater] = CreateOperationTheater;
                    instance.RoomDictionary[RoomPrefab.bar] = CreateBar;
                    instance.RoomDictionary[RoomPrefab.hydroponics_storage] = CreateHydroponicStorage;
                    instance.RoomDictionary[RoomPrefab.barack] = CreateBarack;
                    instance.RoomDictionary[RoomPrefab.medical_storage] = CreateMedicalStorageRoom;
                    instance.RoomDictionary[RoomPrefab.medbay_reception] = CreateMedbayReception;
                    instance.RoomDictionary[RoomPrefab.medbay] = CreateMedbay;
                    instance.RoomDictionary[RoomPrefab.hotel_room] = CreateHotelRoom;
                    instance.RoomDictionary[RoomPrefab.hotel_reception] = CreateHotelReception;
                    instance.RoomDictionary[RoomPrefab.marketplace] = CreateMarketplace;
                    instance.RoomDictionary[RoomPrefab.marketplace_clinic] = CreateMarketplaceClinic;
                    instance.RoomDictionary[RoomPrefab.marketplace_trader] = CreateMarketplaceTrader;
                    instance.RoomDictionary[RoomPrefab.marketplace_military_surplus] = CreateMarketplaceMilitarySurplus;
                    instance.RoomDictionary[RoomPrefab.research_lab] = CreateLabRoom;
                    instance.RoomDictionary[RoomPrefab.research_lab_medical] = CreateMedicalLabRoom;
                    instance.RoomDictionary[RoomPrefab.research_lab_defense] = CreateDefenseLabRoom;
                    // research_lobby builds the room named "Research Division".
                    instance.RoomDictionary[RoomPrefab.research_lobby] = CreateResearchDivision;
                    // trader_foundry maps to CreateMarketplaceFoundry; this and the two farm
                    // entries create rooms with no loot.
                    instance.RoomDictionary[RoomPrefab.trader_foundry] = CreateMarketplaceFoundry;
                    instance.RoomDictionary[RoomPrefab.trader_energy_farm] = CreateEnergyFarm;
                    instance.RoomDictionary[RoomPrefab.trader_nutrifruit_farm] = CreateNutrifruitFarm;
                }
                // Later reads skip the block and return the same object with the same dictionary.
                return instance;
            }
        }
    }

    /// <summary>
    /// With drops null no loot is attached; otherwise whatever drops.GetDrops() returns at this
    /// moment is attached. No theme is set here, so the room keeps the theme its constructor gives.
    /// </summary>
    public static Room CreateCustomRoom(string roomName, Drops drops = null, Room.Type type = Room.Type.None)
    {
        Room room = new Room(roomName, type);
        if (drops != null)
        {
            room.AttachLootToBeSpawn(drops.GetDrops());
        }

        return room;
    }

    /// <summary>
    /// No loot is attached to any marketplace room; Marketplace, Shop and Military Surplus share
    /// the Service theme.
    /// </summary>
    public static Room CreateMarketplace(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Marketplace", type);
        room.theme = Room.Theme.Service;
        return room;
    }

    /// <summary>
    /// The clinic is the only marketplace room with the Medical theme.
    /// </summary>
    public static Room CreateMarketplaceClinic(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Clinic", type);
        room.theme = Room.Theme.Medical;
        return room;
    }

    /// <summary>
    /// Named "Shop", not after its method or the marketplace_trader key.
    /// </summary>
    public static Room CreateMarketplaceTrader(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Shop", type);
        room.theme = Room.Theme.Service;
        return room;
    }

    public static Room CreateMarketplaceMilitarySurplus(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Military Surplus", type);
        room.theme = Room.Theme.Service;
        return room;
    }
    
    /// <summary>
    /// Loot is requested from DropDirectory on every call, before the theme is set; the Military
    /// theme is used only here.
    /// </summary>
    public static Room CreateArmory(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Armory", type);
        room.AttachLootToBeSpawn(DropDirectory.GetArmoryDrop().GetDrops());
        room.theme = Room.Theme.Military;
        return room;
    }

    /// <summary>
    /// Uses the hydroponic drop table, the same as Hydroponics and Hydroponics Storage, while
    /// taking the Engineering theme.
    /// </summary>
    public static Room CreateEngineering(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Engineering", type);
        room.AttachLootToBeSpawn(DropDirectory.GetHydroponicDrop().GetDrops());
        room.theme = Room.Theme.Engineering;
        return room;
    }

    /// <summary>
    /// Power Bay shares the Engineering theme with CreateEngineering but has its own drop table.
    /// </summary>
    public static Room CreatePowerBay(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Power Bay", type);
        room.AttachLootToBeSpawn(DropDirectory.GetPowerBayDrop().GetDrops());
        room.theme = Room.Theme.Engineering;
        return room;
    }

    /// <summary>
    /// Medbay and Medbay Reception both draw from the medbay drop table.
    /// </summary>
    public static Room CreateMedbay(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Medbay", type);
        room.AttachLootToBeSpawn(DropDirectory.GetMedbayDrop().GetDrops());
        room.theme = Room.Theme.Medical;
        return room;
    }

    public static Room CreateMedbayReception(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Medbay Reception", type);
        room.AttachLootToBeSpawn(DropDirectory.GetMedbayDrop().GetDrops());
        room.theme = Room.Theme.Medical;
        return room;
    }

    public static Room CreateOperationTheater(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Operation Theater", type);
        room.AttachLootToBeSpawn(DropDirectory.GetOperationTheaterDrop().GetDrops());
        room.theme = Room.Theme.Medical;
        return room;
    }

    /// <summary>
    /// Hydroponics and Hydroponics Storage differ only in display name.
    /// </summary>
    public static Room CreateHydroponic(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Hydroponics", type);
        room.AttachLootToBeSpawn(DropDirectory.GetHydroponicDrop().GetDrops());
        room.theme = Room.Theme.Service;
        return room;
    }

    public static Room CreateHydroponicStorage(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Hydroponics Storage", type);
        room.AttachLootToBeSpawn(DropDirectory.GetHydroponicDrop().GetDrops());
        room.theme = Room.Theme.Service;
        return room;
    }

    /// <summary>
    /// No RoomPrefab key maps to this method in Instance, so building a canning room needs a direct
    /// call.
    /// </summary>
    public static Room CreateCanningRoom(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Canning Room", type);
        room.AttachLootToBeSpawn(DropDirectory.GetCanningRoomDrop().GetDrops());
        room.theme = Room.Theme.Manufacturing;
        return room;
    }

    /// <summary>
    /// The crew quarter table also supplies Hotel Room, Hotel Reception and Research Division.
    /// </summary>
    public static Room CreateCrewQuarter(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Crew Quarter", type);
        room.AttachLootToBeSpawn(DropDirectory.GetCrewQuarterDrop().GetDrops());
        room.theme = Room.Theme.Service;
        return room;
    }

    public static Room CreateBarack(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Barack", type);
        room.AttachLootToBeSpawn(DropDirectory.GetBarackDrop().GetDrops());
        room.theme = Room.Theme.Service;
        return room;
    }

    /// <summary>
    /// The kitchen has its own table; its freezer is a separate room built by CreateFreezerRoom.
    /// </summary>
    public static Room CreateKitchen(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Kitchen", type);
        room.AttachLootToBeSpawn(DropDirectory.GetKitchenDrop().GetDrops());
        room.theme = Room.Theme.Service;
        return room;
    }

    /// <summary>
    /// Like CreateCanningRoom, this has no RoomPrefab key in Instance.
    /// </summary>
    public static Room CreatePantry(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Pantry", type);
        room.AttachLootToBeSpawn(DropDirectory.GetPantryDrop().GetDrops());
        room.theme = Room.Theme.Service;
        return room;
    }

    /// <summary>
    /// The cafeteria table is also used by CreateBar.
    /// </summary>
    public static Room CreateCafeteria(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Cafeteria", type);
        room.AttachLootToBeSpawn(DropDirectory.GetCafeteriaDrop().GetDrops());
        room.theme = Room.Theme.Service;
        return room;
    }

    /// <summary>
    /// Differs from CreateCafeteria only in display name.
    /// </summary>
    public static Room CreateBar(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Bar", type);
        room.AttachLootToBeSpawn(DropDirectory.GetCafeteriaDrop().GetDrops());
        room.theme = Room.Theme.Service;
        return room;
    }

    public static Room CreateInfirmary(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Infirmary", type);
        room.AttachLootToBeSpawn(DropDirectory.GetInfirmaryDrop().GetDrops());
        room.theme = Room.Theme.Medical;
        return room;
    }

    public static Room CreateMedicalStorageRoom(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Medical Storage", type);
        room.AttachLootToBeSpawn(DropDirectory.GetMedicalStorageRoomDrop().GetDrops());
        room.theme = Room.Theme.Medical;
        return room;
    }

    /// <summary>
    /// Workshop and Supply Depot are the registered Manufacturing rooms with loot; the foundry and
    /// farms have none.
    /// </summary>
    public static Room CreateWorkshop(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Workshop", type);
        room.AttachLootToBeSpawn(DropDirectory.GetWorkshopDrop().GetDrops());
        room.theme = Room.Theme.Manufacturing;
        return room;
    }

    public static Room CreateSupplyDepot(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Supply Depot", type);
        room.AttachLootToBeSpawn(DropDirectory.GetSupplyDepotDrop().GetDrops());
        room.theme = Room.Theme.Manufacturing;
        return room;
    }

    public static Room CreateSecurityCheckpoint(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Security Checkpoint", type);
        room.AttachLootToBeSpawn(DropDirectory.GetSecurityCheckpointDrop().GetDrops());
        room.theme = Room.Theme.Security;
        return room;
    }

    /// <summary>
    /// Security has the same theme as the checkpoint but no loot.
    /// </summary>
    public static Room CreateSecurity(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Security", type);
        room.theme = Room.Theme.Security;
        return room;
    }

    /// <summary>
    /// Hallway is the only room set to the Default theme.
    /// </summary>
    public static Room CreateHallway(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Hallway", type);
        room.AttachLootToBeSpawn(DropDirectory.GetHallwayDrop().GetDrops());
        room.theme = Room.Theme.Default;
        return room;
    }

    /// <summary>
    /// Station Entrance has no RoomPrefab key in Instance; it has its own entrance drop table and
    /// the Security theme.
    /// </summary>
    public static Room CreateEntrance(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Station Entrance", type);
        room.AttachLootToBeSpawn(DropDirectory.GetEntranceDrop().GetDrops());
        room.theme = Room.Theme.Security;
        return room;
    }

    /// <summary>
    /// The Bridge is the only room given the Command theme.
    /// </summary>
    public static Room CreateBridge(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Bridge", type);
        room.AttachLootToBeSpawn(DropDirectory.GetBridgeDrop().GetDrops());
        room.theme = Room.Theme.Command;
        return room;
    }

    public static Room CreateFreezerRoom(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Freezer Room", type);
        room.AttachLootToBeSpawn(DropDirectory.GetFreezerRoomDrop().GetDrops());
        room.theme = Room.Theme.Service;
        return room;
    }

    /// <summary>
    /// Hotel Room and Hotel Reception both use the crew quarter table and differ only in display
    /// name.
    /// </summary>
    public static Room CreateHotelRoom(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Hotel Room", type);
        room.AttachLootToBeSpawn(DropDirectory.GetCrewQuarterDrop().GetDrops());
        room.theme = Room.Theme.Service;
        return room;
    }

    public static Room CreateHotelReception(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Hotel Reception", type);
        room.AttachLootToBeSpawn(DropDirectory.GetCrewQuarterDrop().GetDrops());
        room.theme = Room.Theme.Service;
        return room;
    }

    /// <summary>
    /// The three laboratories each have their own drop table and share the Research theme.
    /// </summary>
    public static Room CreateLabRoom(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Laboratory", type);
        room.AttachLootToBeSpawn(DropDirectory.GetLabDrop().GetDrops());
        room.theme = Room.Theme.Research;
        return room;
    }

    public static Room CreateMedicalLabRoom(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Medical Research Laboratory", type);
        room.AttachLootToBeSpawn(DropDirectory.GetLabMedicalDrop().GetDrops());
        room.theme = Room.Theme.Research;
        return room;
    }

    public static Room CreateDefenseLabRoom(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Defense Research Laboratory", type);
        room.AttachLootToBeSpawn(DropDirectory.GetLabDefenseDrop().GetDrops());
        room.theme = Room.Theme.Research;
        return room;
    }

    /// <summary>
    /// Has the Research theme but draws loot from the crew quarter table, not a lab table.
    /// </summary>
    public static Room CreateResearchDivision(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Research Division", type);
        room.AttachLootToBeSpawn(DropDirectory.GetCrewQuarterDrop().GetDrops());
        room.theme = Room.Theme.Research;
        return room;
    }

    /// <summary>
    /// The foundry and both farms attach no loot and share the Manufacturing theme.
    /// </summary>
    public static Room CreateMarketplaceFoundry(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Foundry", type);
        room.theme = Room.Theme.Manufacturing;
        return room;
    }

    public static Room CreateEnergyFarm(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Energy Farm", type);
        room.theme = Room.Theme.Manufacturing;
        return room;
    }

    public static Room CreateNutrifruitFarm(Room.Type type = Room.Type.None)
    {
        Room room = new Room("Nutrifruit Farm", type);
        room.theme = Room.Theme.Manufacturing;
        return room;
    }
}
