/*
 * Static factories that build the game's pop-up windows for containers, machines and readable
 * items. Each method creates a PixelWindow, nests GridPixelElement layout grids inside it, fills
 * them with TagElement labels, slot or grid inventories and buttons, and attaches the outermost
 * grid to the window. It then returns the window together with the inventories and buttons a
 * caller needs, so the caller can bind behaviour such as button clicks or inventory contents.
 * There are no static fields and no shared state, and each call builds a fresh set of objects. The
 * only logic beyond layout is in the inventory callbacks: item filters, constant slot priorities
 * and the seat-tag handlers in CreatePassengerSlot.
 */
using System;
using QFSW.QC;
using QFSW.QC.Actions;
using UnityEngine;

/// <summary>
/// Has no fields, and every member is a static method that works on its own, so the methods can be
/// called in any order.
/// </summary>
public class DirectoryUtils {
    /// <summary>
    /// Builds a single width×height grid inventory inside a Machinery-style window, with no layout
    /// grid in between. The inventory is returned typed as the GameInventory base, so a caller
    /// needing grid-specific members must cast it; CreateGridWindow returns the same shape already
    /// typed as GameGridInventory.
    /// </summary>
    public static (PixelWindow,GameInventory) CreateInventoryWindow(int width, int height, bool isDraggable = true) {
        PixelWindow window = new PixelWindow(isDraggable, null, WindowStyle.Machinery);
        // SetMachineryStyle is chained in the declaration, and its result is assigned back as a
        // GameGridInventory, so the window's Machinery style and the inventory's style match.
        GameGridInventory inv = new GameGridInventory(width, height).SetMachineryStyle();

        window.Attach(inv);
        
        return (window, inv);
    }
    
