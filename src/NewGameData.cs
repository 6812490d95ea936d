/*
 * Holds the choices made for a new game (start scenario, mode flags, difficulty, save slot,
 * starting perks) on one GameObject that survives scene loads, reached through the static
 * Instance. Awake keeps the first instance and drops later ones, and HardReset swaps in a fresh
 * object with default values. HandleInitialItem reads these choices once the store exists. It ends
 * the black screen, gives every run a shared base, outfits the store for the chosen StartType by
 * adding items and changing cash, rent, reputation and network upgrades on PlayerStore, adds perk
 * items, then notifies mods. GetStartDisplayName maps a StartType to its localized title and asks
 * the scenario registry for modded starts.
 */
using System.Collections.Generic;
using QFSW.QC;
using RNGNeeds;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using UnityEngine.U2D;
using Febucci.UI.Core;
using Febucci.UI;
using System;
using UnityEngine.SceneManagement;
using Febucci.UI.Core.Parsing;
using UnityEngine.Audio;
using DG.Tweening;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.UIElements;
using HarmonyLib;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine.Localization.SmartFormat.Extensions;
using Random = UnityEngine.Random;

public class NewGameData : MonoBehaviour
{
    /// <summary>
    /// Starting scenario for a run. HandleInitialItem has branches for NONE, WATER_MERCHANT,
    /// APPRENTICE, SCAV, FENCE, FARMER, GUNSMITH, DRUG_DEALER, ROCK_BOTTOM, RANCHER, AQUAFARMER and
    /// MODDED. MOONSHINER, ORGAN_TRADER, PHARMACIST and STREET_FOOD_VENDOR get only the shared base
    /// and perk items. Members take implicit values from 0 (NONE) to 15 (AQUAFARMER) in declaration
    /// order, so inserting one anywhere but the end renumbers those after it.
    /// </summary>
    public enum StartType
    {
        NONE,
        WATER_MERCHANT,
        APPRENTICE,
        SCAV,
        FENCE,
        MOONSHINER,
        DRUG_DEALER,
        ORGAN_TRADER,
        PHARMACIST,
        STREET_FOOD_VENDOR,
        FARMER,
        GUNSMITH,
        ROCK_BOTTOM,
        RANCHER,
        MODDED,
        AQUAFARMER
    }

    /// <summary>
    /// HandleInitialItem branches on this value and GetStartDisplayName titles it; it defaults to
    /// NONE on a fresh object.
    /// </summary>
    public StartType startType;

    /// <summary>
    /// Id of the <see cref="StartingScenario"/> to apply when <see cref="startType"/> is
    /// <see cref="StartType.MODDED"/>. Empty for the base scenarios.
    /// </summary>
    public string startScenarioId = "";

    public bool skipIntro;
    public bool endlessMode;
    public bool hardMode;
    public bool disableTutorialHint;
    public string difficultyId = "normal";
    public string saveFile;
    public bool isShowcase;
    public bool isLoadFromMainMenu;
    public int saveSlot = -1;
    /// <summary>
    /// Created with the object, so after HardReset the list is empty rather than null.
    /// </summary>
    public List<StartingPerk> startingPerks = new List<StartingPerk>();
    public bool isInMainMenu = true;
    /// <summary>
    /// Assigned by Awake or HardReset; being static, it stays reachable across scene loads together
    /// with the DontDestroyOnLoad object.
    /// </summary>
    public static NewGameData Instance { get; private set; }

