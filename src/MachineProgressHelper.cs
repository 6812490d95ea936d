using System;
using System.Collections.Generic;
using static RenderHandler;
using UnityEngine;


/// <summary>
/// Holds no state of its own. All machine and blueprint data lives in tags on the GameItems, keyed
/// by the constants below, so renaming a constant's value breaks items that already carry the old
/// tag.
/// </summary>
public class MachineProgressHelper
{
    #region Machine Tags
    public const string PROGRESS_TYPE_MACHINE_TAG = "PROGRESS_TYPE_MACHINE_TAG";
    
    public const string STATE_WORKING = "STATE_WORKING";
    public const string STATE_READY = "STATE_READY";
    
    public const string MACHINE_STATE_TAG = "MACHINE_STATE_TAG";
    public const string MACHINE_PROGRESS_CURRENT_TAG = "MACHINE_PROGRESS_CURRENT_TAG";
    public const string MACHINE_PROGRESS_TARGET_TAG = "MACHINE_PROGRESS_TARGET_TAG";
    public const string BASE_PROCESSING_SPEED_TAG = "BASE_PROCESSING_SPEED_TAG";
    public const string CURRENT_PROCESSING_SPEED_TAG = "CURRENT_PROCESSING_SPEED_TAG";
    public const string PROGRESS_TYPE_DEFAULT_TOOLTIP = "PROGRESS_TYPE_DEFAULT_TOOLTIP";
    #endregion
    
    #region Source Item Tags
    public const string PROGRESS_ITEM_TAG = "PROGRESS_ITEM_TAG";
    public const string PROGRESS_ITEM_TARGET_TAG = "PROGRESS_ITEM_TARGET_TAG";
    public const string PROGRESS_ITEM_TARGET_ITEM_ID_TAG = "PROGRESS_ITEM_TARGET_ITEM_ID_TAG";
    public const string PROGRESS_ITEM_TARGET_ITEM_COUNT_TAG = "PROGRESS_ITEM_TARGET_ITEM_COUNT_TAG";
    public const string PROGRESS_ITEM_SHOW_DEFAULT_TOOLTIP = "PROGRESS_ITEM_SHOW_DEFAULT_TOOLTIP";
    public const string PROGRESS_ITEM_REQUIRED_MACHINE_TAG = "PROGRESS_ITEM_REQUIRED_MACHINE_TAG";
    
    // Additional item requirements
    public const string USE_ADDITIONAL_ITEMS_TAG = "PROGRESS_ITEM_USE_ADDITIONAL_ITEMS";
    /// <summary>
    /// Indexed requirement tags are formed as prefix + index, starting at 0. For example,
    /// REQUIRED_ITEM_ID_0 pairs with REQUIRED_ITEM_COUNT_0.
    /// </summary>
    public const string REQUIRED_ITEM_ID_PREFIX = "REQUIRED_ITEM_ID_";
    public const string REQUIRED_ITEM_COUNT_PREFIX = "REQUIRED_ITEM_COUNT_";
    public const string REQUIRED_ITEM_TYPE_COUNT_TAG = "REQUIRED_ITEM_TYPE_COUNT_TAG";
    public const string PROGRESS_ITEM_REQUIRED_MACHINE_TAG_COUNT = "PROGRESS_ITEM_REQUIRED_MACHINE_TAG_COUNT";
    public const string PROGRESS_ITEM_REQUIRED_MACHINE_TAG_PREFIX = "PROGRESS_ITEM_REQUIRED_MACHINE_TAG_";
    private static readonly Dictionary<string, Func<string>> machineTagDisplayNames = new Dictionary<string, Func<string>>();
    #endregion

    #region General Methods
    /// <summary>
    /// Returns the current state of the machine based on MACHINE_STATE_TAG.
    /// </summary>
    public static string GetMachineState(GameItem machine)
    {
        return machine.GetTagReadonly(MACHINE_STATE_TAG).GetString();
    }
    #endregion
    
    #region Machine Methods
    
