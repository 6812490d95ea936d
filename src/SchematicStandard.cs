/*
 * Builds a station from a list of required room prefabs and returns it as a Station rooted at a
 * dock room. Generate lays out a dock, an optional security checkpoint and a chain of hallways.
 * Each hallway takes up to two rooms drawn from the hallway neighbours still in mustRooms.
 * CreateRoomFromPrefab and GenerateNeighbourRoom then recurse into each other, hanging each room's
 * own neighbour prefabs off it. Every placed prefab is removed from mustRooms, which bounds the
 * recursion and keeps one entry from being placed twice. SchematicStandardPrepare fills mustRooms,
 * the enemy pool and, for trade stations, the features before Generate runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static EnemyFactory;
using static RoomFactory;
using Random = UnityEngine.Random;

public class SchematicStandard : Schematic
{
    public string name;
    public List<RoomPrefab> possibleRooms;
    /// <summary>
    /// Required prefabs, one entry per room, so duplicates mean several rooms of that prefab.
    /// Generate removes each entry as it is placed, so the list is consumed by generation.
    /// </summary>
    public List<RoomPrefab> mustRooms;
    /// <summary>
    /// Every room added during generation except the dock, in placement order; loot spawning walks
    /// this list.
    /// </summary>
    public List<Room> currentRooms;
    /// <summary>
    /// Enemy party pool for AddEnemy; it must be non-empty whenever a checkpoint or an NPC-typed
    /// hostile room is created.
    /// </summary>
    public List<EnemyPartyPrefab> possibleEnemies;
    public bool isGenerateLoot;
    /// <summary>
    /// Chooses in CreateRoomFromPrefab between trader rooms (HandleTraders/AddTrade) and randomly
    /// hostile rooms (HandleEnemy/AddEnemy).
    /// </summary>
    public bool isTrade;
    /// <summary>
    /// Only set for trade stations, by GenerateTraderStationFeature; the constructor leaves it
    /// null, which ApplyFeatureToStation tolerates.
    /// </summary>
    public List<StationFeature> features;

    public SchematicStandard()
    {
        name = "default";
        this.mustRooms = new List<RoomPrefab>();
        this.possibleRooms = new List<RoomPrefab>();
        this.possibleEnemies = new List<EnemyPartyPrefab>();
        currentRooms = new List<Room>();
        isGenerateLoot = true;
    }
    /// <summary>
    /// Mutates mustRooms and appends to currentRooms, so a second call on the same schematic starts
    /// from whatever the first call left.
    /// </summary>
    public Station Generate()
    {
        // The dock is the station's entry room and is not put in currentRooms, so it gets no loot.
        Room currentRoom = new Room(this.name + "'s Dock", Room.Type.Ship);
        Room startRoom = currentRoom;

        // A checkpoint always sits between the dock and the first hallway and always gets an enemy
        // party, even on trade stations, because AddEnemy here does not check isTrade.
        if (mustRooms.Contains(RoomPrefab.checkpoint))
        {
            Room securityCheckpointRoom = RoomFactory.CreateSecurityCheckpoint(Room.Type.NPC);
            currentRoom.FullyConnectToRoom(securityCheckpointRoom);
            securityCheckpointRoom.AddWall(false);
            currentRoom = securityCheckpointRoom;
            this.currentRooms.Add(securityCheckpointRoom);
            AddEnemy(currentRoom);

            // Only one checkpoint entry is removed; any further checkpoint entries can still be
            // placed later as hallway neighbours.
            mustRooms.Remove(RoomPrefab.checkpoint);
        }

        Room hallwayRoom = CreateHallway(Room.Type.None);
        currentRoom.FullyConnectToRoom(hallwayRoom);
        currentRoom = hallwayRoom;
        currentRooms.Add(hallwayRoom);
        hallwayRoom.AddWall(false);

        // Hard cap on loop passes; the loop also ends when mustRooms is empty or when no hallway
        // neighbour is left in it.
        int currentIteration = 200;
        // Counts rooms attached to the current hallway; two are allowed per hallway before a new
        // one is chained on.
        int lastHallwayCount = 0;

        while (currentIteration > 0 && mustRooms.Count != 0)
        {
            currentIteration--;

            // Only prefabs that can attach directly to a hallway are drawn here; deeper prefabs
            // such as kitchen or medbay are placed only through recursion from their parent room.
            RoomPrefab candidateRoom = PickPrefabFromPossible(RoomPrefab.hallway);
            // Entries with no hallway-neighbour path, e.g. a kitchen when no cafeteria is
            // required, stay in mustRooms when this break happens.
            if (candidateRoom == RoomPrefab.None)
            {
                break;
            }

            // Removed before creation so the recursive neighbour search can't pick this same entry
            // again.
            mustRooms.Remove(candidateRoom);
            CreateRoomFromPrefab(currentRoom, candidateRoom);
            lastHallwayCount++;

            // Example: once crew_quarter and cafeteria hang off the hallway, the count reaches 2,
            // a new hallway is chained to the old one, and the next rooms attach to the new one.
            if (lastHallwayCount >= 2)
            {
                currentRoom.AddWall(false);
                var newRoom = RoomFactory.CreateHallway(Room.Type.None);
                currentRoom.FullyConnectToRoom(newRoom);
                currentRooms.Add(newRoom);
                currentRoom = newRoom;
                newRoom.AddWall(false);
                lastHallwayCount = 0;
            }
        }

        // Loot is spawned only after every room exists, over currentRooms.
        if (isGenerateLoot)
        {
            SpawnLootInCurrentRooms();
        }

        Station generatedStation = new Station(startRoom);
        generatedStation.stationName = name;
        // Features must be on the station before HarmonizedTraderPrice, which reads
        // station.feature and the traders that AddTrade placed.
        ApplyFeatureToStation(generatedStation);
        
        generatedStation.HarmonizedTraderPrice();
        
        return generatedStation;
    }

    public void SpawnLootInCurrentRooms()
    {
        foreach (var room in currentRooms)
        {
            room.SpawnAttachedLoot();
        }
    }

    /// <summary>
    /// Used for hostile stations: each room independently becomes NPC-typed, and later gets an
    /// enemy party, when the roll is 6 or more; otherwise it is None.
    /// </summary>
    public Room.Type HandleEnemy()
    {
        bool isSpawnEnemy = false;
        Room.Type roomType = Room.Type.None;
        if (RNG.GetRandomInt(0, 9) >= 6)
        {
            isSpawnEnemy = true;
        }

        if (isSpawnEnemy)
        {
            roomType = Room.Type.NPC;
        }

        return roomType;
    }

    /// <summary>
    /// On trade stations, a room is typed NPC only for the marketplace and trader prefabs listed
    /// here; every other prefab gets None. Trade rooms never receive enemies, since
    /// CreateRoomFromPrefab calls only AddTrade when isTrade is set.
    /// </summary>
    public Room.Type HandleTraders(RoomPrefab newRoomPrefab)
    {
        Room.Type roomType = Room.Type.None;
        if (newRoomPrefab == RoomPrefab.marketplace_clinic)
        {
            roomType = Room.Type.NPC;
        }

        if (newRoomPrefab == RoomPrefab.marketplace_trader)
        {
            roomType = Room.Type.NPC;
        }

        if (newRoomPrefab == RoomPrefab.marketplace)
        {
            roomType = Room.Type.NPC;
        }
        
        if (newRoomPrefab == RoomPrefab.marketplace_military_surplus)
        {
            roomType = Room.Type.NPC;
        }
        
        if (newRoomPrefab == RoomPrefab.trader_foundry)
        {
            roomType = Room.Type.NPC;
        }
        
        if (newRoomPrefab == RoomPrefab.trader_energy_farm)
        {
            roomType = Room.Type.NPC;
        }
        
        if (newRoomPrefab == RoomPrefab.trader_nutrifruit_farm)
        {
            roomType = Room.Type.NPC;
        }

        return roomType;
    }


    /// <summary>
    /// Picks a party prefab uniformly. Random.Range with ints excludes the upper bound, so the
    /// index is valid for any non-empty list. The dictionary holds a builder per prefab, which is
    /// invoked to make a fresh party; every prefab in the pool needs an entry.
    /// </summary>
    public void AddEnemy(Room generatedRoom)
    {
        int indexPick = Random.Range(0, possibleEnemies.Count);
        var currentPiratePrefab = possibleEnemies[indexPick];
        var raiders =
            EnemyFactory.Instance.EnemyPartyDictionary[currentPiratePrefab]();
        generatedRoom.AddRaidersToRoom(raiders);
    }
    
    /// <summary>
    /// Adds the NPCs that match the prefab: one for the clinic, the military surplus and each
    /// trader building, and two, a trader and a fence, for the marketplace; any other prefab gets
    /// none.
    /// </summary>
    public void AddTrade(Room generatedRoom, RoomPrefab currentRoomPrefab)
    {
        if (currentRoomPrefab == RoomPrefab.marketplace_clinic)
        {
            GameCharacterItem doctor = TraderFactory.CreateDoctor();
            generatedRoom.AddNPC(doctor);
        }

        if (currentRoomPrefab == RoomPrefab.marketplace)
        {
            GameCharacterItem trader = TraderFactory.CreateTrader();
            generatedRoom.AddNPC(trader);

            GameCharacterItem fenceTrader = TraderFactory.CreateFenceTrader();
            generatedRoom.AddNPC(fenceTrader);
        }        
        
        if (currentRoomPrefab == RoomPrefab.marketplace_military_surplus)
        {
            GameCharacterItem vendor = TraderFactory.CreateArmyVendor();
            generatedRoom.AddNPC(vendor);
        }
        
        if (currentRoomPrefab == RoomPrefab.trader_foundry)
        {
            GameCharacterItem foundryTrader = TraderFactory.CreateFoundryTrader();
            generatedRoom.AddNPC(foundryTrader);
        }
        
        if (currentRoomPrefab == RoomPrefab.trader_energy_farm)
        {
            GameCharacterItem energyFarmTrader = TraderFactory.CreateEnergyFarmTrader();
            generatedRoom.AddNPC(energyFarmTrader);
        }
        
        if (currentRoomPrefab == RoomPrefab.trader_nutrifruit_farm)
        {
            GameCharacterItem nutrifruitFarmTrader = TraderFactory.CreateNutrifruitFarmTrader();
            generatedRoom.AddNPC(nutrifruitFarmTrader);
        }
    }
    
    /// <summary>
    /// Tries to attach one child room whose prefab is allowed next to currentRoomPrefab; returns
    /// false when none of those neighbour prefabs is left in mustRooms. Each success removes one
    /// entry, so the mutual recursion with CreateRoomFromPrefab is bounded by the list's length.
    /// </summary>
    public bool GenerateNeighbourRoom(Room lastRoom, RoomPrefab currentRoomPrefab)
    {
        RoomPrefab newRoomPrefab = PickPrefabFromPossible(currentRoomPrefab);
        if (newRoomPrefab == RoomPrefab.None)
        {
            return false;
        }

        mustRooms.Remove(newRoomPrefab);
        CreateRoomFromPrefab(lastRoom, newRoomPrefab);

        return true;
    }
    
    /// <summary>
    /// Builds one room, fills it with traders or possibly enemies, links it to lastRoom, then tries
    /// to grow up to two child rooms from it.
    /// </summary>
    public Room CreateRoomFromPrefab(Room lastRoom, RoomPrefab newRoomPrefab)
    {
        // Every prefab that gets placed needs a creation method registered here.
        var roomCreationMethod = RoomFactory.Instance.RoomDictionary[newRoomPrefab];
        Room.Type roomType = Room.Type.None;
        if (isTrade)
        {
            roomType = HandleTraders(newRoomPrefab);
        }
        else
        {
            roomType = HandleEnemy();   
        }
        
        var generatedRoom = roomCreationMethod(roomType);

        // On trade stations AddTrade runs for every room and adds NPCs only for the prefabs it
        // knows.
        if (isTrade)
        {
            AddTrade(generatedRoom, newRoomPrefab);
        } else 
        if (roomType == Room.Type.NPC)
        {
            AddEnemy(generatedRoom);
        }

        lastRoom.FullyConnectToRoom(generatedRoom);
        currentRooms.Add(generatedRoom);
        generatedRoom.AddWall(false);

        // Example: placing medbay_reception tries medbay twice. The first call takes a medbay from
        // mustRooms and recurses into it for operation_theater or medical_storage. The second call
        // succeeds only if another medbay entry remains.
        bool generateRoomNeighbourA = GenerateNeighbourRoom(generatedRoom, newRoomPrefab);
        bool generateRoomNeighbourB = GenerateNeighbourRoom(generatedRoom, newRoomPrefab);
        // The second AddWall happens only when both children were placed.
        if ((generateRoomNeighbourA && generateRoomNeighbourB) == true)
        {
            generatedRoom.AddWall(false);
        }

        return generatedRoom;
    }
    
    /// <summary>
    /// Static adjacency table of which prefabs may hang off which. A prefab with no branch here,
    /// such as kitchen or armory, gets an empty list and so never has children.
    /// </summary>
    public static List<RoomPrefab> GetPrefabNeighbour(RoomPrefab prefab)
    {
        var neighbours = new List<RoomPrefab>();
        // Hallway neighbours are the only prefabs Generate places directly.
        if (prefab == RoomPrefab.hallway)
        {
            neighbours.Add(RoomPrefab.hydroponics);
            neighbours.Add(RoomPrefab.crew_quarter);
            neighbours.Add(RoomPrefab.barack);
            neighbours.Add(RoomPrefab.cafeteria);
            neighbours.Add(RoomPrefab.infirmary);
            neighbours.Add(RoomPrefab.medbay_reception);
            neighbours.Add(RoomPrefab.security);
            neighbours.Add(RoomPrefab.checkpoint);
            neighbours.Add(RoomPrefab.power_bay);
            neighbours.Add(RoomPrefab.engineering_bay);
            neighbours.Add(RoomPrefab.hotel_reception);
            neighbours.Add(RoomPrefab.marketplace);
            neighbours.Add(RoomPrefab.trader_foundry);
            neighbours.Add(RoomPrefab.trader_energy_farm);
            neighbours.Add(RoomPrefab.trader_nutrifruit_farm);
            neighbours.Add(RoomPrefab.research_lobby);
        }
        else if (prefab == RoomPrefab.hydroponics)
        {
            // Self-listed prefabs such as hydroponics, crew_quarter, infirmary and barack can
            // chain into runs of the same room while entries remain.
            neighbours.Add(RoomPrefab.hydroponics);
            neighbours.Add(RoomPrefab.hydroponics_storage);
        }
        else if (prefab == RoomPrefab.crew_quarter)
        {
            neighbours.Add(RoomPrefab.crew_quarter);
        }
        else if (prefab == RoomPrefab.checkpoint)
        {
            neighbours.Add(RoomPrefab.bridge);
        }
        else if (prefab == RoomPrefab.cafeteria)
        {
            neighbours.Add(RoomPrefab.kitchen);
        }
        else if (prefab == RoomPrefab.security)
        {
            neighbours.Add(RoomPrefab.armory);
        }
        else if (prefab == RoomPrefab.infirmary)
        {
            neighbours.Add(RoomPrefab.infirmary);
        }
        else if (prefab == RoomPrefab.medbay_reception)
        {
            neighbours.Add(RoomPrefab.medbay);
        }
        else if (prefab == RoomPrefab.medbay)
        {
            neighbours.Add(RoomPrefab.operation_theater);
            neighbours.Add(RoomPrefab.medical_storage);
        }
        else if (prefab == RoomPrefab.hotel_reception)
        {
            neighbours.Add(RoomPrefab.hotel_room);
        }
        else if (prefab == RoomPrefab.barack)
        {
            neighbours.Add(RoomPrefab.barack);
        }else if (prefab == RoomPrefab.marketplace)
        {
            neighbours.Add(RoomPrefab.marketplace_trader);
            neighbours.Add(RoomPrefab.marketplace_clinic);
            neighbours.Add(RoomPrefab.marketplace_military_surplus);
        }else if (prefab == RoomPrefab.research_lobby)
        {
            neighbours.Add(RoomPrefab.research_lab);
            neighbours.Add(RoomPrefab.research_lab_defense);
            neighbours.Add(RoomPrefab.research_lab_medical);
        }

        return neighbours;
    }

    /// <summary>
    /// Candidates are walked in mustRooms order, so duplicates weight the pick: with three
    /// crew_quarter entries and one cafeteria left, a hallway picks crew_quarter three times in
    /// four. Returns None for an empty neighbour list or when no neighbour is still required.
    /// </summary>
    public RoomPrefab PickPrefabFromPossible(RoomPrefab prefab)
    {
        var candidateList = GetPrefabNeighbour(prefab);
        if (candidateList.Count == 0)
        {
            return RoomPrefab.None;
        }

        var validList = new List<RoomPrefab>();
        foreach (var elementInMust in mustRooms)
        {
            if (candidateList.Contains(elementInMust))
            {
                validList.Add(elementInMust);
            }
        }

        if (validList.Count == 0)
        {
            return RoomPrefab.None;
        }

        int index = Random.Range(0, validList.Count);

        return validList[index];
    }

    /// <summary>
    /// Hostile stations get the basic rooms plus the rooms of their station type and never trade;
    /// any other station is built as a trade station, with its features picked first.
    /// </summary>
    public static SchematicStandard SchematicStandardPrepare(Schematic.StationSize size, string name, OverworldStation.StationType type, bool isHostile)
    {
        var generatedSchematic = new SchematicStandard();

        generatedSchematic.name = name;

        if (isHostile)
        {
            // A type with no branch below keeps only the basic rooms.
            Schematic.AddBasicRooms(generatedSchematic.mustRooms, size);
            if (type == OverworldStation.StationType.Waystation)
            {
                Schematic.AddRoomWaystation(generatedSchematic.mustRooms, size);
            }
            else if (type == OverworldStation.StationType.Hospital)
            {
                Schematic.AddRoomHospitalStation(generatedSchematic.mustRooms, size);
            }
            else if (type == OverworldStation.StationType.Hydroponics)
            {
                Schematic.AddRoomHydroponicStation(generatedSchematic.mustRooms, size);
            }
            else if (type == OverworldStation.StationType.Military)
            {
                Schematic.AddRoomMilitaryStation(generatedSchematic.mustRooms, size);
            }else if (type == OverworldStation.StationType.Research)
            {
                Schematic.AddRoomResearchStation(generatedSchematic.mustRooms, size);
            }
            
            generatedSchematic.isTrade = false;
        }
        else
        {
            // Features are set on the schematic before it is passed to AddRoomTradeStation.
            generatedSchematic.GenerateTraderStationFeature();
            Schematic.AddRoomTradeStation(generatedSchematic.mustRooms, size, generatedSchematic);
            generatedSchematic.isTrade = true; 
        }
        
        // Filled for both kinds, since Generate puts an enemy party in a checkpoint even on trade
        // stations.
        EnemyFactory.PopulatePirate(generatedSchematic.possibleEnemies);
        
        return generatedSchematic;
    }

    /// <summary>
    /// Always yields exactly two features: a special one (Blockade or Free Port) if its roll hits,
    /// otherwise a weighted random pool feature, then one more compatible with the first. Example:
    /// Blockade lists the non-building wildcard, so the second pick can only be Energy Farm,
    /// Nutrifruit Farm or Foundry.
    /// </summary>
    public void GenerateTraderStationFeature()
    {
        this.features = new List<StationFeature>();
        int featureCount = 2;
        StationFeature specialFeature = StationFeature.PickSpecialFeature();
        
        if (specialFeature != null)
        {
            this.features.Add(specialFeature);
        } else
        {
            this.features.Add(StationFeature.PickRandomFeature());
        }

        for (int i = 0; i < featureCount - 1; i++)
        {
            this.features.Add(StationFeature.PickCompatibleFeature(this.features));
        }
    }

    /// <summary>
    /// Copies the feature references onto the station; nothing is added for hostile schematics.
    /// </summary>
    public void ApplyFeatureToStation(Station station)
    {
        if (this.features != null && this.features.Count > 0)
        {
            foreach (var feature in this.features)
            {
                station.feature.Add(feature);   
            }
        }
    }
}
