/*
 * Builds ready-made game items: pre-filled containers, charged energy credits, worn filters,
 * randomized cigarettes, stamps, injectors, plasma, machines that ship with their notes, plant
 * produce, broken machines, guns and modules. Every factory starts from a fresh DirectoryMaster
 * item and then adjusts its tags, value, sprite or contents through the game's helper classes.
 * Loot crates follow a fixed sequence: tag the crate id, stamp the spawn luck, run the matching
 * filler scaled by that luck, then lock the box. A crate that has not been scanned can later be
 * emptied and refilled if the player's luck has risen above the stamped value. The static tables
 * (the factory map, the crate fillers and the localized note lines) are the only shared state, and
 * nothing writes to them after initialization.
 */
using QFSW.QC;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds only static members and keeps no per-call state. Each factory returns a new GameItem that
/// the caller owns, so two calls never share an instance.
/// </summary>
public class PreBuiltItemHelper{

    /// <summary>
    /// Maps spawn ids to factory delegates. The lambdas delay construction until they are invoked,
    /// so every invocation builds a separate item instead of handing out one cached object. The
    /// crate ids here match the keys of crateFillers, which lets a crate spawned by id reach its
    /// filler.
    /// </summary>
    public static Dictionary<string, System.Func<GameItem>> preBuiltItems = new Dictionary<string, System.Func<GameItem>>
    {
        {"loot_crate_evidence", ()=>LootCrateEvidence()},
        {"loot_crate_medical", ()=>LootCrateMedical()},
        {"loot_crate_security", ()=>LootCrateSecurity()},
        {"loot_crate_service", ()=>LootCrateService()},
        {"loot_crate_engineering", ()=>LootCrateEngineering()},

        {"full_water_test_strip_box", ()=>FullWaterTestStripBox()},
        {"full_beer", ()=>FullBeer()},
        {"full_water_purification_tablet_box", ()=>FullWaterPurificationTabletBox()},
        {"full_nutrient_tablet_box", ()=>FullNutrientTabletBox()},
        {"full_nutrifruit_seed_packet", ()=>FullNutrifruitSeedPacket()},

        {"random_performance_module", ()=>RandomPerformanceModule()},
        {"random_efficiency_module", ()=>RandomEfficiencyModule()},
        {"random_quality_module", ()=>RandomQualityModule()},
        {"random_overclock_module", ()=>RandomOverclockModule()},
        {"random_eco_module", ()=>RandomEcoModule()},
        {"random_fineness_module", ()=>RandomFinenessModule()},

        {"portable_water_purifier_used", ()=>UsedPortableWaterPurifier()},

        {"random_node", ()=>RandomNode()},
    };

    /// <summary>
    /// Used both as the full current durability in WaterFilter() and as the two upper bounds in
    /// WaterFilter(min, max), so a new filter can never start above 400.
    /// </summary>
    public const int WATER_FILTER_DURABILITY = 400;

    /// <summary>
    /// The tag's string value holds the crate id that was used to fill the box. The mere presence
    /// of this tag is how MarkCrateScanned and TryRefillForBetterLuck recognise a loot crate, so
    /// any box without it is ignored by both.
    /// </summary>
    public const string LOOT_CRATE_ID_STRING = "LOOT_CRATE_ID_STRING";
    /// <summary>
    /// Once this tag is enabled, TryRefillForBetterLuck leaves the crate's contents alone for good.
    /// </summary>
    public const string LOOT_CRATE_SCANNED_TAG = "LOOT_CRATE_SCANNED_TAG";

    /// <summary>
    /// Uses the same five ids as the crate entries in preBuiltItems. Each filler receives the crate
    /// and a luck multiplier and adds items directly into it. CreateLootCrate indexes this
    /// dictionary without checking, so an id missing from it throws KeyNotFoundException.
    /// TryRefillForBetterLuck checks with ContainsKey first.
    /// </summary>
    private static readonly Dictionary<string, System.Action<GameItem, float>> crateFillers =
        new Dictionary<string, System.Action<GameItem, float>>
        {
            { "loot_crate_evidence",    FillEvidence    },
            { "loot_crate_medical",     FillMedical     },
            { "loot_crate_security",    FillSecurity    },
            { "loot_crate_service",     FillService     },
            { "loot_crate_engineering", FillEngineering },
        };

    /// <summary>
    /// The keys are resolved through LocalizedLines.Mechanic, and the result is read by index with
    /// Length as the bound. CreateRandomGhostwaterThreatNote picks one entry at random, so adding a
    /// key here widens the pool with no other change.
    /// </summary>
    private static readonly LocalizedLines ThreatMessages = LocalizedLines.Mechanic(
        "note_ghostwater_threat_1",
        "note_ghostwater_threat_2",
        "note_ghostwater_threat_3",
        "note_ghostwater_threat_4",
        "note_ghostwater_threat_5",
        "note_ghostwater_threat_6"
    );
    /// <summary>
    /// A single-key pool. The random index in CreateRandomAmmoThreatNote still runs, but it has
    /// only this one entry to choose from.
    /// </summary>
    private static readonly LocalizedLines AmmoThreatMessages = LocalizedLines.Mechanic(
        "note_ammo_threat_1"
    );

    /// <summary>
    /// Read by CreateSecretAdmirerNote in the same way as the threat pools.
    /// </summary>
    private static readonly LocalizedLines SecretAdmirerMessages = LocalizedLines.Mechanic(
        "note_admirer_1",
        "note_admirer_2",
        "note_admirer_3",
        "note_admirer_4",
        "note_admirer_5",
        "note_admirer_6",
        "note_admirer_7"
    );

    // ---- Paper with Text ---

    public static GameItem CreatePaperWithText(string text, string title = "Note"){
        // Builds a "slip" item. The title goes both into the item's display name and into
        // SLIP_TITLE, while the text goes into SLIP_BODY. The default "Note" is a literal string,
        // not a localization key.
        GameItem _paper = DirectoryMaster.Item("slip");

        _paper.name = title;
        // Each ModifyTag call enables the tag before storing the string, so the value is written
        // even when the slip template starts with the tag disabled.
        _paper.ModifyTag("SLIP_TITLE", state => state.Enable().SetString(title));
        _paper.ModifyTag("SLIP_BODY",  state => state.Enable().SetString(text));

        return _paper;
    }

    // ---- Water Strip Box ---

    public static GameItem FullWaterTestStripBox() {
        // Offers ten freshly created strips to the container one at a time. The number of strips
        // in the box depends on what TryAcceptAll admits, because its result is not checked here.
        GameItem _waterTestBox = DirectoryMaster.Item("water_test_container");

        for (int i = 0; i < 10; i++)
        {
            GraphUtils.TryAcceptAll(_waterTestBox, DirectoryMaster.Item("water_test_strip"));
        }

        return _waterTestBox;
    }
    // ---- Beer ---

    public static GameItem FullBeer(){
        // Same pattern as the strip box, with eight "red_beer" items offered to a "beerCase".
        GameItem _beerBox = DirectoryMaster.Item("beerCase");

        for (int i = 0; i < 8; i++)
        {
            GraphUtils.TryAcceptAll(_beerBox, DirectoryMaster.Item("red_beer"));
        }

        return _beerBox;
    }

    public static GameItem FullWaterPurificationTabletBox() {
        // Offers nine tablets to the tablet container through individual TryAcceptAll calls.
        GameItem _purificationBox = DirectoryMaster.Item("water_tablet_container");

        for (int i = 0; i < 9; i++)
        {
            GraphUtils.TryAcceptAll(_purificationBox, DirectoryMaster.Item("water_tablet"));
        }

        return _purificationBox;
    }

    public static GameItem FullNutrientTabletBox() {
        // Offers nine nutrient tablets, following the same loop as the purification box.
        GameItem _nutrientBox = DirectoryMaster.Item("nutrient_tablet_container");

        for (int i = 0; i < 9; i++)
        {
            GraphUtils.TryAcceptAll(_nutrientBox, DirectoryMaster.Item("nutrient_tablet"));
        }

        return _nutrientBox;
    }

    public static GameItem FullNutrifruitSeedPacket() {
        // Offers nine seeds to the packet. FillService calls this to place whole packets in
        // service crates.
        GameItem _nutrifruitSeedPacket = DirectoryMaster.Item("nutrifruit_seed_packet");

        for (int i = 0; i < 9; i++)
        {
            GraphUtils.TryAcceptAll(_nutrifruitSeedPacket, DirectoryMaster.Item("nutrifruit_seed"));
        }

        return _nutrifruitSeedPacket;
    }

    // ---- Battery ---

    public static GameItem EnergyCredit(int charge){
        // Creates a standard energy credit and sets its stored charge to exactly the given value
        // through PowerHelper. Calls that pass one int, such as EnergyCredit(RNG.GetRandomInt(25,
        // 50)) in the fillers, land on this overload with a value that was already randomized.
        GameItem _item = DirectoryMaster.Item("energy_credit");
        PowerHelper.SetPowerSourceAt(_item, charge);
        return _item;
    }

    /// <summary>
    /// Uses the "energy_credit_ext" template. The default charge is 250, and FillEngineering passes
    /// a random 0–125 value instead.
    /// </summary>
    public static GameItem EnergyCreditExt(int charge=250){
        GameItem _item = DirectoryMaster.Item("energy_credit_ext");
        PowerHelper.SetPowerSourceAt(_item, charge);
        return _item;
    }

    /// <summary>
    /// Draws the charge from RNG.GetRandomInt(min, max) and otherwise matches the single-value
    /// overload.
    /// </summary>
    public static GameItem EnergyCredit(int min,int max){
        GameItem _item = DirectoryMaster.Item("energy_credit");
        PowerHelper.SetPowerSourceAt(_item, RNG.GetRandomInt(min, max));
        return _item;
    }

    /// <summary>
    /// Disposable cell with a default charge of 1000.
    /// </summary>
    public static GameItem BatteryDisposable(int charge=1000){
        GameItem _item = DirectoryMaster.Item("energy_credit_dis");
        PowerHelper.SetPowerSourceAt(_item, charge);
        return _item;
    }

    /// <summary>
    /// Random-charge variant of BatteryDisposable, drawing from RNG.GetRandomInt(min, max).
    /// </summary>
    public static GameItem BatteryDisposable(int min,int max){
        GameItem _item = DirectoryMaster.Item("energy_credit_dis");
        PowerHelper.SetPowerSourceAt(_item, RNG.GetRandomInt(min, max));
        return _item;
    }

