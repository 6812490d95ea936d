/*
 * Builds the game's item definitions: InitDirectory pairs each string key with a lambda, and each
 * lambda calls one private factory that returns a newly assembled GameItem. Most factories follow
 * the same path. A DirectoryUtils call creates a PixelWindow and the inventories inside it,
 * GameItem.Empty() is chained with SetContentWindow and SetSpriteAndShape, and then name, value
 * and tags are set before helper classes attach the real behaviour. Interactive behaviour lives in
 * delegate fields such as the may/can/on select, target, toggle, activate and cycle-end functions,
 * and these closures capture the item and its inventories. Machines that fill an output inventory
 * briefly switch that inventory's add gate to true, insert the product, and switch the gate back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A directory of item factories. Callers reach items by the keys registered in InitDirectory; the
/// factory methods hold the construction logic, and the two public filter fields at the bottom are
/// used by the crafting recipes.
/// </summary>
public class UnusedDirectory : ItemDirectory
{
    /// <summary>
    /// The value passed to SetType by the bed, mirror cabinet, end table, desk and security sign
    /// factories. It is public, so code outside this class can compare against the same string
    /// instead of repeating the literal.
    /// </summary>
    public const string FOURNITURE_TAG = "FOURNITURE_TAG";   

    /// <summary>
    /// Registers every key with a lambda. Add receives a lambda rather than a finished item, so no
    /// factory body runs during registration; each runs only when its lambda is invoked. Several
    /// keys differ from their method names (wrench_orange → Wrench, mining_system →
    /// MiningDrillSystem, inspection_book → VisualInspectionBook), so search by the key string when
    /// tracing where an item is built.
    /// </summary>
    protected override void InitDirectory()
    {
        // The three lootbox keys call factories that differ only in grid size: 6x6, 12x12 and
        // 24x24.
        Add("lootbox_small", () => LootboxSmall());
        Add("lootbox_medium", () => LootboxMedium());
        Add("lootbox_large", () => LootboxLarge());
        // The technician backpack is the one backpack here with a power-source module slot next to
        // its storage grid.
        Add("technician_backpack", () => TechnicianBackpack());

        // The only container here built from a string layout pattern instead of a width and height
        // pair.
        Add("firstaid_box", () => FirstAidBox());

        // Seven pill bottle keys follow, all built as 7x1 windows tagged ITEM_MEDICAL_TAG. Only
        // sprite, name, manufacturer and flavour text differ between them.
        Add("pill_bottle", () => PillBottle());
        Add("bicarsole_pill_bottle", () => BicarsolePillBottle());
        Add("ocutol_pill_bottle", () => OcutolPillBottle());
        Add("fixalin_pill_bottle", () => FixalinPillBottle());
        Add("phagimycin_pill_bottle", () => PhagimycinPillBottle());
        Add("unlicensed_phagimycin_pill_bottle", () => UnlicensedPhagimycinPillBottle());
        Add("oxycodone_pill_bottle", () => OxycodonePillBottle());

        // Pouch keys. The three injector pouches accept only items tagged injector; the medical
        // pouch accepts ITEM_MEDICAL_TAG; the general pouches have no filter; the hydration pouch
        // is a liquid container and has no grid.
        Add("pouch_injector", () => InjectorPouch());
        Add("pouch_injector_large", () => InjectorPouchLarge());
        Add("pouch_injector_large_double", () => InjectorPouchLargeDouble());
        Add("pouch_medical", () => FirstAidPouch());
        Add("pouch_general", () => PouchGeneral());
        Add("pouch_general_large", () => PouchGeneralLarge());
        Add("pouch_hydration", () => PouchHydration());

        // A container that tags organs while they are stored inside it; see
        // OrganTransportContainer.
        Add("organ_transport_container", () => OrganTransportContainer());

        // The lambda calls LoanContract with no arguments, so the default parameter values are
        // used.
        Add("loan_contract", () => LoanContract());

        // Registered as a key for LOCK_TYPE_MECHANICAL locks, the same lock type that CreateSafe
        // and CreateGunSafe use.
        Add("lockpicks", () => Lockpicks());

        // The propulsion system's fuel slot compares item identifiers to exotic_fuel, the same
        // string as this key.
        Add("exotic_fuel", () => ExoticFuel());

        // Basic materials. The wrench_orange and steel_sheet keys are the same strings that the
        // crafting table recipes and WRENCH_FILTER match by identifier.
        Add("box_nail", () => BoxNail());
        Add("trash_pile", () => TrashPile());
        Add("wrench_orange", () => Wrench());
        // SheetSteel is called with its default count of 1, so each built item starts as a stack
        // of one.
        Add("steel_sheet", () => SheetSteel());

        // A tool that targets items tagged INGOT_PURITY_TAG; see CreateSpectralAnalyser.
        Add("spectral_analyser", () => CreateSpectralAnalyser());

        // Modular backpacks. The small one has one pouch slot; the medium and large ones have a
        // left and a right pouch slot.
        Add("backpack_small_modular", () => BackpackSmallModular());
        Add("backpack_medium_modular", () => BackpackMediumModular());
        Add("backpack_large_modular", () => BackpackLargeModular());

        // A consumable thrown at enemies. It is destroyed only when its cast succeeds.
        Add("molotov_cocktail", () => MolotovCocktail());

        // This key builds Safe(), an unlocked 7x7 container. CreateSafe further down builds a
        // separate locked variant.
        Add("safe", () => Safe());
        // An immovable 20x20 storage bay tagged as a utility ship system.
        Add("large_storage_bay", () => LargeStorageBay());

        // A plant branch set up as a seed item through HydroponicHelper.
        Add("aloe_vera", () => AloeVera());

        // Charged equipment that can target only the character carrying it.
        Add("mirage_generator", () => MirageGenerator());

        // Contraband grenade with no targeting functions set.
        Add("antique_grenade", () => AntiqueGrenade());

        // Document items. The security card and the codebook open panels on PaperUIManager when
        // activated.
        Add("sec_card", () => SecCard());

        // A book whose grid accepts items tagged GUIDE_PAPER_TAG or MAGNIFYING_GLASS.
        Add("inspection_book", () => VisualInspectionBook());

        // Organ items. Each is finished by its own OrganHelper initialiser.
        Add("organ_heart", () => CreateHeart());
        Add("organ_lung", () => CreateLung());
        Add("organ_kidney", () => CreateKidney());
        Add("organ_liver", () => CreateLiver());

        // Three revolver variants. Only the tactical one calls GunHelper.InitGun and
        // AudioHelper.InitPistol.
        Add("revolver_short_tac", () => CreateRevolverShortTactical());
        Add("revolver_long", () => CreateRevolverLong());
        Add("revolver_short", () => CreateRevolverShort());

        // An ammunition box that packages and unpackages when toggled.
        Add("ammo_box", () => AmmoBox());

        Add("codebook", () => CodeBook());

        // Both medical bottles turn a bandage_item into another bandage item; the aloe gel can
        // also be used directly on a friendly character.
        Add("hemostatic_agent", () => HemostaticAgent());
        Add("aloe_vera_gel", () => AloeVeraGel());

        // Three test items that differ only in the overlay sprite their sprite modifier returns.
        Add("test_water", () => TestWater());
        Add("test_water2", () => TestWater2());
        Add("test_water3", () => TestWater3());

        // A suppressed pistol; the GUN_SUPPRESSED_TAG state marks the suppression.
        Add("heavy_handmade_pistol_s", () => CreateHeavyHandmadePistolSuppressed());

        // Five armor plate variants. Each passes its own stats to ArmorHelper.InitArmorItem.
        Add("armor_titan10", () => ArmorTitan10());
        Add("armor_titan10l", () => ArmorTitan10L());
        Add("armor_titan10h", () => ArmorTitan10H());
        Add("armor_titan10s", () => ArmorTitan10S());
        Add("armor_titan9", () => ArmorTitan9());

        // A pistol receiver and a pill item registered next to each other.
        Add("glock_receiver2", () => CreateGlockReceiver2());
        Add("bicarsole_pill", () => BicarsolePill());

        // Ship systems. Each gets a module inventory filtered by tag and is finished by a
        // ShipHelper or HullHelper initialiser.
        Add("passenger_cabin", () => PassengerCabin());
        Add("nav_system", () => NavigationSystem());
        Add("propulsion_system", () => PropulsionSystem());
        Add("battery_hub", () => CreateBatteryHub());
        Add("hydroponic_system", () => HydroponicSystem());
        Add("armor_conditioner_system", () => ArmorConditionerSystem());
        Add("bio_printer_system", () => BioPrinterSystem());
        Add("water_recycler_system", () => WaterRecyclerSystem());
        Add("autonomous_medical_system", () => AutonomousMedicalSystem());
        // The four hull variants share one construction shape and differ only in sprite, name,
        // manufacturer and HullHelper initialiser.
        Add("makeshift_hull", () => MakeShiftHullSystem());
        Add("civilian_hull", () => CivilianHullSystem());
        Add("heavy_duty_hull", () => HeavyDutyHullSystem());
        Add("armored_hull", () => ArmoredHullSystem());
        Add("hull_repair_system", () => HullRepairSystem());
        Add("mining_system", () => MiningDrillSystem());
        Add("salvage_system", () => SalvageGantrySystem());

        // Wall items refuse removal from their inventory; the plain wall is also set up as
        // salvageable.
        Add("wall", () => Wall());
        Add("wall_mold", () => WallMold());
        // Coin is called with its default count of 1. Coins stack by sprite path, up to five per
        // slot.
        Add("coin", () => Coin());
        Add("energy_credit_counterfeit", () => EnergyCreditCounterfeit());
        Add("intel_item", () => IntelItem());
        Add("nav_disk", () => NavDisk());
        Add("ocutol_pill", () => OcutolPill());
        Add("fixalin_pill", () => FixalinPill());
        // Receivers and shotgun parts. The stock and grip change the receiver's shape, sprite and
        // state when fitted into it.
        Add("mp9_receiver", () => CreateMP9Receiver());
        Add("ump_receiver", () => CreateUMPReceiver());
        Add("shotgun_receiver", () => CreateShotgunReceiver());
        Add("shotgun_stock", () => CreateShotgunStock());
        Add("shotgun_grip", () => CreateShotgunGrip());
        // Grenade and tactical entry device, both set up for combat targeting.
        Add("frag_grenade", () => FragGrenade());
        Add("tac_entry_device", () => TacitalEntryDevice());
        // Food and amenity items follow.
        Add("bear_paw_box", () => BearPawBox());
        Add("lunch_box", () => LunchBox());
        Add("nutrifruit_packaged", () => NutrifruitPackaged());
        Add("lifeweed", () => Lifeweed());
        Add("lifeweed_seed", () => LifeweedSeed());
        Add("box_tea_bag", () => BoxTeaBag());
        Add("packet_black_cigarette", () => PacketCigaretteBlack());
        Add("soap", () => Soap());
        // The bedsheet's identifier is what butchering melee weapons look for when they turn a
        // target into bandages.
        Add("bedsheet", () => Bedsheet());
        // Furniture built from the same 8x8 window template and tagged with FOURNITURE_TAG.
        Add("bed", () => CreateBed());
        Add("end_table", () => CreateEndTable());
        Add("mirrior_cabinet", () => CreateMirrorCabinet());
        // The fridge's input slot accepts only items whose identifier is energy_credit.
        Add("industrial_fridge", () => CreateIndustrialFridge());
        // A machine that turns meat or humanoids plus steel sheets into processed meat at each
        // cycle end.
        Add("automatic_meat_processor", () => AutomaticMeatProcessor());
        Add("power_analyser", () => CreatePowerAnalyser());

        // Test machines that register crafting recipes and vending entries through CraftingHelper.
        Add("crafting_table", () => CreateCraftingTable());
        Add("test_vending_machine", () => CreateTestVendingMachine());
    }

    


    #region Bags

    /// <summary>
    /// Shared base for wearable containers: an empty item with the backpack and equippable tags.
    /// FirstAidPouch, PouchGeneral and PouchGeneralLarge also start from it, so those pouches carry
    /// both tags; the injector pouches start from GameItem.Empty() and do not.
    /// </summary>
    private GameItem EquippableBack()
    {
        GameItem gameItem = GameItem.Empty();
        gameItem.EnableTag("backpack", false);
        gameItem.EnableTag("equippable", false);
        return gameItem;
    }

    /// <summary>
    /// Builds a backpack whose window holds two inventories: a module slot limited to power
    /// sources, and a 5x5 storage grid. Both are handed to TechnicianBackpackHelper, which links
    /// them to the item.
    /// </summary>
    private GameItem TechnicianBackpack()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule, GameInventory itemInventory) = DirectoryUtils.CreateDoubleInventoryWindowSlotInput(5, 5, true, true, 0);

        // Starts from EquippableBack, so the backpack and equippable tags are already present
        // before the window and sprite are attached.
        GameItem gameItem = EquippableBack().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_backpack", "satchel");

        gameItem.EnableTag("backpack", false);
        gameItem.EnableTag("equippable", false);

        // Marks the backpack for combat use. Of the backpacks in this class, only this one sets
        // the flag.
        gameItem.isCombatBackpack = true;

        gameItem.unitValue = 150;

        // Audio is attached before the name and module setup. The order of these calls only
        // matters if AudioHelper reads fields set later.
        AudioHelper.InitBackpack(gameItem);
        gameItem.name = "Technician Backpack";

        (itemInventoryModule as GameSlotInventory).SetBackgroundFadeSprite("Items/itematlas", "energy_credit", 0.5f, 0.5f);

        // The module slot rejects anything not tagged power_source_item. The faded energy_credit
        // sprite set just above is the visual hint for that slot.
        ContainerHelper.AllowOnlyTaggedItem(itemInventoryModule, "power_source_item", false);

        // Receives the item and both inventories so the equipment logic can react to the power
        // source in the module slot.
        TechnicianBackpackHelper.InitComplexeEquipment(gameItem, itemInventoryModule, itemInventory);

        // Backpack wiring is applied to the storage grid only; the module slot is not passed here.
        ContainerHelper.InitBackpackItem(itemInventory, gameItem);

        return gameItem;
    }

    /// <summary>
    /// A loot drop container built on the backpack base with a 6x6 grid. Its displayed name is the
    /// plain word Loots.
    /// </summary>
    private GameItem LootboxSmall()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(6, 6, true);

        GameItem gameItem = EquippableBack().SetContentWindow(itemContentWindow). 
        SetSpriteAndShape("Items/items_backpack2", "simple_backpack");

        gameItem.name = "Loots";

        // The container's open sound is set to null.
        gameItem.soundContainerOpen = null;

        // Called last, after the window, name and sound are set on the item.
        ContainerHelper.InitBackpackItem(itemInventory, gameItem);

        return gameItem;
    }

    /// <summary>
    /// The same as LootboxSmall with a 12x12 grid.
    /// </summary>
    private GameItem LootboxMedium()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(12, 12, true);

        GameItem gameItem = EquippableBack().SetContentWindow(itemContentWindow). 
        SetSpriteAndShape("Items/items_backpack2", "simple_backpack");

        gameItem.name = "Loots";

        gameItem.soundContainerOpen = null;

        ContainerHelper.InitBackpackItem(itemInventory, gameItem);

        return gameItem;
    }

    /// <summary>
    /// The same as LootboxSmall with a 24x24 grid, the largest loot container here.
    /// </summary>
    private GameItem LootboxLarge()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(24, 24, true);

        GameItem gameItem = EquippableBack().SetContentWindow(itemContentWindow). 
        SetSpriteAndShape("Items/items_backpack2", "simple_backpack");

        gameItem.name = "Loots";

        gameItem.soundContainerOpen = null;

        ContainerHelper.InitBackpackItem(itemInventory, gameItem);

        return gameItem;
    }
    #endregion

    #region Plants

    /// <summary>
    /// A 3x3 container typed SEED and labelled as a packet of lifeweed seeds; its sprite is the
    /// nutrifruit seed packet.
    /// </summary>
    private GameItem LifeweedSeedPacket()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(3,3, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_hydroponic_plant", "nutrifruit_seed_packet");

        gameItem.name = "Lifeweed Seed Packet";
        gameItem.EnableManufacturer("pastel");
        gameItem.unitValue = 1;
        // SetGameItemType marks the game item type; this is a separate call from EnableTag.
        gameItem.SetGameItemType("SEED");

        ContainerHelper.InitContainerItem(itemInventory, gameItem);

        return gameItem;
    }


    #endregion

    #region Containers

    /// <summary>
    /// Builds a 6x6 container that accepts only items tagged ORGAN_ITEM_TAG. Its add and remove
    /// handlers keep a per-organ flag in step with whether the organ sits inside such a container.
    /// </summary>
    private GameItem OrganTransportContainer()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(6,6, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_container", "organ_transport_box");
        gameItem.name = "Organ Transport Container";
        gameItem.EnableManufacturer("carmicheal");
        gameItem.unitValue = 500;
        ContainerHelper.InitContainerItem(itemInventory, gameItem);
        // This call passes four arguments, where most other AllowOnlyTaggedItem calls in this
        // class pass three.
        ContainerHelper.AllowOnlyTaggedItem(itemInventory, "ORGAN_ITEM_TAG", false, false);
        gameItem.shortDescription = "A specialised container that's design to store organ with the exact conditions to keep them alive";

        // Tags the container itself, so other code can find organ transport containers by tag.
        gameItem.EnableTag("ORGAN_TRANSPORT_CONTAINER_TAG", false);

        // Runs after an item finishes entering a slot. Non-organ items are skipped by the IsTag
        // check, so only organs gain the flag.
        itemInventory.onSlotAddItemEndFunc += (addedItem, parentInventory, slot) =>
        {

            if (addedItem.IsTag("ORGAN_ITEM_TAG"))
            {
                addedItem.EnableTag("IS_ORGAN_STORE_IN_TRANSPORT_CONTAINER", false);
            }
        };

        // The mirror of the add handler: once an organ leaves, the flag is cleared so it does not
        // stay marked after being moved elsewhere.
        itemInventory.onSlotRemoveItemEndFunc += (addedItem, parentInventory, slot) =>
        {

            if (addedItem.IsTag("ORGAN_ITEM_TAG"))
            {
                addedItem.DisableTag("IS_ORGAN_STORE_IN_TRANSPORT_CONTAINER", false);
            }
        };

        return gameItem;
    }


    /// <summary>
    /// A plain 8x8 box; only the window, sprite and shape are set.
    /// </summary>
    private GameItem CardboardBox()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(8, 8, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/itematlas", "cardboard_box");
        return gameItem;
    }
    #endregion

    #region Pharmacy

    /// <summary>
    /// Uses the CreateInventoryWindow overload that takes a layout pattern and a width of 7, then
    /// applies the standard container setup and case audio.
    /// </summary>
    private GameItem FirstAidBox()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory)
        = DirectoryUtils.CreateInventoryWindow("0011100000000000000000000000", 7, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_medical", "first_aid_box");
        gameItem.name = "First Aid Kit";
        // Container setup runs before the case audio and the value are set.
        ContainerHelper.InitContainerItem(itemInventory, gameItem);

        AudioHelper.InitCase(gameItem);

        gameItem.unitValue = 15;
        return gameItem;
    }

    /// <summary>
    /// A 7x1 window item tagged ITEM_MEDICAL_TAG. That tag is what lets bottles into the Medical
    /// Pouch, whose filter accepts ITEM_MEDICAL_TAG.
    /// </summary>
    private GameItem PillBottle()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(7, 1, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_medical", "pill_bottle");
        gameItem.name = "Pill Bottle";

        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        gameItem.unitValue = 1;

       
        // Pill-bottle audio instead of the case or pouch audio used by other containers.
        AudioHelper.InitPillBottleAudio(gameItem);

        return gameItem;
    }

    /// <summary>
    /// The same 7x1 layout as PillBottle, with its own sprite, name and the carmicheal
    /// manufacturer.
    /// </summary>
    private GameItem BicarsolePillBottle()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(7, 1, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_medical", "bicarsole_pill_bottle");
        gameItem.name = "Bicarsole Pill Bottle";
        gameItem.EnableManufacturer("carmicheal");

        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        gameItem.unitValue = 1;

        AudioHelper.InitPillBottleAudio(gameItem);

        return gameItem;
    }

    /// <summary>
    /// The same construction as the other branded bottles; only sprite and name differ.
    /// </summary>
    private GameItem OcutolPillBottle()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(7, 1, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_medical", "ocutol_pill_bottle");
        gameItem.name = "Ocutol Pill Bottle";
        gameItem.EnableManufacturer("carmicheal");

        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        gameItem.unitValue = 1;

        AudioHelper.InitPillBottleAudio(gameItem);

        return gameItem;
    }

    /// <summary>
    /// The same construction as the other branded bottles; only sprite and name differ.
    /// </summary>
    private GameItem FixalinPillBottle()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(7, 1, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_medical", "fixalin_pill_bottle");
        gameItem.name = "Fixalin Pill Bottle";
        gameItem.EnableManufacturer("carmicheal");

        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        gameItem.unitValue = 1;

        AudioHelper.InitPillBottleAudio(gameItem);

        return gameItem;
    }

    /// <summary>
    /// Uses the generic pillbottle1 sprite and is the first bottle here to set flavorText.
    /// </summary>
    private GameItem PhagimycinPillBottle()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(7, 1, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_medical", "pillbottle1");
        gameItem.name = "Phagimycin Pill Bottle";
        gameItem.flavorText = "A pill bottle that contain a powerful antibiotic made with bacteriophages and fungi to counter antibiotic resistance.";
        gameItem.EnableManufacturer("carmicheal");

        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        gameItem.unitValue = 1;

        AudioHelper.InitPillBottleAudio(gameItem);

        return gameItem;
    }

    /// <summary>
    /// Uses the pillbottle2 sprite and the spacer manufacturer instead of carmicheal; otherwise it
    /// matches PhagimycinPillBottle.
    /// </summary>
    private GameItem UnlicensedPhagimycinPillBottle()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(7, 1, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_medical", "pillbottle2");
        gameItem.name = "Unlicensed Phagimycin Pill Bottle";
        gameItem.flavorText = "A pill bottle that contain a powerful unlicensed antibiotic made with bacteriophages and fungi to counter antibiotic resistance.";
        gameItem.EnableManufacturer("spacer");

        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        gameItem.unitValue = 1;

        AudioHelper.InitPillBottleAudio(gameItem);

        return gameItem;
    }

    /// <summary>
    /// The same construction as the other branded bottles; only sprite and name differ.
    /// </summary>
    private GameItem OxycodonePillBottle()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(7, 1, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_medical", "oxycodone_pill_bottle");
        gameItem.name = "Oxycodone Pill Bottle";
        gameItem.EnableManufacturer("carmicheal");

        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        gameItem.unitValue = 1;

        AudioHelper.InitPillBottleAudio(gameItem);

        return gameItem;
    }


    
    /// <summary>
    /// A 4x4 food container registered as bear_paw_box.
    /// </summary>
    private GameItem BearPawBox()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(4, 4, true);
        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow)
            .SetSpriteAndShape("Items/items_food", "bear_paw_box");

            gameItem.name = "Bear Paw Cookie Box";
            gameItem.EnableManufacturer("davre");
            gameItem.unitValue = 1;

        // Container wiring is applied after name, manufacturer and value are set.
        ContainerHelper.InitContainerItem(itemInventory, gameItem);

        return gameItem;
    }

    /// <summary>
    /// A 5x4 container from the container sheet, valued at 15.
    /// </summary>
    private GameItem LunchBox()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(5, 4, true);
        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow)
            .SetSpriteAndShape("Items/items_container", "lunch_box");

            gameItem.name = "Lunch Box";
            gameItem.EnableManufacturer("pastel");
            gameItem.unitValue = 15;

        ContainerHelper.InitContainerItem(itemInventory, gameItem);

        return gameItem;
    }

    /// <summary>
    /// A 3x4 pouch that accepts only items tagged injector. The filter is installed before
    /// InitPouchItem and InitContainerItemTagOnly run.
    /// </summary>
    private GameItem InjectorPouch()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(3, 4, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_container", "injector_pouch");
        gameItem.name = "Injector Pouch";
        gameItem.EnableManufacturer("mnsl");
        gameItem.unitValue = 25;

        // Restricts the grid before the container wiring below, so the filter is in place when
        // that wiring runs.
        ContainerHelper.AllowOnlyTaggedItem(itemInventory, "injector", false);
        ContainerHelper.InitPouchItem(gameItem);
        // The TagOnly variant of container setup, which the three injector pouches and
        // LargeStorageBay use.
        ContainerHelper.InitContainerItemTagOnly(itemInventory, gameItem);

        AudioHelper.InitPouch(gameItem);

        return gameItem;
    }

    /// <summary>
    /// An injector pouch built from CreateInjectorPouchInv, which returns only a window. No
    /// inventory is returned, so no tag filter or container setup is applied here.
    /// </summary>
    private GameItem InjectorPouchProto()
    {
        PixelWindow window = DirectoryUtils.CreateInjectorPouchInv(3, 4, true, true, 0);

        GameItem gameItem = GameItem.Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_container", "injector_pouch");
        gameItem.name = "Injector Pouch";
        gameItem.EnableManufacturer("mnsl");
        gameItem.unitValue = 25;

        ContainerHelper.InitPouchItem(gameItem);

        AudioHelper.InitPouch(gameItem);

        return gameItem;
    }

    /// <summary>
    /// A 5x4 version of InjectorPouch with the same filter and setup order.
    /// </summary>
    private GameItem InjectorPouchLarge()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(5, 4, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_container", "pouch_injector_large");
        gameItem.name = "Large Injector Pouch";
        gameItem.EnableManufacturer("mnsl");
        gameItem.unitValue = 25;

        ContainerHelper.AllowOnlyTaggedItem(itemInventory, "injector", false);
        ContainerHelper.InitPouchItem(gameItem);
        ContainerHelper.InitContainerItemTagOnly(itemInventory, gameItem);

        AudioHelper.InitPouch(gameItem);

        return gameItem;
    }

    /// <summary>
    /// A 5x8 injector pouch, twice the height of the large pouch, at the same value of 25.
    /// </summary>
    private GameItem InjectorPouchLargeDouble()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(5, 8, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_container", "pouch_injector_large_double");
        gameItem.name = "Large Double Stacked Injector Pouch";
        gameItem.EnableManufacturer("mnsl");
        gameItem.unitValue = 25;

        ContainerHelper.AllowOnlyTaggedItem(itemInventory, "injector", false);
        ContainerHelper.InitPouchItem(gameItem);
        ContainerHelper.InitContainerItemTagOnly(itemInventory, gameItem);
        
        AudioHelper.InitPouch(gameItem);

        return gameItem;
    }

    /// <summary>
    /// A 4x4 pouch on the backpack base whose grid accepts only ITEM_MEDICAL_TAG items, such as the
    /// pill bottles, aloe gel and hemostatic powder built in this class.
    /// </summary>
    private GameItem FirstAidPouch()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(4, 4, true);

        GameItem gameItem = EquippableBack().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_container", "pouch_medical");

        gameItem.unitValue = 40;

        // InitPouchItem runs before the container setup and the filter, the reverse of the
        // injector pouches' order.
        ContainerHelper.InitPouchItem(gameItem);
        ContainerHelper.InitContainerItem(itemInventory, gameItem);
        ContainerHelper.AllowOnlyTaggedItem(itemInventory, "ITEM_MEDICAL_TAG", false);

        gameItem.name = "Medical Pouch";
        gameItem.EnableManufacturer("mnsl");
        AudioHelper.InitPouch(gameItem);

        return gameItem;
    }

    /// <summary>
    /// A 3x3 pouch with no item filter, built on the backpack base.
    /// </summary>
    private GameItem PouchGeneral()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(3, 3, true);

        GameItem gameItem = EquippableBack().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_container", "pouch_general");

        gameItem.unitValue = 30;

        ContainerHelper.InitPouchItem(gameItem);

        ContainerHelper.InitContainerItem(itemInventory, gameItem);

        gameItem.name = "Pouch";
        gameItem.EnableManufacturer("mnsl");
        AudioHelper.InitPouch(gameItem);

        return gameItem;
    }

    /// <summary>
    /// A 3x4 version of PouchGeneral, valued at 50.
    /// </summary>
    private GameItem PouchGeneralLarge()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(3, 4, true);

        GameItem gameItem = EquippableBack().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_container", "pouch_general_large");

        gameItem.unitValue = 50;

        ContainerHelper.InitPouchItem(gameItem);

        ContainerHelper.InitContainerItem(itemInventory, gameItem);

        gameItem.name = "Large Pouch";
        gameItem.EnableManufacturer("mnsl");
        AudioHelper.InitPouch(gameItem);

        return gameItem;
    }

    /// <summary>
    /// A pouch with no content window; LiquidContainerHelper turns it into a liquid container
    /// instead of a grid container.
    /// </summary>
    private GameItem PouchHydration()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_container", "pouch_hydration");

        gameItem.unitValue = 85;

        ContainerHelper.InitPouchItem(gameItem);

        gameItem.name = "Hydration Pouch";
        gameItem.EnableManufacturer("mnsl");
        AudioHelper.InitPouch(gameItem);

        // The capacity argument is 4000; the meaning of the trailing bool is set inside
        // LiquidContainerHelper.
        LiquidContainerHelper.InitLiquidContainerItem(gameItem,4000, false);

        return gameItem;
    }

    #endregion

    #region Paper

    /// <summary>
    /// Builds the document item whose activation opens the loan panel. It is typed and tagged as a
    /// document and tagged important.
    /// </summary>
    public GameItem LoanContract(string title = "Title", string body = "Body", string signature = "")
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/itematlas", "mentor_contract");

        gameItem.name = "Loan Contract";
        gameItem.shortDescription = "The contract made with the Loan Shark";
        gameItem.EnableTag("DOCUMENT", false);
        gameItem.SetGameItemType("DOCUMENT");
        gameItem.EnableTag("IMPORTANT_TAG", false);
        gameItem.unitValue = 0;

        // Both activation gates return true regardless of item, inventory or slot, so the contract
        // can be activated wherever it sits.
        gameItem.canActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => { return true; };
        gameItem.mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => { return true; };

        // Opens the panel through the LoanPanelUIManager singleton; the activating item, inventory
        // and marker are not used.
        gameItem.onActivateSlotItemFunc = (curItem, curInv, marker) =>
        {
            LoanPanelUIManager.Instance.OpenUI();
        };

        return gameItem;
    }

    #endregion

    #region Breaching Tool

    /// <summary>
    /// A key item for LOCK_TYPE_MECHANICAL locks with the Lockpick tool type. CreateSafe and
    /// CreateGunSafe use the same lock type and tool type.
    /// </summary>
    private GameItem Lockpicks()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "lockpicks");
        gameItem.name = "Set of Lockpicks";
        gameItem.unitValue = 20;
        gameItem.shortDescription = "A set of quality lockpicks, tension wrenches and rakes.";

        // The arguments after the lock type and tool type are passed positionally, as they are in
        // the two secured container factories.
        SecuredContainerHelper.InitKey(gameItem, "LOCK_TYPE_MECHANICAL", UnlockRoomHelper.Tool.Lockpick ,true, "none");

        return gameItem;
    }

    #endregion

    #region GENERAL ITEMS

    /// <summary>
    /// A stackable fuel cell tagged EXOTIC_FUEL_TAG. Its key, exotic_fuel, is the identifier the
    /// propulsion system's fuel slot accepts.
    /// </summary>
    private GameItem ExoticFuel()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "exotic_matter_cell");
        gameItem.name = "Exotic Fuel Cell";

        gameItem.EnableTag("EXOTIC_FUEL_TAG", false);

        gameItem.shortDescription = "The standard fuel cell used in modern propulsion system allowing FTL travels.";

        // Two cells stack only when their identifiers match, so fuel does not stack with other
        // item kinds.
        gameItem.mayStackItemFunc = (item, otherItem) => item.identifier == otherItem.identifier;
        // Allows up to 99 per slot in any inventory, since the inventory argument is ignored.
        gameItem.maxSlotAmountItemFunc = (_, inventory, _) => 99;

        // A new cell starts as a stack of one.
        gameItem.unitCount = 1;
        gameItem.unitValue = 5;

        return gameItem;
    }

    /// <summary>
    /// A material item tagged MATERIAL_TAG and typed MATERIAL.
    /// </summary>
    private GameItem BoxNail()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_material", "box_nail");
        gameItem.name = "Box of nails";
        gameItem.shortDescription = "A box full of nails";

        gameItem.unitValue = 18;
        gameItem.SetType("MATERIAL_TAG");
        gameItem.SetGameItemType("MATERIAL");

        return gameItem;
    }
    /// <summary>
    /// Builds an immovable scavenging pile. Its window button, once per in-game day, uses one of 20
    /// charges and drops one item into an output slot that the player cannot fill. The daily lock
    /// is the PILE_SEARCHED_TODAY tag on the pile, set when searched and cleared by the cycle-end
    /// handler.
    /// </summary>
    private GameItem TrashPile()
    {
        (PixelWindow itemContentWindow, GameSlotInventory itemInventory, ButtonElement button) = DirectoryUtils.CreateTrashPileWindow();

        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "trash_pile").SetContentWindow(itemContentWindow);
        gameItem.name = "Trash Pile";
        gameItem.shortDescription = "A massive pile of junk from your days as a scavenger. Can't be moved. I can search it once per day.";
        gameItem.unitValue = 0;
        gameItem.EnableTag("CONTAINER_TAG", false);
        // The important tag is set next to the container tag.
        gameItem.EnableTag("IMPORTANT_TAG", false);
         
        // The pile refuses removal from whatever inventory holds it.
        gameItem.mayInventoryRemoveItemFunc = (item, inv) => false;
        // Clears the daily flag at each cycle end, which is what allows the next search. The
        // lambda uses the captured gameItem instead of curItem; both refer to the pile when it is
        // the slot item.
        gameItem.onCycleEndSlotItemFunc = (curItem, curInv, marker) =>
        {
            gameItem.DisableTag("PILE_SEARCHED_TODAY",false);
        };

        // The output slot refuses every item. The button handler below switches this gate to true
        // only around its own inserts.
        itemInventory.mayInventoryAddItemFunc = (item, inv) => false;

        // Starts the pile with 20 uses. UseCountHelper.Use below spends one per search.
        UseCountHelper.InitUseCountItem(gameItem, 20, false, true);

        // Runs on each press of the search button.
        button.SetCallback(() =>
        {
            // Both conditions must hold: no search yet today, and an empty output slot. For
            // example, if yesterday's loot is still in the slot, pressing does nothing even after
            // the flag was cleared.
            if(!gameItem.IsTag("PILE_SEARCHED_TODAY") && itemInventory.childItem == null)
            {
                // A charge is spent and the flag set before any loot is made, so the day counts as
                // searched even if the insert fails.
                UseCountHelper.Use(gameItem, 1);
                gameItem.EnableTag("PILE_SEARCHED_TODAY", false);

                // Day one gives a fixed scrap_metal drop.
                if (StoreStation.Instance.dayCounter == 1)
                {
                    // The gate is opened just for this insert because the lambda set at setup
                    // refuses every item.
                    itemInventory.mayInventoryAddItemFunc = (item, inv) => true;

                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("scrap_metal"));

                    itemInventory.mayInventoryAddItemFunc = (item, inv) => false;
                }

                // Day two gives a fixed pink_injector.
                if (StoreStation.Instance.dayCounter == 2)
                {
                    itemInventory.mayInventoryAddItemFunc = (item, inv) => true;

                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("pink_injector"));

                    itemInventory.mayInventoryAddItemFunc = (item, inv) => false;
                    // Returning here skips the random table, so day two yields only the injector.
                    return;
                }

                

                itemInventory.mayInventoryAddItemFunc = (item, inv) => true;


                // A first-match chain. Each RNG.Roll is evaluated only when every roll above it
                // failed, so an entry's real chance depends on its position as well as its own
                // argument. If all rolls fail, the final else gives scrap_metal.
                if (RNG.Roll(18))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("scrap_metal"));
                    
                }
                else if (RNG.Roll(8))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("flux_agent"));
                }
                else if (RNG.Roll(8))
				{
					GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("cat_bar"));
				}
                else if (RNG.Roll(8))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("common_electronic"));
                }
                else if (RNG.Roll(8))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("red_beer"));
                }
                else if (RNG.Roll(8))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("birth_control_pill"));
                }
                else if (RNG.Roll(8))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("processed_meat"));
                }
                else if (RNG.Roll(8))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("toilet_paper"));
                }
                else if (RNG.Roll(8))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("kitchen_knife"));
                }
                else if (RNG.Roll(1))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("scav_token"));
                }
                else if (RNG.Roll(1))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("module_extractor"));
                }
                else if (RNG.Roll(2))
                {
                    // Builds an energy credit item with an amount drawn from RNG.GetRandomInt(0,
                    // 100) through PreBuiltItemHelper.
                    GraphUtils.TryAcceptAll(itemInventory, PreBuiltItemHelper.EnergyCredit(RNG.GetRandomInt(0,100)));
                }
                else if (RNG.Roll(8))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("nuts_metal"));
                }
                else if (RNG.Roll(4))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("small_pistol_ammo_nl"));
                }
                else if (RNG.Roll(4))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("caffeine_pill"));
                }
                else if (RNG.Roll(4))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("box_cutter"));
                }
                else if (RNG.Roll(6))
                {
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("pipe_weapon"));
                }
                else
                {
                    // Fallback when no roll above succeeds, so every search that passes the guards
                    // attempts an insert.
                    GraphUtils.TryAcceptAll(itemInventory, DirectoryMaster.Item("scrap_metal"));
                }

                // Closes the gate again so the player still cannot drop items into the output
                // slot.
                itemInventory.mayInventoryAddItemFunc = (item, inv) => false;
            }
        });

        return gameItem;
    }

    /// <summary>
    /// A wrench given the TOOL, WEAPON and MELEE_WEAPON game types. Registered as wrench_orange,
    /// the identifier named in the crafting recipes and WRENCH_FILTER.
    /// </summary>
    private GameItem Wrench()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_construction", "wrench_orange");
        gameItem.name = "Wrench";

        // Three SetGameItemType calls in a row; whether they combine or replace one another is
        // decided inside GameItem.
        gameItem.SetGameItemType("TOOL");
        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("MELEE_WEAPON");

        gameItem.unitValue = 30;

        return gameItem;
    }

    /// <summary>
    /// A steel sheet stack of count units, default 1. Sheets stack by identifier up to 10 per slot.
    /// </summary>
    private GameItem SheetSteel(int count = 1)
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_construction", "steel_sheet_rough");

        // Stacking compares identifiers, so sheets merge only with other steel_sheet items.
        gameItem.mayStackItemFunc = (item, otherItem) => item.identifier == otherItem.identifier;
        // The cap of 10 is the same in every inventory, since the inventory argument is ignored.
        gameItem.maxSlotAmountItemFunc = (_, inventory, _) => 10;

        gameItem.unitCount = count;
        gameItem.name = "Steel Sheet";

        gameItem.unitValue = 8;

        // Tagged as a construction material with SetType, not SetGameItemType.
        gameItem.SetType("CONSTRUCTION_MATERIAL_TAG");

        return gameItem;
    }

    #endregion

    #region DEBUGS
    /// <summary>
    /// A selectable tool that can target items tagged INGOT_PURITY_TAG and hands each such target
    /// to IngotPurityHelper.HandleIngotCheckAnalyser.
    /// </summary>
    private GameItem CreateSpectralAnalyser()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_tool", "spectral_analyser");
        gameItem.name = "Spectral Analyser";
        gameItem.shortDescription = "Can be use to test the purity of metal ingots";
        gameItem.SetGameItemType("TOOL");
        gameItem.unitValue = 50;

        // Selection is allowed wherever the tool sits.
        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        // The targeting functions are added with +=, so they combine with any handlers already on
        // these delegates.
        gameItem.mayThisTargetItemFunc += (s, t) => t.IsTag("INGOT_PURITY_TAG");
        gameItem.canThisTargetItemFunc += (s, t) => t.IsTag("INGOT_PURITY_TAG");
        // Does no checks of its own; the target filter above decides what may reach it.
        gameItem.onThisTargetItemFunc += (s, t) =>
        {
            IngotPurityHelper.HandleIngotCheckAnalyser(t);
            return;
        };

        return gameItem;
    }
    #endregion

    #region Backpacks
    /// <summary>
    /// A 6x6 backpack with one pouch slot restricted to POUCH_TAG. The slot shows a faded injector
    /// pouch sprite and a [Pouch Slot] tooltip.
    /// </summary>
    private GameItem BackpackSmallModular()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule, GameInventory itemInventory) = DirectoryUtils.CreateModularBackpackInv(6, 6, true, true, 0);

        GameItem gameItem = EquippableBack().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_backpack2", "simple_backpack_modular");

        (itemInventoryModule as GameSlotInventory).SetBackgroundFadeSprite("Items/items_container", "injector_pouch", 0.5f, 0.5f);

        AudioHelper.InitBackpack(gameItem);

        gameItem.unitValue = 60;
        gameItem.name = "Small Modular Backpack";

        // Modular backpack setup runs before the main grid gets backpack wiring and the module
        // gets its filter.
        ContainerHelper.InitModularBackpack(gameItem);
        (itemInventoryModule as GameSlotInventory).SetTooltipName("[Pouch Slot]");



        ContainerHelper.InitBackpackItem(itemInventory, gameItem);
        // The pouch filter is applied after InitBackpackItem here, while the medium and large
        // backpacks apply it before.
        ContainerHelper.AllowOnlyTaggedItem(itemInventoryModule, "POUCH_TAG", false);

        return gameItem;
    }

    /// <summary>
    /// A 6x8 backpack with a pouch slot on each side, each slot restricted to POUCH_TAG.
    /// </summary>
    private GameItem BackpackMediumModular()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModuleLeft, GameInventory itemInventory, GameInventory itemInventoryModuleRight)
        = DirectoryUtils.CreateMediumModularBackpackInv(6, 8, true, true, 0);

        GameItem gameItem = EquippableBack().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_backpack2", "simple_backpack_modular_medium");

        (itemInventoryModuleLeft as GameSlotInventory).SetBackgroundFadeSprite("Items/items_container", "injector_pouch", 0.5f, 0.5f);
        (itemInventoryModuleRight as GameSlotInventory).SetBackgroundFadeSprite("Items/items_container", "injector_pouch", 0.5f, 0.5f);

        (itemInventoryModuleLeft as GameSlotInventory).SetTooltipName("[Pouch Slot]");
        (itemInventoryModuleRight as GameSlotInventory).SetTooltipName("[Pouch Slot]");

        AudioHelper.InitBackpack(gameItem);

        gameItem.unitValue = 130;
        gameItem.name = "Modular Backpack";

        ContainerHelper.InitModularBackpack(gameItem);
        

        // Both side slots get the same POUCH_TAG filter; the main grid has none.
        ContainerHelper.AllowOnlyTaggedItem(itemInventoryModuleLeft, "POUCH_TAG", false);
        ContainerHelper.AllowOnlyTaggedItem(itemInventoryModuleRight, "POUCH_TAG", false);


        // Only the main grid is passed to InitBackpackItem, as in the other modular backpacks.
        ContainerHelper.InitBackpackItem(itemInventory, gameItem);

        return gameItem;
    }

    /// <summary>
    /// Uses the same two-module window builder as the medium backpack, with a 7x10 grid, and is
    /// valued at 280.
    /// </summary>
    private GameItem BackpackLargeModular()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModuleLeft, GameInventory itemInventory, GameInventory itemInventoryModuleRight)
        = DirectoryUtils.CreateMediumModularBackpackInv(7, 10, true, true, 0);

        GameItem gameItem = EquippableBack().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_backpack2", "simple_backpack_modular_large");

        (itemInventoryModuleLeft as GameSlotInventory).SetBackgroundFadeSprite("Items/items_container", "injector_pouch", 0.5f, 0.5f);
        (itemInventoryModuleRight as GameSlotInventory).SetBackgroundFadeSprite("Items/items_container", "injector_pouch", 0.5f, 0.5f);

        (itemInventoryModuleLeft as GameSlotInventory).SetTooltipName("[Pouch Slot]");
        (itemInventoryModuleRight as GameSlotInventory).SetTooltipName("[Pouch Slot]");

        AudioHelper.InitBackpack(gameItem);

        gameItem.unitValue = 280;
        gameItem.name = "Large Modular Backpack";

        ContainerHelper.InitModularBackpack(gameItem);

        ContainerHelper.AllowOnlyTaggedItem(itemInventoryModuleLeft, "POUCH_TAG", false);
        ContainerHelper.AllowOnlyTaggedItem(itemInventoryModuleRight, "POUCH_TAG", false);


        ContainerHelper.InitBackpackItem(itemInventory, gameItem);

        return gameItem;
    }


    #endregion
    /// <summary>
    /// A selectable consumable that can target items tagged enemy. On a successful cast it destroys
    /// itself, so a failed cast leaves it in the inventory.
    /// </summary>
    private GameItem MolotovCocktail()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "molotov_cocktail");

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        gameItem.mayItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.canItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            // The cast result decides consumption: only a true result leads to Destroy.
            if (GameMaster.current.raidManager.CastAbility(s, t))
            {
                s.Destroy();
            }
            return;
        };

        // The burn effect is added to the item's effect list; the same effect is reused by
        // IncendiaryGrenade.
        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("molotov_cocktail_burn"));

        gameItem.unitValue = 35;

        gameItem.name = "Molotov Cocktail";

        AudioHelper.InitGrenade(gameItem);

        return gameItem;
    }

    /// <summary>
    /// A 7x7 container tagged SAFE_TAG. The description text is shown to the player; the tag is
    /// what marks the item in code.
    /// </summary>
    private GameItem Safe()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(7, 7, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_furniture", "safe");

        gameItem.unitValue = 225;

        ContainerHelper.InitContainerItem(itemInventory, gameItem);

        gameItem.name = "Safe";
        gameItem.shortDescription = "Items stored inside will not be stolen but can still be found during inspections. Can't store other containers or machines.";

        // Tagging happens after container setup and the description.
        gameItem.EnableTag("SAFE_TAG", false);

        return gameItem;
    }

    /// <summary>
    /// A 20x20 storage bay that refuses removal from its inventory and is tagged
    /// SYSTEM_TAG_UTILITY.
    /// </summary>
    private GameItem LargeStorageBay()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(20, 20, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "large_storage_bay");

        gameItem.unitValue = 300;

        // Uses the TagOnly container setup, as the injector pouches do.
        ContainerHelper.InitContainerItemTagOnly(itemInventory, gameItem);

        gameItem.name = "Large Storage Bay";
        gameItem.shortDescription = "A large storage bay usually found in specialised cargo ship.";
        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;

        gameItem.EnableTag("SYSTEM_TAG_UTILITY", false);

        return gameItem;
    }



    /// <summary>
    /// A plant branch set up as a seed item. The string argument is the registered key aloe_vera,
    /// passed with numeric settings that HydroponicHelper interprets.
    /// </summary>
    private GameItem AloeVera()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "aloe_vera");

        HydroponicHelper.InitSeedItem(gameItem, 100, 6, "aloe_vera", 50, 50, 50, 1, 100);

        gameItem.name = "Aloe Vera Branch";
        gameItem.shortDescription = "A heavily modified plant that's good at producing oxygen and can be craft into medical gel. Aloe Vera branch can be directly planted to grown more.";
        gameItem.unitValue = 10;

        return gameItem;
    }

    /// <summary>
    /// A consumable usable on any target whose name does not contain the text Enemy. It is
    /// destroyed on a successful cast.
    /// </summary>
    private GameItem Lifeweed()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "nutrifruit");

        gameItem.name = "Lifeweed";
        gameItem.EnableManufacturer("pastel");
        gameItem.unitValue = 10;

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        // Targeting is decided by the target's name text, not by the enemy tag that the grenades
        // check.
        gameItem.mayItemTargetItemFunc = (s, t) => !t.name.Contains("Enemy");
        gameItem.canItemTargetItemFunc = (s, t) => !t.name.Contains("Enemy");
        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            if (GameMaster.current.raidManager.CastAbility(s, t))
            {
                s.Destroy();
            }
            return;
        };

        // Adds a bonus accuracy of 1000 along with the heal and accuracy effects.
        gameItem.bonusAccuracy = 1000;
        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("lifeweed_heal"));
        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("lifeweed_accuracy"));

        // Marks the item with the medical proficiency.
        gameItem.EnableProficiency("MEDICAL_PROFICIENCY");

        return gameItem;
    }

    /// <summary>
    /// A seed item whose string argument is the lifeweed key, the key the Lifeweed item is
    /// registered under.
    /// </summary>
    private GameItem LifeweedSeed()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "nutrifruit_seed");

        gameItem.name = "Lifeweed Seed";
        gameItem.EnableManufacturer("pastel");
        
        HydroponicHelper.InitSeedItem(gameItem, 100, 3, "lifeweed", 50, 50, 50, 1, 100);

        return gameItem;
    }

    /// <summary>
    /// Charged equipment that can target only the character carrying it. When charged it casts its
    /// ability and resets its draw progress; otherwise it logs that it is still charging.
    /// </summary>
    private GameItem MirageGenerator()
    {
        (PixelWindow itemWindow, GameInventory itemInventory, var itemInventoryModule) = DirectoryUtils.CreateEquipmentWindow(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "mirage_generator").SetContentWindow(itemWindow);
        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        // FindParentType walks up from the generator to its owning character, so the only valid
        // target is that character.
        gameItem.mayItemTargetItemFunc = (s, t) => s.FindParentType<GameCharacterItem>() == t;
        gameItem.canItemTargetItemFunc = (s, t) => s.FindParentType<GameCharacterItem>() == t;
        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            // Checks charge before casting. The charge is reset after the cast whatever the cast
            // returned.
            if (EquipmentHelper.IsEquipmentCharged(s))
            {
                GameMaster.current.raidManager.CastAbility(s, t);
                EquipmentHelper.ResetEquipmentDrawProgress(gameItem);
            }
            else
            {
                CombatLog.log("Mirage Projector is still charging...", RenderHandler.ColorPalette.VeryLightGray);
            }
            return;
        };

        // Uses the mirage_generator combat ability; the target functions above only decide when it
        // can be cast.
        gameItem.ability = DirectoryMaster.CombatAbility("mirage_generator");

        // Passes the inventories in main, module order, followed by two numeric settings.
        EquipmentHelper.InitEquipment(gameItem, itemInventoryModule, itemInventory, 2, 10);

        gameItem.SetType("TECHNICAL_EQUIPMENT_TAG");

        gameItem.unitValue = 100;

        return gameItem;
    }

    /// <summary>
    /// A contraband grenade with audio and the WEAPON and MUNITION types. No select or target
    /// functions are set.
    /// </summary>
    private GameItem AntiqueGrenade()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "frag");

        gameItem.name = "Antique Fragmentation Grenade";
        gameItem.shortDescription = "A very old grenade, but still deadly.";

        AudioHelper.InitGrenade(gameItem);

        // Contraband level 2, the same level the firearms here use.
        ContrabandHelper.InitContrabandItem(gameItem, 2);

        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("MUNITION");

        gameItem.unitValue = 40;

        return gameItem;
    }

    /// <summary>
    /// A selectable grenade that can target items tagged enemy, casts the frag_grenade ability, and
    /// destroys itself on a successful cast.
    /// </summary>
    private GameItem FragGrenade()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "frag");

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        gameItem.mayItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.canItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            if (GameMaster.current.raidManager.CastAbility(s, t))
            {
                s.Destroy();
            }
            return;
        };

        // The cast above uses the ability assigned here.
        gameItem.ability = DirectoryMaster.CombatAbility("frag_grenade");

        AudioHelper.InitGrenade(gameItem);

        gameItem.unitValue = 45;
        gameItem.EnableProficiency("TACTICAL_PROFICIENCY");
        // Tagged as tactical equipment with the tactical proficiency.
        gameItem.SetType("TACTICAL_EQUIPMENT_TAG");
        return gameItem;
    }

    /// <summary>
    /// Built like FragGrenade, but carries the burn effect in its effect list instead of an
    /// ability.
    /// </summary>
    private GameItem IncendiaryGrenade()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "small_incendiary");

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        gameItem.mayItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.canItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            if (GameMaster.current.raidManager.CastAbility(s, t))
            {
                s.Destroy();
            }
            return;
        };

        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("molotov_cocktail_burn"));

        gameItem.unitValue = 35;

        gameItem.name = "Incendiary Grenade";

        AudioHelper.InitGrenade(gameItem);

        gameItem.EnableProficiency("TACTICAL_PROFICIENCY");
        gameItem.SetType("TACTICAL_EQUIPMENT_TAG");

        return gameItem;
    }

    /// <summary>
    /// A document item that opens the security card panel when activated and is tagged important.
    /// </summary>
    public GameItem SecCard()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/itematlas", "sec_card");

        gameItem.name = "Security Business Card";
        gameItem.flavorText = "Stay Safe.";
        gameItem.unitValue = 0;

        // The activation gates accept every item, inventory and slot.
        gameItem.canActivateSlotItemFunc = (_, _, _) => true;
        gameItem.mayActivateSlotItemFunc = (_, _, _) => true;

        gameItem.SetGameItemType("DOCUMENT");

        gameItem.EnableTag("IMPORTANT_TAG", false);

        
        // Opens the panel through the PaperUIManager singleton.
        gameItem.onActivateSlotItemFunc = (curItem, curInv, marker) =>
        {
            PaperUIManager.Instance.OpenSecCard();
        };
        

        return gameItem;
    }

    /// <summary>
    /// A document book whose grid accepts items carrying either GUIDE_PAPER_TAG or
    /// MAGNIFYING_GLASS.
    /// </summary>
    private GameItem VisualInspectionBook()
    {
        (PixelWindow itemContentWindow, GameGridInventory itemInventory) = DirectoryUtils.CreateBookWindow();
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "visual_book").SetContentWindow(itemContentWindow);

        gameItem.name = "Inspection Guide Handbook";
        gameItem.shortDescription = "A handy book that can hold all the visual inspection and appraisal guides.";


        gameItem.EnableTag("DOCUMENT", false);
        gameItem.SetGameItemType("DOCUMENT");
        gameItem.EnableTag("IMPORTANT_TAG", false);
        gameItem.EnableTag("CONTAINER_TAG", false);
        gameItem.unitValue = 0;

        // The Or variant accepts an item with any one of the listed tags; the plain variant used
        // elsewhere takes a single tag.
        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventory, new string[] { "GUIDE_PAPER_TAG", "MAGNIFYING_GLASS" }, false);

        
        return gameItem;
    }


   
    #region ORGANS


    /// <summary>
    /// A heart organ. Of the four organs here, only the heart sets the ORGAN game type and a value
    /// above 1 (300).
    /// </summary>
    private GameItem CreateHeart()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_organ", "organ_heart");
        gameItem.name = "Heart";
        gameItem.unitValue = 300;

        // OrganHelper finishes the heart before the game type is set.
        OrganHelper.InitHeart(gameItem);

       gameItem.SetGameItemType("ORGAN");

        return gameItem;
    }


    /// <summary>
    /// A lung organ using the left-lung sprite and a value of 1.
    /// </summary>
    private GameItem CreateLung()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_organ", "organ_lung_left");
        gameItem.name = "Lung";
        gameItem.unitValue = 1;

        OrganHelper.InitLung(gameItem);

        return gameItem;
    }

    /// <summary>
    /// A kidney organ using the left-kidney sprite and a value of 1.
    /// </summary>
    private GameItem CreateKidney()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_organ", "organ_kidney_left");
        gameItem.name = "Kidney";
        gameItem.unitValue = 1;

        OrganHelper.InitKidney(gameItem);

        return gameItem;
    }

    /// <summary>
    /// A liver organ with a value of 1, finished by OrganHelper.InitLiver.
    /// </summary>
    private GameItem CreateLiver()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_organ", "organ_liver");
        gameItem.name = "Liver";
        gameItem.unitValue = 1;

        OrganHelper.InitLiver(gameItem);

        return gameItem;
    }

    #endregion

    #region Guns

    /// <summary>
    /// A long-barrel revolver with weapon and firearm types, valued through SetValue(200) and
    /// registered as contraband level 2. No gun or audio initialiser is called.
    /// </summary>
    private GameItem CreateRevolverLong()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_sec", "revolver_long");
        gameItem.name = "Lancewell 7\" Revolver";
        gameItem.shortDescription = "A 7\" Lancewell revolver chambered in .45 AFP. This long barrel variant sport better ballistic performance.";

        gameItem.flavorText = "A simple and highly reliable weapon. Designed to endure extreme conditions, while requiring minimum maintenance.";
        gameItem.EnableManufacturer("frontier");

        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("FIREARM");

        // Uses SetValue rather than assigning unitValue, as the other firearms here do.
        gameItem.SetValue(200);

        ContrabandHelper.InitContrabandItem(gameItem, 2);

        return gameItem;
    }

    /// <summary>
    /// The short revolver, built like the long one and valued at 180.
    /// </summary>
    private GameItem CreateRevolverShort()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_sec", "revolver_short");
        gameItem.name = "Lancewell Snub Nose Revolver";
        gameItem.shortDescription = "A compact revolver chambered in .45 AFP. This one is designed for conceal carry.";

        gameItem.flavorText = "A simple and highly reliable weapon. Designed to endure extreme conditions, while requiring minimum maintenance.";
        gameItem.EnableManufacturer("frontier");

        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("FIREARM");

        gameItem.SetValue(180);
        ContrabandHelper.InitContrabandItem(gameItem, 2);
        return gameItem;
    }

    /// <summary>
    /// The tactical snub revolver. It adds the MIDLINE type, pistol audio and GunHelper.InitGun,
    /// then is valued at 230.
    /// </summary>
    private GameItem CreateRevolverShortTactical()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_sec", "revolver_short_tac");
        gameItem.name = "Lancewell Snub Nose Tactical";
        gameItem.shortDescription = "A compact revolver chambered in .45 AFP with built-in mods. This one is designed for conceal carry.";

        gameItem.flavorText = "A simple and highly reliable weapon. Designed to endure extreme conditions, while requiring minimum maintenance.";
        gameItem.EnableManufacturer("frontier");

        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("FIREARM");

        gameItem.SetGameItemType("MIDLINE");
        AudioHelper.InitPistol(gameItem);
        // The eight integers are positional arguments to GunHelper.InitGun;
        // CreateHeavyHandmadePistolSuppressed passes its own set in the same order.
        GunHelper.InitGun(gameItem,
                25,
                55,
                85,
                40,
                65,
                35,
                10,
                75
                );

        gameItem.SetValue(230);

        ContrabandHelper.InitContrabandItem(gameItem, 2);
        return gameItem;
    }

    #endregion

    #region Ammo
    /// <summary>
    /// A 3x2 box that accepts only owned ammunition. Toggling switches it between packaged and
    /// unpackaged, and toggling is possible only while the box holds something.
    /// </summary>
    private GameItem AmmoBox()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(3, 2, true);
        GameItem gameItem = GameItem.Empty().
        SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_sec", "ammo_box");

        gameItem.unitValue = 1;

        gameItem.name = "Ammo Box (Unpackaged)";

        gameItem.flavorText = "A paper box used to store ammunition. This one is unpackaged";
        gameItem.shortDescription = "Fill this box with ammunition and package it.";

        // Both toggle gates test the captured itemInventory, so an empty box cannot be toggled.
        gameItem.canToggleSlotItemFunc = (s, _, _) => itemInventory.childItems.Count != 0;
        gameItem.mayToggleSlotItemFunc = (s, _, _) => itemInventory.childItems.Count != 0;

        // An item is accepted only if it is typed AMMUNITION and GeneralHelper reports it as
        // owned.
        itemInventory.mayInventoryAddItemFunc = (addedItem, parentInventory) =>
         {
             if (addedItem.IsGameItemType("AMMUNITION") && GeneralHelper.IsItemOwned(addedItem))
            {
                 return true;
             }

             return false;
         };

        // AMMO_BOX_TAG marks the box; AMMO_BOX_PACKAGED_TAG, read in the toggle below, tracks its
        // state.
        gameItem.EnableTag("AMMO_BOX_TAG", false);
        gameItem.onToggleSlotItemFunc = (curItem, curInv, marker) =>
        {
            // If AMMO_BOX_PACKAGED_TAG is present the box is unpackaged; otherwise it is packaged.
            if(curItem.IsTag("AMMO_BOX_PACKAGED_TAG"))
            {
                AmmoBoxHelper.Unpackage(curItem);
            }
            else
            {
                // After packaging, the store is told only when the box sits in the emporium's back
                // inventory. The null check comes first so a box outside any inventory skips the
                // comparison.
                AmmoBoxHelper.Package(curItem);

                if((curInv != null) && (curInv == EmporiumEntry.Instance.backInvinvElement))
                PlayerStore.Instance.AddedItemToWeightedArea(curItem);
            }
        };

        return gameItem;
    }

    /// <summary>
    /// A document item that opens the codebook panel when activated.
    /// </summary>
    public GameItem CodeBook()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/itematlas", "codebook");

        gameItem.name = "Codebook";
        gameItem.flavorText = "";
        gameItem.unitValue = 0;

        gameItem.canActivateSlotItemFunc = (_, _, _) => true;
        gameItem.mayActivateSlotItemFunc = (_, _, _) => true;

        gameItem.SetGameItemType("DOCUMENT");

        // Activation calls PaperUIManager.Instance.OpenCodeBook; the activating item and slot are
        // not used.
        gameItem.onActivateSlotItemFunc = (curItem, curInv, marker) =>
        {
            PaperUIManager.Instance.OpenCodeBook();
        };

        return gameItem;
    }

    #endregion

    #region Medical

    /// <summary>
    /// Gel with five uses and two modes, each costing one use: cast the aloe heal on a friendly
    /// character, or turn a bandage_item into a topical_bandage_item.
    /// </summary>
    private GameItem AloeVeraGel()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_medical", "hemostatic_agent");
        gameItem.name = "Bottle of Aloe Vera Gel";
        gameItem.shortDescription = "This gel contains medical propriety and help with wounds when directly applied.";

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        // Friendly means a GameCharacterItem without the enemy tag.
        gameItem.mayThisTargetItemFunc += (s, t) => ((t is GameCharacterItem) && !t.IsTag("enemy"));
        gameItem.canThisTargetItemFunc += (s, t) => ((t is GameCharacterItem) && !t.IsTag("enemy"));
        // Both onThisTargetItemFunc handlers run for each target, so each repeats its own target
        // test before acting.
        gameItem.onThisTargetItemFunc += (s, t) =>
        {
            // CanUse runs before the cast, and Use only after a successful cast, so a failed cast
            // costs nothing.
            if (((t is GameCharacterItem) && !t.IsTag("enemy")) && UseCountHelper.CanUse(s, 1))
            {
                if (GameMaster.current.raidManager.CastAbility(s, t))
                {
                    UseCountHelper.Use(s, 1);
                }
            }
            return;
        };

        // The second mode accepts targets whose identifier is exactly bandage_item.
        gameItem.mayThisTargetItemFunc += (s, t) => t.identifier.Equals("bandage_item");
        gameItem.canThisTargetItemFunc += (s, t) => t.identifier.Equals("bandage_item");
        gameItem.onThisTargetItemFunc += (s, t) =>
        {
            if (t.identifier.Equals("bandage_item") && UseCountHelper.CanUse(s, 1))
            {
                // The replacement goes into the bandage's own inventory, the bandage is then
                // destroyed, and the use is spent last.
                GraphUtils.TryAcceptAll(t.parentInventory, DirectoryMaster.Item("topical_bandage_item"));
                t.Destroy();

                UseCountHelper.Use(s, 1);
            }
            return;
        };

        // The effect list holds only the heal; the bandage mode does not use it.
        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("aloe_vera_heal"));

        gameItem.EnableProficiency("MEDICAL_PROFICIENCY");

        gameItem.unitValue = 7;

        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);

        // Five uses. The flags match those passed by HemostaticAgent.
        UseCountHelper.InitUseCountItem(gameItem, 5, true, true);

        return gameItem;
    }

   

    /// <summary>
    /// Powder with five uses and one mode: turn a bandage_item into a hemostatic_bandage_item. It
    /// cannot target characters.
    /// </summary>
    private GameItem HemostaticAgent()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_medical", "hemostatic_agent");
        gameItem.name = "Bottle of Hemostatic Powder";
        gameItem.shortDescription = "This contains hemostatic agent that helps with stopping bleeding by assisting the blood to clot. Combine this with a bandage. Do not directly apply on wounds";

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        gameItem.mayThisTargetItemFunc += (s, t) => t.identifier.Equals("bandage_item");
        gameItem.canThisTargetItemFunc += (s, t) => t.identifier.Equals("bandage_item");
        gameItem.onThisTargetItemFunc += (s, t) =>
        {
            // The identifier and remaining uses are checked again inside the handler before
            // anything changes.
            if (t.identifier.Equals("bandage_item") && UseCountHelper.CanUse(s, 1))
            {
                // The new bandage goes into the old bandage's inventory before the old one is
                // destroyed and a use is spent.
                GraphUtils.TryAcceptAll(t.parentInventory, DirectoryMaster.Item("hemostatic_bandage_item"));
                t.Destroy();

                UseCountHelper.Use(s, 1);
            }
            return;
        };

        gameItem.EnableProficiency("MEDICAL_PROFICIENCY");

        gameItem.unitValue = 10;

        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);

        UseCountHelper.InitUseCountItem(gameItem, 5, true , true);


        return gameItem;
    }

    #endregion

    #region ARMOR
    /// <summary>
    /// A test item whose sprite modifier function returns one overlay from the water_container
    /// sheet, tinted with a colour from MetaHelper.HexToColor.
    /// </summary>
    public GameItem TestWater()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/water_container", "water_test1");
        gameItem.name = "Test Water";
        gameItem.shortDescription = "";

        // Builds a new list on each call. The machine argument is ignored, so every caller gets
        // the same overlay.
        gameItem.getItemSpriteModifierForItemFunc = (machine) => new List<ItemSpriteModifier>
        {
            new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/water_container", "water_test2"),
            new Vector2(0,0),
            0,
            false,
            0,
            false,
            MetaHelper.HexToColor("9b4a3d"))
        };

        // Validate is called after the modifier is in place.
        gameItem.Validate();

        return gameItem;
    }

    /// <summary>
    /// The same as TestWater but overlays blue_test_base.
    /// </summary>
    public GameItem TestWater2()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/water_container", "water_test1");
        gameItem.name = "Test Water 2 (Blue Base)";
        gameItem.shortDescription = "";

        gameItem.getItemSpriteModifierForItemFunc = (machine) => new List<ItemSpriteModifier>
        {
            new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/water_container", "blue_test_base"),
            new Vector2(0,0),
            0,
            false,
            0,
            false,
            MetaHelper.HexToColor("9b4a3d"))
        };

        // Validated after the modifier is assigned, as in TestWater.
        gameItem.Validate();

        return gameItem;
    }

    /// <summary>
    /// The same as TestWater but overlays red_test_base.
    /// </summary>
    public GameItem TestWater3()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/water_container", "water_test1");
        gameItem.name = "Test Water 3 (Red Base)";
        gameItem.shortDescription = "";

        gameItem.getItemSpriteModifierForItemFunc = (machine) => new List<ItemSpriteModifier>
        {
            new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/water_container", "red_test_base"),
            new Vector2(0,0),
            0,
            false,
            0,
            false,
            MetaHelper.HexToColor("9b4a3d"))
        };

        gameItem.Validate();

        return gameItem;
    }


    /// <summary>
    /// A suppressed pistol with its gun stats, the LOWTECH type and contraband level 2, valued
    /// through SetValue(225).
    /// </summary>
    private GameItem CreateHeavyHandmadePistolSuppressed()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_sec", "heavy_handmade_pistol_s");
        gameItem.name = "Ironcraft 10S";
        gameItem.shortDescription = "A heavy open-sourced pistol chambered in 10mm. This one is contains build-in mods including an integral suppressor.";

        gameItem.flavorText = "This variant is known to be used by Republic intelligence services in operations that require plausible deniability.";

        gameItem.EnableManufacturer("spacer");

        // Eight positional integers for GunHelper.InitGun, in the same order as the tactical
        // revolver's.
        GunHelper.InitGun(gameItem,
                            38,
                            45,
                            40,
                            40,
                            40,
                            45,
                            10,
                            70
                            );

        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("FIREARM");

        gameItem.SetGameItemType("LOWTECH");

        // Enables GUN_SUPPRESSED_TAG and stores the integer 1 in its state in a single ModifyTag
        // call.
        gameItem.ModifyTag("GUN_SUPPRESSED_TAG", (state) => state.Enable().SetInt(1), false);

        gameItem.SetValue(225);
        ContrabandHelper.InitContrabandItem(gameItem, 2);
        return gameItem;
    }

    /// <summary>
    /// An armor plate built from one ArmorHelper.InitArmorItem call with seven positional integers,
    /// plus armour audio.
    /// </summary>
    private GameItem ArmorTitan10()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_armor", "titan_armor");
        gameItem.name = "Titanite Serie X Armor Plate";
        gameItem.shortDescription = "The latest version of the Republic's standard body armor. While it provides less protection, more importantly it's more durable and much cheaper to produce.";
        gameItem.EnableManufacturer("republic");

        // Each Titanite variant passes its own seven integers in this order; compare the calls
        // below when adjusting balance.
        ArmorHelper.InitArmorItem(gameItem, 100, 15, 0, 0, 0, -5, -5);

        AudioHelper.InitArmour(gameItem);
        gameItem.unitValue = 50;
        return gameItem;
    }

    /// <summary>
    /// The L variant, with its own stats and a value of 150.
    /// </summary>
    private GameItem ArmorTitan10L()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_armor", "titan_armor10l");
        gameItem.name = "Titanite Serie X (L) Armor Plate";
        gameItem.shortDescription = "Lightweight variant of the Serie X armor. Issued to security forces and troops stationned in low-risks area. Prefered by Republic's Long Range Reconnaissance Patrol units. It is designed to be lightweight and flexible.";
        gameItem.EnableManufacturer("republic");

        ArmorHelper.InitArmorItem(gameItem, 80, 12, 0, 0, 0, -2, -2);
        AudioHelper.InitArmour(gameItem);
        gameItem.unitValue = 150;
        return gameItem;
    }

    /// <summary>
    /// The H variant, with its own stats and a value of 90.
    /// </summary>
    private GameItem ArmorTitan10H()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_armor", "titan_armor10h");
        gameItem.name = "Titanite Serie X (H) Armor Plate";
        gameItem.shortDescription = "Heavy variant of the Serie X armor. Designed to be robust and durable, able to withstand the rigors of prolonged combat while providing superior protection. It can be heavy and cumbersome to wear for extended periods.";
        gameItem.EnableManufacturer("republic");

        ArmorHelper.InitArmorItem(gameItem, 150, 20, 5, 3, 0, -6, -8);
        AudioHelper.InitArmour(gameItem);
        gameItem.unitValue = 90;
        return gameItem;
    }

    /// <summary>
    /// The S variant, with its own stats and a value of 120.
    /// </summary>
    private GameItem ArmorTitan10S()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_armor", "titan_armor10s");
        gameItem.name = "Titanite Serie X (S) Armor Plate";
        gameItem.shortDescription = "Rare variant of the Serie X armor. Issued sparingly to Republic's special forces. This variant offer better protection and durability without sacrificing mobility but made it too expensive to ever mass produce. This armor is devoid of any Republic marking on it.";
        gameItem.EnableManufacturer("republic");

        ArmorHelper.InitArmorItem(gameItem, 125, 18, 5, 1, 0, -2, -3);
        AudioHelper.InitArmour(gameItem);
        gameItem.unitValue = 120;
        return gameItem;
    }

    /// <summary>
    /// The Serie IX plate, with its own stats and a value of 100.
    /// </summary>
    private GameItem ArmorTitan9()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_armor", "titan_armor9");
        gameItem.name = "Titanite Serie IX Armor Plate";
        gameItem.shortDescription = "An older serie Titanite armour. Provide more protection than the new serie X but is less durable. Prefered by the Republic's veteran troops over it's newer counterpart";
        gameItem.EnableManufacturer("republic");

        ArmorHelper.InitArmorItem(gameItem, 65, 30, 0, 3, 0, -6, -6);
        AudioHelper.InitArmour(gameItem);
        gameItem.unitValue = 100;
        return gameItem;
    }
    #endregion
    #region CLOTH

    /// <summary>
    /// An amenity item that adds to amenities_nutrition through AddAmenities with two integers.
    /// </summary>
    private GameItem BoxTeaBag()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_amenities", "box_tea_bag");
        gameItem.name = "Box of 100 Iption Black Tea Bag";

        gameItem.AddAmenities("amenities_nutrition", 1, 100);

        return gameItem;
    }

    /// <summary>
    /// An amenity item for amenities_substance, also tagged CIGARETTE_TAG.
    /// </summary>
    private GameItem PacketCigaretteBlack()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_amenities", "cig_black");
        gameItem.name = "Pack of Black Cigarette";

        gameItem.AddAmenities("amenities_substance", 3, 20);

        gameItem.EnableManufacturer("pastel");
        gameItem.EnableTag("CIGARETTE_TAG", false);

        return gameItem;
    }

    /// <summary>
    /// An amenity item for amenities_hygene, typed HOUSEHOLD_GOOD.
    /// </summary>
    private GameItem Soap()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_amenities", "soap");
        gameItem.name = "Bar of Soap";

        gameItem.SetGameItemType("HOUSEHOLD_GOOD");

        gameItem.AddAmenities("amenities_hygene", 1, 25);

        gameItem.EnableManufacturer("pastel");

        return gameItem;
    }


    #endregion

    #region Useless/Unused

    /// <summary>
    /// A fabric item registered as bedsheet. Butchering melee weapons built by
    /// CreateMeleeWeaponAbilityItem turn an item with that identifier into two bandage_item items.
    /// </summary>
    private GameItem Bedsheet()
	{
		GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_armor", "kotton_fabric");
		gameItem.name = "Bed Sheet";
		gameItem.SetValue(4);
		return gameItem;
	}

    /// <summary>
    /// Charged equipment that can target doors. It reads the door's ROOM_ID_INT tag, finds the
    /// station room with that id, and logs how many entities its npcParty holds. Module add and
    /// remove recompute its power.
    /// </summary>
    private GameItem TacitalEntryDevice()
    {
        (PixelWindow itemWindow, GameInventory itemInventoryModule, GameInventory itemInventory) = DirectoryUtils.CreateEquipmentWindow(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "mirage_generator").SetContentWindow(itemWindow);

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (g, _, _) => true;

        // Only items tagged DOOR_TAG can be targeted.
        gameItem.mayItemTargetItemFunc = (s, t) => t.IsTag("DOOR_TAG");
        gameItem.canItemTargetItemFunc = (s, t) => t.IsTag("DOOR_TAG");
        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            if (EquipmentHelper.IsEquipmentCharged(s))
            {
                // Lists every room in the current raid's station; the loop matches rooms by
                // roomId.
                var roomList = GameMaster.current.raidManager.station.GetAllRooms();

                // The door's room id comes from its ROOM_ID_INT tag.
                int id = t.GetTagReadonly("ROOM_ID_INT").GetInt();

                foreach (var item in roomList)
                {
                    if (item.roomId == id)
                    {
                        CombatLog.log("Scanning Room...", RenderHandler.ColorPalette.VeryLightGray);



                        // A null npcParty is reported as no entities detected; otherwise the
                        // party's child count is logged.
                        if (item.npcParty != null)
                        {
                            CombatLog.log("T.E.D. has detected " + item.npcParty.childItems.Count.ToString() + " entities in the target room.", RenderHandler.ColorPalette.VeryLightGray);
                        }
                        else
                        {
                            CombatLog.log("T.E.D. has not detected any entity in the target room.", RenderHandler.ColorPalette.VeryLightGray);
                        }
                    }


                    EquipmentHelper.ResetEquipmentDrawProgress(gameItem);
                }

            }
            else
            {
                CombatLog.log("T.E.D. is still charging...", RenderHandler.ColorPalette.VeryLightGray);
            }

            return;
        };

        // Passes the inventories in the reverse order to MirageGenerator, together with two
        // numeric settings and false.
        EquipmentHelper.InitEquipment(gameItem, itemInventory, itemInventoryModule, 5, 5, false);

        // When an EQUIPMENT_MODULE_TAG item enters the module inventory, the module effect is
        // recomputed first and the modified power applied second.
        itemInventoryModule.onSlotAddItemEndFunc += (addedItem, _, _) =>
        {
            if (addedItem.IsTag("EQUIPMENT_MODULE_TAG"))
            {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, gameItem);
                ModuleHelper.ApplyEquipmentModifiedPower(gameItem);
            }
        };

        // Removal repeats the same recompute-then-apply pair, so the device's power follows the
        // modules currently installed.
        itemInventoryModule.onSlotRemoveItemEndFunc += (addedItem, _, _) =>
        {
            if (addedItem.IsTag("EQUIPMENT_MODULE_TAG"))
            {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, gameItem);
                ModuleHelper.ApplyEquipmentModifiedPower(gameItem);
            }
        };

        gameItem.name = "Tactical Entry Device";
        gameItem.shortDescription = "T.E.D. for short. A device able to detect the presence of a entity behind a door. Used by police and military in urban operation.";

        gameItem.unitValue = 250;

        return gameItem;
    }

    #endregion

    /// <summary>
    /// A crate of nutrifruit with weight 2000 and fresh-food state. Activating it, only when owned,
    /// removes the crate and inserts four nutrifruit items that copy its freshness and share out
    /// its weight.
    /// </summary>
    private GameItem NutrifruitCrate()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "nutrifruit_crate");
        gameItem.name = "Crate of Nutrifruit";
        gameItem.unitValue = 32;

        // Sets the identifier directly, since the crate is built here and not looked up by key.
        gameItem.identifier = "nutrifruit_crate";

        GeneralHelper.InitWeight(gameItem, 2000);

        gameItem.SetGameItemType("FOOD");
        FoodItemHelper.InitFreshFood(gameItem, 10);

        gameItem.shortDescription = "A small crate full of Nutrifruits, Activate it to unbox it.";

        gameItem.canActivateSlotItemFunc = (_, _, _) => true;
        gameItem.mayActivateSlotItemFunc = (_, _, _) => true;

        AudioHelper.InitPackagedAudio(gameItem);
        // This assignment replaces the always-true gate above, so only crates that GeneralHelper
        // reports as owned can be activated.
        gameItem.canActivateSlotItemFunc = (currentItem, _, _) => GeneralHelper.IsItemOwned(currentItem);
        gameItem.onActivateSlotItemFunc = (curItem, curInv, marker) =>
        {
            // Splits the crate's current weight into four parts. The loop below reads indexes 0 to
            // 3, so the list must hold at least four weights.
            List<int> weightList = RNG.DivideWithDeviation(GeneralHelper.GetWeight(gameItem), 4, 0.2f);

            GridShape shape = gameItem.modifiedShape.Clone();
            // The crate is expelled before the fruit are created and inserted into the same
            // inventory.
            curInv.Expel(gameItem);

            for (int i = 0; i < 4; i++)
            {
                GameItem newItem = DirectoryMaster.Item("nutrifruit");

                // Each fruit takes the crate's freshness and its own weight before being inserted
                // and validated.
                FoodItemHelper.CloneFreshness(gameItem, newItem);

                GeneralHelper.SetItemWeight(newItem, weightList[i]);
                GraphUtils.TryAcceptAll(curInv, newItem);
                newItem.Validate();
            }
        };
        return gameItem;
    }

    #region FOOD

    /// <summary>
    /// A packaged nutrifruit. When activated it removes itself and tries to place one nutrifruit in
    /// the same inventory, using the package's footprint.
    /// </summary>
    private GameItem NutrifruitPackaged()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_packaged_food", "nutrifruit_packaged");
        gameItem.name = "Packaged Nutrifruit";

        gameItem.EnableManufacturer("pastel");

        gameItem.shortDescription = "A vaccum sealed nutrifruit, grown and packaged on a pastel Megafarm. It has an expiration date printed on the packaging, but it is known that as long the seal is intact, the nutrifruit will not perish. The packaging probably cost more than the fruit it contains.";

        gameItem.canActivateSlotItemFunc = (_, _, _) => true;
        gameItem.mayActivateSlotItemFunc = (_, _, _) => true;

        AudioHelper.InitPackagedAudio(gameItem);
        // Added with +=, so it joins any activation handler already on the item.
        gameItem.onActivateSlotItemFunc += (curItem, curInv, marker) =>
        {
            // The shape is cloned before Expel so the footprint is captured while the package is
            // still in place.
            GridShape shape = gameItem.modifiedShape.Clone();
            curInv.Expel(gameItem);

            GameItem newItem = DirectoryMaster.Item("nutrifruit");

            // TryAcceptOnce makes a single placement attempt with the saved shape; the null third
            // argument is passed straight to TryInventorySlot.
            curInv.TryInventorySlot(newItem, shape, null).TryAcceptOnce();
            newItem.Validate();
        };

        gameItem.unitValue = 10;

        return gameItem;
    }

    #endregion

    #region HIGHWEED

    /// <summary>
    /// A seed item whose string argument is highweed_leaf, the name of the leaf factory below.
    /// </summary>
    private GameItem HighweedSeed()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "nutrifruit_seed");

        gameItem.name = "Highweed Seed";
        gameItem.EnableManufacturer("pastel");

        HydroponicHelper.InitSeedItem(gameItem, 250, 6, "highweed_leaf", 50, 50, 50, 1, 100);

        gameItem.unitValue = 5;

        return gameItem;
    }

    /// <summary>
    /// A plain leaf item with the pastel manufacturer and a value of 10.
    /// </summary>
    private GameItem HighweedLeaf()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "kotton_plant");

        gameItem.name = "Highweed leaf";
        gameItem.EnableManufacturer("pastel");

        gameItem.unitValue = 10;

        return gameItem;
    }
    #endregion

    #region Combat Items

    /// <summary>
    /// Builds a ranged ability item. The target filters are chosen from the target type of the
    /// first effect in effectList, so effectList must hold at least one entry. The cast fires only
    /// at living characters, after which the draw progress is reset and the combat effect disabled.
    /// </summary>
    private GameItem CreateRangeWeaponAbilityItem(string sheet, string sprite, string[] effectList, int bonusAccuracy, string name, bool canUseOutsideCombat = true, bool triggerOverwatch = false, bool canButcher = false, long value = 1)
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape(sheet, sprite);

        gameItem.name = name;

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (g, _, _) => true;

        gameItem.triggerOverwatch = triggerOverwatch;

        // Maps target type to filter. Both enemy types need the enemy tag; friendly types need a
        // non-enemy GameCharacterItem; ExceptSelf also excludes the carrier; self allows only the
        // carrier; all allows any character. Any other type adds no filter.
        switch (DirectoryMaster.CombatAbilityEffect(effectList[0]).abilityTargetType)
        {
            case CombatAbilityEffect.TargetType.singleEnemy:
                gameItem.mayThisTargetItemFunc += (s, t) => t.IsTag("enemy");
                gameItem.canThisTargetItemFunc += (s, t) => t.IsTag("enemy");
                break;
            case CombatAbilityEffect.TargetType.allEnemy:
                gameItem.mayThisTargetItemFunc += (s, t) => t.IsTag("enemy");
                gameItem.canThisTargetItemFunc += (s, t) => t.IsTag("enemy");
                break;
            case CombatAbilityEffect.TargetType.singleFriendly:
                gameItem.mayThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem);
                gameItem.canThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem);
                break;
            case CombatAbilityEffect.TargetType.singleFriendlyExceptSelf:
                gameItem.mayThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem) && s.FindParentType<GameCharacterItem>() != t;
                gameItem.canThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem) && s.FindParentType<GameCharacterItem>() != t;
                break;
            case CombatAbilityEffect.TargetType.allFriendly:
                gameItem.mayThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem);
                gameItem.canThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem);
                break;
            case CombatAbilityEffect.TargetType.self:
                gameItem.mayThisTargetItemFunc += (s, t) => s.FindParentType<GameCharacterItem>() == t;
                gameItem.canThisTargetItemFunc += (s, t) => s.FindParentType<GameCharacterItem>() == t;
                break;
            case CombatAbilityEffect.TargetType.all:
                gameItem.mayThisTargetItemFunc += (s, t) => t is GameCharacterItem;
                gameItem.canThisTargetItemFunc += (s, t) => t is GameCharacterItem;
                break;
            default:
                break;
        }


        // Assigned with =, so it replaces any earlier onItemTargetItemFunc. The as-casts let a
        // non-character target fall through without a cast.
        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            // Example: a dead character passes the type test but fails isDead == false, so there
            // is no cast and no reset.
            if ((t as GameCharacterItem) != null && (t as GameCharacterItem).isDead == false)
            {
                GameMaster.current.raidManager.CastAbility(s, t);
                EquipmentHelper.ResetEquipmentDrawProgress(gameItem);
                EquipmentHelper.DisableCombatEffect(gameItem);
            }

            return;
        };

        // All effects are added, including the first one that chose the target filters.
        for (int i = 0; i < effectList.Length; i++)
        {
            gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect(effectList[i]));
        }

        gameItem.bonusAccuracy = bonusAccuracy;

        gameItem.unitValue = value;

        return gameItem;
    }

    /// <summary>
    /// Builds a magazine with a 2x2 slot inventory that holds only cartridges tagged both cartridge
    /// and nato556x45, up to size per slot. Inside an item tagged m16, it also adds a shape and
    /// sprite extension to that item.
    /// </summary>
    private GameItem CreatSTANAG(string sprite, int size)
    {
        PixelWindow window = new PixelWindow();
        GameSlotInventory itemSlotRelatedTo = new GameSlotInventory(2, 2);
        window.Attach(itemSlotRelatedTo);

        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateSlotInventoryWindow(2, 2, true);

        // Rejects an item missing either tag, so both tags are required.
        itemInventory.mayInventoryAddItemFunc = (item, inv) =>
        {
            if (!item.IsTag("cartridge") || !item.IsTag("nato556x45")) { return false; }

            return true;
        };

        // Returns size for accepted cartridges and 0 otherwise. For example, with size 30 a slot
        // holds up to 30 rounds.
        itemInventory.maxSlotAmountItemFunc = (item, inv, slot) =>
        {
            return item.IsTag("cartridge") && item.IsTag("nato556x45") ? size : 0;
        };

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_weapons_ranged_antique", sprite);


        // The stanag and magazine tags are what the M16 receiver's slot filter requires.
        gameItem.EnableTag("stanag", false);
        gameItem.EnableTag("magazine", false);

        // The tooltip reads, for example, 30-Round STANAG Magazine when size is 30.
        gameItem.tooltipRichTextFunc = (_, _, _, _, _) =>
        {
            RichTextBuilder builder = new RichTextBuilder(30);
            builder.AddLine(size.ToString() + "-Round STANAG Magazine", true);
            return builder;
        };

        // Returns null unless the parent inventory belongs to an m16. The ?. with != true also
        // covers an inventory without a parent item, because null != true is true.
        gameItem.parentItemShapeModifierForItemFunc = (item, inventory, slot, state, thisState, thisItem) =>
        {
            if (inventory.FindParentType<GameItem>()?.IsTag("m16") != true) { return null; }

            // Adds a region two cells wide and as tall as the magazine, offset by (4, 1).
            return new GridShapeBuilder()
                .SetDataFill(2, item.modifiedShape.height)
                .SetTransform(4, 1);
        };

        // Returns an empty list instead of null outside an m16, so callers always get a list.
        gameItem.parentItemSpriteModifierForItemFunc = (item, inventory, slot, state, thisState, thisItem) =>
        {
            List<ItemSpriteModifier> modifiers = new List<ItemSpriteModifier>();

            if (inventory.FindParentType<GameItem>()?.IsTag("m16") != true) { return modifiers; }

            // The overlay sprite name is the magazine sprite plus _mod, drawn at offset (64, -16).
            modifiers.Add(
                new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/items_weapons_ranged_antique", sprite + "_mod"),
                new Vector2(64, -16)));

            return modifiers;
        };

        return gameItem;
    }

    /// <summary>
    /// Builds a receiver whose 2x2 slot takes one item per slot, only if tagged magazine and
    /// stanag. It can be selected only while it holds a magazine, and targets enemies with the
    /// weapon_attack ability.
    /// </summary>
    private GameItem CreateM16Receiver()
    {
        PixelWindow window = new PixelWindow();
        GameSlotInventory itemSlotRelatedTo = new GameSlotInventory(2, 2);
        window.Attach(itemSlotRelatedTo);

        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateSlotInventoryWindow(2, 2, true);

        // Accepts only items with both tags, the pair set in CreatSTANAG.
        itemInventory.mayInventoryAddItemFunc = (item, inv) =>
        {
            if(!item.IsTag("magazine") || !item.IsTag("stanag")) return false;

            return true;
        };

        // Returns 1 for a valid magazine and 0 otherwise, so each slot holds at most one magazine.
        itemInventory.maxSlotAddItemFunc = (item, inv, slot) =>
        {
            if (!item.IsTag("magazine") || !item.IsTag("stanag")) return 0;

            return 1;
        };

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_weapons_ranged_antique", "m16_receiver");
        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) =>
        {
            // List.Find returns null when no child has the magazine tag, so an empty receiver
            // cannot be selected.
            if (item.FindChildrenType<GameItem>().Find(gi => gi.IsTag("magazine")) != null) return true;

            return false;
        };

        gameItem.mayItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.canItemTargetItemFunc = (s, t) => t.IsTag("enemy");

        // The m16 tag is what the STANAG shape and sprite functions look for on the parent item.
        gameItem.EnableTag("m16", false);

        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            GameMaster.current.raidManager.CastAbility(s, t);
            return;
        };

        gameItem.ability = DirectoryMaster.CombatAbility("weapon_attack");

        gameItem.name = "M16 Receiver";

        return gameItem;
    }

    /// <summary>
    /// A receiver with no content window: selectable anywhere, targets items tagged enemy, and
    /// casts mp9_attack_ability.
    /// </summary>
    private GameItem CreateMP9Receiver()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_weapons_ranged_antique", "mp9_receiver");
        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        gameItem.mayItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.canItemTargetItemFunc = (s, t) => t.IsTag("enemy");

        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            GameMaster.current.raidManager.CastAbility(s, t);
            return;
        };

        gameItem.ability = DirectoryMaster.CombatAbility("mp9_attack_ability");

        gameItem.name = "MP9 Receiver";

        gameItem.unitValue = 120;

        AudioHelper.InitSMG(gameItem);

        return gameItem;
    }

    /// <summary>
    /// Built like the MP9 receiver but casts ump_attack_ability with UMP audio.
    /// </summary>
    private GameItem CreateUMPReceiver()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_weapons_ranged_antique", "ump_receiver");
        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        gameItem.mayItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.canItemTargetItemFunc = (s, t) => t.IsTag("enemy");

        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            GameMaster.current.raidManager.CastAbility(s, t);
            return;
        };

        gameItem.ability = DirectoryMaster.CombatAbility("ump_attack_ability");

        gameItem.name = "UMP Receiver";

        gameItem.unitValue = 175;

        AudioHelper.InitUMP(gameItem);

        return gameItem;
    }

    /// <summary>
    /// Built like the other receivers, with the magnum_revolver sprite and no audio setup.
    /// </summary>
    private GameItem CreateMagnumReceiver()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_weapons_ranged_antique", "magnum_revolver");
        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        gameItem.mayItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.canItemTargetItemFunc = (s, t) => t.IsTag("enemy");

        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            GameMaster.current.raidManager.CastAbility(s, t);
            return;
        };

        gameItem.ability = DirectoryMaster.CombatAbility("ump_attack_ability");

        gameItem.name = ".44 Magnum Revolver";

        gameItem.unitValue = 100;

        return gameItem;
    }

    /// <summary>
    /// Built like the MP9 receiver but casts glock_attack_ability2 with pistol audio.
    /// </summary>
    private GameItem CreateGlockReceiver2()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_weapons_ranged_antique", "glock_receiver2");
        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        gameItem.mayItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.canItemTargetItemFunc = (s, t) => t.IsTag("enemy");

        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            GameMaster.current.raidManager.CastAbility(s, t);
            return;
        };

        gameItem.ability = DirectoryMaster.CombatAbility("glock_attack_ability2");

        gameItem.name = "Antique Improved Handgun";

        gameItem.unitValue = 100;

        AudioHelper.InitPistol(gameItem);

        return gameItem;
    }

    /// <summary>
    /// Builds a shotgun whose 2x2 slot takes the stock and grip, recognised by sprite path. It can
    /// be selected only once a part is fitted, and in an equipment slot its state must include
    /// mod_grip, which the stock and grip add.
    /// </summary>
    private GameItem CreateShotgunReceiver()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateSlotInventoryWindow(2, 2, true);

        // Accepts an item whose sprite path contains shotgun_stock or shotgun_grip and rejects
        // anything with neither.
        itemInventory.mayInventoryAddItemFunc = (item, inv) =>
        {
            if (!item.spritePath.Contains("shotgun_stock") && !item.spritePath.Contains("shotgun_grip")) { return false; }

            return true;
        };

        // The same test as the add gate, capping each accepted part at one per slot.
        itemInventory.maxSlotAddItemFunc = (item, inv, slot) =>
        {
            if (!item.spritePath.Contains("shotgun_stock") && !item.spritePath.Contains("shotgun_grip")) { return 0; }

            return 1;
        };

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/itematlas", "shotgun");
        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) =>
        {
            // Selectable once any child of the first GameInventory has a sprite path containing
            // shotgun_.
            if (item.FindChildType<GameInventory>().childItems.Any(i => i.spritePath.Contains("shotgun_"))) return true;

            return false;
        };

        gameItem.mayItemTargetItemFunc = (s, t) => t.IsTag("enemy");
        gameItem.canItemTargetItemFunc = (s, t) => t.IsTag("enemy");

        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            GameMaster.current.raidManager.CastAbility(s, t);
            return;
        };

        // In an equipment slot the state must carry mod_grip. For example, a bare receiver with
        // neither part is invalid there but valid elsewhere.
        gameItem.isItemStateValidFunc = (_, _, slot, _, state) =>
        {
            if ((slot.IsEquipmentSlot()) && !state.IsTag("mod_grip")) { return false; }
            return true;
        };


        gameItem.ability = DirectoryMaster.CombatAbility("weapon_attack");

        gameItem.name = "Shotgun Receiver";
        // Appends (Folded) to the tooltip when the folded state is present, a state the stock
        // passes up to its parent.
        gameItem.tooltipRichTextFunc = (_, _, _, _, state) =>
        {
            RichTextBuilder tooltip = new RichTextBuilder(30);
            tooltip.AddLine("Shotgun" + (state.IsTag("folded") ? " (Folded)" : ""), true, RenderHandler.ColorPalette.None, true);
            return tooltip;
        };

        AudioHelper.InitShotgun(gameItem);

        gameItem.unitValue = 150;

        return gameItem;
    }

    /// <summary>
    /// Builds a folding stock. Inside a shotgun it enables mod_grip on the parent, mirrors its own
    /// folded state onto the parent, and extends the parent's shape and sprite differently for
    /// folded and unfolded positions. Toggling folds it only while fitted.
    /// </summary>
    private GameItem CreateShotgunStock()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/itematlas", "shotgun_stock");

        gameItem.parentItemStateModifierForItemFunc = (_, _, _, _, state, parentItem) =>
        {
            List<ItemStateModifier> modifierList = new();

            // mod_grip is added only when the parent's sprite path is exactly shotgun.
            if (parentItem.spritePath == "shotgun")
            {
                modifierList.Add(
            ItemStateModifier.Create(
                key: "mod_grip",
                operation: ItemStateModifier.Operation.Enable,
                condition: ItemStateModifier.Condition.Any,
                priority: 0)
            );
            }

            // Added for any parent. SetEnabled copies this stock's folded state, so the parent
            // reports folded exactly when the stock does.
            modifierList.Add(
            ItemStateModifier.Create(
                key: "folded",
                operation: ItemStateModifier.Operation.SetEnabled,
                condition: ItemStateModifier.Condition.Any,
                priority: 0)
                .SetEnabled(state.IsTag("folded"))
            );


            return modifierList;
        };

        // Both positions add a 3x2 region: unfolded it sits 3 cells to one side (-3), folded it
        // moves to +2.
        gameItem.parentItemShapeModifierForItemFunc = (item, _, _, _, state, _) =>
        {
            if (!state.IsTag("folded"))
            {
                return new GridShapeBuilder()
                .SetDataFill(3, 2)
                .SetTransform(-3, 0);
            }
            else
            {
                return new GridShapeBuilder()
                .SetDataFill(3, 2)
                .SetTransform(2, 0);
            }
        };

        // The two overlays use the same sprite at different offsets; the folded one passes two
        // extra arguments to ItemSpriteModifier.
        gameItem.parentItemSpriteModifierForItemFunc = (item, _, _, _, state, _) =>
        {
            List<ItemSpriteModifier> modifierList = new();

            if (state.IsTag("folded"))
            {
                modifierList.Add(
                new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/itematlas", "shotgun_stock_mod"),
                new Vector2(9, -1), 0,true));
            }
            else
            {
                modifierList.Add(
                new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/itematlas", "shotgun_stock_mod"),
                new Vector2(-49, -1)));
            }

            return modifierList;
        };

        gameItem.mayToggleSlotItemFunc = (_, _, _) => true;
        // Folding is allowed only while the stock's inventory belongs to an item whose sprite path
        // is shotgun.
        gameItem.canToggleSlotItemFunc = (_, inventory, _) =>
        {
            var item = inventory.FindParentType<GameItem>();
            if (item?.spritePath != "shotgun") return false;

            return true;
        };
        gameItem.tooltipRichTextFunc = (_, _, _, _, state) =>
        {
            RichTextBuilder builder = new RichTextBuilder(30);
            builder.AddLine("Shotgun Stock" + (state.IsTag("folded") ? " (Folded)" : ""), true);
            return builder;
        };

        // Flips folded, then checks the resulting shape. If it does not fit, folded is flipped
        // back, so a blocked fold leaves the stock unchanged.
        gameItem.onToggleSlotItemFunc = (item, inventory, _) =>
        {
            item.ModifyTag("folded", state => state.ToggleEnabled(), false);
            if (item.CheckValidShapeState()) item.ValidateShapeState();
            else item.ModifyTag("folded", state => state.ToggleEnabled(), false);
        };
        // Clears folded when the stock leaves a slot, so it always starts unfolded in its next
        // slot.
        gameItem.onSlotRemoveItemFunc = (item, _, _) => { item.DisableTag("folded", false); };

        return gameItem;
    }

    /// <summary>
    /// Builds a grip that enables mod_grip on a shotgun parent and extends the parent's shape and
    /// sprite one cell to the side.
    /// </summary>
    private GameItem CreateShotgunGrip()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/itematlas", "shotgun_grip");

        // Tests parentItem.spritePath, while the shape and sprite functions below test the
        // inventory's parent item; both compare against shotgun.
        gameItem.parentItemStateModifierForItemFunc = (_, _, _, _, _, parentItem) =>
        {
            List<ItemStateModifier> modifierList = new();

            if (parentItem.spritePath == "shotgun")
            {
                modifierList.Add(
                ItemStateModifier.Create(
                    key: "mod_grip",
                    operation: ItemStateModifier.Operation.Enable,
                    condition: ItemStateModifier.Condition.Any,
                    priority: 0)
                );
            }

            return modifierList;
        };

        // Adds a 1x2 region offset by -1; returns null outside a shotgun.
        gameItem.parentItemShapeModifierForItemFunc = (item, inventory, _, _, _, _) =>
        {
            if(inventory.FindParentType<GameItem>()?.spritePath != "shotgun") return null;

            return new GridShapeBuilder()
                .SetDataFill(1, 2)
                .SetTransform(-1, 0);
        };

        gameItem.parentItemSpriteModifierForItemFunc = (item, inventory, _, _, _, _) =>
        {
            List<ItemSpriteModifier> modifierList = new();

            if (inventory.FindParentType<GameItem>()?.spritePath != "shotgun") return modifierList;

            modifierList.Add(
            new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/itematlas", "shotgun_grip_mod"),
            new Vector2(-20, -3)));

            return modifierList;
        };

        return gameItem;
    }

    /// <summary>
    /// A pill item set up by MedicalHelper.InitPillItem, carrying the bicarsole_heal effect.
    /// </summary>
    private GameItem BicarsolePill()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_medical", "items_medical_11");
        gameItem.name = "Bircarsole Pill";

        MedicalHelper.InitPillItem(gameItem, true);
        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("bicarsole_heal"));
        gameItem.EnableManufacturer("carmicheal");
        gameItem.unitValue = 10;

        return gameItem;
    }

    /// <summary>
    /// A pill with two effects, ocutol_acc and ocutol_critical.
    /// </summary>
    private GameItem OcutolPill()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_medical", "items_medical_10");
        gameItem.name = "Ocutol Pill";

        MedicalHelper.InitPillItem(gameItem, true);

        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("ocutol_acc"));
        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("ocutol_critical"));

        gameItem.EnableManufacturer("carmicheal");
        gameItem.unitValue = 8;

        return gameItem;
    }

    /// <summary>
    /// A pill with two effects, fixalin_dodge and fixalin_speed.
    /// </summary>
    private GameItem FixalinPill()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_medical", "items_medical_12");
        gameItem.name = "Fixalin Pill";

        MedicalHelper.InitPillItem(gameItem, true);

        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("fixalin_dodge"));
        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("fixalin_speed"));

        gameItem.EnableManufacturer("carmicheal");
        gameItem.unitValue = 9;

        return gameItem;
    }

    /// <summary>
    /// A pill that reuses the fixalin_speed effect with a value of 30.
    /// </summary>
    private GameItem OxycodonePill()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_medical", "oxycodone_pill");
        gameItem.name = "Oxy Pill";

        MedicalHelper.InitPillItem(gameItem, true);

        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("fixalin_speed"));

        gameItem.EnableManufacturer("carmicheal");
        gameItem.unitValue = 30;
        gameItem.shortDescription = "A highly addictive and commonly abused opioid drug used for treatment of moderate and severe pain. The medication kickstarted the Opioid crisis as Big Pharma aggressively pushed and incentivize doctors to over-prescribe this drug, downplaying it's addictive potential. This one is a 10mg pill.";

        return gameItem;
    }

    /// <summary>
    /// Built like OxycodonePill, with the same sprite and effect and a value of 25.
    /// </summary>
    private GameItem HeroinPowder()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_medical", "oxycodone_pill");
        gameItem.name = "Hero Powder";

        MedicalHelper.InitPillItem(gameItem, true);

        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("fixalin_speed"));

        gameItem.EnableManufacturer("carmicheal");
        gameItem.unitValue = 25;
        gameItem.shortDescription = "A extremely addictive and dangerous synthetic opioid drug used for treatment of severe pain. ";

        return gameItem;
    }



    /// <summary>
    /// Builds an ability item from the abilityatlas sheet. It can enter only inventories tagged
    /// ability, becomes bound to the character it is added under, and is then refused by any other
    /// character's inventories.
    /// </summary>
    private GameItem CreateStandardCombatAbilityItem(string spriteName, string[] effectList, int bonusAccuracy, string name, bool canUseOutsideCombat = true, bool triggerOverwatch = false)
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/abilityatlas", spriteName);
        gameItem.name = name;

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (_, _, _) => true;

        gameItem.triggerOverwatch = triggerOverwatch;

        // The inventory itself must carry the ability tag.
        gameItem.mayInventoryAddItemFunc = (item, inv) =>
        {
            if (!inv.IsTag("ability")) { return false; }

            return true;
        };

        // For a bound item, compares the stored name with the owning character's name. If the
        // inventory has no character above it, characterName is null, so any stored name differs
        // and 0 is returned.
        gameItem.maxSlotAddItemFunc = (item, inv, _) =>
        {
            if (item.IsTag("character"))
            {
                string characterName = inv.FindParentType<GameCharacterItem>()?.name;
                if (item.GetTagReadonly("character").valueString != characterName) return 0;
            }

            return 1;
        };

        // Binds the item by writing the character's name into its character tag; outside a
        // character nothing is written, so the item stays unbound.
        gameItem.onSlotAddItemFunc = (item, inv, _) =>
        {
            string characterName = inv.FindParentType<GameCharacterItem>()?.name;
            if (characterName != null) item.ModifyTag("character", state => state.Enable().SetString(characterName), false);
        };

        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            GameMaster.current.raidManager.CastAbility(s, t);
            return;
        };

        // Tags the item itself as ability.
        gameItem.EnableTag("ability", false);

        for (int i = 0; i < effectList.Length; i++)
        {
            gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect(effectList[i]));
        }

        gameItem.bonusAccuracy = bonusAccuracy;

        return gameItem;
    }

    /// <summary>
    /// Builds a melee ability item with the same effect-based target filters as
    /// CreateRangeWeaponAbilityItem. When canButcher is set it also accepts dead characters and
    /// bedsheets as targets, and a bedsheet target is turned into two bandage_item items.
    /// </summary>
    private GameItem CreateMeleeWeaponAbilityItem(string sprite, string[] effectList, int bonusAccuracy, string name, bool canUseOutsideCombat = true, bool triggerOverwatch = false, bool canButcher = false, long value = 1)
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_weapons_melee", sprite);

        gameItem.name = name;

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (g, _, _) => true;

        gameItem.triggerOverwatch = triggerOverwatch;

        // Reads effectList[0], so the list must not be empty. The mapping matches the ranged
        // version case for case.
        switch (DirectoryMaster.CombatAbilityEffect(effectList[0]).abilityTargetType)
        {
            case CombatAbilityEffect.TargetType.singleEnemy:
                gameItem.mayThisTargetItemFunc += (s, t) => t.IsTag("enemy");
                gameItem.canThisTargetItemFunc += (s, t) => t.IsTag("enemy");
                break;
            case CombatAbilityEffect.TargetType.allEnemy:
                gameItem.mayThisTargetItemFunc += (s, t) => t.IsTag("enemy");
                gameItem.canThisTargetItemFunc += (s, t) => t.IsTag("enemy");
                break;
            case CombatAbilityEffect.TargetType.singleFriendly:
                gameItem.mayThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem);
                gameItem.canThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem);
                break;
            case CombatAbilityEffect.TargetType.singleFriendlyExceptSelf:
                gameItem.mayThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem) && s.FindParentType<GameCharacterItem>() != t;
                gameItem.canThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem) && s.FindParentType<GameCharacterItem>() != t;
                break;
            case CombatAbilityEffect.TargetType.allFriendly:
                gameItem.mayThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem);
                gameItem.canThisTargetItemFunc += (s, t) => !t.IsTag("enemy") && (t is GameCharacterItem);
                break;
            case CombatAbilityEffect.TargetType.self:
                gameItem.mayThisTargetItemFunc += (s, t) => s.FindParentType<GameCharacterItem>() == t;
                gameItem.canThisTargetItemFunc += (s, t) => s.FindParentType<GameCharacterItem>() == t;
                break;
            case CombatAbilityEffect.TargetType.all:
                gameItem.mayThisTargetItemFunc += (s, t) => t is GameCharacterItem;
                gameItem.canThisTargetItemFunc += (s, t) => t is GameCharacterItem;
                break;
            default:
                break;
        }



        // Added with +=, unlike the ranged version's assignment. The cast happens only for a
        // living character.
        gameItem.onItemTargetItemFunc += (s, t) =>
        {
            if ((t as GameCharacterItem) != null && (t as GameCharacterItem).isDead == false)
            {
                GameMaster.current.raidManager.CastAbility(s, t);
                EquipmentHelper.ResetEquipmentDrawProgress(gameItem);
                EquipmentHelper.DisableCombatEffect(gameItem);
            }

            // The bedsheet conversion adds two bandages to the sheet's inventory before destroying
            // the sheet.
            if (t.identifier.Equals("bedsheet") & canButcher)
            {
                    GraphUtils.TryAcceptAll(t.parentInventory, DirectoryMaster.Item("bandage_item"));
                    GraphUtils.TryAcceptAll(t.parentInventory, DirectoryMaster.Item("bandage_item"));
                    t.Destroy();
            }

            return;
        };

        for (int i = 0; i < effectList.Length; i++)
        {
            gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect(effectList[i]));
        }

        gameItem.bonusAccuracy = bonusAccuracy;

        // Butchering weapons get the butchering tag, the extra filters below and sharp-weapon
        // audio; others get blunt-weapon audio.
        if (canButcher)
        {
            gameItem.EnableTag("butchering", false);

            // For non-enemy targets the added filter allows only dead characters or a bedsheet;
            // enemies pass. It joins the earlier filters through +=.
            gameItem.mayThisTargetItemFunc += (s, t) =>
            {
                if (!t.IsTag("enemy"))
                {
                    return ((t as GameCharacterItem) != null && (t as GameCharacterItem).isDead == true) || t.identifier.Equals("bedsheet");
                }

                return true;
            };

            gameItem.canThisTargetItemFunc += (s, t) =>
            {
                if (!t.IsTag("enemy"))
                {
                    return ((t as GameCharacterItem) != null && (t as GameCharacterItem).isDead == true) || t.identifier.Equals("bedsheet");
                }

                return true;
            };

            AudioHelper.InitSharpWeapon(gameItem);
        }
        else
        {
            AudioHelper.InitBluntWeapon(gameItem);
        }

        gameItem.unitValue = value;

        return gameItem;
    }


    #endregion

    #region BUTTONS

    /// <summary>
    /// A coin stack of count units, default 1. Coins stack by sprite path, up to five per slot.
    /// </summary>
    private GameItem Coin(int count = 1)
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "coin");

        // Stacking compares sprite paths, not identifiers as ExoticFuel and SheetSteel do.
        gameItem.mayStackItemFunc = (item, otherItem) => item.spritePath == otherItem.spritePath;
        gameItem.maxSlotAmountItemFunc = (_, inventory, _) => 5;

        gameItem.unitCount = count;
        return gameItem;
    }

    /// <summary>
    /// A debug coin that logs the name of each adjacent item at the early cycle end.
    /// </summary>
    private GameItem TestCoin()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "coin");
        gameItem.name = "Debug Coin";

        // The lambda's gameItem parameter is the item the callback runs for, and FindAdjacentType
        // lists its neighbours.
        gameItem.onCycleEndEarlySlotItemFunc = (gameItem, _, _) =>
        {
            foreach(var item in gameItem.FindAdjacentType<GameItem>())
                 Debug.Log(item.name);
        };

        return gameItem;
    }

    /// <summary>
    /// An item named Energy Cell, set up as a power source with two integers and a base value of 4.
    /// </summary>
    private GameItem EnergyCreditCounterfeit()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "energy_credit_counterfeit");
        gameItem.name = "Energy Cell";

        gameItem.EnableManufacturer("eninence");

        PowerHelper.InitPowerSourceItem(gameItem, 30, 4);

        gameItem.unitBaseValue = 4;

        return gameItem;
    }

    /// <summary>
    /// An immovable wall set up as salvageable, with wall_stripped as the string it passes to
    /// SalvageHelper.
    /// </summary>
    private GameItem Wall()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/connections", "wall");

        gameItem.name = "Wall";

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;

        SalvageHelper.InitSalvagableItem(gameItem, false, "wall_stripped");

        return gameItem;
    }

    /// <summary>
    /// A stripped wall that refuses removal from its inventory.
    /// </summary>
    private GameItem WallStripped()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/connections", "stripped_wall");

        gameItem.name = "Stripped Wall";

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;

        return gameItem;
    }

    /// <summary>
    /// A moldy wall that refuses removal from its inventory.
    /// </summary>
    private GameItem WallMold()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/connections", "wall_mold");

        gameItem.name = "Modly Wall";

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;

        return gameItem;
    }

    /// <summary>
    /// A selectable wall that can be targeted by items tagged with
    /// MeleeWeaponItemDirectory.MELEE_WEAPON_TAG; it uses the ItemTargetThis delegates rather than
    /// the ItemTargetItem ones.
    /// </summary>
    private GameItem WallWindow()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/connections", "wall_mold");

        gameItem.name = "Window Wall";

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        gameItem.mayItemTargetThisFunc += (s, t) => t.IsTag(MeleeWeaponItemDirectory.MELEE_WEAPON_TAG);
        gameItem.canItemTargetThisFunc += (s, t) => t.IsTag(MeleeWeaponItemDirectory.MELEE_WEAPON_TAG);
        return gameItem;
    }

    /// <summary>
    /// A smashed window wall that refuses removal from its inventory.
    /// </summary>
    private GameItem WallWindowSmashed()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/connections", "wall_mold");

        gameItem.name = "Smashed Window Wall";

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;

        return gameItem;
    }

    /// <summary>
    /// A plain item with an empty description and a value of 200.
    /// </summary>
    private GameItem IntelItem()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "intel_blue");
        gameItem.name = "Blank Inten Item";
        gameItem.shortDescription = "";
        gameItem.unitValue = 200;
        return gameItem;
    }

    /// <summary>
    /// A disk item finished by NavDiskHelper.InitNavDisk.
    /// </summary>
    private GameItem NavDisk()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "intel_blue");
        gameItem.name = "Nav Disk";
        gameItem.shortDescription = "";
        gameItem.unitValue = 0;
        NavDiskHelper.InitNavDisk(gameItem);
        return gameItem;
    }

    /// <summary>
    /// A debug item whose button puts a random intel from IntelUnusedHelper into its grid.
    /// </summary>
    private GameItem IntelSpawner()
    {
        (PixelWindow itemContentWindow, GameGridInventory gridInventory, ButtonElement button) = DirectoryUtils.CreateIntelSpawnerWindow();

        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "intel_tan").SetContentWindow(itemContentWindow);
        gameItem.name = "Intel Spawn";
        gameItem.shortDescription = "";

        button.SetCallback(() =>
        {
            GraphUtils.TryAcceptAll(gridInventory, IntelUnusedHelper.SpawnRandomNewIntel());

            return;
        });

        gameItem.unitValue = 200;
        return gameItem;
    }

    /// <summary>
    /// A window-plus-button item built the same way as IntelSpawner.
    /// </summary>
    private GameItem EventDebugger()
    {
        (PixelWindow itemContentWindow, GameGridInventory gridInventory, ButtonElement button) = DirectoryUtils.CreateEventDebuggerWindow();

        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/items_misc", "intel_tan").SetContentWindow(itemContentWindow);
        gameItem.name = "Event Debugger";
        gameItem.shortDescription = "";

        button.SetCallback(() =>
        {

            return;
        });

        gameItem.unitValue = 200;
        return gameItem;
    }

    /// <summary>
    /// A consumable that can target only its carrier, casts combat_scav, and is destroyed on a
    /// successful cast.
    /// </summary>
    private GameItem CombatScavengeItem()
    {
        GameItem gameItem = GameItem.Empty().SetSpriteAndShape("Items/itematlas", "c4");

        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (item, _, _) => true;

        gameItem.mayItemTargetItemFunc = (s, t) => s.FindParentType<GameCharacterItem>() == t;
        gameItem.canItemTargetItemFunc = (s, t) => s.FindParentType<GameCharacterItem>() == t;
        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            if (GameMaster.current.raidManager.CastAbility(s, t))
            {
                s.Destroy();
            }

            return;
        };

        gameItem.ability = DirectoryMaster.CombatAbility("combat_scav");

        gameItem.name = "Scavenger Item";
        gameItem.customText = "Scav.";
        gameItem.shortDescription = "An item used to scavenge during combat.";
        gameItem.longDescription = "During the great war of 2056, a platoon leader that was a scavenger in his past live thought: \"How amazing would it be if we could scavenge during fights?\", and so, the scavenger item was born after long nights of research in his scavenger base.";

        return gameItem;
    }

    /// <summary>
    /// A ship system item with only a window, refusing removal and tagged SYSTEM_TAG_UTILITY.
    /// </summary>
    private GameItem PassengerCabin()
    {
        PixelWindow itemContentWindow = DirectoryUtils.CreatePassengerCabinWindow(true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "storage_bay");

        gameItem.unitValue = 200;

        gameItem.name = "Passenger Cabin";

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;

        gameItem.EnableTag("SYSTEM_TAG_UTILITY", false);

        return gameItem;
    }


    #endregion

    #region SHIP PART

    /// <summary>
    /// A navigation system whose module inventory accepts universal or navigation modules and whose
    /// second inventory accepts only items tagged NAV_DISK_TAG. ShipHelper.InitNavigationSystem is
    /// given the module inventory.
    /// </summary>
    private GameItem NavigationSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory, GameInventory itemInventoryModule) = DirectoryUtils.CreateNavSystemWindow(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "nav_system");

        gameItem.unitValue = 200;

        gameItem.name = "Navigation System";

        // Either tag is enough, because AllowOnlyTaggedItemsOr accepts any listed tag.
        string[] itemTag = { "MODULE_TYPE_UNIVERSAL", "MODULE_TYPE_NAVIGATION" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventory, itemTag, false);

        ContainerHelper.AllowOnlyTaggedItem(itemInventoryModule, "NAV_DISK_TAG", false);

        ShipHelper.InitNavigationSystem(gameItem, itemInventory, 2);

        return gameItem;
    }

    /// <summary>
    /// A propulsion system whose module inventory takes universal modules and whose second slot
    /// accepts only items with identifier exotic_fuel.
    /// </summary>
    private GameItem PropulsionSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory, GameInventory itemInventoryModule) = DirectoryUtils.CreatePropulsionSystemWindow(3, 3, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "engine");

        gameItem.unitValue = 200;

        gameItem.name = "Propulsion System";

        string[] itemTag = { "MODULE_TYPE_UNIVERSAL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventory, itemTag, false);

        (itemInventoryModule as GameSlotInventory).SetBackgroundFadeSprite("Items/itematlas", "exotic_matter_cell", 0.5f, 0.5f);

        // Filters on the identifier string instead of the EXOTIC_FUEL_TAG that ExoticFuel also
        // carries.
        itemInventoryModule.mayInventoryAddItemFunc = (item, inv) =>
        {
            if (!item.identifier.Equals("exotic_fuel")) { return false; }

            return true;
        };

        ShipHelper.InitPropulsionSystem(gameItem, itemInventory, 10, 10);

        return gameItem;
    }


    /// <summary>
    /// An item with only a sprite and a name.
    /// </summary>
    private GameItem PowerSystem()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_armor", "armor_lining");

        gameItem.name = "Power System";

        return gameItem;
    }

    /// <summary>
    /// A hydroponic system with four inventories: modules (universal or hydroponic), a seed slot
    /// limited to SEED_ITEM_TAG, and a processed meal inventory, all handed to ShipHelper.
    /// </summary>
    private GameItem HydroponicSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory, GameInventory itemInventorySeed, GameInventory itemInventoryProcessedMeal) = DirectoryUtils.CreateHydroponicSystemWindow(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "hydroponic_system");

        gameItem.name = "Hydroponic System";

        gameItem.shortDescription = "A compact and portable hydroponic farm.";

        (itemInventorySeed as GameSlotInventory).SetBackgroundFadeSprite("Items/items_hydroponic_plant", "nutrifruit_seed", 0.5f, 0.5f);


        string[] itemTag = { "MODULE_TYPE_UNIVERSAL", "MODULE_TYPE_HYDROPONIC" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventory, itemTag, false);

        ContainerHelper.AllowOnlyTaggedItem(itemInventorySeed, "SEED_ITEM_TAG", false);

        // The processed meal inventory gets no filter here and is passed straight to the
        // initialiser.
        ShipHelper.InitHydroponicSystem(gameItem, itemInventory, itemInventorySeed, itemInventoryProcessedMeal, 4, 20);

        gameItem.unitValue = 1000;

        return gameItem;
    }

    /// <summary>
    /// An armor conditioner system whose second slot accepts only armor_item.
    /// </summary>
    private GameItem ArmorConditionerSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory, GameInventory itemInventoryModule) = DirectoryUtils.CreateArmorConditionerSystemWindow(true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "armor_conditioner_system");

        gameItem.name = "Armor Conditioner System";

        (itemInventoryModule as GameSlotInventory).SetBackgroundFadeSprite("Items/items_armor", "armor_lining", 0.5f, 0.5f);

        string[] itemTag = { "MODULE_TYPE_UNIVERSAL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventory, itemTag, false);

        ContainerHelper.AllowOnlyTaggedItem(itemInventoryModule, "armor_item", false);

        ShipHelper.InitArmorConditionerSystem(gameItem, itemInventory, itemInventoryModule, 4, 5);

        gameItem.unitValue = 1000;

        return gameItem;
    }


    /// <summary>
    /// A bio printer system whose second inventory accepts ORGANIC_ORGAN_TAG or BIO_PRINTABLE_TAG;
    /// the printable inventory is passed on without a filter.
    /// </summary>
    private GameItem BioPrinterSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory, GameInventory itemInventoryModule, GameInventory itemInventoryModulePrintable) = DirectoryUtils.CreateBioPrinterSystemWindow(true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "bioprinter_system");

        gameItem.name = "Bio Printer System";

        (itemInventoryModule as GameSlotInventory).SetBackgroundFadeSprite("Items/items_food", "small_raw_meat", 0.5f, 0.5f);

        string[] itemTag = { "MODULE_TYPE_UNIVERSAL" };

        string[] item2Tag = { "ORGANIC_ORGAN_TAG", "BIO_PRINTABLE_TAG" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventory, itemTag, false);

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, item2Tag, false);

        ShipHelper.InitBioPrinterSystem(gameItem, itemInventory, itemInventoryModule, itemInventoryModulePrintable, 4, 4);

        gameItem.unitValue = 1000;

        return gameItem;
    }


    /// <summary>
    /// A water recycler system whose input and output slots both accept only items tagged
    /// LIQUID_CONTAINER_TAG.
    /// </summary>
    private GameItem WaterRecyclerSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory, GameInventory itemInputContainer, GameInventory itemOutputContainer) = DirectoryUtils.CreateWaterRecyclerSystemWindow(true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "water_recycler_full");

        gameItem.name = "Water Recycler System";

        (itemInputContainer as GameSlotInventory).SetBackgroundFadeSprite("Items/items_food", "water_jug", 0.5f, 0.5f);
        (itemOutputContainer as GameSlotInventory).SetBackgroundFadeSprite("Items/items_food", "canteen", 0.5f, 0.5f);

        string[] itemTag = { "MODULE_TYPE_UNIVERSAL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventory, itemTag, false);

        ContainerHelper.AllowOnlyTaggedItem(itemInputContainer, "LIQUID_CONTAINER_TAG", false);

        ContainerHelper.AllowOnlyTaggedItem(itemOutputContainer, "LIQUID_CONTAINER_TAG", false);

        ShipHelper.InitWaterRecyclerSystem(gameItem, itemInventory, itemInputContainer, itemOutputContainer, 2);

        gameItem.unitValue = 1000;

        return gameItem;
    }


    /// <summary>
    /// An autonomous medical system; only the module inventory gets a filter, and the output
    /// container is passed on as is.
    /// </summary>
    private GameItem AutonomousMedicalSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory, GameInventory itemOutputContainer) = DirectoryUtils.CreateAutonomousMedicalSystemWindow(true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "medical_system");

        gameItem.name = "Autonomous Medical System";
        gameItem.shortDescription = "A standard AMS machine. Capable of tending to external wounds and mild medical ailement.";

        string[] itemTag = { "MODULE_TYPE_UNIVERSAL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventory, itemTag, false);

        ShipHelper.InitAutonomousMedicalSystem(gameItem, itemInventory, itemOutputContainer, 2);

        gameItem.unitValue = 1000;

        return gameItem;
    }


    /// <summary>
    /// A makeshift hull. Its module inventory accepts only MODULE_TYPE_HULL items; the hull refuses
    /// removal, is tagged SYSTEM_TAG_HULL, and is finished by HullHelper.
    /// </summary>
    private GameItem MakeShiftHullSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule) = DirectoryUtils.CreateModuleInv(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "makeshift_hull");
        gameItem.unitValue = 200;

        string[] itemTag = { "MODULE_TYPE_HULL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, itemTag, false);

        gameItem.name = "Makeshift Hull";
        gameItem.EnableManufacturer("spacer");
        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;
        gameItem.EnableTag("SYSTEM_TAG_HULL", false);

        HullHelper.InitMakeshiftHull(gameItem, itemInventoryModule);

        return gameItem;
    }

    /// <summary>
    /// Built like MakeShiftHullSystem, without a manufacturer and finished by InitCivilianHull.
    /// </summary>
    private GameItem CivilianHullSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule) = DirectoryUtils.CreateModuleInv(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "civilian_hull");
        gameItem.unitValue = 200;

        string[] itemTag = { "MODULE_TYPE_HULL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, itemTag, false);

        gameItem.name = "Civilian-Grade Hull";
        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;
        gameItem.EnableTag("SYSTEM_TAG_HULL", false);

        HullHelper.InitCivilianHull(gameItem, itemInventoryModule);

        return gameItem;
    }

    /// <summary>
    /// Built like the other hulls and finished by InitHeavyDutyHull.
    /// </summary>
    private GameItem HeavyDutyHullSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule) = DirectoryUtils.CreateModuleInv(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "heavy_duty_hull");
        gameItem.unitValue = 200;

        string[] itemTag = { "MODULE_TYPE_HULL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, itemTag, false);

        gameItem.name = "Heavy Duty Hull";
        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;
        gameItem.EnableTag("SYSTEM_TAG_HULL", false);

        HullHelper.InitHeavyDutyHull(gameItem, itemInventoryModule);

        return gameItem;
    }

    /// <summary>
    /// Built like the other hulls, with the republic_navy manufacturer, and finished by
    /// InitArmoredHull.
    /// </summary>
    private GameItem ArmoredHullSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule) = DirectoryUtils.CreateModuleInv(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "armored_hull");
        gameItem.unitValue = 200;

        string[] itemTag = { "MODULE_TYPE_HULL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, itemTag, false);

        gameItem.name = "Armored Hull";
        gameItem.EnableManufacturer("republic_navy");
        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;
        gameItem.EnableTag("SYSTEM_TAG_HULL", false);

        HullHelper.InitArmoredHull(gameItem, itemInventoryModule);

        return gameItem;
    }

    /// <summary>
    /// A repair bay system that reuses the nav_system sprite; universal modules only, finished by
    /// ShipHelper.InitHullRepairSystem.
    /// </summary>
    private GameItem HullRepairSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule) = DirectoryUtils.CreateModuleInv(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "nav_system");
        gameItem.unitValue = 200;

        gameItem.name = "Autonomous Repair System";
        gameItem.shortDescription = "A robotic bay storing semi-autonomous drones capable of conducting limited external repair on most spacecraft, including on itself.";


        string[] itemTag = { "MODULE_TYPE_UNIVERSAL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, itemTag, false);

        ShipHelper.InitHullRepairSystem(gameItem, itemInventoryModule, 2);

        gameItem.unitValue = 1000;

        return gameItem;
    }

    /// <summary>
    /// A mining system taking universal modules, finished by ShipHelper.InitMiningDrillSystem.
    /// </summary>
    private GameItem MiningDrillSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule) = DirectoryUtils.CreateModuleInv(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "mining_system");
        gameItem.unitValue = 200;

        gameItem.name = "Mining Drill System";

        string[] itemTag = { "MODULE_TYPE_UNIVERSAL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, itemTag, false);

        ShipHelper.InitMiningDrillSystem(gameItem, itemInventoryModule, 1);

        gameItem.unitValue = 1000;

        return gameItem;
    }


    /// <summary>
    /// A salvage gantry system taking universal modules, finished by
    /// ShipHelper.InitSalvageGantrySystem.
    /// </summary>
    private GameItem SalvageGantrySystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule) = DirectoryUtils.CreateModuleInv(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "salvage_system");
        gameItem.unitValue = 200;

        gameItem.name = "Salvage Gantry System";

        string[] itemTag = { "MODULE_TYPE_UNIVERSAL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, itemTag, false);

        ShipHelper.InitSalvageGantrySystem(gameItem, itemInventoryModule, 1);

        gameItem.unitValue = 1000;

        return gameItem;
    }

    /// <summary>
    /// A system with a universal module inventory and a name; no ShipHelper initialiser is called.
    /// </summary>
    private GameItem RailgunSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule) = DirectoryUtils.CreateModuleInv(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "nav_system");
        gameItem.unitValue = 200;

        gameItem.name = "Railgun System";

        string[] itemTag = { "MODULE_TYPE_UNIVERSAL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, itemTag, false);

        return gameItem;
    }

    /// <summary>
    /// Built like RailgunSystem under a different name.
    /// </summary>
    private GameItem PointDefenseSystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule) = DirectoryUtils.CreateModuleInv(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "nav_system");
        gameItem.unitValue = 200;

        gameItem.name = "Point Defense System";

        string[] itemTag = { "MODULE_TYPE_UNIVERSAL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, itemTag, false);

        return gameItem;
    }

    /// <summary>
    /// Built like RailgunSystem, with a name and a description.
    /// </summary>
    private GameItem XrayArtillerySystem()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryModule) = DirectoryUtils.CreateModuleInv(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_ship", "nav_system");
        gameItem.unitValue = 200;

        gameItem.name = "X-Ray Artillery System";
        gameItem.shortDescription = "The X-Ray Artillery fires high energy blast capable of traversing station and ship hull to target organic target";

        string[] itemTag = { "MODULE_TYPE_UNIVERSAL" };

        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, itemTag, false);

        return gameItem;
    }

    #endregion


    #region CraftTable


    // DEBUG TABLE
    private GameItem CreateCraftingTable()
    {
        // A test crafting table. CraftingHelper returns the recipe manager that the recipes below
        // are added to.
        GameItem gameItem = GameItem.Empty().
        SetName("Crafting Table").SetSpriteAndShape("Items/items_machine", "meat_culture_machine");

        CraftingRecipeManager recipes = CraftingHelper.InitCraftingTable(gameItem);

        // One steel_sheet as material plus a wrench_orange listed as a tool makes two coins.
        recipes.AddRecipe(new CraftingRecipe(name: "Mint: Coins (x2)")
           .AddMaterial(new CraftingIdentifierFilter(displayName: "Metal Sheet", 1, "steel_sheet"))
           .AddTool(new CraftingIdentifierFilter(displayName: "Wrench", "wrench_orange"))
           .SetCraftingConstantFunc("coin", 2)
        );

        // Scrapping one wrench_orange gives one steel_sheet.
        recipes.AddRecipe(new CraftingRecipe(name: "Scrap: Wrench")
           .AddMaterialIdentifier("wrench_orange")
           .SetCraftingConstantFunc("steel_sheet", 1)
        );

        // A recipe whose only requirement is a tool tag filter on power_source_item with the
        // number 10, producing one bandage_item.
        recipes.AddRecipe(new CraftingRecipe(name: "Battery to bandage")
           .AddToolTag(displayName: "Any Battery", 10, "power_source_item")
           .SetCraftingConstantFunc("bandage_item", 1)
        );

        // WRENCH_FILTER is an instance field initializer, so it is already assigned whenever this
        // instance method runs. ModifyClone(2) is called on it here.
        recipes.AddRecipe(new CraftingRecipe(name: "Scrap: Wrench")
           .AddMaterial(WRENCH_FILTER.ModifyClone(2))
           .SetCraftingConstantFunc("steel_sheet", 1)
        );

        // Shorthand overloads of AddRecipe that take identifier strings and counts.
        recipes.AddRecipe("kotton_fabric", "armor_lining", 1);

        recipes.AddRecipe("armor_lining", 1, "kotton_fabric", 2);

        return gameItem;

    }

    #endregion

    #region VEND
    // DEBUG TABLE
    private GameItem CreateTestVendingMachine()
    {
        // A test vending machine on the crafting table sprite. CraftingHelper returns the vending
        // manager used below.
        GameItem gameItem = GameItem.Empty().
        SetName("Test Vending Machine").SetSpriteAndShape("Items/items_machine", "meat_culture_machine");

        VendingRecipeManager vendings = CraftingHelper.InitVendingTable(gameItem);

        // Each entry passes an energy amount, an item key and two integers.
        vendings.AddVendingAnyEnergy(10, "bandage_item", 1, 4);


        vendings.AddVendingAnyEnergy(5, "coin", 1, -1);


        return gameItem;

    }
    #endregion
    /// <summary>
    /// A plain 16x16 box with the same sprite as CardboardBox.
    /// </summary>
    private GameItem LargeCardboardBox()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(16, 16, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/itematlas", "cardboard_box");
        return gameItem;
    }
    #region Furniture

    /// <summary>
    /// An immovable fridge; its first inventory accepts only items with identifier energy_credit,
    /// and the second is discarded.
    /// </summary>
    private GameItem CreateIndustrialFridge()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryCreditDispenser, GameInventory _) = DirectoryUtils.CreateDoubleInventoryWindowSlotInput(8, 12, true, true, 150);

        GameItem gameItem = GameItem.Empty().
        SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_machine", "industrial_fridge");

        gameItem.name = "Industrial Fridge";

        // Exact identifier match; other items are refused.
        itemInventoryCreditDispenser.mayInventoryAddItemFunc = (item, _) =>
        {
            if (item.identifier.Equals("energy_credit")) return true;

            return false;
        };

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;

        (itemInventoryCreditDispenser as GameSlotInventory).SetBackgroundFadeSprite("Items/itematlas", "energy_credit", 0.5f, 0.5f);

        return gameItem;
    }

    /// <summary>
    /// A safe whose inventory is discarded; SecuredContainerHelper locks the item with the same
    /// mechanical lock and Lockpick tool that the Lockpicks key uses.
    /// </summary>
    private GameItem CreateSafe()
    {
        (PixelWindow itemContentWindow, GameInventory _) = DirectoryUtils.CreateInventoryWindow(8, 8, true);

        GameItem gameItem = GameItem.Empty().
        SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_furniture", "safe");

        gameItem.name = "Safe";

        SecuredContainerHelper.InitSecuredContainer(gameItem, "LOCK_TYPE_MECHANICAL", UnlockRoomHelper.Tool.Lockpick, true, "none");


        return gameItem;
    }


    /// <summary>
    /// Built like CreateSafe under the name Gun Safe.
    /// </summary>
    private GameItem CreateGunSafe()
    {
        (PixelWindow itemContentWindow, GameInventory _) = DirectoryUtils.CreateInventoryWindow(8, 8, true);

        GameItem gameItem = GameItem.Empty().
        SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_furniture", "safe");

        gameItem.name = "Gun Safe";

        SecuredContainerHelper.InitSecuredContainer(gameItem, "LOCK_TYPE_MECHANICAL", UnlockRoomHelper.Tool.Lockpick, true, "none");

        return gameItem;
    }



    /// <summary>
    /// Furniture template: an 8x8 window, the safe sprite, refused removal and the FOURNITURE_TAG
    /// type.
    /// </summary>
    private GameItem CreateBed()
    {
        (PixelWindow itemContentWindow, GameInventory _) = DirectoryUtils.CreateInventoryWindow(8, 8, true);

        GameItem gameItem = GameItem.Empty().
        SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_furniture", "safe");

        gameItem.name = "Bed";

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;

        gameItem.SetType(FOURNITURE_TAG);

        return gameItem;
    }

    /// <summary>
    /// The same furniture template as CreateBed.
    /// </summary>
    private GameItem CreateMirrorCabinet()
    {
        (PixelWindow itemContentWindow, GameInventory _) = DirectoryUtils.CreateInventoryWindow(8, 8, true);

        GameItem gameItem = GameItem.Empty().
        SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_furniture", "safe");

        gameItem.name = "Mirror Cabinet";

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;

        gameItem.SetType(FOURNITURE_TAG);

        return gameItem;
    }

    /// <summary>
    /// The same furniture template as CreateBed.
    /// </summary>
    private GameItem CreateEndTable()
    {
        (PixelWindow itemContentWindow, GameInventory _) = DirectoryUtils.CreateInventoryWindow(8, 8, true);

        GameItem gameItem = GameItem.Empty().
        SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_furniture", "safe");

        gameItem.name = "End Table";

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;
        gameItem.SetType(FOURNITURE_TAG);

        return gameItem;
    }

    /// <summary>
    /// The same furniture template as CreateBed.
    /// </summary>
    private GameItem CreateDesk()
    {
        (PixelWindow itemContentWindow, GameInventory _) = DirectoryUtils.CreateInventoryWindow(8, 8, true);

        GameItem gameItem = GameItem.Empty().
        SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_furniture", "safe");

        gameItem.name = "Desk";

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;
        gameItem.SetType(FOURNITURE_TAG);

        return gameItem;
    }

    /// <summary>
    /// The same furniture template as CreateBed.
    /// </summary>
    private GameItem CreateSecuritySign()
    {
        (PixelWindow itemContentWindow, GameInventory _) = DirectoryUtils.CreateInventoryWindow(8, 8, true);

        GameItem gameItem = GameItem.Empty().
        SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_furniture", "safe");

        gameItem.name = "Security Sign";

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;
        gameItem.SetType(FOURNITURE_TAG);

        return gameItem;
    }

    #endregion

    #region GENERAL
    /// <summary>
    /// A 16x16 container tagged amenities_storage that tries to add one coin at each cycle end.
    /// </summary>
    private GameItem AmenitiesDispenser()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(16, 16, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/itematlas", "cardboard_box");
        gameItem.name = "Amenities Dispenser";

        gameItem.EnableTag("amenities_storage", false);

        gameItem.onCycleEndSlotItemFunc = (item, parentInventory, slot) =>
        {

            // The coin is offered to item.contentWindow, the window, rather than to the captured
            // inventory.
            GraphUtils.TryAcceptAll(item.contentWindow, DirectoryMaster.Item("coin"));
        };

        return gameItem;
    }

    /// <summary>
    /// A dispenser with a left inventory for coins and a right one for bottled water, checked at
    /// each cycle end.
    /// </summary>
    private GameItem WaterDispenser()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryLeft, GameInventory itemInventoryRight) = DirectoryUtils.CreateDoubleInventoryWindow(8, 8, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/itematlas", "cardboard_box");
        gameItem.name = "Water Dispenser";

        gameItem.EnableTag("dispenser", false);

        gameItem.onCycleEndSlotItemFunc = (item, parentInventory, slot) =>
        {
            List<GameItem> creditList = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (g) => g.identifier == "coin");

            // Needs a total coin count above two. Only when TryAcceptAll returns zero are two
            // coins destroyed; any other result leaves the coins.
            if (GraphUtils.CountAll(creditList) > 2)
            {
                if (GraphUtils.TryAcceptAll(itemInventoryRight, DirectoryMaster.Item("bottled_water")) == 0)
                {
                    GraphUtils.TryDestroyAll(creditList, 2);
                }
            }
        };

        return gameItem;
    }

    /// <summary>
    /// A meat processor. At each cycle end it makes five processed_meat in the right inventory from
    /// either one humanoid or one small raw meat, plus one steel sheet, with humanoids checked
    /// first.
    /// </summary>
    private GameItem AutomaticMeatProcessor()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryLeft, GameInventory itemInventoryRight) = DirectoryUtils.CreateDoubleInventoryWindow(10, 10, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_machine", "automatic_meat_processor");

        // The output refuses player items; the cycle handler opens it only around its own insert.
        itemInventoryRight.mayInventoryAddItemFunc = (_, _) => false;

        gameItem.name = "Automatic Meat Processor";
        gameItem.EnableTag("manufacture", false);

        gameItem.onCycleEndSlotItemFunc = (item, parentInventory, slot) =>
        {

            itemInventoryRight.mayInventoryAddItemFunc = (_, _) => true;

            List<GameItem> smallMeatList = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (g) => g.identifier == "small_raw_meat");
            var largeMeatList = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (g) => g.identifier == "raw_meat");
            var fatMeatList = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (g) => g.identifier == "fat_meat");
            var meatScrapList = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (g) => g.identifier == "meat_scrap");
            List<GameItem> metalSheetList = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (g) => g.identifier == "steel_sheet");
            // Humanoids are found as GameCharacterItem with the humanoid tag; Cast<GameItem>()
            // below turns them into the List<GameItem> that TryDestroyAll takes.
            List<GameCharacterItem> humanoidList = GraphUtils.FindAllChildrenType<GameCharacterItem>(itemInventoryLeft, (g) => g.IsTag("humanoid"));


            // Humanoids win. For example, with a humanoid, a small meat and one sheet, only the
            // humanoid and the sheet are used this cycle.
            if (humanoidList.Any() && GraphUtils.CountAll(metalSheetList) >= 1)
            {
                // Inputs are destroyed only when TryAcceptAll returns zero.
                if (GraphUtils.TryAcceptAll(itemInventoryRight, DirectoryMaster.Item("processed_meat").SetAmount(5)) == 0)
                {
                    GraphUtils.TryDestroyAll(humanoidList.Cast<GameItem>().ToList(), 1);
                    GraphUtils.TryDestroyAll(metalSheetList, 1);
                }
            }
            else if (GraphUtils.CountAll(metalSheetList) >= 1 && smallMeatList.Any())
            {
                if (GraphUtils.TryAcceptAll(itemInventoryRight, DirectoryMaster.Item("processed_meat").SetAmount(5)) == 0)
                {
                    GraphUtils.TryDestroyAll(smallMeatList, 1);
                    GraphUtils.TryDestroyAll(metalSheetList, 1);
                }
            }

            // Closes the output gate after either branch, or when neither branch ran.
            itemInventoryRight.mayInventoryAddItemFunc = (_, _) => false;
        };

        return gameItem;
    }

    /// <summary>
    /// A recipe-driven meat processor. Each cycle end crafts the first recipe in list order whose
    /// CanCraft passes, so list order sets priority and at most one recipe runs per cycle.
    /// </summary>
    private GameItem AutomaticMeatProcessorExample()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryLeft, GameInventory itemInventoryRight) = DirectoryUtils.CreateDoubleInventoryWindow(10, 10, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_machine", "automatic_meat_processor");

        itemInventoryRight.mayInventoryAddItemFunc = (_, _) => false;

        gameItem.name = "Automatic Meat Processor";
        gameItem.EnableTag("manufacture", false);
        gameItem.EnableManufacturer("davre");

        List<CraftingRecipe> allRecipes = new List<CraftingRecipe>();

        // Identifier filters: two of small_raw_meat or fat_meat, and one of steel_sheet or
        // meat_scrap, make four processed_meat.
        CraftingRecipe recipe1 = new CraftingRecipe("Automatic Small Meat Processing")
           .AddMaterial(new CraftingIdentifierFilter("Any Small Meat", 2, "small_raw_meat", "fat_meat"))
           .AddMaterial(new CraftingIdentifierFilter("Any Metal", 1, "steel_sheet", "meat_scrap"))
           .SetCraftingConstantFunc("processed_meat", 4);

        // The same recipe written with custom predicates on tags instead of identifier lists.
        CraftingRecipe recipe12 = new CraftingRecipe("Automatic Small Meat Processing")
           .AddMaterial(new CraftingCustomFilter("Any Small Meat", 2, (item) => item.IsTag("small_meat")))
           .AddMaterial(new CraftingCustomFilter("Any Metal", 1, (item) => item.IsTag("metal") && item.IsTag("material")))
           .SetCraftingConstantFunc("processed_meat", 4);

        // One raw_meat plus one metal makes five processed_meat; it is tried after both small-meat
        // recipes.
        CraftingRecipe recipe2 = new CraftingRecipe("Automatic Large Meat Processing")
           .AddMaterial(new CraftingIdentifierFilter("Any Large Meat", 1, "raw_meat"))
           .AddMaterial(new CraftingIdentifierFilter("Any Metal", 1, "steel_sheet", "meat_scrap"))
           .SetCraftingConstantFunc("processed_meat", 5);

        allRecipes.Add(recipe1);
        allRecipes.Add(recipe12);
        allRecipes.Add(recipe2);

        gameItem.onCycleEndSlotItemFunc = (item, parentInventory, slot) =>
        {

            itemInventoryRight.mayInventoryAddItemFunc = (_, _) => true;

            // The break stops after the first recipe that can be crafted.
            foreach (var recipe in allRecipes)
            {
                if (recipe.CanCraft(itemInventoryLeft))
                {
                    recipe.TryCraftInside(itemInventoryLeft, itemInventoryRight);
                    break;
                }
            }




            itemInventoryRight.mayInventoryAddItemFunc = (_, _) => false;
        };

        // Machinery setup with 5, after the cycle handler is assigned.
        gameItem.InitMachinery(5);

        gameItem.mayInventoryRemoveItemFunc = (_, _) => false;

        return gameItem;
    }

    /// <summary>
    /// A recycler with one recipe that turns a kitchen_cleaver into a metal_ingot, using the same
    /// open, craft, close cycle as the example processor.
    /// </summary>
    private GameItem CreateRecycler()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryLeft, GameInventory itemInventoryRight) = DirectoryUtils.CreateDoubleInventoryWindow(10, 10, true);

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_machine", "recycler");

        itemInventoryRight.mayInventoryAddItemFunc = (_, _) => false;

        gameItem.name = "Recycler";
        gameItem.EnableTag("manufacture", false);
        gameItem.EnableManufacturer("davre");

        List<CraftingRecipe> allRecipes = new List<CraftingRecipe>();

        CraftingRecipe recipe2 = new CraftingRecipe("Recycle")
           .AddMaterial(new CraftingIdentifierFilter("Kitchen Cleaver", 1, "kitchen_cleaver"))
           .SetCraftingConstantFunc("metal_ingot", 1);

        allRecipes.Add(recipe2);

        gameItem.onCycleEndSlotItemFunc = (item, parentInventory, slot) =>
        {

            itemInventoryRight.mayInventoryAddItemFunc = (_, _) => true;

            foreach (var recipe in allRecipes)
            {
                if (recipe.CanCraft(itemInventoryLeft))
                {
                    recipe.TryCraftInside(itemInventoryLeft, itemInventoryRight);
                    break;
                }
            }

            itemInventoryRight.mayInventoryAddItemFunc = (_, _) => false;
        };

        gameItem.InitMachinery(5);

        return gameItem;
    }

    /// <summary>
    /// A lab with an input slot that accepts only small_raw_meat or raw_meat. On each powered cycle
    /// it adds a new piece of the same kind to the output without using up the sample.
    /// </summary>
    private GameItem AutomaticMeatCultureLab()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventoryLeft, GameInventory itemInventoryRight) = DirectoryUtils.CreateDoubleInventoryWindowSlotInput(8, 8, true, true, 150);

        // Exact identifier test; other items are refused.
        itemInventoryLeft.mayInventoryAddItemFunc = (item, _) =>
        {

            if (item.identifier.Equals("small_raw_meat") || item.identifier.Equals("raw_meat")) return true;

            return false;
        };

        (itemInventoryLeft as GameSlotInventory).SetBackgroundFadeSprite("Items/items_food", "raw_meat", 0.5f, 0.5f);

        itemInventoryRight.mayInventoryAddItemFunc = (_, _) => false;

        GameItem gameItem = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_machine", "meat_culture_machine");

        gameItem.name = "Automatic Meat Culture Lab";
        gameItem.shortDescription = "Fully automatic meat culture lab that produce fresh lab grown meat from a sample";
        gameItem.EnableTag("manufacture", false);

        gameItem.onCycleEndSlotItemFunc = (item, parentInventory, slot) =>
        {
            // ConsumePoweredTag runs on both paths, so the powered state is used up even when the
            // machine cannot output.
            if (!gameItem.CanMachineOutput())
            {
                gameItem.ConsumePoweredTag();
                return;
            }

            gameItem.ConsumePoweredTag();

            itemInventoryRight.mayInventoryAddItemFunc = (_, _) => true;

            List<GameItem> smallMeatList = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (g) => g.identifier == "small_raw_meat");
            List<GameItem> largeMeatList = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (g) => g.identifier == "raw_meat");

            // Small meat is preferred when both kinds are present; no input item is destroyed.
            if (smallMeatList.Any())
            {
                GraphUtils.TryAcceptAll(itemInventoryRight, DirectoryMaster.Item("small_raw_meat"));
            }
            else if (largeMeatList.Any())
            {
                GraphUtils.TryAcceptAll(itemInventoryRight, DirectoryMaster.Item("raw_meat"));
            }

            itemInventoryRight.mayInventoryAddItemFunc = (_, _) => false;

        };

        gameItem.InitMachinery(4);

        return gameItem;
    }

    #endregion

    #region ARMOR

    /// <summary>
    /// A single-slot armor conditioner that, on each powered cycle, repairs the first armor in its
    /// slot through ArmorHelper.RepairArmorWithLoss.
    /// </summary>
    private GameItem CreateArmorConditioner()
    {

        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateSlotInventoryWindow(8, 8, true);

        GameItem box = GameItem.Empty().SetContentWindow(itemContentWindow).
        SetSpriteAndShape("Items/items_machine", "armor_conditionner");

        (itemInventory as GameSlotInventory).SetBackgroundFadeSprite("Items/items_armor", "armor_lining", 0.5f, 0.5f);

        box.name = "Automatic Armor Conditioner";
        box.shortDescription = "A fully automate but slow armor condionner";

        // Uses the same CanMachineOutput and ConsumePoweredTag guard as the meat culture lab.
        box.onCycleEndSlotItemFunc = (item, parentInventory, slot) =>
        {
            if (!box.CanMachineOutput())
            {
                box.ConsumePoweredTag();
                return;
            }

            box.ConsumePoweredTag();

            // Any() guards the [0] index, and the tag check skips items that are not armor.
            if (itemInventory.childItems.Any() && itemInventory.childItems[0].IsTag("armor_item"))
            {
                ArmorHelper.RepairArmorWithLoss(itemInventory.childItems[0]);
            }
        };

        // Only armor_item is accepted, so the first child is normally armor; the check above still
        // tests it.
        itemInventory.mayInventoryAddItemFunc = (item, _) =>
        {

            if (item.IsTag("armor_item")) return true;

            return false;
        };

        box.InitMachinery(4);

        return box;
    }

    #endregion

    #region HANGAR
    public static GameItem Hangar()
    {
        return null;
    }
    /// <summary>
    /// A speaker item with a sprite, a name and machinery setup with 2.
    /// </summary>
    public GameItem CreateSpeaker()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_machine", "speaker");
        gameItem.name = "Speaker";

        gameItem.InitMachinery(2);

        return gameItem;
    }
    #endregion

    /// <summary>
    /// A 4x2 power hub tagged SYSTEM_TAG_POWER and set up by PowerHelper.InitPowerSourceFourniture.
    /// </summary>
    public GameItem CreateBatteryHub()
    {
        (PixelWindow itemContentWindow, GameInventory itemInventory) = DirectoryUtils.CreateInventoryWindow(4, 2, true);

        GameItem gameItem = GameItem.Empty().
        SetContentWindow(itemContentWindow).SetSpriteAndShape("Items/items_machine", "battery_hub");

        gameItem.name = "Battery Hub";

        gameItem.EnableTag("SYSTEM_TAG_POWER", false);

        PowerHelper.InitPowerSourceFourniture(gameItem);

        return gameItem;
    }

    /// <summary>
    /// A tool tagged power_analyser with the eminence manufacturer.
    /// </summary>
    public GameItem CreatePowerAnalyser()
    {
        GameItem gameItem = GameItem.Empty().
        SetSpriteAndShape("Items/items_machine", "power_analyser");

        gameItem.name = "Power Analyser";
        gameItem.EnableManufacturer("eminence");
        gameItem.EnableTag("power_analyser", false);
        return gameItem;
    }

    /// <summary>
    /// A crafting filter for one item tagged pill or injector. It is an instance field, so each
    /// directory instance has its own.
    /// </summary>
    public CraftingFilter MEDS_FILTER = new CraftingTagsFilter(
    displayName: "Any Meds",
    amount: 1,
    tag: "pill", "injector");

    /// <summary>
    /// Matches any one of three wrench identifiers with an amount of 1. The crafting table's second
    /// wrench-scrap recipe uses ModifyClone(2) on it.
    /// </summary>
    public CraftingFilter WRENCH_FILTER = new CraftingIdentifierFilter(displayName: "Wrench", 1, "wrench_space", "wrench_orange", "wrench_old");

}
