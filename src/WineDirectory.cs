/// <summary>
/// Registers the winemaking items in an item directory: InitDirectory maps each string id to a
/// lambda that calls one of the private builders. Every builder starts from Empty() with a sprite
/// from the Items/items_winemaking sheet and sets the name, value and text. It then passes the item
/// to WineHelper and other helpers that attach its behaviour. In the registered builders, names and
/// texts come from LocHelper keys.
/// </summary>
public class WineDirectory : ItemDirectory
{
    protected override void InitDirectory()
    {
        // The ids are the lookup keys; the lambdas defer building each item until the directory
        // invokes them.
        Add("wine_yeast", () => WineYeast());
        Add("wine_superyeast", () => WineSuperYeast());
        Add("wine_yeast_red", () => WineYeastRed());
        Add("wine_yeast_infinite", () => YeastBioreactor());
        Add("wine_bottle", () => WineBottle());
        Add("wine_berry", () => WineBerry());
    }

    GameItem WineYeast()
    {
        var item = Empty().SetSpriteAndShape("Items/items_winemaking", "yeast");
        item.name = LocHelper.GetLocalizedItem("item_wine_yeast_name");
        item.unitValue = 10;
        item.flavorText = LocHelper.GetLocalizedItem("item_wine_yeast_flavor");
        WineHelper.InitYeast(item);
        item.SetGameItemType("HOUSEHOLD_GOOD");

        return item;
    }

    GameItem WineSuperYeast()
    {
        var item = Empty().SetSpriteAndShape("Items/items_winemaking", "superyeast");
        item.name = LocHelper.GetLocalizedItem("item_wine_superyeast_name");
        item.unitValue = 20;
        item.flavorText = LocHelper.GetLocalizedItem("item_wine_superyeast_flavor");
        // Same setup as WineYeast, except for the extra 4 passed to InitYeast and a higher unit
        // value.
        WineHelper.InitYeast(item,4);
        item.SetGameItemType("HOUSEHOLD_GOOD");

        return item;
    }

    GameItem WineYeastRed()
    {
        var item = Empty().SetSpriteAndShape("Items/items_winemaking", "illegal_yeast");
        item.name = LocHelper.GetLocalizedItem("item_wine_yeast_red_name");
        item.unitValue = 8;
        item.shortDescription = LocHelper.GetLocalizedItem("item_wine_yeast_red_desc");
        // Red yeast is the only builder here that also goes through ContrabandHelper. It uses
        // InitIllegalYeast instead of InitYeast.
        WineHelper.InitIllegalYeast(item);
        ContrabandHelper.InitContrabandItem(item);
        item.SetGameItemType("HOUSEHOLD_GOOD");

        return item;
    }

    GameItem YeastBioreactor()
    {
        var item = Empty().SetSpriteAndShape("Items/items_winemaking", "yeast_gen");
        item.name = LocHelper.GetLocalizedItem("item_wine_yeast_infinite_name");
        item.unitValue = 250;
        item.shortDescription = LocHelper.GetLocalizedItem("item_wine_yeast_infinite_desc");
        item.flavorText = LocHelper.GetLocalizedItem("item_wine_yeast_infinite_flavor");
        // Registered under wine_yeast_infinite, not under a name that matches this method.
        WineHelper.InitInfiniteYeast(item);
        item.SetGameItemType("HOUSEHOLD_GOOD");

        return item;
    }

    /// <summary>
    /// Unlike the other builders, this one uses literal English strings and no helper setup.
    /// </summary>
    GameItem WineAirlock()
    {
        var item = Empty().SetSpriteAndShape("Items/items_winemaking", "fermentation_airlock");
        item.name = "Fermentation Airlock";
        item.unitValue = 10;
        item.shortDescription = "Install it on a 750ml plastic water bottle to convert it into a fermentation vessel.";
        item.flavorText = "A device used in fermentation to allow gasses to escape without letting contaminants in.";
        return item;
    }

    GameItem WineBottle()
    {
        var item = Empty().SetSpriteAndShape("Items/items_winemaking", "wine_bottle");
        item.name = LocHelper.GetLocalizedItem("item_wine_bottle_name");
        item.unitValue = 12;
        item.shortDescription = LocHelper.GetLocalizedItem("item_wine_bottle_desc");
        WineHelper.InitWineBottle(item);
        // No SetGameItemType call here, unlike the yeasts and the berry.
        AudioHelper.InitGlass(item);
        
        return item;
    }

    GameItem WineBerry()
    {
        var item = Empty().SetSpriteAndShape("Items/items_winemaking", "wine_berry");
        item.name = LocHelper.GetLocalizedItem("item_wine_berry_name");
        item.unitValue = 14;
        item.flavorText = LocHelper.GetLocalizedItem("item_wine_berry_flavor");
        WineHelper.InitBerry(item);
        item.SetGameItemType("FOOD");
        // The berry is both a wine ingredient (through InitBerry) and food; 150 is the value
        // passed to InitFoodItem.
        FoodItemHelper.InitFoodItem(item, 150);
        AudioHelper.InitProduce(item);
        InspectableHelper.InitInspectableItem(item);
        // Its genetics come from the bloomberry_seed entry.
        PlantGeneticsHelper.ApplyFactoryGenetics(item, "bloomberry_seed");
        
        return item;
    }
}
