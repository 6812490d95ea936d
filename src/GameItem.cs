using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using UnityEngine;

// a standard item, such as machine, or guns, instantiated by ItemDirectory
// this is a virtual class containing the basic elements for an item
// each format for each item will be created as a child class of GameItem
public abstract class GameItem : GameItemFunc, GraphNodeStorage, DirectoryEntry, CombatAbility
{
    //General
    public List<ItemFeature> itemFeatures;
    public List<string> itemTypes;

    // Implementation.
    public abstract void Destroy();
    public abstract void Validate();

    //Do not use unless you really need to.
    [System.Obsolete("GameItem.Create() is deprecated, please use DirectoryMaster.CreateItem() instead.")]
    public static GameItem Create(string spriteAtlasPath, string spritePath, PixelWindow window = null)
    {
        return new GameItemElement(null, spriteAtlasPath, spritePath, window);
    }

    public static GameItem Empty()
    {
        return ItemDirectory.CreateEmptyItem();
    }


    /// <summary>
    /// Built fresh on each read, so changing the returned list does not change the item.
    /// </summary>
    public List<GraphNodeStorage> parents
    {
        get
        {
            List<GraphNodeStorage> tempList = new List<GraphNodeStorage>();
            if (parentInventory != null) tempList.Add(parentInventory);
            return tempList;
        }
    }

    /// <summary>
    /// The content window comes before the examine window, and TryFindOneValidInventorySlot
    /// searches them in that order.
    /// </summary>
    public virtual List<GraphNodeStorage> children
    {
        get
        {
            List<GraphNodeStorage> tempList = new List<GraphNodeStorage>();
            if (child != null) tempList.Add(child);
            if (examineWindow != null) tempList.Add(examineWindow);
            return tempList;
        }
    }

    // parent node, typically an inventory
    public GameInventory parentInventory { get; set; }

    // child node, typically a window containing nothing or other inventories
    public GraphNodeWindow child
    {
        get { return contentWindow; }
    }

    // can have a shape that determines which slots it occupies
    public GridShape shape { get; set; }
    public GridShape modifiedShape { get; set; }
    public int modifiedXOrigin { get; set; } // ORIENTED item placement origin (not bounding-box top-left)
    public int modifiedYOrigin { get; set; }

    // can have state that can affect operation
    //For example; Enabled/Disabled, Loaded/Unloaded.
    public TagSystem state { get; set; }
    public TagSystem modifiedState { get; set; }

    // has a unique item identifier so that spawning object commands can be issued
    public string identifier { get; set; }
    //same as Identifier, obscure for display.
    public string identifierName { get; set; }

    public int uniqueId { get; set; }


    // has a display name
    public virtual string name { get; set; }

    // has a 100x heigh short description
    public string shortDescription { get; set; }

    // has a 200x height description
    public string longDescription { get; set; }

    // has a 200x height flavor text
    public string flavorText { get; set; }

    // amount of the item
    public int unitCount { get; set; }

    // has a cost (buy/sell value)
    public long unitValue { get; set; }
    public long lateUnitValue { get; set; }
    public long unitBaseValue { get; set; }
    public long backupUnitValue { get; set; }

    // can have a combat ability (e.g. gun that can attack)
    public CombatAbility ability
    {
        get { return this; }
        // Copies another ability's fields onto this item, overwriting name and shortDescription as
        // well. effects is copied into a new list, so adding or removing effects on one does not
        // affect the other.
        set
        {
            name = value.name;
            shortDescription = value.shortDescription;
            bonusAccuracy = value.bonusAccuracy;
            triggerOverwatch = value.triggerOverwatch;
            effects = value.effects.ToList();
        }
    }

    // can have a crafting recipe manager, italiics (manufacturer)
    public RecipeManager recipeManager { get; set; }

    public string customText { get; set; }

    // can contain a window, which is visible when the item is open
    public PixelWindow contentWindow { get; protected set; }

    // can contain a window, which is visible when the user manipulates the item
    public PixelWindow examineWindow { get; protected set; }

    public bool forceDisableActivate { get; set; }
    public bool forceDisableUse { get; set; }

    // whether to override the standard behavior for this item
    public bool activateDefault { get; set; }

    // sprite
    public string spritePath { get; set; }
    public string spriteAtlasPath { get; set; }
    protected bool spriteChanged { get; set; }

    // whether the item sprite comes from a mod (loaded at runtime) rather than Resources.
    public bool useSpriteFromMod { get; set; }

    // whether this item should be used for tutorial previews etc.
    public bool isDebugMenu { get; set; }

    // whether this item counts as a combat backpack
    public bool isCombatBackpack { get; set; }

    // common group for sound effect strings
    public string soundDragStart { get; set; } = "move_item_default";
    public string soundDragEnd { get; set; } = null;

    public string soundContainerOpen { get; set; } = "light_click";
    public string soundContainerClose { get; set; }

    public string soundSelect { get; set; } = null;
    public string soundExamineOpen { get; set; } = null;
    public string soundToggle { get; set; } = null;
    public string soundActivate { get; set; } = null;
    public string soundUse { get; set; } = null;

    //////////////////////////////////////////////////////

    // constant identifiers for special item types and states
    public const string CONTENT_TABS_STRING = "CONTENT_TABS_STRING";

    public static string ITEM_TYPE_STRING = "ITEM_TYPE_STRING";

    // directory identifiers of the dialogue choice icons and of the merchant character
    public const string QUESTION = "question";
    public const string CANCEL = "cancel";
    public const string TALK = "talk";
    public const string OK = "ok";
    public const string TRADE = "trade";
    public const string MERCHANT = "merchant";

    // whether sprite-vs-grid misalignment warning was already logged in this session.
    private static readonly HashSet<string> warnedMisalignedSprites = new HashSet<string>();

    // Constructor.
    public GameItem(string identifier, PixelWindow window = null)
    {
        state = new TagSystem();
        modifiedState = new TagSystem();

        this.identifier = identifier;
        name = "";
        shortDescription = "";
        longDescription = "";
        flavorText = "";
        spriteAtlasPath = "";
        spritePath = "";

        contentWindow = window;
        contentWindow?.AddParent(this);

        // Every item starts as a single 1×1 cell, with a matching modified shape, until a sprite
        // or shape is set.
        shape = new GridShapeBuilder(1, 1);
        modifiedShape = shape.Clone();

        unitCount = 1;
        unitValue = 0;
        effects = new List<CombatAbilityEffect>();
        bonusAccuracy = 0;
        triggerOverwatch = false;
        canUseOutsideCombat = true;

        itemFeatures = new List<ItemFeature>();
        itemTypes = new List<string>();

        // Reacts to this item landing in a slot, using this rather than the handler arguments.
        // Under the back inventory with a client present and no container around it, the client's
        // buying features, and contraband if charged, are applied. Inside a container placed for
        // selling, contraband goes on the item and all its contents. Anywhere outside the back
        // inventory, client-temporary and contraband features are stripped from it and every
        // descendant.
        onSlotAddItemFunc += (item, inv, slot) =>
        {
            if (IsRootedInBackInv())
            {
                if (PlayerStore.Instance.currentClientInstance != null)
                {
                    if (parentInventory?.GetParentItem() == null)
                    {
                        StoreClient client = PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
                        foreach (string featureId in client.clientItemFeatureBuying)
                        {
                            // AddItemFeature drops duplicate identifiers, so moving the item again
                            // does not stack these features.
                            AddItemFeature(ItemFeatureList.SpecialFeature[featureId].Invoke());
                        }
                        if (client.chargesContrabandMarkup)
                        {
                            ContrabandHelper.ApplyContrabandFeature(this);
                        }
                        // Returning here means a loose item never takes the container path below.
                        return;
                    }
                }
                if (IsInsideContainerPlacedForSelling())
                {
                    ContrabandHelper.ApplyContrabandFeature(this);
                    ApplyContrabandFeatureToChildren();
                }
            }
            else
            {
                RemoveTemporaryClientFeature();
                RemoveContrabandFeature();
                foreach (var childItem in GraphUtils.FindAllChildrenType<GameItem>(this))
                {
                    childItem.RemoveTemporaryClientFeature();
                    childItem.RemoveContrabandFeature();
                }
            }
        };
    }
    /// <summary>
    /// Adds the current client's buying features without contraband; a null feature list is
    /// skipped.
    /// </summary>
    public void AddClientItemBuyingFeature()
    {
        if (PlayerStore.Instance.currentClientInstance != null)
        {
            if (PlayerStore.Instance.currentClientInstance.GetClientBlueprint().clientItemFeatureBuying != null)
            {
                foreach (string featureId in PlayerStore.Instance.currentClientInstance.GetClientBlueprint().clientItemFeatureBuying)
                {
                    AddItemFeature(ItemFeatureList.SpecialFeature[featureId].Invoke());
                }
            }

        }
    }
    /// <summary>
    /// GameItem.Clone is deprecated, please see the remarks for advice.
    /// </summary>
    /// This doesn't make a deep copy: Only the gameitem is copied, not the context of being an item, such as it's parent (content) window.
    /// 
    /// To make a deep copy of an item that also includes its content window with the item, use DirectoryMaster.CreateItem() or ItemSpawning.SpawnItemFullyLinked().
    /// 
    /// If you only wish to copy an item, and not it's content window, use DirectoryMaster.CreateItem().
    /// 
    /// But honestly, use DirectoryMaster.CreateItem instead, it's shorter.
    [System.Obsolete("CloneLinked() is deprecated, please use DirectoryMaster.CreateItem() instead.")]
    public GameItem CloneLinked()
    {
        // An item holding either window throws rather than being copied.
        if (contentWindow != null)
            throw new NotImplementedException(
                "Deep item cloning is not yet implemented, you can only copy the item by itself.");
        if (examineWindow != null)
            throw new NotImplementedException(
                "Deep item cloning is not yet implemented, you can only copy the item by itself.");

        GameItem copy;
        if (identifier == null)
            // Get an empty, standard item.
            copy = ItemDirectory.CreateEmptyItem(null);
        else
            // Instantiate item of the same type.
            copy = DirectoryMaster.Item(identifier);
        // Copy parameters.
        copy.spritePath = spritePath;
        copy.spriteAtlasPath = spriteAtlasPath;
        copy.activateDefault = activateDefault;
        // Forces the copy to refresh its sprite.
        copy.spriteChanged = true;
        copy.unitCount = unitCount;
        // Passing this item as the ability copies name, short description, accuracy, overwatch and
        // a new effects list.
        copy.ability = ability;
        copy.state = state.Clone();
        copy.modifiedState = modifiedState.Clone();
        copy.shape = shape.Clone();
        copy.modifiedShape = modifiedShape.Clone();
        copy.shortDescription = shortDescription;
        copy.longDescription = longDescription;
        copy.unitValue = unitValue;
        copy.unitBaseValue = unitBaseValue;
        copy.lateUnitValue = lateUnitValue;
        copy.backupUnitValue = backupUnitValue;
        copy.name = name;
        copy.customText = customText;
        // Delegates are immutable, so the copy shares the handlers subscribed now, and a later +=
        // or -= on either item does not reach the other. Item features, item types and uniqueId
        // are not copied, so the copy gets its own id on first request.
        copy.mayInventoryAddItemFunc = mayInventoryAddItemFunc;
        copy.mayInventoryRemoveItemFunc = mayInventoryRemoveItemFunc;
        copy.mayStackItemFunc = mayStackItemFunc;
        copy.maxSlotAddItemFunc = maxSlotAddItemFunc;
        copy.maxSlotRemoveItemFunc = maxSlotRemoveItemFunc;
        copy.maxSlotAmountItemFunc = maxSlotAmountItemFunc;
        copy.minSlotAmountItemFunc = minSlotAmountItemFunc;
        copy.onSlotAddItemFunc = onSlotAddItemFunc;
        copy.onSlotRemoveItemFunc = onSlotRemoveItemFunc;
        copy.onSlotChangeAmountItemFunc = onSlotChangeAmountItemFunc;
        copy.onChangeAmountItemFunc = onChangeAmountItemFunc;
        copy.slotPriorityFunc = slotPriorityFunc;
        copy.slotSearchPassthroughForItemFunc = slotSearchPassthroughForItemFunc;
        copy.parentItemShapeModifierForItemFunc = parentItemShapeModifierForItemFunc;
        copy.parentItemSpriteModifierForItemFunc = parentItemSpriteModifierForItemFunc;
        copy.parentItemStateModifierForItemFunc = parentItemStateModifierForItemFunc;
        copy.isItemStateValidFunc = isItemStateValidFunc;
        copy.tooltipRichTextFunc = tooltipRichTextFunc;
        copy.maySelectSlotItemFunc = maySelectSlotItemFunc;
        copy.canSelectSlotItemFunc = canSelectSlotItemFunc;
        copy.mayItemTargetItemFunc = mayItemTargetItemFunc;
        copy.canItemTargetItemFunc = canItemTargetItemFunc;
        copy.onItemTargetItemFunc = onItemTargetItemFunc;
        copy.maySlotItemTargetItemFunc = maySlotItemTargetItemFunc;
        copy.canSlotItemTargetItemFunc = canSlotItemTargetItemFunc;
        copy.onSlotItemTargetItemFunc = onSlotItemTargetItemFunc;
        copy.mayItemTargetSlotItemFunc = mayItemTargetSlotItemFunc;
        copy.canItemTargetSlotItemFunc = canItemTargetSlotItemFunc;
        copy.onItemTargetSlotItemFunc = onItemTargetSlotItemFunc;
        copy.mayActivateSlotItemFunc = mayActivateSlotItemFunc;
        copy.canActivateSlotItemFunc = canActivateSlotItemFunc;
        copy.onActivateSlotItemFunc = onActivateSlotItemFunc;
        copy.mayToggleSlotItemFunc = mayToggleSlotItemFunc;
        copy.canToggleSlotItemFunc = canToggleSlotItemFunc;
        copy.onToggleSlotItemFunc = onToggleSlotItemFunc;
        copy.onConfigureSlotItemFunc = onConfigureSlotItemFunc;
        copy.onUnloadChildItemFunc = onUnloadChildItemFunc;
        copy.soundActivate = soundActivate;
        copy.soundContainerOpen = soundContainerOpen;
        copy.soundDragEnd = soundDragEnd;
        copy.soundDragStart = soundDragStart;
        copy.soundExamineOpen = soundExamineOpen;
        copy.soundSelect = soundSelect;
        copy.soundToggle = soundToggle;
        copy.soundUse = soundUse;

        return copy;
    }

