/*
 * The Vending Fountain is a machine used to drain watery sources and sell bottled water to the residents.
 * 
 */

using System;
using System.Linq;
using TMPro;
using UnityEngine;

public class VendingFountainHelper
{
    public const string VENDING_FOUNTAIN_TAG = "VENDING_FOUNTAIN_TAG";

    public const int PARTS_PER_POWER_STEP = 2;  // collect two attractive upgrades to gain more power consumption

    public const int POWER_STEP = 1;  // this far every step

    public static void UnlockVendingFountain()
    {
        EmporiumEntry.Instance.vendingFountainWindow.Validate();
        PlayerStore.Instance.isVendingFountainUnlocked = true;
        NetworkUpgrade.MarkUnlockedSilently("VENDING_FOUNTAIN");
        StoreVendingFountain.Instance.gameObject.SetActive(true);

        GameItem fountain = ItemSpawner.Spawn("vending_fountain");
        GameItem core = ItemSpawner.Spawn("vending_fountain_core");
        GeneralHelper.SetParentItem(core, fountain);

        // Allow placement while setting up, then lock the fountain again.
        fountain.mayInventoryRemoveItemFunc = delegate (GameItem _, GameInventory _) {
            return true;
        };
        // The fountain is placed into the element first, so the core can then go into the
        // fountain.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.vendingFountainElement, fountain, -1);
        GraphUtils.TryAcceptAll(fountain, core, -1);
        // Once placed, the fountain cannot be removed again.
        fountain.mayInventoryRemoveItemFunc = delegate (GameItem _, GameInventory _) {
            return false;
        };

        // Revalidate after both placements so the entry reflects the new fountain.
        EmporiumEntry.Instance.Validate(true);
    }

    public static GameItem VendingFountainCore()
    {
        GameItem gameItem = ItemDirectory.CreateEmptyItem()
            .SetSpriteAndShape("Items/items_module", "core");
        gameItem.name = LocHelper.GetLocalizedItem("item_vending_fountain_core_name");

        return gameItem;
    }


