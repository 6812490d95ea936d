/*
 * Builds and runs a seed-genetics machine item that either applies a disk's trait to a seed or
 * extracts a trait from a seed onto a disk. DnaManipulator wires up the slot inventories, tags and
 * per-cycle callback. At each cycle end in the READY state, PlanOperation reads the slot contents.
 * A plan with no blocked reason, once power is drawn, goes to StartOperation, which copies it into
 * item tags and locks the slot items. Later powered cycles advance progress through WorkOneCycle
 * until FinishOperation reads those tags back, rolls success, changes the seed and disk, and may
 * eject the disk. The tooltip and drag-refusal helpers reuse the same planning and compatibility
 * checks, so the UI reports what a cycle would do.
 */
using System;

public class MachineDnaManipulator
{
    /// <summary>
    /// Progress speed handed to InitProgressTypeMachine, and also passed as the second argument of
    /// the tooltip progress bar.
    /// </summary>
    public const int BASE_PROCESSING_SPEED = 10;
    /// <summary>
    /// Power usage handed to InitMachinery.
    /// </summary>
    public const int BASE_POWER_USAGE = 12;

    /// <summary>
    /// Marks an item as this machine; the tooltip and drag helpers test for it to recognise the
    /// machine.
    /// </summary>
    public const string DNA_MANIPULATOR_TAG = "DNA_MANIPULATOR_TAG";
    /// <summary>
    /// Tag keys that hold a running operation on the machine item. FinishOperation runs cycles
    /// after StartOperation and reads the operation back from these tags, not from the
    /// OperationPlan.
    /// </summary>
    public const string OPERATION_STRING = "DNA_OPERATION_STRING";
    public const string OPERATION_TRAIT_STRING = "DNA_OPERATION_TRAIT_STRING";
    public const string OPERATION_SUCCESS_INT = "DNA_OPERATION_SUCCESS_INT";
    public const string OPERATION_STACKING_BOOL = "DNA_OPERATION_STACKING_BOOL";

    /// <summary>
    /// Values stored in OPERATION_STRING; an empty string means no operation has been recorded.
    /// </summary>
    public const string OPERATION_APPLY = "apply";
    public const string OPERATION_EXTRACT = "extract";
    /// <summary>
    /// When true, the finished disk stays in its slot. IsEjectEnabled returns the inverse, so
    /// false, the initial value, means eject is on.
    /// </summary>
    public const string KEEP_DISK_BOOL = "DNA_MANIPULATOR_KEEP_DISK_BOOL";

    /// <summary>
    /// Module identifiers that HasModule and GetPrecisionTrait compare against the identifiers of
    /// installed modules.
    /// </summary>
    public const string STABILIZER_MODULE_ID = "dna_manipulator_module_stabilizer";
    public const string POSITIVE_FILTER_MODULE_ID = "dna_manipulator_module_positive_filter";
    public const string NEGATIVE_FILTER_MODULE_ID = "dna_manipulator_module_negative_filter";
    public const string PRECISION_MODULE_ID = "dna_manipulator_module_precision";
    /// <summary>
    /// Tag on a precision module that holds the id of its target trait; it stays empty until it is
    /// set from a written disk.
    /// </summary>
    public const string PRECISION_TRAIT_STRING = "DNA_PRECISION_TRAIT_STRING";

    public const string ATLAS = "Items/items_hydroponic_plant";
    public const string SPRITE_IDLE = "dna_manipulator";
    public const string SPRITE_WORKING = "dna_manipulator_working";
    public const string DISK_SPRITE_ATLAS = "Items/items_hydroponic_plant";
    public const string DISK_SPRITE_BLANK = "dna_disk_black_empty";
    public const string DISK_SPRITE_WRITTEN = "dna_disk_black_full";
    public const string DISK_SPRITE_POSITIVE = "dna_disk_green_full";
    public const string DISK_SPRITE_NEGATIVE = "dna_disk_red_full";
    public const string DISK_SPRITE_SPECIAL = "dna_disk_blue_full";
    public const string DISK_SPRITE_CHEMICAL = "dna_disk_purple_full";

    /// <summary>
    /// Body storage indices. Each one matches the position of its panel in the
    /// CreateMachineryWindow call, with the power panel at 0, which is why output disk is 4 and
    /// eject is 6.
    /// </summary>
    private const int COL_BATTERY = 0;
    private const int COL_MODULE = 1;
    private const int COL_INPUT_DISK = 2;
    private const int COL_SEED = 3;
    private const int COL_EJECT = 6;
    private const int COL_OUTPUT_DISK = 4;
    private const int COL_NOTE = 5;