    /// <summary>
    /// Sets up a machine as a progress type machine with base processing speed and progress tracking.
    /// </summary>
    public static void InitProgressTypeMachine(GameItem machine, int baseProcessingSpeed, bool useDefaultTooltip = true)
    {
        machine.EnableTag(PROGRESS_TYPE_MACHINE_TAG);
        
        machine.ModifyTag(MACHINE_STATE_TAG, state =>
        {
            state.Enable().SetString(STATE_READY);
        });
        
        machine.ModifyTag(MACHINE_PROGRESS_CURRENT_TAG, progress =>
        {
            // Progress starts at zero. The target is written only when the machine is started.
            progress.Enable().SetInt(0);
        });
        
        if (useDefaultTooltip)
        {
            machine.EnableTag(PROGRESS_TYPE_DEFAULT_TOOLTIP);
        }
        else
        {
            machine.DisableTag(PROGRESS_TYPE_DEFAULT_TOOLTIP);
        }
        
        machine.ModifyTag(
            BASE_PROCESSING_SPEED_TAG, 
            progress => { progress.Enable().SetInt(baseProcessingSpeed); });
        
        // The current speed starts equal to the base speed. Only the current value is used when
        // progress advances.
        machine.ModifyTag(
            CURRENT_PROCESSING_SPEED_TAG, 
            progress => { progress.Enable().SetInt(baseProcessingSpeed); });
    }
    
    #endregion
    
    #region Source Item Methods
    
    /// <summary>
    /// Sets up a source item as a progress source with target amount and optional tooltip.
    /// </summary>
    public static void InitProgressSourceItem(GameItem sourceItem, int targetAmount, bool useDefaultTooltip = true)
    {
        sourceItem.EnableTag(PROGRESS_ITEM_TAG);

        sourceItem.ModifyTag(PROGRESS_ITEM_TARGET_TAG, state =>
        {
            state.Enable().SetInt(targetAmount);
        });

        if (useDefaultTooltip)
        {
            sourceItem.EnableTag(PROGRESS_ITEM_SHOW_DEFAULT_TOOLTIP);
        }
        else
        {
            sourceItem.DisableTag(PROGRESS_ITEM_SHOW_DEFAULT_TOOLTIP);
        }
    }
    
    /// <summary>
    /// Sets up a source item as a progress source with target amount, target item ID, and optional tooltip.
    /// This is the more specific version that allows specifying which item to create and how many.
    /// </summary>
    public static void InitProgressSourceItem(GameItem sourceItem, int targetAmount, 
        string targetItemID, bool useDefaultTooltip = true, int targetItemCount = 1,
        string requiredMachineTag = null)
    {
        sourceItem.EnableTag(PROGRESS_ITEM_TAG);

        sourceItem.ModifyTag(PROGRESS_ITEM_TARGET_TAG, state =>
        {
            state.Enable().SetInt(targetAmount);
        });
        
        sourceItem.ModifyTag(PROGRESS_ITEM_TARGET_ITEM_ID_TAG, state =>
        {
            state.Enable().SetString(targetItemID);
        });
        
        sourceItem.ModifyTag(PROGRESS_ITEM_TARGET_ITEM_COUNT_TAG, state =>
        {
            state.Enable().SetInt(targetItemCount);
        });
        
        // The single-tag requirement is kept apart from the indexed list. GetRequiredMachineTags
        // returns it first, followed by the indexed ones.
        if (requiredMachineTag != null)
        {
            sourceItem.ModifyTag(PROGRESS_ITEM_REQUIRED_MACHINE_TAG, tag =>
            {
                tag.Enable().SetString(requiredMachineTag);
            });
        }

        if (useDefaultTooltip)
        {
            sourceItem.EnableTag(PROGRESS_ITEM_SHOW_DEFAULT_TOOLTIP);
        }
        else
        {
            sourceItem.DisableTag(PROGRESS_ITEM_SHOW_DEFAULT_TOOLTIP);
        }
    }
    
    /// <summary>
    /// Adds an additional machine tag requirement to a progress source item.
    /// This allows blueprints to require multiple machine types (e.g., both processor and matrix).
    /// Uses an indexed tag structure: PROGRESS_ITEM_REQUIRED_MACHINE_TAG_COUNT + indexed tags.
    /// </summary>
    public static void AddRequiredMachineTag(GameItem sourceItem, string machineTag)
    {
        // A null item or an empty tag is ignored, leaving the count unchanged.
        if (sourceItem == null || string.IsNullOrEmpty(machineTag))
        {
            return;
        }
        
        // Indexed list stored in tags. The count tag holds the next free index. For example, the
        // first call writes PROGRESS_ITEM_REQUIRED_MACHINE_TAG_0 and sets the count to 1.
        // Duplicates are not checked, so adding the same tag twice lists it twice.
        int count = sourceItem.IsTag(PROGRESS_ITEM_REQUIRED_MACHINE_TAG_COUNT) 
            ? sourceItem.GetTagReadonly(PROGRESS_ITEM_REQUIRED_MACHINE_TAG_COUNT).GetInt() 
            : 0;
        
        // Add the new machine tag at the current index
        sourceItem.ModifyTag(PROGRESS_ITEM_REQUIRED_MACHINE_TAG_PREFIX + count, tag =>
        {
            tag.Enable().SetString(machineTag);
        });
        
        // Increment the count
        sourceItem.ModifyTag(PROGRESS_ITEM_REQUIRED_MACHINE_TAG_COUNT, tag =>
        {
            tag.Enable().SetInt(count + 1);
        });
    }
    
