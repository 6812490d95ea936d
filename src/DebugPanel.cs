/*
 * Builds and runs an in-game debug panel: a singleton MonoBehaviour that creates one button per
 * debug action under five grouping Transforms when it starts. While the event panel is open, it
 * rewrites two text fields every frame with the store event manager's cooldowns and active events.
 * Most members are static commands that reach into global singletons such as PlayerStore.Instance,
 * StoreStation.Instance and EmporiumEntry.Instance to change cash, days, reputation, clients and
 * events, or to spawn prepared item sets into the main inventory through GraphUtils.TryAcceptAll.
 * The button builder reads Instance, so Awake must assign it before Start calls
 * AddProceduralDebugFunction. A coroutine hosted on StoreUIManager cycles the current client's
 * sprite through fixed key lists while either swap toggle is on, keeping its timers and indices in
 * static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the inspector references (panels, text fields, button prefab, group parents) as instance
/// fields, while almost all commands are static so the generated buttons can call them as plain
/// method groups or lambdas.
/// </summary>
public class DebugPanel : MonoBehaviour
{
    /// <summary>
    /// The single live panel. The static button builder reads its prefab and group Transforms
    /// through this property, so it must be set before AddProceduralDebugFunction runs.
    /// </summary>
    public static DebugPanel Instance { get; private set; }

    // Debug Panel
    public GameObject debugEventPanel;
    /// <summary>
    /// Receives the list of active events, one per line. It is rewritten every frame while
    /// debugEventPanel is active.
    /// </summary>
    public TextMeshProUGUI currentEventTMP;
    /// <summary>
    /// Receives the cooldown list built from the event manager's eventTracker, one key per line.
    /// </summary>
    public TextMeshProUGUI cooldownEventTMP;

    // Debug Price Panel
    public GameObject debugPricePanel;
    /// <summary>
    /// Its font is also passed to DebugOwnershipToggleMode by the "Toggle Item Ownership" button,
    /// which passes null instead when this field is unassigned.
    /// </summary>
    public TextMeshProUGUI priceDebugTMP;
    public TextMeshProUGUI priceDebugTMP2;
    public TextMeshProUGUI priceDebugTMP3;

    // Debug
    public GameObject debugButtonPrefab;

    /// <summary>
    /// Parent Transform under which generated buttons for item spawning and credit changes are
    /// instantiated.
    /// </summary>
    public Transform spawnGroup;
    /// <summary>
    /// Parent for kit buttons such as the module, rat, aquaculture and quick water kits.
    /// </summary>
    public Transform kitGroup;
    /// <summary>
    /// Parent for buttons that open another UI window, currently the commissary.
    /// </summary>
    public Transform uiGroup;
    /// <summary>
    /// Parent for command buttons that change game state, queue clients or open viewers.
    /// </summary>
    public Transform cmdGroup;

    /// <summary>
    /// Parent for the presentation buttons: showcase kits, themed item sets, client queues and
    /// display toggles.
    /// </summary>
    public Transform marketingGroup;

    /// <summary>
    /// Runs before Start on the same object, so Instance is assigned when Start builds the buttons.
    /// </summary>
    void Awake()
    {
        // Use Singleton Design Pattern to avoid duplicate DebugPanels.
        if (Instance != null && Instance != this)
        {
            // Destroy(this) removes only this component, not the GameObject it sits on; Instance
            // keeps pointing at the first panel.
            Destroy(this);
        }
        else
        {
            // The first panel to wake becomes the shared instance used by every static command and
            // by AddNewDebugAction.
            Instance = this;
        }
    }

    /// <summary>
    /// Buttons are built once, here rather than in Awake, so Instance and the inspector-assigned
    /// fields are already in place.
    /// </summary>
    void Start()
    {
        // Because it runs in Start, a panel whose GameObject starts inactive builds its buttons
        // only when first activated.
        AddProceduralDebugFunction();
    }

    /// <summary>
    /// Refreshes the event panel text every frame, but only while debugEventPanel is active. While
    /// it is hidden, the text fields keep whatever was written last.
    /// </summary>
    void Update()
    {
        // Debug Panel
        if (debugEventPanel.activeSelf)
        {

            // Event Cooldown
            if (StoreStation.Instance.storeEventManager.eventTracker.Count == 0)
            {
                // An empty tracker shows a fixed message instead of an empty field.
                cooldownEventTMP.text = "No events on cooldown.";
            }
            else
            {
                // Builds one line per tracked key. For example, key "X" with value 3 gives "X :
                // Cooldown3" and a newline, since no space is inserted before the value.
                string tmp = "";
                foreach (string key in StoreStation.Instance.storeEventManager.eventTracker.Keys)
                {
                    // Each value is looked up again by key inside the loop rather than enumerating
                    // key/value pairs.
                    tmp += $"{key} : Cooldown" + $"{StoreStation.Instance.storeEventManager.eventTracker[key]}" + "\n";
                }
                // The whole text is replaced each frame, so entries that leave the tracker
                // disappear on the next refresh.
                cooldownEventTMP.text = tmp;
            }

            // Current Active Event
            if (StoreStation.Instance.storeEventManager.GetActiveEvents().Count == 0)
            {
                // Shown when GetActiveEvents returns an empty collection.
                currentEventTMP.text = "No events is activate.";
            }
            else
            {
                // GetActiveEvents is called twice per frame, once for the count check and once for
                // this loop.
                string tmp = "";
                foreach (StoreEvent evt in StoreStation.Instance.storeEventManager.GetActiveEvents())
                {
                    // Water-type events are wrapped in TextMeshPro rich-text bold tags so they
                    // stand out; all other event types are written plain.
                    if (evt.eventType == StoreEvent.EventType.water)
                    {
                        tmp += "<b>" + $"{evt.identifier} : Duration {evt.duration}" + "</b>" + "\n";
                    }
                    else
                    {
                        tmp += $"{evt.identifier} : Duration {evt.duration}" + "\n";
                    }
                }
                // As with the cooldowns, the full text is rebuilt from scratch every frame.
                currentEventTMP.text = tmp;
            }
        }
    }

    // Debug
    public static void Add100Credits()
    {
        // ModCash takes a signed delta. The remove and add-10000 variants differ only in the sign
        // and size of the amount.
        PlayerStore.Instance.ModCash(100);
    }

    public static void Remove100Credits()
    {
        PlayerStore.Instance.ModCash(-100);
    }

    public static void Add10000Credits()
    {
        PlayerStore.Instance.ModCash(10000);
    }

    public static void SetCreditToZero()
    {
        // Writes playerCash directly instead of going through ModCash, unlike the other credit
        // commands.
        PlayerStore.Instance.playerCash = 0;
    }

    /// <summary>
    /// Every spawn command follows this pattern: build an item, then hand it to
    /// GraphUtils.TryAcceptAll with the main inventory element as the receiver.
    /// </summary>
    public static void SpawnGenuineStamp()
    {
        // The stamp is built by PreBuiltItemHelper, so its genuine state is set there rather than
        // taken from a directory entry.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateRealStamp());
    }

    public static void SpawnFakeStamp()
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateFakeStamp());
    }

    /// <summary>
    /// Nine inspection items, each fetched by identifier from DirectoryMaster.Item and offered to
    /// the main inventory in turn.
    /// </summary>
    public static void SpawnDebugKit()
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("newspaper"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("labeler"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("magnifier"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cigarette_guide"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("fuel_guide"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("stamp_guide"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("logo_checker"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("intel_sec"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wanted_paper"));
    }

    public void OpenDebugSpawnMenu()
    {
        // Hides this panel first so the spawn menu toggled through DebugHandler.current is not
        // covered by it.
        this.gameObject.SetActive(false);
        DebugHandler.current.ToggleSpawnMenu();
    }

    public static void EnableDevMode()
    {
        // EnableDevMode and DisableDevMode set the flag to a fixed value; the "Toggle Dev Mode"
        // button flips it instead.
        PlayerStore.Instance.devMode = true;
    }

    public static void DisableDevMode()
    {
        PlayerStore.Instance.devMode = false;
    }

    public static void StealRandomItem()
    {
        // The choice of item is left to StealRandomEligibleItem; this wrapper only triggers it.
        PlayerStore.Instance.StealRandomEligibleItem();
    }

    public static void SpawnWaterTestingKit()
    {
        WaterHelper.SpawnWaterTestingKit();
    }

    public static void SetActiveAlcoholAddiction()
    {
        // The perk is added only when HealthData reports no addiction, so repeated clicks do not
        // stack duplicate perks. The day count below is set in both cases.
        if (!HealthData.IsAlcoholAddicted())
        {
            PlayerStore.Instance.startingPerks.Add(StartingPerkList.AlcoholAddiction());
        }

        // Sets the days since last drink to 3. The log line then reports, as a percentage, the
        // penalty GetTotalAddictionPenalty computes for that state.
        PlayerStore.Instance.healthData.daysSinceAlcoholConsumption = 3;
        Debug.Log($"Alcohol addiction set. Active penalty: {PlayerStore.Instance.healthData.GetTotalAddictionPenalty()}%");
    }

    public static void SimulateSoldMislabeledGhostwater()
    {
        // Feeds 3000 into SellDirtyWater; the log reads dirtyWaterTracker back and prints it in
        // mL.
        PlayerStore.Instance.secData.SellDirtyWater(3000);
        Debug.Log($"Dirty water tracker: {PlayerStore.Instance.secData.dirtyWaterTracker} mL. Threat note arrives at next shutter open.");
    }

    public static void CommitCrime()
    {
        // Records two crimes with their amounts, then forces evidenceLevel to 98 by direct
        // assignment rather than through CommitCrime.
        PlayerStore.Instance.secData.CommitCrime("BRIBERY", 800);
        PlayerStore.Instance.secData.CommitCrime("CARD_TRAFFICKING", 1200);
        PlayerStore.Instance.secData.evidenceLevel = 98;
    }

    public static void ForceCloseShutter()
    {
        // Shutter commands go straight to StoreShutterButton.Instance, bypassing the button's own
        // input.
        StoreShutterButton.Instance.CloseShutter();
    }

    public static void ForceOpenShutter()
    {
        StoreShutterButton.Instance.OpenShutter();
    }

    public static void SpawnCrateAndCard()
    {
        // Five loot crates from PreBuiltItemHelper, then seven keycards from DirectoryMaster, with
        // the security keycard offered twice.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.LootCrateEngineering());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.LootCrateEvidence());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.LootCrateMedical());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.LootCrateSecurity());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.LootCrateService());

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("sec_keycard"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("sec_keycard"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("med_keycard"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("eng_keycard"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cmd_keycard"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("ser_keycard"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("sup_keycard"));
    }

    public static void SpawnSmugglerKit()
    {
        // Keycard, desequencer and smuggler bay, the same keycard identifier used in
        // SpawnCrateAndCard.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("sec_keycard"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("desequencer"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("smuggler_bay"));
    }

    public static void ForceClearTrashcan()
    {
        // Delegates to PlayerStore.ClearTrash without checking what the trashcan holds.
        PlayerStore.Instance.ClearTrash();
    }

    public static void ClearMainInv()
    {
        // Walks childItems from the last index down to 0. If destroying an item removes it from
        // the list, the indices still to be visited are not shifted.
        for (int i = EmporiumEntry.Instance.invElement.childItems.Count - 1; i >= 0; i--)
        {
            // The item's content window is closed, passing true, before the item is destroyed, so
            // no open window is left referring to it.
            EmporiumEntry.Instance.invElement.childItems[i].CloseContentWindow(true);
            EmporiumEntry.Instance.invElement.childItems[i].Destroy();
        }
    }

    public static void OpenWildUI()
    {
        WildNetworkUI.Open(true);
    }

    public static void SpawnGenuineCigarette()
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.GenuineCigarette());
    }

    public static void SpawnCounterfeitCigarette()
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.FakeCigarette());
    }

    /// <summary>
    /// Replays a night's machine processing over owned items in three passes (early, normal, late),
    /// with fridge cold-marker handling between them. Each pass calls FindAllItem again rather than
    /// reusing one list, so items changed by an earlier pass are found fresh.
    /// </summary>
    public static void SkipNightMachine()
    {
        PlayerStore.Instance.FindAllItem(isOwn: true).ForEach(i =>
        {
            // Each hook is optional, hence ?.Invoke. It receives the item, its parent inventory
            // and its incomplete slot.
            i.onCycleEndEarlySlotItemFunc?.Invoke(i, i.parentInventory, i.GetIncompleteSlotInInventory());
        });
        // Cold markers are cleared after the early pass and before the normal pass. Expiry is
        // handled only after the late pass, and moving either call changes which hooks see the
        // markers.
        MachineFridge.ClearColdMarkers();
        PlayerStore.Instance.FindAllItem(isOwn: true).ForEach(i =>
        {
            i.onCycleEndSlotItemFunc?.Invoke(i, i.parentInventory, i.GetIncompleteSlotInInventory());
        });
        PlayerStore.Instance.FindAllItem(isOwn: true).ForEach(i =>
        {
            i.onCycleEndLateSlotItemFunc?.Invoke(i, i.parentInventory, i.GetIncompleteSlotInInventory());
        });
        MachineFridge.HandleColdFeatureExpiry();
    }

    public static void EventManagerStartDay()
    {
        // Calls the event manager's day hooks directly, outside the normal day flow; start and end
        // are separate buttons, so either can be triggered on its own.
        StoreStation.Instance.storeEventManager.OnDayStart();
    }

    public static void EventManagerEndDay()
    {
        StoreStation.Instance.storeEventManager.OnDayEnd();
    }

    public void OpenDebugEventPanel()
    {
        // Opening only sets the panel active; from then on Update refreshes its text every frame.
        debugEventPanel.SetActive(true);
    }

    public void OpenDebugPricePanel()
    {
        debugPricePanel.SetActive(true);
    }

    public static void StartWaterShortageEvent()
    {
        // The event is activated at once, unlike QueueRandomFutureEvent, which queues events for
        // later.
        StoreStation.Instance.storeEventManager.ActivateEvent(EventListNormal.CreateWaterTreatmentPlantBreakdown());
    }

    public static void StartWaterSurplusEvent()
    {
        StoreStation.Instance.storeEventManager.ActivateEvent(EventListNormal.CreateMinerReturnFromIceAsteroid());
    }

    public static void SkipNightNormal()
    {
        // Advances only the day counter and the rent countdown. No machine cycles or event hooks
        // run, unlike SkipNightMachine and EventManagerEndDay.
        StoreStation.Instance.dayCounter++;
        PlayerStore.Instance.dayUntilRent--;
    }

    public static void DismissNextClient()
    {
        // Returns early on an empty stack so RemoveAt(0) is never called on an empty list.
        if (PlayerStore.Instance.storeClientManager.clientStack.Count == 0)
        {
            return;
        }
        // Index 0 is removed, the client next in line; LogQueuedClient then prints the remaining
        // queue.
        PlayerStore.Instance.storeClientManager.clientStack.RemoveAt(0);
        PlayerStore.Instance.LogQueuedClient();
    }

    public static void SpawnFarmingKit()
    {
        // Seeds and modules come in pairs where the identifier is repeated, e.g. two of each seed
        // kind.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("aquascan"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrient_tablet"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrient_tablet"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("kotton_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("kotton_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrifruit_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrifruit_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("hydroreed_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("hydroreed_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("farm_module_nutrifruit"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("farm_module_dream_cap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("farm_module_kotton_loom"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("farm_module_nightmare_cap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("plant_analyser"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("hydroreed_filter"));

        // The hydroponic is placed in the main inventory first, then given a 250 external energy
        // credit.
        var farm = PreBuiltItemHelper.CreateHydroponic();
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, farm);
        GraphUtils.TryAcceptAll(farm, PreBuiltItemHelper.EnergyCreditExt(250));
        // The three bottled waters are separate loose items in the main inventory, not placed into
        // the farm.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, WaterPremadeHelper.AccurateGhostWater("large_bottled_water"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, WaterPremadeHelper.AccurateBaseWater("large_bottled_water"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, WaterPremadeHelper.AccurateHighQualityWater("large_bottled_water"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateNutrientSolution());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.FullNutrientTabletBox());

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("module_bay_expansion_kit"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("module_bay_expansion_kit"));
    }

    public static void SpawnBrokenMachineKit()
    {
        // Three broken machines, three repair tools, then parts and a module extractor, all loose
        // in the main inventory.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateBrokenFurnace());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateBrokenAlarm());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateBrokenBrokenMoistureFarm());

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("screwdriver"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("welder"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wire_cutter"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_electronic"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("system_module_corrupt"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("module_extractor"));
    }

    public static void SpawnRuinedMachines()
    {
        // Three identifiers, each spawned three times by the inner loop, give nine ruined
        // machines, matching the button label.
        string[] sizes = { "ruined_machine_small", "ruined_machine_medium", "ruined_machine_large" };

        foreach (string sizeId in sizes)
        {
            for (int i = 0; i < 3; i++)
            {
                GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item(sizeId));
            }
        }

        GameItem toolbox = DirectoryMaster.Item("toolbox");
        // Enables TOOLBOX_UNLOCKED_SLOTS_INT and sets it to 4 before the four tools below are
        // inserted, so the tag is already in place when the toolbox receives them.
        toolbox.ModifyTag("TOOLBOX_UNLOCKED_SLOTS_INT", s => s.Enable().SetInt(4));
        // The toolbox is placed in the main inventory before it is filled.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, toolbox);
        GraphUtils.TryAcceptAll(toolbox, DirectoryMaster.Item("screwdriver"));
        GraphUtils.TryAcceptAll(toolbox, DirectoryMaster.Item("welder"));
        GraphUtils.TryAcceptAll(toolbox, DirectoryMaster.Item("module_extractor_advanced"));
        GraphUtils.TryAcceptAll(toolbox, DirectoryMaster.Item("wire_cutter"));

        // Two energy credits of 100 each go loose into the main inventory.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.EnergyCredit(100));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.EnergyCredit(100));
    }

    public static void SpawnGunKit()
    {
        // Only this first printer is loaded and cycled; the second one is added empty.
        GameItem gunMachine = PreBuiltItemHelper.CreatePrinter();
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, gunMachine);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreatePrinter());

        // Loaded with an external energy credit, the pistol chip and two plastics.
        GraphUtils.TryAcceptAll(gunMachine, DirectoryMaster.Item("energy_credit_ext"));
        GraphUtils.TryAcceptAll(gunMachine, DirectoryMaster.Item("printer_chip_pistol"));
        GraphUtils.TryAcceptAll(gunMachine, DirectoryMaster.Item("printer_plastic"));
        GraphUtils.TryAcceptAll(gunMachine, DirectoryMaster.Item("printer_plastic"));
        // One cycle-end hook is invoked directly, so the loaded printer runs a cycle without
        // waiting for night.
        gunMachine.onCycleEndSlotItemFunc?.Invoke(gunMachine, gunMachine.parentInventory, gunMachine.GetIncompleteSlotInInventory());

        // 28 identifiers spawned one by one into the main inventory, including four metal ingots
        // as repeated entries.
        string[] machineArtCards =
        {
            "printer_chip_pistol_double",
            "printer_chip_rds",
            "printer_chip_laser_sight",
            "printer_chip_silencer",
            "printer_chip_22_mag",
            "printer_chip_22_mag_high",
            "printer_chip_22_mag_ext",
            "printer_chip_10_mag",
            "printer_chip_10_mag_high",
            "printer_chip_10_mag_ext",
            "printer_chip_box_cutter",
            "printer_chip_kitchen_knife",
            "printer_chip_hatchet",
            "printer_chip_kitchen_cleaver",
            "printer_chip_combat_knife",
            "printer_chip_combat_machete",
            "printer_chip_handmade_pistol_frame",
            "printer_chip_heavy_handmade_pistol_frame",
            "printer_chip_gun_part",
            "printer_module_metal",
            "printer_module_melee_batch",
            "printer_module_cnc",
            "handmade_pistol_frame",
            "heavy_handmade_pistol_frame",
            "metal_ingot",
            "metal_ingot",
            "metal_ingot",
            "metal_ingot",
        };

        // Each identifier is spawned fresh through DirectoryMaster.Item, so repeated identifiers
        // give separate items.
        foreach (string artId in machineArtCards)
        {
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item(artId));
        }

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("screwdriver"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wire_cutter"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("gun_part"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("gun_part"));

        // Gun bodies, attachments, magazines and ammo follow, several of them offered twice or
        // three times.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("smg"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("smg"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("laser"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("compensator"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("rds"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("bipod"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("silencer2"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("silencer2"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("gl"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("stock"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("short_stock"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("stock"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("short_stock"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("mag_10mm_smg_high"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("mag_10mm_smg"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("mag_10mm_smg"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("grip"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("printer_plastic"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("printer_plastic"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("printed_gun"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("printed_gun"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("mag_22_high"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("mag_22"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("match_barrel"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("trigger_group"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("ammo_display"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("flashlight"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("heavy_pistol_ammo"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("heavy_pistol_ammo"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("heavy_pistol_ammo"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("heavy_pistol_ammo_p"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("heavy_pistol_ammo_p"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("heavy_pistol_ammo_p"));
    }

    public static void SetRepToMax()
    {
        // Adds 400 to each reputation and calls the static UpdateReputation after each one, so it
        // runs once per reputation entry.
        foreach (var rep in PlayerStore.Instance.storeReputations)
        {
            rep.ModReputation(400);
            StoreReputation.UpdateReputation();
        }
    }

    public static void SetRepToMin()
    {
        // Same loop as SetRepToMax with a delta of -400.
        foreach (var rep in PlayerStore.Instance.storeReputations)
        {
            rep.ModReputation(-400);
            StoreReputation.UpdateReputation();
        }
    }

    public static void SpawnInjectors()
    {
        // Four injectors, one from each PreBuiltItemHelper factory.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateRealGenuineInjector());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateRealUnusableInjector());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateRealExpiredInjector());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateRealCounterfeitInjector());
    }

    public static void SpawnPlasma()
    {
        // Four random plasma items, each built with the argument 300.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreatePlasmaRandom(300));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreatePlasmaRandom(300));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreatePlasmaRandom(300));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreatePlasmaRandom(300));
    }

    public static void QueueRandomFutureEvent()
    {
        // Queues the same four events on every call, each with its own second argument (1, 5, 3
        // and 6); three of the factories also receive 2.
        StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateMiningExpeditionReturn(), 1);
        StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateNutrifruitHarvest(2), 5);
        StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateStoreRoomExcavatedDuration(2), 3);
        StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateWaterTreatmentPlantBreakdownDuration(2), 6);
    }

    /// <summary>
    /// Builds four powered, watered hydroponics, one per crop, each given four modules and advanced
    /// through cycles. It then adds loose seeds, produce, tools, water and a guide, and unlocks two
    /// water-tap upgrades.
    /// </summary>
    public static void SpawnHydroponicKit()
    {
        for (int i = 0; i < 4; i++)
        {
            // A fresh machine each iteration. Energy credit and water go in before the machine is
            // placed in the main inventory.
            GameItem hydroponic = PreBuiltItemHelper.CreateHydroponic();
            GraphUtils.TryAcceptAll(hydroponic, PreBuiltItemHelper.EnergyCreditExt(250));
            GraphUtils.TryAcceptAll(hydroponic, WaterPremadeHelper.AccurateBaseWater("bottled_water"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, hydroponic);

            // The iteration index picks the crop: 0 nutrifruit, 1 dream cap, 2 kotton, 3
            // hydroreed. The same mapping repeats after the cycles below.
            if (i == 0)
            {
                GraphUtils.TryAcceptAll(hydroponic, DirectoryMaster.Item("nutrifruit_seed"));
            }
            else if (i == 1)
            {
                GraphUtils.TryAcceptAll(hydroponic, DirectoryMaster.Item("dream_cap_seed"));
            }
            else if (i == 2)
            {
                GraphUtils.TryAcceptAll(hydroponic, DirectoryMaster.Item("kotton_seed"));
            }
            else if (i == 3)
            {
                GraphUtils.TryAcceptAll(hydroponic, DirectoryMaster.Item("hydroreed_seed"));
            }

            // Two quality and two efficiency modules per machine, each generated by ItemSpawner
            // from a random template identifier.
            GraphUtils.TryAcceptAll(hydroponic, ItemSpawner.Spawn("random_quality_module"));
            GraphUtils.TryAcceptAll(hydroponic, ItemSpawner.Spawn("random_efficiency_module"));
            GraphUtils.TryAcceptAll(hydroponic, ItemSpawner.Spawn("random_efficiency_module"));
            GraphUtils.TryAcceptAll(hydroponic, ItemSpawner.Spawn("random_quality_module"));

            // Invokes the cycle-end hook six times in a row with the first seed inside, advancing
            // the machine six cycles at once.
            for (int y = 0; y < 6; y++)
            {
                hydroponic.onCycleEndSlotItemFunc?.Invoke(hydroponic, hydroponic.parentInventory, hydroponic.GetIncompleteSlotInInventory());
            }

            // A second seed of the same crop is offered after those six cycles.
            if (i == 0)
            {
                GraphUtils.TryAcceptAll(hydroponic, DirectoryMaster.Item("nutrifruit_seed"));
            }
            else if (i == 1)
            {
                GraphUtils.TryAcceptAll(hydroponic, DirectoryMaster.Item("dream_cap_seed"));
            }
            else if (i == 2)
            {
                GraphUtils.TryAcceptAll(hydroponic, DirectoryMaster.Item("kotton_seed"));
            }
            else if (i == 3)
            {
                GraphUtils.TryAcceptAll(hydroponic, DirectoryMaster.Item("hydroreed_seed"));
            }

            // One more cycle runs after the second seed.
            hydroponic.onCycleEndSlotItemFunc?.Invoke(hydroponic, hydroponic.parentInventory, hydroponic.GetIncompleteSlotInInventory());
        }

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrifruit_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrifruit_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrifruit_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap_seed"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrifruit_seed_packet"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nightmare_cap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("plant_analyser"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrifruit"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrifruit"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateNutrifruitLarge());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateNutrifruitLarge());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateNutrifruitHuge());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("hatchet"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.FullNutrientTabletBox());

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, WaterPremadeHelper.AccurateBaseWater("large_bottled_water"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, WaterPremadeHelper.AccurateBaseWater("large_bottled_water"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, WaterPremadeHelper.AccurateBaseWater("small_bottled_water"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("hydroponic_guide"));

        // Both upgrades are unlocked unconditionally here, unlike SpawnMarketingAquacultureKit,
        // which checks their state first.
        NetworkUpgrade.GetUpgradeById("GUTTERFLOW_TAP").Unlock();
        NetworkUpgrade.GetUpgradeById("RUSTWATER_TAP").Unlock();
    }

    public static void SpawnPlantDnaKit()
    {
        // Every loose item in this kit goes to the main inventory element held in store.
        var store = EmporiumEntry.Instance.invElement;

        // The DNA manipulator is powered with a 250 external credit before being placed.
        var manipulator = PreBuiltItemHelper.CreateDnaManipulator();
        GraphUtils.TryAcceptAll(manipulator, PreBuiltItemHelper.EnergyCreditExt(250));
        GraphUtils.TryAcceptAll(store, manipulator);

        GraphUtils.TryAcceptAll(store, DirectoryMaster.Item("dna_manipulator_module_stabilizer"));
        GraphUtils.TryAcceptAll(store, DirectoryMaster.Item("dna_manipulator_module_positive_filter"));
        GraphUtils.TryAcceptAll(store, DirectoryMaster.Item("dna_manipulator_module_negative_filter"));
        GraphUtils.TryAcceptAll(store, DirectoryMaster.Item("dna_manipulator_module_precision"));
        GraphUtils.TryAcceptAll(store, ItemSpawner.Spawn("random_quality_module"));
        GraphUtils.TryAcceptAll(store, ItemSpawner.Spawn("random_performance_module"));
        // Three neural cores; six blank DNA disks follow in the later loop.
        for (int i = 0; i < 3; i++)
        {
            GraphUtils.TryAcceptAll(store, DirectoryMaster.Item("system_capped_neural_core"));
        }
        GraphUtils.TryAcceptAll(store, DirectoryMaster.Item("gene_scanner"));
        GraphUtils.TryAcceptAll(store, DirectoryMaster.Item("plant_analyser"));

        for (int i = 0; i < 6; i++)
        {
            GraphUtils.TryAcceptAll(store, DirectoryMaster.Item("plant_dna_disk"));
        }
        // Written disks: fast_grower at ranks 1, 1, 2 and 10, then one disk each at the default
        // rank 1 for the remaining traits.
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("fast_grower", 1));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("fast_grower", 1));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("fast_grower", 2));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("fast_grower", 10));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("bountiful"));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("delicious"));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("edible"));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("hardy"));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("drought_resistant"));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("slow_grower"));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("unappetizing"));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("perennial"));
        // The caffeine disk's trait id comes from PlantTraitList.ProductionId rather than a
        // literal string.
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk(PlantTraitList.ProductionId("caffeine")));
        GraphUtils.TryAcceptAll(store, CreateWrittenDnaDisk("potent"));

        // The production bay is optional. When DirectoryMaster returns null, the plants fall back
        // to the main inventory below.
        GameItem productionBay = DirectoryMaster.Item("hypertech_bay");
        if (productionBay != null)
        {
            GraphUtils.TryAcceptAll(store, productionBay);
        }

        // One item per registered plant definition. Definitions whose id yields no item are
        // skipped rather than passed on as null.
        foreach (PlantDefinition definition in PlantRegistry.All)
        {
            GameItem plant = DirectoryMaster.Item(definition.id);
            if (plant == null)
            {
                continue;
            }

            // Plants go into the bay when it exists, otherwise loose into the store; the same null
            // check on productionBay decides both placements.
            if (productionBay != null)
            {
                GraphUtils.TryAcceptAll(productionBay, plant);
            }
            else
            {
                GraphUtils.TryAcceptAll(store, plant);
            }
        }

        // Each tuple is (traitId, rank), applied in order through CreateModifiedSeed. For example,
        // this nutrifruit seed gets fast_grower 3, bountiful 2 and hardy 1.
        GraphUtils.TryAcceptAll(store, CreateModifiedSeed("nutrifruit_seed", ("fast_grower", 3),
                                                                               ("bountiful", 2),
                                                                               ("hardy", 1)));
        GraphUtils.TryAcceptAll(store, CreateModifiedSeed("kotton_seed", ("edible", 1),
                                                                          ("delicious", 2)));
        GraphUtils.TryAcceptAll(store, CreateModifiedSeed("fillerweed_seed", ("fast_grower", 1),
                                                                              ("thirsty", 1)));
        // Coffee bean with bountiful at rank 1, then heat is added twice for the same trait before
        // the bean is placed.
        GameItem caffeinatedBean = CreateModifiedSeed("coffee_bean", ("bountiful", 1));
        PlantGeneticsHelper.AddHeat(caffeinatedBean, PlantTraitRegistry.Get("bountiful"));
        PlantGeneticsHelper.AddHeat(caffeinatedBean, PlantTraitRegistry.Get("bountiful"));
        GraphUtils.TryAcceptAll(store, caffeinatedBean);

        // Same powered, watered hydroponic setup as the farm kits, plus a spare 250 external
        // credit loose in the store.
        GameItem farm = PreBuiltItemHelper.CreateHydroponic();
        GraphUtils.TryAcceptAll(farm, PreBuiltItemHelper.EnergyCreditExt(250));
        GraphUtils.TryAcceptAll(farm, WaterPremadeHelper.AccurateBaseWater("bottled_water"));
        GraphUtils.TryAcceptAll(store, farm);
        GraphUtils.TryAcceptAll(store, PreBuiltItemHelper.EnergyCreditExt(250));

        GraphUtils.TryAcceptAll(store, WaterPremadeHelper.AccurateBaseWater("large_bottled_water"));
        GraphUtils.TryAcceptAll(store, PreBuiltItemHelper.FullNutrientTabletBox());
        GraphUtils.TryAcceptAll(store, DirectoryMaster.Item("hatchet"));
    }

    /// <summary>
    /// Takes a blank plant_dna_disk and writes the trait looked up by id at the given rank, which
    /// defaults to 1.
    /// </summary>
    private static GameItem CreateWrittenDnaDisk(string traitId, int rank = 1)
    {
        GameItem disk = DirectoryMaster.Item("plant_dna_disk");
        PlantGeneticsHelper.WriteDisk(disk, PlantTraitRegistry.Get(traitId), rank: rank);
        return disk;
    }

    /// <summary>
    /// Sets each (traitId, rank) pair on a fresh seed in the order given. With no pairs, the seed
    /// is returned as spawned.
    /// </summary>
    private static GameItem CreateModifiedSeed(string seedId, params (string traitId, int rank)[] traits)
    {
        GameItem seed = DirectoryMaster.Item(seedId);
        foreach ((string traitId, int rank) in traits)
        {
            PlantGeneticsHelper.SetTraitRank(seed, traitId, rank);
        }
        return seed;
    }

    public static void SpawnChemKit()
    {
        // Four chemistry machines are placed empty; the evaporator is built with argument 0.
        // SpawnMarketingChemKit adds a cylinder to each.
        var cookbox = DirectoryMaster.Item("heating_plate");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, cookbox);
        var blender = DirectoryMaster.Item("blender");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, blender);
        var vacuum = PreBuiltItemHelper.CreateEvaporator(0);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, vacuum);
        var extractor = DirectoryMaster.Item("chem_finisher");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, extractor);

        // Raw plants, narcotics, pills, tools, measuring glassware and modules follow, all loose
        // in the main inventory.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("coffee_bean"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("coffee_bean"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("birth_control_pill"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("caffeine_pill"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("large_bottled_water"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("aquascan"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("kotton_fabric"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("chem_scanner"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateChemicalBottle("alcohol"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.EnergyCredit(100));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("1ml_dropper"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("5ml_dropper"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("25ml_cylinder"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("50ml_cylinder"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("100ml_cylinder"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("chem_module"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("chem_module"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("chem_module"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("chem_module"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("fanta_pill"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_chemical"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("restricted_chemical"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("module_extractor"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("evaporator_module_solvent_recovery"));
    }

    public static void SpawnRatKit()
    {
        // Two rats from ItemSpawner's template, then one male and one female built by
        // PreBuiltItemHelper.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("rat"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("rat"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateRat("MALE"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateRat("FEMALE"));
        // Cage, feeder, butcher and hoppers are placed as separate items, not assembled together.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("animal_cage"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("livestock_feed_dispenser"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("auto_butcher"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("intake_hopper"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("outlet_hopper"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("marking_pen"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("scrap_metal"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("scrap_metal"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("metal_ingot"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("metal_ingot"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("nutrifruit"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("nutrifruit"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("nutrifruit"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("nutrifruit"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("nutrifruit"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("wire_cutter"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("kitchen_cleaver"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("labeler_blue"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("serum_red"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("serum_green"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("gene_scanner"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("processed_cheese"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("small_morsel"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("morsel"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("small_raw_meat"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("vacuum_robot"));
    }

    public static void SpawnAquacultureKit()
    {
        // A running RAS with a feed dispenser, then spare tank, filter and energy credit beside
        // it.
        GameItem ras = SpawnRunningRAS(true);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ras);

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("ras_water_tank"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("water_filter"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.EnergyCredit(100));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("kitchen_cleaver"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("auto_butcher"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("intake_hopper"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("outlet_hopper"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("marking_pen"));

        // Index 4 of stageStartDays gives the start day used for both tilapia sexes; the other
        // species below use their own indices.
        int tilapiaStartDays = FishSpecies.Tilapia.stageStartDays[4];
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFish(FishSpecies.Tilapia, "MALE", tilapiaStartDays));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFish(FishSpecies.Tilapia, "FEMALE", tilapiaStartDays));
        // Plain tilapia, fry and roe come from their identifiers on FishSpecies rather than from
        // SpawnFish.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn(FishSpecies.Tilapia.fishIdentifier));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn(FishSpecies.Tilapia.fryIdentifier));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFertilizedRoe(FishSpecies.Tilapia));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn(FishSpecies.Tilapia.roeIdentifier));

        int gutterTilapiaStartDays = FishSpecies.GutterTilapia.stageStartDays[4];
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFish(FishSpecies.GutterTilapia, "MALE", gutterTilapiaStartDays));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFish(FishSpecies.GutterTilapia, "FEMALE", gutterTilapiaStartDays));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFertilizedRoe(FishSpecies.GutterTilapia));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn(FishSpecies.GutterTilapia.roeIdentifier));

        int graftTilapiaStartDays = FishSpecies.GraftTilapia.stageStartDays[4];
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFish(FishSpecies.GraftTilapia, "MALE", graftTilapiaStartDays));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFish(FishSpecies.GraftTilapia, "FEMALE", graftTilapiaStartDays));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFertilizedRoe(FishSpecies.GraftTilapia));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn(FishSpecies.GraftTilapia.roeIdentifier));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("tilapia_skin_graft"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("tiny_fish_fillet"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("fish_scrap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("small_fish_fillet"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("fish_fillet"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("large_fish_fillet"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("processed_cheese"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("processed_cheese"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("gutterflow_pellet"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("industrial_fish_feed"));

        // Six meat identifiers, each spawned once.
        foreach (string meat in new[] { "raw_meat", "small_raw_meat", "morsel", "small_morsel", "fat_meat", "meat_scrap" })
        {
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn(meat));
        }

        // Both eels are spawned with a start day of 0.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFish(FishSpecies.Eel, "MALE", 0));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFish(FishSpecies.Eel, "FEMALE", 0));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("small_eel_fillet"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("eel_fillet"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFish(FishSpecies.ElectricEel, "MALE", 0));
        // The female electric eel starts at stageStartDays[5], while the male starts at 0.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFish(FishSpecies.ElectricEel, "FEMALE", FishSpecies.ElectricEel.stageStartDays[5]));

        // One female sturgeon at stageStartDays[3], plus a second from SpawnGravidSturgeon.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, AquacultureItems.SpawnFish(FishSpecies.Sturgeon, "FEMALE", FishSpecies.Sturgeon.stageStartDays[3]));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, SpawnGravidSturgeon());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("caviar"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("sturgeon_roe"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("surgery_tool"));
    }

    /// <summary>
    /// Returns a powered RAS with a filled water tank and four filters, optionally with a feed
    /// dispenser and an enlarged tank. The caller decides where the machine is placed.
    /// </summary>
    public static GameItem SpawnRunningRAS(bool withDispenser, int extraColumns = 0, int extraRows = 0)
    {
        GameItem ras = ItemSpawner.Spawn("ras");
        // Order: energy credit, then the tank filled with pure water before insertion, then
        // filters, then the optional dispenser.
        GraphUtils.TryAcceptAll(ras, PreBuiltItemHelper.EnergyCredit(100));

        GameItem tank = ItemSpawner.Spawn("ras_water_tank");
        WaterHelper.FillWithPureWater(tank);
        GraphUtils.TryAcceptAll(ras, tank);

        // Four filters are offered one at a time.
        for (int i = 0; i < 4; i++)
        {
            GraphUtils.TryAcceptAll(ras, ItemSpawner.Spawn("water_filter"));
        }

        if (withDispenser)
        {
            GraphUtils.TryAcceptAll(ras, ItemSpawner.Spawn("livestock_feed_dispenser"));
        }

        // Upgrades are written only when at least one extra is requested, and each count is capped
        // at 4. For example, extraColumns 6 and extraRows 2 store 4 and 2.
        if (extraColumns > 0 || extraRows > 0)
        {
            // With only one axis requested, the other tag is still written, holding 0.
            ras.ModifyTag("RAS_WIDTH_UPGRADE_COUNT_TAG", state => state.SetInt(Mathf.Min(extraColumns, 4)));
            ras.ModifyTag("RAS_HEIGHT_UPGRADE_COUNT_TAG", state => state.SetInt(Mathf.Min(extraRows, 4)));
            // Tank size and power usage are recomputed after both tags are set, so they see the
            // new counts.
            MachineRAS.ApplyTankSize(ras);
            MachineRAS.UpdatePowerUsage(ras);
        }

        return ras;
    }

    /// <summary>
    /// Spawns a female sturgeon at stageStartDays[4] and fills her eggs to the target grams, adding
    /// the matching calories to her eaten and grown totals. Returns null if spawning fails.
    /// </summary>
    public static GameItem SpawnGravidSturgeon()
    {
        GameItem fish = AquacultureItems.SpawnFish(
            FishSpecies.Sturgeon,
            "FEMALE",
            FishSpecies.Sturgeon.stageStartDays[4]);

        if (fish == null)
        {
            return null;
        }

        // The target comes from AquacultureHelper for this fish. For example, if it were 100 g and
        // eggKcalPerGram 2, both kcal tags would rise by 200.
        int targetEggGrams = AquacultureHelper.GetEggTargetGrams(fish);
        // Enable() is called before each set, so the tag is active even on a freshly spawned fish.
        fish.ModifyTag("FISH_EGG_GRAMS_TAG", state => state.Enable().SetFloat(targetEggGrams));
        // Adds to the existing value rather than replacing it, keeping any calories the fish
        // already had.
        fish.ModifyTag("FISH_KCAL_EATEN_TAG",
            state => state.Enable().SetFloat(state.GetFloat() + targetEggGrams * FishSpecies.Sturgeon.eggKcalPerGram));
        fish.ModifyTag("FISH_KCAL_GROWN_TAG",
            state => state.Enable().SetFloat(state.GetFloat() + targetEggGrams * FishSpecies.Sturgeon.eggKcalPerGram));

        return fish;
    }

    public static void ToggleCinematicMode()
    {
        // Flips the flag on each call; the marketing button labels this "Toggle Tooltip".
        PlayerStore.Instance.cinematicMode = !PlayerStore.Instance.cinematicMode;
    }

    public static void ToggleIdleAnimation()
    {
        // Reads the global flag and writes its inverse through IdleAnimator's setter.
        IdleAnimator.SetGloballyEnabled(!IdleAnimator.GloballyEnabled);
    }

    public static void SetRandomDayAndCredit()
    {
        // Unity's integer Random.Range excludes the maximum, so cash ends in 50..9999 and the day
        // in 7..99.
        PlayerStore.Instance.playerCash = UnityEngine.Random.Range(50, 10000);
        StoreStation.Instance.dayCounter = UnityEngine.Random.Range(7, 100);
    }

    public static void SetupMarketplaceRequests()
    {
        // Unlocks the requests upgrade, then activates nine fixed requests. The "Add Marketplace
        // Requests" button activates the same nine without the unlock.
        NetworkUpgrade.GetUpgradeById("MARKETPLACE_REQUESTS").Unlock();
        StoreRequest.ActivateRequest(StoreRequestList.ULRareItemRequest());
        StoreRequest.ActivateRequest(StoreRequestList.CrowbarSawyer());
        StoreRequest.ActivateRequest(StoreRequestList.ButcherCleaver());
        StoreRequest.ActivateRequest(StoreRequestList.GeorgioToiletPaper());
        StoreRequest.ActivateRequest(StoreRequestList.LandlordSpecial2());
        StoreRequest.ActivateRequest(StoreRequestList.LandlordSpecial());
        StoreRequest.ActivateRequest(StoreRequestList.LLConstruction());
        StoreRequest.ActivateRequest(StoreRequestList.LunRetirementParty());
        StoreRequest.ActivateRequest(StoreRequestList.SawyerBeer());
    }

    /// <summary>
    /// Sprite keys cycled by the customer sprite swap; each key is resolved through
    /// SpriteDict.Instance.GetSprite when shown.
    /// </summary>
    private static List<string> spriteList = new List<string>
    {
        // Named
        "mentor",
        "joe",
        "sawyer",
        "officer_lun",
        "grandpa_cheng",
        // Spriteful
        "serpico",
        "eleanor1",
        "george",
        "landlord",
        // Wanted
        "wanted1",
        "wanted2",
        "wanted3",
        "wanted4",
        "wanted5",
        "wanted6",
        "wanted7",
        "wanted8",
        "wanted9",
        // Scav
        "maleScav1",
        "maleScav2",
        "maleScav3",
        "maleScav4",
        "femaleScav1",
        "femaleScav2",
        "femaleScav3",
    };
    /// <summary>
    /// Sprite keys cycled by the augmented sprite swap, resolved the same way.
    /// </summary>
    private static List<string> augSpriteList = new()
    {
        // Augmented LL
        "augLLMale1",
        "augLLMale2",
        "augLLMale3",
        "augLLFemale1",
        "augLLFemale2",
        "augLLFemale3",
        // Augmented BM
        "augBMMale1",
        "augBMMale2",
        "augBMMale3",
        "augBMFemale1",
        "augBMFemale2",
        "augBMFemale3",
        // Augmented UL
        "augULMale1",
        "augULMale2",
        "augULMale3",
        "augULFemale1",
        "augULFemale2",
        "augULFemale3",
    };
    /// <summary>
    /// Swap state is static and survives toggling off, so the indices resume where they stopped.
    /// </summary>
    private static bool isQuickCustomerSpriteSwapping = false;
    /// <summary>
    /// Index of the next customer key to show, kept within spriteList by the wrap check.
    /// </summary>
    private static int currentSpriteIndex = 0;
    /// <summary>
    /// Seconds accumulated toward the next customer sprite change.
    /// </summary>
    private static float spriteSwapTimer = 0f;
    /// <summary>
    /// Seconds between sprite changes, shared by both lists.
    /// </summary>
    private const float SPRITE_SWAP_INTERVAL = 0.8f;
    private static bool isQuickAugSpriteSwapping = false;
    /// <summary>
    /// Index of the next augmented key, wrapped against augSpriteList.
    /// </summary>
    private static int currentAugSpriteIndex = 0;
    /// <summary>
    /// Separate accumulator for the augmented list, so the two lists keep independent timing.
    /// </summary>
    private static float augSpriteSwapTimer = 0f;
    /// <summary>
    /// The MonoBehaviour running the coroutine. It is non-null while a loop is alive, which stops a
    /// second loop from starting.
    /// </summary>
    private static MonoBehaviour spriteSwapHost;

    /// <summary>
    /// Turning the flag off lets the running loop end at its next check; turning it on starts a
    /// loop if none is running.
    /// </summary>
    public static void ToggleCustomerSpriteSwap()
    {
        isQuickCustomerSpriteSwapping = !isQuickCustomerSpriteSwapping;
        StartSpriteSwapIfNeeded();
    }

    public static void ToggleAugSpriteSwap()
    {
        // Same pattern as the customer toggle, for the augmented list.
        isQuickAugSpriteSwapping = !isQuickAugSpriteSwapping;
        StartSpriteSwapIfNeeded();
    }

    /// <summary>
    /// Starts the coroutine only when at least one swap is on, no loop is alive and
    /// StoreUIManager.Instance exists. Otherwise it returns without starting anything.
    /// </summary>
    private static void StartSpriteSwapIfNeeded()
    {
        if (!isQuickCustomerSpriteSwapping && !isQuickAugSpriteSwapping) return;
        // If StoreUIManager.Instance is missing, the flag stays on but nothing cycles until a
        // later toggle finds the manager.
        if (spriteSwapHost != null || StoreUIManager.Instance == null) return;

        // StoreUIManager hosts the coroutine because these static methods have no MonoBehaviour of
        // their own.
        spriteSwapHost = StoreUIManager.Instance;
        spriteSwapHost.StartCoroutine(SpriteSwapLoop());
    }

    /// <summary>
    /// Runs once per frame while either flag is on. When both are off it exits and clears
    /// spriteSwapHost, so a later toggle can start a new loop.
    /// </summary>
    private static IEnumerator SpriteSwapLoop()
    {
        while (isQuickCustomerSpriteSwapping || isQuickAugSpriteSwapping)
        {
            // Yields first, so the earliest swap comes at least one frame after the toggle.
            yield return null;

            // Frames without a current client are skipped, and neither timer advances during them.
            if (PlayerStore.Instance == null || PlayerStore.Instance.currentClientInstance == null)
            {
                continue;
            }

            if (isQuickCustomerSpriteSwapping && spriteList.Count > 0)
            {
                // Time.deltaTime is added every frame this list is active.
                spriteSwapTimer += Time.deltaTime;
                if (spriteSwapTimer >= SPRITE_SWAP_INTERVAL)
                {
                    // Subtracting the interval instead of resetting to 0 keeps the leftover time.
                    // At 60 fps the timer passes 0.8 after about 48 frames, and any surplus counts
                    // toward the next change.
                    spriteSwapTimer -= SPRITE_SWAP_INTERVAL;
                    // Writes straight to the client image on StoreUIManager, replacing whatever
                    // sprite the client had.
                    StoreUIManager.Instance.clientGameObject.image.sprite = SpriteDict.Instance.GetSprite(spriteList[currentSpriteIndex]);
                    currentSpriteIndex++;
                    // Wraps to the first key after the last.
                    if (currentSpriteIndex >= spriteList.Count) currentSpriteIndex = 0;
                }
            }

            // When both swaps are on, both write to the same image; in a frame where both fire,
            // the augmented sprite is the one left showing.
            if (isQuickAugSpriteSwapping && augSpriteList.Count > 0)
            {
                augSpriteSwapTimer += Time.deltaTime;
                if (augSpriteSwapTimer >= SPRITE_SWAP_INTERVAL)
                {
                    augSpriteSwapTimer -= SPRITE_SWAP_INTERVAL;
                    StoreUIManager.Instance.clientGameObject.image.sprite = SpriteDict.Instance.GetSprite(augSpriteList[currentAugSpriteIndex]);
                    currentAugSpriteIndex++;
                    if (currentAugSpriteIndex >= augSpriteList.Count) currentAugSpriteIndex = 0;
                }
            }
        }

        // Cleared only after the while condition fails, so StartSpriteSwapIfNeeded cannot start a
        // duplicate while this loop is still alive.
        spriteSwapHost = null;
    }

    /// <summary>
    /// Same machine set as SpawnChemKit, but each machine then receives a 100ml cylinder after
    /// being placed, and more liquids and prepared bottles follow.
    /// </summary>
    public static void SpawnMarketingChemKit()
    {
        var cookbox = DirectoryMaster.Item("heating_plate");
        var blender = DirectoryMaster.Item("blender");
        var vacuum = PreBuiltItemHelper.CreateEvaporator(0);
        var extractor = DirectoryMaster.Item("chem_finisher");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, cookbox);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, blender);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, vacuum);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, extractor);

        // Cylinders are inserted after each machine is already in the main inventory.
        GraphUtils.TryAcceptAll(cookbox, DirectoryMaster.Item("100ml_cylinder"));
        GraphUtils.TryAcceptAll(blender, DirectoryMaster.Item("100ml_cylinder"));
        GraphUtils.TryAcceptAll(vacuum, DirectoryMaster.Item("100ml_cylinder"));
        GraphUtils.TryAcceptAll(extractor, DirectoryMaster.Item("100ml_cylinder"));

        // Plants / Seeds
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_cap"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("coffee_bean"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("coffee_bean"));

        // Narcotics
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));

        // Medics
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("birth_control_pill"));

        // Performance enhancement
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("caffeine_pill"));

        // Misc
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("large_bottled_water"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("aquascan"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("kotton_fabric"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("chem_scanner"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateChemicalBottle("alcohol"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.EnergyCredit(100));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("1ml_dropper"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("5ml_dropper"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("25ml_cylinder"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("50ml_cylinder"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("100ml_cylinder"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("100ml_cylinder"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("chem_module"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("chem_module"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("chem_module"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("chem_module"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("fanta_pill"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("fanta_pill"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("fanta_pill"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_chemical"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("restricted_chemical"));

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("module_extractor"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("evaporator_module_solvent_recovery"));

        // Three mini bottles are placed empty, then each gets 250000 of one liquid through
        // WaterHelper.AddLiquid.
        GameItem strongwater2 = DirectoryMaster.Item("mini_bottle");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, strongwater2);
        GameItem contam = DirectoryMaster.Item("mini_bottle");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, contam);
        GameItem mushwater = DirectoryMaster.Item("mini_bottle");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, mushwater);

        WaterHelper.AddLiquid(strongwater2, "acid", 250000);
        WaterHelper.AddLiquid(contam, "physical_contaminant", 250000);
        WaterHelper.AddLiquid(mushwater, "dream_cap_mush", 250000);

        // Prepared chemical bottles go in through the inventory's EmporiumTryAdd rather than
        // GraphUtils.TryAcceptAll.
        EmporiumEntry.Instance.invElement.EmporiumTryAdd(PreBuildChemHelper.CreateLipobondAgentBottle());
        EmporiumEntry.Instance.invElement.EmporiumTryAdd(PreBuildChemHelper.CreateAcidBottle());
        EmporiumEntry.Instance.invElement.EmporiumTryAdd(PreBuildChemHelper.CreateBaseBottle());
        EmporiumEntry.Instance.invElement.EmporiumTryAdd(PreBuildChemHelper.CreateFantaPrecusorBottle());
        EmporiumEntry.Instance.invElement.EmporiumTryAdd(PreBuildChemHelper.CreateReducingAgentBottle());

        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("chemistry_guide"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nuclear_waste"));
    }

    public static void SpawnLotteryKit()
    {
        // Two stacks and three single scratchers.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("scratcher_stack"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("scratcher_stack"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("scratcher"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("scratcher"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("scratcher"));
    }

    public static void SpawnCigaretteInspectionKit()
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cigarette_color"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cigarette_guide"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("magnifier"));
    }

    /// <summary>
    /// Builds a showcase aquaculture setup: unlocks water-tap upgrades and fills three RAS machines
    /// (tilapia, eels, sturgeon) with fish at chosen stages. It then stocks their dispensers,
    /// places fillets in the showcase and adds spare roe, fish and tools.
    /// </summary>
    public static void SpawnMarketingAquacultureKit()
    {
        // Local helper: every loose item in this kit goes through EmporiumTryAdd on the main
        // inventory.
        void Add(GameItem item)
        {
            EmporiumEntry.Instance.invElement.EmporiumTryAdd(item);
        }

        // Spawns count fresh copies of one identifier; a count of 0 or less adds nothing.
        void AddCopies(string identifier, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Add(ItemSpawner.Spawn(identifier));
            }
        }

        NetworkUpgrade gutter = NetworkUpgrade.GetUpgradeById("GUTTERFLOW_TAP");
        NetworkUpgrade rust = NetworkUpgrade.GetUpgradeById("RUSTWATER_TAP");
        // Records whether the gutterflow tap was unlocked by this call.
        bool unlockedAny = false;
        if (gutter != null && !gutter.IsUnlocked())
        {
            gutter.Unlock();
            unlockedAny = true;
        }
        // Rustwater is unlocked when it is still locked, or whenever gutterflow was just unlocked,
        // even if rustwater already was. A null upgrade is skipped.
        if (rust != null)
        {
            if (unlockedAny || !rust.IsUnlocked())
            {
                rust.Unlock();
            }
        }

        // Default-size RAS without a dispenser.
        GameItem bigRas = SpawnRunningRAS(withDispenser: false);
        // Mixed tilapia stages, feed, fry and fertilized roe are stocked into the tank grid in
        // array order, before the machine is placed.
        StockGrid(MachineRAS.GetTankGrid(bigRas), new[]
        {
            SpawnFishAtStage(FishSpecies.Tilapia, "MALE", FishStage.Adult),
            SpawnFishAtStage(FishSpecies.Tilapia, "FEMALE", FishStage.Elder),
            ItemSpawner.Spawn("industrial_fish_feed"),
            SpawnFishAtStage(FishSpecies.Tilapia, "FEMALE", FishStage.Adolescent),
            ItemSpawner.Spawn(FishSpecies.Tilapia.fryIdentifier),
            SpawnFishAtStage(FishSpecies.Tilapia, "MALE", FishStage.Juvenile),
            SpawnFishAtStage(FishSpecies.Tilapia, "FEMALE", FishStage.Juvenile),
            SpawnFishAtStage(FishSpecies.Tilapia, "MALE", FishStage.Juvenile),
            AquacultureItems.SpawnFertilizedRoe(FishSpecies.Tilapia)
        });
        // The RAS is added to the inventory only after its tank is stocked.
        Add(bigRas);

        // Tank enlarged by 2 columns and 4 rows, within the cap of 4 applied by SpawnRunningRAS.
        GameItem eelTankRas = SpawnRunningRAS(withDispenser: true, extraColumns: 2, extraRows: 4);
        GameGridInventory eelTank = MachineRAS.GetTankGrid(eelTankRas);
        // Sex alternates on each fish. With two species per stage and eight fish in all, every Eel
        // is spawned male and every ElectricEel female.
        bool isMale = true;
        foreach (FishStage stage in new[] { FishStage.Adult, FishStage.Elder, FishStage.Adolescent, FishStage.Juvenile })
        {
            foreach (FishSpecies species in new[] { FishSpecies.Eel, FishSpecies.ElectricEel })
            {
                StockGrid(eelTank, SpawnFishAtStage(species, isMale ? "MALE" : "FEMALE", stage));
                isMale = !isMale;
            }
        }
        // Two fish scraps go into the tank after the eels.
        StockGrid(eelTank, ItemSpawner.Spawn("fish_scrap"), ItemSpawner.Spawn("fish_scrap"));
        // The dispenser is stocked after the tank grid is filled and before the RAS goes into the
        // inventory.
        StockDispenser(eelTankRas);
        Add(eelTankRas);

        // Sturgeon tank: one column and four rows extra, then four females, one per stage from
        // juvenile to elder.
        GameItem sturgeonTankRas = SpawnRunningRAS(withDispenser: true, extraColumns: 1, extraRows: 4);
        GameGridInventory sturgeonTank = MachineRAS.GetTankGrid(sturgeonTankRas);
        foreach (FishStage stage in new[] { FishStage.Juvenile, FishStage.Adolescent, FishStage.Adult, FishStage.Elder })
        {
            StockGrid(sturgeonTank, SpawnFishAtStage(FishSpecies.Sturgeon, "FEMALE", stage));
        }
        StockGrid(sturgeonTank, ItemSpawner.Spawn("fish_scrap"), ItemSpawner.Spawn("fish_scrap"));
        StockDispenser(sturgeonTankRas);
        Add(sturgeonTankRas);

        // Two spare tanks and two plain tilapia roe, each spawned by identifier.
        foreach (string id in new[] { "ras_water_tank", "ras_water_tank", FishSpecies.Tilapia.roeIdentifier, FishSpecies.Tilapia.roeIdentifier })
        {
            Add(ItemSpawner.Spawn(id));
        }
        Add(AquacultureItems.SpawnFertilizedRoe(FishSpecies.Tilapia));
        Add(AquacultureItems.SpawnFertilizedRoe(FishSpecies.GutterTilapia));
        Add(ItemSpawner.Spawn(FishSpecies.GraftTilapia.roeIdentifier));
        Add(AquacultureItems.SpawnFertilizedRoe(FishSpecies.GraftTilapia));
        Add(ItemSpawner.Spawn("sturgeon_roe"));
        Add(ItemSpawner.Spawn("sturgeon_roe"));
        Add(ItemSpawner.Spawn("kitchen_knife"));
        Add(ItemSpawner.Spawn("surgery_tool"));

        // A gravid sturgeon is added loose as well.
        Add(SpawnGravidSturgeon());
        AddCopies("industrial_fish_feed", 2);
        Add(ItemSpawner.Spawn("gutterflow_pellet"));

        // Fillets first try the showcase grid; any that do not fit fall back to the main
        // inventory.
        GameGridInventory showcase = EmporiumEntry.Instance.showcaseElement;
        foreach (string fillet in new[]
        {
            "large_fish_fillet", "fish_fillet", "small_fish_fillet", "small_fish_fillet", "tiny_fish_fillet", "tiny_fish_fillet"
        })
        {
            GameItem showcaseItem = ItemSpawner.Spawn(fillet);
            // PlaceLowest returns false on null or no fit, which sends the fillet to Add instead.
            if (!PlaceLowest(showcase, showcaseItem))
            {
                Add(showcaseItem);
            }
        }
        // Loose fillets, scraps, adult tilapia and eel fillets follow in the main inventory.
        AddCopies("tiny_fish_fillet", 2);
        AddCopies("small_fish_fillet", 2);
        AddCopies("fish_fillet", 2);
        Add(ItemSpawner.Spawn("large_fish_fillet"));
        AddCopies("fish_scrap", 3);
        Add(SpawnFishAtStage(FishSpecies.Tilapia, "MALE", FishStage.Adult));
        Add(SpawnFishAtStage(FishSpecies.Tilapia, "FEMALE", FishStage.Adult));
        Add(SpawnFishAtStage(FishSpecies.Tilapia, "FEMALE", FishStage.Adult));
        AddCopies("small_eel_fillet", 2);
        AddCopies("eel_fillet", 2);
    }

    /// <summary>
    /// The stage's underlying enum value indexes stageStartDays, so the species' array needs an
    /// entry at that index.
    /// </summary>
    private static GameItem SpawnFishAtStage(FishSpecies species, string sex, FishStage stage)
    {
        return AquacultureItems.SpawnFish(species, sex, species.stageStartDays[(int)stage]);
    }

    /// <summary>
    /// Places the item at the first position that takes it, scanning rows from the highest index
    /// down and columns left to right within each row. Returns false on null input or when no
    /// position accepts the item.
    /// </summary>
    private static bool PlaceLowest(GameGridInventory grid, GameItem item)
    {
        if (grid == null || item == null)
        {
            return false;
        }

        // For example, a grid 3 wide and 2 tall is tried at (0,1), (1,1), (2,1), then (0,0),
        // (1,0), (2,0).
        for (int y = grid.inventoryShape.height - 1; y >= 0; y--)
        {
            for (int x = 0; x < grid.inventoryShape.width; x++)
            {
                // A fresh shape is built from the item's modifiedShape at each candidate position.
                GridShape shape = new GridShapeBuilder(item.modifiedShape).SetPosition(x, y).Build();
                SlotMarker marker = grid.TryInventorySlot(item, shape);
                // A null marker counts as 0 accepted.
                int accepted = marker?.numTransfer ?? 0;
                // The marker must report a transfer and then actually accept once; only then does
                // the scan stop and return true.
                if (accepted > 0 && marker!.TryAcceptOnce(-1) > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Each item is passed to TryAcceptAllOrDestroy with a fixed label, one by one in the order
    /// given.
    /// </summary>
    private static void StockGrid(GameGridInventory grid, params GameItem[] items)
    {
        foreach (GameItem item in items)
        {
            GraphUtils.TryAcceptAllOrDestroy(grid, item, "marketing aquaculture kit");
        }
    }

    private static void StockDispenser(GameItem ras)
    {
        // The dispenser is whatever item sits in the RAS's dispenser slot. With no slot or an
        // empty slot this returns without stocking.
        GameItem dispenser = MachineRAS.GetDispenserSlot(ras)?.childItem;
        if (dispenser == null) return;

        // Food goes into the dispenser's own storage grid, not the tank.
        GameGridInventory storage = MachineFeedDispenser.GetStorageGrid(dispenser);
        StockGrid(storage,
            ItemSpawner.Spawn("fish_scrap"),
            ItemSpawner.Spawn("tiny_fish_fillet"),
            ItemSpawner.Spawn("tiny_fish_fillet")
        );
    }

    public static void SpawnMarketingFood()
    {
        // Themed sets from here on are fixed identifier lists offered one by one to the main
        // inventory.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("energy_drink"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("energy_drink"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("soda_red"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("soda_red"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("processed_meat"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("processed_meat"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("processed_meat"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrifruit"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nutrifruit"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("li_eat_snackbar"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cat_bar"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("galaxy_blend"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("red_beer"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("empty_beer_bottle"));
    }

    public static void SpawnMarketingMedical()
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("salve"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("bandage_item"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("bandage_item"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("hemostatic_bandage_item"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("med_bottle_red"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("med_bottle_violet"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("med_bottle_blue"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("med_bottle_small_pink"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("med_bottle_small_pink"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("med_bottle_orange"));
    }

    public static void SpawnMarketingHousehold()
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("toilet_paper"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("toilet_paper"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("pack_condom"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("paper_towel"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("box_tampon"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("newspaper"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("kitchen_knife"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("shampoo"));
    }

    public static void SpawnMarketingMaterials()
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("junk"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("junk"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("junk"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("scrap_metal"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("scrap_metal"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("scrap_metal"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_electronic"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_electronic"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("pipe_weapon"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_ore"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_ore"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("turbo_booster"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nuts_metal"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nuts_metal"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("printer_plastic"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("printer_plastic"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("printer_plastic"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("crowbar"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wire"));
    }

    public static void SpawnMarketingShady()
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("smuggler_bay"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("sec_keycard"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cmd_keycard"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("dream_dust"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("fanta_pill"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("fanta_pill"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("combat_machete"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("c4"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nuclear_waste"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("revolver"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("exchange_directive"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("module_extractor_advanced"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("kitchen_cleaver"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("raw_meat"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("fat_meat"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("blood_bag"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("blood_bag"));
    }

    public static void SpawnBusinessCards()
    {
        // Six business cards, one per identifier.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("joe_card"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("card_brewer"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("card_rev"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("card_mining"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("card_pharma"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("card_chem"));
    }

    public static void SpawnMusicCassettes()
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette1"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette2"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette3"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette4"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette5"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette6"));
    }

    public static void SpawnMusicCassettes2()
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette8"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette9"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette10"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette11"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette12"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette13"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("cassette14"));
    }

    public static void SpawnHypertechItems()
    {
        // Four identifiers spawned through ItemSpawner.
        foreach (string identifier in new[]
        {
            "hypertech_electronic",
            "energy_credit_hyp",
            "hypertech_bay",
            "turbo_booster_hypertech"
        })
        {
            // Items go in through EmporiumTryAdd, as in the marketing aquaculture kit.
            EmporiumEntry.Instance.invElement.EmporiumTryAdd(ItemSpawner.Spawn(identifier));
        }
    }

    public static void QueueScamCigaretteSeller()
    {
        // Each queue command builds a client from a list factory and passes it to AddNextClient.
        PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListStory.CreateStoryCigaretteVendorTrailer());
    }

    public static void QueueCustomGunBuyer()
    {
        PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListGun.CreateStoryGunBuyer());
    }

    public static void QueueInsuranceIntro()
    {
        PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListStory.CreateInsuranceIntroduction());
    }

    public static void QueueWanted4Intro()
    {
        PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListWanted.CreateWanted4());
    }

    public static void QueueLandlord()
    {
        // Sets the day counter to 7 and the rent countdown to 0 before queueing the landlord
        // client.
        StoreStation.Instance.dayCounter = 7;
        PlayerStore.Instance.dayUntilRent = 0;
        PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateLandlordClient());
    }

    public static void QueueTrailerSeller()
    {
        PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateTrailerScavGeneral());
    }

    public static void QueueTrailerBuyer()
    {
        PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateTrailerSpacerFoodClient());
    }

    public static void QueueTrailerInspection()
    {
        PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateTrailerInspectionClient());
    }

    public static void QueueRandomAppraisal()
    {
        PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListAppraisal.CreateAppraisalRandom());
    }

    /// <summary>
    /// Creates every generated button. Each call instantiates the prefab under one group Transform,
    /// so the order of calls here is the order of buttons within each group.
    /// </summary>
    public static void AddProceduralDebugFunction()
    {
        // Inline lambdas hold one-off actions; the later marketing entries pass static method
        // groups directly.
        AddNewDebugAction("Spawn Ribwich", () => {
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.CreateRibwichRandom());
        }, Instance.spawnGroup);

        AddNewDebugAction("Spawn Hand Kit", () => {
            for (int i = 0; i < 8; i++)
            {
                // Each of the eight hands is given random values by AppHandHelper.InitRandom
                // before being placed.
                var hand = DirectoryMaster.Item("hand");
                AppHandHelper.InitRandom(hand);
                GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, hand);
            }
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("hand_guide"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("magnifier"));
        }, Instance.spawnGroup);

        AddNewDebugAction("Spawn 9 Ruined Machines (3 per size)", () => {
            SpawnRuinedMachines();
        }, Instance.spawnGroup);

        // The label carries a TextMeshPro sprite tag, drawn as an inline icon by the button's text
        // component.
        AddNewDebugAction("Add 100<sprite name=\"c\" tint=1 >", () => {
            DebugPanel.Add100Credits();
        }, Instance.spawnGroup);

        AddNewDebugAction("Remove 100<sprite name=\"c\" tint=1 >", () => {
            DebugPanel.Remove100Credits();
        }, Instance.spawnGroup);

        AddNewDebugAction("Add 10000<sprite name=\"c\" tint=1 >", () => {
            DebugPanel.Add10000Credits();
        }, Instance.spawnGroup);

        AddNewDebugAction("Set Credit to 0", () => {
            DebugPanel.SetCreditToZero();
        }, Instance.spawnGroup);

        AddNewDebugAction("Unlock Vending Machines", () => {
            // Unlocks vending machine 0 and the fountain, then adds five electronics, three ingots
            // and two 250 external credits.
            VendingMachineHelper.UnlockVendingMachine(0);
            VendingFountainHelper.UnlockVendingFountain();

            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_electronic"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_electronic"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_electronic"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_electronic"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("common_electronic"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("metal_ingot"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("metal_ingot"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("metal_ingot"));

            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.EnergyCreditExt(250));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, PreBuiltItemHelper.EnergyCreditExt(250));
        }, Instance.spawnGroup);

        AddNewDebugAction("Spawn Backpacks & Containers", () => {
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("satchel"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("backpack_small"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("backpack_medium"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("backpack_large"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("smuggler_bay_mod"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("machine_bay_ext"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("storage_bay"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("smuggler_bay"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("machine_bay"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("powerblock"));
        }, Instance.spawnGroup);

        AddNewDebugAction("Open Commissary UI", () => {
            // Opens through CommissaryUIManager.Instance; the debug panel itself stays open.
            CommissaryUIManager.Instance.OpenUI();
        }, Instance.uiGroup);

        AddNewDebugAction("Add Marketplace Requests", () => {
            // The same nine requests as SetupMarketplaceRequests, but without unlocking
            // MARKETPLACE_REQUESTS first.
            StoreRequest.ActivateRequest(StoreRequestList.ULRareItemRequest());
            StoreRequest.ActivateRequest(StoreRequestList.CrowbarSawyer());
            StoreRequest.ActivateRequest(StoreRequestList.ButcherCleaver());
            StoreRequest.ActivateRequest(StoreRequestList.GeorgioToiletPaper());
            StoreRequest.ActivateRequest(StoreRequestList.LandlordSpecial2());
            StoreRequest.ActivateRequest(StoreRequestList.LandlordSpecial());
            StoreRequest.ActivateRequest(StoreRequestList.LLConstruction());
            StoreRequest.ActivateRequest(StoreRequestList.LunRetirementParty());
            StoreRequest.ActivateRequest(StoreRequestList.SawyerBeer());
        }, Instance.cmdGroup);

        AddNewDebugAction("Test Lottery", () => {
            LotteryHelper.OnDrawWiningNumberDebug();
        }, Instance.cmdGroup);

        AddNewDebugAction("Toggle Dev Mode", () => {
            // Flips the flag and logs the new value, unlike EnableDevMode and DisableDevMode,
            // which set it directly.
            PlayerStore.Instance.devMode = !PlayerStore.Instance.devMode;
            Debug.Log($"Dev Mode: {PlayerStore.Instance.devMode}");
        }, Instance.cmdGroup);

        AddNewDebugAction("Set Alcohol Addiction (Active)", () => {
            SetActiveAlcoholAddiction();
        }, Instance.cmdGroup);

        AddNewDebugAction("Simulate Sold Mislabeled Water", () => {
            SimulateSoldMislabeledGhostwater();
        }, Instance.cmdGroup);

        // From here each marketing button wires a static method group straight in.
        AddNewDebugAction("Gun Kit", SpawnGunKit, Instance.marketingGroup);
        AddNewDebugAction("Farm Kit", SpawnHydroponicKit, Instance.marketingGroup);
        AddNewDebugAction("Plant DNA Kit", SpawnPlantDnaKit, Instance.marketingGroup);
        AddNewDebugAction("Chemistry Kit", SpawnMarketingChemKit, Instance.marketingGroup);
        AddNewDebugAction("Lottery", SpawnLotteryKit, Instance.marketingGroup);
        AddNewDebugAction("Toggle Tooltip", ToggleCinematicMode, Instance.marketingGroup);

        AddNewDebugAction("Add Food Item", SpawnMarketingFood, Instance.marketingGroup);
        AddNewDebugAction("Add Medical Item", SpawnMarketingMedical, Instance.marketingGroup);
        AddNewDebugAction("Add Household Item", SpawnMarketingHousehold, Instance.marketingGroup);
        AddNewDebugAction("Add Material Item", SpawnMarketingMaterials, Instance.marketingGroup);
        AddNewDebugAction("Add Shady Item", SpawnMarketingShady, Instance.marketingGroup);
        AddNewDebugAction("Add Business Card", SpawnBusinessCards, Instance.marketingGroup);
        AddNewDebugAction("Add Music Cassettes", SpawnMusicCassettes, Instance.marketingGroup);
        AddNewDebugAction("Add Music Cassettes (Album 2)", SpawnMusicCassettes2, Instance.marketingGroup);
        AddNewDebugAction("Add Cigarette Inspection Kit", SpawnCigaretteInspectionKit, Instance.marketingGroup);

        AddNewDebugAction("Queue Scam Cigarette Seller", QueueScamCigaretteSeller, Instance.marketingGroup);
        AddNewDebugAction("Queue Custom Gun Buyer", QueueCustomGunBuyer, Instance.marketingGroup);
        AddNewDebugAction("Queue Unique Character 1 Intro", QueueInsuranceIntro, Instance.marketingGroup);
        AddNewDebugAction("Queue Unique Character 2 Intro", QueueWanted4Intro, Instance.marketingGroup);
        AddNewDebugAction("Queue Landlord", QueueLandlord, Instance.marketingGroup);
        AddNewDebugAction("Queue Normal Seller", QueueTrailerSeller, Instance.marketingGroup);
        AddNewDebugAction("Queue Normal Buyer", QueueTrailerBuyer, Instance.marketingGroup);
        AddNewDebugAction("Queue Security Inspection", QueueTrailerInspection, Instance.marketingGroup);
        AddNewDebugAction("Queue Appraisal", QueueRandomAppraisal, Instance.marketingGroup);

        AddNewDebugAction("Set Random Day and Credit", SetRandomDayAndCredit, Instance.marketingGroup);
        AddNewDebugAction("Setup Marketplace Request", SetupMarketplaceRequests, Instance.marketingGroup);
        AddNewDebugAction("Toggle Idle Animation", ToggleIdleAnimation, Instance.marketingGroup);
        AddNewDebugAction("Toggle Customer Sprite Swap", ToggleCustomerSpriteSwap, Instance.marketingGroup);
        AddNewDebugAction("Toggle Aug Sprite Swap", ToggleAugSpriteSwap, Instance.marketingGroup);

        AddNewDebugAction("Test Ribwich", () => {
            // Raises appraiserLevel to at least 1 without lowering a higher level, marks appraisal
            // as introduced, then adds the guide and queues an appraisal client.
            PlayerStore.Instance.appraiserLevel = Mathf.Max(PlayerStore.Instance.appraiserLevel, 1);
            PlayerStore.Instance.isAppraisalIntroduced = true;
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("ribwich_guide"));
            PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListAppraisal.CreateAppraisalRandom());
        }, Instance.cmdGroup);

        AddNewDebugAction("Set All Rep To 0", () => {
            // Calls ModReputation with 0 on each reputation, then UpdateReputation after each one.
            foreach (var rep in PlayerStore.Instance.storeReputations)
            {
                rep.ModReputation(0);
                StoreReputation.UpdateReputation();
            }
        }, Instance.cmdGroup);

        AddNewDebugAction("Log All Owned Items", () => {
            // Logs each item returned by GetAllOwnedItems with its name and identifier.
            EmporiumEntry.Instance.GetAllOwnedItems(false, true).ForEach(item =>
            {
                Debug.Log($"{item.name} - ID: {item.identifier}");
            });
        }, Instance.cmdGroup);

        AddNewDebugAction("Toggle Item Ownership", () => {
            // The panel hides itself before the ownership toggle mode starts; the mode receives
            // priceDebugTMP's font when one is set.
            Instance.gameObject.SetActive(false);
            DebugOwnershipToggleMode.Activate(Instance.priceDebugTMP != null ? Instance.priceDebugTMP.font : null);
        }, Instance.cmdGroup);

        AddNewDebugAction("Spawn Module Kit", () => {
            // These modules go onto the direct selling table rather than into the main inventory.
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_performance_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_efficiency_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_quality_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_overclock_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_eco_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_fineness_module"));
        }, Instance.kitGroup);

        AddNewDebugAction("Spawn Module Kit 2", () => {
            // Five of each of five random kinds, 25 items in total.
            for (int i = 0; i < 5; i++)
            {
                GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("random_efficiency_module"));
            }
            for (int i = 0; i < 5; i++)
            {
                GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("random_overclock_module"));
            }
            for (int i = 0; i < 5; i++)
            {
                GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("random_quality_module"));
            }
            for (int i = 0; i < 5; i++)
            {
                GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("random_fineness_module"));
            }
            for (int i = 0; i < 5; i++)
            {
                GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("random_node"));
            }


            var item = ItemSpawner.Spawn("random_efficiency_module");
            // Adds two named effects to one efficiency module before placing it.
            ModuleEffectHelper.AddEffectToModule(item, "MODULE_EFFECT_OVERVOLTED");
            ModuleEffectHelper.AddEffectToModule(item, "MODULE_EFFECT_RECEIVER");
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, item);

            var farm = ItemSpawner.Spawn("moisture_farm");
            var power = PreBuiltItemHelper.EnergyCreditExt(250);
            var jug = ItemSpawner.Spawn("water_jug");
            // The moisture farm is given its power and jug before being placed.
            GraphUtils.TryAcceptAll(farm, power);
            GraphUtils.TryAcceptAll(farm, jug);
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, farm);

            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("module_bay_expansion_kit"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, ItemSpawner.Spawn("module_bay_expansion_kit"));
        }, Instance.kitGroup);

        AddNewDebugAction("Spawn Rat Kit", () => {
            SpawnRatKit();
        }, Instance.kitGroup);

        AddNewDebugAction("Spawn Aquaculture Kit", () => {
            SpawnAquacultureKit();
        }, Instance.kitGroup);

        AddNewDebugAction("Quick Debug Kit", () => {
            // The test waters go to backInvinvElement instead of the main inventory.
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("test_water"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("test_water2"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("test_water3"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("test_water4"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("test_water5"));
        }, Instance.kitGroup);

        AddNewDebugAction("Unlock Shotgun", () => {
            // Places the scanner and guide in the back inventory, then calls Shotgun.Unlock.
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("aug_scanner"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("aug_id_guide"));
            Shotgun.Unlock();
        }, Instance.cmdGroup);

        AddNewDebugAction("Queue Trailer Aug Client", () => {
            PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateTrailerAug());
        }, Instance.cmdGroup);

        AddNewDebugAction("Queue Aug T4/T3/T2/T1", () => {
            // Four aug clients queued with tiers 1 through 4, in that order.
            PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateAugMed(1));
            PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateAugMed(2));
            PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateAugMed(3));
            PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateAugMed(4));
        }, Instance.cmdGroup);

        AddNewDebugAction("Guarantee Aug Next Day", () => {
            PlayerStore.Instance.isAugIntroduced = true;
            PlayerStore.Instance.isAugEnded = false;
            // augPresence is raised to 15 only when it is 0 or below; a positive value is kept.
            if (PlayerStore.Instance.augPresence <= 0)
            {
                PlayerStore.Instance.augPresence = 15;
            }
            // The next spawn day is set to the current day plus one.
            PlayerStore.Instance.nextAugSpawnDay = StoreStation.Instance.dayCounter + 1;
        }, Instance.cmdGroup);

        AddNewDebugAction("Queue Shady Inspector", () => {
            PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateInspectionClient(1, false));
        }, Instance.cmdGroup);

        AddNewDebugAction("Queue Security Requisition", () => {
            PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateSecRequisitionOfficer());
        }, Instance.cmdGroup);

        AddNewDebugAction("Queue Revolution Quartermaster", () => {
            PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListRev.CreateRevSupplyBuyerTrailer());
        }, Instance.cmdGroup);

        AddNewDebugAction("Queue UL Contra Buyer", () => {
            PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientList.CreateUpperLowerVisitor());
        }, Instance.cmdGroup);

        AddNewDebugAction("Spawn Wine Kit", () => {
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wine_yeast"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wine_superyeast"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wine_yeast_red"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wine_bottle"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wine_berry"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wine_berry"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wine_berry"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wine_berry"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("water_ration"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("water_ration"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("water_ration"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wine_yeast_infinite"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wine_rack"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("energy_credit_breeder"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("wine_book"));
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("magnifier"));

            // Finished wines for types 0, 1, 2, 3, 5 and 6.
            foreach (int wineType in new[] { 0, 1, 2, 3, 5, 6 })
            {
                GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, WineHelper.CreateFinishedWineForDebug(wineType));
            }
            // A counterfeit wine of type 0 is added after the genuine ones.
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, WineHelper.CreateFinishedWineForDebug(0, counterfeit: true));
        }, Instance.spawnGroup);

        AddNewDebugAction("Set Sec Rep to Min", () => {
            foreach (var rep in PlayerStore.Instance.storeReputations)
            {
                // Only the reputation whose factionId is FACTION_SECURITY is changed, and
                // UpdateReputation runs only for that match.
                if (rep.factionId == "FACTION_SECURITY")
                {
                    rep.ModReputation(-400);
                    StoreReputation.UpdateReputation();
                }
            }
        }, Instance.cmdGroup);

        AddNewDebugAction("Open Sprite Viewer", () => {
            // Both viewers are opened through CustomUIDebugWindows.
            CustomUIDebugWindows.OpenSpriteDictViewer();
        }, Instance.cmdGroup);

        AddNewDebugAction("Open Customer Viewer", () => {
            CustomUIDebugWindows.OpenCustomerDictViewer();
        }, Instance.cmdGroup);
    }

    /// <summary>
    /// Instantiates debugButtonPrefab under parent, writes the label into the first TextMeshProUGUI
    /// found in its children and wires a click listener. It relies on Instance being set and on the
    /// prefab having a Button component.
    /// </summary>
    public static void AddNewDebugAction(string buttonName, Action action, Transform parent)
    {
        GameObject tmp = Instantiate(Instance.debugButtonPrefab, parent);
        tmp.GetComponentInChildren<TextMeshProUGUI>().text = buttonName;
        // The action is wrapped in a lambda so that any Action, including a static method group,
        // can serve as the listener.
        tmp.GetComponent<Button>().onClick.AddListener(() => action());
    }
}
