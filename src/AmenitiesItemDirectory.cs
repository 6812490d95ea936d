/// <summary>
/// Builds the catalogue of amenity, hygiene, water-treatment, scanner, lottery and perfume items,
/// pairing each string ID with a factory that configures a fresh GameItem from Empty(). Every
/// factory sets a sprite, localized text, item types, a value and tags, and some also attach audio
/// and the may/can/on delegates that the game calls for selecting, targeting, activating or
/// toggling an item. Containers and their contents are linked through the private tag constants: a
/// content item enables a tag, and its container's inventory admits only owned items carrying that
/// tag. The gene scanner and the perfumes share state through PlayerStore.Instance, writing
/// isGeneScannerScanning and the current client's perfumeInfluence.
/// </summary>
public class AmenitiesItemDirectory : ItemDirectory
{
    /// <summary>
    /// Shared tag: WaterTestStrip enables it on each strip, and WaterTestKit's inventory admits
    /// only owned items carrying it.
    /// </summary>
    private const string WATER_TESTING_STRIP_TAG = "WATER_TESTING_STRIP_TAG";

    /// <summary>
    /// Shared tag: WaterPurificationTablet enables it, and WaterPurificationTabletContainer admits
    /// only items carrying it.
    /// </summary>
    private const string WATER_PURIFICATION_TABLET = "WATER_PURIFICATION_TABLET";

    /// <summary>
    /// Shared tag: HydroponicNutrientTablet enables it, and NutrientTabletContainer admits only
    /// items carrying it.
    /// </summary>
    private const string NUTRIENT_TABLET = "NUTRIENT_TABLET";

    /// <summary>
    /// Enabled on the UV filter, kotton fabric, both water filters and the hydroreed filter.
    /// WaterPitcher's slot accepts owned items with this tag, except an item whose identifier is
    /// "uv_filter".
    /// </summary>
    public const string WATER_FILTER = "WATER_FILTER";

    /// <summary>
    /// Volume, in the units returned by WaterHelper.GetTotalVolume, that one durability point of
    /// the portable purifier can treat. OnPortableWaterPurifierUsed divides by it.
    /// </summary>
    private const int PURIFIER_UL_PER_DURABILITY = 100_000;

    /// <summary>
    /// Public so other code can refer to this item by ID. InitDirectory registers it through this
    /// same constant.
    /// </summary>
    public const string SELF_REFILLING_PERFUME_ID = "self_refilling_neuroactive_perfume";

    /// <summary>
    /// Passed to UseCountHelper.InitAutoRefill as the refill period for the self-refilling perfume.
    /// </summary>
    public const int SELF_REFILLING_PERFUME_DAYS = 3;

    /// <summary>
    /// Registers every item ID. Add receives a factory delegate rather than a built item, so each
    /// call of a lambda produces a new, separately configured GameItem.
    /// </summary>
    protected override void InitDirectory()
    {
        Add("box_tampon", () => BoxTampon());
        Add("packet_red_cigarette", () => PacketCigaretteRed());
        Add("pack_condom", () => PackCondom());
        Add("shampoo", () => Shampoo());
        Add("toothpaste", () => Toothpaste());
        Add("paper_towel", () => PaperTowel());
        Add("toilet_paper", () => ToiletPaper());
        Add("water_test_container", () => WaterTestKit());
        Add("water_test_strip", () => WaterTestStrip());
        Add("aquascan", () => AquaScan());
        Add("uv_filter", () => UVFilter());
        Add("metal_scanner", () => MetalScanner());
        Add("gene_scanner", () => GeneScanner());
        Add("water_tablet_container", () => WaterPurificationTabletContainer());
        Add("water_tablet", () => WaterPurificationTablet());
        Add("water_filter", () => WaterFilter());
        Add("water_filter_adv", () => WaterFilterAdvanced());
        Add("portable_water_purifier", () => PortableWaterPurifier());
        Add("water_pitcher", () => WaterPitcher());
        // The water tank is the only entry whose factory is not defined in this class. Its
        // configuration comes entirely from WaterTankHelper.Create.
        Add("water_tank", () => WaterTankHelper.Create());
        Add("hydroreed_filter", () => HydroreedFilter());
        Add("kotton_fabric", () => KottonFabric());
        Add("nutrient_tablet", () => HydroponicNutrientTablet());
        Add("nutrient_tablet_container", () => NutrientTabletContainer());
        Add("lottery_ticket", () => LotteryTicket());
        Add("lottery_ticket_old", () => LotteryTicketOld());
        Add("skincare_cream", () => SkincareCream());
        Add("neuroactive_perfume", () => NeuroactivePerfume());
        // Uses the public constant so this ID cannot drift from the one other code looks up.
        Add(SELF_REFILLING_PERFUME_ID, () => SelfRefillingNeuroactivePerfume());
        Add("pheromone_perfume", () => PheromonePerfume());
    }

