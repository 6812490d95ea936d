/// <summary>
/// Registers factories for hydroponic crops, seeds, a plant analyser tool and a plant DNA disk
/// under string keys. Every factory starts from Empty(), inherited from ItemDirectory, and then
/// sets the sprite, localized text, item types, value and type-specific initializers on it. Each
/// seed passes its own registry key to InitSeedItem. Most crop items name a seed key in
/// ApplyFactoryGenetics, so the same strings link a crop to its seed. Two factories subscribe
/// handlers to onLoaded, so that derived state is recomputed whenever the item is loaded and not
/// only when it is built.
/// </summary>
public class HydroponicDirectory : ItemDirectory
{
    /// <summary>
    /// Each key maps to a lambda, so an item is built only when its factory is invoked, not at
    /// registration. Several of these keys reappear as string arguments to InitSeedItem and
    /// ApplyFactoryGenetics further down.
    /// </summary>
    protected override void InitDirectory()
    {
        Add("nutrifruit", () => Nutrifruit());
        Add("nutrifruit_seed", () => NutrifruitSeed());
        // The registry key is kotton_fiber, while the sprite and the method use kotton_plant;
        // lookups go by the key registered here.
        Add("kotton_fiber", () => KottonPlant());
        Add("kotton_seed", () => KottonSeed());
        Add("dream_cap", () => DreamCap());
        Add("dream_cap_seed", () => DreamCapSeed());
        Add("meal_cap", () => MealCap());
        Add("nightmare_cap", () => NightmareCap());
        Add("plant_analyser", () => PlantAnalyser());
        Add("coffee_bean", () => CoffeeBean());
        Add("fillerweed", () => Fillerweed());
        Add("fillerweed_seed", () => FillerweedSeed());
        Add("hydroreed_seed", () => HydroreedSeed());
        Add("bloomberry_seed", () => BloomberrySeed());
        Add("plant_dna_disk", () => PlantDnaDisk());
    }

    GameItem Nutrifruit()
    {
        var nutrifruit = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "nutrifruit");
        nutrifruit.name = LocHelper.GetLocalizedItem("item_nutrifruit_name");
        FoodItemDirectory.TransformEdible(nutrifruit, 100);
        nutrifruit.EnableManufacturer("pastel");
        nutrifruit.unitValue = 12;
        // Nutrifruit is the only factory in this class that assigns identifier explicitly.
        nutrifruit.identifier = "nutrifruit";
        nutrifruit.SetGameItemType("FOOD");
        nutrifruit.shortDescription = LocHelper.GetLocalizedItem("item_nutrifruit_desc");
		

        nutrifruit.SetPotatoComposition(250f);
        nutrifruit.SetCalories(240);
        
        nutrifruit.InitProduce();
        // The genetics key is the same string as the seed's registry key and its InitSeedItem
        // argument.
        nutrifruit.ApplyFactoryGenetics("nutrifruit_seed");
        
