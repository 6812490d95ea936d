/*
 * Builds three kinds of debris pile items that cannot be removed from inventory, and drives how
 * each one is cleared: one by nightly progress, one by using each listed tool once, and one by an
 * active debris removal service. Per-pile state lives on item tags, either an integer night
 * counter or a comma-joined list of used tool identifiers. OnNight advances the counters and sends
 * loot to the back counter, while InitClearingTool wires CanClearWithTool and ClearWithTool onto
 * tool items. Clearing a pile destroys it and spawns up to ten rolls from the dumping-ground loot
 * group, half of them with the junk table excluded. PlaceHoarderPiles lays all three piles in a
 * row against the grid's last rows and moves aside any items they overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class DebrisHelper
{
    /// <summary>
    /// Tag keys: the marker every pile carries, the night counter used by rest and service piles,
    /// and the comma-joined used-tool list used by the tool pile.
    /// </summary>
    public const string DEBRIS_TAG = "DEBRIS_PILE_TAG";
    public const string DEBRIS_PROGRESS_INT = "DEBRIS_PROGRESS_INT";
    public const string DEBRIS_TOOLS_USED_STRING = "DEBRIS_TOOLS_USED_STRING";

    /// <summary>
    /// These identifiers serve as sprite names in CreatePile and are matched against
    /// item.identifier by FindPiles, CanClearWithTool and CreateTooltip.
    /// </summary>
    public const string REST_PILE_ID = "debris_pile1";
    public const string TOOL_PILE_ID = "debris_pile2";
    public const string SERVICE_PILE_ID = "debris_pile3";

    /// <summary>
    /// OnNight compares the counter with these limits using &gt;=, so a pile clears on the night
    /// its counter reaches exactly 10.
    /// </summary>
    public const int REST_NIGHTS = 10;
    public const int SERVICE_NIGHTS = 10;
    public const int SERVICE_COST = 50;
    public const int SERVICE_PULLS_PER_NIGHT = 5;
    public const int CLEAR_PULLS = 10;
    public const int CLEAR_PULLS_NO_JUNK = 5;
    public const int TOOL_REWARD_COUNT = 3;

    const string SPRITE_ATLAS = "Items/items_ship";

    /// <summary>
    /// Maps each accepted tool identifier to the item it grants TOOL_REWARD_COUNT times. The entry
    /// count is also the number of distinct tools needed to clear the tool pile, and the tooltip
    /// lists one line per key.
    /// </summary>
    static readonly Dictionary<string, string> TOOL_REWARDS = new Dictionary<string, string>
    {
        { "crowbar", "common_electronic" },
        { "wire_cutter", "wire" },
        { "welder", "scrap_metal" },
    };

    public static GameItem CreateRestPile()
    {
        var item = CreatePile(REST_PILE_ID);
        item.shortDescription = LocHelper.GetLocalizedItem("item_debris_pile_rest_desc");
        // Rest piles start at night 0, and Advance increments this value.
        item.ModifyTag(DEBRIS_PROGRESS_INT, state => state.Enable().SetInt(0));
        return item;
    }

    public static GameItem CreateToolPile()
    {
        var item = CreatePile(TOOL_PILE_ID);
        item.shortDescription = LocHelper.GetLocalizedItem("item_debris_pile_tool_desc");
        // An empty string means no tool has been used yet; GetUsedTools turns it into an empty
        // list.
        item.ModifyTag(DEBRIS_TOOLS_USED_STRING, state => state.Enable().SetString(""));
        return item;
    }

    public static GameItem CreateServicePile()
    {
        var item = CreatePile(SERVICE_PILE_ID);
        item.shortDescription = LocHelper.GetLocalizedItem("item_debris_pile_service_desc");
        item.ModifyTag(DEBRIS_PROGRESS_INT, state => state.Enable().SetInt(0));
        return item;
    }

    /// <summary>
    /// Setup shared by all three piles. The sprite argument is one of the pile identifiers.
    /// </summary>
    static GameItem CreatePile(string sprite)
    {
        var item = ItemDirectory.CreateEmptyItem(null).SetSpriteAndShape(SPRITE_ATLAS, sprite);
        item.name = LocHelper.GetLocalizedItem("item_debris_pile_name");
        item.unitValue = 0;
        // IsDebris checks this tag, so every pile lookup in this class depends on it.
        item.EnableTag(DEBRIS_TAG);
        item.EnableTag("IMPORTANT_TAG");
        item.mayInventoryRemoveItemFunc = (_, _) => false; // Can't be removed
        AudioHelper.InitScrapMetal(item);
        return item;
    }

    public static bool IsDebris(GameItem item)
    {
        return item != null && item.IsTag(DEBRIS_TAG);
    }

    /// <summary>
    /// Searches only the items under the main inventory element, not the back counter. ToList takes
    /// a snapshot, so the loop in OnNight iterates a fixed list while ClearPile destroys piles.
    /// </summary>
    static List<GameItem> FindPiles(string pileId)
    {
        return GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.invElement)
            .Where(item => IsDebris(item) && item.identifier == pileId)
            .ToList();
    }

    public static bool HasServicePile()
    {
        return FindPiles(SERVICE_PILE_ID).Count > 0;
    }

    /// <summary>
    /// Only rest and service piles have this counter enabled, because their create methods set it.
    /// </summary>
    static int GetProgress(GameItem pile)
    {
        return pile.GetTagReadonly(DEBRIS_PROGRESS_INT).GetInt();
    }

    /// <summary>
    /// Meant to run once per night. Rest piles advance only when the recorded after-hours outing
    /// day differs from the current day counter. The service pile advances whenever the debris
    /// removal service exists and is active.
    /// </summary>
    public static void OnNight()
    {
        // Non-Meteor update cycle
        if (PlayerStore.Instance.lastAfterhourOutingDay != StoreStation.Instance.dayCounter)
        {
            // Rest Pile
            foreach (var pile in FindPiles(REST_PILE_ID))
            {
                // Each rest pile yields one scrap metal and one dumping-ground roll every night
                // before the limit check. On its tenth night it therefore gives those items and
                // then the clearing loot as well.
                var day = Advance(pile);
                GiveToBackCounter(DirectoryMaster.Item("scrap_metal"));
                GiveToBackCounter(PullDumpingGround(pullCount: 1));
                PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_debris_rest_progress", day, REST_NIGHTS));

                // If we've reached the limit, remove the pile and put stuff in the back counter
                if (day >= REST_NIGHTS)
                {
                    ClearPile(pile, EmporiumEntry.Instance.backInvinvElement, true);
                }
            }
        }

        // Service Pile: Every night
        var serviceState = StoreService.GetDebrisRemovalService();
        if (serviceState != null && serviceState.IsActive())
        {
            // Only the first matching service pile is advanced, even if more than one exists.
            var pile = FindPiles(SERVICE_PILE_ID).FirstOrDefault();
            if (pile != null)
            {
                var day = Advance(pile);
                // The crew adds five dumping-ground rolls per night, against the rest pile's one
                // roll plus scrap.
                GiveToBackCounter(PullDumpingGround(pullCount: SERVICE_PULLS_PER_NIGHT));
                PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_debris_crew_progress", day, SERVICE_NIGHTS));

                // If we've reached the limit, remove the pile and put stuff in the back counter
                if (day >= SERVICE_NIGHTS)
                {
                    ClearPile(pile, EmporiumEntry.Instance.backInvinvElement, true);
                }
            }
        }
    }

    /// <summary>
    /// Reads the counter, adds one, writes it back and returns the new value. For example, 9
    /// becomes 10, which OnNight then compares with the limit.
    /// </summary>
    static int Advance(GameItem pile)
    {
        var progress = GetProgress(pile) + 1;
        pile.ModifyTag(DEBRIS_PROGRESS_INT, state => state.Enable().SetInt(progress));
        return progress;
    }

    /// <summary>
    /// The same check is attached to both the may and can hooks, and the clear action to the on
    /// hook. Using += appends to any delegates already on the tool rather than replacing them.
    /// </summary>
    public static void InitClearingTool(GameItem tool)
    {
        tool.mayThisTargetItemFunc += (source, target) => CanClearWithTool(source, target);
        tool.canThisTargetItemFunc += (source, target) => CanClearWithTool(source, target);
        tool.onThisTargetItemFunc += (source, target) => ClearWithTool(source, target);
    }

    /// <summary>
    /// Rejects, in this order: null inputs, anything other than a debris tool pile, tools with no
    /// reward entry, either item not owned, and a tool identifier already used on this pile. A
    /// second tool of the same type therefore cannot be used on the same pile.
    /// </summary>
    public static bool CanClearWithTool(GameItem tool, GameItem pile)
    {
        if (tool == null || pile == null)
        {
            return false;
        }

        if (pile.identifier != TOOL_PILE_ID || !IsDebris(pile))
        {
            return false;
        }

        if (!TOOL_REWARDS.ContainsKey(tool.identifier))
        {
            return false;
        }

        if (!GeneralHelper.IsItemOwned(tool) || !GeneralHelper.IsItemOwned(pile))
        {
            return false;
        }

        var usedTools = GetUsedTools(pile);
        return !usedTools.Contains(tool.identifier);
    }

    // Player uses a tool on the pile
    public static void ClearWithTool(GameItem tool, GameItem pile)
    {
        // If any check fails, it returns here with the tool and the pile unchanged.
        if (!CanClearWithTool(tool, pile))
        {
            return;
        }

        // The identifier is captured before the tool is destroyed further down.
        var toolId = tool.identifier;

        var usedTools = GetUsedTools(pile);
        usedTools.Add(toolId);
        // The updated list is stored back joined by commas, for example "crowbar,welder".
        pile.ModifyTag(DEBRIS_TOOLS_USED_STRING, state => state.Enable().SetString(string.Join(",", usedTools)));

        // Destroy the tool
        tool.Destroy();

        // Get rewards :)
        for (int i = 0; i < TOOL_REWARD_COUNT; i++)
        {
            // Adds three copies of the mapped item to the main inventory; a welder, for example,
            // yields three scrap_metal.
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item(TOOL_REWARDS[toolId]));
        }
        AudioManager.Instance.Play2("debris");

        // If we've reached the limit (all tools), remove the pile
        if (usedTools.Count >= TOOL_REWARDS.Count)
        {
            // Unlike the nightly clears, tool-pile loot goes to the main inventory and no night
            // log entry is written.
            ClearPile(pile, EmporiumEntry.Instance.invElement, false);
        }
    }

    /// <summary>
    /// Splits the stored comma-joined string. A null or empty value gives a new empty list, so
    /// callers can always add to the result.
    /// </summary>
    static List<string> GetUsedTools(GameItem pile)
    {
        var string_value = pile.GetTagReadonly(DEBRIS_TOOLS_USED_STRING).GetString();
        if (!string.IsNullOrEmpty(string_value))
        {
            return string_value.Split(',').ToList();
        }

        return new List<string>();
    }

    /// <summary>
    /// Destroys the pile first, then rolls five normal dumping-ground results and five with the
    /// junk table excluded, and adds each result to lootInventory.
    /// </summary>
    static void ClearPile(GameItem pile, GameInventory lootInventory, bool nightLog)
    {
        pile.Destroy();
        var lootItems = PullDumpingGround(pullCount: 5);
        lootItems.AddRange(PullDumpingGround(pullCount: 5, skipJunk: true));
        foreach (var lootItem in lootItems)
        {
            GraphUtils.EmporiumTryAdd(lootInventory, lootItem);
        }
        if (nightLog)
        {
            // The second argument is a hex colour string for this log entry.
            PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_debris_cleared"), "5c6f46");
        }
    }

    /// <summary>
    /// Rolls the dumping-ground loot group pullCount times and spawns each rolled group. Empty
    /// rolls and null spawns are dropped, so the list can be shorter than pullCount, and a
    /// pullCount of 0 returns an empty list.
    /// </summary>
    static List<GameItem> PullDumpingGround(int pullCount, bool skipJunk = false)
    {
        var pulled = new List<GameItem>();
        for (int i = 0; i < pullCount; i++)
        {
            // skipJunk scales junkTable's weight by 0 and every other table's weight by 1, so the
            // remaining tables keep their weights.
            var groupId = skipJunk
                ? LootRegistry.RollGroup(groupId: "dumpingGroundTG", weightScale: tableId => tableId == "junkTable" ? 0 : 1)
                : LootRegistry.RollGroup(groupId: "dumpingGroundTG");
            if (!string.IsNullOrEmpty(groupId))
            {
                var loot = ItemSpawner.Spawn(groupId);
                if (loot != null)
                {
                    pulled.Add(loot);
                }
            }
        }
        return pulled;
    }

    /// <summary>
    /// Null items are skipped, so callers can pass spawn results without checking them first.
    /// </summary>
    static void GiveToBackCounter(GameItem item)
    {
        if (item != null)
        {
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, item);
        }
    }

    static void GiveToBackCounter(List<GameItem> items)
    {
        foreach (var item in items)
        {
            GiveToBackCounter(item);
        }
    }

    /// <summary>
    /// Takes a fresh item for each pile identifier and places the three piles in a row whose
    /// bottoms sit on the grid's last row (y = grid height minus pile height). The first pile goes
    /// at x 0, the third flush right, and the second after the first, centred in the gap left
    /// between the first and third.
    /// </summary>
    public static void PlaceHoarderPiles()
    {
        GameGridInventory grid = EmporiumEntry.Instance.invElement;

        List<GameItem> piles = new List<GameItem>() {
            DirectoryMaster.Item(REST_PILE_ID),
            DirectoryMaster.Item(TOOL_PILE_ID),
            DirectoryMaster.Item(SERVICE_PILE_ID)
        };

        int gridWidth = grid.inventoryShape.width;
        int gridHeight = grid.inventoryShape.height;

        int[] widths = piles.Select((p) => p.modifiedShape.globalWidth).ToArray();

        // Example: grid width 20 and widths 4, 5, 6 give availableSpace 14. The second pile starts
        // at 4 + max(0, (14 - 4 - 5) / 2) = 4 + 2 = 6, and the third at 14. Integer division
        // floors the gap, and Max keeps the second pile from overlapping the first when space is
        // short.
        int availableSpace = gridWidth - widths[2];
        int[] xStart = new int[] {
            0,
            widths[0] + Mathf.Max(0, (availableSpace - widths[0] - widths[1]) / 2),
            availableSpace
        };

        // Holds the displaced items until all three piles are placed.
        List<GameItem> itemsToRelocate = new List<GameItem>();

        for (int i = 0; i < piles.Count; i++)
        {
            GameItem pile = piles[i];
            var newPosition = new GridShapeBuilder(pile.modifiedShape)
                .SetPosition(xStart[i], gridHeight - pile.modifiedShape.globalHeight)
                .Build();

            // Check for overlapping items that aren't piles
            foreach (GameItem existingItem in grid.childItems)
            {
                // Skip non-overlapping or other debris piles on the store
                if (piles.Contains(existingItem) || !newPosition.Intersects(existingItem.modifiedShape))
                {
                    continue;
                }
                // Expelled items are re-added only after every pile is in place, so they cannot
                // take a pile's spot.
                grid.Expel(existingItem);
                itemsToRelocate.Add(existingItem);
            }

            // If the computed spot passes the placement check, the pile is put there directly;
            // otherwise EmporiumTryAdd chooses a place for it.
            if (grid.CheckShapePlacement(pile, newPosition, new List<GameItem>()))
            {
                pile.modifiedShape = new GridShapeBuilder(pile.modifiedShape).SetTransform(newPosition);
                grid.UncheckedAccept(pile);
            }
            else
            {
                GraphUtils.EmporiumTryAdd(grid, pile);
            }
        }

        // Re-adds the displaced items wherever EmporiumTryAdd can fit them.
        foreach (var item in itemsToRelocate)
        {
            GraphUtils.EmporiumTryAdd(grid, item);
        }
    }

    /// <summary>
    /// Starts with a blank spacer line and then adds pile-specific progress: a night counter for
    /// rest and service piles, or one 0/1 or 1/1 line per reward tool for the tool pile, shown in
    /// light green once that tool is used. A final gray line is added for every debris pile.
    /// </summary>
    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!IsDebris(item))
        {
            return;
        }

        builder.AddLine(" ");

        if (item.identifier == REST_PILE_ID)
        {
            // For example, a rest pile with progress 3 shows the progress label followed by
            // "3/10".
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_progress") + " " + GetProgress(item) + "/" + REST_NIGHTS, color: RenderHandler.ColorPalette.LightCyan);
        }
        else if (item.identifier == TOOL_PILE_ID)
        {
            var toolsDone = GetUsedTools(item);
            foreach (var tool in TOOL_REWARDS.Keys)
            {
                var done = toolsDone.Contains(tool);
                builder.AddLine(GeneralHelper.GetDisplayNameFromID(tool) + " " + (done ? "1" : "0") + "/1", color: done ? RenderHandler.ColorPalette.LightGreen : RenderHandler.ColorPalette.DarkGreen);
            }
        }
        else if (item.identifier == SERVICE_PILE_ID)
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_progress") + " " + GetProgress(item) + "/" + SERVICE_NIGHTS, color: RenderHandler.ColorPalette.LightCyan);
        }
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_debris_tooltip_fixed"), color: RenderHandler.ColorPalette.Gray);
    }
}
