/*
 * Registers the husbandry and aquaculture items in an item directory, each under a string key
 * paired with a lambda that builds the item. The vacuum robot pulls feces-tagged items out of the
 * inventory it sits in, at each late cycle end and when activated, into its own 8 by 4 grid. When
 * its incinerator tag is on, it then destroys the feces in that grid. The three feces sizes carry
 * chemical contents in a 1:2:4 ratio, and the two serums are limited-use items that inject a
 * chemical into a living animal. ContainsAnimalFeces is the shared feces check; it is internal
 * static so it can be called without an instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HusbandryDirectory : ItemDirectory {
    /// <summary>
    /// Each entry stores a factory lambda rather than an item, so an item is built only when its
    /// lambda is called, and each call runs the whole construction again.
    /// </summary>
    protected override void InitDirectory() {
        Add("animal_cage", () => AnimalCage.CreateAnimalCage());
        Add("livestock_feed_dispenser", () => MachineFeedDispenser.CreateFeedDispenser());
        Add("auto_butcher", () => MachineAutoButcher.CreateAutoButcher());
        Add("marking_pen", () => AnimalMarkHelper.CreateMarkingPen());
        Add("feces_small", () => FecesSmall());
        Add("feces_medium", () => FecesMedium());
        Add("feces_large", () => FecesLarge());
        Add("vacuum_robot", () => VacuumRobot());
        Add("rat", () => Rat());
        Add("serum_red", () => SerumRed());
        Add("serum_green", () => SerumGreen());
        Add("mouse_trap", () => RatTrap.CreateMouseTrap());
        Add("ras", () => MachineRAS.CreateRAS());
        Add("ras_water_tank", () => MachineRAS.CreateWaterTank());
        // Fish, roe and fry keys are read from FishSpecies fields, so these entries follow
        // whatever identifiers those fields hold instead of repeating the strings here.
        Add(FishSpecies.Tilapia.fishIdentifier, () => AquacultureItems.Tilapia());
        Add(FishSpecies.Tilapia.roeIdentifier, () => AquacultureItems.TilapiaRoe());
        Add(FishSpecies.Tilapia.fryIdentifier, () => AquacultureItems.TilapiaFry());
        Add(FishSpecies.GutterTilapia.fishIdentifier, () => AquacultureItems.GutterTilapia());
        Add(FishSpecies.GutterTilapia.roeIdentifier, () => AquacultureItems.GutterTilapiaRoe());
        Add(FishSpecies.GutterTilapia.fryIdentifier, () => AquacultureItems.GutterTilapiaFry());
        Add(FishSpecies.GraftTilapia.fishIdentifier, () => AquacultureItems.GraftTilapia());
        Add(FishSpecies.GraftTilapia.roeIdentifier, () => AquacultureItems.GraftTilapiaRoe());
        Add(FishSpecies.GraftTilapia.fryIdentifier, () => AquacultureItems.GraftTilapiaFry());
        Add("tilapia_skin_graft", () => AquacultureItems.TilapiaSkinGraft());
        Add("tiny_fish_fillet", () => AquacultureItems.TinyFishFillet());
        Add("fish_scrap", () => AquacultureItems.FishScrap());
        Add("small_fish_fillet", () => AquacultureItems.SmallFishFillet());
        Add("fish_fillet", () => AquacultureItems.FishFillet());
        Add("large_fish_fillet", () => AquacultureItems.LargeFishFillet());
        Add("gutterflow_pellet", () => GutterflowPelletHelper.CreatePellet(4000));
        Add("industrial_fish_feed", () => IndustrialFishFeedHelper.CreateFeed(5000));
        Add(FishSpecies.Eel.fishIdentifier, () => AquacultureItems.Eel());
        Add(FishSpecies.ElectricEel.fishIdentifier, () => AquacultureItems.ElectricEel());
        Add("small_eel_fillet", () => AquacultureItems.SmallEelFillet());
        Add("eel_fillet", () => AquacultureItems.EelFillet());
        Add(FishSpecies.Sturgeon.fishIdentifier, () => AquacultureItems.Sturgeon());
        Add("caviar", () => AquacultureItems.Caviar());
        Add("sturgeon_roe", () => AquacultureItems.SturgeonRoe());
    }

    /// <summary>
    /// Builds the robot's window from a hidden battery panel and a feces-only storage grid, then
    /// attaches closures that share that grid, the battery slot and the item itself.
    /// </summary>
    private GameItem VacuumRobot() {
        // powerpanel
        GameSlotInventory batterySlot = new GameSlotInventory();
        MachineryPanel powerPanel = MachineHelper.PowerPanel(batterySlot);

        // container
        GameGridInventory storageGrid = new GameGridInventory(8, 4);

        // window
        PixelWindow window = MachineHelper.CreateMachineryWindow(true,
            powerPanel,
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("type_storage"), storageGrid, "storage", true)
        );

        // The battery slot rejects every add, so a battery can only be taken out. The panel starts
        // hidden and, after each removal, is hidden again whenever the slot is left empty; once
        // emptied, it stays hidden.
        batterySlot.mayInventoryAddItemFunc = (_, _) => false;
        powerPanel.SetHidden(true);
        batterySlot.onSlotRemoveItemEndFunc += (_, _, _) => {
            powerPanel.SetHidden(batterySlot.childItem == null);
        };
        // Only owned items tagged as animal feces may enter storage, which keeps the grid a pure
        // feces buffer for the incinerator step.
        storageGrid.mayInventoryAddItemFunc = (fi, _) => GeneralHelper.IsItemOwned(fi) && fi.IsTag("ANIMAL_FECES_TAG");

        GameItem item = Empty()
            .SetName(LocHelper.GetLocalizedItem("husbandry_vacuum_robot_name"))
            .SetSpriteAndShape("Items/items_husbandry", "vacuum_robot")
            .SetContentWindow(window);
        item.unitValue = 250;
        item.shortDescription = LocHelper.GetLocalizedItem("husbandry_vacuum_robot_desc");
        item.EnableTag("IMPORTANT_TAG", false);
        item.EnableTag("ALLOWED_IN_CAGE_TAG", false);
        // On load, the cage tag is enabled again and the power-draw and recharge tags are cleared.
        // Panel visibility is also resynced with whatever battery the loaded slot holds.
        item.onLoaded += loadedItem => {
            loadedItem.EnableTag("ALLOWED_IN_CAGE_TAG", false);
            loadedItem.DisableTag("machinery_drawn_power", false);
            loadedItem.DisableTag("MACHINERY_DRAWN_POWER_BASE", false);
            loadedItem.DisableTag("MACHINE_RECHARGABLE_TAG", false);
            powerPanel.SetHidden(batterySlot.childItem == null);
        };
        ContainerHelper.AddContainerTooltipTag(item);

        // functions
        Action<GameInventory> absorbFecesFunc = curInv => {
            if (curInv == null) {
                return;
            }
            List<GameItem> feces = curInv.childItems.FindAll(f => f.IsTag("ANIMAL_FECES_TAG"));
            foreach (GameItem f in feces) {
                if (!GraphUtils.CanAccept(storageGrid, f)) {
                    return;
                }
                GraphUtils.TryAcceptAll(storageGrid, f, -1);
            }
        };
        // Every feces-tagged item in the grid is destroyed. The snapshot again keeps Destroy from
        // changing the list that is being walked.
        Action incinerateFecesFunc = () => {
            List<GameItem> feces = storageGrid.childItems.FindAll(f => f.IsTag("ANIMAL_FECES_TAG"));
            foreach (GameItem f in feces) {
                f.Destroy();
            }
        };
        // Absorption runs before incineration, so feces pulled in on this call are destroyed on
        // the same call when the incinerator is on.
        Action<GameInventory> absorbAndIncinerateFecesFunc = curInv => {
            absorbFecesFunc(curInv);
            if (HusbandryHelper.IsIncineratorOn(item)) {
                incinerateFecesFunc();
            }
        };
        // Because && binds tighter than ||, this is true when the surrounding inventory holds
        // feces, or when the incinerator is on and the grid still holds feces. The second case
        // lets activation clear a full grid even if nothing is left outside it.
        Func<GameInventory, bool> containsFecesFunc = curInv => {
            return ContainsAnimalFeces(curInv) || HusbandryHelper.IsIncineratorOn(item) && ContainsAnimalFeces(storageGrid);
        };
        // Runs at the late end of every cycle while the robot sits in a slot, so cleaning happens
        // without player input.
        item.onCycleEndLateSlotItemFunc = (_, curInv, _) => absorbAndIncinerateFecesFunc(curInv);
        // Toggling needs ownership and the upgrade tag. Without the upgrade, the incinerator tag
        // is never switched by this handler.
        item.mayToggleSlotItemFunc = (s, _, _) => GeneralHelper.IsItemOwned(s) && s.IsTag("VACUUM_INCINERATOR_UPGRADED_TAG");
        item.canToggleSlotItemFunc = (s, _, _) => GeneralHelper.IsItemOwned(s) && s.IsTag("VACUUM_INCINERATOR_UPGRADED_TAG");
        // Flips the incinerator tag from its current state and plays a click.
        item.onToggleSlotItemFunc = (s, _, _) => {
            if (HusbandryHelper.IsIncineratorOn(s)) {
                s.DisableTag("VACUUM_INCINERATOR_ON_TAG", false);
            } else {
                s.EnableTag("VACUUM_INCINERATOR_ON_TAG", false);
            }
            AudioManager.Instance.Play3("click_vintage");
        };
        item.mayActivateSlotItemFunc = (s, _, _) => GeneralHelper.IsItemOwned(s);
        // Activation is offered only when there is something to absorb or incinerate.
        item.canActivateSlotItemFunc = (s, curInv, _) => GeneralHelper.IsItemOwned(s) && containsFecesFunc(curInv);
        item.onActivateSlotItemFunc = (_, curInv, _) => {
            // Checks for feces again at activation time, since the inventory may have changed
            // after canActivate ran.
            if (containsFecesFunc(curInv)) {
                absorbAndIncinerateFecesFunc(curInv);
            }
        };
        return item;
    }

    /// <summary>
    /// Small feces holds 10 mL organic waste, 1 mL debris and 4 mL microbe. Medium doubles each
    /// amount and large quadruples it, for example 40, 4 and 16 mL. All three have a unit value of
    /// 0.
    /// </summary>
    private GameItem FecesSmall() {
        GameItem item = Empty()
            .SetName(LocHelper.GetLocalizedItem("husbandry_feces_small_name"))
            .SetSpriteAndShape("Items/items_husbandry", "feces_small");
        item.unitValue = 0;
        item.EnableTag("ANIMAL_FECES_TAG", false);
        ChemicalHelper.InitChemItem(item, true, true);
        ChemicalHelper.SetChemContentML(item, "organic_waste", 10);
        ChemicalHelper.SetChemContentML(item, "debris", 1);
        ChemicalHelper.SetChemContentML(item, "microbe", 4);
        return item;
    }

    private GameItem FecesMedium() {
        GameItem item = Empty()
            .SetName(LocHelper.GetLocalizedItem("husbandry_feces_medium_name"))
            .SetSpriteAndShape("Items/items_husbandry", "feces");
        item.unitValue = 0;
        item.EnableTag("ANIMAL_FECES_TAG", false);
        ChemicalHelper.InitChemItem(item, true, true);
        ChemicalHelper.SetChemContentML(item, "organic_waste", 20);
        ChemicalHelper.SetChemContentML(item, "debris", 2);
        ChemicalHelper.SetChemContentML(item, "microbe", 8);
        return item;
    }

    private GameItem FecesLarge() {
        GameItem item = Empty()
            .SetName(LocHelper.GetLocalizedItem("husbandry_feces_large_name"))
            .SetSpriteAndShape("Items/items_husbandry", "feces_large");
        item.unitValue = 0;
        item.EnableTag("ANIMAL_FECES_TAG", false);
        ChemicalHelper.InitChemItem(item, true, true);
        ChemicalHelper.SetChemContentML(item, "organic_waste", 40);
        ChemicalHelper.SetChemContentML(item, "debris", 4);
        ChemicalHelper.SetChemContentML(item, "microbe", 16);
        return item;
    }

    /// <summary>
    /// Rat behaviour and sounds come from the helper initialisers. The sprite key is the only
    /// rat-specific setting made here.
    /// </summary>
    private GameItem Rat() {
        GameItem item = Empty()
            .SetName(LocHelper.GetLocalizedItem("husbandry_rat_name"))
            .SetSpriteAndShape("Items/items_husbandry", "rat_s_m");
        item.unitValue = 0;
        HusbandryHelper.InitRatItem(item);
        AudioHelper.InitRat(item);
        return item;
    }

    /// <summary>
    /// Ten uses, with each use injecting 20 of livestock_steroid into the target animal. Selection
    /// is always allowed, while targeting is gated by CanUseSerumOnAnimal.
    /// </summary>
    private GameItem SerumRed() {
        GameItem item = Empty()
            .SetName(LocHelper.GetLocalizedMechanic("liquid_livestock_steroid"))
            .SetSpriteAndShape("Items/items_medical", "red_serum");
        item.unitValue = 100;
        item.shortDescription = LocHelper.GetLocalizedItem("husbandry_serum_red_desc");
        UseCountHelper.InitUseCountItem(item, maxUseCount: 10);
        item.maySelectSlotItemFunc = (_, _, _) => true;
        item.canSelectSlotItemFunc = (d, _, _) => true;
        item.mayThisTargetItemFunc += (s, t) => CanUseSerumOnAnimal(s, t);
        item.canThisTargetItemFunc += (s, t) => CanUseSerumOnAnimal(s, t);
        item.onThisTargetItemFunc += (s, t) => {
            // Stops a use from being spent when the target is not an animal.
            if (!t.IsTag("ANIMAL_ITEM_TAG")) {
                return;
            }
            // The use is counted before the injection, so each successful target costs exactly one
            // of the ten uses.
            UseCountHelper.Use(item);
            IngesterHelper.Inject(t, "livestock_steroid", 20);
        };
        AudioHelper.InitPlasticContainer(item);
        return item;
    }

    /// <summary>
    /// Same flow as the red serum, but it injects livestock_immunity. Ten uses at 20 each give 200
    /// in total across the serum's life.
    /// </summary>
    private GameItem SerumGreen() {
        GameItem item = Empty()
            .SetName(LocHelper.GetLocalizedMechanic("liquid_livestock_immunity"))
            .SetSpriteAndShape("Items/items_medical", "green_serum");
        item.unitValue = 100;
        item.shortDescription = LocHelper.GetLocalizedItem("husbandry_serum_green_desc");
        UseCountHelper.InitUseCountItem(item, maxUseCount: 10);
        item.maySelectSlotItemFunc = (_, _, _) => true;
        item.canSelectSlotItemFunc = (d, _, _) => true;
        item.mayThisTargetItemFunc += (s, t) => CanUseSerumOnAnimal(s, t);
        item.canThisTargetItemFunc += (s, t) => CanUseSerumOnAnimal(s, t);
        item.onThisTargetItemFunc += (s, t) => {
            if (!t.IsTag("ANIMAL_ITEM_TAG")) {
                return;
            }
            UseCountHelper.Use(item);
            IngesterHelper.Inject(t, "livestock_immunity", 20);
        };
        AudioHelper.InitPlasticContainer(item);
        return item;
    }

    /// <summary>
    /// All five conditions must hold: the serum and the animal are both owned, the target carries
    /// the animal tag, the animal is not dead, and the serum has uses left.
    /// </summary>
    private bool CanUseSerumOnAnimal(GameItem serum, GameItem animal) {
        return GeneralHelper.IsItemOwned(serum)
            && GeneralHelper.IsItemOwned(animal)
            && animal.IsTag("ANIMAL_ITEM_TAG")
            && !HusbandryHelper.IsAnimalDead(animal)
            && UseCountHelper.CanUse(serum);
    }

    /// <summary>
    /// A null inventory counts as having no feces, which lets containsFecesFunc pass a missing
    /// inventory through safely.
    /// </summary>
    internal static bool ContainsAnimalFeces(GameInventory inv) {
        if (inv != null) {
            return inv.childItems.Exists(f => f.IsTag("ANIMAL_FECES_TAG"));
        }
        return false;
    }
}