    /// <summary>
    /// Returns the item(s) that this progress source item produces when finished.
    /// Returns a list of GameItems based on the target item ID and count specified in the tags.
    /// </summary>
    public static List<GameItem> GetFinishedItem(GameItem blueprintItem)
    {
        List<GameItem> resultItems = new List<GameItem>();

        // Non-progress items give an empty list, never null.
        if (!blueprintItem.IsTag(PROGRESS_ITEM_TAG))
        {
            Debug.Log("The item is not a progress item");
            return resultItems;
        }
        
        // Get the target item ID and count
        string targetItemID = blueprintItem.GetTagReadonly(PROGRESS_ITEM_TARGET_ITEM_ID_TAG).GetString();
        int targetItemCount = blueprintItem.GetTagReadonly(PROGRESS_ITEM_TARGET_ITEM_COUNT_TAG).GetInt();
        
        // Spawn the specified number of items
        for (int i = 0; i < targetItemCount; i++)
        {
            GameItem resultItem = DirectoryMaster.Item(targetItemID, true);
            resultItems.Add(resultItem);
        }

        return resultItems;
    }
    
    #endregion
    
    #region Progress Methods
    
    /// <summary>
    /// Starts progress tracking for a machine with a source item.
    /// Sets state to working, reads target amount from source item, and initializes progress.
    /// </summary>
    public static void StartProgressTypeMachine(GameItem machine, GameItem sourceItem)
    {
        machine.ModifyTag(MACHINE_STATE_TAG, state =>
        {
            state.Enable().SetString(STATE_WORKING);
        });
        
        if (!sourceItem.IsTag(PROGRESS_ITEM_TAG))
        {
            Debug.Log("The source item is not a progress item");
            return;
        }
        
        machine.ModifyTag(MACHINE_PROGRESS_CURRENT_TAG, progress =>
        {
            progress.Enable().SetInt(0);
        });
        
        int targetAmount = sourceItem.GetTagReadonly(PROGRESS_ITEM_TARGET_TAG).GetInt();
        machine.ModifyTag(MACHINE_PROGRESS_TARGET_TAG, state =>
        {
            state.Enable().SetInt(targetAmount);
        });
    }
    
    /// <summary>
    /// Starts progress tracking for a machine with a direct target amount.
    /// Sets state to working and initializes progress with the specified target.
    /// </summary>
    public static void StartProgressTypeMachine(GameItem machine, int targetAmount)
    {
        machine.ModifyTag(MACHINE_STATE_TAG, state =>
        {
            state.Enable().SetString(STATE_WORKING);
        });
        
        machine.ModifyTag(MACHINE_PROGRESS_CURRENT_TAG, progress =>
        {
            progress.Enable().SetInt(0);
        });
        
        machine.ModifyTag(MACHINE_PROGRESS_TARGET_TAG, state =>
        {
            state.Enable().SetInt(targetAmount);
        });
    }
    
    /// <summary>
    /// Continues progress for a machine by adding current processing speed to current progress.
    /// </summary>
    public static void ContinueProgressTypeMachine(GameItem machine)
    {
        // Reads the current speed, not the base speed. Changing CURRENT_PROCESSING_SPEED_TAG
        // changes the step size while the base value stays as set at init.
        int currentProgressSpeed = machine.GetTagReadonly(CURRENT_PROCESSING_SPEED_TAG).GetInt();
        machine.ModifyTag(MACHINE_PROGRESS_CURRENT_TAG, progress =>
        {
            // Progress is not clamped to the target, so it can exceed it until
            // FinishProgressTypeMachine resets it.
            progress.Enable().SetInt(progress.GetInt() + currentProgressSpeed);
        });
    }
    