    /*
     * The machine has three sidearm slots for one base water source, one high quality, and one pure source,
     * for creating multiple sizes.
     */
    public static GameItem VendingFountain() {
        (var contentWindow, var powerInv, var baseWaterInv, var highQualityWaterInv, var pureWaterInv,
            var cashLabel, var transferBtn, var coreInv) = CreateMachineInventoryWindow();

        GameItem gameItem = ItemDirectory.CreateEmptyItem()
            .SetContentWindow(contentWindow)
            .SetSpriteAndShape("Items/items_vending", "fountain0");

        gameItem.name = LocHelper.GetLocalizedItem("item_vending_fountain_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_vending_fountain_flavor");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_vending_fountain_desc");

        MachineryHelper.InitMachinery(gameItem, 2);

        // Enable light background for water jug's slot.
        baseWaterInv.SetBackgroundFadeSprite("Items/water_container4", "xl", 0.5f, 0.5f);
        highQualityWaterInv.SetBackgroundFadeSprite("Items/water_container4", "xl", 0.5f, 0.5f);
        pureWaterInv.SetBackgroundFadeSprite("Items/water_container4", "xl", 0.5f, 0.5f);

        //// Tags
        gameItem.EnableTag("IMPORTANT_TAG", false);

        gameItem.ModifyTag("VENDING_CASH", state => state.Enable().SetInt(0), false);
        // The starting attractiveness of 15 is below every tier threshold. A new fountain sells
        // only the fixed base and high quality bottles and leaves the pure slot untouched.
        gameItem.ModifyTag("VENDING_ATTRACTIVENESS", state => state.SetInt(15), false);

        //// Function(s)

        gameItem.mayInventoryRemoveItemFunc = delegate (GameItem _, GameInventory _) {
            return false;
        };

        // All three slots accept the same items. The slot chosen only decides the label index and
        // sale sizes.
        baseWaterInv.mayInventoryAddItemFunc = delegate (GameItem item, GameInventory _) {
            return MayAcceptWaterSource(item);
        };
        highQualityWaterInv.mayInventoryAddItemFunc = delegate (GameItem item, GameInventory _) {
            return MayAcceptWaterSource(item);
        };
        pureWaterInv.mayInventoryAddItemFunc = delegate (GameItem item, GameInventory _) {
            return MayAcceptWaterSource(item);
        };

        // The core slot has priority 3, above power at 2 and base water at 1.
        coreInv.slotPriorityFunc = delegate (GameItem _, GameInventory _, SlotMarker _) {
            return 3;
        };
        // Once placed, the core can never be taken back out.
        coreInv.mayInventoryRemoveItemFunc = delegate (GameItem item, GameInventory _) {
            return false;
        };

        //// Open callback
        contentWindow.openCallback = delegate {
            // Cash changes overnight while the window is closed, so the label is rebuilt on every
            // open.
            cashLabel.SetText(LocHelper.GetLocalizedMechanic("mech_vending_cash_label",
                gameItem.GetTagReadonly("VENDING_CASH").GetInt()));

            UpdateSprite(gameItem, "fountain", baseWaterInv, highQualityWaterInv, pureWaterInv);
        };


        //// Buttons

        transferBtn.SetCallback(delegate {
            VendingMachineHelper.TransferCashToPlayer(gameItem);

            // Refresh after the transfer so the label shows the cash left in the fountain.
            cashLabel.SetText(LocHelper.GetLocalizedMechanic("mech_vending_cash_label",
                gameItem.GetTagReadonly("VENDING_CASH").GetInt()));
        });

        // Manually implement update sprite functions for all slots
        baseWaterInv.onSlotAddItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            UpdateSprite(gameItem, "fountain", baseWaterInv, highQualityWaterInv, pureWaterInv);
        };
        baseWaterInv.onSlotRemoveItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            UpdateSprite(gameItem, "fountain", baseWaterInv, highQualityWaterInv, pureWaterInv);
        };
        highQualityWaterInv.onSlotAddItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            UpdateSprite(gameItem, "fountain", baseWaterInv, highQualityWaterInv, pureWaterInv);
        };
        highQualityWaterInv.onSlotRemoveItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            UpdateSprite(gameItem, "fountain", baseWaterInv, highQualityWaterInv, pureWaterInv);
        };
        pureWaterInv.onSlotAddItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            UpdateSprite(gameItem, "fountain", baseWaterInv, highQualityWaterInv, pureWaterInv);
        };
        pureWaterInv.onSlotRemoveItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            UpdateSprite(gameItem, "fountain", baseWaterInv, highQualityWaterInv, pureWaterInv);
        };

        //// Power Source
        MachineHelper.SetupBatterySlot(powerInv, gameItem);

        //// Logic
        gameItem.onCycleEndLateSlotItemFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            // Power is checked before selling but drawn only after it, and not at all when all
            // three sources are empty, so an idle fountain uses no energy. Both calls use the same
            // usage expression, so the amount checked is the amount drawn.
            if (powerInv.childItem != null && PowerHelper.CanDrawPowerSource(powerInv.childItem, MachineryHelper.GetMachinePowerUsage(gameItem)))
            {
                bool isBaseEmpty = IsSourceEmpty(baseWaterInv);
                bool isHQEmpty = IsSourceEmpty(highQualityWaterInv);
                bool isPureEmpty = IsSourceEmpty(pureWaterInv);
                if (isBaseEmpty && isHQEmpty && isPureEmpty)
                    return;

                HandleNight(gameItem, baseWaterInv, highQualityWaterInv, pureWaterInv);
                PowerHelper.DrawPowerSource(powerInv.childItem, MachineryHelper.GetMachinePowerUsage(gameItem));

                cashLabel.SetText(LocHelper.GetLocalizedMechanic("mech_vending_cash_label",
                    gameItem.GetTagReadonly("VENDING_CASH").GetInt()));
            }
        };

        // Keep sprite fresh on load.
        // Needed since upgrading to new sprites.
        gameItem.onLoaded = delegate(GameItem item) {
            UpdateSprite(gameItem, "fountain", baseWaterInv, highQualityWaterInv, pureWaterInv);
            // Recompute the drawn power tag from the current upgrade count on every load.
            UpdatePowerUsage(gameItem);
        };

        return gameItem;
    }

    public static (PixelWindow contentWindow,
        GameSlotInventory powerInv,  // power source for machinery
        GameSlotInventory baseWaterInv,
        GameSlotInventory highQualityWaterInv,
        GameSlotInventory pureWaterInv,
        MachineryText cashLabel,
        MachineryButton transferBtn,
        GameSlotInventory coreInv) CreateMachineInventoryWindow(bool isDraggable = true,
        bool isCentered = true,
        int minWidth = 5) {
        //// Content Window:
        //// InventoryWindow
        var powerInv = new GameSlotInventory();  // Drag power flask here
        var baseWaterInv = new GameSlotInventory();  // Drag containers with water source inside
        var highQualityWaterInv = new GameSlotInventory();  // Drag containers with water source inside
        var pureWaterInv = new GameSlotInventory();  // Drag containers with water source inside
        var coreInv = new GameSlotInventory();  // Drag the core here

        // Buttons
        var cashLabel = new MachineryText(LocHelper.GetLocalizedMechanic("mech_vending_cash_label", 0), 6,
            HorizontalAlignmentOptions.Center, false);
        var transferBtn = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_vending_btn_transfer"), null, -1, -1);
        var controlPanel = new GridPixelElement(1, 2, true);
        controlPanel.SetSpacing(0, 4);
        controlPanel.Attach(cashLabel, 0, 0, 60, 10);
        controlPanel.Attach(transferBtn, 0, 1, 60, 5);

        // Slot priorities
        powerInv.slotPriorityFunc = delegate (GameItem _, GameInventory _, SlotMarker _) {
            return 2;
        };
        baseWaterInv.slotPriorityFunc = delegate (GameItem _, GameInventory _, SlotMarker _) {
            return 1;
        };

        // Fountain setup
        var contentWindow = MachineHelper.CreateMachineryWindow(isDraggable, new MachineryPanel[] {
            MachineHelper.PowerPanel(powerInv),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_fountain_label_basewater"), baseWaterInv, "base_water"),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_fountain_label_hq_water"), highQualityWaterInv, "hq_water"),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_fountain_label_pure_water"), pureWaterInv, "pure_water"),
            new MachineryPanel(LocHelper.GetLocalizedMechanic("mech_fountain_label_control"), controlPanel, "control"),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_fountain_label_core"), coreInv, "core"),
        });
        return (contentWindow,
            powerInv, baseWaterInv, highQualityWaterInv, pureWaterInv,
            cashLabel, transferBtn, coreInv);
    }

    /// <summary>
    /// Whether the given item identifies as any of the eligible water source machines
    /// </summary>
    public static bool IsWaterSourceMachine(GameItem item)
    {
        if (item != null)
            return item.IsID("water_purifier") || item.IsID("moisture_farm");  // directly associated machinery of Mist water
        return false;
    }

    /// <summary>
    /// Whether this item belongs to the player and can be stored in the Vending Fountain.
    /// <list type="bullet">
    /// <item>Water liquid containers</item>
    /// <item>Water Purifier</item>
    /// <item>Moisture Farm</item>
    /// </list>
    /// </summary>
    public static bool MayAcceptWaterSource(GameItem item)
    {
        // Only owned items pass. A plain container must be of WATER type and carry the liquid
        // container tag, while the two machines pass whatever they hold.
        bool isReadili = item.IsGameItemType("WATER") && item.IsTag("LIQUID_CONTAINER_TAG");
        return GeneralHelper.IsItemOwned(item) && (isReadili || IsWaterSourceMachine(item));
    }

    /// <summary>
    /// Given a slot in the fountain, determine the water source within.
    /// <list type="bullet">
    /// <item>Returns <c>null</c> when slot or its item is null.</item>
    /// <item>Returns the given item when it is not a water source machine.</item>
    /// <item>Returns the item in a Water Purifier or Moisture Farm's slot 2.</item>
    /// </list>
    /// </summary>
    public static GameItem GetWaterSource(GameSlotInventory slot)
    {
        var childItem = slot?.childItem;
        if (childItem == null)
            return null;

        if (!IsWaterSourceMachine(childItem))
            return childItem;
        else
            return (childItem.contentWindow != null ? MachineHelper.GetSlot(childItem, 2) as GameSlotInventory : null)?.childItem;
    }

    /// <summary>
    /// Whether the given item or related machine has poured out its water, or no water ever made it to the slot.
    /// <para>
    /// Returns <c>TRUE</c> by default:
    /// <list type="bullet">
    /// <item>slot is null, empty</item>
    /// <item>source is machine and output is null, empty</item>
    /// </list>
    /// </para>
    /// </summary>
    public static bool IsSourceEmpty(GameSlotInventory slot)
    {
        GameItem source = GetWaterSource(slot);
        return source == null || WaterHelper.IsEmpty(source);
    }

    /// <summary>
    /// Handle the logic for selling water from the three slots in the given machine for one night.
    /// Sale sizes depend on the machine's attractiveness.
    /// </summary>
    /// <param name="vendingMachine">The fountain holding the cash and attractiveness tags</param>
    /// <param name="baseWaterInv">Slot containing the base water source</param>
    /// <param name="highQualityWaterInv">Slot containing the high quality water source</param>
    /// <param name="pureWaterInv">Slot containing the pure water source</param>
    public static void HandleNight(GameItem vendingMachine, GameSlotInventory baseWaterInv, GameSlotInventory highQualityWaterInv, GameSlotInventory pureWaterInv)
    {
        Debug.Log("Vending Fountain selling water...");
        
        // The base slot can sell up to three times a night, the high quality slot twice and the
        // pure slot once, each with its own label index (2, 1, 0). Example at attractiveness 50:
        // base sells bottled_water and then large_bottled_water. High quality sells
        // small_bottled_water twice, and pure sells small_bottled_water. A sale is skipped once
        // its source is empty, so later and larger tiers may get nothing.
        int attractiveness = vendingMachine.GetTagReadonly("VENDING_ATTRACTIVENESS").GetInt();

        SimulateWaterSale(2, "bottled_water", baseWaterInv, vendingMachine);

        // The first high quality sale is a full bottle only from 85 up.
        SimulateWaterSale(1, (attractiveness >= 85) ? "bottled_water" : "small_bottled_water", highQualityWaterInv, vendingMachine);
        
        // Pure water is not sold below 20. Tiers are 20–49 mini, 50–74 small, 75–99 bottled, and
        // 100 and up large.
        if (attractiveness >= 20)
        {
            string container = "mini_bottle";
            if (attractiveness >= 50) container = "small_bottled_water";
            if (attractiveness >= 75) container = "bottled_water";
            if (attractiveness >= 100) container = "large_bottled_water";
            SimulateWaterSale(0, container, pureWaterInv, vendingMachine);
        }
        

        if (attractiveness >= 40)
            SimulateWaterSale(2, "large_bottled_water", baseWaterInv, vendingMachine);
        else if (attractiveness >= 35)
            SimulateWaterSale(2, "bottled_water", baseWaterInv, vendingMachine);
        else if (attractiveness >= 30)
            SimulateWaterSale(2, "small_bottled_water", baseWaterInv, vendingMachine);
        else if (attractiveness >= 20) 
            SimulateWaterSale(2, "mini_bottle", baseWaterInv, vendingMachine);

        // The third base sale begins only at 65.
        if (attractiveness >= 80)
            SimulateWaterSale(2, "large_bottled_water", baseWaterInv, vendingMachine);
        else if (attractiveness >= 75)
            SimulateWaterSale(2, "bottled_water", baseWaterInv, vendingMachine);
        else if (attractiveness >= 70)
            SimulateWaterSale(2, "small_bottled_water", baseWaterInv, vendingMachine);
        else if (attractiveness >= 65)
            SimulateWaterSale(2, "mini_bottle", baseWaterInv, vendingMachine);

        // The second high quality sale begins at 25.
        if (attractiveness >= 60)
            SimulateWaterSale(1, "large_bottled_water", highQualityWaterInv, vendingMachine);
        else if (attractiveness >= 55)
            SimulateWaterSale(1, "bottled_water", highQualityWaterInv, vendingMachine);
        else if (attractiveness >= 45)
            SimulateWaterSale(1, "small_bottled_water", highQualityWaterInv, vendingMachine);
        else if (attractiveness >= 25)
            SimulateWaterSale(1, "mini_bottle", highQualityWaterInv, vendingMachine);

        // Refresh sprite
        UpdateSprite(vendingMachine, "fountain", baseWaterInv, highQualityWaterInv, pureWaterInv);
    }

    /// <summary>
    /// Simulate a small sale of water from source <br/>
    /// and store the cash in the vending machine.
    /// </summary>
    /// <param name="labelPurity">Quality label, index of the purity condition to apply</param>
    /// <param name="containerID">The type of container to fill for the customer</param>
    /// <param name="waterInv">The desired inventory to read the source from. </param>
    /// <param name="vendingMachine">The machine receiving the cash</param>
    public static void SimulateWaterSale(int labelPurity, string containerID,
        GameSlotInventory waterInv,
        GameItem vendingMachine)
    {
        GameItem water = GetWaterSource(waterInv);

        if (water == null || WaterHelper.IsEmpty(water))
            return;  // No water to sell, skip

        string labelID = WaterFeatureHelper.GetConditionFromPurity(WaterHelper.GetWaterPurity(water)).identifier;
        // Water whose purity maps to gutterflow or rust is never sold and stays in its source.
        if (labelID.Equals(WaterFeatureHelper.GUTTERFLOW_WATER_DISPLAY) || labelID.Equals(WaterFeatureHelper.RUST_WATER_DISPLAY))
            return;  // Garbage label, skip


        // Setup a new GameItem : A small bottle or large bottle of regular water!
        var output = ItemSpawner.Spawn(containerID);
        // The sale price below is read from this item, so the container's own unit value is zeroed
        // first.
        output.unitValue = 0;
        WaterHelper.TransferLiquid(water, output);

        // Apply the quality label
        var feature = output.FindItemFeatureByCategory("CATEGORY_WATER_PURITY");
        // The label comes from the slot's index, not the water's real purity. Real purity only
        // decides the skip above.
        feature.fakeCondition = ItemConditionList.conditionWaterPurity[labelPurity];
        feature.SetExposed(false);
        WaterFeatureHelper.OnWaterLabelUpdated(feature, labelPurity);
        output.AddItemFeature(ItemFeatureList.VendingMachineBonus());

        // The value is truncated to whole cash, and this same amount is added to the fountain
        // below.
        int cashValue = (int)output.GetCurrentValue(true, true, false, true, 0);

        // A positive weight records the sale as mislabelled, scaled by its cash value. For
        // example, 40 cash at weight 0.5 counts as 20.
        float mislabelWeight = SecData.GetMislabeledWaterWeight(feature, out bool _);
        if (mislabelWeight > 0f)
            VendingMachineHelper.TrackMislabelledFountainSale(labelPurity, cashValue * mislabelWeight);

        // The sold check needs the bottle, so it runs before Destroy. The bottle is never stored,
        // and its water has already left the source.
        PlayerStore.Instance.PerformOnSoldCheck(output, null);
        output.Destroy();

        // Cash goes right to vending machine, not actual wallet.
        int currentCash = vendingMachine.GetTagReadonly("VENDING_CASH").GetInt();
        vendingMachine.ModifyTag("VENDING_CASH",
        state => { state.SetInt(currentCash + cashValue); }
        ,false);

        RunStats.OnFountainSale(cashValue);
    }

     public static void UpdatePowerUsage(GameItem fountain)
     {
         int attractivenessLevel = VendingMachineHelper.GetAttractivenessUpgradeCount(fountain);

         // Integer division drops odd leftovers. 5 upgrades give 2 steps, so 2 + 2 × 1 = 4 power,
         // while 0 or 1 upgrade keeps the base of 2.
         int steps = attractivenessLevel / PARTS_PER_POWER_STEP;
         int total = 2 + (steps * POWER_STEP);

         fountain.ModifyTag("machinery_drawn_power", delegate (TagState state) {
             state.Enable().SetInt(total);
         }, false);
         // The base tag is always 2, whatever the upgrade count.
         fountain.ModifyTag("MACHINERY_DRAWN_POWER_BASE", delegate (TagState state) {
             state.Enable().SetInt(2);
         }, false);
     }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.identifier.Equals("vending_fountain_core"))
        {
            GameItem parentItem = GeneralHelper.GetParentItem(item);
            // A core with no parent fountain adds no tooltip lines.
            if (parentItem == null)
                return;

            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_vending_tooltip_markup"), true, RenderHandler.ColorPalette.LightTurquoise,
                    false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
            
            // Status
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_vending_tooltip_attractiveness",
                parentItem.GetTagReadonly("VENDING_ATTRACTIVENESS").GetInt()),
                    true, RenderHandler.ColorPalette.LightTurquoise,
                    false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);

            // Attractiveness Upgrades
            VendingMachineHelper.AddUpgradeHeader(builder);
            VendingMachineHelper.AddAttractivenessUpgradeLine(builder, parentItem);
            // With the current constants, the fallback text reads "Every 2 … upgrades raise the
            // nightly energy use by 1."
            builder.AddLine(LocHelper.GetLocalizedMechanicOrDefault("mech_fountain_tooltip_upgrade_power",
                    "Every {1} {0} upgrades raise the nightly energy use by {2}.",
                    LocHelper.GetLocalizedItem("item_common_electronic_name"),
                    PARTS_PER_POWER_STEP, POWER_STEP),
                    true, RenderHandler.ColorPalette.LightCyan,
                    false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);

            // Machinery Tooltip
            MachineryHelper.CreateMachineryTooltip(builder, parentItem);
        }
    }

    /// <summary>
    /// Retrieve the current capacity of items in slots to determine which sprite to use.
    /// </summary>
    public static int GetTotalCapacityPercentage(GameItem item)
    {

        int currentCapacity = 0;
        int maxCapacity = 0;

        // Indices 1–3 are read as base, high quality and pure, matching the panel order in
        // CreateMachineInventoryWindow after the power panel. The hard cast throws if the slot
        // found there is not a GameSlotInventory.
        var baseWaterInv = (GameSlotInventory)MachineHelper.GetSlot(item, 1);
        var highQualityWaterInv = (GameSlotInventory)MachineHelper.GetSlot(item, 2);
        var pureWaterInv = (GameSlotInventory)MachineHelper.GetSlot(item, 3);
        GameSlotInventory[] slots = { baseWaterInv, highQualityWaterInv, pureWaterInv };

        foreach (var slot in slots)
        {
            var childItem = GetWaterSource(slot);
            if (childItem != null)
            {
                currentCapacity += WaterHelper.GetCurrentCapacityML(childItem);
                maxCapacity += WaterHelper.GetTotalCapacityML(childItem);
            }
        }

        if (maxCapacity > 0)
        {
            // The result is truncated. For example, 300 of 1000 ml plus 500 of 500 ml gives
            // 800/1500, returned as 53. Empty slots add nothing, and if all are empty the result
            // is 0.
            return (int)(currentCapacity / (float)maxCapacity * 100);
        }
        return 0;
    }

    public static string GetSpriteNameFromCapacity(string prefix, int currentCapacity)
    {
        // Only 0 shows the empty sprite. Because the percentage is truncated, a fill under 1%
        // already counts as 0. A value of 53 maps to prefix + "50".
        if (currentCapacity == 0)
            return prefix + "0";
        else if (currentCapacity <= 14)
            return prefix + "10";
        else if (currentCapacity <= 35)
            return prefix + "25";
        else if (currentCapacity <= 65)
            return prefix + "50";
        else if (currentCapacity <= 80)
            return prefix + "75";
        else if (currentCapacity <= 97)
            return prefix + "90";
        else
            return prefix + "100";
        

    }

    /// <summary>
    /// Updates <paramref name="gameItem"/>'s sprite to one based on total fluid capacity in given slots.
    /// </summary>
    public static void UpdateSprite(GameItem gameItem, string prefix, GameSlotInventory baseWaterInv, GameSlotInventory highQualityWaterInv, GameSlotInventory pureWaterInv) {

        // Count up capacity of each source, display overall capacity.
        int currentCapacity = GetTotalCapacityPercentage(gameItem);

        var spriteName = GetSpriteNameFromCapacity(prefix, currentCapacity);

        gameItem.SetSpriteAndShape("Items/items_vending", spriteName);

        // Update position sprite
        StoreVendingFountain.Instance.UpdateSprite();
    }

}
