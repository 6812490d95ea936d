/*
 * Flattens a graph of items and inventories into a list of SaveItemNode records and rebuilds it.
 * Encoding walks the graph breadth-first, giving every GameItem a sequential uuid, then encodes
 * each item on its own. A child item is stored as its uuid plus the index of its parent inventory,
 * counted breadth-first inside the owning item. Decoding first recreates every item from the
 * directory by identifier, then repeats that inventory count on each restored item and puts the
 * children back. The static item/uuid maps are shared by both directions and reset at the start of
 * each.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[System.Serializable]
public class SaveState 
{
    public List<SaveItemNode> saveItems = null;
}
public class SaveManager
{

    /// <summary>
    /// Item to uuid. Step 2 of EncodeNodes builds the save list by enumerating this map.
    /// </summary>
    private static Dictionary<GameItem, long> itemHeap = null;
    /// <summary>
    /// Uuid to item, used while decoding to resolve child uuids.
    /// </summary>
    private static Dictionary<long, GameItem> itemDict = null;

    /// <summary>
    /// Reset to 0 by InitHeap, so uuids run 0..n-1 within one save or load.
    /// </summary>
    private static long currentUUID = 0;
    public static string saveJson = null;

    /// <summary>
    /// Reuses the dictionaries if they already exist. Either way both are emptied and the uuid
    /// counter restarts.
    /// </summary>
    private static void InitHeap()
    {
        currentUUID = 0;
        if (itemHeap == null)
        {
            itemHeap = new Dictionary<GameItem, long>();
        }
        else
        {
            itemHeap.Clear();
        }

        if (itemDict == null)
        {
            itemDict = new Dictionary<long, GameItem>();
        }
        else
        {
            itemDict.Clear();
        }
    }

    private static void AddHeap(GameItem item)
    {
        // This item was already added
        if (itemHeap.ContainsKey(item)) return;

        // This item was not added
        // Associate item with a unique ID
        itemHeap.Add(item, currentUUID); // This dictionary represents Item <---> ID
        itemDict.Add(currentUUID, item); // This dictionary represents ID   ---> Item
        
        currentUUID++;
    }

    /// <summary>
    /// Precondition: firstNode and every item below it are already in itemHeap, which Step 1 of
    /// EncodeNodes guarantees.
    /// </summary>
    private static SaveItemNode EncodeNode(GameItem firstNode)
    {
        // Create the base save node
        SaveItemNode saveItemNode = new SaveItemNode();
        saveItemNode.identifier = firstNode.identifier;
        saveItemNode.unitCount = firstNode.unitCount;
        saveItemNode.uuid = itemHeap[firstNode];
        saveItemNode.itemType = firstNode.GetType().FullName;
        saveItemNode.itemState = firstNode.state.Clone();
        saveItemNode.itemShape = new GridShapeBuilder(firstNode.shape);
        saveItemNode.itemModifiedShape = new GridShapeBuilder(firstNode.modifiedShape);
        saveItemNode.name = firstNode.name;
        saveItemNode.shortDescription = firstNode.shortDescription;
        saveItemNode.flavorText = firstNode.flavorText;
        saveItemNode.uniqueId = firstNode.uniqueId;
        saveItemNode.unitBaseValue = firstNode.unitBaseValue;
        saveItemNode.unitValue = firstNode.unitValue;
        saveItemNode.lateUnitValue = firstNode.lateUnitValue;
        saveItemNode.backupUnitValue = firstNode.backupUnitValue;
        saveItemNode.spriteAtlasPath = firstNode.spriteAtlasPath;
        saveItemNode.spritePath = firstNode.spritePath;
        saveItemNode.itemTypes = firstNode.itemTypes.ToList();
        // Features are appended to a shared list that Save replaces beforehand.
        foreach (ItemFeature itemFeature in firstNode.itemFeatures)
            PlayerStore.Instance.savedItemFeatureList.Add(itemFeature);

        // Inventory numbering is local to this item and starts at 0 for each encoded item.
        int inventoryNodeCounter = 0;
        Dictionary<GraphNodeStorage, int> invensToNode = new Dictionary<GraphNodeStorage, int>();
        Dictionary<int, GraphNodeStorage> nodeToInvens = new Dictionary<int, GraphNodeStorage>();

        // Save information about the child nodes
        Queue<GraphNodeStorage> bfsQueue = new Queue<GraphNodeStorage>();
        bfsQueue.Enqueue(firstNode);
        while (bfsQueue.Count > 0)
        {
            GraphNodeStorage node = bfsQueue.Dequeue();
            // The item itself gets no inventory number. Only its children are queued.
            if (node == firstNode)
            {
                foreach (GraphNodeStorage child in node.children)
                {
                    bfsQueue.Enqueue(child);
                }
                continue;
            }

            // Child item just store <Child Item UUID> - <Parent Inventory Node ID>
            if (node is GameItem childItem)
            {
                long childItemUUID = itemHeap[childItem];
                // The parent inventory is already numbered because breadth-first order dequeues an
                // inventory before the items it holds.
                int parentInvenUUID = invensToNode[childItem.parentInventory];
                saveItemNode.childItems.Add(childItemUUID);
                saveItemNode.childItemInventoryNode.Add(parentInvenUUID);
                continue;
            }

            // This is not a child item
            if (!invensToNode.ContainsKey(node))
            {
                invensToNode.Add(node, inventoryNodeCounter);
                nodeToInvens.Add(inventoryNodeCounter, node);
                inventoryNodeCounter++;
            }

            foreach (GraphNodeStorage child in node.children)
            {
                bfsQueue.Enqueue(child);
            }
        }

        return saveItemNode;
    }

    /// <summary>
    /// Called with the root of the graph. The returned list holds one record per distinct GameItem
    /// reachable from it.
    /// </summary>
    public static List<SaveItemNode> EncodeNodes(GraphNodeStorage firstNode)
    {
        InitHeap();

        Queue<GraphNodeStorage> bfsQueue = new Queue<GraphNodeStorage>();

        bfsQueue.Enqueue(firstNode);

        // Step 1, Assign UUIDs based for all items
        while (bfsQueue.Count > 0)
        {
            GraphNodeStorage node = bfsQueue.Dequeue();

            // Only items receive uuids. Inventories and other nodes are traversal steps only.
            if (node is GameItem item)
            {
                AddHeap(item);
            }

            // Unlike EncodeNode, this walk descends into child items, so items nested at any depth
            // get a uuid.
            foreach(GraphNodeStorage child in node.children)
            {
                bfsQueue.Enqueue(child);
            }
        }

        // Step 2, Convert all items into save items
        List<SaveItemNode> saveItems = new List<SaveItemNode>();
        // The uuid from the pair is unused, because EncodeNode reads it from itemHeap itself.
        foreach((GameItem item, long uuid) in itemHeap)
        {
            saveItems.Add(EncodeNode(item));
        }

        return saveItems;
    }

    public static bool IsDecoding { get; private set; } = false;

    /// <summary>
    /// Marks decoding as in progress for other code to check. The previous value is restored in
    /// finally, so nested calls and exceptions leave the flag as it was.
    /// </summary>
    public static GameItem DecodeNodes(List<SaveItemNode> savedItems)
    {
        bool wasDecoding = IsDecoding;
        IsDecoding = true;
        try
        {
            return DecodeNodesInternal(savedItems);
        }
        finally
        {
            IsDecoding = wasDecoding;
        }
    }

    // Items whose flavor text keeps the factory's value instead of the saved one.
    private static readonly HashSet<string> FACTORY_FLAVOR_TEXT_WINS = new HashSet<string> { "kitchen_knife" };

    /// <summary>
    /// Two passes. All items are created first so that child uuids in the second pass resolve
    /// whatever order the records are in.
    /// </summary>
    private static GameItem DecodeNodesInternal(List<SaveItemNode> savedItems)
    {
        InitHeap();

        GameItem firstNode = null;

        foreach (SaveItemNode node in savedItems)
        {
            GameItem restoredItem = null;
            // Character items come from a separate factory. Every other record is rebuilt from
            // DirectoryMaster.Item by identifier.
            if (node.itemType == typeof(GameCharacterItem).FullName)
            {
                restoredItem = DirectoryMaster.CharacterItem(node.identifier);
            }
            else
            {
                restoredItem = DirectoryMaster.Item(node.identifier, true);
            }

            // Saved values overwrite those the factory just set.
            restoredItem.unitCount = node.unitCount;
            restoredItem.state = node.itemState.Clone();
            // A restored item's modifiedState starts sharing state's tags so it
            // is never empty, as ValidateShapeState leaves it.
            restoredItem.modifiedState = restoredItem.state.Share();
            restoredItem.shape = node.itemShape.Build();
            restoredItem.modifiedShape = node.itemModifiedShape.Build();
            // Name is overwritten only when one was saved, while short description is always
            // overwritten.
            if (node.name != null)
            {
                restoredItem.name = LocHelper.RelocalizeIfMissing(node.name);
            }
            restoredItem.shortDescription = LocHelper.RelocalizeIfMissing(node.shortDescription);
            // Flavor text comes from the save unless the factory's value wins for this identifier.
            if (!FACTORY_FLAVOR_TEXT_WINS.Contains(node.identifier))
            {
                restoredItem.flavorText = LocHelper.RelocalizeIfMissing(node.flavorText);
            }
            restoredItem.uniqueId = node.uniqueId;
            restoredItem.unitBaseValue = node.unitBaseValue;
            restoredItem.unitValue = node.unitValue;
            restoredItem.lateUnitValue = node.lateUnitValue;
            restoredItem.backupUnitValue = node.backupUnitValue;
            // Restore the item types the item was saved with.
            restoredItem.itemTypes = node.itemTypes.ToList();
            restoredItem.SetSprite(node.spriteAtlasPath, node.spritePath);
            // Re-parent the restored tabs onto the restored item.
            StorageExpansionHelper.RestoreTabs(restoredItem);

            // Record the item into the heap
            itemHeap.Add(restoredItem, node.uuid);
            itemDict.Add(node.uuid, restoredItem);
            // Lets the second pass reach the restored item for this record.
            node.tempLink = restoredItem;

            // The first record becomes the returned root, which Load assigns as the ship.
            if (firstNode == null)
            {
                firstNode = restoredItem;
            }
        }

        foreach(SaveItemNode node in savedItems)
        {
            GraphNodeStorage parentNode = node.tempLink;

            // Recreate the inventory node links
            Queue<GraphNodeStorage> bfsQueue = new Queue<GraphNodeStorage>();
            bfsQueue.Enqueue(parentNode);
            int inventoryNodeCounter = 0;
            Dictionary<GraphNodeStorage, int> invensToNode = new Dictionary<GraphNodeStorage, int>();
            Dictionary<int, GraphNodeStorage> nodeToInvens = new Dictionary<int, GraphNodeStorage>();
            while (bfsQueue.Count > 0)
            {
                GraphNodeStorage childNode = bfsQueue.Dequeue();
                if (childNode == parentNode)
                {
                    foreach (GraphNodeStorage child in childNode.children)
                    {
                        bfsQueue.Enqueue(child);
                    }
                    continue;
                }

                // Mirrors EncodeNode: items present here are neither numbered nor descended into.
                if (childNode is GameItem)
                {
                    continue; // Skip child items
                }
                
                if (!invensToNode.ContainsKey(childNode))
                {
                    invensToNode.Add(childNode, inventoryNodeCounter);
                    nodeToInvens.Add(inventoryNodeCounter, childNode);
                    inventoryNodeCounter++;
                }

                foreach (GraphNodeStorage child in childNode.children)
                {
                    bfsQueue.Enqueue(child);
                }
            }

            // Recreate the inventory items
            foreach ((long itemUUID, int inventoryNodeID) in node.childItems.Zip(node.childItemInventoryNode))
            {
                // Every child uuid must belong to a record in this same list.
                GameItem targetItem = itemDict[itemUUID];
                // An unknown inventory id leaves the item loaded but unplaced, with a warning.
                if (!nodeToInvens.ContainsKey(inventoryNodeID))
                {
                    Debug.LogWarning("Warning, child item load failure, Item ID:" + itemUUID + ", Inv ID:" + inventoryNodeID + ", Parent ID:" + node.identifier + "(" + node.uuid + ")");
                    continue;
                }
                
                GameInventory targetInventory = (GameInventory)nodeToInvens[inventoryNodeID];
                try
                {
                    // Use the unchecked path: legacy saves may place items in slots
                    // that fail newer validation rules. We still want them to load.
                    targetInventory.UncheckedAccept(targetItem);
                }
                catch (System.Exception)
                {
                    Debug.LogWarning("Warning, GameInventory is invalid, Item ID:" + itemUUID + ", Inv ID:" + inventoryNodeID + ", Parent ID:" + node.identifier + "(" + node.uuid + ")");
                    continue;
                }
            }
        }

        return firstNode;
    }

    /// <summary>
    /// Only checks the in-memory string. Nothing here reads or writes a file.
    /// </summary>
    public static bool HasSave()
    {
        return saveJson != null;
    }

    public static void Save() 
    {
        StallWatchdog.Crumb("save");
        // Create the save object
        SaveState saveState = new SaveState();
        // Replaced before encoding because EncodeNode appends every item's features to this list.
        PlayerStore.Instance.savedItemFeatureList = new List<ItemFeature>();
        saveState.saveItems = EncodeNodes(GameMaster.current.shipManager.ship);

        // Save
        saveJson = JsonUtility.ToJson(saveState);
    }

    public static void Load()
    {
        // Without a saved string this does nothing and the current ship is kept.
        if (!HasSave()) return;

        StallWatchdog.Crumb("load");
        // Create the save object
        SaveState saveState = JsonUtility.FromJson<SaveState>(saveJson);
        List<SaveItemNode> savedItems = saveState.saveItems;
        GameItem firstNode = DecodeNodes(savedItems);

        // Only replaces the ship reference. The ship scene is not restarted here.
        GameMaster.current.shipManager.ship = firstNode;
    }

}
