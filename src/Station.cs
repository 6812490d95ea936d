/*
 * Holds a generated station as a graph of rooms reached from its start room, together with its
 * features, and answers questions about both. GetAllRooms walks the graph, and FindAllTrader uses
 * it to reach every merchant NPC. HarmonizedTraderPrice then appends each feature's tag and value
 * pairs to those merchants. The remaining methods read the feature list to describe the station,
 * pick the arrival event and test for features or crises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Station
{
    /// <summary>
    /// Root of the room graph; every other room is reached through connections from here.
    /// </summary>
    public Room startRoom;
    public string stationName;
    /// <summary>
    /// Filled by the schematic after construction; empty by default.
    /// </summary>
    public List<StationFeature> feature;

    public Station(Room startRoom)
    {
        this.feature = new List<StationFeature>();
        
        this.startRoom = startRoom;
        stationName = "default name";
    }

    /// <summary>
    /// Depth-first walk over connections. A room is marked visited when it is pushed, so each room
    /// is pushed once even when several rooms link to it or the graph has cycles. The returned
    /// order comes from the HashSet, not from the walk.
    /// </summary>
    public List<Room> GetAllRooms()
    {
        var visitedRooms = new HashSet<Room>();
        var roomsToVisit = new Stack<Room>();
        roomsToVisit.Push(this.startRoom);
        // The start room is marked before the loop so links back to it are ignored.
        visitedRooms.Add(this.startRoom);

        while (roomsToVisit.Any())
        {
            var currentRoom = roomsToVisit.Pop();
            foreach (var connectedRoom in currentRoom.connections.Values.ToList())
            {
                if (!visitedRooms.Contains(connectedRoom))
                {
                    roomsToVisit.Push(connectedRoom);
                    visitedRooms.Add(connectedRoom);
                }
            }
        }

        return visitedRooms.ToList();
    }

    /// <summary>
    /// For each feature and each merchant, reads the merchant's stored tag and value lists, clears
    /// them, appends the feature's parallel lists and stores the result, so the entries from every
    /// feature accumulate. Example: Foundry then Fuel Shortage leaves the four foundry tags with
    /// 25, 25, -25, -25, followed by EXOTIC_FUEL_TAG with 33. Calling this again appends the same
    /// entries again.
    /// </summary>
    public void HarmonizedTraderPrice()
    {      
        var allTraders = FindAllTrader();
        
        foreach (var featureElement in this.feature)
        {
            foreach (var trader in allTraders)
            {
                var discountConfigTraderTuple =
                    MetaHelper.RetrieveListInTagSystemStringInt("DISCOUNT_TAG_LIST", trader);
                List<string> itemTagList = discountConfigTraderTuple.Item1;
                List<int> discountList = discountConfigTraderTuple.Item2;
                
                // The stored entries are cleared first; the local lists already hold them and are
                // written back, merged, below.
                MetaHelper.WipeListInTagSystemStringInt("DISCOUNT_TAG_LIST", trader);
                
                itemTagList.AddRange(featureElement.discountedItemTagList);
                discountList.AddRange(featureElement.discountedItemDiscountList);
                
                MetaHelper.StoreListInTagSystemStringInt(itemTagList, discountList, "DISCOUNT_TAG_LIST", trader);
            }
        }
    }

    /// <summary>
    /// Gathers characters from every room's NPC party, skipping rooms with no party or no character
    /// list, and keeps only merchants.
    /// </summary>
    public List<GameCharacterItem> FindAllTrader()
    {
        var npcList = new List<GameCharacterItem>();
        var stationRoomList = GetAllRooms();

        foreach (var room in stationRoomList)
        {
            if (room.npcParty != null)
            {
                if (room.npcParty.GetCharacterItems() != null)
                {
                    npcList.AddRange(room.npcParty.GetCharacterItems());
                }
            }
        }

        return npcList.Where(element => element.IsMerchant()).ToList();
    }

    /// <summary>
    /// The header appears only when there is at least one feature. Building feature names follow
    /// "This Station have a " separated by commas, and non-building names follow their own intro
    /// line. In each list the last name ends with a full stop, and a final empty line is always
    /// appended.
    /// </summary>
    public RichTextBuilder CreateStationDescription()
    {
        var builder = new RichTextBuilder();

        var allBuildingFeature = GetAllBuildingFeature();
        var allNonBuildingFeature = GetAllNonBuildingFeature();

        if (allBuildingFeature.Count > 0 || allNonBuildingFeature.Count > 0)
        {
            builder.AddLine(
                "From the comms chatter, you were able to pickup the following information:",
                true, RenderHandler.ColorPalette.LightGreen);
        }

        if (allBuildingFeature.Count > 0)
        {
            builder.Add("   This Station have a ");
            foreach (var element in allBuildingFeature)
            {
                if (element == allBuildingFeature.Last())
                {
                    builder.AddLine(element.displayName + ". ",
                        true, RenderHandler.ColorPalette.LightTurquoise);
                }
                else
                {
                    builder.Add(element.displayName + ", ",
                        RenderHandler.ColorPalette.LightTurquoise);
                }
            }
        }

        if (allNonBuildingFeature.Count > 0)
        {
            builder.AddLine("   This Station is experiencing a ", true);
            foreach (var element in allNonBuildingFeature)
            {
                if (element == allNonBuildingFeature.Last())
                {
                    builder.AddLine(
                        element.displayName + ". ",
                        true, RenderHandler.ColorPalette.LightTurquoise);
                }
                else
                {
                    builder.Add(
                        element.displayName + ", ",
                        RenderHandler.ColorPalette.LightTurquoise);
                }
            }
        }

        builder.AddLine(null, true);

        return builder;
    }

    public List<StationFeature> GetAllBuildingFeature()
    {
        return this.feature.Where(element => element.spawnBuilding == true).ToList();
    }

    public List<StationFeature> GetAllNonBuildingFeature()
    {
        return this.feature.Where(element => element.spawnBuilding == false).ToList();
    }

    /// <summary>
    /// Blockade takes priority over Free Port; with neither, the event is INSPECTION.
    /// </summary>
    public string GetArrivalEvent()
    {
        var idList = this.feature.Select(e => e.identifier).ToList();
        if (idList.Contains(StationFeature.BLOCKADE))
        {
            return StationFeature.BLOCKADE;
        }

        if (idList.Contains(StationFeature.FREE_PORT))
        {
            return StationFeature.FREE_PORT;
        }

        return "INSPECTION";
    }

    public bool HaveFeature(string featureId)
    {
        var idList = this.feature.Select(e => e.identifier).ToList();
        if (idList.Contains(featureId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A crisis is any feature carrying IS_CRISIS_TAG, which InitCrisisFeature sets.
    /// </summary>
    public bool IsStationHaveCrisis()
    {
        foreach (var element in feature)
        {
            if (element.IsTag(StationFeature.IS_CRISIS_TAG))
            {
                return true;
            }
        }

        return false;
    }
}
