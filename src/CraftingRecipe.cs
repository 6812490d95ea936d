/*
 * Describes a crafting recipe as lists of tool and material filters plus a function that produces
 * the output items. Calls to FilterTools and FilterMaterials turn a flat item list into per-filter
 * matches. VerifyTools and VerifyMaterials then check those matches, and Craft runs the output
 * function before draining tool energy and material units. A tool filter with a negative amount
 * only needs a matching item; otherwise one matching item must hold at least that much energy. The
 * remaining-craft counter is shared by CanCraft, Craft and both detail builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CraftingRecipe
{
    public List<CraftingFilter> requiredTools;
    public List<CraftingFilter> requiredMaterials;
    /// <summary>
    /// Receives the flattened matched tools and materials and returns the produced items; the
    /// default returns an empty list.
    /// </summary>
    public Func<List<GameItem>, List<GameItem>, List<GameItem>> craftFunc;
    public RichTextBuilder description;

    public string customName { get; set; }

    /// <summary>
    /// -1 means unlimited, 0 blocks CanCraft and Craft, and a positive value counts down once per
    /// successful Craft.
    /// </summary>
    public int remainingCraftAmount { get; set; }

    public CraftingRecipe(string name = null)
    {
        customName = name;
        craftFunc = (tools, mats) => new List<GameItem>();
        requiredTools = new List<CraftingFilter>();
        requiredMaterials = new List<CraftingFilter>();
        description = new RichTextBuilder();
        remainingCraftAmount = -1;
    }

    public CraftingRecipe SetRemainingCraftAmount(int amount)
    {
        this.remainingCraftAmount = amount;
        return this;
    }

    // Identifier methods with directory lookup
    public CraftingRecipe AddToolIdentifier(string identifier, int amount = -1) =>
        AddToolIdentifier(DirectoryMaster.Item(identifier)?.name ?? "Unknown", amount, identifier);
    public CraftingRecipe AddMaterialIdentifier(string identifier, int amount = -1) =>
        AddMaterialIdentifier(DirectoryMaster.Item(identifier)?.name ?? "Unknown", amount, identifier);

    // Identifier methods
    public CraftingRecipe AddToolIdentifier(string displayName, string identifier, params string[] additionalIdentifiers) =>
        AddTool(new CraftingIdentifierFilter(displayName, identifier, additionalIdentifiers));

    public CraftingRecipe AddMaterialIdentifier(string displayName, string identifier, params string[] additionalIdentifiers) =>
        AddMaterial(new CraftingIdentifierFilter(displayName, identifier, additionalIdentifiers));

    // Identifier methods with amount
    public CraftingRecipe AddToolIdentifier(string displayName, int powerAmount, string identifier, params string[] additionalIdentifiers) =>
        AddTool(new CraftingIdentifierFilter(displayName, powerAmount, identifier, additionalIdentifiers));

    public CraftingRecipe AddMaterialIdentifier(string displayName, int amount, string identifier, params string[] additionalIdentifiers) =>
        AddMaterial(new CraftingIdentifierFilter(displayName, amount, identifier, additionalIdentifiers));

    // Tag-based methods
    public CraftingRecipe AddToolTag(string displayName, string tag, params string[] additionalTags) =>
        AddTool(new CraftingTagsFilter(displayName, tag, additionalTags));

    public CraftingRecipe AddMaterialTag(string displayName, string tag, params string[] additionalTags) =>
        AddMaterial(new CraftingTagsFilter(displayName, tag, additionalTags));

    // Tag-based methods with amount
    public CraftingRecipe AddToolTag(string displayName, int powerAmount, string tag, params string[] additionalTags) =>
        AddTool(new CraftingTagsFilter(displayName, powerAmount, tag, additionalTags));

    public CraftingRecipe AddMaterialTag(string displayName, int amount, string tag, params string[] additionalTags) =>
        AddMaterial(new CraftingTagsFilter(displayName, amount, tag, additionalTags));

    // Custom filter methods
    public CraftingRecipe AddTool(string displayName, Func<GameItem, bool> func) =>
        AddTool(new CraftingCustomFilter(displayName, func));

    public CraftingRecipe AddMaterial(string displayName, Func<GameItem, bool> func) =>
        AddMaterial(new CraftingCustomFilter(displayName, func));

    // Custom filter methods with amount
    public CraftingRecipe AddTool(string displayName, int powerAmount, Func<GameItem, bool> func) =>
        AddTool(new CraftingCustomFilter(displayName, powerAmount, func));

    public CraftingRecipe AddMaterial(string displayName, int amount, Func<GameItem, bool> func) =>
        AddMaterial(new CraftingCustomFilter(displayName, amount, func));

    // Core add methods
    public CraftingRecipe AddTool(CraftingFilter filter)
    {
        requiredTools.Add(filter);
        return this;
    }

    public CraftingRecipe AddMaterial(CraftingFilter filter)
    {
        requiredMaterials.Add(filter);
        return this;
    }

    public CraftingRecipe SetDescription(string description)
    {
        this.description = new RichTextBuilder();
        this.description.Add(description);
        return this;
    }

    public CraftingRecipe SetDescription(RichTextBuilder description)
    {
        this.description = description;
        return this;
    }

    public CraftingRecipe SetCraftingFunc(Func<List<GameItem>, List<GameItem>, List<GameItem>> func)
    {
        this.craftFunc = func;
        return this;
    }

    /// <summary>
    /// The directory check runs once here and only logs a warning. The lambda looks the item up
    /// again on every craft and sets its amount, so output is built fresh each time.
    /// </summary>
    public CraftingRecipe SetCraftingConstantFunc(string itemIdentifier, int amount = 1)
    {
        if (!DirectoryMaster.Has<GameItem>(itemIdentifier)) Debug.LogWarning("Crafting output identifier '" + itemIdentifier + "' is not in item directory.");
        this.craftFunc = (tools, mats) =>
        {
            return new List<GameItem>() { DirectoryMaster.Item(itemIdentifier).SetAmount(amount) };
        };
        return this;
    }

    /// <summary>
    /// Each filter scans allItems on its own, so one item can appear under several filters. Tools
    /// collect every match. Materials stop once summed unitCount reaches the amount: needing 5 from
    /// stacks of 3, 4 and 6 collects 3 and 4 (7 units) and skips the 6.
    /// </summary>
    private List<(CraftingFilter filter, List<GameItem> items)> SortFilters(List<GameItem> allItems, List<CraftingFilter> requiredFilter, bool isAmount)
    {
        List<(CraftingFilter filter, List<GameItem> items)> result = new List<(CraftingFilter, List<GameItem>)>();

        foreach (CraftingFilter filter in requiredFilter)
        {
            List<GameItem> matchingItems = new List<GameItem>();
            int usedAmount = 0;

            foreach (GameItem item in allItems)
            {
                if (filter.Filter(item))
                {
                    if (isAmount)
                    {
                        // Items - based on amount
                        var amount = filter.amount < 0 ? 1 : filter.amount;
                        usedAmount += item.unitCount;
                        matchingItems.Add(item);
                        if (usedAmount >= amount) break;
                    }
                    else
                    {
                        matchingItems.Add(item);
                    }
                }
            }

            result.Add((filter, matchingItems));
        }

        return result;
    }

    public List<(CraftingFilter filter, List<GameItem> items)> FilterTools(List<GameItem> allItems) =>
        SortFilters(allItems, requiredTools, false);

    public List<(CraftingFilter filter, List<GameItem> items)> FilterMaterials(List<GameItem> allItems) =>
        SortFilters(allItems, requiredMaterials, true);

    /// <summary>
    /// Runs the same checks as Craft without changing any item or the counter.
    /// </summary>
    public bool CanCraft(List<GameItem> allItems)
    {
        if (remainingCraftAmount == 0) return false;
        var toolItems = FilterTools(allItems);
        var materialItems = FilterMaterials(allItems);

        if (!VerifyTools(toolItems)) return false;
        if (!VerifyMaterials(materialItems)) return false;

        return true;
    }

    /// <summary>
    /// A presence-only tool fails with no match. A powered tool passes only if its single best item
    /// holds enough energy. DefaultIfEmpty(0) makes an empty match list count as 0, so an amount of
    /// 0 passes even with nothing found.
    /// </summary>
    private static bool VerifyTools(List<(CraftingFilter filter, List<GameItem> items)> toolItems)
    {
        foreach (var (filter, items) in toolItems)
        {
            if(filter.amount < 0)
            {
                if (!items.Any()) 
                    return false;
            } 
            else
            {
                if (items.Select(item => PowerHelper.GetAvailableEnergyFromItem(item)).DefaultIfEmpty(0).Max() < filter.amount) return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Sums units across every matched stack for the filter, so several partial stacks can meet one
    /// requirement together.
    /// </summary>
    private static bool VerifyMaterials(List<(CraftingFilter filter, List<GameItem> items)> materialItems)
    {
        foreach (var (filter, items) in materialItems)
        {
            var amount = filter.amount < 0 ? 1 : filter.amount;

            int total = items.Select(gi => gi.unitCount).Sum();
            if (total < amount)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Skips filters, stock and consumption entirely and calls the output function with two empty
    /// lists.
    /// </summary>
    public List<GameItem> CraftWithoutMaterials()
    {
        return craftFunc?.Invoke(new List<GameItem>(), new List<GameItem>()) ?? new List<GameItem>();
    }

    /// <summary>
    /// Returns an empty list on any failed check, leaving items and the counter untouched.
    /// </summary>
    public List<GameItem> Craft(List<GameItem> allItems)
    {
        if (remainingCraftAmount == 0) return new List<GameItem>();

        var toolItems = FilterTools(allItems);
        var materialItems = FilterMaterials(allItems);

        if (!VerifyTools(toolItems)) return new List<GameItem>();
        if (!VerifyMaterials(materialItems)) return new List<GameItem>();

        List<GameItem> bToolItems = new List<GameItem>();
        List<GameItem> bMaterialItems = new List<GameItem>();

        foreach (var (_, items) in toolItems) bToolItems.AddRange(items);
        foreach (var (_, items) in materialItems) bMaterialItems.AddRange(items);

        // The output function runs before consumption, so it sees tools and materials with their
        // pre-craft amounts and energy.
        var craftingOutput = craftFunc?.Invoke(bToolItems, bMaterialItems) ?? new List<GameItem>();

        foreach (var (filter, items) in toolItems)
        {
            if (filter.amount < 0) continue;

            // Takes the first item in match order with enough energy, not the one with the most,
            // and removes only the required amount from it.
            var usedItem = items.Find(item => PowerHelper.GetAvailableEnergyFromItem(item) >= filter.amount);

            if (usedItem != null)
            {
                PowerHelper.TryRemoveEnergy(usedItem, filter.amount);
            }
        }

        // Consume materials
        foreach (var (filter, items) in materialItems)
        {
            // Drains stacks in match order. Needing 5 from stacks of 3 and 4 sets the first to 0
            // and destroys it, then leaves 2 in the second.
            int needed = filter.amount < 0 ? 1 : filter.amount;
            foreach (var item in items)
            {
                if (needed <= 0) break;

                int toUse = Math.Min(needed, item.unitCount);
                item.SetAmount(item.unitCount - toUse);
                needed -= toUse;

                if (item.unitCount <= 0)
                {
                    item.Destroy();
                }
            }
        }

        // An unlimited counter of -1 is never decremented.
        if (remainingCraftAmount > 0)
            remainingCraftAmount -= 1;

        return craftingOutput;
    }


    // --- Graph-Aware Methods ---

    public bool CanCraft(GraphNodeStorage input) => CanCraft(GraphUtils.FindAllChildrenType<GameItem>(input));

    /// <summary>
    /// Materials are consumed by Craft before the output is offered to the output storage. Any
    /// crafted item for which TryAcceptAll reports a positive value is returned so the caller can
    /// handle what did not fit.
    /// </summary>
    public List<GameItem> TryCraftInside(GraphNodeStorage input, GraphNodeStorage output)
    {
        var items = GraphUtils.FindAllChildrenType<GameItem>(input);
        var crafted = Craft(items);
        var error = new List<GameItem>();
        foreach (var item in crafted)
        {
            if (GraphUtils.TryAcceptAll(output, item) > 0) error.Add(item);
        }
        return error;
    }

    /// <summary>
    /// Builds the tooltip from the same filter results that Craft would use. It shows the
    /// description, the remaining counter when it is limited, tool status and material counts.
    /// </summary>
    public RichTextBuilder GetCraftingDetails(List<GameItem> allItems)
    {
        var toolItems = FilterTools(allItems);
        var materialItems = FilterMaterials(allItems);

        RichTextBuilder builder = new RichTextBuilder();

        builder.Add(description);
        builder.AddLine(" ");
        builder.AddLine(" ");

        if (remainingCraftAmount >= 0)
        {
            builder.AddLine("Remaining Attempts:", true, RenderHandler.ColorPalette.None, true, false, true);
            builder.AddLine(remainingCraftAmount.ToString(), true, remainingCraftAmount > 0 ? RenderHandler.ColorPalette.Green : RenderHandler.ColorPalette.Red);
            builder.AddLine(" ");
        }

        if (toolItems.Any())
        {
            builder.AddLine("Required Tools:", true, RenderHandler.ColorPalette.None, true, false, true);
        }
        foreach (var (filter, items) in toolItems)
        {
            if (filter.amount < 0)
            {
                if (items.Any())
                {
                    builder.Add("·", RenderHandler.ColorPalette.LightGreen).Add(filter.displayName).AddLine(" (Found)", true, RenderHandler.ColorPalette.LightGreen);
                }
                else
                {
                    builder.Add("·", RenderHandler.ColorPalette.LightRed).Add(filter.displayName).AddLine(" (Not Found)", true, RenderHandler.ColorPalette.LightRed);
                }
            } 
            else
            {
                if (items.Any())
                {
                    GameItem bestItem = null;
                    int bestValue = -1;

                    // Keeps the highest energy seen and stops once it exceeds the requirement.
                    // Items with no available energy are skipped, so bestValue stays -1 and is
                    // shown as 0.
                    foreach (var item in items)
                    {
                        if (PowerHelper.IsAvailableEnergyFromItem(item))
                        {
                            var val = PowerHelper.GetAvailableEnergyFromItem(item);
                            if (val > bestValue)
                            {
                                bestItem = item;
                                bestValue = val;
                            }
                            if (bestValue > filter.amount)
                            {
                                break;
                            }
                        }
                    }

                    if (bestValue < 0) bestValue = 0;

                    var amountString = bestValue + "/" + filter.amount;
                    // True when the best energy falls short, which selects red. For example, 40
                    // against an amount of 50 prints "40/50kW" in red.
                    var isEnough = bestValue < filter.amount;
                    var color = isEnough ? RenderHandler.ColorPalette.Red : RenderHandler.ColorPalette.Green;

                    var bestItemDisplayName = bestItem == null ? filter.displayName : bestItem.GetDisplayName();

                    builder.Add("·", color).Add(filter.displayName).AddLine(" (" + amountString + "kW)", true, color);

                } 
                else
                {
                    string amountString = "0/" + filter.amount;

                    builder.Add("·", RenderHandler.ColorPalette.LightRed).Add(filter.displayName).AddLine(" (" + amountString + "kW)", true, RenderHandler.ColorPalette.LightRed);
                }
            }
        }
        if (toolItems.Any())
        {
            builder.AddLine(" ");
        }

        builder.AddLine("Required Materials:", true, RenderHandler.ColorPalette.None, true, false, true);
        foreach (var (filter, items) in materialItems)
        {
            int required = filter.amount < 0 ? 1 : filter.amount;
            int actual = items.Select(gi => gi.unitCount).Sum();
            // Capped so a surplus still shows as met: having 7 units of a required 3 prints "3/3".
            if (actual > required) actual = required;

            var enough = actual >= required ? RenderHandler.ColorPalette.Green : RenderHandler.ColorPalette.Red;
            builder.Add("·", enough).Add(filter.displayName).AddLine(" (" + actual + "/" + required + ")", true, enough);
        }

        return builder;
    }

    /// <summary>
    /// Same layout as GetCraftingDetails with stock wording. Every tool is listed under "Required
    /// Power", and no material lines are added.
    /// </summary>
    public RichTextBuilder GetVendingDetails(List<GameItem> allItems)
    {
        var toolItems = FilterTools(allItems);
        var materialItems = FilterMaterials(allItems);

        RichTextBuilder builder = new RichTextBuilder();

        builder.Add(description);
        builder.AddLine(" ");
        builder.AddLine(" ");

        if (remainingCraftAmount >= 0)
        {
            builder.AddLine("Remaining Stock:", true, RenderHandler.ColorPalette.None, true, false, true);
            builder.AddLine(remainingCraftAmount.ToString(), true, remainingCraftAmount > 0 ? RenderHandler.ColorPalette.Green : RenderHandler.ColorPalette.Red);
            builder.AddLine(" ");
        }

        builder.AddLine("Required Power:", true, RenderHandler.ColorPalette.None, true, false, true);

        foreach (var (filter, items) in toolItems)
        {
            if (filter.amount < 0)
            {
                if (items.Any())
                {
                    builder.Add("·", RenderHandler.ColorPalette.LightGreen).Add(filter.displayName).AddLine(" (Found)", true, RenderHandler.ColorPalette.LightGreen);
                }
                else
                {
                    builder.Add("·", RenderHandler.ColorPalette.LightRed).Add(filter.displayName).AddLine(" (Not Found)", true, RenderHandler.ColorPalette.LightRed);
                }
            }
            else
            {
                if (items.Any())
                {
                    GameItem bestItem = null;
                    int bestValue = -1;

                    foreach (var item in items)
                    {
                        if (PowerHelper.IsAvailableEnergyFromItem(item))
                        {
                            var val = PowerHelper.GetAvailableEnergyFromItem(item);
                            if (val > bestValue)
                            {
                                bestItem = item;
                                bestValue = val;
                            }
                            if (bestValue > filter.amount)
                            {
                                break;
                            }
                        }
                    }

                    if (bestValue < 0) bestValue = 0;

                    var amountString = bestValue + "/" + filter.amount;
                    var isEnough = bestValue < filter.amount;
                    var color = isEnough ? RenderHandler.ColorPalette.Red : RenderHandler.ColorPalette.Green;

                    var bestItemDisplayName = bestItem == null ? filter.displayName : bestItem.GetDisplayName();

                    // Unlike the crafting tooltip, the line names the best energy item found,
                    // falling back to the filter's name.
                    builder.Add("·", color).Add(bestItemDisplayName).AddLine(" (" + amountString + "kW)", true, color);
                }
                else
                {
                    string amountString = "0/" + filter.amount;

                    builder.Add("·", RenderHandler.ColorPalette.LightRed).Add(filter.displayName).AddLine(" (" + amountString + "kW)", true, RenderHandler.ColorPalette.LightRed);
                }
            }
        }

        builder.AddLine(" ");

        return builder;
    }
}
