/// <summary>
/// Picks the sprites for items whose look follows how full they are. UpdateWaterContainerSprite
/// handles liquid containers: it first refreshes the container's good type and notifies the
/// water-tank machinery, then maps the item identifier to a sprite prefix and sheet, and maps the
/// current amount to a stepped suffix through MapCapacity. UpdateDossierSprite and
/// UpdateTrashcanSprite turn grid occupancy from GetInventoryCapacity into one of a few stepped
/// sprites. Items without the liquid tag, and identifiers not listed, keep their sprite unchanged.
/// </summary>
public class SpriteHelper
{
    public static void UpdateWaterContainerSprite(GameItem gameItem)
    {
        if (!gameItem.IsTag("LIQUID_CONTAINER_TAG")) {
            return;
        }
        // Both refreshes run before the wine check, so wine containers still get their good type
        // and machine notification.
        WaterHelper.UpdateContainerGoodType(gameItem);
        MachineRAS.OnWaterTankLiquidChanged(gameItem);
        // Wine containers stop here, after the notifications, so they skip the sprite and sound
        // updates.
        if (gameItem.IsTag("WINE_CONTAINER_TAG"))
        {
            return;
        }
 	    string currentSpritePath = gameItem.spritePath;
	    int currentCapacity = WaterHelper.GetCurrentCapacity(gameItem);
	    string identifier = "";
	    string spritePath = "";
	    bool isXl = false;
	    // Each branch sets the sprite-name prefix, the sheet suffix appended to
	    // "Items/water_container", and the isXl flag that picks the update path below.
	    if (gameItem.identifier.Equals("1ml_dropper"))
	    {
		    identifier = "1ml";
		    spritePath = "3";
		    isXl = true;
	    }
	    else if (gameItem.identifier.Equals("5ml_dropper"))
	    {
		    identifier = "5ml";
		    spritePath = "3";
		    isXl = true;
	    }
	    else if (gameItem.identifier.Equals("25ml_cylinder"))
	    {
		    identifier = "25ml";
		    spritePath = "3";
		    isXl = true;
	    }
	    else if (gameItem.identifier.Equals("50ml_cylinder"))
	    {
		    identifier = "50ml";
		    spritePath = "3";
		    isXl = true;
	    }
	    else if (gameItem.identifier.Equals("100ml_cylinder"))
	    {
		    identifier = "100ml";
		    spritePath = "3";
		    isXl = true;
	    }
	    else if (gameItem.identifier.Equals("mini_bottle"))
	    {
		    identifier = "mini";
		    spritePath = "3";
		    isXl = true;
	    }
	    else if (gameItem.identifier.Equals("small_bottled_water"))
	    {
		    identifier = "small";
		    spritePath = "3";
		    isXl = true;
	    }
	    else if (gameItem.identifier.Equals("bottled_water"))
	    {
		    identifier = "normal";
		    spritePath = "3";
		    isXl = true;
	    }
	    else if (gameItem.identifier.Equals("large_bottled_water"))
	    {
		    identifier = "large";
		    spritePath = "3";
		    isXl = true;
	    }
	    else if (gameItem.identifier.Equals("water_jug"))
	    {
		    identifier = "xl";
		    spritePath = "4";
		    isXl = true;
	    }
	    else if (gameItem.identifier.Equals("water_pitcher"))
	    {
		    identifier = "pitcher";
		    spritePath = "4";
		    isXl = true;
	    }
        else
        {
            // Any other identifier returns before the sound update as well.
            return;
        }
	    string spriteId = "";
        spriteId = MapCapacity(currentCapacity);
	    // A dropper with any liquid at all shows the "100" sprite, so a nonzero amount such as 3
	    // gives "1ml100" and not "1ml10".
	    if (gameItem.IsTag("LIQUID_CONTAINER_DROPPER_TAG") && currentCapacity > 0)
        {
		    spriteId = "100";
	    }
	    // The sprite is set only when the composed name differs from the current path, which
	    // avoids reloading an unchanged sprite; isXl entries go to HandleInnateModSprite instead,
	    // and only when the item is a GameItemElement.
	    if (!currentSpritePath.Equals(identifier + spriteId)  && !isXl)
	    {
		    gameItem.SetSpriteAndShape("Items/water_container" + spritePath, identifier + spriteId);
	    }
        else if (isXl)
        {
            (gameItem as GameItemElement)?.HandleInnateModSprite();
        }
        WaterHelper.UpdateWaterBottleSound(gameItem);
    }

    /// <summary>
    /// Buckets the amount into six sprite suffixes: 0 gives "0", 1–15 gives "10", 16–35 "25", 36–65
    /// "50", 66–90 "75", and anything above 90 or negative "100"; for example 40 gives "50".
    /// </summary>
    public static string MapCapacity(int currentCapacity)
    {
        if (currentCapacity == 0)
        {
		    return "0";
	    }
        if (currentCapacity <= 15)
        {
		    return "10";
	    }
        if (currentCapacity <= 35)
        {
		    return "25";
	    }
        if (currentCapacity <= 65)
        {
		    return "50";
	    }
        if (currentCapacity <= 90)
        {
		    return "75";
	    }
        return "100";
    }

    public static void UpdateDossierSprite(GameGridInventory gridInventory, GameItem dossier)
    {
        int capacity = GetInventoryCapacity(gridInventory);
    // Occupancy buckets are 0, 1–33, 34–66 and above 66, so an 8-of-24-cell grid (33) shows
    // dossier_1.
    if (capacity == 0)
    {
      dossier.SetSpriteAndShape("Items/dossier", "dossier_0");
      return;
    }
    if (capacity <= 33)
    {
      dossier.SetSpriteAndShape("Items/dossier", "dossier_1");
      return;
    }
    if (capacity <= 66)
    {
      dossier.SetSpriteAndShape("Items/dossier", "dossier_2");
      return;
    }
    dossier.SetSpriteAndShape("Items/dossier", "dossier_3");
    }

    public static void UpdateTrashcanSprite(GameGridInventory gridInventory, GameItem trashcan)
    {
        int capacity = GetInventoryCapacity(gridInventory);
        // Same scheme in quarter steps; 51 percent shows trashcan75.
        if (capacity == 0)
        {
            trashcan.SetSpriteAndShape("Items/items_furniture", "trashcan0");
            return;
        }
        if (capacity <= 25)
        {
            trashcan.SetSpriteAndShape("Items/items_furniture", "trashcan25");
            return;
        }
        if (capacity <= 50)
        {
            trashcan.SetSpriteAndShape("Items/items_furniture", "trashcan50");
            return;
        }
        if (capacity <= 75)
        {
            trashcan.SetSpriteAndShape("Items/items_furniture", "trashcan75");
            return;
        }
        trashcan.SetSpriteAndShape("Items/items_furniture", "trashcan100");
    }

    public static int GetInventoryCapacity(GameGridInventory gridInventory)
    {
        // Occupancy is compared by area: each child contributes width times height, regardless of
        // where it sits in the grid.
        int maxGridSize = gridInventory.inventoryShape.width * gridInventory.inventoryShape.height;
        int currentGridSize = 0;
        foreach (GameItem item in gridInventory.childItems)
        {
            currentGridSize += item.shape.width * item.shape.height;
        }

        // A zero-area grid reports 0 and does not divide by zero.
        if (maxGridSize == 0)
        {
            return 0;
        }
        // Integer division truncates, so 8 occupied cells in a 6x4 grid give 800 / 24 = 33.
        return (currentGridSize * 100) / maxGridSize;
    }
}
