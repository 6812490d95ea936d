/*
 * Sets up crafting and vending behaviour on a game item. Each Init method tags the item, and the
 * two table variants also build a machinery window with three panels: an input inventory, a recipe
 * description above two buttons, and an output slot. The chosen recipe and its preview item live
 * in locals captured by the button closures, so each table keeps its own selection. Choosing opens
 * an item picker built from recipe previews and refreshes the description, and crafting moves the
 * result from the input into the output slot. Each Init returns the item's recipe manager, reusing
 * one of the right type or creating and storing a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class CraftingHelper
{
    /// <summary>
    /// Tags enabled on items: Table marks crafting and vending machines, and Blueprint marks items
    /// set up by InitCraftingBlueprint.
    /// </summary>
    public enum CraftingTags
    {
        Table,
        Blueprint
    }



    /// <summary>
    /// Reuses the item's recipe manager when it is already a CraftingRecipeManager and creates and
    /// stores one when none is set. If a manager of another type is present, it returns null before
    /// the Blueprint tag is enabled, so the item keeps no new tag.
    /// </summary>
    public static CraftingRecipeManager InitCraftingBlueprint(GameItem item)
    {
        CraftingRecipeManager mana;
        if (item.recipeManager == null) {
            mana = new();
            item.recipeManager = mana;
        } else 
        if (item.recipeManager is CraftingRecipeManager mana2) {
            mana = mana2;
        } else {
            return null;
		}

        item.EnableTag<CraftingTags>(CraftingTags.Blueprint);

        return mana;
    }
    public static CraftingRecipeManager InitCraftingTable(GameItem item)
    {

        item.EnableTag<CraftingTags>(CraftingTags.Table);

        PixelWindow window = new(true, null, WindowStyle.Machinery);
        item.SetContentWindow(window);        

        // Sizes are in character cells and are turned into pixels with the current font metrics.
        // The input grid is 10 by 16 cells, and the description is 30 wide and 13 tall, which
        // leaves 3 of the 16 rows for the buttons. Each button takes half the description width,
        // 15 cells.
        int width = 10;
        int height = 16;
        int recipeDescriptionWidth = 30;
        int recipeDescriptionHeight = height - 3;
        int buttonHeight = 3;
        int halfDescriptionWidth = recipeDescriptionWidth / 2;



        GameGridInventory inputInventory = new(width, height);
        // TryCraftInside places its results in this output slot, and player insertion into it is
        // blocked further down.
        GameSlotInventory outputSlot = new(3, 3);


        ScrollableRichTextElement recipeDescription = new ScrollableRichTextElement(true, true);
        recipeDescription.ResizePixels(UISettings.current.fontWidth * recipeDescriptionWidth, UISettings.current.fontHeight * recipeDescriptionHeight);
        MachineryButton recipeCraftButton = new MachineryButton("Craft");
        MachineryButton searchRecipeButton = new MachineryButton("Choose");
        // Craft stays disabled until updateRecipeDescription finds a selected recipe whose
        // CanCraft accepts the current input items.
        recipeCraftButton.Disable();

        MachineryPanelRow menus = new MachineryPanelRow();
        window.Attach(menus);

        GridPixelElement recipeColumn = new(1, 2);
        GridPixelElement recipeButtons = new(2, 1);

        recipeColumn.Attach(recipeDescription);
        // The button row goes in as the column's second cell, with a height of buttonHeight font
        // rows.
        recipeColumn.Attach(recipeButtons, 0, UISettings.current.fontHeight * buttonHeight);

        recipeButtons.Attach(searchRecipeButton, UISettings.current.fontWidth * halfDescriptionWidth, 0);
        recipeButtons.Attach(recipeCraftButton, UISettings.current.fontWidth * halfDescriptionWidth, 0);


        menus.Add(MachineHelper.Panel(null, inputInventory, "input", true));
        menus.Add(new MachineryPanel((string)null, recipeColumn, "recipe"));
        menus.Add(MachineHelper.Panel(null, outputSlot, "output", true));

        // Shared state of this table's closures: the chooser callback sets both together, and the
        // description refresh and the Craft button read them.
        CraftingRecipe? selectedRecipe = null;
        GameItem? selectedItem = null;

        CraftingRecipeManager mana;
        // Same reuse-or-create rule as InitCraftingBlueprint, with null returned for a manager of
        // another type.
        if (item.recipeManager == null) {
            mana = new();
            item.recipeManager = mana;
        } else 
        if (item.recipeManager is CraftingRecipeManager mana2) {
            mana = mana2;
        } else {
            return null;
		}

        // Recomputes the Craft button state and the description from the live input contents. It
        // runs after each choice and, through AddInventoryStateChangeAction, whenever the window's
        // inventories change. With no selection, the output slot's background preview is cleared.
        // With a selection, the description shows the item name followed by the recipe's crafting
        // details for the current items.
        Action updateRecipeDescription = () =>
        {

            var items = GraphUtils.FindAllChildrenType<GameItem>(inputInventory);

            // CanCraft is skipped when no recipe is selected, and the resulting null counts as
            // false.
            if (selectedRecipe?.CanCraft(items) ?? false) {
                recipeCraftButton.Enable();
            } else {
                recipeCraftButton.Disable();
            }

            if (selectedItem != null && selectedRecipe != null) {
                RichTextBuilder builder = new(100);
                builder.AddLine(selectedItem.GetDisplayName(), true, RenderHandler.ColorPalette.None, true, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
                builder.Add(selectedRecipe.GetCraftingDetails(items)!);
                recipeDescription.SetRichText(builder);            
                // The output slot shows a faded sprite of the chosen result as a hint of what will
                // be crafted.
                outputSlot.SetBackgroundFadeSprite(selectedItem.spriteAtlasPath, selectedItem.spritePath);
            } else {
                outputSlot.ClearBackgroundSprite();
            }
        };

        searchRecipeButton.SetCallback(() => {

            // Builds the picker from preview items: every item that CraftWithoutMaterials returns,
            // for every recipe, becomes a key mapped back to its recipe. Dictionary.Add throws if
            // the same item instance appears twice.
            List<CraftingRecipe> recipes = item.FindAllRecipes();
            Dictionary<GameItem, CraftingRecipe> recipeDict = new();

            foreach (var recipe in recipes) {
                recipe.CraftWithoutMaterials().ForEach(ai => {                
                    recipeDict.Add(ai, recipe);
                });
            }    
            
            foreach (var (ai, recipe) in recipeDict) {           

                // Preview items get SetAllMayFalse and the choice preview tag, then are renamed
                // for the picker. A recipe's customName wins; otherwise the name reads like
                // "Craft: Plank (x4)" when unitCount is 4, with no count suffix for a single unit.
                ai.SetAllMayFalse();
                ai.EnableTag("CHOICE_PREVIEW_TAG", false);
                if (recipe.customName != null) {
                    ai.name = recipe.customName;
                } else {            
                    ai.name = "Craft: " + ai.GetDisplayName();
                    if (ai.unitCount > 1) {
                        ai.name += " (x"+ai.unitCount+")";
                    }
                }
            }

            OverlayHandler.current.ShowChooseItem(recipeDict.Keys.ToList(), "Choose Item", (as_) => {
                // GetValueOrDefault yields null for an item that is not a key, which leaves the
                // Craft button disabled.
                selectedRecipe = recipeDict.GetValueOrDefault(as_);
                selectedItem = as_;
                updateRecipeDescription();
            });

        });
        recipeCraftButton.SetCallback(() => {

            // Crafting runs only when a result is selected and the output slot is empty, so a new
            // result never lands on top of an earlier one.
            if (selectedItem != null && selectedRecipe != null && outputSlot.childItems.Count() < 1)
            {
                // to temporarly make panel allow inventory input
                outputSlot.mayInventoryAddItemFunc = (_,_) => { return true; };
                // The slot is opened only around this call, so TryCraftInside can insert the
                // result while players still cannot drop items into the output.
                selectedRecipe.TryCraftInside(inputInventory, outputSlot);
                outputSlot.mayInventoryAddItemFunc = (_,_) => { return false; };
            }
        });

        // By default the output slot refuses all additions, and only the Craft button lifts this
        // for the duration of one craft.
        outputSlot.mayInventoryAddItemFunc = (_,_) => { return false; };
        window.AddInventoryStateChangeAction(updateRecipeDescription);

        return mana;
    }
    

    /// <summary>
    /// Same window, selection and craft flow as InitCraftingTable, with vending wording. The input
    /// is a slot inventory with an energy credit background instead of a grid, the description uses
    /// GetVendingDetails, and preview names start with "Vend:". The manager must be a
    /// VendingRecipeManager, and a manager of another type makes it return null.
    /// </summary>
    public static VendingRecipeManager InitVendingTable(GameItem item)
    {

        item.EnableTag<CraftingTags>(CraftingTags.Table);

        PixelWindow window = new(true, null, WindowStyle.Machinery);
        item.SetContentWindow(window);        

        int height = 16;
        int recipeDescriptionWidth = 30;
        int recipeDescriptionHeight = height - 3;
        int buttonHeight = 3;
        int halfDescriptionWidth = recipeDescriptionWidth / 2;



        GameSlotInventory inputInventory = new GameSlotInventory().SetBackgroundFadeSprite("Items/itematlas", "energy_credit", 0.5f, 0.5f);
        GameSlotInventory outputSlot = new(3, 3);


        ScrollableRichTextElement recipeDescription = new ScrollableRichTextElement(true, true);
        recipeDescription.ResizePixels(UISettings.current.fontWidth * recipeDescriptionWidth, UISettings.current.fontHeight * recipeDescriptionHeight);
        MachineryButton recipeCraftButton = new MachineryButton("Purchase");
        MachineryButton searchRecipeButton = new MachineryButton("Select");
        recipeCraftButton.Disable();

        MachineryPanelRow menus = new MachineryPanelRow();
        window.Attach(menus);

        GridPixelElement recipeColumn = new(1, 2);
        GridPixelElement recipeButtons = new(2, 1);

        recipeColumn.Attach(recipeDescription);
        recipeColumn.Attach(recipeButtons, 0, UISettings.current.fontHeight * buttonHeight);

        recipeButtons.Attach(searchRecipeButton, UISettings.current.fontWidth * halfDescriptionWidth, 0);
        recipeButtons.Attach(recipeCraftButton, UISettings.current.fontWidth * halfDescriptionWidth, 0);


        menus.Add(MachineHelper.Panel(null, inputInventory, "input", true));
        menus.Add(new MachineryPanel((string)null, recipeColumn, "recipe"));
        menus.Add(MachineHelper.Panel(null, outputSlot, "output", true));

        CraftingRecipe? selectedRecipe = null;
        GameItem? selectedItem = null;

        VendingRecipeManager? mana = null;
        if (item.recipeManager == null) {
            mana = new();
            item.recipeManager = mana;
        } else 
        if (item.recipeManager is VendingRecipeManager mana2) {
            mana = mana2;
        } else {
            return null;
		}

        Action updateRecipeDescription = () =>
        {

            var items = GraphUtils.FindAllChildrenType<GameItem>(inputInventory);

            if (selectedRecipe?.CanCraft(items) ?? false) {
                recipeCraftButton.Enable();
            } else {
                recipeCraftButton.Disable();
            }

            if (selectedItem != null && selectedRecipe != null) {
                RichTextBuilder builder = new(100);
                builder.AddLine(selectedItem.GetDisplayName(), true, RenderHandler.ColorPalette.None, true, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
                builder.Add(selectedRecipe.GetVendingDetails(items)!);
                recipeDescription.SetRichText(builder);            
                outputSlot.SetBackgroundFadeSprite(selectedItem.spriteAtlasPath, selectedItem.spritePath);
            } else {
                outputSlot.ClearBackgroundSprite();
            }
        };

        searchRecipeButton.SetCallback(() => {

            List<CraftingRecipe> recipes = item.FindAllRecipes();
            Dictionary<GameItem, CraftingRecipe> recipeDict = new();

            foreach (var recipe in recipes) {
                // Each preview item maps back to the recipe that produced it, so the chooser
                // callback can find the recipe to purchase from.
                recipe.CraftWithoutMaterials().ForEach(ai => {                
                    recipeDict.Add(ai, recipe);
                });
            }    
            
            foreach (var (ai, recipe) in recipeDict) {           

                ai.SetAllMayFalse();
                ai.EnableTag("CHOICE_PREVIEW_TAG", false);
                if (recipe.customName != null) {
                    ai.name = recipe.customName;
                } else {            
                    ai.name = "Vend: " + ai.GetDisplayName();
                    if (ai.unitCount > 1) {
                        ai.name += " (x"+ai.unitCount+")";
                    }
                }
            }

            OverlayHandler.current.ShowChooseItem(recipeDict.Keys.ToList(), "Choose Item", (as_) => {
                selectedRecipe = recipeDict.GetValueOrDefault(as_);
                selectedItem = as_;
                updateRecipeDescription();
            });

        });
        recipeCraftButton.SetCallback(() => {

            if (selectedItem != null && selectedRecipe != null && outputSlot.childItems.Count() < 1)
            {
                // to temporarly make panel allow inventory input
                outputSlot.mayInventoryAddItemFunc = (_,_) => { return true; };
                // Purchase uses the same TryCraftInside path, taking what the recipe requires from
                // the input slot.
                selectedRecipe.TryCraftInside(inputInventory, outputSlot);
                outputSlot.mayInventoryAddItemFunc = (_,_) => { return false; };
            }
        });

        outputSlot.mayInventoryAddItemFunc = (_,_) => { return false; };
        window.AddInventoryStateChangeAction(updateRecipeDescription);

        return mana;
    }

}