    /// <summary>
    /// Current durability is random within min..max, while both bounds stay at
    /// WATER_FILTER_DURABILITY. For example, WaterFilter(100, 200) gives a filter at roughly
    /// 100–200 of 400.
    /// </summary>
    public static GameItem WaterFilter(int min, int max) {
        GameItem _filter = DirectoryMaster.Item("water_filter");
        DurabilityHelper.SetDurability(_filter, RNG.GetRandomInt(min, max), WATER_FILTER_DURABILITY, WATER_FILTER_DURABILITY);
        return _filter;
    }

    /// <summary>
    /// Sets current durability and both bounds to 400, so the filter starts full. FillService uses
    /// this overload.
    /// </summary>
    public static GameItem WaterFilter() {
        GameItem _filter = DirectoryMaster.Item("water_filter");
        DurabilityHelper.SetDurability(_filter, WATER_FILTER_DURABILITY, WATER_FILTER_DURABILITY, WATER_FILTER_DURABILITY);
        return _filter;
    }

    /// <summary>
    /// Calls the four-argument SetDurability overload with 100 in the first, third and fourth
    /// positions and the random draw in the second. It uses the same "water_filter" template as the
    /// real filters.
    /// </summary>
    public static GameItem FakeWaterFilter(int min, int max) {
        GameItem _filter = DirectoryMaster.Item("water_filter");
        DurabilityHelper.SetDurability(_filter, 100, RNG.GetRandomInt(min, max), 100, 100);
        return _filter;
    }

    /// <summary>
    /// Changes only the current durability, to a random value from RNG.GetRandomInt(15, 50). The
    /// item's other durability settings are left as the template has them. Registered in
    /// preBuiltItems as "portable_water_purifier_used".
    /// </summary>
    public static GameItem UsedPortableWaterPurifier() {
        GameItem _purifier = DirectoryMaster.Item("portable_water_purifier");
        DurabilityHelper.SetCurrentDurability(_purifier, RNG.GetRandomInt(15, 50));
        return _purifier;
    }

    /// <summary>
    /// The purity string is passed unchanged to IngotPurityHelper.SetPurity, and this method does
    /// not check it.
    /// </summary>
    public static GameItem RealIngotPurity(string purity) {
        GameItem _ingot = DirectoryMaster.Item("metal_ingot");
        IngotPurityHelper.SetPurity(_ingot, purity);
        return _ingot;
    }

    // ---- Loot Crates ---

    public static GameItem LootCrateEvidence() {
        // Each of the five public crate factories pairs a crate id (the crateFillers key) with the
        // box item template it is built on. Here the evidence filler goes into "evidence_box".
        return CreateLootCrate("loot_crate_evidence", "evidence_box");
    }

    public static GameItem LootCrateMedical() {
        return CreateLootCrate("loot_crate_medical", "med_box");
    }

    public static GameItem LootCrateSecurity() {
        return CreateLootCrate("loot_crate_security", "sec_box");
    }

    public static GameItem LootCrateService() {
        return CreateLootCrate("loot_crate_service", "service_box");
    }

    public static GameItem LootCrateEngineering() {
        return CreateLootCrate("loot_crate_engineering", "eng_box");
    }

    /// <summary>
    /// The order matters. The id tag is written first so later code can identify the crate. The
    /// spawn luck is stamped before filling because GetLuckMult reads the stamp. The filler adds
    /// its items before the lock is applied.
    /// </summary>
    private static GameItem CreateLootCrate(string crateId, string boxId) {
        GameItem _box = DirectoryMaster.Item(boxId);

        _box.ModifyTag(LOOT_CRATE_ID_STRING, state => state.Enable().SetString(crateId));
        LotteryHelper.StampSpawnLuck(_box);
        // GetLuckMult is called after StampSpawnLuck, so the multiplier always reflects the luck
        // just stamped on this box.
        crateFillers[crateId](_box, GetLuckMult(_box));
        // Locking comes last. TryRefillForBetterLuck later clears the inventory's add filter
        // before refilling and calls SetChildBehindLock afterwards.
        LockHelper.LockUpContainer(_box);

        return _box;
    }

    /// <summary>
    /// Turns the stamped luck into a multiplier of 1 + luck/100, using float division. Luck 0 gives
    /// 1.0, luck 25 gives 1.25 and luck −50 gives 0.5. A luck of −100 or lower makes the multiplier
    /// zero or negative.
    /// </summary>
    public static float GetLuckMult(GameItem crate) {
        int floorLuck = LotteryHelper.GetSpawnLuck(crate);
        return 1f + floorLuck / 100f;
    }

    /// <summary>
    /// Scales the listed chance by the luck multiplier before passing it to RNG.Roll. With a
    /// multiplier of 1.25, a chance of 20 becomes 25 and a chance of 75 becomes 93.75. At a
    /// multiplier of 1.5, 75 becomes 112.5, so the scaled value can go past 100.
    /// </summary>
    private static bool LuckRoll(int chance, float luckMult) {
        return RNG.Roll(chance * luckMult);
    }

    /// <summary>
    /// A null item is skipped, so factory calls that can come back null need no guard at the call
    /// site. When TryAcceptAll returns a nonzero result, the item passed in is destroyed. When it
    /// returns zero, the item is left with the crate.
    /// </summary>
    private static void TryAdd(GameItem crate, GameItem item) {
        if (item == null) return;
        if (GraphUtils.TryAcceptAll(crate, item) > 0) item.Destroy();
    }

    /// <summary>
    /// Does nothing to items that lack the crate id tag. On a crate it enables the scanned tag,
    /// which permanently stops TryRefillForBetterLuck from re-rolling that crate.
    /// </summary>
    public static void MarkCrateScanned(GameItem crate) {
        if (!crate.IsTag(LOOT_CRATE_ID_STRING)) return;
        crate.EnableTag(LOOT_CRATE_SCANNED_TAG);
    }

    /// <summary>
    /// Re-rolls a crate's contents when the player's current luck (HealthData.GetLuck) is higher
    /// than the luck stamped on the crate. It exits early for non-crates, scanned crates, ids with
    /// no filler, and crates whose contentWindow child is not a GameInventory.
    /// </summary>
    public static void TryRefillForBetterLuck(GameItem crate) {
        if (!crate.IsTag(LOOT_CRATE_ID_STRING)) return;
        if (crate.IsTag(LOOT_CRATE_SCANNED_TAG)) return;

        int newLuck  = HealthData.GetLuck();
        int stampedLuck = LotteryHelper.GetSpawnLuck(crate);
        // Only a strictly higher luck triggers a refill. Equal or lower luck keeps the original
        // roll, so a refill can never make a crate worse. For example, stamped 10 and current 10
        // returns here, while current 11 continues.
        if (newLuck <= stampedLuck) return;

        string crateId = crate.GetTagReadonly(LOOT_CRATE_ID_STRING).GetString();
        if (!crateFillers.ContainsKey(crateId)) return;

        // The null-conditional access together with the type pattern makes a missing window, a
        // missing child or a child of another type all return here, before anything is destroyed.
        if (crate.contentWindow?.child is not GameInventory inventory) return;

        // ToList takes a snapshot first, so the loop does not walk the live childItems collection
        // while Destroy changes it.
        foreach (GameItem child in inventory.childItems.ToList())
            child.Destroy();
        // Clearing mayInventoryAddItemFunc means no add filter is consulted while the filler
        // places its items. SetChildBehindLock runs after the refill.
        inventory.mayInventoryAddItemFunc = null;

        // The new luck must be stamped before GetLuckMult is called on the next line, because that
        // method reads the stamp. The stored value then also becomes the baseline for any later
        // refill comparison.
        LotteryHelper.SetSpawnLuck(crate, newLuck);
        crateFillers[crateId](crate, GetLuckMult(crate));
        LockHelper.SetChildBehindLock(crate);
        Debug.Log("Loot crate " + crateId + " refilled at unlock with luck " + newLuck);
    }