    /// <summary>
    /// Builds one seat slot and returns it unattached, so the caller places it;
    /// CreatePassengerCabinWindow calls this four times. The slot accepts only character items, has
    /// a constant priority of 3 for a pilot seat or 2 otherwise, and, when countAsSeat is true,
    /// keeps the GCI_SEATED_IN_SHIP_TAG tag on a character only while it sits in the slot.
    /// </summary>
    public static GameSlotInventory CreatePassengerSlot(bool countAsSeat=true, bool isPilotSeat=false) {
        // Uses the same string pair and the same two false flags as the Patient slot in
        // CreateAutonomousMedicalSystemWindow, so both slots look and behave alike at
        // construction.
        GameSlotInventory completeInv = new GameSlotInventory("Items/characteratlas", "character_outline", false, false);                        
        // The filter ignores the inventory argument and tests only the item's runtime type: a
        // GameCharacterItem or a subclass of it gives true, and any other GameItem gives false.
        completeInv.mayInventoryAddItemFunc = delegate(GameItem item, GameInventory inv) {
            return item is GameCharacterItem;
        };
                        
        // The priority delegates ignore all three arguments and return a constant, so a pilot seat
        // always reports 3 and a passenger seat always reports 2, whatever item is offered.
        if (isPilotSeat) {
            completeInv.slotPriorityFunc = delegate(GameItem item, GameInventory inv,SlotMarker marker) { return 3; };
        } else {
            completeInv.slotPriorityFunc = delegate(GameItem item, GameInventory inv,SlotMarker marker) { return 2; };
        }
        
        // With countAsSeat false, no add or remove handlers are attached, so a character placed
        // here never gets the seat tag from this slot.
        if (countAsSeat) {
            // Delegate.Combine appends the new handler to the existing invocation list, so
            // handlers already on onSlotAddItemEndFunc keep running. If the field is null, the
            // result is just the new delegate. The cast is needed because Combine returns the
            // untyped Delegate.
            completeInv.onSlotAddItemEndFunc = (Action<GameItem, GameInventory, SlotMarker>)Delegate.Combine(completeInv.onSlotAddItemEndFunc, new Action<GameItem, GameInventory, SlotMarker>(delegate(GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
            {
                // The hook receives a plain GameItem, so the type check limits the tag change to
                // characters however the item reached the slot.
                if (addedItem is GameCharacterItem) {
                    addedItem.EnableTag("GCI_SEATED_IN_SHIP_TAG",false);;
                }
            }));
            // Mirrors the add handler. Both handlers must use exactly the same tag string: for
            // example, a character dropped into the seat gets the tag enabled, and dragging it out
            // disables it again. If the strings differed, the tag would stay set after the
            // character left.
            completeInv.onSlotRemoveItemEndFunc = (Action<GameItem, GameInventory, SlotMarker>)Delegate.Combine(completeInv.onSlotRemoveItemEndFunc, new Action<GameItem, GameInventory, SlotMarker>(delegate(GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
            {
                if (addedItem is GameCharacterItem) {
                    addedItem.DisableTag("GCI_SEATED_IN_SHIP_TAG",false);;
                }
            }));
        }
        
        return completeInv;
    }
    
    /// <summary>
    /// Places two independent grid inventories of the same width×height side by side in a 2×1 grid
    /// inside a Classic-style window. It returns both so the caller can fill each one separately.
    /// </summary>
    public static (PixelWindow,GameInventory,GameInventory) CreateDoubleInventoryWindow(int width, int height, bool isDraggable = true) {
        PixelWindow window = new PixelWindow(isDraggable, null,WindowStyle.Classic);
        // Unlike most layouts here, horizontal centring is turned off explicitly for this
        // container.
        GridPixelElement container = new GridPixelElement(sizeX: 2, sizeY: 1,isHorCentered: false);
        GameGridInventory inv1 = new GameGridInventory(width, height);
        GameGridInventory inv2 = new GameGridInventory(width, height);

        // Both inventories are attached with no numeric arguments, unlike later methods that pass
        // two or four integers to Attach.
        container.Attach(inv1);
        container.Attach(inv2);

        window.Attach(container);
        
        return (window,inv1,inv2);
    }
    
        
    /// <summary>
    /// Builds a two-column dispenser window. The left column has the "Machine Output" label over a
    /// slot, and the right column has the "Energy Credit" label, a second slot and the Dispence
    /// button. No click handler is set here, so the caller must bind the returned button.
    /// </summary>
    public static (PixelWindow,GameSlotInventory,GameSlotInventory,ButtonElement) CreatePasteDispencerWindow() {
        PixelWindow window = new PixelWindow();
        GridPixelElement mainGrid = new GridPixelElement(sizeX: 2, sizeY: 1,isHorCentered: true);
        // Each column grid is sized to its child count: the left grid is 1×2 for a label and a
        // slot, and the right grid is 1×3 for a label, a slot and the button.
        GridPixelElement leftGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);
        GridPixelElement rightGrid = new GridPixelElement(sizeX: 1, sizeY: 3,isHorCentered: true);

        // The slot in the left column is labelled "Machine Output" even though the variable is
        // called inputTag.
        TagElement inputTag = new TagElement( contextName: null).SetText("Machine Output", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);
        TagElement energyTag = new TagElement( contextName: null).SetText("Energy Credit", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);


        // Both slots are built with the parameterless constructor, so they have no item filter or
        // priority delegate set here.
        GameSlotInventory inv = new GameSlotInventory();
        GameSlotInventory energyItem = new GameSlotInventory();
        var dispenceButton = new ButtonElement("Dispence");
        
        leftGrid.Attach(inputTag,10,10);
        leftGrid.Attach(inv,10,10);
        
        rightGrid.Attach(energyTag,10,10);
        rightGrid.Attach(energyItem,10,10);
        rightGrid.Attach(dispenceButton,10,10);

        // Each column grid is filled before it is attached to mainGrid, and mainGrid is attached
        // to the window last.
        mainGrid.Attach(leftGrid,100,100);
        mainGrid.Attach(rightGrid,100,100);
        
        window.Attach(mainGrid);
        
        // Callers deconstruct this tuple by position. inv and energyItem are both
        // GameSlotInventory, so swapping them would still compile but would hand the caller the
        // wrong slot.
        return (window,inv,energyItem,dispenceButton);
    }
    
    public static (PixelWindow,GameGridInventory) CreateBookWindow() {
        PixelWindow window = new PixelWindow(true, null, WindowStyle.Machinery);
        GameGridInventory inv = new GameGridInventory(10, 10).SetMachineryStyle();

        window.Attach(inv);
        
        return (window,inv);
    }
    
    public static (PixelWindow,GameGridInventory) CreateGridWindow(int x,int y) {
        PixelWindow window = new PixelWindow(true, null, WindowStyle.Machinery);
        GameGridInventory inv = new GameGridInventory(x, y).SetMachineryStyle();

        window.Attach(inv);
        
        return (window, inv);
    }
    
    /// <summary>
    /// Builds a two-column window. The first column stacks the "Liquid Container" label over its
    /// slot. The second column holds leftGrid, which stacks the energy label and slot (tempGrid2)
    /// above rightGrid, and rightGrid holds the "Fill Bottle" and "Drink" buttons. Despite its
    /// name, leftGrid ends up as the second, right-hand column of mainGrid.
    /// </summary>
    public static (PixelWindow,GameSlotInventory,GameSlotInventory,ButtonElement,ButtonElement) CreateWaterFountainWindow() {
        PixelWindow window = new PixelWindow();
        GridPixelElement mainGrid = new GridPixelElement(sizeX: 2, sizeY: 1,isHorCentered: true);
        GridPixelElement leftGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);
        GridPixelElement rightGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);
        GameSlotInventory inv = new GameSlotInventory();
        GameSlotInventory energyItem = new GameSlotInventory();