    public GameItem SetSprite(string spriteAtlasPath, string spritePath)
    {
        this.spriteAtlasPath = spriteAtlasPath;
        this.spritePath = spritePath;
        this.spriteChanged = true;
        return this;
    }
    /// <summary>
    /// Works only on a GameItemElement; any other subclass throws InvalidCastException. Unlike
    /// SetSprite, spriteChanged is not set.
    /// </summary>
    public GameItem SetSpriteQuick(string spriteAtlasPath, string spritePath)
    {
        this.spriteAtlasPath = spriteAtlasPath;
        this.spritePath = spritePath;
        ((GameItemElement)this).ValidatePartialSprite();
        return this;
    }

    public GameItem SetShape(GridShape itemShape)
    {
        // The shape is cloned so later changes to the caller's shape do not reach this item; the
        // modified shape is rebuilt right after.
        shape = itemShape.Clone();
        //should we check if the item has not parent before validating parent ?
        ValidateShapeState();
        return this;
    }

    public GameItem SetSpriteAndShape(string spriteAtlasPath, string spritePath)
    {
        this.spriteAtlasPath = spriteAtlasPath;
        this.spritePath = spritePath;
        this.spriteChanged = true;
        //should we check if the item has not parent before validating parent ?
        SetShape(BuildShapeFromSprite(spriteAtlasPath, spritePath));
        return this;
    }

    /// <summary>
    /// Derives the grid shape from the sprite's alpha, one cell per gridSize×gridSize block, filled
    /// when the sampled alpha is above zero. Width and height are at least 1, so a sprite smaller
    /// than one cell still gives a 1×1 shape.
    /// </summary>
    public static GridShapeBuilder BuildShapeFromSprite(string spriteAtlasPath, string spritePath)
    {
        // Load the sprite and related info.
        Sprite sprite = RenderHandler.LoadFromAtlas(spriteAtlasPath, spritePath);
        Rect r = sprite.rect;
        int gridSize = UISettings.current.gridSize;
        // Used as a mip level below. For gridSize 16 this is mip 4, where one texel covers a 16×16
        // pixel block, so a cell index is also a texel coordinate at that level.
        int texAntiAlias = (int)Math.Sqrt(gridSize); //some UI/Grid element can linearly scale to look prettier.

        // A size that is not a multiple of gridSize is truncated; 40 px at gridSize 16 gives 2
        // cells. The warning below reports such slices.
        int width = Math.Max(1, (int)r.width / gridSize);
        int height = Math.Max(1, (int)r.height / gridSize);

        WarnIfSliceNotGridAligned(spriteAtlasPath, spritePath, r, gridSize);

        // Determine shape.
        byte[] shapeData = new byte[width * height];
        for (int j = 0; j < height; ++j)
        {
            for (int i = 0; i < width; ++i)
            {
                int targetPixelIndex = j * width + i;
                int spriteTextureX = (int)r.xMin / gridSize + i;
                // Shape rows run top to bottom while texture y grows upward, hence height-1-j.
                // Example: a 32×48 sprite at gridSize 16 is 2×3, and row j=0 reads texture cell
                // row yMin/16 + 2.
                int spriteTextureY = (int)r.yMin / gridSize + (height - 1 - j);
                // GetPixel needs the texture to be readable (Read/Write enabled in its import
                // settings), or Unity throws.
                if (sprite.texture.GetPixel(spriteTextureX, spriteTextureY, texAntiAlias).a > 0)
                    shapeData[targetPixelIndex] = 1;
            }
        }

        // New shape without any transformation.
        return new GridShapeBuilder().SetData(shapeData, width);
    }

    // A slice that doesn't sit cleanly on the logical grid gets rasterised into the wrong cells: the shape for
    // the footprint and labels. Logged once per sprite so there's a name to go fix in the Sprite Editor.
    private static void WarnIfSliceNotGridAligned(string spriteAtlasPath, string spritePath, Rect r, int gridSize)
    {
        // Aligned means position and size are multiples of gridSize and the rect covers at least
        // one cell. Anything else gets one warning.
        if ((int)r.xMin % gridSize == 0 && (int)r.yMin % gridSize == 0 &&
            (int)r.width  % gridSize == 0 && (int)r.height % gridSize == 0 &&
            r.width >= gridSize && r.height >= gridSize)
            return;

        string key = spriteAtlasPath + "/" + spritePath;
        // HashSet.Add returns false for a key already present, so each atlas/path pair warns only
        // once while the static set lives.
        if (!warnedMisalignedSprites.Add(key))
            return;

        Debug.LogWarning("<color=orange>[GameItem] SPRITE NOT ON GRID: '" + spritePath + "' in '" + spriteAtlasPath + "' " +
                         $"(rect x={r.xMin} y={r.yMin} w={r.width} h={r.height}).</color> " +
                         $"Fix the slice in the Sprite Editor: position and size must be multiples of {gridSize}.");
    }

    /// <summary>
    /// Mod variant. It reads the mod's own Sprite and samples the centre pixel of each cell at full
    /// resolution instead of a mip. If the mod or the sprite key is missing, it logs and returns
    /// the item unchanged.
    /// </summary>
    public GameItem SetSpriteAndShapeFromMod(string modId, string spriteKey)
    {
        LoadedMod mod = ModLoader.Mods.Find(m => m.Manifest.ID.Equals(modId));
        if (mod == null || !mod.Sprites.TryGetValue(spriteKey, out Sprite sprite))
        {
            Debug.LogWarning($"[GameItem] Mod sprite '{spriteKey}' from mod '{modId}' not found.");
            return this;
        }
        // The mod id and sprite key go into the atlas and path fields, with useSpriteFromMod
        // marking where they point.
        spriteAtlasPath = modId;
        spritePath = spriteKey;
        useSpriteFromMod = true;
        spriteChanged = true;

        // Same logic as SetSpriteAndShape but reading from the loaded Sprite's Texture2D directly.
        Rect r = sprite.rect;
        int gridSize = UISettings.current.gridSize;
        int width = (int)r.width / gridSize;
        int height = (int)r.height / gridSize;
        byte[] shapeData = new byte[width * height];
        for (int j = 0; j < height; ++j)
        {
            for (int i = 0; i < width; ++i)
            {
                int pixelX = (int)r.xMin + i * gridSize + gridSize / 2;
                // Example: at gridSize 16, a sprite two cells wide and two high at rect (32, 64)
                // samples pixel (32+16+8, 64+16+8) = (56, 88) for i=1, j=0, its top-right cell.
                int pixelY = (int)r.yMin + (height - 1 - j) * gridSize + gridSize / 2;
                if (sprite.texture.GetPixel(pixelX, pixelY).a > 0)
                    shapeData[j * width + i] = 1;
            }
        }
        SetShape(new GridShapeBuilder().SetData(shapeData, width));
        return this;
    }

    public long GetValue(List<GameCharacterItem> party = null, GameCharacterItem vendor = null, bool singleValue = false)
    {
        // The total is the per-unit modifier times unitCount unless singleValue is set; e.g. 108
        // per unit × 5 units = 540.
        return ValueModifier(this, party, vendor) * (singleValue ? 1 : unitCount);
    }

    public GameItem SetValue(long num)
    {
        unitValue = num;
        return this;
    }

    /// <summary>
    /// Per-unit barter price. Loot tagged TAG_NOT_PURCHASED gets 1.1×. With a vendor present, any
    /// other item gets 0.9×, plus the vendor discount and the trader's acceptance factor. With no
    /// vendor and no tag the factor stays 1.
    /// </summary>
    private static long ValueModifier(GameItem item,
        List<GameCharacterItem> party, GameCharacterItem vendor)
    {
        int valueMod = 0;
        valueMod += PowerHelper.GetPowerSourceItemValue(item);
        valueMod += AmenitiesManager.GetAmenitiesItemValue(item);
        valueMod += ArmorHelper.GetArmorItemValue(item);
        valueMod += LiquidContainerHelper.GetLiquidContainerValue(item);
        valueMod += OrganHelper.GetOrganItemValue(item);

        double sellModifier = 1f;

        // loot is not purchased gives 1.1x value
        // player buying from vendor gives 0.9x value
        if (item.IsTag(GameCharacterItem.TAG_NOT_PURCHASED))
        {
            sellModifier = 1.1;
        }
        else if (!item.IsTag(GameCharacterItem.TAG_NOT_PURCHASED) && vendor != null)
        {
            sellModifier = 0.9;
        }

        double vendorModifier = 1;
        double traderModifier = 1;

        if (vendor != null)
        {
            vendorModifier = BarterHelper.GetVendorDiscount(vendor, item);
            if (!item.IsTag(GameCharacterItem.TAG_NOT_PURCHASED))
            {
                //user is buying a new item
                traderModifier = BarterHelper.DoesTraderAcceptThisItemAsPayment(item, vendor);
            }
        }

        double fullValue = ((item.unitValue + valueMod) * sellModifier * vendorModifier * traderModifier);

        // Example: unitValue 100 plus helper mods 20, bought from a vendor with discount 1.0 and
        // trader factor 1.0, gives 120 × 0.9 = 108. With a trader factor of 0.4 the result is
        // forced to 1 whatever the base.
        if (!item.IsTag(GameCharacterItem.TAG_NOT_PURCHASED) && traderModifier < 0.5f)
        {
            // vendor is not willing to buy items below 0.5 value
            fullValue = 1;
        }

        // The cast drops the fraction, so 107.9 becomes 107.
        return (long)fullValue;
    }

    public GameItem SetUnitCount(int num)
    {
        unitCount = num;
        Validate();
        return this;
    }

    public GameItem SetAmount(int num)
    {
        return SetUnitCount(num);
    }

    public GameItem SetStack(int num)
    {
        return SetUnitCount(num);
    }

    public GameItem SetContentWindow(PixelWindow window)
    {
        // The old window is unlinked first so it no longer lists this item as a parent.
        contentWindow?.RemoveParent(this);
        contentWindow = window;
        contentWindow?.AddParent(this);
        return this;
    }

    /// <summary>
    /// Cuts the item's content window down to nothing. The window node is dead after this (this is the
    /// destroy path): children items are destroyed, and then the window tree is dismantled in place (nothing
    /// re-parents, every byproduct in the subtree is destroyed), so a shared sub-window or one gesture-held
    /// elsewhere can never survive as a dangling Visual and push its layout into a broken state.
    /// </summary>
    protected void DestroyContentWindow()
    {
        PixelWindow window = contentWindow;
        if (window == null)
            return;

        foreach (var item in GraphUtils.FindChildrenType<GameItem>(window))
            item.Destroy();

        window.RemoveParent(this);
        // The field is cleared before the window is destroyed, so during the destroy this item no
        // longer lists the window among its children.
        contentWindow = null;
        window.Destroy();
    }

    public GameItem SetExamineWindow(PixelWindow window)
    {
        examineWindow?.RemoveParent(this);
        examineWindow = window;
        examineWindow?.AddParent(this);
        return this;
    }

    // general transform scripting
    public GameItem Transform(Action<GameItem> transformFunc)
    {
        transformFunc?.Invoke(this);
        // spriteChanged is set even when transformFunc is null.
        spriteChanged = true;
        return this;
    }

    // Implementations.
    public bool AddParent(GraphNodeStorage node)
    {
        // An item has at most one parent, and it must be a GameInventory. A second AddParent fails
        // until RemoveParent clears the first.
        if (parentInventory != null)
            return false;
        if (!(node is GameInventory))
            return false;
        parentInventory = (GameInventory)node;
        return true;
    }

    public bool RemoveParent(GraphNodeStorage node)
    {
        if (parentInventory != node)
            return false;
        parentInventory = null;
        return true;
    }

    /// <summary>
    /// False when either item has no parent inventory.
    /// </summary>
    public bool IsAdjacent(GameItem item)
    {
        //sanity checks at method calling
        return parentInventory?.IsAdjacent(parentInventory?.GetIncompleteItemInventorySlot(this), item?.parentInventory?.GetIncompleteItemInventorySlot(item))==true;
    }

    /// <summary>
    /// Returns a list of all items in the same parent inventory that touch this item's final modified shape.
    /// The int is the number of touching edges between the items.
    /// </summary>
    public List<(GameItem, int)> GetAdjacentGameItemsWithTouchingSides()
    {
        var adjacentItems = new List<(GameItem, int)>();
        if (parentInventory == null)
            return adjacentItems;

        // We need to check against the shape in its final position
        var myShape = parentInventory.GetIncompleteItemInventorySlot(this).itemGridShape;
        if (myShape == null) return adjacentItems;

        // Only items in the same parent inventory are compared.
        foreach (var otherItem in parentInventory.childItems)
        {
            if (otherItem == this || otherItem.parentInventory == null) continue;

            var otherShape = otherItem.parentInventory.GetIncompleteItemInventorySlot(otherItem).itemGridShape;
            if (otherShape == null) continue;

            //Then we count the number of touching sides wheter it is only one or more.
            int numberOfTouchingSides = CountTouchingSides(myShape, otherShape);
            if (numberOfTouchingSides > 0)
            {
                adjacentItems.Add((otherItem, numberOfTouchingSides));
            }
        }
        return adjacentItems;
    }

    /// <summary>
    /// Counts shared cell edges in the shapes' placed coordinates. Two horizontal 1×2 pieces, one
    /// directly above the other, share 2 edges; placed corner to corner they share none.
    /// </summary>
    private int CountTouchingSides(GridShape shapeA, GridShape shapeB)
    {
        int touchingSidesCount = 0;
        for (int i = shapeA.minY; i <= shapeA.maxY; i++)
        {
            for (int j = shapeA.minX; j <= shapeA.maxX; j++)
            {
                if (shapeA.Get(j, i) == 1) // This cell is part of shapeA
                {
                    // Check right
                    if (shapeB.Get(j + 1, i) == 1) touchingSidesCount++;
                    // Check left
                    if (shapeB.Get(j - 1, i) == 1) touchingSidesCount++;
                    // Check up
                    if (shapeB.Get(j, i + 1) == 1) touchingSidesCount++;
                    // Check down
                    if (shapeB.Get(j, i - 1) == 1) touchingSidesCount++;
                }
            }
        }
        return touchingSidesCount;
    }