    /// <summary>
    /// Every line is an independent roll. Repeated lines for the same id give separate chances at
    /// duplicates: the four dream_dust lines at 50 each can add anywhere from zero to four. Items
    /// are only constructed when their roll succeeds, because the factory call sits inside the
    /// TryAdd argument.
    /// </summary>
    private static void FillEvidence(GameItem gameItem, float luckMult) {
        if (LuckRoll(20, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("current_converter"));
        if (LuckRoll(4, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("skincare_cream"));
        if (LuckRoll(6, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("bottled_water_premium"));
        if (LuckRoll(4, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("neuroactive_perfume"));
        if (LuckRoll(6, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("pheromone_perfume"));
        if (LuckRoll(6, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("turbo_booster_adv"));
        if (LuckRoll(6, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("blue_blood_bag"));
        if (LuckRoll(15, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("scav_token"));
        if (LuckRoll(6, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("water_filter_adv"));
        if (LuckRoll(3, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("portable_water_purifier"));
        // Uses CreateRealCounterfeitInjector, so the item carries a counterfeit state and a
        // matching counterfeit feature.
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, CreateRealCounterfeitInjector());
        if (LuckRoll(35, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("pink_alt_injector"));
        if (LuckRoll(35, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("pink_alt_injector"));
        if (LuckRoll(5, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("bottled_water_premium"));
        // Both handmade guns here are created in Poor condition, not the factories' Good default.
        if (LuckRoll(12, luckMult))  TryAdd(gameItem, CreateHeavyHandmadeGun(ItemFeatureList.EquipmentCondition.Poor));
        if (LuckRoll(12, luckMult))  TryAdd(gameItem, CreateHandmadeGun(ItemFeatureList.EquipmentCondition.Poor));
        // The cassette factory's result is checked for null before TryAdd is called.
        if (LuckRoll(15, luckMult))  { var cas = StartingPerkContent.CreateUnownedDegradedCassette(); if (cas != null) TryAdd(gameItem, cas); }
        if (LuckRoll(15, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("kitchen_knife"));
        if (LuckRoll(12, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("combat_knife"));
        if (LuckRoll(15, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("glass_shard_shiv"));
        if (LuckRoll(15, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("kitchen_cleaver"));
        if (LuckRoll(12, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("hatchet"));
        if (LuckRoll(15, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("pipe_weapon"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("pink_injector"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("raw_meat"));
        if (LuckRoll(15, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("sec_keycard"));
        if (LuckRoll(20, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("med_keycard"));
        if (LuckRoll(20, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("eng_keycard"));
        if (LuckRoll(10, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("cmd_keycard"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("common_chemical"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("common_chemical"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("restricted_chemical"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("common_electronic"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("scratcher"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("processed_cheese"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("unlicensed_phagimycin_pill"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("unlicensed_phagimycin_pill"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("unlicensed_phagimycin_pill"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("unlicensed_phagimycin_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("dream_dust"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("dream_dust"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("dream_dust"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("dream_dust"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("zyanide_pill"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("zyanide_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("fanta_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("fanta_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("fanta_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("fanta_pill"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("small_pistol_ammo"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("small_pistol_ammo_p"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("small_pistol_ammo_nl"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("heavy_pistol_ammo"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("heavy_pistol_ammo_p"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("heavy_pistol_ammo_nl"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("nudka"));
        // The && checks LuckRoll first, so the roll is made and the RNG advances even while the
        // winemaker is locked. The yeast is only created when both conditions hold.
        if (LuckRoll(50, luckMult) && NetworkUpgrade.IsWinemakerUnlocked()) TryAdd(gameItem, DirectoryMaster.Item("wine_yeast_red"));
        if (LuckRoll(50, luckMult) && NetworkUpgrade.IsWinemakerUnlocked()) TryAdd(gameItem, DirectoryMaster.Item("wine_yeast_red"));
    }

    /// <summary>
    /// Most lines are scaled rolls, but the genuine injector and the energy credit (25–50 charge)
    /// are added without any roll. Every medical crate therefore receives those two items, whatever
    /// the luck.
    /// </summary>
    private static void FillMedical(GameItem gameItem, float luckMult) {
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("med_keycard"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("med_keycard"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("black_injector"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("black_injector"));
        // Unconditional. The injector is built by CreateRealGenuineInjector, so its real and
        // displayed conditions are both Genuine.
        TryAdd(gameItem, CreateRealGenuineInjector());
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("surgery_tool"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("common_chemical"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("common_chemical"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("common_chemical"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("restricted_chemical"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("common_medical"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("salve"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("rubbing_alcohol"));
        // The charge is drawn first and then passed to the single-value EnergyCredit overload.
        // Luck does not affect this amount.
        TryAdd(gameItem, EnergyCredit(RNG.GetRandomInt(25, 50)));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("bandage_item"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("bandage_item"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("bandage_item"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("bandage_item"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("blood_bag"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("blue_blood_bag"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("galaxy_blend"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("galaxy_blend"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("hemostatic_bandage_item"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("hemostatic_bandage_item"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("pink_injector"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("pink_injector"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("pink_injector"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("phagimycin_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("phagimycin_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("phagimycin_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("phagimycin_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("phagimycin_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("fanta_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("fanta_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("fanta_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("smelling_salt"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("smelling_salt"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("smelling_salt"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("birth_control_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("birth_control_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("birth_control_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("caffeine_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("caffeine_pill"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("caffeine_pill"));
    }

    /// <summary>
    /// Security crates always receive an energy credit with 50–100 charge. Every other entry
    /// depends on a scaled roll.
    /// </summary>
    private static void FillSecurity(GameItem gameItem, float luckMult) {
        if (LuckRoll(20, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("glock_receiver"));
        if (LuckRoll(20, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("stun_gun"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("tazer"));
        if (LuckRoll(20, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("current_converter"));
        // Unconditional, like the credit in FillMedical, but with a higher charge range.
        TryAdd(gameItem, EnergyCredit(RNG.GetRandomInt(50, 100)));
        if (LuckRoll(35, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("stun_baton"));
        if (LuckRoll(35, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("stun_baton"));
        if (LuckRoll(35, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("combat_knife"));
        if (LuckRoll(35, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("combat_knife"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("pink_injector"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("pink_injector"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("pink_injector"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("sec_keycard"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("sec_keycard"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("flashbang_grenade"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("flashbang_grenade"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("flashlight"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("smoke_grenade"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("smoke_grenade"));
        if (LuckRoll(55, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("heavy_pistol_ammo"));
        if (LuckRoll(55, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("heavy_pistol_ammo_p"));
        if (LuckRoll(55, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("heavy_pistol_ammo_nl"));
        if (LuckRoll(55, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("heavy_pistol_ammo"));
        if (LuckRoll(55, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("heavy_pistol_ammo_p"));
        if (LuckRoll(55, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("heavy_pistol_ammo_nl"));
        if (LuckRoll(55, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("topical_bandage_item"));
        if (LuckRoll(55, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("topical_bandage_item"));
    }

    /// <summary>
    /// The service filler mixes scaled rolls with two unconditional table spawns at the end. The
    /// cassette at the top is checked for null before it is added.
    /// </summary>
    private static void FillService(GameItem gameItem, float luckMult) {
        if (LuckRoll(20, luckMult)) { var cas = StartingPerkContent.CreateUnownedDegradedCassette(); if (cas != null) TryAdd(gameItem, cas); }
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("current_converter"));
        if (LuckRoll(8, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("neuroactive_perfume"));
        if (LuckRoll(66, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("ser_keycard"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("ser_keycard"));
        if (LuckRoll(15, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("aquascan"));
        if (LuckRoll(15, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("uv_filter"));
        if (LuckRoll(12, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("water_filter_adv"));
        if (LuckRoll(8, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("portable_water_purifier"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("toilet_paper"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("toilet_paper"));
        if (LuckRoll(15, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("toilet_paper"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("processed_cheese"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("toothpaste"));
        // These filters come from WaterFilter(), so each one starts at full durability of 400.
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, WaterFilter());
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, WaterFilter());
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, WaterFilter());
        // Nested factories: the packet, strip box and tablet box are each filled before TryAdd
        // places them, so one successful roll adds a whole container together with its contents.
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, FullNutrifruitSeedPacket());
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, FullWaterTestStripBox());
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, FullWaterPurificationTabletBox());
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, EnergyCredit(100));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, EnergyCredit(33));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("box_cutter"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("kitchen_knife"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("hatchet"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("paper_towel"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("paper_towel"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("shampoo"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("shampoo"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("caffeine_pill"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("caffeine_pill"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("caffeine_pill"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("kotton_seed"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("kotton_seed"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("kotton_seed"));
        if (LuckRoll(75, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("hydroreed_seed"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("hydroreed_seed"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("module_bay_expansion_kit"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("nutrient_tablet"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("nutrient_tablet"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("nutrient_tablet"));
        // These two table spawns run on every fill without a roll. If ItemSpawner returns null,
        // TryAdd skips it.
        TryAdd(gameItem, ItemSpawner.SpawnFromTable("packedFoodTable"));
        TryAdd(gameItem, ItemSpawner.SpawnFromTable("packedFoodTable"));
    }

    /// <summary>
    /// Engineering crates always receive a 100-charge credit and an extended credit with 0–125
    /// charge. A third credit with 0–100 charge is added on a 50 roll, and a charge of zero is
    /// possible there.
    /// </summary>
    private static void FillEngineering(GameItem gameItem, float luckMult) {
        if (LuckRoll(12, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("energy_credit_breeder"));
        if (LuckRoll(4, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("system_capped_neural_core"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("module_bay_expansion_kit"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("module_bay_expansion_kit"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("current_converter"));
        TryAdd(gameItem, EnergyCredit(100));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, EnergyCredit(RNG.GetRandomInt(0, 100)));
        TryAdd(gameItem, EnergyCreditExt(RNG.GetRandomInt(0, 125)));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("screwdriver"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("wire_cutter"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("crowbar"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("welder"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("module_extractor"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("module_extractor"));
        if (LuckRoll(12, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("module_extractor_advanced"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("turbo_booster"));
        if (LuckRoll(25, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("turbo_booster"));
        if (LuckRoll(8, luckMult))   TryAdd(gameItem, DirectoryMaster.Item("turbo_booster_adv"));
        if (LuckRoll(12, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("advanced_flux_agent"));
        if (LuckRoll(15, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("furnace_module_blast"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("eng_keycard"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("eng_keycard"));
        // These items are spawned by string id through ItemSpawner instead of the local factory
        // methods, so their construction follows whatever that spawner maps the ids to.
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, ItemSpawner.Spawn("random_performance_module"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, ItemSpawner.Spawn("random_efficiency_module"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, ItemSpawner.Spawn("random_quality_module"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, ItemSpawner.Spawn("random_node"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, ItemSpawner.Spawn("random_node"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, ItemSpawner.Spawn("system_module_overclock"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, ItemSpawner.Spawn("system_module_eco"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, ItemSpawner.Spawn("system_module_fineness"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("common_electronic"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("common_electronic"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("common_electronic"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("nuts_metal"));
        if (LuckRoll(33, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("nuts_metal"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("flux_agent"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("flux_agent"));
        if (LuckRoll(50, luckMult))  TryAdd(gameItem, DirectoryMaster.Item("flux_agent"));
    }

    /// <summary>
    /// A fixed kit with no randomness: three hemostatic bandages, one pink injector, two phagimycin
    /// pills, one smelling salt, rubbing alcohol, salve and two pure white injectors, each offered
    /// separately. The results of TryAcceptAll are not checked.
    /// </summary>
    public static GameItem Medkit() {
        GameItem _medkit = DirectoryMaster.Item("firstaid_box");

        GraphUtils.TryAcceptAll(_medkit, DirectoryMaster.Item("hemostatic_bandage_item"));
        GraphUtils.TryAcceptAll(_medkit, DirectoryMaster.Item("hemostatic_bandage_item"));

        GraphUtils.TryAcceptAll(_medkit, DirectoryMaster.Item("pink_injector"));
        GraphUtils.TryAcceptAll(_medkit, DirectoryMaster.Item("phagimycin_pill"));
        GraphUtils.TryAcceptAll(_medkit, DirectoryMaster.Item("phagimycin_pill"));

        GraphUtils.TryAcceptAll(_medkit, DirectoryMaster.Item("smelling_salt"));
        GraphUtils.TryAcceptAll(_medkit, DirectoryMaster.Item("hemostatic_bandage_item"));
        GraphUtils.TryAcceptAll(_medkit, DirectoryMaster.Item("rubbing_alcohol"));
        GraphUtils.TryAcceptAll(_medkit, DirectoryMaster.Item("salve"));
        GraphUtils.TryAcceptAll(_medkit, DirectoryMaster.Item("pure_white_injector"));
        GraphUtils.TryAcceptAll(_medkit, DirectoryMaster.Item("pure_white_injector"));

        return _medkit;
    }

    /// <summary>
    /// The five cigarette factories combine an internal state (SetGenuine, SetConterfeit or
    /// SetConterfeitStory) with an item feature. This one pairs the genuine state with the
    /// authenticity feature, so the two agree.
    /// </summary>
    public static GameItem GenuineCigarette() {
        GameItem _packetRedCigarette = DirectoryMaster.Item("packet_red_cigarette");
        InsCigaretteHelper.SetGenuine(_packetRedCigarette);
        _packetRedCigarette.AddItemFeature(ItemFeatureList.CigaretteAuthenticity());
        return _packetRedCigarette;
    }

    /// <summary>
    /// Counterfeit state paired with the authenticity feature. The feature does not match the
    /// state.
    /// </summary>
    public static GameItem FakeCigarette() {
        GameItem _packetRedCigarette = DirectoryMaster.Item("packet_red_cigarette");
        InsCigaretteHelper.SetConterfeit(_packetRedCigarette);
        _packetRedCigarette.AddItemFeature(ItemFeatureList.CigaretteFakeAuthenticity());
        return _packetRedCigarette;
    }

    /// <summary>
    /// Counterfeit state paired with the counterfeit feature, so the two agree.
    /// </summary>
    public static GameItem CounterfeitCigarette() {
        GameItem _packetRedCigarette = DirectoryMaster.Item("packet_red_cigarette");
        InsCigaretteHelper.SetConterfeit(_packetRedCigarette);
        _packetRedCigarette.AddItemFeature(ItemFeatureList.CigaretteCounterfeit());
        return _packetRedCigarette;
    }

    /// <summary>
    /// Genuine state paired with the counterfeit feature. The feature does not match the state.
    /// </summary>
    public static GameItem FakeCounterfeitCigarette() {
        GameItem _packetRedCigarette = DirectoryMaster.Item("packet_red_cigarette");
        InsCigaretteHelper.SetGenuine(_packetRedCigarette);
        _packetRedCigarette.AddItemFeature(ItemFeatureList.CigaretteFakeCounterfeit());
        return _packetRedCigarette;
    }

    /// <summary>
    /// Uses SetConterfeitStory for the state and the authenticity feature, the same feature
    /// FakeCigarette uses.
    /// </summary>
    public static GameItem FakeCigaretteStory() {
        GameItem _packetRedCigarette = DirectoryMaster.Item("packet_red_cigarette");
        InsCigaretteHelper.SetConterfeitStory(_packetRedCigarette);
        _packetRedCigarette.AddItemFeature(ItemFeatureList.CigaretteFakeAuthenticity());
        return _packetRedCigarette;
    }

    public static GameItem RandomCigarette() {
        // The draw from 0..100 is made once, and the table used depends on whether visual
        // inspection has been introduced in PlayerStore. Before that, 0–30 gives a genuine pack
        // and anything higher gives a counterfeit, with features matching in both cases. After
        // that, four bands apply, and two of them pair the state with a feature that does not
        // match it.
        GameItem _packetRedCigarette = DirectoryMaster.Item("packet_red_cigarette");
        int num = RNG.GetRandomInt(0, 100);
        if (!PlayerStore.Instance.isVisualInspectionIntroduced)
        {
            if (num <= 30)
            {
                Debug.Log("Creating Genuine");
                InsCigaretteHelper.SetGenuine(_packetRedCigarette);
                _packetRedCigarette.AddItemFeature(ItemFeatureList.CigaretteAuthenticity());
            }
            else
            {
                Debug.Log("Creating Counterfeit");
                InsCigaretteHelper.SetConterfeit(_packetRedCigarette);
                _packetRedCigarette.AddItemFeature(ItemFeatureList.CigaretteCounterfeit());
            }
        }
        else if (num <= 20)
        {
            // Band 0–20: counterfeit state with the counterfeit feature.
            InsCigaretteHelper.SetConterfeit(_packetRedCigarette);
            _packetRedCigarette.AddItemFeature(ItemFeatureList.CigaretteCounterfeit());
        }
        else if (num <= 60)
        {
            // Band 21–60: counterfeit state with the authenticity feature, the same combination as
            // FakeCigarette.
            InsCigaretteHelper.SetConterfeit(_packetRedCigarette);
            _packetRedCigarette.AddItemFeature(ItemFeatureList.CigaretteFakeAuthenticity());
        }
        else if (num <= 90)
        {
            // Band 61–90: genuine state with the authenticity feature.
            InsCigaretteHelper.SetGenuine(_packetRedCigarette);
            _packetRedCigarette.AddItemFeature(ItemFeatureList.CigaretteAuthenticity());
        }
        else
        {
            // Anything above 90: genuine state with the counterfeit feature, the same combination
            // as FakeCounterfeitCigarette.
            InsCigaretteHelper.SetGenuine(_packetRedCigarette);
            _packetRedCigarette.AddItemFeature(ItemFeatureList.CigaretteFakeCounterfeit());
        }
        return _packetRedCigarette;
    }

    public static GameItem CreatePlasmaFull(int customerValue){
        // Initializes the plasma item and then sets both unitValue and the default appraisal to
        // customerValue. No variant init runs, unlike CreatePlasmaRandom.
        GameItem _plasmaFuel = DirectoryMaster.Item("plasma_fuel");
        PlasmaHelper.InitPlasmaItem(_plasmaFuel);
        _plasmaFuel.unitValue = customerValue;
        AppraisalHelper.SetDefaultAppraisalValue(_plasmaFuel, customerValue);

        return _plasmaFuel;
    }

    public static GameItem CreatePlasmaRandom(int customerValue){
        // InitPlasmaItem runs first. One variant init is chosen by a cascade of rolls, and the
        // appraisal is written only after that init.
        GameItem _plasmaFuel = DirectoryMaster.Item("plasma_fuel");
        PlasmaHelper.InitPlasmaItem(_plasmaFuel);
        _plasmaFuel.unitValue = customerValue;

        // Each later branch is only reached when every earlier roll fails, so its real share is
        // smaller than its number. Reading the numbers as percentages: lab 6%, LL 0.94×25 ≈ 23.5%,
        // then about 14.1% and 11.3% for the next two, and the remaining ~45% goes to
        // InitRandomPlasma.
        if(RNG.Roll(6)){
            PlasmaHelper.InitLabPlasma(_plasmaFuel);
        }else if(RNG.Roll(25)){
            PlasmaHelper.InitLLPlasma(_plasmaFuel);
        }else if(RNG.Roll(20)){
            PlasmaHelper.InitRepublicPlasma(_plasmaFuel);
        }else if(RNG.Roll(20)){
            PlasmaHelper.InitZhongHuaPlasma(_plasmaFuel);
        }else{  
            PlasmaHelper.InitRandomPlasma(_plasmaFuel);
        }

        // Written after the variant init, so whatever that init changes, the default appraisal
        // ends up equal to customerValue.
        AppraisalHelper.SetDefaultAppraisalValue(_plasmaFuel, customerValue);

        return _plasmaFuel;
    }

    public static GameItem CreateRibwichRandom(){
        // Init runs before the variant, then one variant is chosen by a cascade of rolls. As with
        // the plasma, each later branch is only tried when the earlier rolls fail, and
        // InitCorrectNormal is the fallback.
        GameItem _ribwich = DirectoryMaster.Item("ribwich");
        RibwichHelper.Init(_ribwich);

        if(RNG.Roll(10)){
            RibwichHelper.InitOpened(_ribwich);
        }else if(RNG.Roll(15)){
            RibwichHelper.InitCounterfeit(_ribwich);
        }else if(RNG.Roll(5)){
            RibwichHelper.InitCorrectDoubleMeat(_ribwich);
        }else if(RNG.Roll(15)){
            RibwichHelper.InitCorrectDeluxeEdition(_ribwich);
        }else{
            RibwichHelper.InitCorrectNormal(_ribwich);
        }

        return _ribwich;
    }

    public static GameItem CreateHandRandom(){
        // InitAppHandItem runs before the variant. Three rolls of 10, 20 and 25 are tried in
        // order, and InitRandom is the fallback when all three fail.
        GameItem _hand = DirectoryMaster.Item("hand");
        AppHandHelper.InitAppHandItem(_hand);

        if(RNG.Roll(10)){
            AppHandHelper.InitPremium(_hand);
        }else if(RNG.Roll(20)){
            AppHandHelper.InitCombat(_hand);
        }else if(RNG.Roll(25)){
            AppHandHelper.InitJunk(_hand);
        }else{
            AppHandHelper.InitRandom(_hand);
        }

        return _hand;
    }

    public static GameItem CreateStamp(){
        // Calls InsStampHelper.Init and adds the authenticity feature. Neither SetGenuine nor
        // SetCounterfeit is called, so no amount is set here.
        GameItem _gameItem = DirectoryMaster.Item("food_stamp");
        InsStampHelper.Init(_gameItem);
        _gameItem.AddItemFeature(ItemFeatureList.StampAuthenticity());

        return _gameItem;
    }

    public static GameItem CreateFakeStamp(){
        // Builds a counterfeit stamp with a random amount, shown with the authenticity-looking
        // feature StampFakeAuthenticity.
        GameItem _gameItem = DirectoryMaster.Item("food_stamp");

        // Starts at 40, then four independent rolls each overwrite the amount when they succeed,
        // so the last successful roll wins. For example, if the 33 roll succeeds, the 25 roll
        // fails, the 20 roll succeeds and the 15 roll fails, the amount ends at 160.
        int _amount = 40;
        if (RNG.Roll(33)){
            _amount = 80;
        }
        if (RNG.Roll(25)){
            _amount = 120;
        }
        if (RNG.Roll(20)){
            _amount = 160;
        }
        if (RNG.Roll(15)){
            _amount = 200;
        }

        // Init runs before SetCounterfeit, so the amount is applied to a stamp that has already
        // been initialized.
        InsStampHelper.Init(_gameItem);
        InsStampHelper.SetCounterfeit(_gameItem, _amount);
        _gameItem.AddItemFeature(ItemFeatureList.StampFakeAuthenticity());

        return _gameItem;
    }

    public static GameItem CreateRealStamp(){
        // Uses the same amount ladder as CreateFakeStamp, then marks the stamp genuine and adds
        // the matching authenticity feature.
        GameItem _gameItem = DirectoryMaster.Item("food_stamp");

        int _amount = 40;
        if (RNG.Roll(33)){
            _amount = 80;
        }
        if (RNG.Roll(25)){
            _amount = 120;
        }
        if (RNG.Roll(20)){
            _amount = 160;
        }
        if (RNG.Roll(15)){
            _amount = 200;
        }

        InsStampHelper.Init(_gameItem);
        InsStampHelper.SetGenuine(_gameItem, _amount);
        _gameItem.AddItemFeature(ItemFeatureList.StampAuthenticity());

        return _gameItem;
    }

    public static GameItem CreateRealStamp(int amount){
        // Fixed-amount genuine stamp. The amount is passed through without any range check.
        GameItem _gameItem = DirectoryMaster.Item("food_stamp");

        InsStampHelper.Init(_gameItem);
        InsStampHelper.SetGenuine(_gameItem, amount);
        _gameItem.AddItemFeature(ItemFeatureList.StampAuthenticity());

        return _gameItem;
    }

    public static GameItem CreateRealStamp80(){
        // Same as CreateRealStamp(80). The amount is fixed at 80.
        GameItem _gameItem = DirectoryMaster.Item("food_stamp");

        int _amount = 80;

        InsStampHelper.Init(_gameItem);
        InsStampHelper.SetGenuine(_gameItem, _amount);
        _gameItem.AddItemFeature(ItemFeatureList.StampAuthenticity());

        return _gameItem;
    }

    public static GameItem CreateRealGenuineInjector(){
        // The "Real" injector factories pass the same condition as both arguments of
        // InjectorFeature, so the displayed condition always matches the item that
        // InsInjectorHelper created.
        GameItem _gameItem = InsInjectorHelper.CreateRealInjector();
        _gameItem.AddItemFeature(ItemFeatureList.InjectorFeature(ItemFeatureList.InjectorConditionType.Genuine, ItemFeatureList.InjectorConditionType.Genuine));
        return _gameItem;
    }

    public static GameItem CreateRealExpiredInjector(){
        GameItem _gameItem = InsInjectorHelper.CreateExpiredInjector();
        _gameItem.AddItemFeature(ItemFeatureList.InjectorFeature(ItemFeatureList.InjectorConditionType.Expired, ItemFeatureList.InjectorConditionType.Expired));
        return _gameItem;
    }

    public static GameItem CreateRealCounterfeitInjector(){
        GameItem _gameItem = InsInjectorHelper.CreateCounterfeit();
        _gameItem.AddItemFeature(ItemFeatureList.InjectorFeature(ItemFeatureList.InjectorConditionType.Counterfeit, ItemFeatureList.InjectorConditionType.Counterfeit));
        return _gameItem;
    }

    public static GameItem CreateRealUnusableInjector(){
        GameItem _gameItem = InsInjectorHelper.CreateUnusableInjector();
        _gameItem.AddItemFeature(ItemFeatureList.InjectorFeature(ItemFeatureList.InjectorConditionType.Unusable, ItemFeatureList.InjectorConditionType.Unusable));
        return _gameItem;
    }


    /// <summary>
    /// The real argument chooses which InsInjectorHelper factory builds the item, and both
    /// arguments go into the feature. Any value other than Genuine, Expired or Counterfeit falls
    /// into the unusable branch. For example, CreateInjector(Genuine, Expired) gives an expired
    /// injector whose feature also records Genuine.
    /// </summary>
    public static GameItem CreateInjector(ItemFeatureList.InjectorConditionType fake, ItemFeatureList.InjectorConditionType real){
        GameItem _gameItem;

        if (real == ItemFeatureList.InjectorConditionType.Genuine){
            _gameItem = InsInjectorHelper.CreateRealInjector();
        }else if(real == ItemFeatureList.InjectorConditionType.Expired){
            _gameItem = InsInjectorHelper.CreateExpiredInjector();
        }else if(real ==  ItemFeatureList.InjectorConditionType.Counterfeit){
            _gameItem = InsInjectorHelper.CreateCounterfeit();
        }else{
            _gameItem = InsInjectorHelper.CreateUnusableInjector();
        }

        _gameItem.AddItemFeature(ItemFeatureList.InjectorFeature(fake, real));

        return _gameItem;
    }

    /// <summary>
    /// The first argument is always Genuine, and the real condition comes from a cascade: roll 20
    /// gives Expired, then 25 gives Unusable, then 30 gives Counterfeit, and Genuine is the
    /// fallback. Each return ends the method, so later rolls only happen when the earlier ones
    /// fail.
    /// </summary>
    public static GameItem CreateRandomInjector(){
        if (RNG.Roll(20)){
            return CreateInjector(ItemFeatureList.InjectorConditionType.Genuine, ItemFeatureList.InjectorConditionType.Expired);
        }
        if (RNG.Roll(25)){
            return CreateInjector(ItemFeatureList.InjectorConditionType.Genuine, ItemFeatureList.InjectorConditionType.Unusable);
        }
        if (RNG.Roll(30)){
            return CreateInjector(ItemFeatureList.InjectorConditionType.Genuine, ItemFeatureList.InjectorConditionType.Counterfeit);
        }

        return CreateInjector(ItemFeatureList.InjectorConditionType.Genuine, ItemFeatureList.InjectorConditionType.Genuine);
    }

    public static GameItem CreateRandomStamp(){
        // A single roll of 75 chooses between CreateRealStamp and CreateFakeStamp, and each of
        // those then rolls its own amount ladder.
        if (RNG.Roll(75)){
            return CreateRealStamp();
        }else{
            return CreateFakeStamp();
        }
    }

    public static GameItem CreateAgeWell(){
        // The machine factories from here to CreateDealMaker share one pattern: create the
        // machine, ask its Machine class for a note, and offer that note to the machine with
        // TryAcceptAll. The result of the offer is not checked.
        GameItem _ageWell = DirectoryMaster.Item("wine_rack");
        
        GameItem _winePress = MachineWineRack.CreateNote();

        GraphUtils.TryAcceptAll(_ageWell, _winePress);

        return _ageWell;
    }

    public static GameItem CreateWaterPurifier(){
        // Purifier version of the same pattern, with the note from MachinePurifier.CreateNote.
        GameItem _purifier = DirectoryMaster.Item("water_purifier");
        
        GameItem _purifierNote = MachinePurifier.CreateNote();

        GraphUtils.TryAcceptAll(_purifier, _purifierNote);

        return _purifier;
    }

    public static GameItem CreateHydroponic(){
        // Hydroponic version. CreateOldHydroponic1 builds on this method, so its result starts
        // with this note inside.
        GameItem _hydroponic = DirectoryMaster.Item("hydroponic");
        
        GameItem _hydroponicNote = MachineHydroponic.CreateNote();

        GraphUtils.TryAcceptAll(_hydroponic, _hydroponicNote);

        return _hydroponic;
    }

    public static GameItem CreateDnaManipulator(){
        GameItem _dnaManipulator = DirectoryMaster.Item("plant_dna_manipulator");
        
        GameItem _dnaManipulatorNote = MachineDnaManipulator.CreateNote();

        GraphUtils.TryAcceptAll(_dnaManipulator, _dnaManipulatorNote);

        return _dnaManipulator;
    }

    public static GameItem CreatePrinter() {
        // Printer version. CreateOldGunPrinter wraps this result with SetShabby.
        GameItem _printer = DirectoryMaster.Item("printer");

        GameItem _printerNote = MachinePrinter.CreateNote();

        GraphUtils.TryAcceptAll(_printer, _printerNote);

        return _printer;
    }

    public static GameItem CreateMoistureFarm() {
        GameItem _moistureFarm = DirectoryMaster.Item("moisture_farm");

        GameItem _moistureFarmNote = MachineMoistureFarm.CreateNote();

        GraphUtils.TryAcceptAll(_moistureFarm, _moistureFarmNote);

        return _moistureFarm;
    }

    public static GameItem CreateFurnace() {
        GameItem _furnace = DirectoryMaster.Item("furnace");

        GameItem _furnaceNote = MachineFurnace.CreateNote();

        GraphUtils.TryAcceptAll(_furnace, _furnaceNote);

        return _furnace;
    }

    public static GameItem CreateAlarm() {
        GameItem _alarm = DirectoryMaster.Item("security_alarm");

        GameItem _alarmNote = MachineAlarm.CreateNote();

        GraphUtils.TryAcceptAll(_alarm, _alarmNote);

        return _alarm;
    }

    public static GameItem CreateProjector() {
        GameItem _projector = DirectoryMaster.Item("mirage_projector");

        GameItem _projectorNote = MachineProjector.CreateNote();

        GraphUtils.TryAcceptAll(_projector, _projectorNote);

        return _projector;
    }

    public static GameItem CreateDealMaker() {
        GameItem _dealMaker = DirectoryMaster.Item("deal_maker");

        GameItem _dealMakerNote = MachineDealMaker.CreateNote();

        GraphUtils.TryAcceptAll(_dealMaker, _dealMakerNote);

        return _dealMaker;
    }


    public static GameItem CreateEvaporator(int powerCellCapacity = 0){

        // The note is always offered. An energy credit with exactly powerCellCapacity charge is
        // added only when the argument is nonzero, so the default of 0 gives an evaporator with no
        // cell, while any nonzero value, including a negative one, adds one.
        GameItem _evaporator = DirectoryMaster.Item("evaporator");

        GameItem _evaporatorSlip = MachineEvaporator.CreateNote();
        GraphUtils.TryAcceptAll(_evaporator, _evaporatorSlip);

        if(powerCellCapacity != 0){
            GraphUtils.TryAcceptAll(_evaporator, EnergyCredit(powerCellCapacity));
        }

        return _evaporator;
    }

    /// <summary>
    /// Writes four tags: title, body, signature and font. Empty strings are still written, with
    /// each tag enabled, so a note with no title still carries an enabled HANDNOTE_TITLE holding
    /// "".
    /// </summary>
    public static GameItem CreateHandnote(
        string body,
        string title = "",
        string sign = "",
        int    font = 1)
    {
        GameItem note = DirectoryMaster.Item("handnote");

        note.ModifyTag("HANDNOTE_TITLE", state => state.Enable().SetString(title));
        note.ModifyTag("HANDNOTE_BODY",  state => state.Enable().SetString(body));
        note.ModifyTag("HANDNOTE_SIGN",  state => state.Enable().SetString(sign));
        note.ModifyTag("HANDNOTE_FONT",  state => state.Enable().SetInt(font));

        return note;
    }

    /// <summary>
    /// Joins the lines with single spaces into one body. An empty list gives an empty body, while a
    /// null list throws ArgumentNullException from string.Join.
    /// </summary>
    public static GameItem CreateHandNoteFromList(
        List<string> lines,
        string title = "",
        string sign = "",
        int    font = 1)
    {
        return CreateHandnote(string.Join(" ", lines), title, sign, font);
    }

    public static GameItem CreateRandomGhostwaterThreatNote()
    {
        // Picks one entry from ThreatMessages using GetRandomIntExculsive(0, Length) and passes it
        // as the body. Title, signature and font keep CreateHandnote's defaults.
        return CreateHandnote(
            ThreatMessages[RNG.GetRandomIntExculsive(0, ThreatMessages.Length)]);
    }
    
    public static GameItem CreateRandomAmmoThreatNote()
    {
        // Same selection over the ammo pool, which holds a single key.
        return CreateHandnote(
            AmmoThreatMessages[RNG.GetRandomIntExculsive(0, AmmoThreatMessages.Length)]);
    }

    public static GameItem CreateSecretAdmirerNote()
    {
        // Same selection over SecretAdmirerMessages, with CreateHandnote's defaults for everything
        // but the body.
        return CreateHandnote(SecretAdmirerMessages[RNG.GetRandomIntExculsive(0, SecretAdmirerMessages.Length)]);
    }

    /// <summary>
    /// Localizes the base item name first and passes it as the argument to the localized size
    /// pattern. For example, the "item_size_small_of" mechanic string is formatted with the
    /// localized nutrifruit name.
    /// </summary>
    private static string SizedName(string sizeKey, string baseKey) {
        return LocHelper.GetLocalizedMechanic(sizeKey, LocHelper.GetLocalizedItem(baseKey));
    }

    public static GameItem CreateNutrifruitNormal(){
        // Sets only a localized name and a unitValue of 12. Sprite, composition, calories and
        // genetics stay as the "nutrifruit" template defines them.
        GameItem _item = DirectoryMaster.Item("nutrifruit");
        _item.name = LocHelper.GetLocalizedItem("item_nutrifruit_name");
        _item.unitValue = 12;
        return _item;
    }

    // 144 Cal
    public static GameItem CreateNutrifruitSmall(){
        // The sized variants replace the sprite, set a potato composition and a calorie count, and
        // apply the seed's factory genetics. Values grow with size: small 8, normal 12, large 18,
        // huge 32.
        GameItem _item = DirectoryMaster.Item("nutrifruit");
        _item.name = SizedName("item_size_small_of", "item_nutrifruit_name");
        _item.unitValue = 8;
        _item.SetSpriteAndShape("Items/items_hydroponic_plant", "nutrifruit_s");
        ChemicalCompositionHelper.SetPotatoComposition(_item, 150f);
        FoodItemHelper.SetCalories(_item, 144);
        PlantGeneticsHelper.ApplyFactoryGenetics(_item, "nutrifruit_seed");
        return _item;
    }

    // 384 Cal
    public static GameItem CreateNutrifruitLarge(){
        GameItem _item = DirectoryMaster.Item("nutrifruit");
        _item.name = SizedName("item_size_large_of", "item_nutrifruit_name");
        _item.unitValue = 18;
        _item.SetSpriteAndShape("Items/items_hydroponic_plant", "nutrifruit_l");
        // Only the large variant calls InitChemItem before setting its composition. The small and
        // huge variants set their composition without it.
        ChemicalHelper.InitChemItem(_item, true, true);
        ChemicalCompositionHelper.SetPotatoComposition(_item, 400f);
        FoodItemHelper.SetCalories(_item, 384);
        PlantGeneticsHelper.ApplyFactoryGenetics(_item, "nutrifruit_seed");
        return _item;
    }

    // 768 Cal
    public static GameItem CreateNutrifruitHuge(){
        // Same steps as the small variant, with composition 800 and the "nutrifruit_xl" sprite.
        GameItem _item = DirectoryMaster.Item("nutrifruit");
        _item.name = SizedName("item_size_huge_of", "item_nutrifruit_name");
        _item.unitValue = 32;
        _item.SetSpriteAndShape("Items/items_hydroponic_plant", "nutrifruit_xl");
        ChemicalCompositionHelper.SetPotatoComposition(_item, 800f);
        FoodItemHelper.SetCalories(_item, 768);
        PlantGeneticsHelper.ApplyFactoryGenetics(_item, "nutrifruit_seed");
        return _item;
    }

    public static GameItem CreateDreamCap(bool isComestible = false){
        // Defaults to the chemical dream cap: value 23, with factory genetics applied. With
        // isComestible the item is turned into a meal cap: value 19, food name, description and
        // sprite, FOOD type added, CHEMICAL_SUPPLIES removed and contraband status cleared.
        GameItem _item = DirectoryMaster.Item("dream_cap");
        _item.name = LocHelper.GetLocalizedItem("item_dream_cap_name");
        _item.unitValue = 23;
        _item.SetSpriteAndShape("Items/items_hydroponic_plant", "dream_cap");

        if(isComestible){
            _item.unitValue = 19;
            _item.name = LocHelper.GetLocalizedItem("item_meal_cap_name");
            _item.shortDescription = LocHelper.GetLocalizedItem("item_meal_cap_desc");
            _item.SetSpriteAndShape("Items/items_hydroponic_plant", "meal_cap");
            _item.SetGameItemType("FOOD");
            _item.RemoveGameItemType("CHEMICAL_SUPPLIES");
            ContrabandHelper.RemoveContrabandStatus(_item);
        }
        
        // The composition call receives the comestible flag, so the same 32.5 amount is used for
        // both forms while the helper can vary the makeup.
        ChemicalCompositionHelper.SetDreamCapComposition(_item, 32.5f, isComestible);
        // Factory genetics are applied only to the non-comestible form, so meal caps are left
        // without them.
        if(!isComestible) PlantGeneticsHelper.ApplyFactoryGenetics(_item, "dream_cap_seed");
        return _item;
    }

   /// <summary>
   /// Large variant of the same conversion. Values are 31 as a dream cap and 27 as a meal cap, and
   /// the composition amount is 75.
   /// </summary>
   public static GameItem CreateLargeDreamCap(bool isComestible = false){
        GameItem _item = DirectoryMaster.Item("dream_cap");
        _item.name = SizedName("item_size_large_of", "item_dream_cap_name");
        _item.unitValue = 31;
        _item.SetSpriteAndShape("Items/items_hydroponic_plant", "dream_cap_l");
        if(isComestible){
            _item.unitValue = 27;
            _item.name = SizedName("item_size_large_of", "item_meal_cap_name");
            _item.shortDescription = LocHelper.GetLocalizedItem("item_meal_cap_desc");
            _item.SetSpriteAndShape("Items/items_hydroponic_plant", "meal_cap_l");
            _item.SetGameItemType("FOOD");
            _item.RemoveGameItemType("CHEMICAL_SUPPLIES");
            ContrabandHelper.RemoveContrabandStatus(_item);
        }
        ChemicalCompositionHelper.SetDreamCapComposition(_item, 75f, isComestible);
        if(!isComestible) PlantGeneticsHelper.ApplyFactoryGenetics(_item, "dream_cap_seed");
        return _item;
    }

    // 20.5 mg
    public static GameItem CreateSmallDreamCap(bool isComestible = false){
        // Small variant. Values are 17 as a dream cap and 13 as a meal cap, with a composition
        // amount of 20.5 and the "_s" sprites.
        GameItem _item = DirectoryMaster.Item("dream_cap");
        _item.name = SizedName("item_size_small_of", "item_dream_cap_name");
        _item.unitValue = 17;
        _item.SetSpriteAndShape("Items/items_hydroponic_plant", "dream_cap_s");
        if(isComestible){
            _item.unitValue = 13;
            _item.name = SizedName("item_size_small_of", "item_meal_cap_name");
            _item.shortDescription = LocHelper.GetLocalizedItem("item_meal_cap_desc");
            _item.SetSpriteAndShape("Items/items_hydroponic_plant", "meal_cap_s");
            _item.SetGameItemType("FOOD");
            _item.RemoveGameItemType("CHEMICAL_SUPPLIES");
            ContrabandHelper.RemoveContrabandStatus(_item);
        }
        ChemicalCompositionHelper.SetDreamCapComposition(_item, 20.5f, isComestible);
        if(!isComestible) PlantGeneticsHelper.ApplyFactoryGenetics(_item, "dream_cap_seed");
        return _item;
    }

    public static GameItem CreateSmallKotton(){
        // The three kotton factories differ only in name, value (36, 46, 60) and sprite. Each one
        // sets the MATERIAL item type.
        GameItem _gameItem = DirectoryMaster.Item("kotton_fiber");
        _gameItem.name = SizedName("item_size_small_of", "item_kotton_fiber_name");
        _gameItem.unitValue = 36;
        _gameItem.SetSpriteAndShape("Items/items_hydroponic_plant", "kotton_plant_s");
        _gameItem.SetGameItemType("MATERIAL");

        return _gameItem;
    }

    public static GameItem CreateKotton(){
        GameItem _gameItem = DirectoryMaster.Item("kotton_fiber");
        _gameItem.name = LocHelper.GetLocalizedItem("item_kotton_fiber_name");
        _gameItem.unitValue = 46;
        _gameItem.SetSpriteAndShape("Items/items_hydroponic_plant", "kotton_plant");
        _gameItem.SetGameItemType("MATERIAL");

        return _gameItem;
    }

    public static GameItem CreateLargeKotton(){
        GameItem _gameItem = DirectoryMaster.Item("kotton_fiber");
        _gameItem.name = SizedName("item_size_large_of", "item_kotton_fiber_name");
        _gameItem.unitValue = 60;
        _gameItem.SetSpriteAndShape("Items/items_hydroponic_plant", "kotton_plant_l");
        _gameItem.SetGameItemType("MATERIAL");

        return _gameItem;
    }

    public static GameItem CreateFillerweed() {
        // Sets only the name and sprite, leaving the value and food data as the template has them.
        // The small variant below adds both.
        GameItem _gameItem = DirectoryMaster.Item("fillerweed");
        _gameItem.name = LocHelper.GetLocalizedItem("item_fillerweed_name");
        _gameItem.SetSpriteAndShape("Items/items_hydroponic_plant", "fillerweed");

        return _gameItem;
    }
    
    // 155 Cal
    public static GameItem CreateFillerweedSmall() {
        // InitFoodItem receives 155 as the calorie value with both flags false, and the seed's
        // factory genetics are applied afterwards.
        GameItem _gameItem = DirectoryMaster.Item("fillerweed");
        _gameItem.name = SizedName("item_size_small_of", "item_fillerweed_name");
        _gameItem.unitValue = 7;
        _gameItem.SetSpriteAndShape("Items/items_hydroponic_plant", "fillerweed_s");
        FoodItemHelper.InitFoodItem(_gameItem, 155, false, false);
        PlantGeneticsHelper.ApplyFactoryGenetics(_gameItem, "fillerweed_seed");

        return _gameItem;
    }

    public static GameItem CreateBrokenAlarm(){
        // Appends the localized "ruined" suffix to the template's own name, sets both unitValue
        // and backupUnitValue to 95 and swaps in the broken sprite. Among the broken-machine
        // factories, only this one also calls AddBrokenMachineItem.
        GameItem _item = DirectoryMaster.Item("security_alarm");
        _item.name = _item.name + " (" + LocHelper.GetLocalizedMechanic("mech_item_ruined") + ")";
        _item.unitValue = 95;
        // backupUnitValue is set to the same number as unitValue in each broken-machine factory,
        // so the two stay equal.
        _item.backupUnitValue = 95;
        _item.shortDescription = LocHelper.GetLocalizedMechanic("mech_item_broken_machine_desc");
        _item.SetSpriteAndShape("Items/items_broken_machine", "broken_alarm");

        MachineBrokenHelper.InitBrokenMachine(_item);
        MachineBrokenHelper.AddBrokenMachineItem(_item);

        return _item;
    }

    public static GameItem CreateBrokenFurnace() {
        // Broken furnace: value 135, repair counts of 4 wires, 4 screws and 5 welds, a possible
        // leftover energy credit, and up to four stuck modules.
        GameItem _item = DirectoryMaster.Item("furnace");

        _item.name = _item.name + " (" + LocHelper.GetLocalizedMechanic("mech_item_ruined") + ")";
        
        _item.shortDescription = LocHelper.GetLocalizedMechanic("mech_item_broken_machine_desc");
        _item.unitValue = 135;
        _item.backupUnitValue = 135;
        _item.SetSpriteAndShape("Items/items_broken_machine", "broken_furnace");

        MachineBrokenHelper.InitBrokenMachine(_item);
        // These three tags are written after InitBrokenMachine, so they replace whatever counts
        // that call may have set.
        _item.ModifyTag("BROKEN_MACHINE_WIRE_COUNT", state => state.Enable().SetInt(4));
        _item.ModifyTag("BROKEN_MACHINE_SCREW_COUNT", state => state.Enable().SetInt(4));
        _item.ModifyTag("BROKEN_MACHINE_WELD_COUNT", state => state.Enable().SetInt(5));

        // The second roll only runs when the first fails. Reading the numbers as percentages, that
        // gives about a 50% chance of a 1–25 credit, 12.5% of a 25–50 credit and 37.5% of no
        // credit.
        if(RNG.Roll(50)){
            GraphUtils.TryAcceptAll(_item, EnergyCredit(RNG.GetRandomInt(1, 25)));
        }else if(RNG.Roll(25)){
            GraphUtils.TryAcceptAll(_item, EnergyCredit(RNG.GetRandomInt(25, 50)));
        }

        // The four module rolls are independent of one another, so a furnace can end up with zero
        // to four stuck modules: up to two corrupted, one normal and one ruined.
        if (RNG.Roll(66)){ 
            ModuleHelper.AddStuckCorruptedModule(_item);
        }
        if (RNG.Roll(40)){
            ModuleHelper.AddStuckCorruptedModule(_item);
        }
        if (RNG.Roll(20)){
            ModuleHelper.AddRandomStuckNormalModule(_item);
        }
        if (RNG.Roll(66)){
            ModuleHelper.AddStuckRuinedModule(_item);
        }

        return _item;
    }

    public static GameItem CreateBrokenBrokenMoistureFarm() {
        // Broken moisture farm: value 195 and repair counts of 5, 5 and 7. The corrupted-module
        // chances are higher than the furnace's (75 and 50) and the ruined-module chance is lower
        // (50).
        GameItem _item = DirectoryMaster.Item("moisture_farm");

        _item.name = _item.name + " (" + LocHelper.GetLocalizedMechanic("mech_item_ruined") + ")";
        
        _item.unitValue = 195;
        _item.backupUnitValue = 195;
        _item.shortDescription = LocHelper.GetLocalizedMechanic("mech_item_broken_machine_desc");
        _item.SetSpriteAndShape("Items/items_broken_machine", "broken_moisture_farm");

        MachineBrokenHelper.InitBrokenMachine(_item);
        
        // prevent reservoir from working
        MachineHelper.GetSlot(_item, 2).onSlotAddItemEndFunc = (item, inventory, marker) => {};
        // Slot index 2 is used for all four assignments. Each callback is replaced with an empty
        // lambda, which discards whatever handlers the slot had before.
        MachineHelper.GetSlot(_item, 2).onSlotAddItemFunc = (item, inventory, marker) => {};
        MachineHelper.GetSlot(_item, 2).onSlotRemoveItemEndFunc = (item, inventory, marker) => {};
        MachineHelper.GetSlot(_item, 2).onSlotRemoveItemFunc = (item, inventory, marker) => {};

        _item.ModifyTag("BROKEN_MACHINE_WIRE_COUNT", state => state.Enable().SetInt(5));
        _item.ModifyTag("BROKEN_MACHINE_SCREW_COUNT", state => state.Enable().SetInt(5));
        _item.ModifyTag("BROKEN_MACHINE_WELD_COUNT", state => state.Enable().SetInt(7));

        // The same two-step credit cascade as the broken furnace.
        if(RNG.Roll(50)){
            GraphUtils.TryAcceptAll(_item, EnergyCredit(RNG.GetRandomInt(1, 25)));
        }else if(RNG.Roll(25)){
            GraphUtils.TryAcceptAll(_item, EnergyCredit(RNG.GetRandomInt(25, 50)));
        }

        if (RNG.Roll(75)){ 
            ModuleHelper.AddStuckCorruptedModule(_item);
        }
        if (RNG.Roll(50)){
            ModuleHelper.AddStuckCorruptedModule(_item);
        }
        if (RNG.Roll(25)){
            ModuleHelper.AddRandomStuckNormalModule(_item);
        }
        if (RNG.Roll(50)){
            ModuleHelper.AddStuckRuinedModule(_item);
        }

        return _item;
    }

    public static GameItem CreateNutrientSolution(){
        // A "mini_bottle" renamed through a localization key and filled by
        // WaterHelper.FillWithNutrientSolution.
        GameItem _item = DirectoryMaster.Item("mini_bottle");
        _item.name = LocHelper.GetLocalizedMechanic("mech_item_nutrient_solution");

        WaterHelper.FillWithNutrientSolution(_item);
        
        return _item;
    }

    public static GameItem CreatePoorHandmadeGun() {
        // Fixed to Poor condition. CreateHandmadeGun(Poor) produces the same result.
        GameItem _item = DirectoryMaster.Item("handmade_pistol");

        GunHelper.SetEquipmentCondition(_item, ItemFeatureList.EquipmentCondition.Poor);

        return _item;
    }

    /// <summary>
    /// Each gun factory sets a condition on its own template, and the default is Good. FillEvidence
    /// passes Poor explicitly for its guns.
    /// </summary>
    public static GameItem CreateHandmadeGun(ItemFeatureList.EquipmentCondition equipmentCondition = ItemFeatureList.EquipmentCondition.Good) {
        GameItem _item = DirectoryMaster.Item("handmade_pistol");

        GunHelper.SetEquipmentCondition(_item, equipmentCondition);

        return _item;
    }

    public static GameItem CreateHeavyHandmadeGun(ItemFeatureList.EquipmentCondition equipmentCondition = ItemFeatureList.EquipmentCondition.Good) {
        GameItem _item = DirectoryMaster.Item("heavy_handmade_pistol");

        GunHelper.SetEquipmentCondition(_item, equipmentCondition);

        return _item;
    }

    public static GameItem CreateTacticalRevolver(ItemFeatureList.EquipmentCondition equipmentCondition = ItemFeatureList.EquipmentCondition.Good) {
        GameItem _item = DirectoryMaster.Item("revolver_short_tac");

        GunHelper.SetEquipmentCondition(_item, equipmentCondition);

        return _item;
    }

    public static GameItem CreatePoliceHandgun(ItemFeatureList.EquipmentCondition equipmentCondition = ItemFeatureList.EquipmentCondition.Good) {
        GameItem _item = DirectoryMaster.Item("glock_receiver");

        GunHelper.SetEquipmentCondition(_item, equipmentCondition);

        return _item;
    }

    public static GameItem CreatePoliceSMG(ItemFeatureList.EquipmentCondition equipmentCondition = ItemFeatureList.EquipmentCondition.Good) {
        GameItem _item = DirectoryMaster.Item("smg");

        GunHelper.SetEquipmentCondition(_item, equipmentCondition);

        return _item;
    }

    public static GameItem CreatePoliceShotgun(ItemFeatureList.EquipmentCondition equipmentCondition = ItemFeatureList.EquipmentCondition.Good) {
        GameItem _item = DirectoryMaster.Item("shotgun");

        GunHelper.SetEquipmentCondition(_item, equipmentCondition);

        return _item;
    }

    public static GameItem CreateRevolver(ItemFeatureList.EquipmentCondition equipmentCondition = ItemFeatureList.EquipmentCondition.Good) {
        GameItem _item = DirectoryMaster.Item("revolver");

        GunHelper.SetEquipmentCondition(_item, equipmentCondition);

        return _item;
    }

    public static GameItem FitGunMod(GameItem gun, string modId) {
        // The mod item is created before the null check, so it is built even when the gun is null.
        // In that case the method returns null, which is the gun argument, without trying the fit.
        GameItem mod = DirectoryMaster.Item(modId);
        if (gun == null || mod == null) return gun;
        // The gun is marked as owned only for the duration of the fit, and its original ownership
        // is restored afterwards, so the caller gets the gun back in its original ownership state.
        bool original = GeneralHelper.IsItemOwned(gun);
        GeneralHelper.SetItemOwned(gun, true);
        // TryAcceptAllOrDestroy receives a message describing the failure, for the case where the
        // mod does not fit.
        GraphUtils.TryAcceptAllOrDestroy(gun, mod, "gun mod did not fit the seller's gun");
        GeneralHelper.SetItemOwned(gun, original);
        return gun;
    }

    public static GameItem CreatePoorSMG() {
        GameItem _item = DirectoryMaster.Item("smg");

        GunHelper.SetEquipmentCondition(_item, ItemFeatureList.EquipmentCondition.Poor);

        return _item;
    }

    public static GameItem CreateChemicalBottle(string liquidId){
        // The name is formatted from the liquid's display name, which comes from
        // Liquid.GetLiquidFromId. The bottle then receives 250000 units of that liquid through
        // WaterHelper.AddLiquid.
        GameItem _gameItem = DirectoryMaster.Item("mini_bottle");
        _gameItem.name = LocHelper.GetLocalizedMechanic("mech_item_chemical_bottle", Liquid.GetLiquidFromId(liquidId).displayName);
        WaterHelper.AddLiquid(_gameItem, liquidId, 250000);

        return _gameItem;

    }

    public static GameItem CreateOldHydroponic1(){
        // Builds on CreateHydroponic, so the machine note is already inside. It then adds a
        // 100-charge credit, a ghostwater bottle, three stuck glitched modules with +15
        // performance and −15 efficiency, and one stuck ruined module.
        GameItem _hydroponic = CreateHydroponic();

        GraphUtils.TryAcceptAll(_hydroponic, EnergyCredit(100));

        _hydroponic.name = LocHelper.GetLocalizedMechanic("mech_item_old_hydroponic");

        GameItem _bottle = DirectoryMaster.Item("large_bottled_water");
        WaterHelper.FillWithGhostwater(_bottle);
        GraphUtils.TryAcceptAll(_hydroponic, _bottle);

        GameItem _module0 = DirectoryMaster.Item("system_module_corrupt");
        GraphUtils.TryAcceptAll(_hydroponic, _module0);
        // Each module is offered to the machine first and marked stuck afterwards. Its name and
        // bonus tags are changed after it has been offered.
        ModuleHelper.SetModuleStuck(_module0);
        _module0.name = LocHelper.GetLocalizedMechanic("mech_item_glitched_module");
        _module0.ModifyTag("BONUS_PERCENTAGE_PERFORMANCE_INT", state => state.Enable().SetInt(15));
        _module0.ModifyTag("BONUS_PERCENTAGE_EFFICIENCY_INT", state => state.Enable().SetInt(-15));

        GameItem _module1 = DirectoryMaster.Item("system_module_corrupt");
        GraphUtils.TryAcceptAll(_hydroponic, _module1);
        ModuleHelper.SetModuleStuck(_module1);
        _module1.name = LocHelper.GetLocalizedMechanic("mech_item_glitched_module");
        _module1.ModifyTag("BONUS_PERCENTAGE_PERFORMANCE_INT", state => state.Enable().SetInt(15));
        _module1.ModifyTag("BONUS_PERCENTAGE_EFFICIENCY_INT", state => state.Enable().SetInt(-15));

        GameItem _module2 = DirectoryMaster.Item("system_module_corrupt");
        GraphUtils.TryAcceptAll(_hydroponic, _module2);
        ModuleHelper.SetModuleStuck(_module2);
        _module2.name = LocHelper.GetLocalizedMechanic("mech_item_glitched_module");
        _module2.ModifyTag("BONUS_PERCENTAGE_PERFORMANCE_INT", state => state.Enable().SetInt(15));
        _module2.ModifyTag("BONUS_PERCENTAGE_EFFICIENCY_INT", state => state.Enable().SetInt(-15));

        GameItem _module3 = DirectoryMaster.Item("system_module_ruined");
        GraphUtils.TryAcceptAll(_hydroponic, _module3);
        ModuleHelper.SetModuleStuck(_module3);

        return _hydroponic;
    }

    public static GameItem CreateOldGunPrinter(){
        // SetShabby returns the item it modifies, which lets the printer and chip be built and
        // made shabby in a single expression.
        GameItem _printer = ItemFeatureHelper.SetShabby(CreatePrinter());

        GraphUtils.TryAcceptAll(_printer, EnergyCredit(100));

        GameItem _chip = ItemFeatureHelper.SetShabby(DirectoryMaster.Item("printer_chip_pistol"));
        GraphUtils.TryAcceptAll(_printer, _chip);

        GameItem _module0 = DirectoryMaster.Item("system_module_eco");
        GraphUtils.TryAcceptAll(_printer, _module0);
        ModuleHelper.SetModuleStuck(_module0);

        GameItem _module1 = DirectoryMaster.Item("system_module_corrupt");
        // Unlike in CreateOldHydroponic1, this module's name and bonus tags are set before it is
        // offered to the printer, and it is marked stuck afterwards.
        _module1.name = LocHelper.GetLocalizedMechanic("mech_item_glitched_module");
        _module1.ModifyTag("BONUS_PERCENTAGE_PERFORMANCE_INT", state => state.Enable().SetInt(15));
        _module1.ModifyTag("BONUS_PERCENTAGE_EFFICIENCY_INT", state => state.Enable().SetInt(-15));
        GraphUtils.TryAcceptAll(_printer, _module1);
        ModuleHelper.SetModuleStuck(_module1);

        return _printer;
    }

    // Basic Module

    public static GameItem RandomPerformanceModule(){
        // The basic module factories pick a shape first and then call InitRandomEffect. The shape
        // step may change base stat multipliers, and the random effect is initialized after them.
        GameItem _module = DirectoryMaster.Item("system_module_performance");
        SetBasicModuleShape(_module);

        ModuleEffectHelper.InitRandomEffect(_module);

        return _module;
    }

    public static GameItem RandomEfficiencyModule(){
        GameItem _module = DirectoryMaster.Item("system_module_efficiancy");
        SetBasicModuleShape(_module);

        ModuleEffectHelper.InitRandomEffect(_module);

        return _module;
    }

    public static GameItem RandomQualityModule(){
        GameItem _module = DirectoryMaster.Item("system_module_quality");
        SetBasicModuleShape(_module);

        ModuleEffectHelper.InitRandomEffect(_module);

        return _module;
    }

    public static void SetBasicModuleShape(GameItem module){
        // Draws from 0..100. Up to 25 gives the "_l" shape and up to 50 gives "_t", both with
        // multipliers of 1 and 0.92. Up to 75 gives "_c" with 0.75 and 0.85. Anything above 75
        // leaves the suffix empty and calls no SetBaseStatMult. For example, a draw of 40 gives
        // "_t" and a draw of 80 keeps the plain sprite.
        string _shape = "";
        int _prob = RNG.GetRandomInt(0, 100);
        if (_prob <= 25){
            _shape = "_l";
            ModuleHelper.SetBaseStatMult(module, 1f, 0.92f);
        }else if (_prob <= 50){
            _shape = "_t";
            ModuleHelper.SetBaseStatMult(module, 1f, 0.92f);
        }else if (_prob <= 75){
            _shape = "_c";
            ModuleHelper.SetBaseStatMult(module, 0.75f, 0.85f);
        }
        
        // The suffix is appended to the item's current spritePath, so the template's base sprite
        // name is the start of the final sprite key.
        module.SetSpriteAndShape("Items/items_module", module.spritePath + _shape);
    }

    // Advanced Modules

    public static GameItem RandomOverclockModule(){
        // The advanced modules follow the same steps as the basic ones, but use the advanced shape
        // table.
        GameItem _module = DirectoryMaster.Item("system_module_overclock");
        SetAdvancedModuleShape(_module);

        ModuleEffectHelper.InitRandomEffect(_module);

        return _module;
    }

    public static GameItem RandomEcoModule(){
        GameItem _module = DirectoryMaster.Item("system_module_eco");
        SetAdvancedModuleShape(_module);

        ModuleEffectHelper.InitRandomEffect(_module);

        return _module;
    }

    public static GameItem RandomFinenessModule(){
        GameItem _module = DirectoryMaster.Item("system_module_fineness");
        SetAdvancedModuleShape(_module);

        ModuleEffectHelper.InitRandomEffect(_module);

        return _module;
    }

    public static GameItem RandomNode(){
        // Nodes skip the shape step completely. Only the random effect is initialized.
        GameItem _module = DirectoryMaster.Item("node_medium");

        ModuleEffectHelper.InitRandomEffect(_module);

        return _module;
    }

    public static void SetAdvancedModuleShape(GameItem module){
        string _shape = "";
        // Up to 33 gives "_s" and up to 66 gives "_h", both with multipliers of 1.25 and 1.15.
        // Higher draws keep the plain sprite and the template's multipliers. For example, a draw
        // of 50 gives "_h".
        int _prob = RNG.GetRandomInt(0, 100);
        if (_prob <= 33){
            _shape = "_s";
            ModuleHelper.SetBaseStatMult(module, 1.25f, 1.15f);
        }else if (_prob <= 66){
            _shape = "_h";
            ModuleHelper.SetBaseStatMult(module, 1.25f, 1.15f);
        }
        
        module.SetSpriteAndShape("Items/items_module", module.spritePath + _shape);
    }

    // Rat

    // Without an age the rat is a grown one of 5, the age the pre-built pairs start with.
    public static GameItem CreateRat(string sex,int age = 5, bool defaultStats = false){
        // Writes sex and age tags first, optionally resets genetics to species defaults, then
        // simulates the weight for that age and stores it. TryChangeSprite runs last, after every
        // tag has been written.
        GameItem _item = DirectoryMaster.Item("rat");
        _item.ModifyTag("ANIMAL_SEXE_TAG", state => state.Enable().SetString(sex));
        _item.ModifyTag("ANIMAL_AGE_TAG", state => state.Enable().SetInt(age));
        if(defaultStats){
            GeneticHelper.SetToDefault(_item, AnimalSpecies.Rat);
        }
        // Runs after the optional genetics reset, so when defaultStats is true the weight is
        // simulated from the rat's default genetics.
        float _weight = HusbandryHelper.SimulateWeightAtAge(_item, AnimalSpecies.Rat, age);
        _item.ModifyTag("ANIMAL_WEIGHT_TAG", state => state.Enable().SetFloat(_weight));
        HusbandryHelper.TryChangeSprite(_item);
        return _item;
    }

}