    /// <summary>
    /// A plain luxury item worth 500. It has no amenities, no use count and no interaction
    /// delegates, only glass audio.
    /// </summary>
    private GameItem SkincareCream()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "skincare_cream");
        newItem.name = LocHelper.GetLocalizedItem("item_skincare_cream_name");
        newItem.SetValue(500);
        newItem.SetGameItemType("LUXURY_ITEM");
        newItem.EnableManufacturer("solana");
        newItem.flavorText = LocHelper.GetLocalizedItem("item_skincare_cream_flavor");
        newItem.shortDescription = LocHelper.GetLocalizedItem("item_skincare_cream_desc");
        AudioHelper.InitGlass(newItem);
        return newItem;
    }

    /// <summary>
    /// Calls SetGameItemType twice, once for each type. It writes unitValue directly instead of
    /// calling SetValue, and it adds hygiene amenities with the arguments 2 and 20.
    /// </summary>
    private GameItem BoxTampon()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "box_tampon");
        newItem.name = LocHelper.GetLocalizedItem("item_box_tampon_name");
        newItem.SetGameItemType("HOUSEHOLD_GOOD");
        newItem.SetGameItemType("LUXURY_ITEM");
        newItem.AddAmenities("amenities_hygene", 2, 20);
        newItem.EnableManufacturer("pastel");
        newItem.unitValue = 100;
        newItem.flavorText = LocHelper.GetLocalizedItem("item_box_tampon_flavor");
        AudioHelper.InitCartonBox(newItem);
        return newItem;
    }

    /// <summary>
    /// A household good that provides wellbeing amenities with the arguments 2 and 10. Its value is
    /// set through unitValue.
    /// </summary>
    private GameItem PackCondom()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "pack_condom");
        newItem.name = LocHelper.GetLocalizedItem("item_pack_condom_name");
        newItem.SetGameItemType("HOUSEHOLD_GOOD");
        newItem.AddAmenities("amenities_wellbeing", 2, 10);
        newItem.EnableManufacturer("pastel");
        newItem.unitValue = 35;
        newItem.flavorText = LocHelper.GetLocalizedItem("item_pack_condom_flavor");
        return newItem;
    }

    /// <summary>
    /// The sprite key is "cig_red", not the registered ID. SetGenuine, the inspectable setup and
    /// the nicotine setup with 3 are applied in addition to the substance amenities.
    /// </summary>
    private GameItem PacketCigaretteRed()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "cig_red");
        newItem.name = LocHelper.GetLocalizedItem("item_packet_red_cigarette_name");
        newItem.flavorText = LocHelper.GetLocalizedItem("item_packet_red_cigarette_flavor");
        newItem.unitValue = 80;
        InsCigaretteHelper.SetGenuine(newItem);
        newItem.AddAmenities("amenities_substance", 3, 20);
        newItem.EnableManufacturer("pastel");
        // Passes false as the second argument, unlike the single-argument EnableTag calls used
        // elsewhere in this class.
        newItem.EnableTag("CIGARETTE_TAG", false);
        newItem.SetGameItemType("SUBSTANCE");
        InspectableHelper.InitInspectableItem(newItem);
        ConsumableHelper.InitNicotine(newItem, 3);
        return newItem;
    }

    private GameItem Shampoo()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "shampoo");
        newItem.name = LocHelper.GetLocalizedItem("item_shampoo_name");
        newItem.SetGameItemType("HOUSEHOLD_GOOD");
        newItem.SetValue(30);
        newItem.EnableManufacturer("pastel");
        newItem.flavorText = LocHelper.GetLocalizedItem("item_shampoo_flavor");
        return newItem;
    }

    private GameItem Toothpaste()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "toothpaste");
        newItem.name = LocHelper.GetLocalizedItem("item_toothpaste_name");
        newItem.SetGameItemType("HOUSEHOLD_GOOD");
        newItem.SetValue(15);
        newItem.EnableManufacturer("pastel");
        newItem.flavorText = LocHelper.GetLocalizedItem("item_toothpaste_flavor");
        return newItem;
    }

    /// <summary>
    /// The most minimal factory here. It has no flavor text, no manufacturer and no audio setup.
    /// </summary>
    private GameItem PaperTowel()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "paper_towel");
        newItem.name = LocHelper.GetLocalizedItem("item_paper_towel_name");
        newItem.SetGameItemType("HOUSEHOLD_GOOD");
        newItem.SetValue(35);
        return newItem;
    }

    private GameItem ToiletPaper()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "toilet_paper");
        newItem.name = LocHelper.GetLocalizedItem("item_toilet_paper_name");
        newItem.SetGameItemType("HOUSEHOLD_GOOD");
        newItem.SetValue(25);
        newItem.flavorText = LocHelper.GetLocalizedItem("item_toilet_paper_flavor");
        AudioHelper.InitTextile(newItem);
        return newItem;
    }

    /// <summary>
    /// Creates a 10 by 2 inventory window first, so the item can be built around it with
    /// SetContentWindow before the inventory is restricted.
    /// </summary>
    private GameItem WaterTestKit()
    {
        var (testKitWindow, testKitInventory) = DirectoryUtils.CreateInventoryWindow(10, 2);
        GameItem testKitItem = Empty()
            .SetContentWindow(testKitWindow)
            .SetSpriteAndShape("Items/items_amenities", "water_test_container");
        testKitItem.name = LocHelper.GetLocalizedItem("item_water_test_container_name");
        testKitItem.shortDescription = LocHelper.GetLocalizedItem("item_water_test_container_desc");
        testKitItem.SetGameItemType("HOUSEHOLD_GOOD");
        testKitItem.SetGameItemType("WATER_PURIFICATION_SUPPLY");
        testKitItem.EnableManufacturer("davre");
        // Valued at 1. The strips stored inside carry their own value of 3 each.
        testKitItem.SetValue(1);
        testKitItem.EnableTag("PRE_CONTAINER_TAG");
        // Restricts the kit's inventory to owned items tagged WATER_TESTING_STRIP_TAG, so only
        // test strips can be stored in it.
        ContainerHelper.AllowOnlyTaggedItemOwn(testKitInventory, testKitItem, WATER_TESTING_STRIP_TAG);
        AudioHelper.InitPlasticVial(testKitItem);
        AudioHelper.InitPlasticContainer(testKitItem);
        testKitItem.EnableTag("CONTAINER_TOOLTIP_TAG");
        return testKitItem;
    }

    /// <summary>
    /// A single-use strip whose state is read from the IS_SPENT tag. An unspent strip can be
    /// selected and aimed at liquid, and a spent strip can only be activated to reopen its result
    /// panel.
    /// </summary>
    private GameItem WaterTestStrip()
    {
        GameItem testingStripItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "strip_new");
        testingStripItem.name = LocHelper.GetLocalizedItem("item_water_test_strip_name");
        testingStripItem.shortDescription = LocHelper.GetLocalizedItem("item_water_test_strip_desc");
        testingStripItem.SetGameItemType("HOUSEHOLD_GOOD");
        testingStripItem.SetGameItemType("WATER_PURIFICATION_SUPPLY");
        testingStripItem.EnableManufacturer("davre");
        testingStripItem.SetValue(3);

        testingStripItem.EnableTag(WATER_TESTING_STRIP_TAG);
        // Lets the strip be used on containers the player does not own. The targeting check below
        // does not test ownership of the target.
        testingStripItem.EnableTag("CAN_USE_ON_NON_OWNED_TAG");
        // Both select checks refuse a spent strip, so a used strip cannot be picked up for
        // targeting.
        testingStripItem.maySelectSlotItemFunc = (s, inv, marker) => !s.IsTag("IS_SPENT");
        testingStripItem.canSelectSlotItemFunc = (s, inv, marker) => !s.IsTag("IS_SPENT");
        // Accepts only an unspent strip aimed at a non-empty item tagged LIQUID_CONTAINER_TAG.
        // Because canItemTargetItemFunc always returns true, this delegate alone decides whether
        // targeting is allowed.
        testingStripItem.mayItemTargetItemFunc = (s, t) =>
        {
            if (s.IsTag("IS_SPENT"))
            {
                return false;
            }

            if (WaterHelper.IsEmpty(t))
            {
                return false;
            }

            if (t.IsTag("LIQUID_CONTAINER_TAG"))
            {
                return true;
            }

            return false;
        };
        testingStripItem.canItemTargetItemFunc = (s, t) => true;
        testingStripItem.onItemTargetItemFunc = (s, t) =>
        {
            // True when exactly one of the two tags is set. For a liquid container (true) hit by
            // an unspent strip (false), true != false passes. For the same container hit by a
            // spent strip, true != true fails, and the strip is left unchanged.
            if (t.IsTag("LIQUID_CONTAINER_TAG") != s.IsTag("IS_SPENT"))
            {
                // The sprite changes to "strip_used" before WaterTestHelper processes the test,
                // and the result panel opens only after that processing.
                s.SetSpriteAndShape("Items/items_amenities", "strip_used");
                WaterTestHelper.HandleWaterCheckTestingStrip(t, s);
                WaterStripUIManager.Instance.Open(s);
                // After the test, the strip is worth 0 and carries the used-strip name and
                // description.
                testingStripItem.SetValue(0);
                testingStripItem.name = LocHelper.GetLocalizedItem("item_used_water_testing_strip_name");
                testingStripItem.shortDescription = LocHelper.GetLocalizedItem("item_used_water_testing_strip_desc");
            }
        };
        // Activation is allowed only when the strip is spent. It reopens the strip's result panel
        // without running another test.
        testingStripItem.canActivateSlotItemFunc = (s, inv, marker) => s.IsTag("IS_SPENT");
        testingStripItem.mayActivateSlotItemFunc = (s, inv, marker) => s.IsTag("IS_SPENT");
        testingStripItem.onActivateSlotItemFunc = (curItem, curInv, marker) =>
        {
            WaterStripUIManager.Instance.Open(curItem);
        };

        return testingStripItem;
    }

    /// <summary>
    /// Tagged WATER_FILTER but excluded from WaterPitcher by identifier. It acts by targeting a
    /// container directly.
    /// </summary>
    private GameItem UVFilter()
    {
        GameItem uvItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "uv");
        uvItem.name = LocHelper.GetLocalizedItem("item_uv_filter_name");
        uvItem.flavorText = LocHelper.GetLocalizedItem("item_uv_filter_flavor");
        uvItem.shortDescription = LocHelper.GetLocalizedItem("item_uv_filter_desc");
        uvItem.SetGameItemType("WATER_PURIFICATION_SUPPLY");
        uvItem.EnableManufacturer("davre");
        uvItem.EnableTag(WATER_FILTER);
        uvItem.SetValue(150);
        // Unlike the strip and the scanners, selection has no ownership or state check.
        uvItem.maySelectSlotItemFunc = (s, inv, marker) => true;
        uvItem.canSelectSlotItemFunc = (s, inv, marker) => true;
        // Allows targeting only a non-empty liquid container. No durability or use count is
        // consumed anywhere in this item.
        uvItem.mayItemTargetItemFunc = (s, t) =>
        {
            if (WaterHelper.IsEmpty(t))
            {
                return false;
            }

            if (t.IsTag("LIQUID_CONTAINER_TAG"))
            {
                return true;
            }

            return false;
        };
        uvItem.canItemTargetItemFunc = (s, t) => true;
        uvItem.onItemTargetItemFunc = (s, t) =>
        {
            // All effects of the UV treatment on the water happen inside WaterHelper.OnUVUsed.
            WaterHelper.OnUVUsed(t);
        };
        return uvItem;
    }


    /// <summary>
    /// The scanner itself must be owned, but the target need not be, because
    /// CAN_USE_ON_NON_OWNED_TAG is enabled and only the scanner's ownership is checked. Empty
    /// containers can still be scanned.
    /// </summary>
    private GameItem AquaScan()
    {
        GameItem aquascanItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "aquascan");
        aquascanItem.name = LocHelper.GetLocalizedItem("item_aquascan_name");
        aquascanItem.shortDescription = LocHelper.GetLocalizedItem("item_aquascan_desc");
        aquascanItem.SetGameItemType("HOUSEHOLD_GOOD");
        aquascanItem.SetGameItemType("WATER_PURIFICATION_SUPPLY");
        AudioHelper.InitScanner(aquascanItem);
        aquascanItem.EnableManufacturer("davre");
        aquascanItem.SetValue(200);
        aquascanItem.EnableTag("CAN_USE_ON_NON_OWNED_TAG");
        aquascanItem.maySelectSlotItemFunc = (s, inv, marker) => GeneralHelper.IsItemOwned(s);
        aquascanItem.canSelectSlotItemFunc = (s, inv, marker) => GeneralHelper.IsItemOwned(s);
        aquascanItem.mayItemTargetItemFunc = (s, t) =>
        {
            if (!GeneralHelper.IsItemOwned(s))
            {
                return false;
            }

            if (t.IsTag("LIQUID_CONTAINER_TAG"))
            {
                return true;
            }

            return false;
        };
        aquascanItem.canItemTargetItemFunc = (s, t) => true;
        aquascanItem.onItemTargetItemFunc = (s, t) =>
        {
            // Stores the scan result on the container before opening the scanner panel with both
            // the scanner and the container, so the panel can read the fresh result.
            if (t.IsTag("LIQUID_CONTAINER_TAG"))
            {
                AudioManager.Instance.Play3("scanner_activate");
                WaterHelper.SetLastScanResult(t);
                WaterScannerUIManager.Instance.Open(s, t);
            }
        };
        return aquascanItem;
    }

    /// <summary>
    /// All scanning behavior comes from ScavHelper.InitScavScanner. This factory only adds text,
    /// value, the TOOL type, IMPORTANT_TAG and machine audio.
    /// </summary>
    private GameItem MetalScanner()
    {
        GameItem scannerItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "metal_scanner");
        scannerItem.name = LocHelper.GetLocalizedItem("item_metal_scanner_name");
        scannerItem.shortDescription = LocHelper.GetLocalizedItem("item_metal_scanner_desc");
        scannerItem.flavorText = LocHelper.GetLocalizedItem("item_metal_scanner_flavor");
        scannerItem.SetGameItemType("TOOL");
        scannerItem.SetValue(250);
        scannerItem.EnableTag("IMPORTANT_TAG");
        ScavHelper.InitScavScanner(scannerItem);
        AudioHelper.InitSmallMachine(scannerItem);
        return scannerItem;
    }

    /// <summary>
    /// An on/off tool. IS_ITEM_TOGGLE_ON_TAG on the item is the persistent state, and
    /// PlayerStore.Instance.isGeneScannerScanning mirrors it for the rest of the game.
    /// </summary>
    private GameItem GeneScanner()
    {
        GameItem scannerItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "genetic_scanner");
        scannerItem.name = LocHelper.GetLocalizedItem("item_genetic_scanner_name");
        scannerItem.shortDescription = LocHelper.GetLocalizedItem("item_genetic_scanner_desc");
        scannerItem.SetGameItemType("TOOL");
        scannerItem.SetValue(500);
        scannerItem.EnableTag("IMPORTANT_TAG");

        scannerItem.mayToggleSlotItemFunc = (s, inv, marker) => GeneralHelper.IsItemOwned(s);
        scannerItem.canToggleSlotItemFunc = (s, inv, marker) => GeneralHelper.IsItemOwned(s);
        // Each toggle flips the tag and writes the matching flag. It then redraws the sprite, so
        // the on image appears exactly when the tag is set.
        scannerItem.onToggleSlotItemFunc = (s, inv, marker) =>
        {
            AudioManager.Instance.Play3("scanner_activate");

            if (s.IsTag("IS_ITEM_TOGGLE_ON_TAG"))
            {
                s.DisableTag("IS_ITEM_TOGGLE_ON_TAG");
                PlayerStore.Instance.isGeneScannerScanning = false;
            }
            else
            {
                s.EnableTag("IS_ITEM_TOGGLE_ON_TAG");
                PlayerStore.Instance.isGeneScannerScanning = true;
            }
            UpdateGeneScannerSprite(s);
        };
        // Redraws from the saved tag after loading, because the stored sprite could otherwise
        // disagree with the toggle state.
        scannerItem.onLoaded += UpdateGeneScannerSprite;

        // While the scanner is owned and switched on, sets the flag to true once per second. This
        // tick never sets it to false; turning off happens in the toggle handler.
        scannerItem.onOneSecondItemFunc = (s, inv, marker) =>
        {
            if (GeneralHelper.IsItemOwned(s) && s.IsTag("IS_ITEM_TOGGLE_ON_TAG"))
            {
                PlayerStore.Instance.isGeneScannerScanning = true;
            }
        };
        AudioHelper.InitSmallMachine(scannerItem);
        return scannerItem;
    }

    /// <summary>
    /// Static and matching the onLoaded signature, so the toggle handler and the load event share
    /// it. It calls Validate after the sprite and shape change.
    /// </summary>
    private static void UpdateGeneScannerSprite(GameItem scanner)
    {
        bool isOn = scanner.IsTag("IS_ITEM_TOGGLE_ON_TAG");
        scanner.SetSpriteAndShape("Items/items_amenities", isOn ? "genetic_scanner_on" : "genetic_scanner");
        scanner.Validate();
    }

    private GameItem WaterPurificationTabletContainer()
    {
        // A 1 by 9 inventory window sized for tablets. This restricts it to
        // WATER_PURIFICATION_TABLET items through ContainerHelper.
        var (testKitWindow, testKitInventory) = DirectoryUtils.CreateInventoryWindow(1, 9);
        GameItem testKitItem = Empty()
            .SetContentWindow(testKitWindow)
            .SetSpriteAndShape("Items/items_amenities", "water_tablet_container");
        testKitItem.name = LocHelper.GetLocalizedItem("item_water_tablet_container_name");
        testKitItem.shortDescription = LocHelper.GetLocalizedItem("item_water_tablet_container_desc");
        testKitItem.EnableManufacturer("davre");
        testKitItem.SetGameItemType("HOUSEHOLD_GOOD");
        testKitItem.SetGameItemType("WATER_PURIFICATION_SUPPLY");

        testKitItem.EnableTag("PRE_CONTAINER_TAG");

        testKitItem.SetValue(1);
        ContainerHelper.AllowOnlyTaggedItemOwn(testKitInventory, testKitItem, WATER_PURIFICATION_TABLET);
        AudioHelper.InitPlasticVial(testKitItem);
        AudioHelper.InitPlasticContainer(testKitItem);
        testKitItem.EnableTag("CONTAINER_TOOLTIP_TAG");
        return testKitItem;
    }

    /// <summary>
    /// A chemical item carrying 15 ml of "chlorine". Its WATER_PURIFICATION_TABLET tag is what lets
    /// it into the tablet container.
    /// </summary>
    private GameItem WaterPurificationTablet()
    {
        GameItem tabletItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "water_tablet");
        tabletItem.name = LocHelper.GetLocalizedItem("item_water_tablet_name");
        tabletItem.shortDescription = LocHelper.GetLocalizedItem("item_water_tablet_desc");
        tabletItem.EnableManufacturer("davre");
        tabletItem.SetGameItemType("HOUSEHOLD_GOOD");
        tabletItem.SetGameItemType("WATER_PURIFICATION_SUPPLY");
        AudioHelper.InitTinyItem(tabletItem);
        tabletItem.SetValue(6);
        tabletItem.EnableTag(WATER_PURIFICATION_TABLET);
        ChemicalHelper.InitChemItem(tabletItem, true, true);
        ChemicalHelper.SetChemContentML(tabletItem, "chlorine", 15);
        return tabletItem;
    }

    /// <summary>
    /// Uses the hydroponic sprite sheet and sets the FARMING_SUPPLIES type. Like the water tablet
    /// it is a chemical item, but it carries 15 ml of "mineral" instead.
    /// </summary>
    private GameItem HydroponicNutrientTablet()
    {
        GameItem tabletItem = Empty()
            .SetSpriteAndShape("Items/items_hydroponic_plant", "nutrient_tablet");
        tabletItem.name = LocHelper.GetLocalizedItem("item_hydroponic_nutrient_tablet_name");
        tabletItem.shortDescription = LocHelper.GetLocalizedItem("item_hydroponic_nutrient_tablet_desc");
        tabletItem.flavorText = LocHelper.GetLocalizedItem("item_hydroponic_nutrient_tablet_flavor");
        tabletItem.SetGameItemType("FARMING_SUPPLIES");

        tabletItem.SetValue(5);
        AudioHelper.InitTinyItem(tabletItem);
        tabletItem.EnableTag(NUTRIENT_TABLET);
        ChemicalHelper.InitChemItem(tabletItem, true, true);
        ChemicalHelper.SetChemContentML(tabletItem, "mineral", 15);
        return tabletItem;
    }

    /// <summary>
    /// Mirrors WaterPurificationTabletContainer: a 1 by 9 inventory for owned NUTRIENT_TABLET
    /// items, with the hydroponic sprite and the FARMING_SUPPLIES type.
    /// </summary>
    private GameItem NutrientTabletContainer()
    {
        var (testKitWindow, testKitInventory) = DirectoryUtils.CreateInventoryWindow(1, 9);
        GameItem testKitItem = Empty()
            .SetContentWindow(testKitWindow)
            .SetSpriteAndShape("Items/items_hydroponic_plant", "nutrient_tablet_container");
        testKitItem.name = LocHelper.GetLocalizedItem("item_nutrient_tablet_container_name");
        testKitItem.shortDescription = LocHelper.GetLocalizedItem("item_nutrient_tablet_container_desc");
        testKitItem.flavorText = LocHelper.GetLocalizedItem("item_nutrient_tablet_container_flavor");
        testKitItem.SetGameItemType("FARMING_SUPPLIES");

        testKitItem.EnableTag("PRE_CONTAINER_TAG");

        testKitItem.SetValue(1);
        ContainerHelper.AllowOnlyTaggedItemOwn(testKitInventory, testKitItem, NUTRIENT_TABLET);
        AudioHelper.InitPlasticVial(testKitItem);
        AudioHelper.InitPlasticContainer(testKitItem);
        testKitItem.EnableTag("CONTAINER_TOOLTIP_TAG");
        return testKitItem;
    }

    /// <summary>
    /// A material that doubles as a water filter. It is typed FILTER, tagged WATER_FILTER and given
    /// durability 1000.
    /// </summary>
    private GameItem KottonFabric()
    {
        GameItem fabricItem = Empty()
            .SetSpriteAndShape("Items/items_armor", "kotton_fabric");
        fabricItem.name = LocHelper.GetLocalizedItem("item_kotton_fabric_name");
        fabricItem.shortDescription = LocHelper.GetLocalizedItem("item_kotton_fabric_desc");
        fabricItem.flavorText = LocHelper.GetLocalizedItem("item_kotton_fabric_flavor");
        fabricItem.EnableManufacturer("pastel");
        fabricItem.SetGameItemType("MATERIAL");
        fabricItem.SetGameItemType("FILTER");
        fabricItem.unitValue = 65;
        AudioHelper.InitTextile(fabricItem);

        // Enables FILTER_SIZE_TAG and stores 150 in it. The other filters in this class store 22.
        fabricItem.ModifyTag("FILTER_SIZE_TAG", modifier: state => state.Enable().SetInt(150));
        DurabilityHelper.InitItemWithDurability(fabricItem, 1000);
        fabricItem.EnableTag(WATER_FILTER);
        return fabricItem;
    }

    /// <summary>
    /// The basic filter. It has durability 400, initialised through the PricingMode2 variant with
    /// the extra argument 1, and it has no recovery behavior.
    /// </summary>
    private GameItem WaterFilter()
    {
        GameItem filterItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "water_filter");
        filterItem.name = LocHelper.GetLocalizedItem("item_water_filter_name");
        filterItem.shortDescription = LocHelper.GetLocalizedItem("item_water_filter_desc");
        filterItem.flavorText = LocHelper.GetLocalizedItem("item_water_filter_flavor");
        filterItem.SetGameItemType("HOUSEHOLD_GOOD");
        filterItem.SetGameItemType("FILTER");
        filterItem.SetGameItemType("WATER_PURIFICATION_SUPPLY");
        filterItem.ModifyTag("FILTER_SIZE_TAG", modifier: state => state.Enable().SetInt(22));
        filterItem.SetValue(25);
        filterItem.EnableTag(WATER_FILTER);
        DurabilityHelper.InitItemWithDurabilityPricingMode2(filterItem, 400, 1);

        AudioHelper.InitPlasticContainer(filterItem);

        return filterItem;
    }

    /// <summary>
    /// Has the same filter size and starting durability as WaterFilter. It differs in using plain
    /// durability init, having a value of 350 and the LUXURY_ITEM type, and recovering durability
    /// over time.
    /// </summary>
    private GameItem WaterFilterAdvanced()
    {
        GameItem filterItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "water_filter_adv");
        filterItem.name = LocHelper.GetLocalizedItem("item_water_filter_adv_name");
        filterItem.shortDescription = LocHelper.GetLocalizedItem("item_water_filter_adv_desc");
        filterItem.flavorText = LocHelper.GetLocalizedItem("item_water_filter_adv_flavor");
        filterItem.SetGameItemType("HOUSEHOLD_GOOD");
        filterItem.SetGameItemType("FILTER");
        filterItem.SetGameItemType("WATER_PURIFICATION_SUPPLY");
        filterItem.SetGameItemType("LUXURY_ITEM");
        filterItem.ModifyTag("FILTER_SIZE_TAG", modifier: state => state.Enable().SetInt(22));
        filterItem.SetValue(350);
        filterItem.EnableTag(WATER_FILTER);
        DurabilityHelper.InitItemWithDurability(filterItem, 400);

        AudioHelper.InitPlasticContainer(filterItem);

        // At each cycle end the filter gains 50 durability. A filter worn down to 300 is back at
        // 350 after one cycle, with any limit left to DurabilityHelper.
        filterItem.onCycleEndSlotItemFunc = (curItem, curInv, marker) =>
        {
            DurabilityHelper.ChangeDurability(curItem, 50);
        };

        return filterItem;
    }

    /// <summary>
    /// A handheld purifier with durability 300, initialised through the PricingMode2 variant with
    /// the argument 25. That durability is spent by OnPortableWaterPurifierUsed according to the
    /// volume treated.
    /// </summary>
    private GameItem PortableWaterPurifier()
    {
        GameItem purifierItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "portable_water_purifier");
        purifierItem.name = LocHelper.GetLocalizedItem("item_portable_water_purifier_name");
        purifierItem.shortDescription = LocHelper.GetLocalizedItem("item_portable_water_purifier_desc");
        purifierItem.flavorText = LocHelper.GetLocalizedItem("item_portable_water_purifier_flavor");
        purifierItem.SetGameItemType("HOUSEHOLD_GOOD");
        purifierItem.SetGameItemType("WATER_PURIFICATION_SUPPLY");
        purifierItem.SetGameItemType("LUXURY_ITEM");
        purifierItem.SetValue(325);

        DurabilityHelper.InitItemWithDurabilityPricingMode2(purifierItem, 300, 25);
        AudioHelper.InitPlasticContainer(purifierItem);

        // Only an owned purifier can be selected.
        purifierItem.maySelectSlotItemFunc = (s, inv, marker) => GeneralHelper.IsItemOwned(s);
        purifierItem.canSelectSlotItemFunc = (s, inv, marker) => GeneralHelper.IsItemOwned(s);
        // Wires the This-target delegates, not the ItemTarget ones used by the strip and UV
        // filter. The may and can checks share CanPurifierTarget, so they always agree.
        purifierItem.mayThisTargetItemFunc = (s, t) => CanPurifierTarget(s, t);
        purifierItem.canThisTargetItemFunc = (s, t) => CanPurifierTarget(s, t);
        purifierItem.onThisTargetItemFunc = (s, t) => OnPortableWaterPurifierUsed(s, t);

        return purifierItem;
    }

    /// <summary>
    /// Requires the purifier and the target to be owned, the target to be a liquid container, and
    /// the target not to be empty.
    /// </summary>
    private static bool CanPurifierTarget(GameItem purifier, GameItem target)
    {
        return GeneralHelper.IsItemOwned(purifier)
            && GeneralHelper.IsItemOwned(target)
            && target.IsTag("LIQUID_CONTAINER_TAG")
            && !WaterHelper.IsEmpty(target);
    }

    /// <summary>
    /// Both refusal cases return before anything is changed, so an already-clean container or an
    /// undercharged purifier leaves both items untouched.
    /// </summary>
    private static void OnPortableWaterPurifierUsed(GameItem purifier, GameItem container)
    {
        // Purity of 9800 or more counts as already clean, and no durability is spent.
        if (WaterHelper.GetWaterPurity(container) >= 9800)
        {
            ShowPurifierMessage("mech_portable_purifier_already_clean");
            return;
        }
        // Adds PURIFIER_UL_PER_DURABILITY - 1 before dividing so that, for an integer volume, any
        // partial block costs a full point. For 250,000 this gives 349,999 / 100,000 = 3. For
        // exactly 100,000 the cost is 1, and for a volume of 1 it is also 1.
        int durabilityCost = (int)((WaterHelper.GetTotalVolume(container) + PURIFIER_UL_PER_DURABILITY - 1) / PURIFIER_UL_PER_DURABILITY);
        // Compares against the real durability. A cost of 3 with 2 durability left shows the
        // not-enough-charge message.
        if (durabilityCost > DurabilityHelper.GetRealDurability(purifier))
        {
            ShowPurifierMessage("mech_portable_purifier_not_enough_charge");
            return;
        }
        // Purifies first and then deducts the cost. A negative value is passed because
        // ChangeDurability is also used with +50 for recovery.
        WaterHelper.PurifyToBaseWater(container);
        DurabilityHelper.ChangeDurability(purifier, -durabilityCost);
    }

    /// <summary>
    /// Opens a single-button panel showing the localized mechanic text. Its confirm button only
    /// closes the panel.
    /// </summary>
    private static void ShowPurifierMessage(string mechanicKey)
    {
        GenericConfirmationUIManager.Instance.OpenPanelSingleButton(
            LocHelper.GetLocalizedMechanic(mechanicKey),
            LocHelper.GetLocalizedMainMenu("confirm"),
            () => GenericConfirmationUIManager.Instance.ClosePanel());
    }

    /// <summary>
    /// A plant-based filter with durability 200. Factory genetics from "hydroreed_seed" are applied
    /// after the filter setup.
    /// </summary>
    private GameItem HydroreedFilter()
    {
        GameItem filterItem = Empty()
            .SetSpriteAndShape("Items/items_hydroponic_plant", "hydroreed_filter");
        filterItem.name = LocHelper.GetLocalizedItem("item_hydroreed_filter_name");
        filterItem.shortDescription = LocHelper.GetLocalizedItem("item_hydroreed_filter_desc");
        filterItem.flavorText = LocHelper.GetLocalizedItem("item_hydroreed_filter_flavor");
        filterItem.SetGameItemType("HOUSEHOLD_GOOD");
        filterItem.SetGameItemType("FILTER");
        filterItem.SetGameItemType("WATER_PURIFICATION_SUPPLY");
        filterItem.ModifyTag("FILTER_SIZE_TAG", modifier: state => state.Enable().SetInt(22));
        filterItem.SetValue(20);
        filterItem.EnableTag(WATER_FILTER);
        DurabilityHelper.InitItemWithDurability(filterItem, 200);

        PlantGeneticsHelper.ApplyFactoryGenetics(filterItem, "hydroreed_seed");

        return filterItem;
    }

    private GameItem WaterPitcher()
    {
        // A single-slot inventory window that holds the pitcher's filter.
        var (window, inventory) = DirectoryUtils.CreateSlotInventoryWindow();
        GameItem containerItem = Empty()
            .SetContentWindow(window)
            .SetSpriteAndShape("Items/water_container4", "pitcher");
        containerItem.name = LocHelper.GetLocalizedItem("item_water_pitcher_name");
        containerItem.shortDescription = LocHelper.GetLocalizedItem("item_water_pitcher_desc");
        // Sets the identifier explicitly to "water_pitcher".
        containerItem.identifier = "water_pitcher";
        containerItem.SetGameItemType("HOUSEHOLD_GOOD");

        // Admits an item only if it is owned, tagged WATER_FILTER and not identified as
        // "uv_filter". This lets fabric, hydroreed and both water filters in and keeps the UV
        // filter out.
        inventory.mayInventoryAddItemFunc = (item, inv) => GeneralHelper.IsItemOwned(item) && item.IsTag(WATER_FILTER) && item.identifier != "uv_filter";
        // Shows a faded water filter image in the slot background.
        inventory.SetBackgroundFadeSprite("Items/items_amenities", "water_filter", 0.5f, 0.5f);

        // This is a liquid container that passes what it pours through the filter it holds.
        WaterHelper.InitLiquidContainerItem(containerItem, 3000, 25, isFilterContainer: true);
        // Filter-specific audio replaces the plastic container sounds used by the filters
        // themselves.
        AudioHelper.InitWaterFilter(containerItem);
        containerItem.EnableTag("CONTAINER_TOOLTIP_TAG");
        return containerItem;
    }

    /// <summary>
    /// The redeemable ticket. LotteryHelper sets up its prize state, and activation requires
    /// ownership and a redeemable prize.
    /// </summary>
    private GameItem LotteryTicket()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "lottery");
        newItem.name = LocHelper.GetLocalizedItem("item_lottery_ticket_name");
        newItem.shortDescription = LocHelper.GetLocalizedItem("item_lottery_ticket_desc");
        newItem.flavorText = LocHelper.GetLocalizedItem("item_lottery_ticket_flavor");
        LotteryHelper.InitLotteryTicket(newItem);
        newItem.SetValue(25);
        // REPO_ELIGIBLE_OVERRIDE_TAG is enabled on both ticket kinds.
        newItem.EnableTag("REPO_ELIGIBLE_OVERRIDE_TAG");
        InitLotteryPaper(newItem);
        newItem.canActivateSlotItemFunc = (item, inv, marker) => GeneralHelper.IsItemOwned(item) && LotteryHelper.CanRedeemPrize(item);
        newItem.mayActivateSlotItemFunc = (item, inv, marker) => GeneralHelper.IsItemOwned(item) && LotteryHelper.CanRedeemPrize(item);
        // All prize handling happens inside LotteryHelper.TryRedeemPrize. The can and may checks
        // use the same condition.
        newItem.onActivateSlotItemFunc = (curItem, curInv, marker) => LotteryHelper.TryRedeemPrize(curItem);
        AudioHelper.InitPaperSheet(newItem);
        return newItem;
    }

    /// <summary>
    /// A worthless ticket valued at 1. It gets the shared lottery-paper setup, but no LotteryHelper
    /// init and no activation delegates, so it cannot be redeemed.
    /// </summary>
    private GameItem LotteryTicketOld()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "lottery_old");
        newItem.name = LocHelper.GetLocalizedItem("item_lottery_ticket_old_name");
        newItem.shortDescription = LocHelper.GetLocalizedItem("item_lottery_ticket_old_desc");
        newItem.flavorText = LocHelper.GetLocalizedItem("item_lottery_ticket_old_flavor");
        newItem.SetValue(1);
        newItem.EnableTag("REPO_ELIGIBLE_OVERRIDE_TAG");
        InitLotteryPaper(newItem);
        AudioHelper.InitPaperSheet(newItem);
        return newItem;
    }

    /// <summary>
    /// Enables LOTTERY_PAPER_TAG now and again on every load, and strips the DOCUMENT type on load.
    /// A loaded ticket therefore always ends up tagged and without that type, whatever was saved.
    /// </summary>
    private static void InitLotteryPaper(GameItem item)
    {
        item.EnableTag("LOTTERY_PAPER_TAG");
        item.onLoaded += loaded =>
        {
            loaded.EnableTag("LOTTERY_PAPER_TAG");
            loaded.RemoveGameItemType("DOCUMENT");
        };
    }

    private GameItem NeuroactivePerfume()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "perfume1");
        newItem.name = LocHelper.GetLocalizedItem("item_neuroactive_perfume_name");
        newItem.SetValue(150);
        newItem.SetGameItemType("LUXURY_ITEM");
        newItem.EnableManufacturer("solana");
        newItem.flavorText = LocHelper.GetLocalizedItem("item_neuroactive_perfume_flavor");
        newItem.shortDescription = LocHelper.GetLocalizedItem("item_neuroactive_perfume_desc");
        AudioHelper.InitGlass(newItem);

        // Shares the spray delegates with the self-refilling perfume. The use-count setup below is
        // what separates the two.
        InitNeuroactivePerfumeSpray(newItem);

        // Five uses valued 30 each, and the item is deleted when its uses run out.
        UseCountHelper.InitUseCountItem(newItem, 5, transferable: true, destroyOnEmpty: true, useAutoValue: true, 0, 30);

        return newItem;
    }

    /// <summary>
    /// Attaches the spray behavior shared by both neuroactive perfumes. Spraying is allowed only
    /// when the current client exists and has perfumeInfluence 0, and it then sets the influence to
    /// 1.
    /// </summary>
    private static void InitNeuroactivePerfumeSpray(GameItem item)
    {
        item.canActivateSlotItemFunc = (s, inv, marker) =>
        {
            if (!GeneralHelper.IsItemOwned(s))
            {
                return false;
            }

            if (PlayerStore.Instance.currentClientInstance == null)
            {
                return false;
            }
            // Any nonzero influence blocks spraying, including 2 from the pheromone perfume, so
            // this perfume never overwrites another perfume's effect.
            if (PlayerStore.Instance.currentClientInstance.GetClientBlueprint().perfumeInfluence != 0)
            {
                return false;
            }

            // Only the can check tests the remaining uses. The may check below omits it, so an
            // empty bottle can pass may but not can.
            if (!UseCountHelper.CanUse(s))
            {
                return false;
            }

            return true;
        };
        item.mayActivateSlotItemFunc = (s, inv, marker) =>
        {
            if (!GeneralHelper.IsItemOwned(s))
            {
                return false;
            }

            if (PlayerStore.Instance.currentClientInstance == null)
            {
                return false;
            }
            if (PlayerStore.Instance.currentClientInstance.GetClientBlueprint().perfumeInfluence != 0)
            {
                return false;
            }

            return true;
        };
        // Runs after the checks above, which require a current client instance. It consumes a use,
        // sets influence 1, refreshes the counter item and plays the spray sound.
        item.onActivateSlotItemFunc = (curItem, curInv, marker) =>
        {
            UseCountHelper.Use(curItem);

            PlayerStore.Instance.currentClientInstance.GetClientBlueprint().perfumeInfluence = 1;
            PlayerStore.Instance.RefreshCounterItem();
            AudioManager.Instance.Play2("perfume_spray");
        };
    }

    /// <summary>
    /// Uses a sprite from the misc sheet and is valued at 1000. Its spray behavior is the same as
    /// NeuroactivePerfume's.
    /// </summary>
    private GameItem SelfRefillingNeuroactivePerfume()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_misc", "eleanor_perfume");
        newItem.name = LocHelper.GetLocalizedItem("item_self_refilling_perfume_name");
        newItem.SetValue(1000);
        newItem.SetGameItemType("LUXURY_ITEM");
        newItem.EnableManufacturer("solana");
        newItem.flavorText = LocHelper.GetLocalizedItem("item_self_refilling_perfume_flavor");
        newItem.shortDescription = LocHelper.GetLocalizedItem("item_self_refilling_perfume_desc");
        AudioHelper.InitGlass(newItem);

        InitNeuroactivePerfumeSpray(newItem);
        // Also marked IMPORTANT_TAG.
        newItem.EnableTag("IMPORTANT_TAG");

        // Unlike NeuroactivePerfume, the uses carry no value and the item is not deleted
        // when empty. InitAutoRefill restores it on the SELF_REFILLING_PERFUME_DAYS cycle instead.
        UseCountHelper.InitUseCountItem(newItem, 5, transferable: true, destroyOnEmpty: false, useAutoValue: false, 0, 0);
        UseCountHelper.InitAutoRefill(newItem, SELF_REFILLING_PERFUME_DAYS);

        return newItem;
    }

    /// <summary>
    /// A contraband perfume, set up with ContrabandHelper using the argument 2. It writes
    /// perfumeInfluence 2 and refuses only when 2 is already set.
    /// </summary>
    private GameItem PheromonePerfume()
    {
        GameItem newItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "perfume2");
        newItem.name = LocHelper.GetLocalizedItem("item_pheromone_perfume_name");
        ContrabandHelper.InitContrabandItem(newItem, 2);
        newItem.SetValue(200);
        newItem.SetGameItemType("LUXURY_ITEM");
        newItem.EnableManufacturer("solana");
        newItem.flavorText = LocHelper.GetLocalizedItem("item_pheromone_perfume_flavor");
        newItem.shortDescription = LocHelper.GetLocalizedItem("item_pheromone_perfume_desc");
        AudioHelper.InitGlass(newItem);
        newItem.canActivateSlotItemFunc = (s, inv, marker) =>
        {
            if (!GeneralHelper.IsItemOwned(s))
            {
                return false;
            }

            if (PlayerStore.Instance.currentClientInstance == null)
            {
                return false;
            }
            // Only influence 2 blocks spraying. From 1 set by a neuroactive perfume, this perfume
            // can still be sprayed and overwrites it with 2, after which both perfume kinds
            // refuse.
            if (PlayerStore.Instance.currentClientInstance.GetClientBlueprint().perfumeInfluence == 2)
            {
                return false;
            }

            return true;
        };
        // The can and may checks are identical here, and neither tests the remaining uses.
        newItem.mayActivateSlotItemFunc = (s, inv, marker) =>
        {
            if (!GeneralHelper.IsItemOwned(s))
            {
                return false;
            }

            if (PlayerStore.Instance.currentClientInstance == null)
            {
                return false;
            }
            if (PlayerStore.Instance.currentClientInstance.GetClientBlueprint().perfumeInfluence == 2)
            {
                return false;
            }

            return true;
        };
        newItem.onActivateSlotItemFunc = (curItem, curInv, marker) =>
        {
            UseCountHelper.Use(curItem);

            // Overwrites any previous influence with 2.
            PlayerStore.Instance.currentClientInstance.GetClientBlueprint().perfumeInfluence = 2;
            PlayerStore.Instance.RefreshCounterItem();
            AudioManager.Instance.Play2("perfume_spray");
        };
        // Set up the same way as NeuroactivePerfume's use count, but with 40 in place of 30.
        UseCountHelper.InitUseCountItem(newItem, 5, transferable: true, destroyOnEmpty: true, useAutoValue: true, 0, 40);
        return newItem;
    }
}