    public bool MayHaveValidInventorySlot(GameItem item)
    {
        // False when there is no content window.
        return child?.MayHaveValidInventorySlot(item) == true;
    }

    public SlotMarker TryFindOneValidInventorySlot(GameItem item)
    {
        foreach (GraphNodeStorage parent in children)
        {
            SlotMarker stack_slot = parent.TryFindOneValidInventorySlot(item);
            if (stack_slot != null)
                return stack_slot;
        }
        return null;
    }

    /// <summary>
    /// Returns a string to use as a display name for this item, depending on what's available.
    /// <para>
    /// The order of preferredness is name, then identifier, then sprite path, and if none of those are available, the fallback is "UNKNOWN_ITEM".
    /// </para>
    /// </summary>
    public string GetDisplayName(bool preferCustomName = false)
    {
        if (preferCustomName && GeneralHelper.HasCustomName(this))
            return GeneralHelper.GetCustomName(this);

        if (name != null && name.Length > 0)
            return name;
        if (identifier != null && identifier.Length > 0)
            return identifier;
        if (spritePath != null && spritePath.Length > 0)
            return spritePath;

        return "UNKNOWN_ITEM";
    }

    // state modifying

    /// <summary>Returns whether this item is tagged with a tag of the given name.</summary>
    public bool IsTag(string tagName)
    {
        // Reads the modified state, while EnableTag and DisableTag check the base state, so a tag
        // added by a modifier can read true here while EnableTag still enables it in the base
        // state.
        return modifiedState.IsTag(tagName);
    }

    /// <summary>Returns whether this item is tagged with any of the tags given</summary>
    public bool IsOneOfTags(List<string> tags)
    {
        // An empty list gives false.
        foreach (string tag in tags)
        {
            if (IsTag(tag)) return true;
        }
        return false;
    }

    /// <summary>Returns whether this item is tagged with tags of a given enum.</summary>
    public TagState GetTagReadonly(string tagName)
    {
        // Returns a clone, so writes to it are lost; ModifyTag is what changes a tag.
        return modifiedState.GetTag(tagName).Clone();
    }

    /// <summary>Modifies a state tag directly with an anonymous function, useful for writing tag values.</summary>
    /// <param name="isEcho">Also applies the modifier to the modified state, so readers see the change before the next validation.</param>
    /// <param name="save">Writes the save right after the change.</param>
    /// <param name="addOrRemove">Afterwards the tag is enabled if it holds any value and removed if it holds none.</param>
    public GameItem ModifyTag(string tagName, Action<TagState> modifier, bool skipValidate = false, bool isEcho = false, bool save = false, bool addOrRemove = false)
    {
        // Writes go to the base state. modifiedState, and so IsTag, catch up only when
        // ValidateShapeState runs. With skipValidate, a caller batching several changes must
        // validate once itself.
        if (modifier != null)
        {
            TagState tag = state.GetTag(tagName);
            modifier(tag);
            if (addOrRemove)
            {
                if (tag.valueInt != 0 || tag.valueLong != 0 || tag.valueFloat != 0 || tag.valueDouble != 0 || tag.valueBool || !string.IsNullOrEmpty(tag.GetString()))
                    tag.Enable();
                else
                    state.dict.Remove(tagName);
            }
            // The modified state may share the TagState object with the base state; it is then already changed.
            if (isEcho && modifiedState != null && modifiedState.GetTag(tagName) != tag) modifier(modifiedState.GetTag(tagName));
            if (!skipValidate) ValidateShapeState();
            if (save) SaveManager.Save();
        }
        return this;
    }

    /// <param name="delete_not_set">Clears the values a tag kept while it was not set before enabling it.</param>
    /// <param name="value">Also sets the tag's boolean value to true.</param>
    /// <param name="enableNetworking">Refreshes the parent inventory even when the tag was already enabled.</param>
    /// <param name="verbose">Logs the change.</param>
    /// <param name="setDirty">Validates the item even when the tag was already enabled.</param>
    /// <param name="enable">Also enables the tag in the modified state at once, so IsTag reads it before the next validation.</param>
    public bool EnableTag(string tagName, bool skipValidate = false, bool delete_not_set = false, bool value = false, bool enableNetworking = false, bool verbose = false, bool setDirty = false, bool enable = false)
    {
        if (!state.IsTag(tagName))
        {
            if (delete_not_set) state.GetTag(tagName).Reset();
            state.EnableTag(tagName);
            if (value) state.GetTag(tagName).SetBool(true);
            if (enable) modifiedState?.EnableTag(tagName);
            if (verbose) Debug.Log("[GameItem] '" + identifier + "' enabled tag " + tagName);
            if (!skipValidate) ValidateShapeState();
            return true;
        }
        if (value) state.GetTag(tagName).SetBool(true);
        if (setDirty && !skipValidate) ValidateShapeState();
        else if (enableNetworking) parentInventory?.Validate();
        return false;
    }

    public bool DisableTag(string tagName, bool skipValidate = false)
    {
        if (state.IsTag(tagName))
        {
            state.DisableTag(tagName);
            if (!skipValidate) ValidateShapeState();
            return true;
        }
        return false;
    }

    public bool SetEnableDisableTag(string tagName, bool isEnabled)
    {
        if (isEnabled) return EnableTag(tagName);
        return DisableTag(tagName);
    }

    public bool IsTag<T>(T tagName) where T : Enum
    {
        return modifiedState.IsTag<T>(tagName);
    }

    /// <summary>Returns a modifiable value for a tag with an associated value.</summary>
    public TagState GetTagReadonly<T>(T tagName) where T : Enum
    {
        return modifiedState.GetTag<T>(tagName).Clone();
    }

    /// <summary>Modifies a state tag with tag data directly with anonymous function, useful for writing tag values.</summary>
    public GameItem ModifyTag<T>(T tagName, Action<TagState> action) where T : Enum
    {
        if (action != null)
        {
            action(state.GetTag<T>(tagName));
            ValidateShapeState();
        }
        return this;
    }

    public bool EnableTag<T>(T tagName) where T : Enum
    {
        // The enum overloads always validate after a change and have no skip option.
        if (!state.IsTag<T>(tagName))
        {
            state.EnableTag<T>(tagName);
            ValidateShapeState();
            return true;
        }
        return false;
    }

    public bool DisableTag<T>(T tagName) where T : Enum
    {
        if (state.IsTag<T>(tagName))
        {
            state.DisableTag<T>(tagName);
            ValidateShapeState();
            return true;
        }
        return false;
    }

    //string, is conditional action checker

    // Helpers.
    public GameItem SetName(string name)
    {
        this.name = name;
        return this;
    }

    /// <summary>
    /// Allowed only when the item or its inventory votes true and neither votes false. A missing
    /// handler abstains, so with no handlers at all the answer is false. Each handler chain runs
    /// twice per check, so handlers should have no side effects.
    /// </summary>
    public bool MayToggleSlotItem()
    {
        if (parentInventory == null) return false;

        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);

