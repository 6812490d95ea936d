/*
 * Models one explorable room of a station. It holds a floor grid for loot, walls and door items, a
 * map from door items to the rooms they lead to, and a queue of dialogues; NPC rooms also hold a
 * party inventory of characters. FullyConnectToRoom links two rooms by having each build a themed
 * door that is placed in the other room's floor, and activating a door fades the screen and then
 * enters its room. GetNextDialogue and IsNPCDialogue share the completed list, and DoShowLoot
 * hides loot while dialogue remains or enemies are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ThreadState = System.Threading.ThreadState;

public class Room
{
    /// <summary>
    /// Shared by every Room; each constructor copies it into roomId and then increments it, so ids
    /// start at 1 and rise in creation order.
    /// </summary>
    public static int roomIdCounter = 1;
    public int roomId;
    public enum Type
    {
        None,
        Ship,
        NPC
    }

    public const string DOOR_TAG = "DOOR_TAG";
    /// <summary>
    /// Tag on connection items whose integer holds the roomId of the room the door leads to.
    /// </summary>
    public const string ROOM_ID_INT = "ROOM_ID_INT";

    public string displayName { get; set; }

    public enum Theme
    {
        Default,
        Service,
        Security,
        Military,
        Command,
        Engineering,
        Medical,
        Manufacturing,
        Research
    }

    public GameGridInventory floorInventory { get; private set; }
    /// <summary>
    /// Keyed by the linked clone made in AddConnection, not by the item the caller passed in.
    /// </summary>
    public Dictionary<GameItem, Room> connections { get; private set; }
    public List<Dialogue> dialogues { get; }
    /// <summary>
    /// Dialogues already handed out; both GetNextDialogue and IsNPCDialogue skip these until
    /// ResetCompletedDialogue clears the list.
    /// </summary>
    private List<Dialogue> dialoguesCompleted;

    public Type type;
    public GameItem ship;
    public GameCharacterRaidInventory npcParty;
    
    public int visits = 0;
    public int turns = 0;


    public Room(string displayName, Type type = Type.None)
    {
        this.type = type;
        this.displayName = displayName;
        floorInventory = new GameGridInventory(24, UISettings.current.floorLootGridHeight);
        connections = new Dictionary<GameItem, Room>();
        dialogues = new List<Dialogue>();
        dialoguesCompleted = new List<Dialogue>();
        theme = Theme.Default;

        roomId = roomIdCounter;
        roomIdCounter++;
        
        // Only NPC rooms get a party, so AddNPC on any other room returns false. The add filter
        // keeps items tagged "player" out of the NPC party.
        if (type == Type.NPC)
        {
            npcParty = new GameCharacterRaidInventory(true);
            npcParty.mayInventoryAddItemFunc = delegate(GameItem item, GameInventory _) { return !item.IsTag("player"); };
        }
    }

    public Dialogue GetNextDialogue()
    {
        // Takes the first dialogue in list order that is neither disabled nor completed and marks
        // it completed, so repeated calls walk through the list once.
        var dia = dialogues.Where(d => !d.IsDisabled() && !dialoguesCompleted.Contains(d)).FirstOrDefault();
        dialoguesCompleted.Add(dia);
        return dia;
    }

    public void ResetCompletedDialogue()
    {
        dialoguesCompleted.Clear();
    }

    /// <summary>
    /// Loot is hidden while an unfinished dialogue remains or the party holds an enemy; otherwise
    /// it is shown for every room type.
    /// </summary>
    public bool DoShowLoot()
    {
        if (IsNPCDialogue()) return false;
        if (IsNPCHostile()) return false;
        if ((type == Type.None || type == Type.Ship)) return true;
        return true;
    }

    public bool IsNPCHostile()
    {
        if (type == Type.NPC)
        {
            // A missing or empty party is never hostile; at least one character item tagged
            // "enemy" is needed.
            if (npcParty?.childItems?.Count() > 0)
            {
                return npcParty?.childItems?.Where(item => item is GameCharacterItem character && character.IsTag("enemy"))
                    .Any() ?? false;
            }
        }

        return false;
    }

    public bool IsNPCDialogue()
    {
        var unCompleted = dialogues.Where(d => !d.IsDisabled() && !dialoguesCompleted.Contains(d)).ToList();
        return unCompleted.Any();
    }

    public bool AddNPC(GameCharacterItem npc)
    {
        var marker = npcParty?.TryFindOneValidInventorySlot(npc);
        // A null marker, from no party or no free slot, gives 0, so the method returns false.
        int diff = marker?.TryAcceptOnce() ?? 0;

        return diff > 0;
    }

    public bool AddConnection(GameItem item, Room room)
    {
        // The linked clone is what gets stored and placed, not the caller's item.
        item = item.CloneLinked();
        var marker = floorInventory.TryFindOneValidInventorySlot(item);
        // Returns false with no side effects when the floor has no free slot or the clone is
        // already a key.
        if (marker != null && !connections.ContainsKey(item))
        {
            marker.TryAcceptOnce();
            connections.TryAdd(item, room);
            item.ModifyTag(ROOM_ID_INT, (state) =>
            {
                state.Enable().SetInt(room.roomId);
            });
            // Door items cannot be removed from the floor and can be activated only while the
            // player party has at least one member.
            item.mayInventoryRemoveItemFunc = delegate(GameItem _, GameInventory _) { return false; };
            item.mayActivateSlotItemFunc = ((_, _, _) => GameMaster.current.raidManager.playerParty.childItems.Any());
            item.activateDefault = true;
            item.onActivateSlotItemFunc = ((_, _, _) =>
            {
                OverlayHandler.current.FadeBlock(0.2f, 0.6f, delegate
                {
                    GameMaster.current.raidManager.EnterRoom(room);
                });
            });
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool AddWall(bool normalWallOnly = false)
    {
        GameItem wall = null;
        if (normalWallOnly)
        {
            wall = DirectoryMaster.Item("wall");
        }
        else
        {
            wall = CreateRandomWall();
        }
        
        var marker = floorInventory.TryFindOneValidInventorySlot(wall);
        if (marker != null && !connections.ContainsKey(wall))
        {
            marker.TryAcceptOnce();
            return true;
        }
        else
        {
            return false;
        }
    }

    public static GameItem CreateRandomWall()
    {
        GameItem wall;
        // Values 0 through 5 pick the moldy wall; any higher value gives a plain wall.
        int r = RNG.GetRandomInt(0, 100);
        if (r <= 5)
        {
            wall = DirectoryMaster.Item("wall_mold");
        }
        else
        {
            wall = DirectoryMaster.Item("wall");
        }

        return wall;
    }

    public void AddLoot(List<GameItem> items)
    {
        foreach (var item in items)
        {
            // A positive result means part of the item did not fit; that part is only logged and
            // then dropped.
            int diff = GraphUtils.TryAcceptAll(floorInventory, item);
            if (diff > 0)
            {
                Debug.Log(("Not all loot could be inserted in room", item.GetDisplayName(), displayName));
            }
        }
    }

    private List<GameItem> lootToBeSpawn;

    /// <summary>
    /// Stores the list for SpawnAttachedLoot, so loot can be placed after the doors have taken
    /// their floor slots.
    /// </summary>
    public void AttachLootToBeSpawn(List<GameItem> items)
    {
        this.lootToBeSpawn = items;
    }

    public void SpawnAttachedLoot()
    {
        if (lootToBeSpawn != null)
        {
            AddLoot(lootToBeSpawn);
        }
    }

    /// <summary>
    /// Builds the door that leads into this room, colored by this room's theme and named after it;
    /// the door is placed in some other room's floor.
    /// </summary>
    public GameItem GenerateDoorToCurrent()
    {
        string door;
        switch (theme)
        {
            case Theme.Default:
                door = "simple_door_item_violet";
                break;
            case Theme.Command:
                door = "simple_door_item_dark_blue";
                break;
            case Theme.Engineering:
                door = "simple_door_item_orange";
                break;
            case Theme.Medical:
                door = "simple_door_item_light_green";
                break;
            case Theme.Military:
                door = "simple_door_item_black";
                break;
            case Theme.Security:
                door = "simple_door_item_red";
                break;
            case Theme.Service:
                door = "simple_door_item_green";
                break;
            case Theme.Manufacturing:
                door = "simple_door_item_light_red";
                break;
            case Theme.Research:
                door = "simple_door_item_white";
                break;
            default:
                door = "simple_door_item_violet";
                break;
        }
        
        GameItem door_item = GameItem.Create("Items/connections", door);
        
        door_item.canActivateSlotItemFunc = ((g, inv, marker) => true);
        door_item.name = "Door to " + displayName;
        door_item.identifier = "door";
        AudioHelper.InitDoor(door_item);
        door_item.EnableTag(DOOR_TAG);
        GeneralHelper.SetItemOwned(door_item);
        return door_item;
    }

    public Theme theme;  

    /// <summary>
    /// Each room's door goes into the other room, giving a two-way link; the two AddConnection
    /// results are ignored and can differ.
    /// </summary>
    public void FullyConnectToRoom(Room targetRoom)
    {
        GameItem thisDoor = this.GenerateDoorToCurrent();
        GameItem otherDoor = targetRoom.GenerateDoorToCurrent();
        AddConnection(otherDoor, targetRoom);
        targetRoom.AddConnection(thisDoor, this);
    }

    /// <summary>
    /// Returns the same list it was given, whether or not each character found a slot.
    /// </summary>
    public List<GameCharacterItem> AddRaidersToRoom(List<GameCharacterItem> list)
    {
        foreach (var c in list)
        {
            AddNPC(c);
        }

        return list;
    }
}