    /// <summary>
    /// Finishes progress tracking for a machine.
    /// Sets state to ready and resets current progress to 0.
    /// </summary>
    public static void FinishProgressTypeMachine(GameItem machine)
    {
        machine.ModifyTag(MACHINE_STATE_TAG, state =>
        {
            state.Enable().SetString(STATE_READY);
        });
        
        // Only the current progress is reset. The target stays until the next Start overwrites it.
        machine.ModifyTag(
            MACHINE_PROGRESS_CURRENT_TAG, 
            progress => { progress.Enable().SetInt(0); });
    }
    
    /// <summary>
    /// Returns true if the machine's current progress has reached or exceeded its target.
    /// </summary>
    public static bool IsProgressTypeMachineFinished(GameItem machine)
    {
        // Uses >= because progress advances in speed-sized steps and can overshoot. For example,
        // speed 3 and target 10 finish after four steps, at 12.
        return machine.GetTagReadonly(MACHINE_PROGRESS_CURRENT_TAG).GetInt() >=
               machine.GetTagReadonly(MACHINE_PROGRESS_TARGET_TAG).GetInt();
    }
    
    /// <summary>
    /// Returns the current and target progress values for a machine.
    /// </summary>
    public static (int currentProgress, int targetProgress) GetProgress(GameItem machine)
    {
        int currentProgress = machine.GetTagReadonly(MACHINE_PROGRESS_CURRENT_TAG).GetInt();
        int targetProgress = machine.GetTagReadonly(MACHINE_PROGRESS_TARGET_TAG).GetInt();
        return (currentProgress, targetProgress);
    }
    
    #endregion