    /// <summary>
    /// Checks chemical, then special, then negative, and the first match wins. A trait that is both
    /// chemical and negative gets the purple chemical sprite, and a null trait gets the blank disk.
    /// </summary>
    public static string DiskSpriteFor(PlantTrait trait)
    {
        if (trait == null)
            return DISK_SPRITE_BLANK;
        if (trait.IsChemical)
            return DISK_SPRITE_CHEMICAL;
        if (trait.IsSpecial)
            return DISK_SPRITE_SPECIAL;
        return trait.IsNegative ? DISK_SPRITE_NEGATIVE : DISK_SPRITE_POSITIVE;
    }

    /// <summary>
    /// Builds a fresh machine item. The slot setup calls pass each other's slots, so each
    /// acceptance rule can inspect the current contents of the other slots.
    /// </summary>
    public static GameItem DnaManipulator()
    {
        (PixelWindow window, GameSlotInventory batterySlot, GameGridInventory moduleGrid, GameSlotInventory inputDiskSlot, GameSlotInventory seedSlot, GameSlotInventory outputDiskSlot, GameSlotInventory noteSlot, GameGridInventory ejectGrid) =
            CreateMachineInventoryWindow();

        // The input and output disk rules look at the seed slot, and the seed rule looks at both
        // disk slots. A seed and its disks can therefore only be combined while they stay
        // compatible, whichever is inserted first.
        SetupInputDiskSlot(inputDiskSlot, seedSlot);
        SetupSeedSlot(seedSlot, inputDiskSlot, outputDiskSlot);
        SetupOutputDiskSlot(outputDiskSlot, seedSlot);
        MachineHelper.SetupManualSlot(noteSlot);
        SetupEjectGrid(ejectGrid);

        GameItem item = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape(ATLAS, SPRITE_IDLE);
        item.name = PlantGeneticsText.ManipulatorName();
        item.shortDescription = PlantGeneticsText.ManipulatorDescription();
        item.flavorText = "";
        item.unitValue = 1000;
        item.SetGameItemType("MACHINE");
        item.EnableTag("CONTAINER_TAG", false);
        item.EnableTag("manufacture", false);
        item.EnableTag(DNA_MANIPULATOR_TAG, false);
        item.EnableTag("STANDARD_MACHINE_TAG", false);

        AudioHelper.InitMetalMachine(item);
        MachineHelper.SetupBatterySlot(batterySlot, item);
        MachineryHelper.InitMachinery(item, BASE_POWER_USAGE);
        MachineProgressHelper.InitProgressTypeMachine(item, BASE_PROCESSING_SPEED);
        // Starts with eject enabled.
        item.ModifyTag(KEEP_DISK_BOOL, state =>
        {
            state.Enable().SetBool(false);
        });

        item.mayToggleSlotItemFunc = (_, _, _) => true;
        item.canToggleSlotItemFunc = (_, _, _) => true;
        // Each toggle inverts the flag by storing the current IsEjectEnabled value as
        // KEEP_DISK_BOOL. Stored false (eject on) becomes true (eject off), and true becomes
        // false.
        item.onToggleSlotItemFunc = delegate (GameItem self, GameInventory _, SlotMarker _)
        {
            self.ModifyTag(KEEP_DISK_BOOL, state =>
            {
                state.Enable().SetBool(IsEjectEnabled(self));
            });
            AudioManager.Instance.Play3("click_vintage");
            self.Validate();
        };

        item.ModifyTag("MACHINE_PERFORMANCE_RATIO_INT", state =>
        {
            state.Enable().SetInt(2);
        });
        item.ModifyTag("MACHINE_QUALITY_RATIO_INT", state =>
        {
            state.Enable().SetInt(2);
        });

        // Empty until StartOperation records apply or extract.
        item.ModifyTag(OPERATION_STRING, state =>
        {
            state.Enable().SetString("");
        });

        MachineHelper.SetupModuleBay(moduleGrid, item, null, new string[] { "MODULE_TYPE_UNIVERSAL", "MODULE_TYPE_DNA_MANIPULATOR" });

        // Runs once per cycle. In READY it plans, and only if the plan is unblocked and power can
        // be drawn does it start the job and work the first cycle at once; because of the &&
        // order, no power is drawn when nothing can start. In WORKING, each powered cycle advances
        // progress and an unpowered cycle makes none. The sprite is refreshed on every cycle.
        item.onCycleEndSlotItemFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot)
        {
            string state = MachineProgressHelper.GetMachineState(item);
            if (state.Equals("STATE_READY"))
            {
                OperationPlan plan = PlanOperation(item);
                if (plan != null && plan.blockedReason.Length == 0 && MachineHelper.TryDrawCyclePower(item, batterySlot))
                {
                    StartOperation(item, plan);
                    WorkOneCycle(item, moduleGrid);
                }
            }
            else if (state.Equals("STATE_WORKING") && MachineHelper.TryDrawCyclePower(item, batterySlot))
            {
                WorkOneCycle(item, moduleGrid);
            }
            UpdateSprite(item);
        };

