/*
 * Generates a station as a single chain of rooms: a ship entrance, a guarded checkpoint, a random
 * run of rooms drawn from possibleRooms, and a bridge with a boss party. Presets such as
 * SchematicCorridorWaystation fill the room and enemy pools.
 */
using System;
using System.Collections.Generic;

public class SchematicCorridor : Schematic
{
    public string name;
    public List<RoomFactory.RoomPrefab> possibleRooms;
    public List<RoomFactory.RoomPrefab> mustRooms;
    public List<EnemyFactory.EnemyPartyPrefab> possibleEnemies;
    /// <summary>
    /// Bounds for the room count; Generate treats maxRoom as exclusive.
    /// </summary>
    private int maxRoom;
    private int minRoom;
    private int maxEnemies;
    private int minEnemies;


    public SchematicCorridor()
    {
        name = "default";
        // possibility of rooms that spawn
        possibleRooms = new List<RoomFactory.RoomPrefab>();
        // rooms to get attacked on
        possibleEnemies = new List<EnemyFactory.EnemyPartyPrefab>();
    }

    public Station Generate()
    {
        Room entrance = new Room(name + " Entrance", Room.Type.Ship);
        // Integer Random.Range excludes its upper bound, so minRoom 3 and maxRoom 6 give 3, 4 or 5
        // rooms.
        int roomAmount = UnityEngine.Random.Range(minRoom, maxRoom);
        Room entranceCheckpoint = RoomFactory.CreateSecurityCheckpoint(Room.Type.NPC);
        entrance.FullyConnectToRoom(entranceCheckpoint);

        entranceCheckpoint.AddRaidersToRoom(EnemyFactory.CreatePremadeRaiderParty());

        Room roomLast = entranceCheckpoint;
        List<Room> rooms = new List<Room>();

        for (int i = 0; i < roomAmount; i++)
        {
            // possibleRooms must be non-empty whenever at least one room is generated.
            int roomIndex = UnityEngine.Random.Range(0, possibleRooms.Count);
            RoomFactory.RoomPrefab prefab = possibleRooms[roomIndex];
            var value = RoomFactory.Instance.RoomDictionary[prefab];
            bool containsEnemy = false;
            Room.Type roomType = Room.Type.None;
            // Of the values 0 to 3, only 3 passes, which gives each room a one-in-four chance of
            // holding an enemy party.
            if (UnityEngine.Random.Range(0, 4) >= 3)
            {
                containsEnemy = true;
            }

            if (containsEnemy)
            {
                roomType = Room.Type.NPC;
            }

            var room = value.Invoke(roomType);
            // Each new room is linked only to the previous one, so the layout stays a straight
            // line.
            roomLast.FullyConnectToRoom(room);
            rooms.Add(room);
            

            if (containsEnemy)
            {
                int enemyType = UnityEngine.Random.Range(0, possibleEnemies.Count);
                EnemyFactory.EnemyPartyPrefab prefab_enemy = possibleEnemies[enemyType];
                var enemies = EnemyFactory.Instance.EnemyPartyDictionary[prefab_enemy].Invoke();
                room.AddRaidersToRoom(enemies);
            }

            roomLast = room;
        }

        var bridge = RoomFactory.CreateBridge(Room.Type.NPC);
        // If no random rooms were generated, the bridge links straight to the checkpoint.
        bridge.FullyConnectToRoom(roomLast);
        bridge.AddRaidersToRoom(EnemyFactory.CreatePremadeRaiderBoss());

        // Attached loot is spawned only after every door is placed, so doors get their floor slots
        // first.
        foreach (var room in rooms)
        {
            room.SpawnAttachedLoot();
        }
        
        entranceCheckpoint.SpawnAttachedLoot();
        bridge.SpawnAttachedLoot();
        
        return new Station(entrance);
    }

    public static SchematicCorridor SchematicCorridorWaystation()
    {
        // Produces 3 to 5 random rooms from five kinds, with enemies drawn from four party
        // presets.
        SchematicCorridor schematic = new SchematicCorridor()
        {
            name = "Waystation",
            // these are a list of rooms that can randomly appear
            possibleRooms =
            {
                RoomFactory.RoomPrefab.cafeteria, RoomFactory.RoomPrefab.crew_quarter, RoomFactory.RoomPrefab.hydroponics, RoomFactory.RoomPrefab.infirmary,
                RoomFactory.RoomPrefab.kitchen
            },
            maxRoom = 6,
            minRoom = 3,
            possibleEnemies =
            {
                EnemyFactory.EnemyPartyPrefab.standard, EnemyFactory.EnemyPartyPrefab.sadist,
                EnemyFactory.EnemyPartyPrefab.easy, EnemyFactory.EnemyPartyPrefab.junker
            },
            maxEnemies = 3,
            minEnemies = 3
        };

        return schematic;
    }
}