    #region Tooltips
    public static void CreateSourceItemDefaultTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(PROGRESS_ITEM_TAG) && item.IsTag(PROGRESS_ITEM_SHOW_DEFAULT_TOOLTIP))
        {
            // Create tooltip showing target amount
            int targetAmount = item.GetTagReadonly(PROGRESS_ITEM_TARGET_TAG).GetInt();
            
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machine_required_work") + " " + targetAmount, 
                ignoreEmpty: true,
                color: ColorPalette.LightGreen);

            // Show additional required items if enabled
            AddAdditionalItemRequirementsTooltip(builder, item);
        }
        
        // Show all required machine tags
        var requiredMachineTags = GetRequiredMachineTags(item);
        foreach (var machineTag in requiredMachineTags)
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machine_required") + " " + GetMachineTagDisplayName(machineTag), 
                ignoreEmpty: true,
                color: ColorPalette.LightYellow);
        }
    }
    
    /// <summary>
    /// Returns a list of all machine tags required for the given progress source item.
    /// Includes both the legacy single tag and the new multi-tag system.
    /// </summary>
    public static List<string> GetRequiredMachineTags(GameItem sourceItem)
    {
        List<string> machineTags = new List<string>();
        
        if (sourceItem == null)
        {
            return machineTags;
        }
        
        // Check for the legacy single machine tag requirement
        if (sourceItem.IsTag(PROGRESS_ITEM_REQUIRED_MACHINE_TAG))
        {
            machineTags.Add(sourceItem.GetTagReadonly(PROGRESS_ITEM_REQUIRED_MACHINE_TAG).GetString());
        }
        
        // Check for additional machine tag requirements
        if (sourceItem.IsTag(PROGRESS_ITEM_REQUIRED_MACHINE_TAG_COUNT))
        {
            int count = sourceItem.GetTagReadonly(PROGRESS_ITEM_REQUIRED_MACHINE_TAG_COUNT).GetInt();
            for (int i = 0; i < count; i++)
            {
                string tagName = PROGRESS_ITEM_REQUIRED_MACHINE_TAG_PREFIX + i;
                // An index below the count whose tag is disabled is skipped, not treated as the
                // end of the list.
                if (sourceItem.IsTag(tagName))
                {
                    machineTags.Add(sourceItem.GetTagReadonly(tagName).GetString());
                }
            }
        }
        
        return machineTags;
    }

    public static void SetMachineTagDisplayName(string machineTag, Func<string> displayName)
    {
        // Empty tags and null getters are ignored, so a lookup never has to invoke a null
        // delegate.
        if (string.IsNullOrEmpty(machineTag) || displayName == null)
        {
            return;
        }

        // A later registration for the same tag replaces the earlier one. The dictionary is static
        // and shared by all callers.
        machineTagDisplayNames[machineTag] = displayName;
    }

    public static string GetMachineTagDisplayName(string machineTag)
    {
        // Unregistered tags fall back to the raw tag string.
        if (!machineTagDisplayNames.TryGetValue(machineTag, out Func<string> displayNameGetter))
        {
            return machineTag;
        }

        // The getter runs on every lookup, so the text reflects what it returns at that moment,
        // not at registration.
        return displayNameGetter();
    }

    public static void AddAdditionalItemRequirementsTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.IsTag(USE_ADDITIONAL_ITEMS_TAG))
            return;
            
        // Without a type count tag, the limit is int.MaxValue and the loop ends only at the first
        // gap in the indexed tags.
        int typeCount = item.IsTag(REQUIRED_ITEM_TYPE_COUNT_TAG) 
            ? item.GetTagReadonly(REQUIRED_ITEM_TYPE_COUNT_TAG).GetInt() 
            : int.MaxValue;
            
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_required_items"), ignoreEmpty: true,
                color: ColorPalette.LightYellow);
            
        for (int i = 0; i < typeCount; i++)
        {
            string idTag = REQUIRED_ITEM_ID_PREFIX + i;
            string countTag = REQUIRED_ITEM_COUNT_PREFIX + i;
            
            // Entries are read from index 0 up to the first missing ID or count tag, so indices
            // must be contiguous. Stale entries above the type count are never read.
            if (!item.IsTag(idTag) || !item.IsTag(countTag))
                break;
                
            string itemID = item.GetTagReadonly(idTag).GetString();
            int count = item.GetTagReadonly(countTag).GetInt();
            
            // Use GeneralHelper to get the display name for the item
            string displayName = GeneralHelper.GetDisplayNameFromID(itemID);
            builder.AddLine($"-{displayName} x{count}", ignoreEmpty: true,
                color: ColorPalette.Yellow);
        }
    }
    
    public static void CreateMachineTooltip(RichTextBuilder builder, GameItem item)
    {
        // Both the machine tag and the default-tooltip flag are required. Machines initialised
        // with useDefaultTooltip false show nothing here.
        if (item.IsTag(PROGRESS_TYPE_MACHINE_TAG) && item.IsTag(PROGRESS_TYPE_DEFAULT_TOOLTIP))
        {
            // Create tooltip showing machine progress status
            if (GetMachineState(item).Equals(STATE_WORKING))
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_status_working"), ignoreEmpty: true,
                    color: ColorPalette.LightGreen);
                
                // Get current and target progress
                int currentProgress = item.GetTagReadonly(MACHINE_PROGRESS_CURRENT_TAG).GetInt();
                int targetProgress = item.GetTagReadonly(MACHINE_PROGRESS_TARGET_TAG).GetInt();
                
                // The cast makes the division floating point. For example, 3/10 gives 0.3 rather
                // than integer 0.
                builder.AddProgressBar((float)currentProgress/targetProgress,
                    color: ColorPalette.LightGreen, backgroundColor: ColorPalette.VeryDarkGreen,
                    end: " ",
                    addFullLength: true);
                builder.AddLine("(" + currentProgress + "/" + (float)targetProgress + ")", ignoreEmpty: true,
                    color: ColorPalette.LightGreen);
            }
            else
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_desequencer_status_ready"), ignoreEmpty: true,
                    color: ColorPalette.LightCyan);
            }
        }
    }
    #endregion

    #region Additional Item Requirements
    
    /// <summary>
    /// Sets the additional required items for a source item consumed from inventory when machine starts working.
    /// Pass null or empty list to clear/disable additional item requirements.
    /// </summary>
    public static void SetAdditionalRequiredItems(GameItem sourceItem, List<(string itemID, int count)> requirements)
    {
        if (requirements == null || requirements.Count == 0)
        {
            // Only the flag and the count are disabled. The indexed ID/COUNT tags stay on the item
            // but are ignored, because every reader checks USE_ADDITIONAL_ITEMS_TAG first.
            sourceItem.DisableTag(USE_ADDITIONAL_ITEMS_TAG);
            sourceItem.DisableTag(REQUIRED_ITEM_TYPE_COUNT_TAG);
            return;
        }
        
        sourceItem.EnableTag(USE_ADDITIONAL_ITEMS_TAG);
        sourceItem.ModifyTag(REQUIRED_ITEM_TYPE_COUNT_TAG, tag => tag.Enable().SetInt(requirements.Count));
        
        // Writing fewer entries than a previous call leaves the higher-index tags in place.
        // Readers stop at the new type count, so those tags are not used.
        for (int i = 0; i < requirements.Count; i++)
        {
            var req = requirements[i];
            sourceItem.ModifyTag(REQUIRED_ITEM_ID_PREFIX + i, tag => tag.Enable().SetString(req.itemID));
            sourceItem.ModifyTag(REQUIRED_ITEM_COUNT_PREFIX + i, tag => tag.Enable().SetInt(req.count));
        }
    }
    
    /// <summary>
    /// Convenient method to set a single additional required item with its count.
    /// </summary>
    public static void SetSingleAdditionalRequiredItem(GameItem sourceItem, string itemID, int count)
    {
        if (string.IsNullOrEmpty(itemID) || count <= 0)
        {
            sourceItem.DisableTag(USE_ADDITIONAL_ITEMS_TAG);
            sourceItem.DisableTag(REQUIRED_ITEM_TYPE_COUNT_TAG);
            return;
        }
        
        sourceItem.EnableTag(USE_ADDITIONAL_ITEMS_TAG);
        sourceItem.ModifyTag(REQUIRED_ITEM_TYPE_COUNT_TAG, tag => tag.Enable().SetInt(1));
        // Equal to REQUIRED_ITEM_ID_PREFIX + 0 and REQUIRED_ITEM_COUNT_PREFIX + 0, the layout read
        // by the indexed loops.
        sourceItem.ModifyTag("REQUIRED_ITEM_ID_0", tag => tag.Enable().SetString(itemID));
        sourceItem.ModifyTag("REQUIRED_ITEM_COUNT_0", tag => tag.Enable().SetInt(count));
    }
    
    /// <summary>
    /// Convenient method to set two different additional items.
    /// Both items must be valid, otherwise the additional item requirements are disabled.
    /// </summary>
    public static void SetDualAdditionalRequiredItem(GameItem sourceItem, 
        (string itemID, int count) first, (string itemID, int count) second)
    {
        bool hasFirst = !string.IsNullOrEmpty(first.itemID) && first.count > 0;
        bool hasSecond = !string.IsNullOrEmpty(second.itemID) && second.count > 0;
        
        // Both entries must have a non-empty ID and a positive count. If either fails, the
        // requirements are disabled as a whole, not reduced to one entry.
        if (!hasFirst || !hasSecond)
        {
            sourceItem.DisableTag(USE_ADDITIONAL_ITEMS_TAG);
            sourceItem.DisableTag(REQUIRED_ITEM_TYPE_COUNT_TAG);
            return;
        }
        
        sourceItem.EnableTag(USE_ADDITIONAL_ITEMS_TAG);
        sourceItem.ModifyTag(REQUIRED_ITEM_TYPE_COUNT_TAG, tag => tag.Enable().SetInt(2));
        sourceItem.ModifyTag("REQUIRED_ITEM_ID_0", tag => tag.Enable().SetString(first.itemID));
        sourceItem.ModifyTag("REQUIRED_ITEM_COUNT_0", tag => tag.Enable().SetInt(first.count));
        sourceItem.ModifyTag("REQUIRED_ITEM_ID_1", tag => tag.Enable().SetString(second.itemID));
        sourceItem.ModifyTag("REQUIRED_ITEM_COUNT_1", tag => tag.Enable().SetInt(second.count));
    }
    
    /// <summary>
    /// Checks whether a blueprint's machine requirements are satisfied by the given machine.
    /// </summary>
    public static bool CanStart(GameItem sourceItem, GameItem machine)
    {
        if (sourceItem == null || machine == null)
        {
            return false;
        }
        
        var requiredTags = GetRequiredMachineTags(sourceItem);
        // Every listed tag must be on the machine. A source item with no required tags can start
        // on any machine.
        foreach (string requiredTag in requiredTags)
        {
            if (!machine.IsTag(requiredTag))
            {
                return false;
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Checks whether the given inventory satisfies the source item's additional item requirements.
    /// </summary>
    public static bool HasRequiredAdditionalItems(GameItem sourceItem, List<GameItem> providedItems)
    {
        // Without the flag, the result is true whatever the provided list holds, so the list is
        // not read.
        if (!sourceItem.IsTag(USE_ADDITIONAL_ITEMS_TAG))
        {
            return true; // No additional items required
        }
        
        // Count the required items
        Dictionary<string, int> requiredCounts = new Dictionary<string, int>();
        // Same limit as the tooltip: without a type count, reading stops at the first missing
        // ID/count pair.
        int typeCount = sourceItem.IsTag(REQUIRED_ITEM_TYPE_COUNT_TAG) 
            ? sourceItem.GetTagReadonly(REQUIRED_ITEM_TYPE_COUNT_TAG).GetInt() 
            : int.MaxValue;
            
        for (int i = 0; i < typeCount; i++)
        {
            string idTag = REQUIRED_ITEM_ID_PREFIX + i;
            string countTag = REQUIRED_ITEM_COUNT_PREFIX + i;
            
            if (!sourceItem.IsTag(idTag) || !sourceItem.IsTag(countTag))
                break;
                
            string itemID = sourceItem.GetTagReadonly(idTag).GetString();
            int count = sourceItem.GetTagReadonly(countTag).GetInt();
            
            // Duplicate IDs across entries are summed. For example, A x2 at index 0 and A x3 at
            // index 1 require five A items.
            if (!requiredCounts.ContainsKey(itemID))
            {
                requiredCounts[itemID] = 0;
            }
            requiredCounts[itemID] += count;
        }
        
        // Count provided items
        Dictionary<string, int> providedCounts = new Dictionary<string, int>();
        foreach (GameItem item in providedItems)
        {
            string itemID = item.identifier;
            if (!providedCounts.ContainsKey(itemID))
            {
                providedCounts[itemID] = 0;
            }
            // Each GameItem in the list counts as one unit, matched by its identifier.
            providedCounts[itemID]++;
        }
        
        // Check if we have enough of each required item
        foreach (var requirement in requiredCounts)
        {
            if (!providedCounts.ContainsKey(requirement.Key) || 
                providedCounts[requirement.Key] < requirement.Value)
            {
                return false;
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Returns the inventory items that would be consumed by ConsumeRequiredAdditionalItems() for the given source item.
    /// Returns an empty list when no additional items are required; logs a warning when the inventory is insufficient.
    /// </summary>
    public static List<GameItem> GetItemsToConsume(GameItem sourceItem, List<GameItem> inventory)
    {
        List<GameItem> itemsToConsume = new List<GameItem>();
        
        if (!sourceItem.IsTag(USE_ADDITIONAL_ITEMS_TAG))
        {
            return itemsToConsume;
        }
        
        // Consume the required items
        int typeCount = sourceItem.IsTag(REQUIRED_ITEM_TYPE_COUNT_TAG) 
            ? sourceItem.GetTagReadonly(REQUIRED_ITEM_TYPE_COUNT_TAG).GetInt() 
            : 0;
            
        for (int i = 0; i < typeCount; i++)
        {
            string idTag = REQUIRED_ITEM_ID_PREFIX + i;
            string countTag = REQUIRED_ITEM_COUNT_PREFIX + i;
            
            if (sourceItem.IsTag(idTag) && sourceItem.IsTag(countTag))
            {
                string itemID = sourceItem.GetTagReadonly(idTag).GetString();
                int count = sourceItem.GetTagReadonly(countTag).GetInt();
                
                // Find and consume the specified items
                for (int j = inventory.Count - 1; j >= 0 && count > 0; j--)
                {
                    GameItem item = inventory[j];
                    if (item.identifier == itemID && !itemsToConsume.Contains(item))
                    {
                        itemsToConsume.Add(item);
                        count--;
                    }
                }
                
                // A shortfall is only logged. The items found so far stay in the returned list, so
                // callers that must not consume a partial set should check
                // HasRequiredAdditionalItems first.
                if (count > 0)
                {
                    Debug.LogWarning($"Not enough of required item '{itemID}' to consume fully.");
                }
            }
        }
        
        return itemsToConsume;
    }
    
    /// <summary>
    /// Consumes the additional required items from the inventory based on the source item's requirements.
    /// Expects that the inventory already contains all required items when called.
    /// </summary>
    public static void ConsumeRequiredAdditionalItems(GameItem sourceItem, List<GameItem> inventory)
    {
        foreach (GameItem item in GetItemsToConsume(sourceItem, inventory))
        {
            item.Destroy();
        }
    }

    #endregion
}