        // tempGrid and tempGrid2 are each 1×2 so they can hold one label and one slot.
        GridPixelElement tempGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);
        GridPixelElement tempGrid2 = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);

        TagElement inputTag = new TagElement( contextName: null).SetText("Liquid Container", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);
        TagElement energyTag = new TagElement( contextName: null).SetText("Energy Credit", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);

        
        tempGrid.Attach(inputTag,10,10);
        tempGrid.Attach(inv,10,10);
        
        tempGrid2.Attach(energyTag,10,10);
        tempGrid2.Attach(energyItem,10,10);
        
        mainGrid.Attach(tempGrid,100,100);
        // leftGrid is attached to mainGrid here and only filled with tempGrid2 and rightGrid
        // afterwards, through the same object reference.
        mainGrid.Attach(leftGrid,100,100);
        
        leftGrid.Attach(tempGrid2);
        leftGrid.Attach(rightGrid,0,25);
        
        var fillButton = new ButtonElement("Fill Bottle");
        var drinkButton = new ButtonElement("Drink");
        
        rightGrid.Attach(fillButton,0,15);
        rightGrid.Attach(drinkButton,0,15);

        window.Attach(mainGrid);
        
        // fillButton and drinkButton share a type, so their positions in the tuple are the only
        // thing telling them apart for callers.
        return (window,inv,energyItem,fillButton,drinkButton);
    }
    
    /// <summary>
    /// Builds a loot window. The first column holds the "Loot" label over a single slot, and the
    /// second column nests leftGrid, then rightGrid, then the "Search" button. The caller receives
    /// the slot and the button, and must bind the search behaviour itself.
    /// </summary>
    public static (PixelWindow,GameSlotInventory,ButtonElement) CreateTrashPileWindow() {
        PixelWindow window = new PixelWindow();
        GridPixelElement mainGrid = new GridPixelElement(sizeX: 2, sizeY: 1,isHorCentered: true);
        GridPixelElement leftGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);
        GridPixelElement rightGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);
        GameSlotInventory inv = new GameSlotInventory();
        // The slot gets a faded scrap-metal background sprite, using the same 0.5f, 0.5f values as
        // the injector pouch slots.
        inv.SetBackgroundFadeSprite("Items/items_material", "scrap_metal",0.5f,0.5f);

        GridPixelElement tempGrid3 = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);

        TagElement inputTag = new TagElement( contextName: null).SetText("Loot", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);
        
        tempGrid3.Attach(inputTag,10,10);
        tempGrid3.Attach(inv,10,10);
        
        mainGrid.Attach(tempGrid3,100,100);
        mainGrid.Attach(leftGrid,100,100);
        
        leftGrid.Attach(rightGrid,0,25);
        
        var fillButton = new ButtonElement("Search");
        
        rightGrid.Attach(fillButton,0,15);

        window.Attach(mainGrid);
        
        return (window,inv,fillButton);
    }
    
    /// <summary>
    /// Nests three single-column grids down to tempGrid2Prime, which stacks a "Spawn" button above
    /// a 10×10 grid inventory. Both are returned so the caller decides what pressing Spawn puts
    /// into the grid.
    /// </summary>
    public static (PixelWindow,GameGridInventory,ButtonElement) CreateIntelSpawnerWindow() {
        PixelWindow window = new PixelWindow();
        GridPixelElement mainGrid = new GridPixelElement(sizeX: 1, sizeY: 1,isHorCentered: true);
        GridPixelElement rightGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);
        GridPixelElement tempGrid2Prime = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);
        GameGridInventory inv = new GameGridInventory(10,10);
        
        mainGrid.Attach(rightGrid,100,100);
        
        rightGrid.Attach(tempGrid2Prime,0,25);
        
        var fillButton = new ButtonElement("Spawn");
        
        tempGrid2Prime.Attach(fillButton,0,15);
        tempGrid2Prime.Attach(inv,0,15);

        window.Attach(mainGrid);
        
        return (window,inv,fillButton);
    }
    
    /// <summary>
    /// Builds exactly the same structure as CreateIntelSpawnerWindow, including the "Spawn" button
    /// text. A change to one layout does not carry over to the other.
    /// </summary>
    public static (PixelWindow,GameGridInventory,ButtonElement) CreateEventDebuggerWindow() {
        PixelWindow window = new PixelWindow();
        GridPixelElement mainGrid = new GridPixelElement(sizeX: 1, sizeY: 1,isHorCentered: true);
        GridPixelElement rightGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);
        GridPixelElement tempGrid2Prime = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: true);
        GameGridInventory inv = new GameGridInventory(10,10);
        
        mainGrid.Attach(rightGrid,100,100);
        
        rightGrid.Attach(tempGrid2Prime,0,25);
        
        var fillButton = new ButtonElement("Spawn");
        
        tempGrid2Prime.Attach(fillButton,0,15);
        tempGrid2Prime.Attach(inv,0,15);

        window.Attach(mainGrid);
        
        return (window,inv,fillButton);
    }
    
    /// <summary>
    /// Puts an empty-constructed slot inventory next to a width×height grid inventory in a 2×1
    /// container, with centring controlled by isCentered. The tuple types both as GameInventory, so
    /// a caller needing slot- or grid-specific members must cast.
    /// </summary>
    public static (PixelWindow,GameInventory,GameInventory) CreateDoubleInventoryWindowSlotInput(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth=150) {
        PixelWindow window = new PixelWindow(isDraggable, null,WindowStyle.Classic);
        GridPixelElement container = new GridPixelElement(sizeX: 2, sizeY: 1,isHorCentered: isCentered);
        GameSlotInventory inv1 = new GameSlotInventory();
        GameGridInventory inv2 = new GameGridInventory(width, height);

        // Only the slot is given the minWidth argument, which defaults to 150; the grid is
        // attached with just its two integers.
        container.Attach(inv1,0,0,minWidth,0);
        container.Attach(inv2,1,0);

        window.Attach(container);
        
        return (window,inv1,inv2);
    }
    
    
    /// <summary>
    /// Builds a two-column equipment window. One column has the "Modules" label over an 8×2 grid,
    /// and the other has the "Battery" label over a single slot. The grid size here comes from the
    /// literals, not from the width and height arguments.
    /// </summary>
    public static (PixelWindow,GameInventory,GameInventory) CreateEquipmentWindow(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth=150) {
        PixelWindow window = new PixelWindow(isDraggable, null,WindowStyle.Classic);
        GridPixelElement mainContainer = new GridPixelElement(sizeX: 2, sizeY: 1,isHorCentered: isCentered);
        
        TagElement tagModules= new TagElement( contextName: null).SetText("Modules", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);
        // The variable is named tagMultiTool, but the label text the player sees is "Battery".
        TagElement tagMultiTool= new TagElement( contextName: null).SetText("Battery", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);

        GameGridInventory Inventory1 = new GameGridInventory(8,2);
        GameSlotInventory Inventory2 = new GameSlotInventory();

        GridPixelElement tempGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: isCentered);

        tempGrid.Attach(tagModules,0,0,minWidth,0);
        tempGrid.Attach(Inventory1,0,1,minWidth,0);
        
        GridPixelElement tempGrid2 = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: isCentered);

        tempGrid2.Attach(tagMultiTool,0,0,minWidth,0);
        tempGrid2.Attach(Inventory2,0,1,minWidth,0);
        

        // The Battery column is the only one attached with minWidth as an extra argument.
        mainContainer.Attach(tempGrid, 1,0);
        mainContainer.Attach(tempGrid2, 1,0,minWidth);

        window.Attach(mainContainer);
        
        return (window,Inventory1,Inventory2);
    }

    /// <summary>
    /// Builds a window holding only the "Modules" label over an 8×2 grid, and returns the grid.
    /// </summary>
    public static (PixelWindow,GameInventory) CreateModuleInv(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth=150) {
        PixelWindow window = new PixelWindow(isDraggable, null,WindowStyle.Classic);
        GridPixelElement mainContainer = new GridPixelElement(sizeX: 1, sizeY: 1,isHorCentered: isCentered);
        GridPixelElement tempGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: isCentered);

        TagElement tagModules= new TagElement( contextName: null).SetText("Modules", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);
        
        GameGridInventory window1Left = new GameGridInventory(8,2);
        // This priority delegate returns 2 for every item, the same constant used by the passenger
        // seats and by the module grids in the other machine windows.
        window1Left.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid.Attach(tagModules,0,0,minWidth,0);
        tempGrid.Attach(window1Left,0,1,minWidth,0);
        
        mainContainer.Attach(tempGrid, 1,0);

        window.Attach(mainContainer);
        
        return (window,window1Left);
    }

    /// <summary>
    /// Builds two labelled 8×2 grids side by side, "Modules" and "Nav Disks", each given the
    /// constant priority 2, and returns them in that order.
    /// </summary>
    public static (PixelWindow,GameInventory,GameInventory) CreateNavSystemWindow(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth=150) {
        PixelWindow window = new PixelWindow(isDraggable, null,WindowStyle.Classic);
        GridPixelElement mainContainer = new GridPixelElement(sizeX: 2, sizeY: 1,isHorCentered: isCentered);
        GridPixelElement tempGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: isCentered);

        TagElement tagModules= new TagElement( contextName: null).SetText("Modules", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);
        
        GameGridInventory window1Left = new GameGridInventory(8,2);
        window1Left.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid.Attach(tagModules,0,0,minWidth,0);
        tempGrid.Attach(window1Left,0,1,minWidth,0);
        
        mainContainer.Attach(tempGrid, 1,0);

        GridPixelElement tempGrid2 = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: isCentered);

        TagElement navTags= new TagElement( contextName: null).SetText("Nav Disks", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);
        
        GameGridInventory window1Right = new GameGridInventory(8,2);
        window1Right.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid2.Attach(navTags,0,0,minWidth,0);
        tempGrid2.Attach(window1Right,0,1,minWidth,0);
        
        // The Nav Disks column is attached with the integers 2,0, while the Modules column uses
        // 1,0.
        mainContainer.Attach(tempGrid2, 2,0);

        window.Attach(mainContainer);
        
        return (window,window1Left,window1Right);
    }

    /// <summary>
    /// Builds a machine window with the 8×2 "Modules" grid in one column and a single "Fuel Intake"
    /// slot in the other, both at constant priority 2, inside a main grid declared with three
    /// columns.
    /// </summary>
    public static (PixelWindow,GameInventory,GameInventory) CreatePropulsionSystemWindow(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth=150) {
        PixelWindow window = new PixelWindow(isDraggable, null,WindowStyle.Classic);
        GridPixelElement mainContainer = new GridPixelElement(sizeX: 3, sizeY: 1,isHorCentered: isCentered);
        GridPixelElement tempGrid = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: isCentered);

        TagElement tagModules= new TagElement( contextName: null).SetText("Modules", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);
        
        GameGridInventory window1Left = new GameGridInventory(8,2);
        window1Left.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid.Attach(tagModules,0,0,minWidth,0);
        tempGrid.Attach(window1Left,0,1,minWidth,0);
        
        mainContainer.Attach(tempGrid, 1,0);

        GridPixelElement tempGrid2 = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: isCentered);

        TagElement tagPower = new TagElement( contextName: null).SetText("Fuel Intake", contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);
        
        GameSlotInventory fuelSlot = new GameSlotInventory();
        fuelSlot.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid2.Attach(tagPower,0,0,minWidth,0);
        tempGrid2.Attach(fuelSlot,0,1,minWidth,0);
        
        mainContainer.Attach(tempGrid2, 1,0,minWidth,0);


        window.Attach(mainContainer);
        
        return (window,window1Left,fuelSlot);
    }
    
    /// <summary>
    /// Same two-column layout as the other machine windows, but the second column is a "Patient"
    /// slot. Like CreatePassengerSlot, it accepts only GameCharacterItem and shows the character
    /// outline. No seat-tag handlers are added, so a character placed here does not get
    /// GCI_SEATED_IN_SHIP_TAG from this slot.
    /// </summary>
    public static (PixelWindow, GameInventory, GameInventory) CreateAutonomousMedicalSystemWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 150)
    {
        PixelWindow window = new PixelWindow(isDraggable, null, WindowStyle.Classic);
        GridPixelElement mainContainer = new GridPixelElement(sizeX: 2, sizeY: 1, isHorCentered: isCentered);

        GridPixelElement tempGrid = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagModules = new TagElement(contextName : null).SetText("Modules",contentType  : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameGridInventory window1Left = new GameGridInventory(8, 2);
        window1Left.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid.Attach(tagModules, 0, 0, minWidth, 0);
        tempGrid.Attach(window1Left, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid, 1, 0);

        GridPixelElement tempGrid2 = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagPower = new TagElement(contextName : null).SetText("Patient",contentType : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameSlotInventory fuelSlot = new GameSlotInventory("Items/characteratlas","character_outline",false,false);
        // A non-character item offered to the Patient slot gets false from this filter; the
        // inventory argument is not consulted.
        fuelSlot.mayInventoryAddItemFunc = delegate(GameItem item, GameInventory inv) {
            return item is GameCharacterItem;
        };
        fuelSlot.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid2.Attach(tagPower, 0, 0, minWidth, 0);
        tempGrid2.Attach(fuelSlot, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid2, 1, 0, minWidth, 0);

        window.Attach(mainContainer);

        return (window, window1Left, fuelSlot);
    }

    /// <summary>
    /// Same layout as the medical window, but the second column is an "Armor" slot built with the
    /// parameterless constructor. No item filter is set on it here, only the constant priority 2.
    /// </summary>
    public static (PixelWindow, GameInventory, GameInventory) CreateArmorConditionerSystemWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 150)
    {
        PixelWindow window = new PixelWindow(isDraggable, null, WindowStyle.Classic);
        GridPixelElement mainContainer = new GridPixelElement(sizeX: 2, sizeY: 1, isHorCentered: isCentered);

        GridPixelElement tempGrid = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagModules = new TagElement(contextName : null).SetText("Modules",contentType  : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameGridInventory window1Left = new GameGridInventory(8, 2);
        window1Left.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid.Attach(tagModules, 0, 0, minWidth, 0);
        tempGrid.Attach(window1Left, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid, 1, 0);

        GridPixelElement tempGrid2 = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagPower = new TagElement(contextName : null).SetText("Armor",contentType : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameSlotInventory fuelSlot = new GameSlotInventory();
        fuelSlot.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid2.Attach(tagPower, 0, 0, minWidth, 0);
        tempGrid2.Attach(fuelSlot, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid2, 1, 0, minWidth, 0);

        window.Attach(mainContainer);

        return (window, window1Left, fuelSlot);
    }
    
    /// <summary>
    /// Three-column window: the "Modules" 8×2 grid, a "Target Specimen" slot, and a 6×6 "Output"
    /// grid. All three inventories are returned after the window, in column order.
    /// </summary>
    public static (PixelWindow, GameInventory, GameInventory,GameInventory) CreateBioPrinterSystemWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 150)
    {
        PixelWindow window = new PixelWindow(isDraggable, null, WindowStyle.Classic);
        GridPixelElement mainContainer = new GridPixelElement(sizeX: 3, sizeY: 1, isHorCentered: isCentered);

        GridPixelElement tempGrid = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagModules = new TagElement(contextName : null).SetText("Modules",contentType  : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameGridInventory window1Left = new GameGridInventory(8, 2);
        window1Left.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid.Attach(tagModules, 0, 0, minWidth, 0);
        tempGrid.Attach(window1Left, 0, 1, minWidth, 0);

        // The Modules column is attached with 0,0 here, where the other machine windows pass 1,0
        // for it.
        mainContainer.Attach(tempGrid, 0, 0);

        GridPixelElement tempGrid2 = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagPower = new TagElement(contextName : null).SetText("Target Specimen",contentType : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameSlotInventory fuelSlot = new GameSlotInventory();
        fuelSlot.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid2.Attach(tagPower, 0, 0, minWidth, 0);
        tempGrid2.Attach(fuelSlot, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid2, 1, 0, minWidth, 0);
        
        GridPixelElement tempGrid3 = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagOutput = new TagElement(contextName : null).SetText("Output",contentType : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        // The output grid has no priority delegate, unlike the modules grid and the specimen slot.
        GameGridInventory outputGrid = new GameGridInventory(6,6);
        
        tempGrid3.Attach(tagOutput, 0, 0, minWidth, 0);
        tempGrid3.Attach(outputGrid, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid3, 2, 0, minWidth, 0);

        window.Attach(mainContainer);

        return (window, window1Left, fuelSlot,outputGrid);
    }
    
    /// <summary>
    /// Three-column window: the "Modules" grid, an "Internal Tank" slot and a "Bottling" slot. The
    /// fourth tuple item is a slot inventory even though its variable is named outputGrid.
    /// </summary>
    public static (PixelWindow, GameInventory, GameInventory,GameInventory) CreateWaterRecyclerSystemWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 150)
    {
        PixelWindow window = new PixelWindow(isDraggable, null, WindowStyle.Classic);
        GridPixelElement mainContainer = new GridPixelElement(sizeX: 3, sizeY: 1, isHorCentered: isCentered);

        GridPixelElement tempGrid = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagModules = new TagElement(contextName : null).SetText("Modules",contentType  : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameGridInventory window1Left = new GameGridInventory(8, 2);
        window1Left.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid.Attach(tagModules, 0, 0, minWidth, 0);
        tempGrid.Attach(window1Left, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid, 1, 0);

        GridPixelElement tempGrid2 = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagPower = new TagElement(contextName : null).SetText("Internal Tank",contentType : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameSlotInventory fuelSlot = new GameSlotInventory();
        fuelSlot.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid2.Attach(tagPower, 0, 0, minWidth, 0);
        tempGrid2.Attach(fuelSlot, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid2, 1, 0, minWidth, 0);
        
        GridPixelElement tempGrid3 = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagOutput = new TagElement(contextName : null).SetText("Bottling",contentType : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameSlotInventory outputGrid = new GameSlotInventory();
        
        tempGrid3.Attach(tagOutput, 0, 0, minWidth, 0);
        tempGrid3.Attach(outputGrid, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid3, 2, 0);

        window.Attach(mainContainer);

        return (window, window1Left, fuelSlot,outputGrid);
    }
    
    /// <summary>
    /// Three-column window: the "Modules" grid, a "Seed Intake" slot, and an "Output" grid sized by
    /// the caller's width and height. For example, width 4 and height 3 give a 4×3 output grid,
    /// while the modules grid stays 8×2.
    /// </summary>
    public static (PixelWindow, GameInventory, GameInventory,GameInventory) CreateHydroponicSystemWindow(int width, int height,bool isDraggable = true, bool isCentered = true, int minWidth = 150)
    {
        PixelWindow window = new PixelWindow(isDraggable, null, WindowStyle.Classic);
        GridPixelElement mainContainer = new GridPixelElement(sizeX: 3, sizeY: 1, isHorCentered: isCentered);

        GridPixelElement tempGrid = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagModules = new TagElement(contextName : null).SetText("Modules",contentType  : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameGridInventory window1Left = new GameGridInventory(8, 2);
        window1Left.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid.Attach(tagModules, 0, 0, minWidth, 0);
        tempGrid.Attach(window1Left, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid, 1, 0);

        GridPixelElement tempGrid2 = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagPower = new TagElement(contextName : null).SetText("Seed Intake",contentType : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameSlotInventory fuelSlot = new GameSlotInventory();
        fuelSlot.slotPriorityFunc = delegate(GameItem item, GameInventory inv, SlotMarker marker) { return 2; };

        tempGrid2.Attach(tagPower, 0, 0, minWidth, 0);
        tempGrid2.Attach(fuelSlot, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid2, 1, 0, minWidth, 0);
        
        GridPixelElement tempGrid3 = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: isCentered);

        TagElement tagOutput = new TagElement(contextName : null).SetText("Output",contentType : ContentType.Response, colorPalette : RenderHandler.ColorPalette.VeryLightRed);

        GameGridInventory outputGrid = new GameGridInventory(width,height);
        
        tempGrid3.Attach(tagOutput, 0, 0, minWidth, 0);
        tempGrid3.Attach(outputGrid, 0, 1, minWidth, 0);

        mainContainer.Attach(tempGrid3, 2, 0);

        window.Attach(mainContainer);

        return (window, window1Left, fuelSlot,outputGrid);
    }

    /// <summary>
    /// Puts a single slot, built with the flags 1,1,true,true, beside a width×height grid, and
    /// returns the slot before the grid.
    /// </summary>
    public static (PixelWindow,GameInventory,GameInventory) CreateModularBackpackInv(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth=150) {
        PixelWindow window = new PixelWindow(isDraggable, null,WindowStyle.Classic);
        GridPixelElement container = new GridPixelElement(sizeX: 2, sizeY: 1,isHorCentered: isCentered);
        GameSlotInventory slotInv = new GameSlotInventory(1,1,true,true);
        GameGridInventory gridInv = new GameGridInventory(width, height);

        container.Attach(slotInv,0,0,minWidth,0);
        container.Attach(gridInv,1,0);

        window.Attach(container);
        
        return (window, slotInv,gridInv);
    }
    
    /// <summary>
    /// Like CreateModularBackpackInv, but with a second identically built slot in a third column to
    /// the right of the grid. Tuple order follows the columns: slot, grid, slot.
    /// </summary>
    public static (PixelWindow,GameInventory,GameInventory,GameInventory) CreateMediumModularBackpackInv(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth=150) {
        PixelWindow window = new PixelWindow(isDraggable, null,WindowStyle.Classic);
        GridPixelElement container = new GridPixelElement(sizeX: 3, sizeY: 1,isHorCentered: isCentered);
        GameSlotInventory slotInv = new GameSlotInventory(1,1,true,true);
        GameGridInventory gridInv = new GameGridInventory(width, height);
        GameSlotInventory slotInv2 = new GameSlotInventory(1,1,true,true);

        container.Attach(slotInv,0,0,minWidth,0);
        container.Attach(gridInv,1,0);
        container.Attach(slotInv2,2,0,minWidth,0);

        window.Attach(container);
        
        return (window, slotInv,gridInv,slotInv2);
    }
    
    /// <summary>
    /// Builds three identical slots side by side, each limited by ContainerHelper to items tagged
    /// "injector" and given the same faded background. Only the window is returned, so callers get
    /// no direct reference to the slots. minWidth defaults to 0 here, unlike the 150 used
    /// elsewhere.
    /// </summary>
    public static PixelWindow CreateInjectorPouchInv(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth=0) {
        PixelWindow window = new PixelWindow(isDraggable, null,WindowStyle.Classic);
        GridPixelElement container = new GridPixelElement(sizeX: 3, sizeY: 1,isHorCentered: isCentered);
        
        GameSlotInventory slotInv = new GameSlotInventory(1,1,false,false);
        // Each slot is set up by the same three steps. Changing the filter tag or the background
        // means editing all three blocks.
        ContainerHelper.AllowOnlyTaggedItem(slotInv,"injector",false,false);
        slotInv.SetBackgroundFadeSprite("Items/items_medical", "injector_background",0.5f, 0.5f);
        GameSlotInventory slotInv2 = new GameSlotInventory(1,1,false,false);
        ContainerHelper.AllowOnlyTaggedItem(slotInv2,"injector",false,false);
        slotInv2.SetBackgroundFadeSprite("Items/items_medical", "injector_background",0.5f, 0.5f);
        GameSlotInventory slotInv3 = new GameSlotInventory(1,1,false,false);
        ContainerHelper.AllowOnlyTaggedItem(slotInv3,"injector",false,false);
        slotInv3.SetBackgroundFadeSprite("Items/items_medical", "injector_background",0.5f, 0.5f);

        container.Attach(slotInv,0,0,minWidth,0);
        container.Attach(slotInv2,1,0,minWidth,0);
        container.Attach(slotInv3,2,0,minWidth,0);

        window.Attach(container);
        
        return (window);
    }
    
    /// <summary>
    /// Builds a read-only text window: the title label, an author label, and the content laid out
    /// by a RichTextBuilder created with 65, stacked in a 1×3 grid. Only the rich text row gets
    /// minWidth.
    /// </summary>
    public static PixelWindow CreateIntelWindow(string title, string author,string content, bool isDraggable = true, bool isCentered = true, int minWidth=150) {
        PixelWindow window = new PixelWindow(isDraggable, null,WindowStyle.Classic);
        GridPixelElement container = new GridPixelElement(sizeX: 1, sizeY: 3,isHorCentered: isCentered);

        TagElement inputTag = new TagElement( contextName: null).SetText(title, contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);
        // String concatenation turns a null author into "By ", so the label still renders; an
        // author of "Crew" becomes "By Crew".
        TagElement authorTag = new TagElement( contextName: null).SetText("By "+author, contentType:  ContentType.Response,colorPalette:  RenderHandler.ColorPalette.VeryLightRed);

       
        var builder = new RichTextBuilder(65)
            .Add(content);

        RichTextElement richTextElement = new RichTextElement(false, -1, -1, true);
        // Build is called once, after Add, and its result is handed to the element; the element
        // then shows whatever the builder produced from content.
        richTextElement.SetRichText(builder.Build());

        container.Attach(inputTag,0,0);
        container.Attach(authorTag,0,1);
        container.Attach(richTextElement,0,2,minWidth);

        window.Attach(container);
        
        return (window);
    }

    /// <summary>
    /// This overload takes width and height, and returns the slot inventory typed as GameInventory.
    /// A call with no arguments or with only a bool binds to the bool-only overload below instead,
    /// because this one requires both integers.
    /// </summary>
    public static (PixelWindow,GameInventory) CreateSlotInventoryWindow(int width, int height, bool isDraggable = true) {
        PixelWindow window = new PixelWindow(isDraggable, null, WindowStyle.Machinery);
        GameSlotInventory inv = new GameSlotInventory(width, height, true, false).SetMachineryStyle();

        window.Attach(inv);
        
        return (window, inv);
    }

    /// <summary>
    /// Builds a default-constructed slot inventory in a Machinery-style window and returns it typed
    /// as GameSlotInventory.
    /// </summary>
    public static (PixelWindow,GameSlotInventory) CreateSlotInventoryWindow(bool isDraggable = true) {
        PixelWindow window = new PixelWindow(isDraggable, null, WindowStyle.Machinery);
        GameSlotInventory inv = new GameSlotInventory().SetMachineryStyle();

        window.Attach(inv);
        
        return (window, inv);
    }

    /// <summary>
    /// This overload is chosen when the first argument is a string. It builds the grid from data
    /// and width rather than from a width and height pair, and styles it the same way as the other
    /// CreateInventoryWindow.
    /// </summary>
    public static (PixelWindow,GameInventory) CreateInventoryWindow(string data, int width, bool isDraggable = true) {
        PixelWindow window = new PixelWindow(isDraggable, null, WindowStyle.Machinery);
        GameGridInventory inv = new GameGridInventory(data, width).SetMachineryStyle();

        window.Attach(inv);
        
        return (window, inv);
    }

    /// <summary>
    /// Builds a cabin of four passenger seats, none of them pilot seats, in two columns of two.
    /// Each CreatePassengerSlot call makes a new slot with its own filter and seat-tag handlers, so
    /// the seats do not share state. Only the window is returned.
    /// </summary>
    public static PixelWindow CreatePassengerCabinWindow(bool isDraggable = true, bool isCentered = true, int minWidth=150) {
        PixelWindow window = new PixelWindow(isDraggable, null,WindowStyle.Classic);
        GridPixelElement mainContainer = new GridPixelElement(sizeX: 2, sizeY: 1,isHorCentered: isCentered);
        GridPixelElement leftSeats = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: isCentered);
        GridPixelElement rightSeats = new GridPixelElement(sizeX: 1, sizeY: 2,isHorCentered: isCentered);

        // Passing true for countAsSeat means every character seated in this cabin gets
        // GCI_SEATED_IN_SHIP_TAG on entry and loses it on removal.
        leftSeats.Attach(CreatePassengerSlot(true, false),0,0,minWidth,0);
        leftSeats.Attach(CreatePassengerSlot(true, false),0,1,minWidth,0);
        rightSeats.Attach(CreatePassengerSlot(true, false),0,0,minWidth,0);
        rightSeats.Attach(CreatePassengerSlot(true, false),0,1,minWidth,0);

        mainContainer.Attach(leftSeats, 1,0);
        // Only the right column of seats is attached with minWidth as an extra argument, matching
        // the pattern of the two-column machine windows.
        mainContainer.Attach(rightSeats, 1,0,minWidth,0);

        window.Attach(mainContainer);
        
        return window;
    }
}
