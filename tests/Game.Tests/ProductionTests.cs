/*
 * Runs production machines the way a night in the store does, and checks the rules behind them.
 * Most tests call Store() to boot a fresh store, place a machine in the store's inventory with
 * Stock, and fill it with new items through Put or TryAcceptAll. They then run
 * PlayerStore.Instance.EndNight once or more and read back contents, tags or charge. The static
 * bootErrors field, written by Store() and read by NewErrors, is the only state the helpers share,
 * so Store() must run before NewErrors in each test. WaterPurityRules calls pure helpers and boots
 * no scene at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// Production and crafting (J27-J35): machines are items in the store; they tick in PlayerStore.EndNight.
public class ProductionTests
{
    // A new run: the menu (which holds NewGameData), then the store scene as StartNewGameClick loads it.
    static void Store()
    {
        GameRun.Start(Scenes.Menu);
        GameRun.Run("load " + Scenes.Store + "\nwait 5");
        // Counted after the five-frame wait, so that errors the store scene logs while booting
        // fall below the baseline.
        bootErrors = GameRun.Errors().Count;
    }

    /// <summary>
    /// Written only by Store(); it holds the error count at the end of the latest boot, and
    /// NewErrors skips that many entries.
    /// </summary>
    static int bootErrors;

    /// <summary>Errors logged since the store booted (scene-wiring noise from the boot itself is not ours).</summary>
    static List<string> NewErrors() => GameRun.Errors().Skip(bootErrors).ToList();

    /// <summary>
    /// Adds the item to the store's main inventory element and hands back the same instance, so a
    /// creation call and its placement fit in one expression.
    /// </summary>
    static GameItem Stock(GameItem item)
    {
        GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, item);
        return item;
    }

    /// <summary>
    /// Creates a fresh item from the directory by id and offers it to the machine; the item is
    /// returned so a test can adjust it afterwards, as the battery charges are set at 119 and 146.
    /// </summary>
    static GameItem Put(GameItem machine, string id) { GameItem i = DirectoryMaster.Item(id); GraphUtils.TryAcceptAll(machine, i); return i; }

    /// <summary>
    /// Searches every descendant of the machine for the identifier and returns an empty list when
    /// none match, which is what Assert.Empty and Assert.Single rely on.
    /// </summary>
    static List<GameItem> Inside(GameItem machine, string id)
        => GraphUtils.FindAllChildrenType<GameItem>(machine, c => c.identifier == id);

    [Fact]
    public void FurnaceSmeltsOreIntoAnIngotOvernight()
    {
        Store();
        // The furnace is built by a helper rather than taken from the directory.
        GameItem furnace = Stock(PreBuiltItemHelper.CreateFurnace());
        // One battery and two common ore make the two inputs of a cycle, and the charge that
        // powers it.
        Put(furnace, "energy_credit");
        Put(furnace, "common_ore");
        Put(furnace, "common_ore");
        PlayerStore.Instance.EndNight();
        Assert.Empty(NewErrors());
        GameItem ingot = Assert.Single(Inside(furnace, "metal_ingot"));
        // Two of two inputs are common ore, which is two steps above Low with no flux, so the
        // grade is High.
        Assert.Equal(IngotPurityHelper.INGOT_PURITY_HIGH, IngotPurityHelper.GetPurity(ingot));
        // Both ore are consumed by the single cycle.
        Assert.Empty(Inside(furnace, "common_ore"));
    }

    [Fact]
    public void FurnaceNeedsTwoInputsAndChargeAndGradesByOreShare()
    {
        Store();
        // One input is short of the two a cycle takes: nothing is smelted.
        GameItem furnace = Stock(PreBuiltItemHelper.CreateFurnace());
        Put(furnace, "energy_credit");
        // The battery is left at its starting charge, so only the input count stops this cycle.
        Put(furnace, "scrap_metal");
        PlayerStore.Instance.EndNight();
        Assert.Empty(Inside(furnace, "metal_ingot"));
        // With a flat battery nothing is smelted either, and the inputs stay.
        GameItem flat = Stock(PreBuiltItemHelper.CreateFurnace());
        // Put returns the battery itself, so its charge can be set to zero before the scrap goes
        // in.
        PowerHelper.SetPowerSourceAt(Put(flat, "energy_credit"), 0);
        Put(flat, "scrap_metal");
        Put(flat, "scrap_metal");
        PlayerStore.Instance.EndNight();
        Assert.Empty(Inside(flat, "metal_ingot"));
        // Both scrap pieces remain, so a cycle that cannot run does not consume its inputs.
        Assert.Equal(2, Inside(flat, "scrap_metal").Count);
        // Checked once, after both nights have run.
        Assert.Empty(NewErrors());

        // Grade from the share of common ore (2, 1 or 0 steps above Low), each flux level one more.
        GameItem ingot = DirectoryMaster.Item("metal_ingot");
        // Two scrap and no common ore give zero steps above Low.
        var scrap = new List<GameItem> { DirectoryMaster.Item("scrap_metal"), DirectoryMaster.Item("scrap_metal") };
        IngotPurityHelper.SetPurityFromInput(ingot, scrap);
        Assert.Equal(IngotPurityHelper.INGOT_PURITY_LOW, IngotPurityHelper.GetPurity(ingot));
        // One ore and one scrap give one step above Low, and flux level 1 adds another, so the
        // result is High.
        scrap[0] = DirectoryMaster.Item("common_ore");
        IngotPurityHelper.SetPurityFromInput(ingot, scrap, 1);
        Assert.Equal(IngotPurityHelper.INGOT_PURITY_HIGH, IngotPurityHelper.GetPurity(ingot));
        // Levels outside the table clamp to its ends.
        Assert.Equal(IngotPurityHelper.INGOT_PURITY_PERFECT, IngotPurityHelper.GetPurityConst(IngotPurityHelper.INGOT_PURITY_LOW, 5));
        Assert.Equal(IngotPurityHelper.INGOT_PURITY_VERY_LOW, IngotPurityHelper.GetPurityConst(IngotPurityHelper.INGOT_PURITY_LOW, -3));
    }

    [Fact]
    public void RechargerChargesBatteriesOvernightOnlyWithPower()
    {
        Store();
        // Taken straight from the directory, so it holds no battery until Put adds one.
        GameItem recharger = Stock(DirectoryMaster.Item("recharger"));
        GameItem battery = Put(recharger, "energy_credit");
        PowerHelper.SetPowerSourceAt(battery, 10);
        StoreService power = StoreService.GetPowerService();
        // Both flags are set, so the charge below depends on the power service being unlocked and
        // in use.
        power.unlocked = true;
        power.isUsing = true;
        PlayerStore.Instance.EndNight();
        Assert.Empty(NewErrors());
        // One night raises the battery from 10 by exactly one CHARGE_RATE.
        Assert.Equal(10 + MachineRecharger.CHARGE_RATE, PowerHelper.GetAvailableEnergyFromItem(battery, false));

        // With the service still unlocked but not in use, a second night leaves the charge where
        // the first night put it.
        power.isUsing = false;
        PlayerStore.Instance.EndNight();
        Assert.Equal(10 + MachineRecharger.CHARGE_RATE, PowerHelper.GetAvailableEnergyFromItem(battery, false));
        // A single-use battery is refused by the charger.
        Assert.False(GraphUtils.CanAccept(recharger, DirectoryMaster.Item("energy_credit_dis")));
    }

    [Fact]
    public void PowerCellsDrawAllOrNothingAndChargeUpToTheirMaximum()
    {
        Store();
        GameItem cell = DirectoryMaster.Item("energy_credit");
        // Stores 100 energy with a cap of 30 per draw; the plain read is capped by that bandwidth,
        // while passing false reads the whole store.
        PowerHelper.InitPowerSourceItem(cell, 100, 30);
        Assert.Equal(30, PowerHelper.GetAvailableEnergyFromItem(cell));        // capped by bandwidth
        Assert.Equal(100, PowerHelper.GetAvailableEnergyFromItem(cell, false));
        PowerHelper.SetPowerSourceAt(cell, 20);
        // Asking 25 of 20 fails and removes nothing.
        Assert.False(PowerHelper.DrawPowerSource(cell, 25));                    // all or nothing
        Assert.Equal(20, PowerHelper.GetAvailableEnergyFromItem(cell, false));
        // Asking exactly the stored 20 succeeds and empties the cell to 0.
        Assert.True(PowerHelper.DrawPowerSource(cell, 20));
        Assert.Equal(0, PowerHelper.GetAvailableEnergyFromItem(cell, false));
        PowerHelper.SetPowerSourceAt(cell, 98);
        // 98 plus 4 would be 102, so the charge stops at the maximum of 100.
        PowerHelper.ChargeBattery(cell, 4);
        Assert.Equal(100, PowerHelper.GetAvailableEnergyFromItem(cell, false)); // clamped to max
        // Self-recharge only after InitRecharge.
        PowerHelper.SetPowerSourceAt(cell, 50);
        // With no amount given, the charge comes from a recharge rate, and none is set yet, so 50
        // stays 50.
        PowerHelper.ChargeBattery(cell);
        Assert.Equal(50, PowerHelper.GetAvailableEnergyFromItem(cell, false));
        PowerHelper.InitRecharge(cell, PowerHelper.BREEDER_RECHARGE_RATE);
        PowerHelper.ChargeBattery(cell);
        // Once the breeder rate is set, a single call takes 50 to 54.
        Assert.Equal(54, PowerHelper.GetAvailableEnergyFromItem(cell, false));
        // A disposable cell is never recharged.
        GameItem dis = DirectoryMaster.Item("energy_credit_dis");
        PowerHelper.SetPowerSourceAt(dis, 0);
        // An empty disposable cell offered 5 stays at 0.
        PowerHelper.ChargeBattery(dis, 5);
        Assert.Equal(0, PowerHelper.GetAvailableEnergyFromItem(dis, false));
    }

    [Fact]
    public void ReactorDecaysNightlyAndExplodesAtZero()
    {
        Store();
        GameItem reactor = Stock(ReactorHelper.CreateReactor());
        PlayerStore.Instance.EndNight();
        Assert.Empty(NewErrors());
        // One night lowers integrity from START_INTEGRITY by exactly BASE_DECAY.
        Assert.Equal(ReactorHelper.START_INTEGRITY - ReactorHelper.BASE_DECAY, ReactorHelper.GetIntegrity(reactor));
        // No explosion has happened yet, so there is nothing to report.
        Assert.False(ReactorHelper.ConsumeExplosion());

        // At 10, one more night's decay reaches zero, which the next line predicts.
        reactor.ModifyTag(ReactorHelper.INTEGRITY_INT, state => state.SetInt(10));
        Assert.True(ReactorHelper.WillExplodeNextNight(reactor));
        PlayerStore.Instance.EndNight();
        // Integrity stops at 0 rather than going below it.
        Assert.Equal(0, ReactorHelper.GetIntegrity(reactor));
        // Reading the explosion also clears it, so the second read returns false.
        Assert.True(ReactorHelper.ConsumeExplosion());
        Assert.False(ReactorHelper.ConsumeExplosion());   // reported once
        // Charge per night steps up every five upgrades, capped at 4; power needs integrity above 25.
        reactor.ModifyTag(ReactorHelper.UPGRADES_INT, state => state.SetInt(10));
        // 10 upgrades give 3 charge per night, and 18 give 4.
        Assert.Equal(3, ReactorHelper.GetChargePerNight(reactor));
        reactor.ModifyTag(ReactorHelper.UPGRADES_INT, state => state.SetInt(18));
        Assert.Equal(4, ReactorHelper.GetChargePerNight(reactor));
        // Integrity is already 0 here, so nothing is left to lose.
        Assert.False(ReactorHelper.WillExplodeNextNight(reactor));  // no decay left
        // Integrity exactly at POWER_THRESHOLD gives no power; it has to be strictly above.
        reactor.ModifyTag(ReactorHelper.INTEGRITY_INT, state => state.SetInt(ReactorHelper.POWER_THRESHOLD));
        Assert.False(ReactorHelper.ProvidesPower(reactor));
    }

    [Fact]
    public void HotLiquidCoolsToRoomTemperatureOvernight()
    {
        Store();
        // The jug stays loose in the store rather than inside any machine, so only ambient cooling
        // acts on it.
        GameItem jug = Stock(DirectoryMaster.Item("water_jug"));
        WaterHelper.FillWithPureWater(jug);
        jug.ModifyTag(ChemicalHelper.CONTAINER_TEMP_TAG, state => state.Enable().SetDouble(80));
        // Volume is read before the night, because k depends on it.
        int volume = WaterHelper.GetTotalVolume(jug);
        PlayerStore.Instance.EndNight();
        Assert.Empty(NewErrors());
        // Newton's cooling: 360 ticks of 125 s each, k = 0.05 / (sqrt(volume) + 11).
        double k = 0.05 / (Math.Sqrt(volume) + 11);
        // 360 ticks of 125 seconds is 45,000 seconds, the exponent's time term.
        double expected = ChemicalHelper.AMBIENT_TEMPERATURE + (80 - ChemicalHelper.AMBIENT_TEMPERATURE) * Math.Exp(-k * 125 * 360);
        // The last argument is precision, so values must agree to two decimal places.
        Assert.Equal(expected, jug.GetTagReadonly(ChemicalHelper.CONTAINER_TEMP_TAG).GetDouble(), 2);
    }

    [Fact]
    public void ChemistryBlendsWithLossAndGradesConditions()
    {
        Store();
        // 25 degrees Celsius plus 273.15 is 298.15 kelvin, compared to six decimal places.
        Assert.Equal(298.15, ChemicalHelper.ConvertCtoK(25), 6);
        GameItem jug = DirectoryMaster.Item("water_jug");
        GameItem chem = DirectoryMaster.Item("water_jug");
        ChemicalHelper.SetChemContentUL(chem, "water", 1003);
        // 1,003 at 25% loss keeps 752 (rounded half away from zero); the source is used up.
        ChemicalHelper.BlendInto(chem, jug, 25);
        Assert.Equal(752, WaterHelper.GetTotalVolume(jug));
        // The emptied source is destroyed, which is read through its element type.
        Assert.True(((GameItemElement)chem).IsDestroyed());
        // Water added to a jug that already holds acid stops at the jug's capacity.
        GameItem acidic = DirectoryMaster.Item("water_jug"), topped = DirectoryMaster.Item("water_jug");
        int capacity = WaterHelper.GetTotalCapacity(acidic);
        WaterHelper.AddLiquid(acidic, "acid", 1000);
        WaterHelper.AddLiquid(topped, "acid", 1000);
        // Adding a full capacity of water on top of 1000 acid, and filling to the maximum, both
        // end at exactly capacity.
        WaterHelper.AddLiquid(acidic, "water", capacity);
        WaterHelper.AddMaxLiquid(topped, "water");
        Assert.Equal(capacity, WaterHelper.GetTotalVolume(acidic));
        Assert.Equal(capacity, WaterHelper.GetTotalVolume(topped));
        // A blend that overflows is trimmed from the whole mix: half acid plus 1.5 capacities of water halves both.
        GameItem half = DirectoryMaster.Item("water_jug"), flood = DirectoryMaster.Item("water_jug");
        ChemicalHelper.SetChemContentUL(half, "acid", capacity / 2);
        ChemicalHelper.SetChemContentUL(flood, "water", capacity * 3 / 2);
        // With a capacity of 1000, 500 acid and 1500 water make 2000, which is scaled by half to
        // 250 acid and 750 water.
        ChemicalHelper.BlendInto(flood, half);
        Assert.Equal(capacity / 4, WaterHelper.GetContaminantAmount(half, "acid"));
        Assert.Equal(capacity, WaterHelper.GetTotalVolume(half));
        // Lab pure is grade 6 and starch grade is 0, while an unknown or empty condition gives -1.
        Assert.Equal(6, ChemicalProductHelper.GetGradeNumber(ChemicalProductHelper.CONDITION_LAB_PURE));
        Assert.Equal(0, ChemicalProductHelper.GetGradeNumber(ChemicalProductHelper.CONDITION_STARCH_GRADE));
        Assert.Equal(-1, ChemicalProductHelper.GetGradeNumber(""));

        // A chem finisher with a full output grid keeps its reagent rather than draining it into a lost product.
        GameItem finisher = Stock(DirectoryMaster.Item("chem_finisher"));
        // The finisher's window is a panel row whose storages are indexed: 1 holds the reagent and
        // 2 holds the output grid.
        var row = (MachineryPanelRow)finisher.contentWindow.childElement;
        GameItem reagent = DirectoryMaster.Item("water_jug");
        ChemicalHelper.SetChemContentUL(reagent, "contraceptive", 1000);
        GraphUtils.TryAcceptAll(row.GetStorage(1), reagent);
        // TryAcceptAll returns nonzero once part of an offer is left over, so the loop ends with
        // the output grid full.
        while (GraphUtils.TryAcceptAll(row.GetStorage(2), DirectoryMaster.Item("birth_control_pill")) == 0) { }   // until one is left over
        int pills = Inside(finisher, "birth_control_pill").Sum(p => p.unitCount);
        // Selects the pill product before the control panel's last button is pressed.
        finisher.ModifyTag(MachineChemFinisher.SELECTED_CHEM_ID_TAG, state => state.Enable().SetString("birth_control_pill"));
        ((MachineryStack)row.GetPanel("control").content).elements.OfType<MachineryButton>().Last().Select();
        // The reagent keeps all 1000 and the pill count is unchanged, so nothing was produced into
        // a full grid.
        Assert.Equal(1000, WaterHelper.GetTotalVolume(reagent));
        Assert.Equal(pills, Inside(finisher, "birth_control_pill").Sum(p => p.unitCount));

        // A toolbox upgraded until no slot is locked narrows as its long "locked" labels go: its panels shrink back.
        GameItem box = Stock(DirectoryMaster.Item("toolbox"));
        var slots = (MachineryPanelRow)box.contentWindow.childElement;
        // Width is read before upgrading, while the locked slots' labels still widen the panels.
        int wide = slots.widthPixels;
        for (int i = ToolboxHelper.TOOLBOX_START_SLOTS; i < ToolboxHelper.TOOLBOX_MAX_SLOTS; i++)
        {
            // Drops scrap metal on the box once for each locked slot, from TOOLBOX_START_SLOTS up
            // to TOOLBOX_MAX_SLOTS.
            box.onItemTargetThisFunc(DirectoryMaster.Item("scrap_metal"), box);
        }
        Assert.True(slots.widthPixels < wide);
    }

    [Fact]
    public void PurifierCleansWaterOvernightUpToItsCap()
    {
        Store();
        GameItem purifier = Stock(DirectoryMaster.Item("water_purifier"));
        GameItem battery = Put(purifier, "energy_credit");
        // The charge is read before the night so the draw can be shown afterwards.
        int charge = PowerHelper.GetAvailableEnergyFromItem(battery, false);
        GameItem jug = DirectoryMaster.Item("water_jug");
        WaterHelper.FillWithRustWaterLowEnd(jug);
        int before = WaterHelper.GetWaterPurity(jug);
        int volume = WaterHelper.GetTotalVolume(jug);
        // Purity is measured in hundredths of a percent, as the 9850 to "98.50%" check in
        // WaterPurityRules shows.
        Assert.InRange(before, 9000, 9200);
        GraphUtils.TryAcceptAll(purifier, jug);
        // The jug must end up inside the purifier itself before the night for it to be treated.
        Assert.Same(purifier, jug.parentInventory.GetParentItem());
        PlayerStore.Instance.EndNight();
        Assert.Empty(NewErrors());
        int after = WaterHelper.GetWaterPurity(jug);
        // Purity must rise by at least one unit and not pass BASE_MAX_PURITY.
        Assert.InRange(after, before + 1, MachinePurifier.BASE_MAX_PURITY);
        Assert.Equal(volume, WaterHelper.GetTotalVolume(jug));   // contaminants become water
        Assert.True(purifier.GetTagReadonly(MachinePurifier.TOTAL_CONTAMINANT_REMOVED_TAG).GetInt() > 0);
        // Cleaning drew from the battery.
        Assert.True(PowerHelper.GetAvailableEnergyFromItem(battery, false) < charge);
    }

    [Fact]
    public void WaterPurityRules()
    {
        // The cap rises from 9901 at 0 to 9965 at 50, and reaches 10000 at 200.
        Assert.Equal(9965, MachinePurifier.GetMaxPurityCap(50));
        Assert.Equal(9901, MachinePurifier.GetMaxPurityCap(0));
        Assert.Equal(10000, MachinePurifier.GetMaxPurityCap(200));
        // The dirt bonus is about 4.18 at 9000 purity and exactly 20 at 100.
        Assert.Equal(4.18, MachinePurifier.GetDirtBonus(9000), 2);
        Assert.Equal(20, MachinePurifier.GetDirtBonus(100));
        Assert.Equal("98.50%", WaterFeatureHelper.FormatPurityPercentage(9850));
        // The condition list runs from purest at index 0 to index 5 for purity 0.
        Assert.Same(ItemConditionList.conditionWaterPurity[5], WaterFeatureHelper.GetConditionFromPurity(0));
        Assert.Same(ItemConditionList.conditionWaterPurity[0], WaterFeatureHelper.GetConditionFromPurity(10000));
    }

    [Fact]
    public void HydroponicGrowsASeedIntoProduceOverNights()
    {
        Store();
        GameItem bay = Stock(DirectoryMaster.Item("hydroponic"));
        // The battery powers the bay.
        Put(bay, "energy_credit");
        GameItem jug = DirectoryMaster.Item("water_jug");
        WaterHelper.FillWithPureWater(jug);
        // The bay's water and seed go into named slots rather than through the generic Put.
        GraphUtils.TryAcceptAll(MachineHydroponic.GetWaterSlot(bay), jug);
        GameItem seed = DirectoryMaster.Item(PlantList.FILLERWEED_SEED);
        GraphUtils.TryAcceptAll(MachineHydroponic.GetInputSlot(bay), seed);
        Assert.Same(seed, MachineHydroponic.GetInputSlot(bay).childItem);
        // Water is read in whole millilitres, so a fractional use may round away one more.
        int water = WaterHelper.GetCurrentCapacityML(jug);

        PlayerStore.Instance.EndNight();
        Assert.Empty(NewErrors());
        Assert.True(HydroponicHelper.IsGrowingSeed(seed));
        int use = HydroponicHelper.GetWaterUsePerCycle(seed);
        // After one cycle the jug holds either water minus use, or one ml less from rounding.
        Assert.InRange(WaterHelper.GetCurrentCapacityML(jug), water - use - 1, water - use);   // one cycle's water, in whole ml
        // Runs up to ten more nights and stops early once produce appears.
        for (int night = 0; night < 10 && MachineHydroponic.GetOutputSlot(bay).childItems.Count == 0; night++)
            PlayerStore.Instance.EndNight();
        Assert.Empty(NewErrors());
        Assert.Contains(MachineHydroponic.GetOutputSlot(bay).childItems, i => i.identifier == "fillerweed");
        // The input slot is empty once the harvest is done.
        Assert.Null(MachineHydroponic.GetInputSlot(bay).childItem);   // an annual seed is used up
    }

    [Fact]
    public void HarvestSizesFollowHealthAndTraitsRespectRanksAndGroups()
    {
        Store();
        // Worked examples from PlantHarvest.SplitByHealth.
        PlantHarvest.SizeSplit poor = PlantHarvest.SplitByHealth(3, 25, false, false);
        Assert.Equal((2, 1, 0, 0), (poor.small, poor.normal, poor.large, poor.huge));
        // 10 at health 85 with the third flag set give 3 normal and 7 large.
        PlantHarvest.SizeSplit good = PlantHarvest.SplitByHealth(10, 85, true, false);
        Assert.Equal((0, 3, 7, 0), (good.small, good.normal, good.large, good.huge));
        // At 97 with huge not allowed, all 10 are large.
        Assert.Equal(10, PlantHarvest.SplitByHealth(10, 97, false, false).large);      // no huge unless allowed
        // At 97 with huge allowed, the 10 split into 5 large and 5 huge.
        PlantHarvest.SizeSplit huge = PlantHarvest.SplitByHealth(10, 97, false, true);
        Assert.Equal((5, 5), (huge.large, huge.huge));

        GameItem seed = DirectoryMaster.Item(PlantList.FILLERWEED_SEED);
        PlantTrait fast = PlantTraitRegistry.Get(PlantTraitList.FAST_GROWER);
        PlantTrait slow = PlantTraitRegistry.Get(PlantTraitList.SLOW_GROWER);
        Assert.True(PlantGeneticsHelper.CanApplyTrait(seed, fast, out _));
        int rank = PlantGeneticsHelper.GetTraitRank(seed, fast.id);
        // Asking for 0 extra ranks still adds one.
        Assert.Equal(rank + 1, PlantGeneticsHelper.ApplyTrait(seed, fast, 0));   // at least one rank
        // A further 2 ranks build on the previous call's rank+1, giving rank+3.
        Assert.Equal(rank + 3, PlantGeneticsHelper.ApplyTrait(seed, fast, 2));   // unlimited: ranks add up
        // Slow grower shares an exclusive group with fast grower, so it is refused and a reason is
        // filled in.
        Assert.False(PlantGeneticsHelper.CanApplyTrait(seed, slow, out string reason)); // same exclusive group
        Assert.False(string.IsNullOrEmpty(reason));
        // A null trait is refused rather than throwing.
        Assert.False(PlantGeneticsHelper.CanApplyTrait(seed, null, out _));
        // Growth speed divides the work needed.
        Assert.True(HydroponicHelper.GetRequiredProgress(seed) < PlantRegistry.Get(PlantList.FILLERWEED_SEED).requiredProgress);
    }

    [Fact]
    public void AnimalsAgeEachNightAndOnlyMatureFreeAnimalsMate()
    {
        Store();
        GameItem rat = Stock(DirectoryMaster.Item("rat"));
        int age = rat.GetTagReadonly(HusbandryHelper.ANIMAL_AGE_TAG).GetInt();
        PlayerStore.Instance.EndNight();
        Assert.Empty(NewErrors());
        // One night adds exactly one to the age tag.
        Assert.Equal(age + 1, rat.GetTagReadonly(HusbandryHelper.ANIMAL_AGE_TAG).GetInt());

        GameItem adult = DirectoryMaster.Item("rat");
        // growthStages[2] is the age mating needs, so one night short of it is refused.
        adult.ModifyTag(HusbandryHelper.ANIMAL_AGE_TAG, state => state.Enable().SetInt(HusbandryHelper.GetSpecies(adult).growthStages[2] - 1));
        Assert.False(HusbandryHelper.CanMate(adult));      // not yet mature
        adult.ModifyTag(HusbandryHelper.ANIMAL_AGE_TAG, state => state.Enable().SetInt(HusbandryHelper.GetSpecies(adult).growthStages[2]));
        Assert.True(HusbandryHelper.CanMate(adult));
        // Pregnancy, and then neutering, each block mating on their own.
        adult.EnableTag(HusbandryHelper.ANIMAL_PREGNANT_TAG);
        Assert.False(HusbandryHelper.CanMate(adult));
        adult.DisableTag(HusbandryHelper.ANIMAL_PREGNANT_TAG);
        adult.EnableTag(HusbandryHelper.ANIMAL_NEUTERED_TAG);
        Assert.False(HusbandryHelper.CanMate(adult));
    }

    [Fact]
    public void FridgeKeepsDrinksColdOnlyWhileTheyStayInside()
    {
        Store();
        GameItem fridge = Stock(DirectoryMaster.Item("fridge"));
        Put(fridge, "energy_credit");
        GameItem water = DirectoryMaster.Item("bottled_water_premium");
        GameItem nudka = DirectoryMaster.Item("nudka");
        // Water goes into the chill zone and nudka into the freeze zone; both zones are found
        // through MachineFridge helpers.
        GraphUtils.TryAcceptAll(MachineFridge.GetChillZone(fridge), water);
        GraphUtils.TryAcceptAll(MachineFridge.GetFreezeZone(fridge), nudka);
        PlayerStore.Instance.EndNight();
        Assert.Empty(NewErrors());
        Assert.NotNull(water.FindItemFeatureByID("chilled"));
        Assert.NotNull(nudka.FindItemFeatureByID("iceCold"));
        // The freeze zone gives iceCold and not chilled.
        Assert.Null(nudka.FindItemFeatureByID("chilled"));     // the two are exclusive

        // Taken out, the drink warms up by the next night.
        GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, water);
        // The drink is now outside the chill zone, back in the store's main inventory.
        Assert.NotSame(MachineFridge.GetChillZone(fridge), water.parentInventory);
        PlayerStore.Instance.EndNight();
        Assert.Null(water.FindItemFeatureByID("chilled"));
        // The drink that stayed inside keeps its feature through the second night.
        Assert.NotNull(nudka.FindItemFeatureByID("iceCold"));
    }

    [Fact]
    public void HopperMovesTheSurplusOfAllowedItemsToItsOutletOvernight()
    {
        Store();
        GameItem intake = Stock(DirectoryMaster.Item("intake_hopper"));
        GameItem outlet = DirectoryMaster.Item("outlet_hopper");
        // The outlet is placed in the back inventory, so moved items end up in a different
        // inventory than the intake's.
        GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, outlet);
        HopperHelper.Link(intake, outlet);
        Assert.Same(outlet, HopperHelper.FindOutlet(intake));
        HopperHelper.SetFilterList(intake, new List<string> { "scrap_metal" });
        intake.ModifyTag(HopperHelper.FILTER_MODE_INT, state => state.Enable().SetInt(HopperHelper.FILTER_ALLOW));
        // The filter allows only scrap metal and keeps back one item of it.
        intake.ModifyTag(HopperHelper.KEEP_INT, state => state.Enable().SetInt(1));
        GameItem ore = Stock(DirectoryMaster.Item("common_ore"));
        var scrap = Enumerable.Range(0, 3).Select(_ => Stock(DirectoryMaster.Item("scrap_metal"))).ToList();
        GameInventory source = intake.parentInventory;
        // The intake and all three scraps share one inventory, the source that is emptied
        // overnight.
        Assert.All(scrap, s => Assert.Same(source, s.parentInventory));

        PlayerStore.Instance.EndNight();
        Assert.Empty(NewErrors());
        // Of 3 allowed scrap, 1 is kept, so the surplus of 2 moves to the outlet's inventory.
        Assert.Equal(1, scrap.Count(s => s.parentInventory == source));                // one kept back
        Assert.Equal(2, scrap.Count(s => s.parentInventory == outlet.parentInventory));
        Assert.Same(source, ore.parentInventory);                                        // not on the allow list
        Assert.Same(source, intake.parentInventory);                                     // hoppers never move
    }

    [Fact]
    public void FishGrowthFollowsDietAndExpectedIntakeStartsFromTheClutchShare()
    {
        Store();
        // Scrap metal serves only as a holder for the diet tag.
        GameItem stock = DirectoryMaster.Item("scrap_metal");   // no species: no meat boost
        stock.ModifyTag("FISH_INDUSTRIAL_DIET_TAG", state => state.Enable().SetFloat(1f));
        // A full industrial diet gives a growth speed of 0.75 to three places.
        Assert.Equal(0.75f, AquacultureHelper.GetGrowthSpeed(stock), 3);
        // A share of 3 is treated as 1, so the speed is unchanged.
        stock.ModifyTag("FISH_INDUSTRIAL_DIET_TAG", state => state.Enable().SetFloat(3f));  // shares clamp to 1
        Assert.Equal(0.75f, AquacultureHelper.GetGrowthSpeed(stock), 3);

        // The loop runs over every species with a school size above zero, and the test fails if
        // there is none.
        List<FishSpecies> schooling = FishSpecies.All.Values.Where(f => f.groupCount > 0).ToList();
        Assert.NotEmpty(schooling);
        foreach (FishSpecies species in schooling)
        {
            // Up to the adult start a fish has eaten its share of the clutch's fry growth:
            // stageWeightGrams[2] x growthKcalPerGram.
            float share = AquacultureHelper.GetExpectedKcalEatenAtAge(species, species.stageStartDays[2]);
            // The tolerance of 0.5 kcal allows for float rounding.
            Assert.Equal(species.stageWeightGrams[2] * species.growthKcalPerGram, share, 0.5f);
            // Three days past the adult start, the fish is expected to have eaten more than that
            // share.
            Assert.True(AquacultureHelper.GetExpectedKcalEatenAtAge(species, species.stageStartDays[2] + 3) > share);
        }
    }
}