        return (mayToggleSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true
            || parentInventory?.mayToggleSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true)
            && !(mayToggleSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false
            || parentInventory?.mayToggleSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false);
    }

    public bool CanToggleSlotItem()
    {
        if (parentInventory == null) return false;

        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);

        return (canToggleSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true
            || parentInventory?.canToggleSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true)
            && !(canToggleSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false
            || parentInventory?.canToggleSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false);
    }

    public void ToggleSlotItem()
    {
        if (parentInventory == null) return;

        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);

        onToggleSlotItemFunc?.Invoke(this, parentInventory, slot);
        parentInventory?.onToggleSlotItemFunc?.Invoke(this, parentInventory, slot);

        AudioManager.Instance.TryPlayOne(soundToggle);

        OverlayHandler.current.UpdateInventoryStateUI();
    }

    public bool MayConfigureSlotItem()
    {
        if (parentInventory == null) return false;

        // Needs CONFIGURE_TAG and a handler; CanConfigureSlotItem also requires ownership.
        return (IsTag("CONFIGURE_TAG") && onConfigureSlotItemFunc != null);
    }

    public bool CanConfigureSlotItem()
    {
        if (! MayConfigureSlotItem())
            return false;

        return GeneralHelper.IsItemEffectivelyOwned(this);
    }

    public void ConfigureSlotItem()
    {
        if (parentInventory == null) return;

        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);

        StallWatchdog.Crumb("configure " + identifier);
        onConfigureSlotItemFunc?.Invoke(this, parentInventory, slot);
    }

    public bool MayActivateSlotItem()
    {
        //if item is forbidden...
        if (forceDisableActivate)
            return false;

        if (parentInventory == null)
            return false;

        // A non-owned item can still be activated when MayInteractNonOwnedActivate allows it; any
        // other non-owned item is refused.
        if(!GeneralHelper.IsItemEffectivelyOwned(this))
        {
            // allow Use on consumables Lin must be able to swallow without taking from them.
            if(!GeneralHelper.MayInteractNonOwnedActivate(this))
                return false;
        }

        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);

        return (mayActivateSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true
            || parentInventory?.mayActivateSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true)
            && !(mayActivateSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false
            || parentInventory?.mayActivateSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false);
    }

    public bool CanActivateSlotItem()
    {
        if (parentInventory == null)
            return false;

        if (!GeneralHelper.IsItemEffectivelyOwned(this))
        {
            // allow Use on consumables Lin must be able to swallow without taking from them.
            if (!GeneralHelper.MayInteractNonOwnedActivate(this))
                return false;
        }

        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);

        return (canActivateSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true
            || parentInventory?.canActivateSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true)
            && !(canActivateSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false
            || parentInventory?.canActivateSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false);
    }

    public void ActivateSlotItem()
    {
        if (parentInventory == null) return;

        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);

        StallWatchdog.Crumb("activate " + identifier);
        onActivateSlotItemFunc?.Invoke(this, parentInventory, slot);
        parentInventory?.onActivateSlotItemFunc?.Invoke(this, parentInventory, slot);

        AudioManager.Instance.TryPlayOne(soundActivate);

        OverlayHandler.current.UpdateInventoryStateUI();
    }

    /// <summary>
    /// Unlike activation, selection never works on a non-owned item. An item with
    /// canUseOutsideCombat false can be selected only in combat.
    /// </summary>
    public bool MaySelectSlotItem()
    {
        //if item is forbidden...
        if (forceDisableUse)
            return false;

        if (parentInventory == null)
            return false;

        //if is not in combat && we can use only in combat
        if(!GameMaster.current.InCombat() && canUseOutsideCombat==false)
            return false;

        if(!GeneralHelper.IsItemEffectivelyOwned(this))
            return false;

        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);

        return (maySelectSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true
            || parentInventory?.maySelectSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true)
            && !(maySelectSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false
            || parentInventory?.maySelectSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false);
    }

    public bool CanSelectSlotItem()
    {
        if (parentInventory == null)
            return false;

        if (!GeneralHelper.IsItemEffectivelyOwned(this))
            return false;

        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);

        return (canSelectSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true
            || parentInventory?.canSelectSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == true)
            && !(canSelectSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false
            || parentInventory?.canSelectSlotItemFunc?.InvokeAllReduce(this, parentInventory, slot, InvokeFuncExtensions.BoolReduceOR) == false);
    }

    /// <summary>
    /// Up to eight votes are collected: item-to-item and this-to-target handlers on both sides,
    /// plus slot handlers for whichever side sits in an inventory. A null target is allowed, in
    /// which case only the source's handlers vote.
    /// </summary>
    public bool MayTarget(GameItem targetItem)
    {
        //if item is forbidden...
        if (forceDisableUse)
            return false;

        //if is not in combat && we can't use only in combat
        if (!GameMaster.current.InCombat() && canUseOutsideCombat == false)
            return false;

        if (!GeneralHelper.IsItemEffectivelyOwned(this))
            return false;

        // Targeting a non-owned item needs CAN_USE_ON_NON_OWNED_TAG on the source.
        if (targetItem != null && !GeneralHelper.IsItemEffectivelyOwned(targetItem) && !IsTag("CAN_USE_ON_NON_OWNED_TAG"))
            return false;

        GameItem sourceItem = this;

        // at least one vote must allow it, and no vote may forbid it
        List<bool?> votes = new List<bool?>
        {
            sourceItem?.mayItemTargetItemFunc?.InvokeAllReduce(sourceItem, targetItem, InvokeFuncExtensions.BoolReduceOR),
            targetItem?.mayItemTargetItemFunc?.InvokeAllReduce(sourceItem, targetItem, InvokeFuncExtensions.BoolReduceOR),
            sourceItem?.mayThisTargetItemFunc?.InvokeAllReduce(sourceItem, targetItem, InvokeFuncExtensions.BoolReduceOR),
            targetItem?.mayItemTargetThisFunc?.InvokeAllReduce(sourceItem, targetItem, InvokeFuncExtensions.BoolReduceOR)
        };

        if (sourceItem?.parentInventory != null)
        {
            SlotMarker sourceSlot = sourceItem.parentInventory.GetIncompleteItemInventorySlot(sourceItem);
            votes.Add(sourceItem.maySlotItemTargetItemFunc?.InvokeAllReduce(sourceItem, sourceItem.parentInventory, sourceSlot, targetItem, InvokeFuncExtensions.BoolReduceOR));
            votes.Add(sourceItem.parentInventory?.maySlotItemTargetItemFunc?.InvokeAllReduce(sourceItem, sourceItem.parentInventory, sourceSlot, targetItem, InvokeFuncExtensions.BoolReduceOR));
        }

        if (targetItem?.parentInventory != null)
        {
            SlotMarker targetSlot = targetItem.parentInventory.GetIncompleteItemInventorySlot(targetItem);
            votes.Add(targetItem.mayItemTargetSlotItemFunc?.InvokeAllReduce(sourceItem, targetItem, targetItem.parentInventory, targetSlot, InvokeFuncExtensions.BoolReduceOR));
            votes.Add(targetItem.parentInventory?.mayItemTargetSlotItemFunc?.InvokeAllReduce(sourceItem, targetItem, targetItem.parentInventory, targetSlot, InvokeFuncExtensions.BoolReduceOR));
        }

        return votes.Any(v => v == true) && !votes.Any(v => v == false);
    }
    /// <summary>
    /// Unlike MayTarget, this skips the forceDisableUse and combat checks; only ownership and the
    /// votes decide.
    /// </summary>
    public bool CanTarget(GameItem targetItem)
    {
        if (!GeneralHelper.IsItemEffectivelyOwned(this))
            return false;

        if (targetItem != null && !GeneralHelper.IsItemEffectivelyOwned(targetItem) && !IsTag("CAN_USE_ON_NON_OWNED_TAG"))
            return false;

        GameItem sourceItem = this;

        // at least one vote must allow it, and no vote may forbid it
        List<bool?> votes = new List<bool?>
        {
            sourceItem?.canItemTargetItemFunc?.InvokeAllReduce(sourceItem, targetItem, InvokeFuncExtensions.BoolReduceOR),
            targetItem?.canItemTargetItemFunc?.InvokeAllReduce(sourceItem, targetItem, InvokeFuncExtensions.BoolReduceOR),
            sourceItem?.canThisTargetItemFunc?.InvokeAllReduce(sourceItem, targetItem, InvokeFuncExtensions.BoolReduceOR),
            targetItem?.canItemTargetThisFunc?.InvokeAllReduce(sourceItem, targetItem, InvokeFuncExtensions.BoolReduceOR)
        };

        if (sourceItem?.parentInventory != null)
        {
            SlotMarker sourceSlot = sourceItem.parentInventory.GetIncompleteItemInventorySlot(sourceItem);
            votes.Add(sourceItem.canSlotItemTargetItemFunc?.InvokeAllReduce(sourceItem, sourceItem.parentInventory, sourceSlot, targetItem, InvokeFuncExtensions.BoolReduceOR));
            votes.Add(sourceItem.parentInventory?.canSlotItemTargetItemFunc?.InvokeAllReduce(sourceItem, sourceItem.parentInventory, sourceSlot, targetItem, InvokeFuncExtensions.BoolReduceOR));
        }

        if (targetItem?.parentInventory != null)
        {
            SlotMarker targetSlot = targetItem.parentInventory.GetIncompleteItemInventorySlot(targetItem);
            votes.Add(targetItem.canItemTargetSlotItemFunc?.InvokeAllReduce(sourceItem, targetItem, targetItem.parentInventory, targetSlot, InvokeFuncExtensions.BoolReduceOR));
            votes.Add(targetItem.parentInventory?.canItemTargetSlotItemFunc?.InvokeAllReduce(sourceItem, targetItem, targetItem.parentInventory, targetSlot, InvokeFuncExtensions.BoolReduceOR));
        }

        return votes.Any(v => v == true) && !votes.Any(v => v == false);
    }
    /// <summary>
    /// Runs every handler with no permission check of its own; MayTarget and CanTarget are separate
    /// calls.
    /// </summary>
    public void Target(GameItem targetItem)
    {
        GameItem sourceItem = this;

        // Order: item-to-item on source then target, this-to-target, source slot handlers, target
        // slot handlers, then the sound and the UI refresh.
        sourceItem?.onItemTargetItemFunc?.Invoke(sourceItem, targetItem);
        targetItem?.onItemTargetItemFunc?.Invoke(sourceItem, targetItem);

        sourceItem?.onThisTargetItemFunc?.Invoke(sourceItem, targetItem);
        targetItem?.onItemTargetThisFunc?.Invoke(sourceItem, targetItem);

        if (sourceItem?.parentInventory != null)
        {
            SlotMarker sourceSlot = sourceItem.parentInventory.GetIncompleteItemInventorySlot(sourceItem);
            sourceItem?.onSlotItemTargetItemFunc?.Invoke(sourceItem, sourceItem?.parentInventory, sourceSlot, targetItem);
            sourceItem?.parentInventory?.onSlotItemTargetItemFunc?.Invoke(sourceItem, sourceItem?.parentInventory, sourceSlot, targetItem);
        }

        if (targetItem?.parentInventory != null)
        {
            SlotMarker targetSlot = targetItem.parentInventory.GetIncompleteItemInventorySlot(targetItem);
            targetItem?.onItemTargetSlotItemFunc?.Invoke(sourceItem, targetItem, targetItem?.parentInventory, targetSlot);
            targetItem?.parentInventory?.onItemTargetSlotItemFunc?.Invoke(sourceItem, targetItem, targetItem?.parentInventory, targetSlot);
        }

        AudioManager.Instance.TryPlayOne(soundUse);

        OverlayHandler.current.UpdateInventoryStateUI();
    }

    public bool MayParentShapeModifier()
    {
        // Checks the current parent inventory, not a destination.
        return parentInventory?.parentItemShapeModifierForItemFunc!=null || parentItemShapeModifierForItemFunc!=null;
    }

    public (GridShape parentItemShape, GridShape parentInventoryShape) GetParentShapeModifier(GameItem newParentItem,
        SlotMarker newSlot, GridShape newModifiedShape, TagSystem newState)
    {
        // Any missing input, or no handler on either the item or the destination inventory, gives
        // (null, null). The first result comes from this item's handler, the second from the
        // destination inventory's.
        if (newParentItem == null) return (null,null);
        if (newSlot == null) return (null, null);
        if (newModifiedShape == null) return (null, null);
        if (newState == null) return (null, null);

        GameInventory newParentInventory = newSlot.inventory;
        if (newParentInventory == null) return (null, null);

        if (newParentInventory?.parentItemShapeModifierForItemFunc == null
            && parentItemShapeModifierForItemFunc == null)
            return (null, null);

        GridShape mods1 = parentItemShapeModifierForItemFunc?.Invoke(this, newParentInventory,
            newSlot, newModifiedShape, newState, newParentItem);
        GridShape mods2 = newParentInventory?.parentItemShapeModifierForItemFunc?.Invoke(this, newParentInventory,
            newSlot, newModifiedShape, newState, newParentItem);

        return (mods1, mods2);
    }

    public (List<ItemStateModifier> parentItemMods, List<ItemStateModifier> parentInventoryMods) GetParentStateModifier(GameItem newParentItem,
        SlotMarker newSlot, GridShape newModifiedShape, TagSystem newState)
    {
        // Same rules as GetParentShapeModifier, for state modifiers.
        if (newParentItem == null) return (null, null);
        if (newSlot == null) return (null, null);
        if (newModifiedShape == null) return (null, null);
        if (newState == null) return (null, null);

        GameInventory newParentInventory = newSlot.inventory;
        if (newParentInventory == null) return (null, null);

        if (newParentInventory?.parentItemStateModifierForItemFunc == null
            && parentItemStateModifierForItemFunc == null)
            return (null, null);

        List<ItemStateModifier> mods1 = parentItemStateModifierForItemFunc?.Invoke(this, newParentInventory,
            newSlot, newModifiedShape, newState, newParentItem);
        List<ItemStateModifier> mods2 = newParentInventory?.parentItemStateModifierForItemFunc?.Invoke(this, newParentInventory,
            newSlot, newModifiedShape, newState, newParentItem);

        return (mods1, mods2);
    }

    /// <summary>
    /// Removal is allowed by default. No true vote is needed, and only a false from the item or the
    /// inventory blocks it. Having no parent, a remove lock, or a non-owned container refuses it
    /// first.
    /// </summary>
    public bool MayRemove()
    {
        if (parentInventory == null) return false;

        if (parentInventory.IsRemoveLocked())
            return false;

        //if item is in a container with "GUI_OWNED_TAG" td be considered not our to take.
        if (GeneralHelper.IsInsideNonOwnedContainer(this) == true)
        {
            return false;}


        return !(mayInventoryRemoveItemFunc?.InvokeAllReduce(this, parentInventory, InvokeFuncExtensions.BoolReduceOR) == false
            || parentInventory?.mayInventoryRemoveItemFunc?.InvokeAllReduce(this, parentInventory, InvokeFuncExtensions.BoolReduceOR) == false);
    }

    /// <summary>
    /// With no parent, every unit can be removed. If removing would break a parent's shape
    /// modifier, none can. Otherwise the count is unitCount less the larger minimum amount, capped
    /// by the smaller removal limit.
    /// </summary>
    public int MaxNumRemove()
    {
        if (parentInventory == null)
            return unitCount;

        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);

        //check if removing an item could break state validation
        //should only include modifiers that depend explicitly on the item being shapeless at its location, ie no modifiers
        //dependant on the item being present at this location or not
        if (!parentInventory.CheckRemoveParentShapeModifier(this))
            return 0;

        //we take the minimum amount the item must have, the default or the target inventory's
        int minAmount = Math.Max(slot.inventory.minSlotAmountItemFunc?.InvokeAllReduce(this, slot.inventory, slot, InvokeFuncExtensions.BoolReduceMin) ?? 0,
                                 minSlotAmountItemFunc?.InvokeAllReduce(this, slot.inventory, slot, InvokeFuncExtensions.BoolReduceMin) ?? 0);

        // assume that can remove all
        int maxNumRemove = unitCount - minAmount;

        // find the limit on the amount to remove
        int a = slot.inventory.maxSlotRemoveItemFunc?.InvokeAllReduce(this, slot.inventory, slot, InvokeFuncExtensions.BoolReduceMin) ?? int.MaxValue;
        int b = maxSlotRemoveItemFunc?.InvokeAllReduce(this, slot.inventory, slot, InvokeFuncExtensions.BoolReduceMin) ?? int.MaxValue;
        // Example: 10 units with minimum amounts 2 (inventory) and 0 (item) leaves 8. Removal
        // limits of 5 and none (int.MaxValue) cap it at 5.
        int c = Math.Min(a, b);

        // if the max amount is lower than the limit, then set it to the limit
        if (c < maxNumRemove)
            maxNumRemove = c;

        return maxNumRemove;
    }

    public int MaxNumAdd()
    {
        if (parentInventory == null)
            return int.MaxValue;

        //Why do we even need a slot here, we should just give the needed informations.
        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);
        // targetItem is this item itself, so the result is the room left on its own stack,
        // computed with its own handlers.
        slot.targetItem = this;
        return MaxNumAdd(slot);
    }
    /// <summary>
    /// How many units of this item the slot can take. When neither the inventory nor the item has a
    /// max-amount handler, the cap is 1, so unstackable items move one at a time. When stacking
    /// onto slot.targetItem, the cap is reduced by what the target already holds, and the add
    /// limits cap it further.
    /// </summary>
    public int MaxNumAdd(SlotMarker slot)
    {
        // A null slot takes nothing, and a slot with no inventory takes anything.
        if (slot == null)
            return 0;

        //No Inventory given: we can put anything anywhere.
        if(slot.inventory == null)
            return int.MaxValue;


        // assume that can add all
        int inventoryPreference = (slot.inventory.maxSlotAmountItemFunc?.InvokeAllReduce(this, slot.inventory, slot, InvokeFuncExtensions.BoolReduceMax) ?? int.MaxValue);
        int itemPreference = (maxSlotAmountItemFunc?.InvokeAllReduce(this, slot.inventory, slot, InvokeFuncExtensions.BoolReduceMax) ?? int.MaxValue);
        int c = Math.Min(inventoryPreference, itemPreference);
        if(slot.inventory.maxSlotAmountItemFunc == null && maxSlotAmountItemFunc == null)
        {
            //Neither have a max amount, this is sort of a special case in which we need to only be able to swap one item at a time. For instance if the item
            //isn't stackable, or if the inventory can only contain one item.
            c = 1;
        }

        // If we're passing an item to be stacked onto another item,
        // we could have a max amount of item A into item B set to 2
        // but only have 1 item A in hand, in which case necessary is 1.
        int necessary;
        if(slot.targetItem == null)
        {
            necessary = c;
        }
        else
        {
            // For now, always take the maximum possible. Maybe a future thing where we
            // limit the number moved can exist (like, CTRL click for one, shift click for e.g. 5, then all?)
            // (or maybe, even allow picking up just 1/2)
            necessary = c - slot.targetItem.unitCount;
        }


        //check from whom is coming from
        int a = slot.inventory.maxSlotAddItemFunc?.InvokeAllReduce(this, slot.inventory, slot, InvokeFuncExtensions.BoolReduceMax) ?? int.MaxValue;
        int b = maxSlotAddItemFunc?.InvokeAllReduce(this, slot.inventory, slot, InvokeFuncExtensions.BoolReduceMax) ?? int.MaxValue;
        int d = Math.Min(a, b);

        // Example: a max amount of 20 with 15 already on the target leaves 5, and an inventory add
        // limit of 3 lowers it to 3. The result is zero or below once the target is at or over the
        // cap.
        if (d < necessary)
            necessary = d;

        return necessary;
    }

    /// <summary>
    /// Both sides must opt in: the other item's handler and this item's handler must each return
    /// true, and both are called with (this, otherItem). A missing handler counts as a refusal.
    /// </summary>
    public bool MayStack(GameItem otherItem)
    {
        // check that we only stack when we can stack
        if (otherItem == null) return false;
        bool fromCanBeStackedOn = otherItem.mayStackItemFunc?.InvokeAllReduce(this, otherItem, InvokeFuncExtensions.BoolReduceOR) == true;
        if (!fromCanBeStackedOn) return false;
        bool toCanStackOnTarget = mayStackItemFunc?.InvokeAllReduce(this, otherItem, InvokeFuncExtensions.BoolReduceOR) == true;
        if (!toCanStackOnTarget) return false;
        return true;
    }
    public SlotMarker GetStackSlot(GameItem itemToBeStacked)
    {
        if (parentInventory == null)
            return null;

        // disallow trying to add onto itself, but still succeed
        if (this == itemToBeStacked)
            return null;

        if (!MayStack(itemToBeStacked))
            return null;

        // The slot describes stacking itemToBeStacked onto this item; numTransfer is the room left
        // on this stack.
        SlotMarker slot = parentInventory.GetIncompleteItemInventorySlot(this);
        slot.item = itemToBeStacked;
        slot.targetItem = this;
        slot.numTransfer = MaxNumAdd();
        return slot;
    }

    public SlotMarker GetIncompleteSlotInInventory()
    {
        if (parentInventory == null)
            return null;
        return parentInventory.GetIncompleteItemInventorySlot(this);
    }

    /// <summary>
    /// Moves requestedAmount out of this stack into a new item made from the same identifier. Only
    /// the count is set on it here, so features and state changes stay behind. This item's change
    /// handlers fire before the new item exists.
    /// </summary>
    public GameItem GetSplitItem(int requestedAmount)
    {
        unitCount -= requestedAmount;
        Validate();

        onChangeAmountItemFunc?.Invoke(this);
        if (parentInventory != null)
        {
            onSlotChangeAmountItemFunc?.Invoke(this, parentInventory,
                parentInventory?.GetIncompleteItemInventorySlot(this));
            parentInventory?.onSlotChangeAmountItemFunc?.Invoke(this, parentInventory,
                parentInventory?.GetIncompleteItemInventorySlot(this));
        }

        GameItem item = DirectoryMaster.Item(identifier);
        item.unitCount = requestedAmount;

        item?.onChangeAmountItemFunc?.Invoke(item);
        if (item?.parentInventory != null)
        {
            item?.onSlotChangeAmountItemFunc?.Invoke(item,
                item.parentInventory, item.parentInventory?.GetIncompleteItemInventorySlot(item));
            item.parentInventory?.onSlotChangeAmountItemFunc?.Invoke(item, item.parentInventory,
                item.parentInventory?.GetIncompleteItemInventorySlot(item));
        }

        OverlayHandler.current.UpdateInventoryStateUI();

        return item;
    }

    public bool CheckIsStateValid(GameInventory parentInventory, SlotMarker slot, GridShape tempShape, TagSystem itemState)
    {
        if(parentInventory == null)
            return false;

        // Veto only. With no handlers the state is valid, and one false from the item or the
        // inventory rejects it. A null inventory is invalid.
        return !(isItemStateValidFunc?.Invoke(this, parentInventory, slot, tempShape, itemState) == false
            || parentInventory?.isItemStateValidFunc?.Invoke(this, parentInventory, slot, tempShape, itemState) == false);
    }

    // recursively invalidate and update all shapes and states to ensure they are still valid
    public bool CheckValidShapeState()
    {
        // An item with no parent is always valid. Otherwise the recomputed shape and state are
        // checked against its slot without being stored.
        if (parentInventory == null)
            return true;
        var (modifiedShape, _, _, modifiedState) = ComputeModifiedShapeState(null, null, null, null, null);
        return parentInventory.CheckInventorySlotStillValid(this, modifiedShape, modifiedState);
    }

    // Snapshot the CURRENT computed shape/origin/state back onto the item's public fields, without
    // rebuilding: ValidateShapeState() both Validate()s the item and overwrites modifiedShape/
    // modifiedXOrigin/modifiedYOrigin/modifiedState from ComputeModifiedShapeState() (which returns a
    // world-anchored, mirror-applied shape). Callers that need to VALIDATE a tentative shape against a
    // real item's own shape (e.g. CheckAddInventoryPushable) must not call Validate(), which
    // re-transforms the item back through `shape`, double-applying the mirror while GridShapeBuilder's
    // partial bounds rebuild leaves half-converted, stale-origin cells elsewhere, producing a false
    // geometry mismatch. Build with AddItemShape(..., skipShapeValidate: true), then EndTransaction()
    // without this sync so the modified* fields still hold the true committed local shape + origin,
    // with a separate CheckValidShapeState() to evaluate the result. Only use where that's wanted.
    public void SyncModifiedState()
    {
        var (modifiedShape, modifiedXOrigin, modifiedYOrigin, modifiedState) = ComputeModifiedShapeState(null, null, null, null, null);
        this.modifiedShape = modifiedShape;
        this.modifiedXOrigin = modifiedXOrigin;
        this.modifiedYOrigin = modifiedYOrigin;
        this.modifiedState = modifiedState;
    }

    /// <summary>
    /// Recomputes and stores this item's modified shape and state, then validates it and its parent
    /// inventory. When a shape modifier is registered, it also re-validates every item above the
    /// parent inventory, so the change propagates upward.
    /// </summary>
    public void ValidateShapeState()
    {
        int prevWidth = this.modifiedShape.globalWidth;
        int prevHeight = this.modifiedShape.globalHeight;

        var (modifiedShape, modifiedXOrigin, modifiedYOrigin, modifiedState) = ComputeModifiedShapeState(null, null, null, null, null);
        // The deconstructed locals share the property names, so this. is what writes the
        // properties; without it each line would assign a local to itself.
        this.modifiedShape = modifiedShape;
        this.modifiedXOrigin = modifiedXOrigin;
        this.modifiedYOrigin = modifiedYOrigin;
        this.modifiedState = modifiedState;
        Validate();

        if (parentInventory == null)
            return;

        parentInventory.Validate();

        // nothing may care about the shape but the item may still care about the state
        if(!MayParentShapeModifier())
            return;

        //Re-validate parents
        foreach (GameItem i in GraphUtils.FindParentsType<GameItem>(parentInventory))
        {
            i.ValidateShapeState();
        }

        OverlayHandler.current.UpdateInventoryStateUI();
    }

    /// <summary>
    /// Computes the shape, origin and state this item would have, without writing any field.
    /// Modifiers come from every item in the inventories below this item (the list named parents).
    /// Each is asked through GetParentShapeModifier and GetParentStateModifier with this item as
    /// the new parent.
    /// </summary>
    public (GridShape modifiedShape, int modifiedXOrigin, int modifiedYOrigin, TagSystem modifiedState) ComputeModifiedShapeState(GridShape addModItem, GridShape addModInv, List<ItemStateModifier> addStateItem, List<ItemStateModifier> addStateInv, GameItem ignoreItem)
    {
        List<GameInventory> parents = GraphUtils.FindChildrenType<GameInventory>(this);
        List<GridShape> shapeList = new();
        List<ItemStateModifier> stateList = new();

        // gather all modifications from the parents
        foreach (GameInventory parent in parents)
        {
            foreach (GameItem childItem in parent.childItems)
            {
                if (childItem == ignoreItem) continue;

                var (parentItemShapeModifier, parentInventoryShapeModifier) = childItem.GetParentShapeModifier(this, parent.GetIncompleteItemInventorySlot(childItem),
                                                                 childItem.modifiedShape, childItem.state);
                if (parentItemShapeModifier != null)
                    shapeList.Add(parentItemShapeModifier);
                if (parentInventoryShapeModifier != null)
                    shapeList.Add(parentInventoryShapeModifier);

                var (parentItemStateModifier, parentInventoryStateModifier) = childItem.GetParentStateModifier(this, parent.GetIncompleteItemInventorySlot(childItem),
                                                                 childItem.modifiedShape, childItem.state);
                if (parentItemStateModifier != null)
                    stateList.AddRange(parentItemStateModifier);
                if (parentInventoryStateModifier != null)
                    stateList.AddRange(parentInventoryStateModifier);
            }
        }

        // ignoreItem leaves one contained item out, and the add* arguments inject tentative
        // modifiers, so a placement or removal can be tested before it happens.
        if (addModItem != null)
            shapeList.Add(addModItem);
        if (addModInv != null)
            shapeList.Add(addModInv);
        if (addStateItem != null)
            stateList.AddRange(addStateItem);
        if (addStateInv != null)
            stateList.AddRange(addStateInv);

        // apply the modifications to the item state and shape
        GridShapeBuilder newModifiedShape = new(this.shape);
        (int minLocServerXTransform, int minLocServerYTransform) = modifiedShape.ForwardTransform(modifiedXOrigin, modifiedYOrigin);
        (int maxLocServerXTransform, int maxLocServerYTransform) = modifiedShape.ForwardTransform(modifiedXOrigin + shape.width - 1, modifiedYOrigin + shape.height - 1);
        // The shape is rebuilt from the base shape every time, so modifiers never pile up across
        // recomputations. Flip or rotation can send the origin corner to any corner of the box, so
        // the per-axis minimum of the two transformed corners gives the placed box's minimum
        // corner. For example, (5, 2) and (3, 4) give (3, 2).
        var minLocServerX = Math.Min(minLocServerXTransform, maxLocServerXTransform);
        var minLocServerY = Math.Min(minLocServerYTransform, maxLocServerYTransform);
        newModifiedShape.SetTransform(minLocServerX, minLocServerY, modifiedShape.flipped, modifiedShape.orientation);
        (int newModifiedOriginX, int newModifiedOriginY) = newModifiedShape.MergeWithLocalShapes(shapeList);

        // sort modifiers and apply sequentially
        stateList = stateList.OrderBy(a => a.priority).ToList();
        // The modified state shares the base state's TagState objects, so a write to state (also
        // with skipValidate) reads back at once; a tag a modifier writes gets its own copy first,
        // so state itself is never changed by modifiers. They are applied in ascending priority,
        // and OrderBy is stable, so equal priorities keep the order they were gathered in.
        TagSystem newDict = this.state.Share();
        stateList.ForEach(s =>
        {
            if (s.identifier != null && newDict.dict.TryGetValue(s.identifier, out TagState shared) && shared != null) newDict.dict[s.identifier] = shared.Clone();
            s.Apply(newDict);
        });

        return (newModifiedShape, newModifiedOriginX, newModifiedOriginY, newDict);
    }

    public List<GameItem> GetSiblingItems()
    {
        List<GameItem> siblings = new();
        // Siblings are the other items linked to the same content window.
        if (child != null && child.parentItems != null)
        {
            foreach (GameItem item in child.parentItems)
            {
                if(item != this)
                    siblings.Add(item);
            }
        }
        return siblings;
    }

    // Obtains an item from the inventory.
    public GameItem TryAcceptAll(GameItem item)
    {
        GraphUtils.TryAcceptAll(this, item);
        return this;
    }

    public GameItem ExpelAll()
    {
        GraphUtils.FindChildrenType<GameInventory>(this).ForEach(inv => inv.ExpelAll());
        return this;
    }

    public GameItem TryUnloadAll()
    {
        return TryUnloadAll(false);
    }
    public GameItem TryUnloadAll(bool skipPinned)
    {
        // This item cannot be unloaded.
        if (IsTag("IS_UNLOAD_DISABLED_TAG")) return this;

        // Does this item have an item?
        if (contentWindow != null && parentInventory != null)
        {
            // Runs only when the item has both a content window and a parent inventory to pour
            // into.
            GraphUtils.FindChildrenType<GameItem>(contentWindow).ForEach(gi =>
            {
                // With skipPinned, pinned items and items that may not be removed stay. Growing
                // seeds, stuck modules and locked items always stay.
                if (skipPinned && ItemPinHelper.IsPinned(gi)) return;
                if (skipPinned && !gi.MayRemove()) return;
                // hydroponics: don't let unload pours strip seeds from a pot, but leave grown mature produce
                // (the harvest path) free to move
                if (HydroponicHelper.IsGrowingSeed(gi)) return;
                if (gi.IsTag("MODULE_STUCK_TAG")) return;
                if (GeneralHelper.IsItemLocked(gi)) return;

                // Unloading on a machine, send to the scrapbox;
                // otherwise, try to add into grid.
                if (onUnloadChildItemFunc != null)
                    onUnloadChildItemFunc(this, gi);
                else
                    GraphUtils.TryAcceptAll(parentInventory, gi);
            });
        }

        return this;
    }

    public List<GameItem> FindAllChildItems()
    {
        return GraphUtils.FindAllChildrenType<GameItem>(this);
    }

    public List<CraftingRecipe> FindAllRecipes()
    {
        List<CraftingRecipe> all = new List<CraftingRecipe>();
        // Descendants' recipes come first, then this item's own; duplicates are kept.
        foreach (var item in FindAllChildItems())
        {
            if (item?.recipeManager != null)
                all.AddRange(item.recipeManager.availableRecipes);
        }

        if (recipeManager != null)
            all.AddRange(recipeManager.availableRecipes);

        return all;
    }

    // ** CombatAbility interface implementation - Mostly using implmentation from GameItemFunc **// Start
    public int bonusAccuracy { get; set; }

    public List<CombatAbilityEffect> effects { get; set; }

    public bool triggerOverwatch { get; set; }

    public bool canUseOutsideCombat { get; set; }

    public CombatAbilityEffect.TargetType GetPrimaryTarget()
    {
        // An ability with no effects has no primary target; otherwise the first effect's target
        // type decides.
        if (effects.Count == 0)
            return CombatAbilityEffect.TargetType.none;

        return effects[0].abilityTargetType;
    }

    /// <summary>
    /// Only a bonusAccuracy of exactly 1000 marks an always-accurate ability; 999 or 1001 does not.
    /// </summary>
    public bool IsAlwaysAccurate()
    {
        if (bonusAccuracy == 1000) return true;
        return false;
    }
    // ** CombatAbility interface implementation - Mostly using implmentation from GameItemFunc **// End

    public void AddAmenities(string type, int value, int use)
    {
        EnableTag("AMENITY_ITEM_TAG");
        SetType("AMENITY_ITEM_TAG");
        // Each tag change here revalidates shape and state separately.
        ModifyTag("amenities", state =>
        {
            // "amenities" holds the value, "amenities_use" the use count and "amenities_type" the
            // type string. The type is also enabled as a tag of its own.
            state.Enable().SetInt(value);
        });
        EnableTag(type);
        ModifyTag("amenities_type", state =>
        {
            state.Enable().SetString(type);
        });
        ModifyTag("amenities_use", state =>
        {
            state.Enable().SetInt(use);
        });
    }

    public void EnableProficiency(string proficiencyType)
    {
        EnableTag("proficiency");
        ModifyTag("proficiency", state =>
        {
            state.SetString(proficiencyType);
        });
    }
    public void EnableManufacturer(string manufacturer)
    {
        EnableTag("manufacturer");
        ModifyTag("manufacturer", state =>
        {
            state.SetString(manufacturer);
        });
    }
    public void DisplayManufacturer(RichTextBuilder builder, string manufacturer)
    {
        // atm, manufacturer is not visible if CanSeeTooltipMoreInfo() is false
        builder.Add(" ");

        // This code is a bit repetitive, but robust.
        if (manufacturer.Equals("pastel"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_pastel"), true, RenderHandler.ColorPalette.VeryLightGreen, false, false, true, false);
        }
        else if (manufacturer.Equals("carmicheal"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_carmicheal"), true, RenderHandler.ColorPalette.LightTurquoise, false, false, true, false);
        }
        else if (manufacturer.Equals("davre"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_davre"), true, RenderHandler.ColorPalette.Green, false, false, true, false);
        }
        else if (manufacturer.Equals("mnsl"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_mnsl"), true, RenderHandler.ColorPalette.Red, false, false, true, false);
        }
        else if (manufacturer.Equals("eminence"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_eminence"), true, RenderHandler.ColorPalette.LightYellow, false, false, true, false);
        }
        else if (manufacturer.Equals("eninence"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_eninence"), true, RenderHandler.ColorPalette.LightYellow, false, false, true, false);
        }
        else if (manufacturer.Equals("republic"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_republic"), true, RenderHandler.ColorPalette.LightBlue, false, false, true, false);
        }
        else if (manufacturer.Equals("republic_navy"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_republic_navy"), true, RenderHandler.ColorPalette.Blue, false, false, true, false);
        }
        else if (manufacturer.Equals("neural"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_neural"), true, RenderHandler.ColorPalette.VeryLightGray, false, false, true, false);
        }
        else if (manufacturer.Equals("watch"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_watch"), true, RenderHandler.ColorPalette.Black, false, false, true, false);
        }
        else if (manufacturer.Equals("front"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_front"), true, RenderHandler.ColorPalette.LightRed, false, false, true, false);
        }
        else if (manufacturer.Equals("sokolov"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_sokolov"), true, RenderHandler.ColorPalette.Red, false, false, true, false);
        }
        else if (manufacturer.Equals("vision"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_vision"), true, RenderHandler.ColorPalette.LightBlue, false, false, true, false);
        }
        else if (manufacturer.Equals("zhonghua"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_zhonghua"), true, RenderHandler.ColorPalette.LightRed, false, false, true, false);
        }
        else if (manufacturer.Equals("spacer"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_spacer"), true, RenderHandler.ColorPalette.LightGray, false, false, true, false);
        }
        else if (manufacturer.Equals("meridian"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_meridian"), true, RenderHandler.ColorPalette.LightRed, false, false, true, false);
        }
        else if (manufacturer.Equals("echelon"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_echelon"), true, RenderHandler.ColorPalette.LightBlue, false, false, true, false);
        }
        else if (manufacturer.Equals("blueshield"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_blueshield"), true, RenderHandler.ColorPalette.Blue, false, false, true, false);
        }
        else if (manufacturer.Equals("frontier"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_frontier"), true, RenderHandler.ColorPalette.Green, false, false, true, false);
        }
        else if (manufacturer.Equals("ashvins"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_ashvins"), true, RenderHandler.ColorPalette.Green, false, false, true, false);
        }
        else if (manufacturer.Equals("solana"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_solana"), true, RenderHandler.ColorPalette.Turquoise, false, false, true, false);
        }
        else if (manufacturer.Equals("alison"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("corpo_name_alison"), true, RenderHandler.ColorPalette.LightBlue, false, false, true, false);
        }
        else if (manufacturer.Equals("harvey_bee"))
        {
            builder.AddLine(LocHelper.GetLocalizedOrDefault("ClientName", "corpo_name_harvey_bee", "M. Harvey Bee"), true, RenderHandler.ColorPalette.LightBlue, false, false, true, false);
        }
        else if (manufacturer.Equals("georgio"))
        {
            builder.AddLine(LocHelper.GetLocalizedClientName("name_georgio"), true, RenderHandler.ColorPalette.Red, false, false, true, false);
        }
    }

    // PUBLIC FUNCTIONS FOR ITEMS

    public void SetType(string type)
    {
        // Only one type string is stored, so the last call wins, while each type's own tag stays
        // enabled.
        EnableTag(type);
        EnableTag(GameItem.ITEM_TYPE_STRING);
        ModifyTag(ITEM_TYPE_STRING, state =>
        {
            state.SetString(type);
        });
    }

    // Sums the active feature modifiers per value stage: innate and market modifiers are percentages,
    // final-stage modifiers multiply the deal factor.
    private void AccumulateFeatureStages(ref long innateMult, ref long marketMult, ref double finalFactor, bool skipEventFeatures = false)
    {
        foreach (ItemFeature feature in itemFeatures)
        {
            if (feature.isDisabled)
                continue;
            // Callers that add the active store events themselves pass true, so event influence is
            // not counted once from the event list and again from the Event features made for
            // those events.
            if (skipEventFeatures && feature.featureType == ItemFeature.FeatureType.Event)
                continue;

            // Any stage other than Market or Final counts as innate. Innate and market mods are
            // summed percentages. Final mods compound, each clamped at zero: two +10% Final
            // features give 1.1 × 1.1 = 1.21, and a single -150% one zeroes the price.
            switch (feature.GetValueStage())
            {
                case ItemFeature.ValueStage.Market:
                    marketMult += feature.GetCurrentValueMod();
                    break;
                case ItemFeature.ValueStage.Final:
                    finalFactor *= Math.Max(0d, 1d + feature.GetCurrentValueMod() / 100d);
                    break;
                default:
                    innateMult += feature.GetCurrentValueMod();
                    break;
            }
        }
    }

    /// <summary>
    /// Builds a price in stages. The base is scaled by the innate percentage, and the market-scaled
    /// extra is added. That sum is scaled by the market percentage, then the flat misc value is
    /// added, and the whole is multiplied by the final factor. Both percentage factors are clamped
    /// at zero, so a large negative modifier gives zero rather than a negative price.
    /// </summary>
    private static long ComposeStagedValue(long totalBaseValue, long innateMult, long marketMult, double finalFactor, int miscValue, int marketScaledValue = 0)
    {
        double innateValue = Math.Max(0d, totalBaseValue * (1d + innateMult / 100d));
        double marketFactor = Math.Max(0d, 1d + marketMult / 100d);
        // Example: base 200 with innate +10% gives 220. A market-scaled 30 makes 250, market -20%
        // gives 200, misc 50 gives 250, and a final factor of 1.1 gives 275. Math.Round sends a
        // midpoint to the even neighbour, so 2.5 becomes 2.
        return (long)Math.Round(((innateValue + marketScaledValue) * marketFactor + miscValue) * finalFactor);
    }

    /// <summary>
    /// This path counts Event-type features, reads no store event list, and adds no retail markup
    /// of its own. The misc value is taken with markup requested for the contents.
    /// </summary>
    public long GetNegociatedValue()
    {
        long complexValue = GetComplexeItemValue();
        long flatBaseValue = unitValue + complexValue;

        long innateMult = 0;
        long marketMult = 0;
        double dealFactor = 1;
        AccumulateFeatureStages(ref innateMult, ref marketMult, ref dealFactor);
        int itemMiscValue = GetItemMiscValue(true);

        long value = ComposeStagedValue(flatBaseValue, innateMult, marketMult, dealFactor, itemMiscValue, WaterHelper.GetContainerPrice(this));

        //debug pannel
        if (DebugPanel.Instance != null && DebugPanel.Instance.debugPricePanel.activeSelf == true)
        {
            DebugPanel.Instance.priceDebugTMP2.text = "NegociatedValue\nbase " + flatBaseValue + ", innate " + innateMult + "%, market " + marketMult + "%, misc " + itemMiscValue + ", deal x" + dealFactor.ToString("0.00") + " = " + value;
        }
        return CheckValueSafe(value);
    }

    /// <summary>
    /// value of the item that would be paid upon bribing session completion.
    /// Same as GetNegociatedValue but with basicBribeDonation disabled
    /// </summary>
    public long GetDonationCreditValue()
    {
        // Without a bribeDonation feature, the donation credit equals the negotiated value.
        ItemFeature bribeDonation = FindItemFeatureByID("bribeDonation");
        if (bribeDonation == null)
            return GetNegociatedValue();

        // The previous flag is restored rather than cleared, so a feature that was already
        // disabled stays disabled after the call.
        bool prevState = bribeDonation.isDisabled;
        bribeDonation.isDisabled = true;
        long donationValue = GetNegociatedValue();
        bribeDonation.isDisabled = prevState;

        return donationValue;
    }

    /// <summary>
    /// the value of the item with feature markup.
    /// </summary>
    public long GetCurrentValue(bool useRetailMarkup = false, bool withChild = true, bool includeEvents = true, bool forceMarkup = false, long extraMarketMod = 0)
    {
        // Compute and return the current value of the item based on item features.
        List<StoreEvent> storeEventList = StoreStation.Instance.storeEventManager.GetActiveEvents();

        //Price of an item is has follow : basic item price * client factor * event factor + complexe item value
        long complexValue = this.GetComplexeItemValue();
        long flatBaseValue = this.unitValue + complexValue;

        long innateMult = 0;
        long marketMult = 0;
        double dealFactor = 1;

        #region ACCUMULATE FEATURE FACTORS AND MODS
        // Event influence here is read straight from the active store events and matched by item
        // tag. Each matching negotiation entry adds its value as a market percentage.
        if (includeEvents == true)
        {
            foreach (StoreEvent e in storeEventList)
            {
                for (int i = 0; i < e.negociationDatas.Count; i++)
                {
                    if (this.IsTag(e.negociationDatas[i].itemType))
                    {
                        marketMult += e.negociationDatas[i].value;
                    }
                }
            }
        }
        // Event-type features are skipped because the active events were already added to
        // marketMult above.
        AccumulateFeatureStages(ref innateMult, ref marketMult, ref dealFactor, true);
        #endregion

        #region MARKUPS
        // Retail markup applies when the item qualifies and the caller asks for it, or whenever
        // forceMarkup is set. It is skipped when a retailMarkUp feature is already on the item,
        // since that feature's own modifier is already counted through AccumulateFeatureStages.
        if ((this.IsApplyMarkUp() && useRetailMarkup == true) || forceMarkup == true)
        {
            if (FindItemFeatureByID("retailMarkUp") == null)
            {
                //we ensure there is no duplicate
                marketMult += PlayerStore.Instance.retailMarkup;
            }
        }
        // Client market modifiers handed down from a parent container. GetCurrentChildValue passes
        // them so the contents share the container's client discount or markup.
        marketMult += extraMarketMod;
        #endregion

        // Child values enter through the misc term, so they are added after the market factor and
        // only the final factor applies on top of them.
        int itemMiscValue = GetItemMiscValue(useRetailMarkup, withChild, includeEvents, forceMarkup);
        long value = ComposeStagedValue(flatBaseValue, innateMult, marketMult, dealFactor, itemMiscValue, WaterHelper.GetContainerPrice(this));


        //debug panel current value
        if (DebugPanel.Instance != null && DebugPanel.Instance.debugPricePanel.activeSelf == true)
        {
            DebugPanel.Instance.priceDebugTMP.text = "CurrentValue\nbase " + flatBaseValue + ", innate " + innateMult + "%, market " + marketMult + "%, misc " + itemMiscValue + ", deal x" + dealFactor.ToString("0.00") + " = " + value;
            if(this.IsRootedInBackInv() == true)
            {
                DebugPanel.Instance.priceDebugTMP.text += "\nIn back inv";
            }
            else DebugPanel.Instance.priceDebugTMP.text += "\nNOT In back inv";
            DebugPanel.Instance.priceDebugTMP3.text = "RefreshedValue\n" + GetRefreshedValue();
        }
        return CheckValueSafe(value);
    }

    public static long CheckValueSafe(long finalValue)
    {
        // Prices never go below zero; a negative result becomes 0.
        if (finalValue <= 0) finalValue = 0;
        return finalValue;
    }

    public long GetComplexeItemValue()
    {
        long total = 0;
        total += PowerHelper.GetPowerSourceItemValue(this);
        return total;
    }

    /// <summary>
    /// try to refresh the value to see if it has incresed (like with collectibles artifact who have high collection update values)
    /// also get the combine value... not sure wether it is usefull.
    /// </summary>
    /// <returns></returns>
    public long GetRefreshedValue()
    {
        // Prices this item and every descendant separately, each with only its own lateUnitValue
        // as misc, so no child is counted inside another's price. Events always apply here and
        // retail markup never does.
        List<StoreEvent> storeEventList = StoreStation.Instance.storeEventManager.GetActiveEvents();
        List<GameItem> items = FindAllChildItems();
        items.Add(this);

        long fullRefreshedValue = 0;

        foreach (GameItem i in items)
        {
            //Price of an item is has follow : basic item price * client factor * event factor + complexe item value
            long complexValue = i.GetComplexeItemValue();
            long flatBaseValue = i.unitValue + complexValue;

            long innateMult = 0;
            long marketMult = 0;
            double dealFactor = 1;
            foreach (StoreEvent e in storeEventList)
            {
                for (int x = 0; x < e.negociationDatas.Count; x++)
                {
                    if (i.IsTag(e.negociationDatas[x].itemType))
                    {
                        marketMult += e.negociationDatas[x].value;
                    }
                }
            }
            i.AccumulateFeatureStages(ref innateMult, ref marketMult, ref dealFactor, true);
            int itemMiscValue = (int)i.lateUnitValue;

            // Each item is clamped at zero before summing, so a negative-priced item cannot lower
            // the total.
            fullRefreshedValue += (long)CheckValueSafe(ComposeStagedValue(flatBaseValue, innateMult, marketMult, dealFactor, itemMiscValue, WaterHelper.GetContainerPrice(i)));
        }
        return fullRefreshedValue;
    }

    public long GetBaseValue()
    {
        long complexValue = this.GetComplexeItemValue();
        // Unit value, power-source value, misc and container price, with no feature or event
        // multipliers on this item. The contents are still priced through GetCurrentValue with
        // events off and no inherited client mods, so their own features do apply.
        int itemMiscValue = GetItemMiscValue(false, true, false, false, false);
        return (long)CheckValueSafe(unitValue + complexValue + itemMiscValue + WaterHelper.GetContainerPrice(this));
    }

    // withChild, should be true by default but be sure of what it is triggering.
    public int GetItemMiscValue(bool useMarkup = false, bool withChild = true, bool includeEvents = true, bool forceMarkup = false, bool inheritClientMods = true)
    {
        // lateUnitValue is the flat misc part of the price and is truncated to int here.
        int value = (int)this.lateUnitValue;

        // IGNORE_CHILD_VALUE overrides withChild, so the contents never add to this item's value.
        if (this.IsTag("IGNORE_CHILD_VALUE") == true)
        {
            // We don't evalute the content, as it to be ignored: We return directly
            withChild = false;
        }
        if (withChild == true)
        {
            value += GetCurrentChildValue(useMarkup, includeEvents, forceMarkup, inheritClientMods);
        }

        return value;
    }

    public bool IsApplyMarkUp()
    {
        // Markup needs all three conditions: the item sits under the back inventory, it is
        // effectively owned, and the current client accepts markup.
        if (IsRootedInBackInv() == true && GeneralHelper.IsItemEffectivelyOwned(this) == true
            && PlayerStore.Instance.IsCurrentClientAcceptMarkup() == true)
            return true;

        return false;
    }

    public int GetCurrentChildValue(bool useMarkup = false, bool includeEvents = true, bool forceMarkup = false, bool inheritClientMods = true)
    {
        long childrenValue = 0;
        // Only this item's client-driven market percentage is passed to the contents; see
        // GetInheritableClientMarketMod.
        long childMarketMod = inheritClientMods ? GetInheritableClientMarketMod() : 0;
        foreach (GameItem i in FindAllChildItems())
        {
            // Items tagged ITEM_BEHIND_LOCK_TAG add nothing to the container's price.
            if (i.IsTag("ITEM_BEHIND_LOCK_TAG") == false)
            {
                // withChild is false because FindAllChildItems already yields every descendant.
                // Letting each child add its own children would count nested items more than once.
                childrenValue += i.GetCurrentValue(useMarkup, false, includeEvents, forceMarkup, childMarketMod);
            }
        }
        return (int)childrenValue;
    }

    /// <summary>
    /// Returns the client-driven market modifiers on this item that propagate to its children
    /// (e.g. influence discounts/markups). Event-driven and intrinsic market features, plus
    /// debug retail markup, are excluded - those are not client influence.
    /// </summary>
    public long GetInheritableClientMarketMod()
    {
        long total = 0;
        foreach (ItemFeature f in itemFeatures)
        {
            if (f.isDisabled) continue;
            if (f.GetValueStage() != ItemFeature.ValueStage.Market) continue;
            if (f.identifier.Equals("retailMarkUp")) continue;
            // Only enabled Market-stage features of the temporary and client-temporary types
            // count. retailMarkUp is left out by identifier.
            if (f.featureType == ItemFeature.FeatureType.Temporary
                || f.featureType == ItemFeature.FeatureType.TemporaryBuying
                || f.featureType == ItemFeature.FeatureType.TemporarySelling
                || f.featureType == ItemFeature.FeatureType.ClientTemporary)
                total += f.GetCurrentValueMod();
        }
        return total;
    }

    public void ApplyContrabandFeatureToChildren()
    {
        foreach (GameItem item in FindAllChildItems())
        {
            ContrabandHelper.ApplyContrabandFeature(item);
        }
    }

    public void RemoveContrabandFeature()
    {
        // Removes every contraband feature on this item only; RemoveContrabandFeatureFromChildren
        // covers the descendants.
        itemFeatures.RemoveAll(feature => feature.category.Equals("contrabandMarkUp"));
    }

    public void RemoveContrabandFeatureFromChildren()
    {
        foreach (GameItem item in FindAllChildItems())
        {
            item.RemoveContrabandFeature();
        }
    }

    /// <summary>
    /// True when a client is present, this item is under the back inventory and inside at least one
    /// container, the outermost container is owned, and the client intends BUY or SELLNBUY. A loose
    /// item gives false.
    /// </summary>
    public bool IsInsideContainerPlacedForSelling()
    {
        // inside a container placed on a counter
        if (PlayerStore.Instance.currentClientInstance == null)
            return false;
        if (IsRootedInBackInv() == false)
            return false;

        GameItem parent = this;
        GameItem next = parent.parentInventory?.GetParentItem();
        if (next == null)
            return false;
        // Climbs parent items until none is left, so parent ends as the outermost container.
        while (next != null)
        {
            //update parent
            parent = next;

            //get new one
            next = parent.parentInventory?.GetParentItem();
        }

        // Only the aggregate root counts. Ownership is the real criterion: only shopkeeper items cost money
        // on a buy, while player items are removed for free via the SELL intent.
        StoreClient.ClientIntent intent = PlayerStore.Instance.currentClientInstance.GetClientBlueprint().clientIntent;
        return GeneralHelper.IsItemOwned(parent)
            && (intent == StoreClient.ClientIntent.BUY || intent == StoreClient.ClientIntent.SELLNBUY);
    }

    public bool IsAlreadyContainFeatureWithId(string identifier)
    {
        foreach (ItemFeature f in this.itemFeatures)
        {
            if (f.identifier.Equals(identifier)) return true;
        }

        return false;
    }

    /// <summary>
    /// return the feature in the item feature list thank to its identifier. <para/>
    /// if it doesn't exist, return null
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public ItemFeature FindItemFeatureByID(string id)
    {
        foreach (ItemFeature i in itemFeatures)
        {
            if (id.Equals(i.identifier))
                return i;
        }
        return null;
    }

    public void RemoveItemFeatureByID(string id)
    {
        // Removes only the first feature with the id, iterating a copy so the removal is allowed.
        foreach (ItemFeature f in itemFeatures.ToList())
        {
            if (id.Equals(f.identifier))
            {
                itemFeatures.Remove(f);
                return;
            }
        }
    }

    /// <summary>
    /// return feature with this category, if it doesn't exist, it not a problem, just return null
    /// Only use when sure of what you are doing (it returns only the first).
    /// </summary>
    /// <param name="category"></param>
    /// <returns></returns>
    public ItemFeature FindItemFeatureByCategory(string category)
    {
        foreach (ItemFeature i in itemFeatures)
        {
            if (category.Equals(i.category))
                return i;
        }
        return null;
    }

    public int GetIndexByCategory(string category)
    {
        for (int i = 0; i < itemFeatures.Count; i++)
        {
            if (category.Equals(itemFeatures[i].category))
                return i;
        }
        // -1 when no feature has the category.
        return -1;
    }

    public ItemFeature GetWeightItemFeature()
    {
        return FindItemFeatureByCategory("weight");
    }

    /// <summary>
    /// Triggered when an item is added to the client's area (grid or weighted).
    /// Also triggered by the add-to-inventory event. <br />
    /// Reset the item's client feature.
    /// </summary>
    public void OnAddedToClientArea()
    {
        // Adds the same buy-side features as OnAddedToWeightedArea, but no event features and no
        // weighted-area callback. onItemAddedToClient fires whatever the ownership.
        if (PlayerStore.Instance.currentClientInstance != null)
        {
            StoreClient client = PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
            StoreClient.ClientIntent clientCurrentIntention = client.clientIntent;
            if (GeneralHelper.IsItemOwned(this) == false)
            {
                if (clientCurrentIntention == StoreClient.ClientIntent.SELL || clientCurrentIntention == StoreClient.ClientIntent.SELLNBUY)
                {
                    if (HealthData.HasAnyAddiction() && PlayerStore.Instance.healthData.GetTotalAddictionPenalty() != 0)
                    {
                        AddItemFeature(ItemFeatureList.AddictionBuyPenalty());
                    }

                    if (StartingPerk.IsAwfulNegotiator())
                    {
                        AddItemFeature(ItemFeatureList.AwfulNegotiatorBuyPenalty());
                    }

                    if (client.perfumeInfluence == 1)
                    {
                        AddItemFeature(ItemFeatureList.NeuroActivePerfumeBuying());
                    }
                    else if (client.perfumeInfluence == 2)
                    {
                        AddItemFeature(ItemFeatureList.PheromonePerfumeBuying());
                    }

                    if (client.buyPriceModifier != 0)
                    {
                        AddItemFeature(ItemFeatureList.Discount(client.buyPriceModifier));
                    }

                    StolenHelper.ApplyStolenDiscount(this);
                }
            }

            // onItemAddedToClient callback in ItemStates, currently only used by Benny and Jakob.
            // Since this item is not owned by a player, this means the client is selling the
            // item to the player.  Behaviors added to a client's StoreClient to listen for this event
            // may add additional item features that should only be applied when the item is leaving the 
            // client's area and going to the player's inventory.
            if (client.onItemAddedToClient != null)
            {
                client.onItemAddedToClient(this);
            }

            if (client.onItemAddedToCounters != null)
            {
                // callback in ItemStates, currently only used by Preston and Ralph.
                client.onItemAddedToCounters(this);
            }
        }
    }

    public void OnAddedToShowcaseArea()
    {
        if (PlayerStore.Instance.currentClientInstance != null)
        {
            StoreClient client = PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
            // callback in ItemStates, currently only used by Ana (show_wine).
            if (client.OnItemAddedToShowcase != null)
            {
                client.OnItemAddedToShowcase(this);
            }
        }
    }

    /// <summary>
    /// Triggered when an item is added to the weighted area, may also be triggered when
    /// in service inventory start_check() function is activate. <br />
    /// Wether it is client or player or both, please check the factory
    /// using <br />
    /// PlayerStore.Instance.IsCurrentClientAcceptMarkup() == true<br />
    /// This works with everything negative and positive.
    /// </summary>
    public void OnAddedToWeightedArea(bool ignoreOnItemAddedToWeighted = false)
    {
        // With a client present, an owned item offered to a buying client gets the seller-side
        // features, and a non-owned item offered by a selling client gets the buy-side ones. Event
        // features are added in every case. Calling this again does not stack client features,
        // since AddItemFeature drops duplicates.
        if (PlayerStore.Instance.currentClientInstance != null)
        {
            StoreClient client = PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
            StoreClient.ClientIntent clientCurrentIntention = client.clientIntent;
            if (GeneralHelper.IsItemOwned(this) == true)
            {
                if (clientCurrentIntention == StoreClient.ClientIntent.BUY || clientCurrentIntention == StoreClient.ClientIntent.SELLNBUY)
                {

                    if (PlayerStore.Instance.IsCurrentClientAcceptMarkup() == true)
                    {
                        this.AddItemFeature(ItemFeatureList.RetailMarkUp());
                    }

                    // Perfume influences, Juste reverse sign I guess for markup
                    if (client.perfumeInfluence == 1)
                    {
                        AddItemFeature(ItemFeatureList.NeuroActivePerfumeSelling());
                    }
                    else if (client.perfumeInfluence == 2)
                    {
                        AddItemFeature(ItemFeatureList.PheromonePerfumeSelling());
                    }

                    // Player health-based addiction influence.  This will increase prices for substances
                    // the player is addicted to.
                    if(HealthData.HasAnyAddiction() && PlayerStore.Instance.healthData.GetTotalAddictionPenalty() != 0)
                    {
                        AddItemFeature(ItemFeatureList.AddictionSellPenalty());
                    }

                    if (StartingPerk.IsAwfulNegotiator())
                    {
                        AddItemFeature(ItemFeatureList.AwfulNegotiatorSellPenalty());
                    }

                    if (client.clientFaction == "FACTION_UPPER_LEVEL" && StoreReputation.IsPerkUnlocked("UL_TIPS"))
                    {
                        AddItemFeature(ItemFeatureList.Pourboire());
                    }

                    ContrabandHelper.ApplyContrabandFeature(this);
                    ApplyContrabandFeatureToChildren();
                    PermitHelper.ApplyRestrictedFeature(this);
                }
            }
            if (GeneralHelper.IsItemOwned(this) == false)
            {
                if (clientCurrentIntention == StoreClient.ClientIntent.SELL || clientCurrentIntention == StoreClient.ClientIntent.SELLNBUY)
                {
                    if (HealthData.HasAnyAddiction() && PlayerStore.Instance.healthData.GetTotalAddictionPenalty() != 0)
                    {
                        AddItemFeature(ItemFeatureList.AddictionBuyPenalty());
                    }
                    if (StartingPerk.IsAwfulNegotiator())
                    {
                        AddItemFeature(ItemFeatureList.AwfulNegotiatorBuyPenalty());
                    }
                    if (client.perfumeInfluence == 1)
                    {
                        AddItemFeature(ItemFeatureList.NeuroActivePerfumeBuying());
                    }
                    else if (client.perfumeInfluence == 2)
                    {
                        AddItemFeature(ItemFeatureList.PheromonePerfumeBuying());
                    }

                    if (client.buyPriceModifier != 0)
                    {
                        AddItemFeature(ItemFeatureList.Discount(client.buyPriceModifier));
                    }

                    StolenHelper.ApplyStolenDiscount(this);
                }
            }
            // The flag suppresses only the weighted-area callback; the counters callback still
            // fires.
            if (!ignoreOnItemAddedToWeighted)
            {
                // callback in ItemStates, currently only used by Krystov, Miller, Preston, and Ralph.
                if (client.onItemAddedToWeighted != null)
                    client.onItemAddedToWeighted(this);
            }

            if (client.onItemAddedToCounters != null)
            {
                // callback in ItemStates, currently only used by Preston and Ralph.
                client.onItemAddedToCounters(this);
            }
        }
        AddFeatureRelatedToEvent();

        AddFeatureRelatedToBuyer();
    }

    public void OnRemovedFromWeightedArea()
    {
        // Only owned items are cleaned here, walking backwards so RemoveAt does not skip the next
        // entry. Temporary, TemporarySelling, retail markup, the listed buy discounts and
        // contraband go; TemporaryBuying and ClientTemporary stay.
        if (itemFeatures.Count != 0 && IsTag("IS_OWNED_TAG") == true)
        {
            // we clean item feature removing everything instantaneous effet
            for (int i = itemFeatures.Count - 1; i >= 0; i--)
            {
                if (itemFeatures[i].featureType == ItemFeature.FeatureType.Temporary)
                {
                    itemFeatures.RemoveAt(i);
                }
                else if (itemFeatures[i].featureType == ItemFeature.FeatureType.TemporarySelling)
                {
                    itemFeatures.RemoveAt(i);
                }
                else if (itemFeatures[i].identifier.Equals("retailMarkUp"))
                {
                    itemFeatures.RemoveAt(i);
                }
                else if (itemFeatures[i].identifier.Equals("discountedBuy")
                    || itemFeatures[i].identifier.Equals("discountedBuy20")
                    || itemFeatures[i].identifier.Equals("merchantDiscountBuy"))
                {
                    itemFeatures.RemoveAt(i);
                }
                else if (itemFeatures[i].category.Equals("contrabandMarkUp"))
                {
                    itemFeatures.RemoveAt(i);
                }
            }

            RemoveContrabandFeatureFromChildren();
        }

        if (PlayerStore.Instance.currentClientInstance != null)
        {
            StoreClient client = PlayerStore.Instance.currentClientInstance.GetClientBlueprint();

            if (client.onItemRemovedToWeighted != null)
                client.onItemRemovedToWeighted(this);

            if (client.onItemRemovedToCounters != null)
            {
                // callback in ItemStates, currently only used by Preston and Ralph.
                client.onItemRemovedToCounters(this);
            }
        }

        // Event features are removed from every item, owned or not, with or without a client
        // present.
        RemoveFeatureRelatedToEvent();

        RemoveFeatureRelatedToBuyer();
    }

    public void AddFeatureRelatedToBuyer()
    {

    }
    public void RemoveFeatureRelatedToBuyer()
    {

    }
    public void RemoveFeatureRelatedToEvent()
    {
        for (int i = itemFeatures.Count - 1; i >= 0; i--)
        {
            if (itemFeatures[i].featureType == ItemFeature.FeatureType.Event)
            {
                itemFeatures.RemoveAt(i);
            }
        }
    }
    public void RemoveFeatureTemporaryBuying()
    {
        for (int i = itemFeatures.Count - 1; i >= 0; i--)
        {
            if (itemFeatures[i].featureType == ItemFeature.FeatureType.TemporaryBuying)
            {
                itemFeatures.RemoveAt(i);
            }
        }
    }
    public void RemoveFeatureTemporarySelling()
    {
        for (int i = itemFeatures.Count - 1; i >= 0; i--)
        {
            if (itemFeatures[i].featureType == ItemFeature.FeatureType.TemporarySelling)
            {
                itemFeatures.RemoveAt(i);
            }
        }
    }

    public void RemoveFeatureByCategory(string category)
    {
        // Removes every feature in the category, walking backwards so RemoveAt does not skip
        // entries.
        for (int i = itemFeatures.Count - 1; i >= 0; i--)
        {
            if (itemFeatures[i].category.Equals(category))
            {
                itemFeatures.RemoveAt(i);
            }
        }
    }

    public void AddFeatureRelatedToEvent()
    {
        List<StoreEvent> storeEventList = StoreStation.Instance.storeEventManager.GetActiveEvents();
        foreach (StoreEvent e in storeEventList)
        {
            //feature is added if the event has an effect on this item, flat or percent. it won't exist otherwise
            if (e.IsItemAffectedByThisEvent(this) == true)
            {
                ItemFeature.CreateAndAddFeatureFromEvent(this, e);
            }
        }
    }

    public void SetGameItemType(string gameItemType)
    {
        // The tag and the itemTypes list are kept together, and the list holds each type once.
        this.EnableTag(gameItemType);
        if (this.itemTypes.Contains(gameItemType) == false)
            this.itemTypes.Add(gameItemType);
    }
    public bool IsGameItemType(string gameItemType)
    {
        return this.itemTypes.Contains(gameItemType);
    }
    public void RemoveGameItemType(string gameItemType)
    {
        // The tag is disabled even when the type was not in the list.
        this.DisableTag(gameItemType);
        if (this.itemTypes.Contains(gameItemType) == true)
            this.itemTypes.Remove(gameItemType);
    }
    public void RemoveAllGameItemType()
    {
        foreach(string s in itemTypes.ToList())
        {
            RemoveGameItemType(s);
        }
    }
    public void TransferGameItemTypeFrom(GameItem sourceItem, bool overwrite = true)
    {
        // overwrite clears this item's types first, disabling their tags.
        if(overwrite)
            RemoveAllGameItemType();
        foreach (string s in sourceItem.GetGameItemType())
        {
            this.SetGameItemType(s);
        }
    }

    public List<string> GetGameItemType()
    {
        return this.itemTypes;
    }

    public bool HaveType(string gameItemType)
    {
        return itemTypes.Contains(gameItemType);
    }

    /// <summary>
    /// Add an item feature to the gameitem item feature list.
    /// </summary>
    /// <param name="itemFeature"> the item feature to add. </param>
    public void AddItemFeature(ItemFeature itemFeature)
    {
        // Features are unique by identifier. A second one with the same identifier is ignored,
        // including its activate action.
        if (itemFeatures.Any(feature => feature.identifier.Equals(itemFeature.identifier)))
            return;

        // An exposed feature runs its real condition's activate action, a hidden one its fake
        // condition's.
        itemFeatures.Add(itemFeature);
        // Trigger effect if any
        if (itemFeature.IsExposed())
        {
            if (itemFeature.realCondition != null && itemFeature.realCondition.HasOnActivateAction())
            {
                itemFeature.realCondition.ExecuteOnActivateAction(this);
            }
        }
        else
        {
            if (itemFeature.fakeCondition != null && itemFeature.fakeCondition.HasOnActivateAction())
                itemFeature.fakeCondition.ExecuteOnActivateAction(this);
        }

        // parentItemUniqueId is set after the activate action, so the action runs before this call
        // links the feature to the item. GetUniqueID may allocate an id here.
        itemFeature.parentItemUniqueId = GetUniqueID();
    }

    public void RemoveItemFeature(ItemFeature itemFeature)
    {
        itemFeatures.Remove(itemFeature);
        // -1 marks the feature as linked to no item.
        itemFeature.parentItemUniqueId = -1;
    }

    //bad thing here where trigger for every item and it removes all the features. It's not a problem at the moment since the problem feature should be unique.
    public void RemoveTemporaryClientFeature()
    {
        itemFeatures.RemoveAll(feature => feature.featureType == ItemFeature.FeatureType.ClientTemporary);
    }

    public void CloseContentWindow(bool includeChildren = false)
    {
        if (contentWindow != null)
        {
            contentWindow.Hide();
        }

        if (!includeChildren)
        {
            return;
        }

        List<GameItem> children = GraphUtils.FindAllChildrenType<GameItem>(this);

        foreach (GameItem child in children)
        {
            if (child.contentWindow != null) child.contentWindow.Hide();
        }
    }

    public void RememberContentWindowPositionIfMine(PixelWindow window)
    {
        if (PlayerStore.Instance == null)
            return;

        // Only this item's own visible content window is remembered, keyed by the item's unique
        // id, which GetUniqueID assigns if needed.
        if (window != null && window == contentWindow && window.IsVisible())
        {
            if (PlayerStore.Instance.contentWindowPositions == null)
                PlayerStore.Instance.contentWindowPositions = new Dictionary<int, Vector2>();

            PlayerStore.Instance.contentWindowPositions[this.GetUniqueID()] = window.rectTransform.anchoredPosition;
            RememberContentTabs();
        }
    }

    private List<MachineryTabs> FindContentTabs()
    {
        List<MachineryTabs> tabs = new List<MachineryTabs>();
        if (contentWindow?.handler == null)
            return tabs;

        // Render* handlers live as components on the element's own GameObject under the window's handler
        // (UIRenderHandler), one per FlexUI element, so the tab controls are found by walking those
        // components rather than the working tree's nodeRender fields.
        foreach (TreeNodeRender render in contentWindow.handler.GetComponentsInChildren<TreeNodeRender>(true))
        {
            MachineryTabs tabControl = render.element as MachineryTabs;
            // Each control is kept once, so positions in the encoded string line up with distinct
            // controls.
            if (tabControl != null && !tabs.Contains(tabControl))
                tabs.Add(tabControl);
        }
        return tabs;
    }

    /// <summary>
    /// Encodes each tab control's selected index in discovery order; two controls on tabs 0 and 2
    /// give "0,2". A window with no tabs gives "".
    /// </summary>
    public string GetContentTabsSelection()
    {
        List<MachineryTabs> tabs = FindContentTabs();
        if (tabs.Count == 0)
            return "";
        return string.Join(",", System.Linq.Enumerable.Select(tabs, t => t.selected.ToString()));
    }

    public void ApplyContentTabsSelection(string selection)
    {
        if (string.IsNullOrEmpty(selection))
            return;
        string[] parts = selection.Split(',');
        List<MachineryTabs> tabs = FindContentTabs();
        // Entries pair with tabs by position, and extra entries or tabs are ignored. An entry that
        // is not a number or is out of range leaves that tab alone. If the window's tab layout
        // changes, a stored index may land on a different control.
        for (int i = 0; i < tabs.Count && i < parts.Length; i++)
        {
            if (int.TryParse(parts[i], out int idx) && idx >= 0 && idx < tabs[i].count)
                tabs[i].Select(idx, false);
        }
    }

    private void RememberContentTabs()
    {
        string selection = GetContentTabsSelection();
        // Nothing is written when there are no tabs, so an earlier stored selection stays.
        if (selection.Length == 0)
            return;
        // Stored as an item tag rather than a plain dictionary on PlayerStore: PlayerStore is a
        // [Serializable] registered for save/load; a new reference-type field there would be picked up by the
        // generic DataSerializer and persist as raw holder IDs that do not survive a world swap, leaving a
        // dangling GraphNodeResolver stored on the player. Item tags serialize as plain data and this tab
        // state is transient UI only.
        ModifyTag(CONTENT_TABS_STRING, s => s.Enable().SetString(selection));
    }

    /// <summary>
    /// Re-applies remembered tab positions once the item's content window is up. Tab selection is a
    /// FlexUI binding, so it has to be applied after the window's layout subtree exists.
    /// </summary>
    public void RestoreContentTabsIfMine(PixelWindow window)
    {
        // Restores only for this item's own content window, and only when a selection was stored.
        if (window == null || window != contentWindow || !IsTag(CONTENT_TABS_STRING))
            return;
        ApplyContentTabsSelection(GetTagReadonly(CONTENT_TABS_STRING).GetString());
    }

    public void RestoreContentWindowPosition()
    {
        if (contentWindow == null || PlayerStore.Instance?.contentWindowPositions == null)
            return;
        // Nothing moves unless a position was stored for this item's id.
        if (PlayerStore.Instance.contentWindowPositions.TryGetValue(this.GetUniqueID(), out Vector2 pos))
        {
            contentWindow.rectTransform.anchoredPosition = pos;
            contentWindow.FixBounds();
        }
    }

    /// <summary>
    /// Follows only the first parent at each level; an item has at most one.
    /// </summary>
    public static GraphNodeStorage GetRootNode(GraphNodeStorage node)
    {
        // Find the most root GameInventory for the given item
        if (node.parents != null && node.parents.Count != 0)
        {
            return GetRootNode(node.parents[0]);
        }

        return node;
    }

    public bool IsRootedInBackInv()
    {
        if (GetParentWithIdentifier("backInv") != null)
        {
            return true;
        }
        return false;
    }

    public bool IsRootedInSmugglerBay()
    {
        if (GetParentWithIdentifier("smuggler_bay") != null)
        {
            return true;
        }
        return false;
    }

    public GameInventory GetParentWithIdentifier(string targetIdentifier)
    {
        return FindParentWithIdentifier(parentInventory, targetIdentifier);
    }

    /// <summary>
    /// Searches upward depth-first through every parent and returns the first inventory whose
    /// identifier matches.
    /// </summary>
    public static GameInventory FindParentWithIdentifier(GraphNodeStorage node, string targetIdentifier)
    {
        if (node == null || node.parents == null || node.parents.Count == 0)
        {
            return null;
        }

        if (node is GameInventory gameInventory && gameInventory.identifier == targetIdentifier)
        {
            return gameInventory;
        }

        foreach (GraphNodeStorage parent in node.parents)
        {
            if (parent is GameInventory parentInventory && parentInventory.identifier == targetIdentifier)
            {
                return parentInventory;
            }

            GameInventory found = FindParentWithIdentifier(parent, targetIdentifier);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    public int GetUniqueID()
    {
        // 0 means no id yet. One is drawn from PlayerStore on first request and kept afterwards.
        if (uniqueId == 0)
        {
            uniqueId = PlayerStore.Instance.GetUniqueID();
        }

        return uniqueId;
    }

    /// <summary>
    /// Clear all the feature in the item.
    /// </summary>
    public void RemoveAllFeature()
    {
        foreach (ItemFeature i in itemFeatures.ToList())
        {
            itemFeatures.Remove(i);
        }
    }

    /// <summary>
    /// Check if any modifier with a specific condition is active on this item;
    /// </summary>
    /// <param name="conditionID"></param>
    /// <returns></returns>
    public bool IsConditionActive(string conditionID)
    {
        foreach (ItemFeature f in itemFeatures)
        {
            if (f.IsExposed())
            {
                if (f.realCondition != null && f.realCondition.identifier.Equals(conditionID))
                    return true;
            }
            else
            {
                if (f.fakeCondition != null && f.fakeCondition.identifier.Equals(conditionID))
                    return true;
            }
        }
        return false;
    }
    /// <summary>
    /// returns true if id correspond to identifier
    /// just a sweetener for not breaking my bones with if-else.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsID(string id)
    {
        return identifier.Equals(id);
    }

    /// <summary>
    /// Counts the filled cells of the base shape; an L of three cells in a 2×2 box gives 3.
    /// GetModifiedItemSize counts the modified shape the same way.
    /// </summary>
    public int GetItemSize()
    {
        int count = 0;
        for (int i = 0; i < shape.height; ++i)
        {
            for (int j = 0; j < shape.width; ++j)
            {
                if (shape.GetLocal(j, i) == 1)
                {
                    count++;
                }
            }
        }
        return count;
    }
    public int GetModifiedItemSize()
    {
        int count = 0;
        for (int i = 0; i < modifiedShape.height; ++i)
        {
            for (int j = 0; j < modifiedShape.width; ++j)
            {
                if (modifiedShape.GetLocal(j, i) == 1)
                {
                    count++;
                }
            }
        }
        return count;
    }
}