        // Appends UpdateSprite to any existing onLoaded handlers, so a machine loaded
        // mid-operation shows the working sprite again.
        item.onLoaded = (Action<GameItem>)Delegate.Combine(item.onLoaded, new Action<GameItem>(UpdateSprite));
        return item;
    }

    /// <summary>
    /// Shows the working sprite only while the state is WORKING and the machine can be powered, so
    /// a stalled, unpowered job looks idle.
    /// </summary>
    public static void UpdateSprite(GameItem machine)
    {
        bool working = MachineProgressHelper.GetMachineState(machine).Equals("STATE_WORKING") && MachineHelper.CanPower(machine);
        machine.SetSpriteAndShape(ATLAS, working ? SPRITE_WORKING : SPRITE_IDLE);
        machine.Validate();
    }

    /// <summary>
    /// Advances progress one step, reports the action together with the module grid, and finishes
    /// the operation on the cycle where progress completes.
    /// </summary>
    private static void WorkOneCycle(GameItem machine, GameGridInventory moduleGrid)
    {
        MachineProgressHelper.ContinueProgressTypeMachine(machine);
        MachineHelper.OnMachineActioned(machine, moduleGrid);
        if (MachineProgressHelper.IsProgressTypeMachineFinished(machine))
            FinishOperation(machine);
    }

    /// <summary>
    /// Returns null when there is no seed or no usable disk. A written input disk means apply, even
    /// when an output disk is also present. Otherwise a blank output disk means extracting a random
    /// or precision-selected trait, and a written output disk means extracting that same trait onto
    /// it again. A blocked plan is still returned with its reason, so the tooltip can show why
    /// nothing starts.
    /// </summary>
    public static OperationPlan PlanOperation(GameItem machine)
    {
        GameItem seed = GetSeedSlot(machine).childItem;
        if (seed == null)
            return null;

        GameItem inputDisk = GetInputDiskSlot(machine).childItem;
        GameItem outputDisk = GetOutputDiskSlot(machine).childItem;
        // Success chance and required work both come from the seed's effective complexity; the
        // chance also takes the machine's adjusted quality.
        int complexity = PlantGeneticsHelper.GetEffectiveComplexity(seed);
        OperationPlan plan = new OperationPlan
        {
            successChance = PlantGeneticsHelper.GetSuccessChance(complexity, ModuleHelper.GetAjustedQuality(machine)),
            progress = PlantGeneticsHelper.GetOperationProgress(complexity)
        };

        if (PlantGeneticsHelper.IsWrittenDisk(inputDisk))
        {
            plan.operation = OPERATION_APPLY;
            plan.trait = PlantGeneticsHelper.GetDiskTrait(inputDisk);
            // Stacking means the seed already has a rank above zero in this trait; the tooltip
            // uses it to word the preview.
            plan.isStacking = PlantGeneticsHelper.GetTraitRank(seed, plan.trait.id) > 0;
            if (!PlantGeneticsHelper.CanApplyTrait(seed, plan.trait, out string blocked))
                plan.blockedReason = blocked;
            return plan;
        }

        if (PlantGeneticsHelper.IsBlankDisk(outputDisk))
        {
            plan.operation = OPERATION_EXTRACT;
            // A precision module fixes the trait shown in the plan. Without one, plan.trait stays
            // null and the tooltip announces a random extraction.
            PlantTrait precision = GetPrecisionTrait(machine);
            if (precision != null)
                plan.trait = precision;
            // Blocked when no trait on the seed passes the current filter. The reason names the
            // most specific cause, checking precision first, then both filters together, then each
            // single filter.
            if (!PlantGeneticsHelper.HasExtractableTrait(seed, GetExtractionFilter(machine)))
            {
                plan.blockedReason = precision != null
                    ? PlantGeneticsText.BlockPrecisionMissing(precision.displayName)
                    : HasModule(machine, POSITIVE_FILTER_MODULE_ID) && HasModule(machine, NEGATIVE_FILTER_MODULE_ID)
                        ? PlantGeneticsText.BlockBothFilters()
                        : HasModule(machine, POSITIVE_FILTER_MODULE_ID)
                            ? PlantGeneticsText.BlockNoPositiveTrait()
                            : HasModule(machine, NEGATIVE_FILTER_MODULE_ID)
                                ? PlantGeneticsText.BlockNoNegativeTrait()
                                : PlantGeneticsText.BlockNoTrait();
            }
            return plan;
        }

        // A written output disk is a refill that adds uses to the disk's existing trait, provided
        // CanExtractOntoDisk allows it.
        if (PlantGeneticsHelper.IsWrittenDisk(outputDisk))
        {
            plan.operation = OPERATION_EXTRACT;
            plan.trait = PlantGeneticsHelper.GetDiskTrait(outputDisk);
            if (!PlantGeneticsHelper.CanExtractOntoDisk(seed, outputDisk, out string blocked))
                plan.blockedReason = blocked;
            return plan;
        }

        return null;
    }

    /// <summary>
    /// Copies the plan into machine tags, since only the tags carry it from this cycle to
    /// FinishOperation. It then starts progress and locks the seed, both disks and the module bay
    /// until FinishOperation unlocks them.
    /// </summary>
    private static void StartOperation(GameItem machine, OperationPlan plan)
    {
        machine.ModifyTag(OPERATION_STRING, state =>
        {
            state.Enable().SetString(plan.operation);
        });
        machine.ModifyTag(OPERATION_TRAIT_STRING, state =>
        {
            // A random extraction stores an empty trait id.
            state.Enable().SetString(plan.trait != null ? plan.trait.id : "");
        });
        machine.ModifyTag(OPERATION_SUCCESS_INT, state =>
        {
            state.Enable().SetInt(plan.successChance);
        });
        machine.ModifyTag(OPERATION_STACKING_BOOL, state =>
        {
            state.Enable().SetBool(plan.isStacking);
        });
        MachineProgressHelper.StartProgressTypeMachine(machine, plan.progress);

        LockIfPresent(GetSeedSlot(machine).childItem);
        LockIfPresent(GetInputDiskSlot(machine).childItem);
        LockIfPresent(GetOutputDiskSlot(machine).childItem);
        MachineHelper.LockModuleInv(machine);

        AudioManager.Instance.Play3("module_insert");
        machine.Validate();
    }

    /// <summary>
    /// The success roll uses the chance fixed at start, and the slots are read afresh because their
    /// current contents are what gets changed. Unlocking comes before FinishApply and
    /// FinishExtract, which may destroy the seed or the disk.
    /// </summary>
    private static void FinishOperation(GameItem machine)
    {
        string operation = machine.GetTagReadonly(OPERATION_STRING).GetString();
        bool success = RNG.Roll(machine.GetTagReadonly(OPERATION_SUCCESS_INT).GetInt());
        GameItem seed = GetSeedSlot(machine).childItem;
        GameItem inputDisk = GetInputDiskSlot(machine).childItem;
        GameItem outputDisk = GetOutputDiskSlot(machine).childItem;

        UnlockIfPresent(seed);
        UnlockIfPresent(inputDisk);
        UnlockIfPresent(outputDisk);
        MachineHelper.UnlockModuleInv(machine);

        // If the seed has gone, nothing is applied or extracted, but the job is still closed out
        // below.
        if (seed != null)
        {
            if (operation.Equals(OPERATION_APPLY))
                FinishApply(machine, seed, inputDisk, success);
            if (operation.Equals(OPERATION_EXTRACT))
                FinishExtract(machine, seed, outputDisk, success);
        }

        // Ejects the disk the operation used: the input disk after apply, the output disk after
        // extract.
        EjectDisk(machine, operation.Equals(OPERATION_APPLY) ? GetInputDiskSlot(machine) : GetOutputDiskSlot(machine));
        MachineProgressHelper.FinishProgressTypeMachine(machine);
        // Only the operation and trait strings are cleared; the success and stacking tags keep
        // their values until the next StartOperation overwrites them.
        machine.ModifyTag(OPERATION_STRING, state => state.Enable().SetString(""));
        machine.ModifyTag(OPERATION_TRAIT_STRING, state => state.Enable().SetString(""));
        AudioManager.Instance.Play3(success ? "scanner_activate" : "module_remove");
        machine.Validate();
    }

    /// <summary>
    /// The trait comes from the stored id, not the disk. On success it is applied only if
    /// CanApplyTrait still allows it, at the disk's rank, or at rank 1 when the disk is gone. Heat
    /// is added whether or not the roll succeeds. A disk use is spent only on success, and the disk
    /// is destroyed when SpendDiskUse returns true.
    /// </summary>
    private static void FinishApply(GameItem machine, GameItem seed, GameItem disk, bool success)
    {
        PlantTrait trait = PlantTraitRegistry.Get(machine.GetTagReadonly(OPERATION_TRAIT_STRING).GetString());
        if (trait == null)
            return;

        bool stacking = machine.GetTagReadonly(OPERATION_STACKING_BOOL).GetBool();
        if (success && PlantGeneticsHelper.CanApplyTrait(seed, trait, out _))
        {
            PlantGeneticsHelper.ApplyTrait(seed, trait, disk != null ? PlantGeneticsHelper.GetDiskRank(disk) : 1);
        }

        PlantGeneticsHelper.AddHeat(seed, trait);
        if (success && disk != null && PlantGeneticsHelper.SpendDiskUse(disk))
            disk.Destroy();
        seed.Validate();
    }

    /// <summary>
    /// A written output disk means a refill of its own trait. Otherwise a trait is picked at random
    /// now, using the filter from the modules installed at finish time. A refill whose trait the
    /// seed no longer holds above rank zero writes nothing.
    /// </summary>
    private static void FinishExtract(GameItem machine, GameItem seed, GameItem disk, bool success)
    {
        bool matching = PlantGeneticsHelper.IsWrittenDisk(disk);
        PlantTrait trait = matching
            ? PlantGeneticsHelper.GetDiskTrait(disk)
            : PlantGeneticsHelper.PickRandomTrait(seed, GetExtractionFilter(machine));
        if (matching && trait != null && PlantGeneticsHelper.GetTraitRank(seed, trait.id) <= 0)
            trait = null;
        bool stabilized = HasStabilizer(machine);

        // On success, a refill adds uses to the disk, while a blank disk is written with the trait
        // at rank 1 and the computed number of uses.
        if (success && trait != null)
        {
            int uses = PlantGeneticsHelper.ExtractionUses(seed, trait);
            if (matching)
                PlantGeneticsHelper.AddDiskUses(disk, uses);
            else
                PlantGeneticsHelper.WriteDisk(disk, trait, 1, uses);
        }

        // With a stabilizer the seed survives: it loses a rank of the trait only on success and
        // gains heat either way, even when trait is null. Without a stabilizer the seed is
        // destroyed whether or not the roll succeeded.
        if (stabilized)
        {
            if (success && trait != null)
                PlantGeneticsHelper.RemoveTraitRank(seed, trait);
            PlantGeneticsHelper.AddHeat(seed, trait);
            seed.Validate();
            return;
        }

        seed.Destroy();
    }

    public static bool HasStabilizer(GameItem machine)
    {
        return HasModule(machine, STABILIZER_MODULE_ID);
    }

    /// <summary>
    /// Returns the trait of the first precision module whose stored id resolves in
    /// PlantTraitRegistry; a precision module whose id does not resolve is skipped.
    /// </summary>
    public static PlantTrait GetPrecisionTrait(GameItem machine)
    {
        foreach (GameItem module in MachineHelper.GetModules(machine))
        {
            if (!module.identifier.Equals(PRECISION_MODULE_ID))
                continue;
            PlantTrait trait = PlantTraitRegistry.Get(module.GetTagReadonly(PRECISION_TRAIT_STRING).GetString());
            if (trait != null)
                return trait;
        }
        return null;
    }

    /// <summary>
    /// Using the module on an owned, written disk copies that disk's trait id into the module and
    /// renames the module to match.
    /// </summary>
    public static void SetupPrecisionModule(GameItem module)
    {
        module.ModifyTag(PRECISION_TRAIT_STRING, state => state.Enable().SetString(""));
        module.canUseOutsideCombat = true;
        module.mayThisTargetItemFunc = (self, target) => GeneralHelper.IsItemOwned(self) && PlantGeneticsHelper.IsWrittenDisk(target);
        module.canThisTargetItemFunc = (self, target) => GeneralHelper.IsItemOwned(self) && PlantGeneticsHelper.IsWrittenDisk(target);
        module.onThisTargetItemFunc = delegate (GameItem self, GameItem target)
        {
            PlantTrait trait = PlantGeneticsHelper.GetDiskTrait(target);
            if (trait == null)
                return;
            self.ModifyTag(PRECISION_TRAIT_STRING, state => state.Enable().SetString(trait.id));
            RefreshPrecisionModule(self);
            AudioManager.Instance.Play3("scanner_activate");
        };
        RefreshPrecisionModule(module);
    }

    /// <summary>
    /// Names the module after its trait when the stored id resolves, and otherwise uses the plain
    /// precision name.
    /// </summary>
    public static void RefreshPrecisionModule(GameItem module)
    {
        PlantTrait trait = PlantTraitRegistry.Get(module.GetTagReadonly(PRECISION_TRAIT_STRING).GetString());
        module.name = trait != null
            ? PlantGeneticsText.NamedWithTrait(PlantGeneticsText.PrecisionName(), trait.displayName)
            : PlantGeneticsText.PrecisionName();
        module.shortDescription = PlantGeneticsText.PrecisionDescription();
        module.Validate();
    }

    private static bool HasModule(GameItem machine, string moduleId)
    {
        foreach (GameItem module in MachineHelper.GetModules(machine))
        {
            if (module.identifier.Equals(moduleId))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Precision overrides both filters. With both filter modules installed, the predicate rejects
    /// every trait. A positive filter keeps non-negative traits and a negative filter keeps
    /// negative ones; null is returned when no filter or precision module is installed.
    /// </summary>
    private static Func<PlantTrait, bool> GetExtractionFilter(GameItem machine)
    {
        PlantTrait precision = GetPrecisionTrait(machine);
        if (precision != null)
            return trait => trait.id.Equals(precision.id);

        bool positive = HasModule(machine, POSITIVE_FILTER_MODULE_ID);
        bool negative = HasModule(machine, NEGATIVE_FILTER_MODULE_ID);
        if (positive && negative)
            return _ => false;
        if (positive)
            return trait => !trait.IsNegative;
        if (negative)
            return trait => trait.IsNegative;
        return null;
    }

    private static void LockIfPresent(GameItem item)
    {
        if (item != null)
            GeneralHelper.LockItem(item);
    }

    private static void UnlockIfPresent(GameItem item)
    {
        if (item != null)
            GeneralHelper.UnlockItem(item);
    }

    /// <summary>
    /// These getters cast the storage to a slot inventory, while GetEjectGrid uses as, so it can
    /// return null and EjectDisk checks for that.
    /// </summary>
    public static GameSlotInventory GetInputDiskSlot(GameItem machine)
    {
        return (GameSlotInventory)MachineHelper.GetBodyStorage(machine, COL_INPUT_DISK);
    }

    public static GameSlotInventory GetSeedSlot(GameItem machine)
    {
        return (GameSlotInventory)MachineHelper.GetBodyStorage(machine, COL_SEED);
    }

    public static GameSlotInventory GetOutputDiskSlot(GameItem machine)
    {
        return (GameSlotInventory)MachineHelper.GetBodyStorage(machine, COL_OUTPUT_DISK);
    }

    public static GameGridInventory GetEjectGrid(GameItem machine)
    {
        return MachineHelper.GetBodyStorage(machine, COL_EJECT) as GameGridInventory;
    }

    public static bool IsEjectEnabled(GameItem machine)
    {
        return !machine.GetTagReadonly(KEEP_DISK_BOOL).GetBool();
    }

    private static void SetupEjectGrid(GameGridInventory grid)
    {
        // Accepts only owned disk items.
        grid.mayInventoryAddItemFunc = (item, _) => GeneralHelper.IsItemOwned(item) && PlantGeneticsHelper.IsDisk(item);
    }

    /// <summary>
    /// Does nothing when eject is off, when the slot is empty or holds something other than a disk,
    /// or when there is no eject grid.
    /// </summary>
    private static void EjectDisk(GameItem machine, GameSlotInventory slot)
    {
        if (!IsEjectEnabled(machine))
            return;
        GameItem disk = slot.childItem;
        if (disk == null || !PlantGeneticsHelper.IsDisk(disk))
            return;
        GameGridInventory grid = GetEjectGrid(machine);
        if (grid == null)
            return;
        GraphUtils.TryAcceptAll(grid, disk);
    }

    /// <summary>
    /// Accepts only owned, written disks that are compatible with whatever is currently in the seed
    /// slot.
    /// </summary>
    private static void SetupInputDiskSlot(GameSlotInventory slot, GameSlotInventory seedSlot)
    {
        slot.mayInventoryAddItemFunc = (item, _) => GeneralHelper.IsItemOwned(item) &&
                                                     PlantGeneticsHelper.IsWrittenDisk(item) &&
                                                     PlantGeneticsHelper.IsDiskCompatibleWithSeed(item, seedSlot.childItem);
        slot.SetBackgroundFadeSprite(ATLAS, DISK_SPRITE_WRITTEN);
    }

    /// <summary>
    /// A seed must be owned, tagged as a seed, neither a container nor growing, and have a plant.
    /// It must also be compatible with both disks already inserted.
    /// </summary>
    private static void SetupSeedSlot(GameSlotInventory slot, GameSlotInventory inputDiskSlot, GameSlotInventory outputDiskSlot)
    {
        slot.mayInventoryAddItemFunc = (item, _) => GeneralHelper.IsItemOwned(item) &&
                                                    item.IsTag("SEED_ITEM_TAG") &&
                                                    !item.IsTag("CONTAINER_TAG") &&
                                                    !item.IsTag("GROWING_TAG") &&
                                                    HydroponicHelper.GetPlant(item) != null &&
                                                    PlantGeneticsHelper.IsDiskCompatibleWithSeed(inputDiskSlot.childItem, item) &&
                                                    PlantGeneticsHelper.CanExtractOntoDisk(item, outputDiskSlot.childItem, out string _);
        slot.SetBackgroundFadeSprite(ATLAS, "nutrifruit_seed");
    }

    /// <summary>
    /// A blank disk is accepted whatever the seed; a written disk only when the current seed could
    /// be extracted onto it.
    /// </summary>
    private static void SetupOutputDiskSlot(GameSlotInventory slot, GameSlotInventory seedSlot)
    {
        slot.mayInventoryAddItemFunc = (item, _) => GeneralHelper.IsItemOwned(item) &&
                                                    PlantGeneticsHelper.IsDisk(item) &&
                                                    (PlantGeneticsHelper.IsBlankDisk(item) ||
                                                     PlantGeneticsHelper.CanExtractOntoDisk(seedSlot.childItem, item, out string _));
        slot.SetBackgroundFadeSprite(ATLAS, DISK_SPRITE_BLANK);
    }

    /// <summary>
    /// Returns every inventory separately so DnaManipulator can attach acceptance rules and
    /// callbacks to them.
    /// </summary>
    public static (PixelWindow window, GameSlotInventory battery,
                    GameGridInventory modules, GameSlotInventory inputDisk, GameSlotInventory seed,
                    GameSlotInventory outputDisk, GameSlotInventory note,
                    GameGridInventory eject)
        CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true)
    {
        GameSlotInventory battery = new GameSlotInventory();
        GameGridInventory modules = new GameGridInventory("10000010001000001110000010001000001", 7);
        GameSlotInventory inputDisk = new GameSlotInventory();
        GameSlotInventory seed = new GameSlotInventory();
        GameSlotInventory outputDisk = new GameSlotInventory();
        GameSlotInventory note = new GameSlotInventory();
        GameGridInventory eject = new GameGridInventory(2, 2);

        battery.slotPriorityFunc = (_, _, _) => 2;
        inputDisk.slotPriorityFunc = (_, _, _) => 2;
        seed.slotPriorityFunc = (_, _, _) => 2;
        outputDisk.slotPriorityFunc = (_, _, _) => 2;

        PixelWindow window = MachineHelper.CreateMachineryWindow(isDraggable, MachineHelper.PowerPanel(battery),
            MachineHelper.Panel(PlantGeneticsText.LabelModule(), modules, "module"),
            MachineHelper.Panel(PlantGeneticsText.LabelTraitDisk(), inputDisk, "input_disk"),
            MachineHelper.Panel(PlantGeneticsText.LabelTarget(), seed, "seed"),
            MachineHelper.Panel(PlantGeneticsText.LabelBlankDisk(), outputDisk, "output_disk"),
            MachineHelper.NotePanel(note),
            MachineHelper.Panel(PlantGeneticsText.LabelOutput(), eject, "eject"));
        return (window, battery, modules, inputDisk, seed, outputDisk, note, eject);
    }

    public static GameItem CreateNote()
    {
        GameItem note = DirectoryMaster.Item("postit");
        note.name = PlantGeneticsText.InstructionName();
        note.flavorText = PlantGeneticsText.InstructionText();
        note.shortDescription = PlantGeneticsText.InstructionShort();
        note.SetGameItemType("DOCUMENT");
        note.EnableTag("IMPORTANT_TAG", false);
        note.EnableTag("MACHINE_MANUAL_TAG", false);
        note.unitValue = 0;
        return note;
    }

    /// <summary>
    /// Returns the hovered machine only when the drop would be incompatible, with the reason in
    /// reason; otherwise it returns null. The machine is the hovered item itself or the owner of
    /// the inventory holding that item. When no item is hovered, it is the owner of the hovered
    /// inventory.
    /// </summary>
    public static GameItem GetIncompatibleDragTarget(GameItem dragged, GameItem hoveredItem,
        GameInventory hoveredInventory, out string reason)
    {
        reason = "";
        if (dragged == null)
            return null;

        GameItem machine = null;
        if (hoveredItem != null && hoveredItem.IsTag(DNA_MANIPULATOR_TAG))
            machine = hoveredItem;
        else if (hoveredItem != null)
        {
            GameItem slotParent = hoveredItem.parentInventory?.GetParentItem();
            if (slotParent != null && slotParent.IsTag(DNA_MANIPULATOR_TAG))
                machine = slotParent;
        }
        else
        {
            GameItem inventoryParent = hoveredInventory?.GetParentItem();
            if (inventoryParent != null && inventoryParent.IsTag(DNA_MANIPULATOR_TAG))
                machine = inventoryParent;
        }

        if (machine == null)
            return null;

        // A written disk is checked against the seed already in the machine, and a seed against
        // the disk in the input slot. Any other dragged item leaves reason empty, so null is
        // returned.
        if (PlantGeneticsHelper.IsWrittenDisk(dragged))
            reason = PlantGeneticsHelper.GetDiskIncompatibilityReason(dragged, GetSeedSlot(machine).childItem);
        else if (dragged.IsTag("SEED_ITEM_TAG") && HydroponicHelper.GetPlant(dragged) != null)
            reason = PlantGeneticsHelper.GetDiskIncompatibilityReason(GetInputDiskSlot(machine).childItem, dragged);

        return reason.Length > 0 ? machine : null;
    }

    /// <summary>
    /// Builds a red message naming the dragged item, the underlined machine name and the reason.
    /// </summary>
    public static RichText CreateIncompatibleDragTooltip(RichTextBuilder builder, GameItem dragged, GameItem machine, string reason)
    {
        builder.Clear();
        builder.Add(PlantGeneticsText.DragRefused(dragged.GetDisplayName(), "<u>" + machine.GetDisplayName() + "</u>", reason),
            RenderHandler.ColorPalette.Red);
        return builder.Build();
    }

    /// <summary>
    /// Adds the eject setting, then either the running job's stored status or a preview from
    /// PlanOperation.
    /// </summary>
    public static void CreateMachineTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.IsTag(DNA_MANIPULATOR_TAG))
            return;

        builder.AddLine(" ");
        bool eject = IsEjectEnabled(item);
        builder.AddLine(eject ? PlantGeneticsText.EjectOn() : PlantGeneticsText.EjectOff(),
            eject ? RenderHandler.ColorPalette.LightGreen : RenderHandler.ColorPalette.LightRed);
        builder.AddLine(PlantGeneticsText.EjectHint(), RenderHandler.ColorPalette.Gray);

        builder.AddLine(" ");
        // While working, the status comes from the tags set at start rather than a fresh plan, so
        // it matches what FinishOperation will use.
        if (MachineProgressHelper.GetMachineState(item).Equals("STATE_WORKING"))
        {
            string operation = item.GetTagReadonly(OPERATION_STRING).GetString();
            PlantTrait trait = PlantTraitRegistry.Get(item.GetTagReadonly(OPERATION_TRAIT_STRING).GetString());
            string title = operation.Equals(OPERATION_APPLY) && trait != null
                ? PlantGeneticsText.StatusApplying(trait.displayName)
                : PlantGeneticsText.StatusExtracting();
            builder.AddLine(title, RenderHandler.ColorPalette.LightGreen);
            (int progress, int total) = MachineProgressHelper.GetProgress(item);
            // Max(1, total) avoids dividing by zero: with progress 0 and total 0, the fraction is
            // 0/1.
            builder.AddProgressBar((float)progress / UnityEngine.Mathf.Max(1, total), BASE_PROCESSING_SPEED,
                RenderHandler.ColorPalette.LightGreen, RenderHandler.ColorPalette.VeryDarkGreen, null, " ");
            builder.AddLine(progress + "/" + total, RenderHandler.ColorPalette.LightGreen);
            builder.AddLine(PlantGeneticsText.SuccessChance(item.GetTagReadonly(OPERATION_SUCCESS_INT).GetInt()),
                RenderHandler.ColorPalette.LightCyan);
            return;
        }

        // When idle, the preview runs the same PlanOperation as the cycle callback, so the blocked
        // reason shown here is the one that prevents a start.
        OperationPlan plan = PlanOperation(item);
        if (plan == null)
        {
            builder.AddLine(PlantGeneticsText.StatusReady(), RenderHandler.ColorPalette.LightCyan);
            return;
        }

        if (plan.blockedReason.Length > 0)
        {
            builder.AddLine(PlantGeneticsText.CannotStart(plan.blockedReason), RenderHandler.ColorPalette.LightRed);
            return;
        }

        if (plan.operation.Equals(OPERATION_APPLY))
        {
            string action = plan.isStacking
                ? PlantGeneticsText.NextApplyStack(plan.trait.displayName)
                : PlantGeneticsText.NextApply(plan.trait.displayName);
            builder.AddLine(action, RenderHandler.ColorPalette.LightGreen);
        }
        else
        {
            // A written output disk means a refill, and a null plan trait means a random pick.
            bool refill = PlantGeneticsHelper.GetDiskTrait(GetOutputDiskSlot(item).childItem) != null;
            string action = plan.trait == null
                ? PlantGeneticsText.NextExtractRandom()
                : refill ? PlantGeneticsText.NextExtractRefill(plan.trait.displayName)
                    : PlantGeneticsText.NextExtractTrait(plan.trait.displayName);
            builder.AddLine(action, RenderHandler.ColorPalette.LightGreen);
            // The seed is kept only when a stabilizer is installed, matching FinishExtract.
            bool kept = HasStabilizer(item);
            builder.AddLine(kept ? PlantGeneticsText.TargetKept() : PlantGeneticsText.TargetDestroyed(),
                kept ? RenderHandler.ColorPalette.LightGreen : RenderHandler.ColorPalette.LightRed);
        }
        builder.AddLine(PlantGeneticsText.SuccessChance(plan.successChance), RenderHandler.ColorPalette.LightCyan);
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machine_required_work") + " " + plan.progress, RenderHandler.ColorPalette.LightGreen);
    }

    /// <summary>
    /// Result of PlanOperation; StartOperation copies its fields into machine tags.
    /// </summary>
    public class OperationPlan
    {
        public string operation;
        public PlantTrait trait;
        public bool isStacking;
        /// <summary>
        /// Chance that StartOperation stores and FinishOperation passes to RNG.Roll.
        /// </summary>
        public int successChance;
        /// <summary>
        /// Work amount passed to StartProgressTypeMachine.
        /// </summary>
        public int progress;
        /// <summary>
        /// Empty means the operation may start; it defaults to empty so callers can test Length
        /// without a null check.
        /// </summary>
        public string blockedReason = "";
    }
}