        return nutrifruit;
    }

    GameItem KottonPlant()
    {
        var kottonPlant = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "kotton_plant");
        kottonPlant.name = LocHelper.GetLocalizedItem("item_kotton_fiber_name");
        kottonPlant.EnableManufacturer("pastel");
        kottonPlant.shortDescription = LocHelper.GetLocalizedItem("item_kotton_fiber_desc");
        kottonPlant.SetGameItemType("MATERIAL");
        
        kottonPlant.unitValue = 46;
        kottonPlant.InitLeafy();
        return kottonPlant;
    }

    GameItem NutrifruitSeed()
    {
        var seed = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "nutrifruit_seed");
        seed.name = LocHelper.GetLocalizedItem("item_nutrifruit_seed_name");
        seed.EnableManufacturer("pastel");
        seed.InitSeedItem("nutrifruit_seed");
        seed.shortDescription = LocHelper.GetLocalizedItem("item_nutrifruit_seed_desc");
        seed.SetGameItemType("SEED");
        seed.unitValue = 40;
        // The freed state is read once, when the seed is built. If it holds, the infertile trait
        // rank is set to 0; otherwise this method leaves that trait untouched.
        if(PlantList.IsNutrifruitFreed())
        {
            seed.SetTraitRank("infertile", 0);
        }
        // The strain is refreshed now and then again through onLoaded each time the item is
        // loaded, so a loaded seed reflects the current strain state rather than only the state at
        // build time.
        PlantList.RefreshNutrifruitStrain(seed);
        seed.onLoaded += PlantList.RefreshNutrifruitStrain;
        return seed;
    }

    GameItem KottonSeed()
    {
        var seed = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "kotton_plant_seed");
        seed.name = LocHelper.GetLocalizedItem("item_kotton_seed_name");
        seed.EnableManufacturer("pastel");
        seed.InitSeedItem("kotton_seed");
        seed.shortDescription = LocHelper.GetLocalizedItem("item_kotton_seed_desc");
        seed.SetGameItemType("SEED");
        seed.unitValue = 20;
        return seed;
    }

    GameItem DreamCapSeed()
    {
        var seed = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "dream_cap_seed");
        seed.name = LocHelper.GetLocalizedItem("item_dream_cap_seed_name");
        seed.InitSeedItem("dream_cap_seed");
        // The seed is marked contraband with argument 1, while the dream cap passes 2 and the
        // nightmare cap passes 3.
        ContrabandHelper.InitContrabandItem(seed, 1);
        seed.SetGameItemType("SEED");
        seed.unitValue = 24;
        return seed;
    }

    /// <summary>
    /// The coffee bean is both produce and its own seed. It calls InitSeedItem and
    /// ApplyFactoryGenetics with the same coffee_bean key, and it is also set up as a chemical item
    /// with a coffee bean composition.
    /// </summary>
    GameItem CoffeeBean()
    {
        var item = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "coffee_bean");
        item.name = LocHelper.GetLocalizedItem("item_coffee_bean_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_coffee_bean_desc");
        item.unitValue = 28;
        item.SetGameItemType("HOUSEHOLD_GOOD");
        item.SetGameItemType("SEED");
        ChemicalHelper.InitChemItem(item, true, false);
        item.SetCoffeeBeanComposition(80f);
        item.InitSeedItem("coffee_bean");
        item.ApplyFactoryGenetics("coffee_bean");
        return item;
    }

    GameItem DreamCap()
    {
        var item = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "dream_cap");
        item.name = LocHelper.GetLocalizedItem("item_dream_cap_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_dream_cap_desc");
        item.unitValue = 23;
        item.SetGameItemType("CHEMICAL_SUPPLIES");
        ContrabandHelper.InitContrabandItem(item, 2);
        item.SetDreamCapComposition(32.5f, false);
        item.InitProduce();
        item.ApplyFactoryGenetics("dream_cap_seed");
        return item;
    }

    GameItem MealCap()
    {
        var item = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "meal_cap");
        item.name = LocHelper.GetLocalizedItem("item_meal_cap_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_meal_cap_desc");
        item.unitValue = 19;
        item.SetGameItemType("FOOD");
        // This call uses the same composition method and the same 32.5 amount as DreamCap, but
        // passes true. Unlike DreamCap, the meal cap is not marked contraband and gets no factory
        // genetics.
        item.SetDreamCapComposition(32.5f, true);
        item.InitProduce();
        return item;
    }

    GameItem NightmareCap()
    {
        var item = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "nightmare_cap");
        item.name = LocHelper.GetLocalizedItem("item_nightmare_cap_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_nightmare_cap_desc");
        item.unitValue = 26;
        item.SetGameItemType("CHEMICAL_SUPPLIES");
        item.SetGameItemType("POISON");
        ContrabandHelper.InitContrabandItem(item, 3);
        item.SetNightmareCapComposition(32.5f);
        item.InitProduce();
        // No nightmare cap seed is registered. This cap takes its genetics from dream_cap_seed,
        // with farm_module_nightmare_cap as an extra argument.
        item.ApplyFactoryGenetics("dream_cap_seed", "farm_module_nightmare_cap");
        return item;
    }
    GameItem PlantAnalyser()
    {
        var analyser = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "plant_analyser");

        analyser.name = LocHelper.GetLocalizedItem("item_plant_analyser_name");
        analyser.shortDescription = LocHelper.GetLocalizedItem("item_plant_analyser_desc");
        analyser.SetGameItemType("FARMING_SUPPLIES");
        analyser.SetGameItemType("TOOL");
        analyser.InitScanner();
        analyser.SetValue(200);
        analyser.EnableTag("CAN_USE_ON_NON_OWNED_TAG", false);
        // Both slot checks require only that the analyser itself is owned; the other two
        // parameters are discarded.
        analyser.maySelectSlotItemFunc = (s, _, _) => s.IsItemOwned();
        analyser.canSelectSlotItemFunc = (s, _, _) => s.IsItemOwned();
        // This is where targeting is filtered. The analyser must be owned, and the target must
        // carry SEED without CONTAINER_TAG; for example, an item tagged both SEED and
        // CONTAINER_TAG is rejected.
        analyser.mayItemTargetItemFunc = (s,t) => s.IsItemOwned() && t.IsTag("SEED") && !t.IsTag("CONTAINER_TAG");
        // This check always passes and leaves all target filtering to the may check above.
        analyser.canItemTargetItemFunc = (s,t) => true;
        analyser.onItemTargetItemFunc = (s,t) =>
        {
            // The SEED tag is tested again here, so a non-seed target that reaches this handler
            // gets neither the UI nor the sound.
            if(t.IsTag("SEED"))
            {
                PlantAnalyserUIManager.Instance.OpenUI(t);
                AudioManager.Instance.Play3("scanner_activate");
            }

        };

        return analyser;
    }

    GameItem FillerweedSeed()
    {
        var seed = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "fillerweed_seed");
        seed.name = LocHelper.GetLocalizedItem("item_fillerweed_seed_name");
        seed.InitSeedItem("fillerweed_seed");
        seed.shortDescription = LocHelper.GetLocalizedItem("item_fillerweed_seed_desc");
        seed.SetGameItemType("SEED");
        seed.unitValue = 9;
        return seed;
    }

    GameItem Fillerweed()
    {
        var fillerweed = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "fillerweed");
        fillerweed.name = LocHelper.GetLocalizedItem("item_fillerweed_name");
        fillerweed.shortDescription = LocHelper.GetLocalizedItem("item_fillerweed_desc");
        fillerweed.flavorText = LocHelper.GetLocalizedItem("item_fillerweed_flavor");
        
        fillerweed.unitValue = 11;
        fillerweed.SetGameItemType("FOOD");
        // Fillerweed is made edible through InitFoodItem with 259 and two false flags, instead of
        // the TransformEdible and SetCalories pair that Nutrifruit uses.
        fillerweed.InitFoodItem(259, false, false);
        fillerweed.InitLeafy();
        fillerweed.ApplyFactoryGenetics("fillerweed_seed");
        return fillerweed;
    }

    /// <summary>
    /// Only the seeds are registered for hydroreed and bloomberry; this directory registers no crop
    /// item for either of them.
    /// </summary>
    GameItem HydroreedSeed()
    {
        var seed = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "hydroreed_seed");
        seed.name = LocHelper.GetLocalizedItem("item_hydroreed_seed_name");
        seed.InitSeedItem("hydroreed_seed");
        seed.shortDescription = LocHelper.GetLocalizedItem("item_hydroreed_seed_desc");
        seed.SetGameItemType("SEED");
        seed.unitValue = 20;
        return seed;
    }

	/// <summary>
	/// The disk gets no name or description here. It starts on the empty black disk sprite.
	/// </summary>
	GameItem PlantDnaDisk()
	{
        var item = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "dna_disk_black_empty");

		item.unitValue = 140;

		item.InitDisk();
		item.InitTinyItem();

		// UpdateDiskDisplay is subscribed to onLoaded, so the disk display is recomputed each time
		// the item loads.
		item.onLoaded += PlantGeneticsHelper.UpdateDiskDisplay;

        return item;
	}

    GameItem BloomberrySeed()
    {
        var seed = Empty().SetSpriteAndShape("Items/items_hydroponic_plant", "bloomberry_seed");
        seed.name = LocHelper.GetLocalizedItem("item_bloomberry_seed_name");
        seed.EnableManufacturer("pastel");
        seed.InitSeedItem("bloomberry_seed");
        seed.shortDescription = LocHelper.GetLocalizedItem("item_bloomberry_seed_desc");
        seed.SetGameItemType("SEED");
        seed.unitValue = 40;
        return seed;
    }

}
