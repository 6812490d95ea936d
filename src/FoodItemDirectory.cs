/*
 * Registers food, drink, liquid-container and medical-bottle item factories under string keys, and
 * builds a fresh GameItem from each factory when its key is requested. InitDirectory pairs each
 * key with a lambda that calls one factory. Each factory starts from Empty(), sets a localized
 * name, a sprite, a value and type flags, then hands the item to helpers (FoodItemHelper,
 * WaterHelper, ConsumableHelper, AudioHelper) that attach consumption, liquid and sound behaviour.
 * A few items get their own interaction callbacks: the red beer swaps itself for an empty bottle
 * in the same inventory spot, and nudka and the water rations pour into a targeted item and then
 * destroy themselves. TransformEdible is public and static so that a cooked cup noodle can be
 * turned drinkable when it is loaded.
 */
using System;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class FoodItemDirectory : ItemDirectory
{
    public const string XENO_MEAT_TAG = "XENO_MEAT_TAG";
    
    /// <summary>
    /// Tag key enabled on every red beer this directory builds. It is public so other code can test
    /// for it with the same constant rather than a copied string.
    /// </summary>
    public const string RED_IMP_BEER_TAG = "RED_IMP_BEER_TAG";
    /// <summary>
    /// Each key is bound to a lambda rather than an item, so every request runs the factory again
    /// and gets its own GameItem. Keys are also looked up by string elsewhere in this class:
    /// RedBeer fetches "empty_beer_bottle" through DirectoryMaster, and the liquid containers set
    /// their identifier to their own key. Renaming a key means updating those strings too.
    /// </summary>
    protected override void InitDirectory()
    {
        this.Add("processed_milk", () => this.ProcessedMilk());
        this.Add("processed_juice", () => this.ProcessedJuice());
        this.Add("processed_meat", () => this.ProcessedMeat());
        this.Add("bottle_hot_sauce", () => this.BottleHotSauce());
        this.Add("bottled_water_premium", () => this.BottledWaterPremium());
        this.Add("red_beer", () => this.RedBeer());
        this.Add("empty_beer_bottle", () => this.EmptyBeerBottle());
        this.Add("bottled_water", () => this.BottledWater());
        this.Add("small_bottled_water", () => this.SmallBottledWater());
        this.Add("mini_bottle", () => this.MiniBottle());
        // The only entry whose item is built outside this class, by LiquidLuckHelper.
        this.Add("liquid_luck", () => LiquidLuckHelper.CreateLiquidLuck());
        this.Add("med_bottle_red", () => this.MedBottleRed());
        this.Add("med_bottle_blue", () => this.MedBottleBlue());
        this.Add("med_bottle_violet", () => this.MedBottleViolet());
        this.Add("med_bottle_orange", () => this.MedBottleOrange());
        this.Add("med_bottle_small_pink", () => this.MedBottleSmallPink());
        this.Add("1ml_dropper", () => this.Dropper1ml());
        this.Add("5ml_dropper", () => this.Dropper5ml());
        this.Add("25ml_cylinder", () => this.Cylinder25ml());
        this.Add("50ml_cylinder", () => this.Cylinder50ml());
        this.Add("100ml_cylinder", () => this.Cylinder100ml());
        this.Add("large_bottled_water", () => this.LargeBottledWater());
        this.Add("water_jug", () => this.WaterJug());
        this.Add("soda_red", () => this.SodaRed());
        this.Add("energy_drink", () => this.EnergyDrink());
        this.Add("nudka", () => this.Nudka());
        this.Add("galaxy_blend", () => this.GalaxyBlend());
        this.Add("cat_bar", () => this.CatBar());
        this.Add("li_eat_snackbar", () => this.LiEatSnackbar());
        this.Add("small_raw_meat", () => this.SmallRawMeat());
        this.Add("morsel", () => this.Morsel());
        this.Add("small_morsel", () => this.SmallMorsel());
        this.Add("raw_meat", () => this.RawMeat());
        this.Add("fat_meat", () => this.FatMeat());
        this.Add("meat_scrap", () => this.MeatScrap());
        this.Add("cup_noodle", () => this.CupNoodle());
        this.Add("water_ration", () => this.WaterRation());
        this.Add("water_ration_small", () => this.WaterRationSmall());
        this.Add("processed_cheese", () => this.ProcessedCheese());
        this.Add("beis_icecream", () => this.BeisIcecream());
    }

    /// <summary>
    /// Carries both FOOD and TREAT types and gets a short description as well as flavour text. The
    /// food setup runs last, after the carton audio.
    /// </summary>
    private GameItem BeisIcecream()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_beis_icecream_name")).SetSpriteAndShape("Items/items_food", "beis_icecream");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_beis_icecream_flavor");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_beis_icecream_desc");
        gameItem.unitValue = 40L;
        gameItem.SetGameItemType("FOOD");
        gameItem.SetGameItemType("TREAT");
        AudioHelper.InitCartonBox(gameItem);
        // Like the other packaged foods, this passes false for both flags. Only the meat factories
        // pass true for the last flag, and only ProcessedMeat passes true for both.
        FoodItemHelper.InitFoodItem(gameItem, 1500, false, false);
        return gameItem;
    }

    private GameItem ProcessedMilk()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_processed_milk_name")).SetSpriteAndShape("Items/items_food", "items_food_pilk_alt");
        gameItem.unitValue = 16L;
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_processed_milk_flavor");
        gameItem.SetGameItemType("PROCESSED_FOOD");
        gameItem.SetGameItemType("BREVAGE");
        gameItem.SetGameItemType("FOOD");
        AudioHelper.InitCartonBox(gameItem);
        FoodItemHelper.InitFoodItem(gameItem, 600, false, false);
        return gameItem;
    }

    private GameItem ProcessedJuice()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_processed_juice_name")).SetSpriteAndShape("Items/items_food", "items_food_juice");
        gameItem.unitValue = 14L;
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_processed_juice_desc");
        gameItem.SetGameItemType("PROCESSED_FOOD");
        gameItem.SetGameItemType("BREVAGE");
        gameItem.SetGameItemType("FOOD");
        AudioHelper.InitCartonBox(gameItem);
        FoodItemHelper.InitFoodItem(gameItem, 450, false, false);
        return gameItem;
    }
    
    /// <summary>
    /// Canned meat from the "davre" manufacturer. FOOD is set before the manufacturer and audio,
    /// and PROCESSED_FOOD after them.
    /// </summary>
    private GameItem ProcessedMeat()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_processed_meat_name")).SetSpriteAndShape("Items/items_food", "processed_meat");
        gameItem.SetGameItemType("FOOD");
        gameItem.EnableManufacturer("davre");
        AudioHelper.InitCannedFood(gameItem);
        gameItem.unitValue = 25L;
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_processed_meat_desc");
        gameItem.SetGameItemType("PROCESSED_FOOD");
        // The one InitFoodItem call in this class with both flags set to true.
        FoodItemHelper.InitFoodItem(gameItem, 800, true, true);
        return gameItem;
    }

    /// <summary>
    /// Gets its nutrition amenity directly through AddAmenities. No FoodItemHelper or
    /// TransformEdible setup runs for it, so it is configured differently from the other foods
    /// here.
    /// </summary>
    private GameItem BottleHotSauce()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_bottle_hot_sauce_name")).SetSpriteAndShape("Items/items_food", "hot_sauce");
        gameItem.SetGameItemType("FOOD");
        gameItem.AddAmenities("amenities_nutrition", 1, 100);
        gameItem.unitValue = 50L;
        AudioHelper.InitGlass(gameItem);
        return gameItem;
    }

    /// <summary>
    /// A premium water that is not set up as a liquid container. It is typed only as LUXURY_ITEM
    /// and WATER, and its unitValue of 325 is the highest in this directory.
    /// </summary>
    private GameItem BottledWaterPremium()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_bottled_water_premium_name")).SetSpriteAndShape("Items/items_food", "water_bottle_full_premium");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_bottled_water_premium_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_bottled_water_premium_flavor");
        gameItem.unitValue = 325L;
        AudioHelper.InitPlasticBottle(gameItem);
        gameItem.SetGameItemType("LUXURY_ITEM");
        gameItem.SetGameItemType("WATER");
        return gameItem;
    }

    /// <summary>
    /// The activation callback below uses the captured local `item`, not its `curItem` parameter.
    /// The beer it consumes is therefore always the instance this factory built.
    /// </summary>
    private GameItem RedBeer()
    {
        GameItem item = this.Empty().SetName(LocHelper.GetLocalizedItem("item_red_beer_name")).SetSpriteAndShape("Items/items_food", "red_beer");
        item.flavorText = LocHelper.GetLocalizedItem("item_red_beer_flavor");
        item.unitValue = 18L;
        item.EnableManufacturer("spacer");
        // The tag is enabled here, before the type flags and the alcohol setup.
        item.EnableTag(FoodItemDirectory.RED_IMP_BEER_TAG, false);
        item.SetGameItemType("SUBSTANCE");
        item.SetGameItemType("ALCOHOL");
        item.SetGameItemType("BREVAGE");
        ConsumableHelper.InitAlcohol(item, 1);
        item.onActivateSlotItemFunc = (curItem, curInv, marker) =>
        {
            // Reads the ALCOHOL_VALUE tag as an int, so the tag has to be readable by the time the
            // beer is activated.
            PlayerStore.Instance.healthData.ConsumeAlcohol(item.GetTagReadonly("ALCOHOL_VALUE").GetInt());
            // Copies the beer's shape before it is expelled, so the empty bottle can be offered
            // the same footprint the beer occupied.
            GridShape fullShape = item.modifiedShape.Clone();
            curInv.Expel(item);
            // Fetches a new empty bottle by key. The key must match the "empty_beer_bottle"
            // registration in InitDirectory.
            GameItem bottle = DirectoryMaster.Item("empty_beer_bottle", true);
            // A result of zero or less from TryAcceptOnce is treated as the bottle not being
            // placed in the freed slot, and EmporiumTryAdd is tried on the same inventory instead.
            if (curInv.TryInventorySlot(bottle, fullShape, null).TryAcceptOnce(-1) <= 0)
                GraphUtils.EmporiumTryAdd(curInv, bottle);
            // Runs on the bottle whichever placement path was taken.
            bottle.Validate();
        };
        AudioHelper.InitGlass(item);
        return item;
    }

    /// <summary>
    /// The item RedBeer's activation leaves behind. It is typed JUNK and has no consumption setup.
    /// </summary>
    private GameItem EmptyBeerBottle()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_empty_beer_bottle_name")).SetSpriteAndShape("Items/items_food", "empty_beer_bottle");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_empty_beer_bottle_desc");
        gameItem.unitValue = 5L;
        AudioHelper.InitGlass(gameItem);
        gameItem.SetGameItemType("JUNK");
        return gameItem;
    }

    /// <summary>
    /// Plain water bottle. The second InitLiquidContainerItem argument matches the unitValue set
    /// above, and the flag pattern false, false, false, true is shared by every plain water
    /// container here.
    /// </summary>
    private GameItem BottledWater()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_bottled_water_name")).SetSpriteAndShape("Items/water_container3", "normal");
        gameItem.unitValue = 5L;
        // The identifier is set by hand to the same string as its directory key. The same is done
        // for each container below.
        gameItem.identifier = "bottled_water";
        WaterHelper.InitLiquidContainerItem(gameItem, 750, 5, false, false, false, true, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    private GameItem SmallBottledWater()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_small_bottled_water_name")).SetSpriteAndShape("Items/water_container3", "small");
        gameItem.unitValue = 4L;
        gameItem.identifier = "small_bottled_water";
        WaterHelper.InitLiquidContainerItem(gameItem, 450, 4, false, false, false, true, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    private GameItem MiniBottle()
    {
        // Smallest of the plain water bottles. Apart from its sprite, identifier and numbers, it
        // is set up the same way as BottledWater.
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_mini_bottle_name")).SetSpriteAndShape("Items/water_container3", "mini");
        gameItem.unitValue = 3L;
        gameItem.identifier = "mini_bottle";
        WaterHelper.InitLiquidContainerItem(gameItem, 250, 3, false, false, false, true, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    /// <summary>
    /// The medical bottles use the items_medical sprite sheet and pass false for all four flags,
    /// where the plain water bottles pass true for the last one.
    /// </summary>
    private GameItem MedBottleRed()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_med_bottle_red_name")).SetSpriteAndShape("Items/items_medical", "med_bottle_red");
        gameItem.unitValue = 3L;
        gameItem.identifier = "med_bottle_red";
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_med_bottle_red_flavor");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_med_bottle_red_desc");
        WaterHelper.InitLiquidContainerItem(gameItem, 250, 3, false, false, false, false, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    private GameItem MedBottleBlue()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_med_bottle_blue_name")).SetSpriteAndShape("Items/items_medical", "med_bottle_blue");
        gameItem.unitValue = 3L;
        gameItem.identifier = "med_bottle_blue";
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_med_bottle_blue_flavor");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_med_bottle_blue_desc");
        WaterHelper.InitLiquidContainerItem(gameItem, 250, 3, false, false, false, false, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    /// <summary>
    /// Unlike the red, blue and orange bottles, this one sets a short description but no flavour
    /// text.
    /// </summary>
    private GameItem MedBottleViolet()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_med_bottle_violet_name")).SetSpriteAndShape("Items/items_medical", "med_bottle_violet");
        gameItem.unitValue = 3L;
        gameItem.identifier = "med_bottle_violet";
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_med_bottle_violet_desc");
        WaterHelper.InitLiquidContainerItem(gameItem, 250, 3, false, false, false, false, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    private GameItem MedBottleOrange()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_med_bottle_orange_name")).SetSpriteAndShape("Items/items_medical", "med_bottle_orange");
        gameItem.unitValue = 3L;
        gameItem.identifier = "med_bottle_orange";
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_med_bottle_orange_flavor");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_med_bottle_orange_desc");
        WaterHelper.InitLiquidContainerItem(gameItem, 250, 3, false, false, false, false, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    /// <summary>
    /// The cheapest of the medical bottles by unitValue. Its second container argument is 3, while
    /// its unitValue is 1.
    /// </summary>
    private GameItem MedBottleSmallPink()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_med_bottle_small_pink_name")).SetSpriteAndShape("Items/items_medical", "med_bottle_small_pink");
        gameItem.unitValue = 1L;
        gameItem.identifier = "med_bottle_small_pink";
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_med_bottle_small_pink_desc");
        WaterHelper.InitLiquidContainerItem(gameItem, 150, 3, false, false, false, false, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    /// <summary>
    /// By far the most valuable container here, at unitValue 120. The droppers pass false, true,
    /// true, false for the flags, while the cylinders pass false, true, false, true.
    /// </summary>
    private GameItem Dropper1ml()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_1ml_dropper_name")).SetSpriteAndShape("Items/water_container3", "1ml");
        gameItem.unitValue = 120L;
        gameItem.identifier = "1ml_dropper";
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_1ml_dropper_flavor");
        WaterHelper.InitLiquidContainerItem(gameItem, 1, 120, false, true, true, false, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    private GameItem Dropper5ml()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_5ml_dropper_name")).SetSpriteAndShape("Items/water_container3", "5ml");
        gameItem.unitValue = 10L;
        gameItem.identifier = "5ml_dropper";
        WaterHelper.InitLiquidContainerItem(gameItem, 5, 10, false, true, true, false, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    /// <summary>
    /// The three cylinders differ only in their sprite, identifier, first argument and value.
    /// </summary>
    private GameItem Cylinder25ml()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_25ml_cylinder_name")).SetSpriteAndShape("Items/water_container3", "25ml");
        gameItem.unitValue = 7L;
        gameItem.identifier = "25ml_cylinder";
        WaterHelper.InitLiquidContainerItem(gameItem, 25, 7, false, true, false, true, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    private GameItem Cylinder50ml()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_50ml_cylinder_name")).SetSpriteAndShape("Items/water_container3", "50ml");
        gameItem.unitValue = 10L;
        gameItem.identifier = "50ml_cylinder";
        WaterHelper.InitLiquidContainerItem(gameItem, 50, 10, false, true, false, true, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    private GameItem Cylinder100ml()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_100ml_cylinder_name")).SetSpriteAndShape("Items/water_container3", "100ml");
        gameItem.unitValue = 15L;
        gameItem.identifier = "100ml_cylinder";
        WaterHelper.InitLiquidContainerItem(gameItem, 100, 15, false, true, false, true, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    private GameItem LargeBottledWater()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_large_bottled_water_name")).SetSpriteAndShape("Items/water_container3", "large");
        gameItem.unitValue = 9L;
        gameItem.identifier = "large_bottled_water";
        WaterHelper.InitLiquidContainerItem(gameItem, 2000, 9, false, false, false, true, 3);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    /// <summary>
    /// Sets its value through SetValue instead of assigning unitValue. Its last container argument
    /// is 4, which matches the water_container4 sprite sheet; every other container passes 3.
    /// </summary>
    private GameItem WaterJug()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_water_jug_name")).SetSpriteAndShape("Items/water_container4", "xl");
        gameItem.SetValue(15L);
        gameItem.identifier = "water_jug";
        WaterHelper.InitLiquidContainerItem(gameItem, 6000, 15, false, false, false, true, 4);
        AudioHelper.InitPlasticBottle(gameItem);
        return gameItem;
    }

    /// <summary>
    /// Made drinkable through TransformEdible with 350 as the thirst amount, instead of through
    /// FoodItemHelper. The can audio is set up afterwards.
    /// </summary>
    private GameItem SodaRed()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_soda_red_name")).SetSpriteAndShape("Items/items_food", "items_food_soda_red");
        FoodItemDirectory.TransformEdible(gameItem, 350);
        gameItem.AddAmenities("amenities_nutrition", 2, 1);
        gameItem.unitValue = 15L;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_soda_red_desc");
        gameItem.SetGameItemType("TREAT");
        gameItem.SetGameItemType("BREVAGE");
        AudioHelper.InitAluminumCan(gameItem);
        return gameItem;
    }

    /// <summary>
    /// Same setup as SodaRed, but with a nutrition amenity of 3 instead of 2 and no short
    /// description.
    /// </summary>
    private GameItem EnergyDrink()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_energy_drink_name")).SetSpriteAndShape("Items/items_food", "energy_drink");
        FoodItemDirectory.TransformEdible(gameItem, 350);
        gameItem.AddAmenities("amenities_nutrition", 3, 1);
        gameItem.unitValue = 18L;
        gameItem.SetGameItemType("TREAT");
        gameItem.SetGameItemType("BREVAGE");
        AudioHelper.InitAluminumCan(gameItem);
        return gameItem;
    }

    /// <summary>
    /// A pourable liquor. Selecting it is always allowed. Targeting depends only on
    /// WaterHelper.CanPourNudka for the target, and ownership of the target is not checked, unlike
    /// with the water rations. Its alcohol setup passes 4, while the red beer passes 1.
    /// </summary>
    private GameItem Nudka()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_nudka_name")).SetSpriteAndShape("Items/items_food", "nudka");
        gameItem.AddAmenities("amenities_nutrition", 2, 20);
        gameItem.unitValue = 85L;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_nudka_desc");
        gameItem.SetGameItemType("ALCOHOL");
        gameItem.SetGameItemType("SUBSTANCE");
        ConsumableHelper.InitAlcohol(gameItem, 4);
        gameItem.maySelectSlotItemFunc = (_, _, _) => true;
        gameItem.canSelectSlotItemFunc = (_, _, _) => true;
        gameItem.mayThisTargetItemFunc = (s, t) => WaterHelper.CanPourNudka(t);
        gameItem.canThisTargetItemFunc = (s, t) => WaterHelper.CanPourNudka(t);
        // `s` is the nudka being used and `t` the item it targets.
        gameItem.onItemTargetItemFunc = (s, t) =>
        {
            // Checks again at the moment of use, so nothing is poured or destroyed if the target
            // no longer qualifies.
            if (!WaterHelper.CanPourNudka(t))
                return;
            WaterHelper.PourNudka(t);
            AudioHelper.PourWater();
            // The source is destroyed only after a successful pour, so one nudka is used up per
            // pour.
            s.Destroy();
        };
        AudioHelper.InitGlass(gameItem);
        return gameItem;
    }

    /// <summary>
    /// Goes through both TransformEdible (thirst 350) and FoodItemHelper.InitFoodItem, so it is
    /// both drinkable and set up as food.
    /// </summary>
    private GameItem GalaxyBlend()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_galaxy_blend_name")).SetSpriteAndShape("Items/items_food", "juice_pouch");
        FoodItemDirectory.TransformEdible(gameItem, 350);
        gameItem.EnableManufacturer("pastel");
        gameItem.unitValue = 25L;
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_galaxy_blend_flavor");
        gameItem.SetGameItemType("PROCESSED_FOOD");
        FoodItemHelper.InitFoodItem(gameItem, 450, false, false);
        AudioHelper.InitSoftPlasticItem(gameItem);
        return gameItem;
    }

    private GameItem CatBar()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_cat_bar_name")).SetSpriteAndShape("Items/items_food", "cat_bar");
        gameItem.AddAmenities("amenities_nutrition", 4, 2);
        gameItem.unitValue = 15L;
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_cat_bar_flavor");
        gameItem.SetGameItemType("TREAT");
        gameItem.SetGameItemType("FOOD");
        FoodItemHelper.InitFoodItem(gameItem, 210, false, false);
        AudioHelper.InitSoftPlasticItem(gameItem);
        return gameItem;
    }

    /// <summary>
    /// Both InitEdibleAudio and InitSoftPlasticItem run, with the soft plastic setup second.
    /// </summary>
    private GameItem LiEatSnackbar()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_li_eat_snackbar_name")).SetSpriteAndShape("Items/items_food", "li_eat_snackbar");
        gameItem.AddAmenities("amenities_nutrition", 4, 2);
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_li_eat_snackbar_desc");
        gameItem.unitValue = 17L;
        gameItem.SetGameItemType("TREAT");
        gameItem.SetGameItemType("FOOD");
        AudioHelper.InitEdibleAudio(gameItem);
        FoodItemHelper.InitFoodItem(gameItem, 250, false, false);
        AudioHelper.InitSoftPlasticItem(gameItem);
        return gameItem;
    }

    /// <summary>
    /// Shares the nutrition amenity values 4 and 2 with the two snack bars, but is typed as
    /// processed food rather than as a treat.
    /// </summary>
    private GameItem ProcessedCheese()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_processed_cheese_name")).SetSpriteAndShape("Items/items_food", "cheese");
        gameItem.AddAmenities("amenities_nutrition", 4, 2);
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_processed_cheese_flavor");
        gameItem.unitValue = 20L;
        gameItem.SetGameItemType("FOOD");
        gameItem.SetGameItemType("PROCESSED_FOOD");
        FoodItemHelper.InitFoodItem(gameItem, 450, false, false);
        AudioHelper.InitEdibleAudio(gameItem);
        return gameItem;
    }

    /// <summary>
    /// Bio-printable meat. The ModifyTag lambda enables the required-work tag and stores 40 in it.
    /// The smaller cuts store 25 (small raw meat and morsel) and 15 (small morsel).
    /// </summary>
    private GameItem RawMeat()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_raw_meat_name")).SetSpriteAndShape("Items/items_food", "raw_meat");
        AudioHelper.InitFoodAudio(gameItem);
        gameItem.unitValue = 159L;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_raw_meat_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_raw_meat_flavor");
        gameItem.EnableTag("BIO_PRINTABLE_TAG", false);
        gameItem.ModifyTag("BIO_PRINTING_REQUIRED_WORK_INT", state => state.Enable().SetInt(40), false);
        gameItem.SetGameItemType("FOOD");
        gameItem.SetGameItemType("LUXURY_ITEM");
        FoodItemHelper.InitFoodItem(gameItem, 1200, false, true);
        return gameItem;
    }

    private GameItem SmallRawMeat()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_small_raw_meat_name")).SetSpriteAndShape("Items/items_food", "small_raw_meat");
        AudioHelper.InitFoodAudio(gameItem);
        gameItem.unitValue = 65L;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_small_raw_meat_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_small_raw_meat_flavor");
        gameItem.EnableTag("BIO_PRINTABLE_TAG", false);
        gameItem.ModifyTag("BIO_PRINTING_REQUIRED_WORK_INT", state => state.Enable().SetInt(25), false);
        gameItem.SetGameItemType("FOOD");
        FoodItemHelper.InitFoodItem(gameItem, 550, false, true);
        return gameItem;
    }

    private GameItem Morsel()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_morsel_name")).SetSpriteAndShape("Items/items_food", "morsel");
        AudioHelper.InitFoodAudio(gameItem);
        gameItem.unitValue = 30L;
        gameItem.EnableTag("BIO_PRINTABLE_TAG", false);
        gameItem.ModifyTag("BIO_PRINTING_REQUIRED_WORK_INT", state => state.Enable().SetInt(25), false);
        gameItem.SetGameItemType("FOOD");
        FoodItemHelper.InitFoodItem(gameItem, 275, false, true);
        return gameItem;
    }

    private GameItem SmallMorsel()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_small_morsel_name")).SetSpriteAndShape("Items/items_food", "morsel_small");
        AudioHelper.InitFoodAudio(gameItem);
        gameItem.unitValue = 15L;
        gameItem.EnableTag("BIO_PRINTABLE_TAG", false);
        gameItem.ModifyTag("BIO_PRINTING_REQUIRED_WORK_INT", state => state.Enable().SetInt(15), false);
        gameItem.SetGameItemType("FOOD");
        FoodItemHelper.InitFoodItem(gameItem, 140, false, true);
        return gameItem;
    }
    
    /// <summary>
    /// Unlike the other raw meats, it gets no bio-printing tags.
    /// </summary>
    private GameItem FatMeat()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_fat_meat_name")).SetSpriteAndShape("Items/items_food", "fat_meat");
        AudioHelper.InitFoodAudio(gameItem);
        gameItem.unitValue = 40L;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_fat_meat_desc");
        gameItem.SetGameItemType("FOOD");
        FoodItemHelper.InitFoodItem(gameItem, 1250, false, true);
        return gameItem;
    }

    /// <summary>
    /// Sets no game item type and no audio; only the food setup runs.
    /// </summary>
    private GameItem MeatScrap()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_meat_scrap_name")).SetSpriteAndShape("Items/items_food", "meat_scrap");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_meat_scrap_desc");
        gameItem.unitValue = 12L;
        FoodItemHelper.InitFoodItem(gameItem, 350, false, true);
        return gameItem;
    }

    /// <summary>
    /// Starts as ordinary food. The load handler turns it drinkable only when the loaded item
    /// carries the "cooked" tag.
    /// </summary>
    private GameItem CupNoodle()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_cup_noodle_name")).SetSpriteAndShape("Items/items_food", "cup_noodle");
        gameItem.SetGameItemType("FOOD");
        AudioHelper.InitFoodAudio(gameItem);
        // Added with += so that other onLoaded subscribers keep running. The handler acts on its
        // `loaded` argument.
        gameItem.onLoaded += loaded =>
        {
            if (!loaded.IsTag("cooked"))
                return;
            // A cooked noodle gets TransformEdible with 375 as its thirst amount, compared with
            // 350 for the canned and pouched drinks.
            FoodItemDirectory.TransformEdible(loaded, 375);
        };
        gameItem.unitValue = 20L;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_cup_noodle_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_cup_noodle_flavor");
        gameItem.EnableManufacturer("davre");
        FoodItemHelper.InitFoodItem(gameItem, 500, false, false);
        return gameItem;
    }

    /// <summary>
    /// A pouch that pours 750 into a target instead of being consumed directly.
    /// </summary>
    private GameItem WaterRation()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_water_ration_name")).SetSpriteAndShape("Items/items_food", "water_ration");
        gameItem.unitValue = 30L;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_water_ration_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_water_ration_flavor");
        gameItem.SetGameItemType("WATER_RATION");
        SetupWaterRationPour(gameItem, 750);
        AudioHelper.InitSoftPlasticItem(gameItem);
        return gameItem;
    }

    /// <summary>
    /// Half of WaterRation's pour amount, 375, and half its unitValue.
    /// </summary>
    private GameItem WaterRationSmall()
    {
        GameItem gameItem = this.Empty().SetName(LocHelper.GetLocalizedItem("item_water_ration_small_name")).SetSpriteAndShape("Items/items_food", "water_ration_small");
        gameItem.unitValue = 15L;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_water_ration_small_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_water_ration_small_flavor");
        gameItem.SetGameItemType("WATER_RATION");
        SetupWaterRationPour(gameItem, 375);
        AudioHelper.InitSoftPlasticItem(gameItem);
        return gameItem;
    }

    /// <summary>
    /// Refuses any target tagged WINE_CONTAINER_TAG before asking WaterHelper whether the volume
    /// fits.
    /// </summary>
    private static bool CanPourRation(GameItem container, int volumeMl) =>
        !container.IsTag("WINE_CONTAINER_TAG") && WaterHelper.CanPourVolume(container, volumeMl);

    /// <summary>
    /// Lets wine containers through even though CanPourRation refuses them. Such a target passes
    /// the may and can checks, but the pour callback returns without doing anything.
    /// </summary>
    private static bool MayRationTarget(GameItem container, int volumeMl) =>
        container.IsTag("WINE_CONTAINER_TAG") || CanPourRation(container, volumeMl);

    /// <summary>
    /// Selection is always allowed. Targeting also requires GeneralHelper.IsItemOwned for the
    /// source and target, on top of MayRationTarget.
    /// </summary>
    private static void SetupWaterRationPour(GameItem item, int volumeMl)
    {
        item.maySelectSlotItemFunc =
            (_, _, _) => true;
        item.canSelectSlotItemFunc =
            (_, _, _) => true;
        item.mayThisTargetItemFunc =
            (s, t) => GeneralHelper.IsItemOwned(s, t) && MayRationTarget(t, volumeMl);
        item.canThisTargetItemFunc =
            (s, t) => GeneralHelper.IsItemOwned(s, t) && MayRationTarget(t, volumeMl);
        item.onItemTargetItemFunc = (s, t) =>
        {
            // This uses the stricter CanPourRation, not MayRationTarget. A wine container or a
            // target without room is left unchanged, and the ration is kept.
            if (!CanPourRation(t, volumeMl))
                return;
            // The millilitre amount is multiplied by 1000 before it is passed on, so 750 becomes
            // 750000 and 375 becomes 375000. The product stays within int range only up to a
            // volumeMl of about 2147483.
            WaterHelper.AddBaseWater(t, volumeMl * 1000);
            AudioHelper.PourWater();
            // Destroyed only after the water has been added, so one ration is used per successful
            // pour.
            s.Destroy();
        };
    }

    /// <summary>
    /// Changes the given item in place and returns that same instance, so calls can be chained. In
    /// this class it is called with 350 for the soda, energy drink and galaxy blend, and with 375
    /// for a cooked cup noodle.
    /// </summary>
    public static GameItem TransformEdible(GameItem item, int thirst)
    {
        item.SetGameItemType("FOOD");
        item.EnableTag("editable_item", false);
        item.SetType("editable_item");
        // The ModifyTag lambda enables the add_thirst tag and stores the caller's thirst amount in
        // it.
        item.ModifyTag("add_thirst", state => state.Enable().SetInt(thirst), false);
        AudioHelper.InitDrinkableAudio(item);
        return item;
    }
}