    private void Awake()
    {
        // The first component to wake claims Instance. A later duplicate removes only itself as a
        // component; its GameObject stays in the scene.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
            // Keeps the chosen settings alive when the menu scene is replaced by the game scene.
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Throws away the current settings object and installs a blank one marked as being in the main
    /// menu.
    /// </summary>
    public static void HardReset()
    {
        // Unity defers Destroy to the end of the frame, so the old object still exists while the
        // replacement is created below.
        Destroy(Instance.gameObject);
        // Clearing Instance first matters because AddComponent runs Awake on the new component at
        // once. If the old, not yet destroyed instance were still stored, that Awake would treat
        // the new component as a duplicate and destroy it.
        Instance = null;
        // The new component starts with field defaults: startType NONE, difficultyId "normal",
        // saveSlot -1 and an empty perk list.
        Instance = new GameObject("NewSingleton").AddComponent<NewGameData>();
        DontDestroyOnLoad(Instance.gameObject);
        Instance.isInMainMenu = true;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Outfits the store for a new run. The order is shared items, then the scenario branch, then
    /// perk items, then the mod hook. Because of this order, mods are notified only after the store
    /// state and starting items are in place.
    /// </summary>
    public static void HandleInitialItem()
    {
        var emporiumElements = EmporiumEntry.Instance.invElement;


        // Without a settings object there is no scenario or perk to apply, so nothing below runs.
        if (Instance == null)
        {
            return;
        }
        // Ends the black screen with fast set to true before any items are placed.
        StoreUIManager.Instance.FinishBlackscreenSequence(fast: true);

        // Every run gets the mentor contract in the dossier, whatever the start type.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.dossier, DirectoryMaster.Item("mentor_contract"));
        // The four cassettes go into the player only when the start is not ROCK_BOTTOM and the
        // Tapehead perk is off; either condition alone blocks all four.
        if (NewGameData.Instance.startType != NewGameData.StartType.ROCK_BOTTOM && !StartingPerk.IsTapehead())
        {
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.cassettePlayer, DirectoryMaster.Item("cassette3d"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.cassettePlayer, DirectoryMaster.Item("cassette4d"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.cassettePlayer, DirectoryMaster.Item("cassette5d"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.cassettePlayer, DirectoryMaster.Item("cassette6d"));
        }

        // NONE lands in this empty branch and gets only the shared base and perk items.
        if (Instance.startType == StartType.NONE)
        {
        }
        else if (Instance.startType == StartType.WATER_MERCHANT)
        {
            // Water merchant start: a guide, boxes of test strips and purification tablets, filled
            // and empty water containers, a filter, a purifier and a bottle printer.
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("water_guide"));
            // test strip
            {
                GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.FullWaterTestStripBox());
            }
            // purification tablet
            {
                GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.FullWaterPurificationTabletBox());
            }
            // ghostwater
            {
                var item = DirectoryMaster.Item("large_bottled_water");
                // This large bottle is filled with ghostwater before it is added, so it differs
                // from the unfilled large bottle added a few steps later.
                WaterHelper.FillWithGhostwater(item);
                GraphUtils.EmporiumTryAdd(emporiumElements, item);
            }
            {
                var item = DirectoryMaster.Item("water_jug");
                // The jug is filled with low-end rust water, unlike the ghostwater bottle above.
                WaterHelper.FillWithRustWaterLowEnd(item);
                GraphUtils.EmporiumTryAdd(emporiumElements, item);
            }
            {
                GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("large_bottled_water"));
                GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("bottled_water"));
                GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_bottled_water"));
            }

            {
                GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("water_pitcher"));
            }

            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.WaterFilter());
            // The shop sign is added only when skipIntro is set on PlayerStore.Instance; this
            // class's own skipIntro field is not consulted here.
            if (PlayerStore.Instance.skipIntro)
            {
                GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("sign_water"));
            }
            {
                var item = ItemFeatureHelper.SetShabby(DirectoryMaster.Item("portable_water_purifier"));
                // Durability is set after SetShabby, so 75 is the value the purifier ends with.
                DurabilityHelper.SetCurrentDurability(item, 75);
                GraphUtils.EmporiumTryAdd(emporiumElements, item);
            }

            {
                var item = ItemFeatureHelper.SetShabby(DirectoryMaster.Item("bottle_printer"));
                // The 25-unit energy credit is offered to the printer before the printer itself
                // goes into the inventory.
                GraphUtils.TryAcceptAll(item, PreBuiltItemHelper.EnergyCredit(25));
                GraphUtils.EmporiumTryAdd(emporiumElements, item);
            }
            // Setup cost for this start: a balance of 1000 becomes 800.
            PlayerStore.Instance.playerCash -= 200;

            // Writes state 2 on this start's network upgrade. Every branch here that touches an
            // upgrade writes that same value.
            PlayerStore.Instance.networkUpgrade["WATER_TRADER"].state = 2;
        }
        else if (Instance.startType == StartType.APPRENTICE)
        {
            // The cheapest paid start; the deduction is 50, and the items are basic goods plus a
            // shabby storage bay.
            PlayerStore.Instance.playerCash -= 50;

            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("storage_bay")));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("processed_meat"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("processed_meat"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("processed_juice"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("toothpaste"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("toothpaste"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("toilet_paper"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("toilet_paper"));
            // The food and household signs are added by two separate checks of the same flag, so
            // both appear or neither does.
            if (PlayerStore.Instance.skipIntro)
            {
                GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("sign_food"));
            }
            if (PlayerStore.Instance.skipIntro)
            {
                GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("sign_household"));
            }
        }
        else if (Instance.startType == StartType.SCAV)
        {
            // Scavenger start: scanning and carrying gear, bandages and a shabby furnace.
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("scav_token"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("ingot_book"));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("metal_scanner")));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("flashlight"));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("satchel")));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("topical_bandage_item"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("topical_bandage_item"));
            {
                // The furnace is built, made shabby, given a 25-unit energy credit, and only then
                // added.
                var item = ItemFeatureHelper.SetShabby(PreBuiltItemHelper.CreateFurnace());
                GraphUtils.TryAcceptAll(item, PreBuiltItemHelper.EnergyCredit(25));
                GraphUtils.EmporiumTryAdd(emporiumElements, item);
            }
            if (PlayerStore.Instance.skipIntro)
            {
                GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("sign_material"));
            }

            PlayerStore.Instance.networkUpgrade["RUINED_MACHINE_UNLOCK"].state = 2;
            PlayerStore.Instance.playerCash -= 200;
        }
        else if (Instance.startType == StartType.FENCE)
        {
            // Fence start: a shabby smuggler bay, contraband, a fair-condition heavy handmade gun
            // with two ammo boxes, three keycards and two shabby black lamps.
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("smuggler_bay")));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("dream_dust"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("dream_dust"));
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateHeavyHandmadeGun(ItemFeatureList.EquipmentCondition.Fair));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("heavy_pistol_ammo"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("heavy_pistol_ammo"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("med_keycard"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("eng_keycard"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("sec_keycard"));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("black_lamp")));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("black_lamp")));
            PlayerStore.Instance.playerCash -= 150;
            // startingRent is raised and rentValue is copied from it, so the current rent equals
            // the new starting rent. With a startingRent of 100, both become 150. The same pattern
            // is used by FARMER, GUNSMITH and AQUAFARMER.
            PlayerStore.Instance.startingRent += 50;
            PlayerStore.Instance.rentValue = PlayerStore.Instance.startingRent;
            // Black-market reputation rises by 30 and security reputation falls by 30, and the
            // exchange is unlocked from the start.
            StoreReputation.ModBMReputation(30);
            StoreReputation.ModSecReputation(-30);
            PlayerStore.Instance.exchangeManager.isExchangeUnlocked = true;
        }
        else if (Instance.startType == StartType.FARMER)
        {
            PlayerStore.Instance.playerCash -= 150;
            PlayerStore.Instance.startingRent += 40;
            PlayerStore.Instance.rentValue = PlayerStore.Instance.startingRent;
            // This adds to EmporiumEntry.Instance.invElement directly, which is the same element
            // held in emporiumElements.
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("hydroponic_guide"));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(PreBuiltItemHelper.CreateOldHydroponic1()));
            var hydroponic = ItemFeatureHelper.SetShabby(PreBuiltItemHelper.CreateHydroponic());
            GraphUtils.TryAcceptAll(hydroponic, PreBuiltItemHelper.EnergyCredit(100));
            // The display name is overwritten with a fixed English string after SetShabby, so it
            // is not localized.
            hydroponic.name = "Decrepit Hydroponic System";
            // The hydroponic is added to the inventory first. The water bottle and the four
            // modules that follow are offered to the hydroponic object, not to the inventory.
            GraphUtils.EmporiumTryAdd(emporiumElements, hydroponic);

            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("water_ration_small"));
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("water_ration_small"));
            {
                var item = DirectoryMaster.Item("large_bottled_water");
                WaterHelper.FillWithGhostwater(item);
                GraphUtils.TryAcceptAll(hydroponic, item);
            }

            {
                var item = DirectoryMaster.Item("system_module_eco");
                GraphUtils.TryAcceptAll(hydroponic, item);
                // The module is marked stuck only after it has been accepted into the hydroponic.
                // The same order is repeated for all four modules.
                ModuleHelper.SetModuleStuck(item);
            }
            {
                var item = DirectoryMaster.Item("system_module_eco");
                GraphUtils.TryAcceptAll(hydroponic, item);
                ModuleHelper.SetModuleStuck(item);
            }
            {
                var item = DirectoryMaster.Item("system_module_ruined");
                GraphUtils.TryAcceptAll(hydroponic, item);
                ModuleHelper.SetModuleStuck(item);
            }
            {
                var item = DirectoryMaster.Item("system_module_ruined");
                GraphUtils.TryAcceptAll(hydroponic, item);
                ModuleHelper.SetModuleStuck(item);
            }
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("nutrifruit_seed"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("nutrifruit_seed"));

            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.FullNutrientTabletBox());
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("fillerweed_seed"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("fillerweed_seed"));

            // Besides the upgrade, this start leaves the store with two kinds of seed, in two
            // units each, and a full nutrient tablet box.
            PlayerStore.Instance.networkUpgrade["RETIRED_FARMER"].state = 2;
        }

        else if (Instance.startType == StartType.GUNSMITH)
        {
            // The joint most expensive start: cash drops by 450, so 1000 becomes 550, and rent
            // rises by 50.
            PlayerStore.Instance.playerCash -= 450;
            PlayerStore.Instance.startingRent += 50;
            PlayerStore.Instance.rentValue = PlayerStore.Instance.startingRent;

            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateOldGunPrinter());
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("sign_firearm"));
            // Adds four separate units of printer plastic.
            for (int i = 0; i < 4; i++)
            {
                GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("printer_plastic"));
            }

            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("storage_bay_gun")));
            // Six boxes of the _nl small pistol ammo, then five of the plain one.
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_pistol_ammo_nl"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_pistol_ammo_nl"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_pistol_ammo_nl"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_pistol_ammo_nl"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_pistol_ammo_nl"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_pistol_ammo_nl"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_pistol_ammo"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_pistol_ammo"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_pistol_ammo"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_pistol_ammo"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("small_pistol_ammo"));
            {
                var item = DirectoryMaster.Item("handmade_pistol");
                // Condition is set on the directory item before it is added. One printed gun is
                // made Poor and the other New, giving the player both ends of the condition range.
                GunHelper.SetEquipmentCondition(item, ItemFeatureList.EquipmentCondition.Poor);
                GraphUtils.EmporiumTryAdd(emporiumElements, item);
            }
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateHandmadeGun(ItemFeatureList.EquipmentCondition.Good));
            {
                var item = DirectoryMaster.Item("printed_gun");
                GunHelper.SetEquipmentCondition(item, ItemFeatureList.EquipmentCondition.Poor);
                GraphUtils.EmporiumTryAdd(emporiumElements, item);
            }
            {
                var item = DirectoryMaster.Item("printed_gun");
                GunHelper.SetEquipmentCondition(item, ItemFeatureList.EquipmentCondition.New);
                GraphUtils.EmporiumTryAdd(emporiumElements, item);
            }
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("silencer"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("rds"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("mag_22"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("mag_22"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("mag_22_high"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("laser_toy"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("silencer_makeshift"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("laser"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("internal_springs_improved"));
            // Gunsmith raises security reputation by 25, whereas FENCE and DRUG_DEALER lower it.
            StoreReputation.ModSecReputation(25);
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("screwdriver"));
            // The permit goes to the showcase element rather than the inventory.
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.showcaseElement, DirectoryMaster.Item("permit_gun_1"));
            // GrantedFromPermit receives a second, separate permit item from the directory, not
            // the one just placed in the showcase.
            PermitHelper.GrantedFromPermit(DirectoryMaster.Item("permit_gun_1"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("gun_part"));
            // Two upgrades are set here, the retired gunsmith one and the first gun permit, both
            // to 2.
            PlayerStore.Instance.networkUpgrade["RETIRED_GUNSMITH"].state = 2;
            PlayerStore.Instance.networkUpgrade["GUN_PERMIT_I"].state = 2;
        }
        else if (Instance.startType == StartType.DRUG_DEALER)
        {
            // Chemist start: shabby lab equipment, an evaporator built with argument 40, droppers
            // and cylinders, water, raw ingredients and a chemistry guide.
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("blender")));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("heating_plate")));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(PreBuiltItemHelper.CreateEvaporator(40)));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("chem_finisher")));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("1ml_dropper"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("5ml_dropper"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("25ml_cylinder"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("50ml_cylinder"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("100ml_cylinder"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("bottled_water"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("bottled_water"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("coffee_bean"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("water_pitcher"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("kotton_fabric"));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("chem_scanner")));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("smuggler_bay_mini")));
            // Unlocks the cartel protection service without any payment in this branch.
            StoreService.GetCartelProtectionService().unlocked = true;
            PlayerStore.Instance.networkUpgrade["RETIRED_CHEMIST"].state = 2;
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("chemistry_guide"));
            StoreReputation.ModSecReputation(-15);
            // Security reputation falls by 15 and cash by 300.
            PlayerStore.Instance.playerCash -= 300;
        }
        else if (Instance.startType == StartType.ROCK_BOTTOM)
        {
            // Cash is set to 0 outright rather than reduced, so the result does not depend on the
            // starting balance. This start also skipped the cassettes above and receives no items.
            PlayerStore.Instance.playerCash = 0;
        }
        else if (Instance.startType == StartType.RANCHER)
        {
            // Rancher start: a cage with dispenser, then three male/female rat pairs created with
            // the values 5, 3 and 1.
            GraphUtils.EmporiumTryAdd(emporiumElements, AnimalCage.SpawnCageWithDispenser(true));
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateRat("MALE", 5, true));
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateRat("FEMALE", 5, true));
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateRat("MALE", 3, true));
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateRat("FEMALE", 3, true));
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateRat("MALE", 1, true));
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateRat("FEMALE", 1, true));

            // These three tools come from ItemSpawner.Spawn, while most items in this method come
            // from DirectoryMaster.Item.
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemSpawner.Spawn("kitchen_cleaver"));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemSpawner.Spawn("labeler_blue"));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemSpawner.Spawn("marking_pen"));

            var item = DirectoryMaster.Item("serum_green");
            // The serum's use count is set to 2 before it is added.
            UseCountHelper.SetCurrentUseCount(item, 2);
            GraphUtils.EmporiumTryAdd(emporiumElements, item);
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateNutrifruitSmall());
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateNutrifruitSmall());
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateNutrifruitSmall());
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateNutrifruitSmall());
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateNutrifruitSmall());
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateNutrifruitSmall());

            PlayerStore.Instance.networkUpgrade["RETIRED_RANCHER"].state = 2;
            // Runs after all six rats are in the inventory, so the rat check sees them.
            AchievementTracker.Instance.CheckRats();
        }
        else if (Instance.startType == StartType.AQUAFARMER)
        {
            // Costs 450 cash and raises rent by 40. With startingRent 100, both startingRent and
            // rentValue become 140.
            PlayerStore.Instance.playerCash -= 450;
            PlayerStore.Instance.startingRent += 40;
            PlayerStore.Instance.rentValue = PlayerStore.Instance.startingRent;

            // Two RAS systems, each pre-kitted with a water tank and an energy credit.
            for (var i = 0; i < 2; i++)
            {
                // Each of the two RAS units is made shabby, then given its own water tank and a
                // 50-unit energy credit before it is added.
                var ras = ItemFeatureHelper.SetShabby(ItemSpawner.Spawn("ras"));
                GraphUtils.TryAcceptAll(ras, ItemSpawner.Spawn("ras_water_tank"));
                GraphUtils.TryAcceptAll(ras, PreBuiltItemHelper.EnergyCredit(50));
                GraphUtils.EmporiumTryAdd(emporiumElements, ras);
            }

            // One pair of tilapia, starting at growth stage 4.
            var stage = FishSpecies.Tilapia.stageStartDays[4];
            // Both fish receive the same value taken from index 4 of stageStartDays, so the pair
            // starts at the same stage.
            GraphUtils.EmporiumTryAdd(emporiumElements, AquacultureItems.SpawnFish(FishSpecies.Tilapia, "MALE", stage));
            GraphUtils.EmporiumTryAdd(emporiumElements, AquacultureItems.SpawnFish(FishSpecies.Tilapia, "FEMALE", stage));
            // One fertilized tilapia roe.
            GraphUtils.EmporiumTryAdd(emporiumElements, AquacultureItems.SpawnFertilizedRoe(FishSpecies.Tilapia));

            // fish feed
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("industrial_fish_feed"));
            // The feed, materials and tools in this part are single units, except the feed, which
            // is added twice.
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("industrial_fish_feed"));

            // starter materials and tools
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("scrap_metal"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("common_electronic"));
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("kitchen_knife"));
            GraphUtils.EmporiumTryAdd(emporiumElements, ItemSpawner.Spawn("marking_pen"));

            // two jugs of ghostwater
            for (var i = 0; i < 2; i++)
            {
                // Each pass fetches a new jug and fills it with ghostwater, giving two filled
                // jugs.
                var item = DirectoryMaster.Item("water_jug");
                WaterHelper.FillWithGhostwater(item);
                GraphUtils.EmporiumTryAdd(emporiumElements, item);
            }

            // Unlocks the aquaculture upgrade with state 2.
            PlayerStore.Instance.networkUpgrade["AQUACULTURE"].state = 2;
        }
        else if (Instance.startType == StartType.MODDED)
        {
            // A mod-registered scenario, resolved through the scenario registry
            // (see StartingScenario); its onStart callback does the outfitting.
            var scenario = StartingScenario.Get(Instance.startScenarioId);
            // An unregistered id only logs a warning. The run continues with the shared base, perk
            // items and mod hook.
            if (scenario == null)
            {
                Debug.LogWarning("[NewGameData] Mod scenario '" + Instance.startScenarioId + "' is not registered; starting with the base store");
            }
            else if (scenario.onStart != null)
            {
                // The mod callback is wrapped so that an exception is logged and does not stop the
                // perk items or the mod hook below. A scenario with a null onStart does nothing
                // here.
                try
                {
                    scenario.onStart();
                }
                catch (System.Exception ex)
                {
                    // The log line names the scenario and includes the exception text.
                    Debug.LogError("[NewGameData] onStart of scenario '" + scenario.id + "' threw: " + ex);
                }
            }
        }

        // Perk items are added after the scenario branch and apply to every start type, modded
        // ones included.
        if (StartingPerk.IsSentinel())
        {
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CreateRealGenuineInjector());
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("injector_guide"));
            GraphUtils.EmporiumTryAdd(emporiumElements, IntelHelper.CreateSentinel());
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("magnifier"));
            // Besides the four injector-related items, this flag on PlayerStore is set when the
            // Sentinel perk is active.
            PlayerStore.Instance.isInjectorIntroduced = true;
        }

        if (StartingPerk.IsGamblingAddiction())
        {
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("scratcher"));

        }

        // Called unconditionally, between the gambling and alcohol checks; any perk test for the
        // welfare program happens inside that call.
        StartingPerkContent.InitWelfareProgram();

        if (StartingPerk.IsAlcoholAddiction())
        {
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("nudka"));
        }

        if (StartingPerk.IsNicotineAddiction())
        {
            GraphUtils.EmporiumTryAdd(emporiumElements, PreBuiltItemHelper.CounterfeitCigarette());
        }

        if (StartingPerk.IsNarcoticAddiction())
        {
            GraphUtils.EmporiumTryAdd(emporiumElements, DirectoryMaster.Item("pink_injector"));
        }

        // 通知模组：新局已初始化完成。触发前刚完成上面所有的会话初始化
        // （店铺状态、起始物品等），模组在这个时点挂钩执行自己的运行时初始化。
        ModHook.FireOnNewGameStarted(StartingScenario.ResolveId(Instance.startType, Instance.startScenarioId));
    }

    /// <summary>
    /// 起始身份对外显示的名字。
    /// </summary>
    public static string GetStartDisplayName(StartType startType) {
        // This overload takes the scenario id from PlayerStore.Instance, not from this class's
        // startScenarioId, and passes null when no PlayerStore exists yet.
        return GetStartDisplayName(startType, PlayerStore.Instance != null ? PlayerStore.Instance.startScenarioId : null);
    }

    /// <summary>
    /// 起始身份对外显示的名字，<paramref name="startScenarioId"/> 用于解析模组注册的身份。
    /// </summary>
    public static string GetStartDisplayName(StartType startType, string startScenarioId) {
        // Modded starts use the registered scenario's title. An id with no registered scenario
        // falls back to the unknown_start_type text.
        if (startType == StartType.MODDED) {
            var scenario = StartingScenario.Get(startScenarioId);
            return scenario != null ? scenario.GetTitle() : LocHelper.GetLocalizedNewGame("unknown_start_type");
        }
        if (startType == StartType.WATER_MERCHANT) {
            return LocHelper.GetLocalizedNewGame("water_merchant");
        }

        if (startType == StartType.APPRENTICE) {
            // Several localization keys differ from the enum names: APPRENTICE uses "generalist",
            // SCAV uses "junker", DRUG_DEALER uses "chemist" and FARMER uses "hydroponic_farmer".
            return LocHelper.GetLocalizedNewGame("generalist");
        }

        if (startType == StartType.SCAV) {
            return LocHelper.GetLocalizedNewGame("junker");
        }

        if (startType == StartType.FENCE) {
            return LocHelper.GetLocalizedNewGame("fence");
        }

        if (startType == StartType.MOONSHINER) {
            return LocHelper.GetLocalizedNewGame("moonshiner");
        }

        if (startType == StartType.DRUG_DEALER) {
            return LocHelper.GetLocalizedNewGame("chemist");
        }

        if (startType == StartType.ORGAN_TRADER) {
            return LocHelper.GetLocalizedNewGame("organ_trader");
        }

        if (startType == StartType.PHARMACIST) {
            return LocHelper.GetLocalizedNewGame("pharmacist");
        }

        if (startType == StartType.STREET_FOOD_VENDOR) {
            return LocHelper.GetLocalizedNewGame("street_food_vendor");
        }

        if (startType == StartType.FARMER) {
            return LocHelper.GetLocalizedNewGame("hydroponic_farmer");
        }

        if (startType == StartType.GUNSMITH) {
            return LocHelper.GetLocalizedNewGame("gunsmith");
        }

        if (startType == StartType.ROCK_BOTTOM) {
            return LocHelper.GetLocalizedNewGame("rock_bottom");
        }

        if (startType == StartType.RANCHER) {
            return LocHelper.GetLocalizedNewGame("rancher");
        }

        if (startType == StartType.AQUAFARMER) {
            // Only AQUAFARMER uses the lookup with an explicit fallback, which shows "Aquafarmer"
            // when the NewGame entry is missing.
            return LocHelper.GetLocalizedOrDefault("NewGame", "aquafarmer", "Aquafarmer");
        }

        // Reached by NONE, the one member without a branch above, and by any value outside the
        // enum.
        return LocHelper.GetLocalizedNewGame("unknown_start_type");
    }
}
