/*
 * Defines the contract for station generators and static helpers that append room prefabs to a
 * caller-owned list by station size and, for trade stations, by features. The sizes are ordered 1
 * to 3, so the >= checks carry rooms from smaller sizes up to larger ones, while the == checks add
 * extras for one size, some behind RNG.Roll chances. The military and waystation helpers remove
 * crew quarters, while the others only add, so they have to run after the helpers that add crew
 * quarters.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using UnityEngine;


public interface Schematic
{
    
    /// <summary>
    /// Builds a whole station from this schematic.
    /// </summary>
    public Station Generate();

    public enum StationSize
    {
        /// <summary>
        /// These numeric values give the ordering that the &gt;= comparisons below rely on.
        /// </summary>
        small = 1,
        medium = 2,
        large = 3,
    }

    /// <summary>
    /// Cumulative: small adds 2 prefabs, medium 7 and large 11, with crew_quarter appearing once,
    /// twice or three times.
    /// </summary>
    public static void AddBasicRooms(List<RoomFactory.RoomPrefab> rooms, StationSize stationSize)
    {
        if (stationSize >= StationSize.small)
        {
            rooms.Add(RoomFactory.RoomPrefab.crew_quarter);
            rooms.Add(RoomFactory.RoomPrefab.power_bay);
        }

        if (stationSize >= StationSize.medium)
        {
            rooms.Add(RoomFactory.RoomPrefab.crew_quarter);
            rooms.Add(RoomFactory.RoomPrefab.infirmary);
            rooms.Add(RoomFactory.RoomPrefab.checkpoint);
            rooms.Add(RoomFactory.RoomPrefab.cafeteria);
            rooms.Add(RoomFactory.RoomPrefab.kitchen);
        }

        if (stationSize >= StationSize.large)
        {
            rooms.Add(RoomFactory.RoomPrefab.crew_quarter);
            rooms.Add(RoomFactory.RoomPrefab.bridge);
            rooms.Add(RoomFactory.RoomPrefab.engineering_bay);
            rooms.Add(RoomFactory.RoomPrefab.security);
        }
    }

    /// <summary>
    /// Gives 1 hydroponics room at small plus a 50 percent chance of a second, 2 at medium, and 3
    /// at large plus a 50 percent chance of a fourth.
    /// </summary>
    public static void AddRoomHydroponicStation(List<RoomFactory.RoomPrefab> rooms, StationSize stationSize)
    {
        if (stationSize >= StationSize.small)
        {
            rooms.Add(RoomFactory.RoomPrefab.hydroponics);
        }

        if (stationSize >= StationSize.medium)
        {
            rooms.Add(RoomFactory.RoomPrefab.hydroponics);
        }

        if (stationSize >= StationSize.large)
        {
            rooms.Add(RoomFactory.RoomPrefab.hydroponics);
        }

        if (stationSize == StationSize.small && RNG.Roll(50))
        {
            rooms.Add(RoomFactory.RoomPrefab.hydroponics);
        }

        if (stationSize == StationSize.large && RNG.Roll(50))
        {
            rooms.Add(RoomFactory.RoomPrefab.hydroponics);
        }
    }

    /// <summary>
    /// Adds one barracks per size step. Small also always adds an infirmary and has a 25 percent
    /// chance of an armory, medium has a 50 percent chance of an armory, and large always adds one.
    /// </summary>
    public static void AddRoomMilitaryStation(List<RoomFactory.RoomPrefab> rooms, StationSize stationSize)
    {
        if (stationSize >= StationSize.small)
        {
            rooms.Add(RoomFactory.RoomPrefab.barack);
        }

        if (stationSize >= StationSize.medium)
        {
            rooms.Add(RoomFactory.RoomPrefab.barack);
        }

        if (stationSize >= StationSize.large)
        {
            rooms.Add(RoomFactory.RoomPrefab.barack);
        }

        if (stationSize == StationSize.small)
        {
            rooms.Add(RoomFactory.RoomPrefab.infirmary);
            if (RNG.Roll(25))
                rooms.Add(RoomFactory.RoomPrefab.armory);
        }

        if (stationSize == StationSize.medium && RNG.Roll(50))
        {
            rooms.Add(RoomFactory.RoomPrefab.armory);
        }

        if (stationSize == StationSize.large)
        {
            rooms.Add(RoomFactory.RoomPrefab.armory);
        }

        // Removes every crew_quarter already in the list, including those added by earlier calls
        // such as AddBasicRooms, so call order decides the result.
        while (rooms.Contains(RoomFactory.RoomPrefab.crew_quarter))
        {
            rooms.Remove(RoomFactory.RoomPrefab.crew_quarter);
        }
    }

    /// <summary>
    /// Small gives a lab and a lobby, and medium adds a second lab. Large instead adds one
    /// specialized lab, medical or defense at even odds.
    /// </summary>
    public static void AddRoomResearchStation(List<RoomFactory.RoomPrefab> rooms, StationSize stationSize)
    {
        if (stationSize >= StationSize.small)
        {
            rooms.Add(RoomFactory.RoomPrefab.research_lab);
            rooms.Add(RoomFactory.RoomPrefab.research_lobby);
        }

        if (stationSize == StationSize.medium)
        {
            rooms.Add(RoomFactory.RoomPrefab.research_lab);
        }

        if (stationSize == StationSize.large)
        {
            if (RNG.Roll(50))
            {
                rooms.Add(RoomFactory.RoomPrefab.research_lab_medical);
            }
            else
            {
                rooms.Add(RoomFactory.RoomPrefab.research_lab_defense);
            }
        }
    }

    public static void AddRoomWaystation(List<RoomFactory.RoomPrefab> rooms, StationSize stationSize)
    {
        if (stationSize >= StationSize.small)
        {
            rooms.Add(RoomFactory.RoomPrefab.hotel_reception);
            rooms.Add(RoomFactory.RoomPrefab.hotel_room);
        }

        if (stationSize >= StationSize.medium)
        {
            rooms.Add(RoomFactory.RoomPrefab.hotel_room);
            // List.Remove drops only the first crew_quarter; after AddBasicRooms at large size,
            // two remain.
            rooms.Remove(RoomFactory.RoomPrefab.crew_quarter);
        }
    }

    public static void AddRoomHospitalStation(List<RoomFactory.RoomPrefab> rooms, StationSize stationSize)
    {
        if (stationSize >= StationSize.small)
        {
            rooms.Add(RoomFactory.RoomPrefab.medbay);
            rooms.Add(RoomFactory.RoomPrefab.medbay_reception);
        }

        if (stationSize >= StationSize.medium)
        {
            rooms.Add(RoomFactory.RoomPrefab.medical_storage);
            rooms.Add(RoomFactory.RoomPrefab.operation_theater);
        }

        if (stationSize >= StationSize.large)
        {
            rooms.Add(RoomFactory.RoomPrefab.medbay);
        }
    }

    /// <summary>
    /// The three marketplace rooms are added at every size; any further rooms depend on the
    /// schematic's features.
    /// </summary>
    public static void AddRoomTradeStation(List<RoomFactory.RoomPrefab> rooms, StationSize stationSize,
        SchematicStandard schematic)
    {
        if (stationSize >= StationSize.small)
        {
            rooms.Add(RoomFactory.RoomPrefab.marketplace);
            rooms.Add(RoomFactory.RoomPrefab.marketplace_clinic);
            rooms.Add(RoomFactory.RoomPrefab.marketplace_military_surplus);
        }

        AddRoomFromFeature(rooms, stationSize, schematic);
    }

    /// <summary>
    /// Each feature whose identifier matches exactly adds one trader room. Unknown identifiers add
    /// nothing, repeated features add repeats, and stationSize does not change the result.
    /// </summary>
    public static void AddRoomFromFeature(List<RoomFactory.RoomPrefab> rooms, StationSize stationSize,
        SchematicStandard schematic)
    {
        foreach (var feature in schematic.features)
        {
            if (feature.identifier.Equals("ENERGY_FARM"))
            {
                rooms.Add(RoomFactory.RoomPrefab.trader_energy_farm);
            }

            if (feature.identifier.Equals("NUTRIFRUIT_FARM"))
            {
                rooms.Add(RoomFactory.RoomPrefab.trader_nutrifruit_farm);
            }

            if (feature.identifier.Equals("FOUNDRY"))
            {
                rooms.Add(RoomFactory.RoomPrefab.trader_foundry);
            }
        }
    }

    public static void AddRoomFramework(List<RoomFactory.RoomPrefab> rooms, StationSize stationSize)
    {
    }
}
