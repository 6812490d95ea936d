/*
 * Builds and keeps up the on-screen form of one inventory item as two parallel UI trees under a
 * single handler node. The real tree (middle, rotator, background, inner and modifier sprites)
 * sits in the grid and takes pointer hits. The ghost tree (fakeMiddle, fakeRotator and so on)
 * copies its sprites and layout, and is tinted, shown and moved to the overlay root while units
 * are picked up. Validation resolves the sprite, sizes nodes from the modified shape and grid
 * size, writes the stack count, refreshes the pin, mark and playing-frame overlays, lays out
 * modifier sprites from child inventories and item hooks, then revalidates parent items. The Grid*
 * and centred rotate/flip methods change only the ghost and tempShape until the next layout pass
 * mirrors the real rotator back onto the ghost.
 */
using Febucci.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Data;
using System.Linq;
using System.Collections;
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Febucci.UI.Core;
using UnityEngine.U2D;
using QFSW.QC;
using UnityEngine.Localization.Tables;
using Steamworks;

/// <summary>
/// Acts as a pixel element whose size is fixed by its shape: canResize is false, the clamp methods
/// ignore their arguments, and Attach and Detach always return false, so no element can be nested
/// inside it through this interface.
/// </summary>
public class GameItemElement : GameItem, PixelElement, TooltipListener
{
    /// <summary>
    /// The count label is drawn red and normal weight. Its background twin is a bold dark-red copy
    /// offset by (0.5, -1) and created first under middle, so it sits behind the label as a shadow.
    /// </summary>
    private readonly TreeNodeRender stackCountText;
    private readonly TreeNodeRender stackCountTextBackground;
    /// <summary>
    /// Ghost count labels copy the real labels' styles in the constructor and are only switched on
    /// by UpdateFakeReal, which shows the number of units picked up.
    /// </summary>
    private readonly TreeNodeRender fakeStackCountText;
    private readonly TreeNodeRender fakeStackCountTextBackground;

    // Overlays (pins, marks and the playing frame); these flags gate image.enabled.
    private readonly List<TreeNodeRender> pinOverlayNodes = new List<TreeNodeRender>();
    private readonly List<TreeNodeRender> fakePinOverlayNodes = new List<TreeNodeRender>();
    /// <summary>
    /// Set by ToggleFakeBackground; it decides whether the ghost's pin, mark and playing-frame
    /// overlays are visible, so those overlays appear only while the ghost itself is shown.
    /// </summary>
    private bool fakePinOverlayVisible;
    /// <summary>
    /// Created on the first call that has a mark colour and kept for reuse afterwards; it stays
    /// null for items that never get a mark.
    /// </summary>
    private TreeNodeRender markOverlayNode;
    private TreeNodeRender fakeMarkOverlayNode;
    /// <summary>
    /// Set to the inverse of the last ToggleBackground argument, so the real mark and frame hide
    /// whenever the item's sprites are hidden, for example when every unit has been picked up.
    /// </summary>
    private bool markHiddenWithBackground;
    /// <summary>
    /// Null until a playing-frame colour first appears, then four edge bars (top, bottom, left,
    /// right) that are reused from then on.
    /// </summary>
    private TreeNodeRender[] playingFrameNodes;
    private TreeNodeRender[] fakePlayingFrameNodes;

    /// <summary>
    /// Pool of nodes for modifiers gathered from child inventories. It only grows; slots past the
    /// number written in a pass are deactivated rather than removed. Each index has a matching
    /// ghost node in fakeSpriteMods.
    /// </summary>
    private readonly List<TreeNodeRender> spriteMods = new List<TreeNodeRender>();
    private readonly List<TreeNodeRender> fakeSpriteMods = new List<TreeNodeRender>();

    /// <summary>
    /// A separate pool for the item's own modifiers from getItemSpriteModifierForItemFunc, indexed
    /// on its own, so child modifiers and innate modifiers never overwrite each other's slots.
    /// </summary>
    private readonly List<TreeNodeRender> innateSpriteMods = new List<TreeNodeRender>();
    private readonly List<TreeNodeRender> innateFakeSpriteMods = new List<TreeNodeRender>();
    /// <summary>
    /// Shared empty list returned for a null modifier list, so callers can iterate without a null
    /// check; nothing may add to it.
    /// </summary>
    private static readonly List<ItemSpriteModifier> noSpriteModifiers = new List<ItemSpriteModifier>();

    // Shared scratch buffer for the child-TreeNodeRender recolour loops;
    // each call fully rebuilds it via GetComponentsInChildren.
    private static readonly List<TreeNodeRender> innerNodeBuffer = new List<TreeNodeRender>();

    public bool canResize => false;
    /// <summary>
    /// Pixel size is cell count times grid size; a shape 3 cells wide at gridSize 16 gives 48.
    /// </summary>
    public int widthPixels => UISettings.current.gridSize * modifiedShape.width;
    public int heightPixels => UISettings.current.gridSize * modifiedShape.height;
    /// <summary>
    /// Root node created with this item as owner. Both the real middle and the ghost middle hang
    /// under it until the ghost is moved to the overlay.
    /// </summary>
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => middle.rectTransform;

    public TreeNodeRender inner { get; private set; }
    public TreeNodeRender fakeInner { get; private set; }
    public TreeNodeRender middle { get; private set; }
    public TreeNodeRender rotator { get; private set; }
    public TreeNodeRender background { get; private set; }
    public TreeNodeRender fakeMiddle { get; private set; }
    public TreeNodeRender fakeRotator { get; private set; }
    public TreeNodeRender fakeBackground { get; private set; }

    /// <summary>
    /// Working copy of the shape that the Grid* rotate and flip methods update alongside the ghost
    /// transform, so orientation and flip can be read back after an interactive turn.
    /// </summary>
    public GridShapeBuilder tempShape {  get; private set; }

    // Prevents re-entrant validation.
    private bool validateLock;
    /// <summary>
    /// Set once by Destroy so teardown runs a single time and IsDestroyed reports true.
    /// </summary>
    private bool destroyed;
    /// <summary>
    /// Builds the real tree first, then the ghost, which copies the real label styles and sprite.
    /// It then adds the inner nodes and only then calls SetSpriteAndShape and Validate, because
    /// validation needs every node to exist. The first sprite comes straight from the atlas, while
    /// later loads go through ResolveItemSprite, which can use a mod instead.
    /// </summary>
    public GameItemElement(string identifier, string spriteAtlasPath, string spritePath, PixelWindow window = null) : base(identifier, window)
    {
        // Create gameobject
        Sprite sprite = RenderHandler.LoadFromAtlas(spriteAtlasPath, spritePath);
        handler = TreeNodeRender.Instantiate(this, "Item " + spritePath);
        middle = TreeNodeRender.Instantiate().SetParent(handler);
        rotator = TreeNodeRender.Instantiate().SetParent(middle);
        background = TreeNodeRender.Instantiate().SetParent(rotator);

        stackCountTextBackground = TreeNodeRender.InstantiateText().SetParent(middle);
        stackCountText = TreeNodeRender.InstantiateText().SetParent(middle);

        //Create stack text
        stackCountText.rectTransform.sizeDelta = new Vector2(1000, 16);
        stackCountText.text.color = RenderHandler.current.textColorRed;
        stackCountText.text.fontStyle = TMPro.FontStyles.Normal;

        stackCountTextBackground.rectTransform.sizeDelta = new Vector2(1000, 16);
        // Half a unit right and one unit down from the label, so the bold dark-red copy shows as
        // an edge around the red text.
        stackCountTextBackground.rectTransform.anchoredPosition = new Vector2(0.5f, -1f);
        stackCountTextBackground.text.color = RenderHandler.current.textColorDarkRed;
        stackCountTextBackground.text.fontStyle = TMPro.FontStyles.Bold;

        // Create the main application objects
        background.image.sprite = sprite;
        background.image.SetNativeSize();
        // A near-zero threshold makes only pixels with some alpha count as hits, so clicks on
        // fully transparent parts of the sprite fall through to whatever lies below.
        background.image.alphaHitTestMinimumThreshold = 0.00001f;
        background.InitEventHandler();
        background.image.enabled = true;
        handler.InitEventHandler();
        // The root does not take raycasts; hits come from the background and from modifier sprites
        // that share its event handler.
        handler.image.raycastTarget = false;


        // Create FAKE gameobject
        fakeMiddle = TreeNodeRender.Instantiate().SetParent(handler);
        fakeRotator = TreeNodeRender.Instantiate().SetParent(fakeMiddle);
        fakeBackground = TreeNodeRender.Instantiate().SetParent(fakeRotator);

        fakeStackCountTextBackground = TreeNodeRender.InstantiateText().SetParent(fakeMiddle);
        fakeStackCountText = TreeNodeRender.InstantiateText().SetParent(fakeMiddle);

        //Create fake stack text
        fakeStackCountText.rectTransform.sizeDelta = stackCountText.rectTransform.sizeDelta;
        fakeStackCountText.text.color = stackCountText.text.color;
        fakeStackCountText.text.fontStyle = stackCountText.text.fontStyle;

        fakeStackCountTextBackground.rectTransform.sizeDelta = stackCountTextBackground.rectTransform.sizeDelta;
        fakeStackCountTextBackground.rectTransform.anchoredPosition = stackCountTextBackground.rectTransform.anchoredPosition;
        fakeStackCountTextBackground.text.color = stackCountTextBackground.text.color;
        fakeStackCountTextBackground.text.fontStyle = stackCountTextBackground.text.fontStyle;

        // Create the prett items
        fakeBackground.image.sprite = background.image.sprite;
        fakeBackground.image.SetNativeSize();
        fakeBackground.InitEventHandler();

        // Create the main application objects
        inner = TreeNodeRender.Instantiate().SetParent(rotator);

        // Create the prett items
        fakeInner = TreeNodeRender.Instantiate().SetParent(fakeRotator);

        // tempShape starts from the base shape before SetSpriteAndShape runs; after that only the
        // Grid* methods change it.
        tempShape = new GridShapeBuilder(shape);

        SetSpriteAndShape(spriteAtlasPath, spritePath);
        // Validate runs the full select pass, background toggle included, so a new item appears
        // complete.
        Validate();
    }

    /// <summary>
    /// The sizing hooks ignore their arguments because the element cannot be resized; the size
    /// always follows the shape and grid size.
    /// </summary>
    public int WidthPixelsClamp(int width) => widthPixels;
    public int HeightPixelsClamp(int height) => heightPixels;
    public void ResizePixels(int width, int height) { }
    /// <summary>
    /// Positions pass through unchanged, since placement is left to the grid and not to this
    /// element.
    /// </summary>
    public int XClamp(int x) => x;
    public int YClamp(int y) => y;

    // Cached applied-layout state so UpdateRectTransform() only rewrites anchorMin/Max/pivot/
    // localScale/localEulerAngles when the shape/orientation/flip/gridSize actually change.
    private int appliedMinX = int.MinValue;
    /// <summary>
    /// The start values cannot match a real shape or grid size, so the first UpdateRectTransform
    /// call always applies the layout.
    /// </summary>
    private int appliedMinY = int.MinValue;
    private int appliedOrientation = -1;
    private bool appliedFlipped;
    private int appliedGridSize = -1;

    /// <summary>
    /// Called from the select pass only while the item is in an inventory. The real layout is
    /// rewritten only when shape, orientation, flip or grid size changed. The ghost copy below runs
    /// every time, so any turn or move made to the ghost by the Grid* or position methods is reset
    /// to the real state.
    /// </summary>
    public void UpdateRectTransform()
    {
        int gridSize = UISettings.current.gridSize;
        if (appliedMinX != modifiedShape.minX || appliedMinY != modifiedShape.minY
            || appliedOrientation != modifiedShape.orientation || appliedFlipped != modifiedShape.flipped
            || appliedGridSize != gridSize)
        {
            appliedMinX = modifiedShape.minX;
            appliedMinY = modifiedShape.minY;
            appliedOrientation = modifiedShape.orientation;
            appliedFlipped = modifiedShape.flipped;
            appliedGridSize = gridSize;
            ApplyRectTransform(gridSize);
        }

        // Mirror the real transform onto the fake one.
        fakeRotator.rectTransform.localScale = rotator.rectTransform.localScale;
        fakeRotator.rectTransform.anchorMin = rotator.rectTransform.anchorMin;
        fakeRotator.rectTransform.anchorMax = rotator.rectTransform.anchorMax;
        fakeRotator.rectTransform.pivot = rotator.rectTransform.pivot;
        fakeRotator.rectTransform.localEulerAngles = rotator.rectTransform.localEulerAngles;

        // Copying middle's position puts the ghost back on the real item, undoing MovePosition and
        // SetCenteredPosition.
        fakeMiddle.rectTransform.anchoredPosition = middle.rectTransform.anchoredPosition;
    }

    /// <summary>
    /// Anchors the rotator at middle's top-left and chooses the pivot corner so that, after turning
    /// 90 × orientation degrees about that corner, the sprite lies right of and below the anchor.
    /// Orientation 1, unflipped: pivot (1,1) is the top-right corner; the rect runs w left and h
    /// down, and a 90° turn sends it h right and w down. A flip mirrors x through the negative
    /// scale and moves the pivot to the opposite x edge so the same corner stays fixed.
    /// </summary>
    private void ApplyRectTransform(int gridSize)
    {
        // A negative x scale mirrors the sprite and all its children horizontally about the pivot.
        rotator.rectTransform.localScale = new Vector3(modifiedShape.flipped ? -1 : 1, 1, 1);

        rotator.rectTransform.anchorMin = new(0, 1);
        rotator.rectTransform.anchorMax = new(0, 1);

        float flippedX = modifiedShape.flipped ? 1 : 0;
        switch (modifiedShape.orientation)
        {
            case 0:
                rotator.rectTransform.pivot = new(flippedX, 1);
                break;
            case 1:
                rotator.rectTransform.pivot = new(1 - flippedX, 1);
                break;
            case 2:
                rotator.rectTransform.pivot = new(1 - flippedX, 0);
                break;
            default:
                rotator.rectTransform.pivot = new(flippedX, 0);
                break;
        }

        // Each orientation step is a further quarter turn about Z, so orientation 3 gives 270°.
        rotator.rectTransform.localEulerAngles = (90 * modifiedShape.orientation) * Vector3.forward;

        // This part does the magic that nobody understands
        middle.rectTransform.anchoredPosition = new Vector2(modifiedShape.minX * gridSize, -modifiedShape.minY * gridSize);
    }

    public override void Validate()
    {
        // Always a full pass that also updates the background and ghost visibility.
        ValidateSelect();
    }

    // Sorted by ascending priority, keeping the original order for equal priorities.
    private static List<ItemSpriteModifier> SortedByPriority(List<ItemSpriteModifier> mods)
    {
        // A null hook result becomes the shared empty list.
        if (mods == null) return noSpriteModifiers;
        // Lists of zero or one entries are returned as the same instance, not a copy.
        if (mods.Count < 2) return mods;
        // Higher priorities come later in the result, so they take later pool slots than lower
        // ones.
        return mods.OrderBy(a => a.priority).ToList();
    }

    /// <summary>
    /// Resolves a sprite by name for this item - from a mod when useSpriteFromMod is set, otherwise
    /// from the item's own sprite atlas.
    /// </summary>
    public Sprite ResolveSpriteByName(string name)
    {
        // With mod sprites, spriteAtlasPath holds a mod ID and name is looked up in that mod's
        // sprite table. A missing mod or a missing name logs a warning and gives the placeholder
        // sprite, so this branch never returns null.
        if (useSpriteFromMod)
        {
            LoadedMod loadedMod = ModLoader.Mods.Find((LoadedMod m) => m.Manifest.ID == spriteAtlasPath);
            if (loadedMod != null && loadedMod.Sprites.TryGetValue(name, out Sprite sprite))
            {
                return sprite;
            }
            Debug.LogWarning("Mod sprite '" + name + "' from mod '" + spriteAtlasPath + "' not found. Loading dummy sprite.");
            return RenderHandler.unknownSprite;
        }
        // Without a mod, name is read from the item's own atlas through RenderHandler.
        return RenderHandler.LoadFromAtlas(spriteAtlasPath, name);
    }

    /// <summary>
    /// The item's main sprite is the one named by spritePath, resolved through the same
    /// mod-or-atlas rule.
    /// </summary>
    private Sprite ResolveItemSprite()
    {
        return ResolveSpriteByName(spritePath);
    }

    /// <summary>
    /// Reloads and resizes the real and ghost backgrounds the same way the select pass does when
    /// spriteChanged is set. It leaves the flag, layout, labels and overlays alone.
    /// </summary>
    public void ValidatePartialSprite()
    {
        // Update background image
        Sprite resolved = ResolveItemSprite();
        background.image.sprite = resolved;
        background.image.SetNativeSize();

        fakeBackground.image.sprite = background.image.sprite;
        fakeBackground.image.SetNativeSize();
    }

    /// <summary>
    /// Applies an animation frame sprite WITHOUT calling SetNativeSize().
    /// Animation frames must share the base sprite's native pixel size for quad size,
    /// RectTransform dimensions, and hit test alignment to stay consistent.
    /// </summary>
    public void ApplyAnimationFrame(Sprite frame)
    {
        // A null frame leaves the current sprite in place.
        if (frame == null) return;
        background.image.sprite = frame;
        fakeBackground.image.sprite = frame;
    }

    /// <summary>
    /// Writes the item's own modifiers into the spriteMods pool from slot 0, the same pool the
    /// select pass fills with child modifiers, so the next validation overwrites these slots.
    /// </summary>
    public void HandleModSprite()
    {
        Debug.Log("Handling mod sprite");
        int ind = 0;
        foreach (var mod in SortedByPriority(getItemSpriteModifierForItemFunc?.Invoke(this)))
        {
            UpdateModSprite(ind, mod.sprite, mod.position, mod.orientation, mod.isFlipped, mod);
            ind++;
        }
    }

    /// <summary>
    /// The lock stops re-entry: a pass that revalidates parent items can lead back to this item,
    /// and the nested call then returns at once. finally releases the lock even if the pass throws,
    /// so later validations still run.
    /// </summary>
    public void ValidateSelect(bool updateBackground = true)
    {
        if (validateLock) return;
        validateLock = true;
        try { ValidateSelectLocked(updateBackground); }
        finally { validateLock = false; }
    }

    /// <summary>
    /// Steps run in a set order: sprite, visibility, sizes and transforms, count labels, overlays,
    /// child modifiers, parent revalidation, innate modifiers and animation sync.
    /// </summary>
    private void ValidateSelectLocked(bool updateBackground)
    {
        // GetSprite
        if (spriteChanged)
        {
            // The sprite is resolved only when flagged, and the flag is cleared afterwards, so
            // repeat validations skip the lookup.
            Sprite resolved = ResolveItemSprite();
            background.image.sprite = resolved;
            background.image.SetNativeSize();

            fakeBackground.image.sprite = background.image.sprite;
            fakeBackground.image.SetNativeSize();

            spriteChanged = false;
        }

        // Show/Hide background
        if (updateBackground)
        {
            // The real sprites hide when unitCount is 0. The ghost is switched off here, which
            // also puts it back under the handler if it had been moved to the overlay.
            ToggleBackground(unitCount > 0);
            ToggleFakeBackground(false, UISettings.current.dragOpacity);
        }

        // Initialize variables
        int gridSize = UISettings.current.gridSize;
        // A 2 × 3 shape at gridSize 16 gives a 32 × 48 pixel box for middle and rotator and for
        // their ghost twins.
        Vector2 pixelSize = new Vector2(modifiedShape.width * gridSize, modifiedShape.height * gridSize);

        // Background position
        background.rectTransform.anchoredPosition = new Vector2(modifiedXOrigin * gridSize, modifiedYOrigin * gridSize);
        // The origin offsets in cells turn into pixels the same way; modifiedXOrigin -1 at
        // gridSize 16 places the background 16 pixels left.
        fakeBackground.rectTransform.anchoredPosition = new Vector2(modifiedXOrigin * gridSize, modifiedYOrigin * gridSize);

        // RectTransforms
        middle.rectTransform.sizeDelta = pixelSize;
        rotator.rectTransform.sizeDelta = pixelSize;

        // The handler always sits on its parent's anchor; any offset comes from middle.
        handler.rectTransform.anchoredPosition = Vector2.zero;

        fakeMiddle.rectTransform.sizeDelta = pixelSize;
        fakeRotator.rectTransform.sizeDelta = pixelSize;

        // Anchors, pivot, turn and the ghost copy are applied only while the item is in an
        // inventory. Outside one, only sizes and positions change.
        if (parentInventory != null)
        {
            UpdateRectTransform();
        }

        // Item stack count
        string customCountText = customText;
        // customText takes priority; otherwise a count appears only above one unit, so unitCount 1
        // gives an empty label and 5 gives "5".
        if (customCountText == null) customCountText = "";
        if (customCountText.Length < 1 && unitCount > 1) customCountText = unitCount.ToString();

        // Show/Hide item stack count
        stackCountText.text.text = customCountText;
        // An empty label or the debug menu keeps both count labels hidden.
        stackCountText.text.enabled = customCountText.Length > 0 && !isDebugMenu;

        stackCountTextBackground.text.text = stackCountText.text.text;
        stackCountTextBackground.text.enabled = customCountText.Length > 0 && !isDebugMenu;

        fakeStackCountText.text.text = stackCountText.text.text;
        // The ghost labels get the text but stay hidden until UpdateFakeReal turns them on.
        fakeStackCountText.text.enabled = false;

        fakeStackCountTextBackground.text.text = stackCountTextBackground.text.text;
        fakeStackCountTextBackground.text.enabled = false;

        // Overlays run after the background toggle, so they see the current
        // markHiddenWithBackground and fakePinOverlayVisible values.
        UpdatePinOverlay();
        UpdateMarkOverlay();
        UpdatePlayingFrameOverlay();

        // Add sprite mods
        int numMods = 0;
        // For every nested inventory and each item in it, two sources feed modifiers into one
        // running slot index: first the child item's own parent-facing hook, then the inventory's
        // hook. Slot order therefore follows inventory order, then item order, then source.
        List<GameInventory> children = GraphUtils.FindChildrenType<GameInventory>(this);
        foreach (GameInventory child in children)
        {
            foreach (GameItem childItem in child.childItems)
            {
                // Apply item mod to itself
                foreach (var mod in SortedByPriority(childItem.parentItemSpriteModifierForItemFunc?.Invoke(childItem, child, child.GetIncompleteItemInventorySlot(childItem), childItem.modifiedShape, childItem.modifiedState, this)))
                {
                    // Each modifier takes the next slot; two child items with one modifier from
                    // each source fill slots 0 to 3.
                    UpdateModSprite(numMods, mod.sprite, mod.position, mod.orientation, mod.isFlipped, mod);
                    numMods++;
                }

                // Apply parent inventory mod
                foreach (var mod in SortedByPriority(child.parentItemSpriteModifierForItemFunc?.Invoke(childItem, child, child.GetIncompleteItemInventorySlot(childItem), childItem.modifiedShape, childItem.modifiedState, this)))
                {
                    // Inventory-level modifiers get the same call arguments as the item-level
                    // ones, so both can react to the slot, shape and state of the child item.
                    UpdateModSprite(numMods, mod.sprite, mod.position, mod.orientation, mod.isFlipped, mod);
                    numMods++;
                }
            }
        }

        // Slots left from an earlier, larger pass are switched off, both real and ghost; with five
        // slots before and three now, slots 3 and 4 are hidden.
        for (int i = numMods; i < spriteMods.Count; i++)
        {
            spriteMods[i].gameObject.SetActive(false);
            fakeSpriteMods[i].gameObject.SetActive(false);
        }

        // Inform parent inventories that an item state has changed
        if (numMods > 0 || parentInventory?.parentItemSpriteModifierForItemFunc != null || parentItemSpriteModifierForItemFunc != null)
        {
            // Parent items are revalidated when this item carries child modifiers or has
            // parent-facing hooks itself or through its inventory, since those parents may build
            // their own modifier sprites from it. Each parent runs its own locked pass.
            GraphUtils.FindParentsType<GameItem>(parentInventory)?.ForEach(n => n.Validate());
        }

        // Inform mod code, maybe there's a mod that to wants to change the look of an item
        HandleInnateModSprite();

        // Sync or stop sprite animation
        SpriteAnimationHelper.SyncSpriteAnimation(this);
    }

    /// <summary>
    /// Filtered on each enumeration; null slots and slots switched off in the last pass are
    /// skipped.
    /// </summary>
    public IEnumerable<TreeNodeRender> GetActiveInnateSpriteMods() =>
        innateSpriteMods.Where(m => m != null && m.gameObject.activeSelf);

    /// <summary>
    /// Fills the innate pool from slot 0 in priority order, then switches off every slot past the
    /// last one written. A missing hook yields the empty list, so every innate slot is hidden.
    /// </summary>
    public void HandleInnateModSprite()
    {
        int ind = 0;
        foreach (var mod in SortedByPriority(getItemSpriteModifierForItemFunc?.Invoke(this)))
        {
            UpdateInnateModSprite(ind, mod.sprite, mod.position, mod.orientation, mod.isFlipped, mod);
            ind++;
        }

        for (int i = ind; i < innateSpriteMods.Count; i++)
        {
            innateSpriteMods[i].gameObject.SetActive(false);
            innateFakeSpriteMods[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A while loop grows the pool up to index i, so slots are always created in index order and
    /// start inactive. Real nodes share the background's event handler and hit threshold, so a
    /// click on a modifier acts like a click on the item. Colour is not set here;
    /// ToggleBackground's tint applies.
    /// </summary>
    private void UpdateModSprite(int i, Sprite modSprite, Vector2 modPosition, int modOrientation, bool modFlip, ItemSpriteModifier mod)
    {
        while (i >= spriteMods.Count)
        {
            TreeNodeRender newSpriteMod = TreeNodeRender.Instantiate().SetParent(rotator);
            newSpriteMod.eventHandler = background.eventHandler;
            newSpriteMod.image.raycastTarget = true;
            newSpriteMod.image.alphaHitTestMinimumThreshold = 0.00001f;

            TreeNodeRender newFakeSpriteMod = TreeNodeRender.Instantiate().SetParent(fakeRotator);

            spriteMods.Add(newSpriteMod);
            fakeSpriteMods.Add(newFakeSpriteMod);

            newSpriteMod.gameObject.SetActive(false);
            newFakeSpriteMod.gameObject.SetActive(false);
        }

        spriteMods[i].image.sprite = modSprite;
        spriteMods[i].image.SetNativeSize();

        var rt = spriteMods[i].rectTransform;
        rt.localScale = new Vector3(modFlip ? -1 : 1, 1, 1);

        rt.anchorMin = new(0, 1);
        rt.anchorMax = new(0, 1);

        float flippedX = modFlip ? 1 : 0;
        // Folds any integer into 0 to 3, so -1 becomes 3 and 5 becomes 1.
        modOrientation = (modOrientation % 4 + 4) % 4;
        // Uses the same pivot rule as ApplyRectTransform, so a modifier with orientation k lies in
        // the same box as an item turned k times.
        switch (modOrientation)
        {
            case 0:
                rt.pivot = new(flippedX, 1);
                break;
            case 1:
                rt.pivot = new(1 - flippedX, 1);
                break;
            case 2:
                rt.pivot = new(1 - flippedX, 0);
                break;
            default:
                rt.pivot = new(flippedX, 0);
                break;
        }

        rt.localEulerAngles = (90 * modOrientation) * Vector3.forward;

        // This part does the magic that nobody understands
        rt.anchoredPosition = modPosition + background.rectTransform.anchoredPosition;

        spriteMods[i].image.enabled = true;
        spriteMods[i].gameObject.SetActive(true);

        fakeSpriteMods[i].image.sprite = modSprite;
        fakeSpriteMods[i].image.SetNativeSize();
        // The ghost copy keeps the same geometry but stays invisible until ToggleFakeBackground
        // turns ghost images on.
        fakeSpriteMods[i].image.enabled = false;

        fakeSpriteMods[i].rectTransform.localScale = rt.localScale;

        fakeSpriteMods[i].rectTransform.anchorMin = rt.anchorMin;
        fakeSpriteMods[i].rectTransform.anchorMax = rt.anchorMax;

        fakeSpriteMods[i].rectTransform.pivot = rt.pivot;

        fakeSpriteMods[i].rectTransform.localEulerAngles = rt.localEulerAngles;

        // This part does the magic that nobody understands
        fakeSpriteMods[i].rectTransform.anchoredPosition = modPosition + background.rectTransform.anchoredPosition;

        fakeSpriteMods[i].gameObject.SetActive(true);
    }

    /// <summary>
    /// Same layout as UpdateModSprite, but on the innate pool, and it copies the modifier's colour
    /// to both the real and ghost images.
    /// </summary>
    private void UpdateInnateModSprite(int i, Sprite modSprite, Vector2 modPosition, int modOrientation, bool modFlip, ItemSpriteModifier mod)
    {
        while (i >= innateSpriteMods.Count)
        {
            TreeNodeRender newSpriteMod = TreeNodeRender.Instantiate().SetParent(rotator);
            newSpriteMod.eventHandler = background.eventHandler;
            newSpriteMod.image.raycastTarget = true;
            newSpriteMod.image.alphaHitTestMinimumThreshold = 0.00001f;

            TreeNodeRender newFakeSpriteMod = TreeNodeRender.Instantiate().SetParent(fakeRotator);

            innateSpriteMods.Add(newSpriteMod);
            innateFakeSpriteMods.Add(newFakeSpriteMod);

            newSpriteMod.gameObject.SetActive(false);
            newFakeSpriteMod.gameObject.SetActive(false);
        }

        // The modifier colour holds until a later ToggleBackground call with enabled true, which
        // sets every innate sprite to its grey tint.
        innateSpriteMods[i].image.color = mod.color;
        innateSpriteMods[i].image.sprite = modSprite;
        innateSpriteMods[i].image.SetNativeSize();

        var rt = innateSpriteMods[i].rectTransform;
        rt.localScale = new Vector3(modFlip ? -1 : 1, 1, 1);

        rt.anchorMin = new(0, 1);
        rt.anchorMax = new(0, 1);

        float flippedX = modFlip ? 1 : 0;
        modOrientation = (modOrientation % 4 + 4) % 4;
        switch (modOrientation)
        {
            case 0:
                rt.pivot = new(flippedX, 1);
                break;
            case 1:
                rt.pivot = new(1 - flippedX, 1);
                break;
            case 2:
                rt.pivot = new(1 - flippedX, 0);
                break;
            default:
                rt.pivot = new(flippedX, 0);
                break;
        }

        rt.localEulerAngles = (90 * modOrientation) * Vector3.forward;

        rt.anchoredPosition = modPosition + background.rectTransform.anchoredPosition;

        innateSpriteMods[i].image.enabled = true;
        innateSpriteMods[i].gameObject.SetActive(true);

        innateFakeSpriteMods[i].image.color = mod.color;
        innateFakeSpriteMods[i].image.sprite = modSprite;
        innateFakeSpriteMods[i].image.SetNativeSize();
        // The ghost starts hidden, like the child-modifier ghosts.
        innateFakeSpriteMods[i].image.enabled = false;

        innateFakeSpriteMods[i].rectTransform.localScale = rt.localScale;

        innateFakeSpriteMods[i].rectTransform.anchorMin = rt.anchorMin;
        innateFakeSpriteMods[i].rectTransform.anchorMax = rt.anchorMax;

        innateFakeSpriteMods[i].rectTransform.pivot = rt.pivot;

        innateFakeSpriteMods[i].rectTransform.localEulerAngles = rt.localEulerAngles;

        innateFakeSpriteMods[i].rectTransform.anchoredPosition = modPosition + background.rectTransform.anchoredPosition;

        innateFakeSpriteMods[i].gameObject.SetActive(true);
    }

    /// <summary>
    /// Splits the stack between the real item and the ghost while units are held. With 5 units and
    /// 2 picked up, the real label shows "3" and the ghost "2". Picking up all 5 hides the real
    /// sprites and label, and the ghost shows "5". customText is not used here.
    /// </summary>
    public void UpdateFakeReal(int numPickedUp)
    {
        int newUnitCount = unitCount - numPickedUp;

        // Show/Hide background
        ToggleBackground(newUnitCount > 0);

        // Update item stack count
        stackCountText.text.text = newUnitCount.ToString();
        stackCountText.text.enabled = newUnitCount > 1 && !isDebugMenu;

        stackCountTextBackground.text.text = stackCountText.text.text;
        stackCountTextBackground.text.enabled = newUnitCount > 1 && !isDebugMenu;

        // Show/Hide background
        ToggleFakeBackground(numPickedUp > 0, UISettings.current.dragOpacity);

        // Update item stack count
        fakeStackCountText.text.text = numPickedUp.ToString();
        // A single picked-up unit shows no count, matching the rule for the real label.
        fakeStackCountText.text.enabled = numPickedUp > 1;

        fakeStackCountTextBackground.text.text = fakeStackCountText.text.text;
        fakeStackCountTextBackground.text.enabled = numPickedUp > 1;
    }

    /// <summary>
    /// Hides every pooled pin node in the debug menu or for an unpinned item. Otherwise it places
    /// one node per occupied cell in row-major order, reusing pool slots by cell index. Real pins
    /// are always visible while pinned; ghost pins follow fakePinOverlayVisible.
    /// </summary>
    private void UpdatePinOverlay()
    {
        if (isDebugMenu || !ItemPinHelper.IsPinned(this))
        {
            for (int i = 0; i < pinOverlayNodes.Count; i++)
            {
                pinOverlayNodes[i].image.enabled = false;
            }
            for (int i = 0; i < fakePinOverlayNodes.Count; i++)
            {
                fakePinOverlayNodes[i].image.enabled = false;
            }
            return;
        }

        int gridSize = UISettings.current.gridSize;
        int cellIndex = 0;
        for (int y = modifiedShape.minY; y <= modifiedShape.maxY; y++)
        {
            for (int x = modifiedShape.minX; x <= modifiedShape.maxX; x++)
            {
                if (modifiedShape.Get(x, y) == 0) continue;
                // Positions are from middle's top-left, with rows going down as negative y; with
                // minX 2, a cell at x 3 in the first row sits at (16, 0) at gridSize 16.
                Vector2 cellPos = new Vector2((x - modifiedShape.minX) * gridSize, -(y - modifiedShape.minY) * gridSize);
                PlacePinOverlayNode(pinOverlayNodes, cellIndex, middle, cellPos, gridSize, true);
                PlacePinOverlayNode(fakePinOverlayNodes, cellIndex, fakeMiddle, cellPos, gridSize, fakePinOverlayVisible);
                cellIndex++;
            }
        }

        // Cells beyond the current count, left from a larger shape, are hidden but kept for reuse.
        for (int i = cellIndex; i < pinOverlayNodes.Count; i++)
        {
            pinOverlayNodes[i].image.enabled = false;
        }
        for (int i = cellIndex; i < fakePinOverlayNodes.Count; i++)
        {
            fakePinOverlayNodes[i].image.enabled = false;
        }
    }

    /// <summary>
    /// New nodes get a top-left anchor and pivot, so the position is the cell's top-left corner.
    /// They are white over the overlay sprite, or light orange with no sprite. raycastTarget is off
    /// so pins never block clicks. Moving the node to last sibling on every call keeps it above
    /// siblings added later.
    /// </summary>
    private static void PlacePinOverlayNode(List<TreeNodeRender> pool, int index, TreeNodeRender parent, Vector2 position, int gridSize, bool visible)
    {
        TreeNodeRender node;
        if (index < pool.Count)
        {
            node = pool[index];
        }
        else
        {
            node = TreeNodeRender.Instantiate().SetParent(parent);
            node.gameObject.name = "PinOverlay";
            node.rectTransform.anchorMin = new Vector2(0, 1);
            node.rectTransform.anchorMax = new Vector2(0, 1);
            node.rectTransform.pivot = new Vector2(0, 1);
            Sprite overlay = ItemPinHelper.GetOverlaySprite();
            node.image.sprite = overlay;
            node.image.color = overlay != null ? Color.white : (Color)RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightOrange);
            node.image.raycastTarget = false;
            pool.Add(node);
        }

        node.rectTransform.SetAsLastSibling();
        node.rectTransform.sizeDelta = new Vector2(gridSize, gridSize);
        node.rectTransform.anchoredPosition = position;
        node.image.enabled = visible;
    }

    private void UpdateMarkOverlay()
    {
        // Nothing shows in the debug menu or without a mark colour. The unit size is gridSize / 16
        // but never below 1; gridSize 32 gives a 10 × 10 square two units in from the corner at
        // (4, -4), and gridSize 8 still gives 1.
        Color? markColor = isDebugMenu ? null : AnimalMarkHelper.GetMarkColor(this);
        if (markColor == null)
        {
            if (markOverlayNode != null) markOverlayNode.image.enabled = false;
            if (fakeMarkOverlayNode != null) fakeMarkOverlayNode.image.enabled = false;
            return;
        }

        int px = Mathf.Max(1, UISettings.current.gridSize / 16);
        // Nodes come back from the placer and are stored, so the first call creates them and later
        // calls reuse them. The real mark follows the background; the ghost mark follows the
        // ghost.
        markOverlayNode = PlaceMarkOverlayNode(markOverlayNode, middle, markColor.Value, px, !markHiddenWithBackground);
        fakeMarkOverlayNode = PlaceMarkOverlayNode(fakeMarkOverlayNode, fakeMiddle, markColor.Value, px, fakePinOverlayVisible);
    }

    /// <summary>
    /// With no sprite the image draws as a plain rect in the given colour, so only colour and size
    /// set the mark's look.
    /// </summary>
    private static TreeNodeRender PlaceMarkOverlayNode(TreeNodeRender node, TreeNodeRender parent, Color color, int px, bool visible)
    {
        if (node == null)
        {
            node = TreeNodeRender.Instantiate().SetParent(parent);
            node.gameObject.name = "MarkOverlay";
            node.rectTransform.anchorMin = new Vector2(0, 1);
            node.rectTransform.anchorMax = new Vector2(0, 1);
            node.rectTransform.pivot = new Vector2(0, 1);
            node.image.sprite = null;
            node.image.raycastTarget = false;
        }

        node.rectTransform.SetAsLastSibling();
        node.rectTransform.sizeDelta = new Vector2(5 * px, 5 * px);
        node.rectTransform.anchoredPosition = new Vector2(2 * px, -2 * px);
        node.image.color = color;
        node.image.enabled = visible;
        return node;
    }

    /// <summary>Refreshes the playing-frame border after the item's state changes.</summary>
    public void RefreshPlayingFrame() => UpdatePlayingFrameOverlay();

    /// <summary>
    /// The frame is two units wide, so gridSize 16 gives 2-pixel bars and gridSize 48 gives 6-pixel
    /// bars; visibility follows the same rules as the mark.
    /// </summary>
    private void UpdatePlayingFrameOverlay()
    {
        Color? frameColor = isDebugMenu ? null : CassetteHelper.GetPlayingFrameColor(this);
        if (frameColor == null)
        {
            SetFrameNodesEnabled(playingFrameNodes, false);
            SetFrameNodesEnabled(fakePlayingFrameNodes, false);
            return;
        }

        int px = System.Math.Max(1, UISettings.current.gridSize / 16);
        float width = 2 * px;
        playingFrameNodes = PlaceFrameNodes(playingFrameNodes, middle, frameColor.Value, width, !markHiddenWithBackground);
        fakePlayingFrameNodes = PlaceFrameNodes(fakePlayingFrameNodes, fakeMiddle, frameColor.Value, width, fakePinOverlayVisible);
    }

    private static void SetFrameNodesEnabled(TreeNodeRender[] nodes, bool enabled)
    {
        // Null means the frame was never built, so there is nothing to hide.
        if (nodes == null) return;
        foreach (TreeNodeRender node in nodes) node.image.enabled = enabled;
    }

    // Lazily creates 4 edge bars (top, bottom, left, right) that stretch to the item's current bounds.
    private static TreeNodeRender[] PlaceFrameNodes(TreeNodeRender[] nodes, TreeNodeRender parent, Color color, float width, bool visible)
    {
        // The four bars are created once, parented to middle or fakeMiddle, and reused after that.
        if (nodes == null)
        {
            nodes = new TreeNodeRender[4];
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = TreeNodeRender.Instantiate().SetParent(parent);
                nodes[i].gameObject.name = "PlayingFrame";
                nodes[i].image.sprite = null;
                nodes[i].image.raycastTarget = false;
            }
        }

        // top, bottom
        PlaceFrameEdge(nodes[0], new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1), new Vector2(0, width));
        PlaceFrameEdge(nodes[1], new Vector2(0, 0), new Vector2(1, 0), new Vector2(0.5f, 0), new Vector2(0, width));
        // left, right
        PlaceFrameEdge(nodes[2], new Vector2(0, 0), new Vector2(0, 1), new Vector2(0, 0.5f), new Vector2(width, -2 * width));
        PlaceFrameEdge(nodes[3], new Vector2(1, 0), new Vector2(1, 1), new Vector2(1, 0.5f), new Vector2(width, -2 * width));

        foreach (TreeNodeRender node in nodes)
        {
            // Moved to last sibling every time so the frame stays above item sprites and nodes
            // added later.
            node.rectTransform.SetAsLastSibling();
            node.image.color = color;
            node.image.enabled = visible;
        }
        return nodes;
    }

    private static void PlaceFrameEdge(TreeNodeRender node, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector2 sizeDelta)
    {
        node.rectTransform.anchorMin = anchorMin;
        node.rectTransform.anchorMax = anchorMax;
        node.rectTransform.pivot = pivot;
        node.rectTransform.sizeDelta = sizeDelta;
        // A zero position puts the pivot on the anchor line, flush with the matching edge of the
        // parent.
        node.rectTransform.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Tint and visibility cover the background, both modifier pools and every node under inner,
    /// inner included. Colours change only when enabling, so hiding keeps the last tint. Lightness
    /// fills RGB and opacity fills alpha, so (0.5, 1) gives opaque mid-grey. The mark and frame
    /// overlays are refreshed afterwards so they follow.
    /// </summary>
    public void ToggleBackground(bool enabled, float opacity = 1f, float lightness = 1f)
    {
        inner.gameObject.GetComponentsInChildren<TreeNodeRender>(innerNodeBuffer);
        if (enabled)
        {
            Vector4 color = new Vector4(lightness, lightness, lightness, opacity);

            background.image.color = color;
            foreach (TreeNodeRender curr in spriteMods) curr.image.color = color;
            foreach (TreeNodeRender curr in innateSpriteMods) curr.image.color = color;
            foreach (TreeNodeRender curr in innerNodeBuffer) curr.image.color = color;
        }

        background.image.enabled = enabled;
        foreach (TreeNodeRender curr in spriteMods) curr.image.enabled = enabled;
        foreach (TreeNodeRender curr in innateSpriteMods) curr.image.enabled = enabled;
        foreach (TreeNodeRender curr in innerNodeBuffer) curr.image.enabled = enabled;

        // The mark and playing-frame overlays are hidden together with the background.
        markHiddenWithBackground = !enabled;
        UpdateMarkOverlay();
        UpdatePlayingFrameOverlay();
    }

    public void ToggleFakeBackground(bool enabled, Vector4 color)
    {
        // Move the fake item to the overlay if it's enabled. This avoids it being covered by items that render later.
        if (enabled)
        {
            // Moving with world position kept leaves the ghost where it was on screen when it
            // changes parent.
            fakeMiddle.SetParent(RenderHandler.current.overlayRoot, true);
        }
        else
        {
            fakeMiddle.SetParent(handler, true);
        }

        // The flag is set before the overlays refresh, because the pin, mark and frame placers
        // read it for ghost visibility.
        fakePinOverlayVisible = enabled;
        UpdatePinOverlay();
        // Mark/playing-frame overlays ride along the ghost: shown while it's an active drag/shelf overlay.
        UpdateMarkOverlay();
        UpdatePlayingFrameOverlay();

        // The shared buffer is refilled right before use, since the overlay updates above may have
        // run code that uses it too.
        fakeInner.gameObject.GetComponentsInChildren<TreeNodeRender>(innerNodeBuffer);
        if (enabled)
        {
            fakeBackground.image.color = color;
            foreach (TreeNodeRender curr in fakeSpriteMods) curr.image.color = color;
            foreach (TreeNodeRender curr in innerNodeBuffer) curr.image.color = color;
        }

        fakeBackground.image.enabled = enabled;
        foreach (TreeNodeRender curr in fakeSpriteMods) curr.image.enabled = enabled;
        // Ghost innate modifiers are only shown or hidden here; their colour stays the modifier's
        // own.
        foreach (TreeNodeRender curr in innateFakeSpriteMods) curr.image.enabled = enabled;
        foreach (TreeNodeRender curr in innerNodeBuffer) curr.image.enabled = enabled;
    }

    /// <summary>
    /// Builds the same grey-and-alpha tint as ToggleBackground; for example, lightness 1 with
    /// opacity 0.5 gives half-transparent white.
    /// </summary>
    public void ToggleFakeBackground(bool enabled, float opacity = 1f, float lightness = 1f)
    {
        Vector4 color = new Vector4(lightness, lightness, lightness, opacity);
        ToggleFakeBackground(enabled, color);
    }

    public bool Attach(PixelElement element)
    {
        // Always refuses.
        return false;
    }

    public bool Detach(PixelElement element)
    {
        return false;
    }

    /// <summary>
    /// Acts on the ghost only: the pivot moves to the opposite x edge and the x scale flips sign,
    /// so the mirror happens in place. tempShape records the flip; the real item changes only when
    /// the shape is applied and validated.
    /// </summary>
    public void GridFlipX()
    {
        fakeRotator.rectTransform.pivot = new Vector2(1 - fakeRotator.rectTransform.pivot.x, fakeRotator.rectTransform.pivot.y);
        fakeRotator.rectTransform.localScale = new Vector3(-fakeRotator.rectTransform.localScale.x, 1, 1);
        tempShape.flipped = !tempShape.flipped;
    }

    /// <summary>
    /// A vertical flip is done as a horizontal mirror plus a half turn, so tempShape toggles its
    /// flip and moves two orientation steps.
    /// </summary>
    public void GridFlipY()
    {
        fakeRotator.rectTransform.pivot = new Vector2(fakeRotator.rectTransform.pivot.x, 1 - fakeRotator.rectTransform.pivot.y);
        fakeRotator.rectTransform.localScale = new Vector3(-fakeRotator.rectTransform.localScale.x, 1, 1);

        fakeRotator.rectTransform.localEulerAngles += 180 * Vector3.forward;

        tempShape.flipped = !tempShape.flipped;
        tempShape.SetOrientation((tempShape.orientation + 2) % 4);
    }

    /// <summary>
    /// The pivot turns with the rect so it stays on the corner ApplyRectTransform would choose.
    /// Unflipped, (x, y) becomes (y, 1 - x): pivot (0, 1) at orientation 0 becomes (1, 1), the
    /// orientation 1 pivot. Flipped, (1, 1) becomes (0, 1), matching the flipped orientation 1
    /// pivot.
    /// </summary>
    public void GridRotCCW()
    {
        if (tempShape.flipped)
        {
            fakeRotator.rectTransform.pivot = new Vector2(1 - fakeRotator.rectTransform.pivot.y, fakeRotator.rectTransform.pivot.x);
        }
        else
        {
            fakeRotator.rectTransform.pivot = new Vector2(fakeRotator.rectTransform.pivot.y, 1 - fakeRotator.rectTransform.pivot.x);
        }

        fakeRotator.rectTransform.localEulerAngles += 90 * Vector3.forward;
        tempShape.SetOrientation((tempShape.orientation + 1) % 4);
    }

    /// <summary>
    /// The reverse mapping: unflipped pivot (0, 1) becomes (0, 0), the orientation 3 pivot; adding
    /// 3 modulo 4 is one step back.
    /// </summary>
    public void GridRotCW()
    {
        if (tempShape.flipped)
        {
            fakeRotator.rectTransform.pivot = new Vector2(fakeRotator.rectTransform.pivot.y, 1 - fakeRotator.rectTransform.pivot.x);
        }
        else
        {
            fakeRotator.rectTransform.pivot = new Vector2(1 - fakeRotator.rectTransform.pivot.y, fakeRotator.rectTransform.pivot.x);
        }

        fakeRotator.rectTransform.localEulerAngles -= 90 * Vector3.forward;
        tempShape.SetOrientation((tempShape.orientation + 3) % 4);
    }

    /// <summary>
    /// Both pivot coordinates are mirrored, so (0, 1) becomes (1, 0), the orientation 2 pivot.
    /// </summary>
    public void GridRot180()
    {
        fakeRotator.rectTransform.pivot = new Vector2(1 - fakeRotator.rectTransform.pivot.x, 1 - fakeRotator.rectTransform.pivot.y);
        fakeRotator.rectTransform.localEulerAngles += 180 * Vector3.forward;
        tempShape.SetOrientation((tempShape.orientation + 2) % 4);
    }

    /// <summary>
    /// Each centred variant reads the ghost's centre before the grid change and restores it
    /// afterwards, so the ghost turns or flips about its own middle instead of its corner.
    /// </summary>
    public void FlipX()
    {
        System.ValueTuple<float, float> center = GetCenteredPosition();
        float cx = center.Item1;
        float cy = center.Item2;

        GridFlipX();
        SetCenteredPosition(cx, cy);
    }

    public void FlipY()
    {
        System.ValueTuple<float, float> center = GetCenteredPosition();
        float cx = center.Item1;
        float cy = center.Item2;

        GridFlipY();
        SetCenteredPosition(cx, cy);
    }

    public void RotCCW()
    {
        System.ValueTuple<float, float> center = GetCenteredPosition();
        float cx = center.Item1;
        float cy = center.Item2;

        GridRotCCW();
        SetCenteredPosition(cx, cy);
    }

    public void RotCW()
    {
        System.ValueTuple<float, float> center = GetCenteredPosition();
        float cx = center.Item1;
        float cy = center.Item2;

        GridRotCW();
        SetCenteredPosition(cx, cy);
    }

    public void Rot180()
    {
        System.ValueTuple<float, float> center = GetCenteredPosition();
        float cx = center.Item1;
        float cy = center.Item2;

        GridRot180();
        SetCenteredPosition(cx, cy);
    }

    /// <summary>
    /// anchoredPosition is middle's top-left corner with y up, so the centre is half the width
    /// right and half the height down. Width and height swap for odd orientations; a 32 × 16 box at
    /// (0, 0) in orientation 0 gives (16, -8).
    /// </summary>
    public System.ValueTuple<float, float> GetCenteredPosition()
    {
        float width, height;

        if (tempShape.orientation % 2 != 0)
        {
            width = fakeMiddle.rectTransform.sizeDelta.y;
            height = fakeMiddle.rectTransform.sizeDelta.x;
        }
        else
        {
            width = fakeMiddle.rectTransform.sizeDelta.x;
            height = fakeMiddle.rectTransform.sizeDelta.y;
        }

        return (
            fakeMiddle.rectTransform.anchoredPosition.x + width / 2.0f,
            fakeMiddle.rectTransform.anchoredPosition.y - height / 2.0f
        );
    }


    /// <summary>
    /// Inverse of GetCenteredPosition using the orientation current at call time. Continuing the 32
    /// × 16 example, after a quarter turn the box counts as 16 × 32 and centre (16, -8) puts the
    /// corner at (8, 8).
    /// </summary>
    public void SetCenteredPosition(float x, float y)
    {
        float width, height;

        if (tempShape.orientation % 2 != 0)
        {
            width = fakeMiddle.rectTransform.sizeDelta.y;
            height = fakeMiddle.rectTransform.sizeDelta.x;
        }
        else
        {
            width = fakeMiddle.rectTransform.sizeDelta.x;
            height = fakeMiddle.rectTransform.sizeDelta.y;
        }

        fakeMiddle.rectTransform.anchoredPosition = new Vector2(
            x - width / 2.0f,
            y + height / 2.0f
        );
    }

    public void MovePosition(float x, float y)
    {
        // The offset is in world space and moves only the ghost; the next UpdateRectTransform puts
        // it back on the real item.
        fakeMiddle.rectTransform.position += new Vector3(x, y, 0);
    }

    public Vector2 GetFakeRotatorCenteredPosition()
    {
        // TransformPoint converts the rect's local centre to world space, so the result reflects
        // the ghost's current turn, flip and position.
        return fakeRotator.rectTransform.TransformPoint(fakeRotator.rectTransform.rect.center);
    }

    public Vector2 GetRotatorCenteredPosition()
    {
        return rotator.rectTransform.TransformPoint(rotator.rectTransform.rect.center);
    }

    /// <summary>
    /// Removes the item from its inventory and tears down its content window, dropping any saved
    /// window position for items with a unique ID. The ghost is destroyed on its own because
    /// ToggleFakeBackground may have moved it under the overlay root, where destroying the handler
    /// would not reach it.
    /// </summary>
    public override void Destroy()
    {
        // Idempotent: may be called more than once.
        if (destroyed) return;
        destroyed = true;

        // Teardown shared by every removal path.
        if (parentInventory != null) parentInventory.Expel(this);
        if (contentWindow != null) contentWindow.Hide();
        if (uniqueId != 0) PlayerStore.Instance?.contentWindowPositions?.Remove(uniqueId);
        DestroyContentWindow();

        if (fakeMiddle != null) UnityEngine.Object.Destroy(fakeMiddle.gameObject);
        UnityEngine.Object.Destroy(handler.gameObject);
    }

    public bool IsDestroyed()
    {
        // Also reports destroyed when handler is null.
        return destroyed || handler == null;
    }

    public bool HasTooltip()
    {
        // Tooltips are on unless the item carries the disabling tag.
        return !IsTag("IS_TOOLTIP_DISABLED_TAG");
    }

    /// <summary>
    /// Lines are added in a fixed order: title and status, dev details, prices, mod early hooks,
    /// the long run of feature helpers, mod late hooks, then description and flavour text. Width
    /// starts from the genetics helper with 40 passed in; a manual tag doubles it and a feed
    /// dispenser tag multiplies it by 1.5, truncated, so a base of 40 with both tags gives 120.
    /// </summary>
    private RichTextBuilder GetTooltipBasic()
    {
        int width = PlantGeneticsHelper.GetTooltipWidth(this, 40);
        if (IsTag("MACHINE_MANUAL_TAG"))
        {
            width = width * 2;
        }
        if (IsTag("FEED_DISPENSER_TAG"))
        {
            width = (int) (width * 1.5f);
        }
        RichTextBuilder tooltip = new RichTextBuilder(width);

        GeneralHelper.CreateGeneralItemTooltip(tooltip, this);

        // With a custom name the title shows it first and the item's display name in brackets.
        if (GeneralHelper.HasCustomName(this))
        {
            tooltip.AddLine(GeneralHelper.GetCustomName(this) + " (" + GetDisplayName(false) + ")", true, RenderHandler.ColorPalette.White, true);
        }
        else
        {
            tooltip.AddLine(GetDisplayName(false), true, RenderHandler.ColorPalette.White, true);
        }

        if (IsTag("manufacturer"))
        {
            DisplayManufacturer(tooltip, GetTagReadonly("manufacturer").GetString());
        }

        if (forceDisableActivate || forceDisableUse)
        {
            tooltip.AddLine(LocHelper.GetLocalizedMechanic("mech_tooltip_disabled"), true, RenderHandler.ColorPalette.Red, true, false, true);
        }

        StolenHelper.CreateStolenItemTooltip(tooltip, this);

        ItemPinHelper.CreatePinnedTooltip(tooltip, this);

        CommonTooltipHelper.CreateItemTypeTooltip(tooltip, this);

        ToggleAppearanceHelper.CreateToggleAppearanceTooltip(tooltip, this);

        ContrabandHelper.CreateContrabandItemTooltip(tooltip, this);

        // The locked-machine line appears only when the parent inventory blocks both insertion and
        // removal.
        if (parentInventory != null && parentInventory.IsInsertLocked() && parentInventory.IsRemoveLocked())
        {
            tooltip.AddLine(LocHelper.GetLocalizedMechanic("mech_tooltip_locked_machine"), true, RenderHandler.ColorPalette.Red);
        }

        tooltip.AddEmptyLine(14);

        // Developer builds add flags, the unique ID and the sprite source so items can be
        // identified.
        if (PlayerStore.Instance.devMode)
        {
            if (IsTag("ITEM_HIDDEN_TAG"))
            {
                tooltip.Add(LocHelper.GetLocalizedMechanic("mech_tooltip_hidden_dev"), RenderHandler.ColorPalette.Black);
            }

            if (IsTag("IMPORTANT_TAG"))
            {
                tooltip.Add(LocHelper.GetLocalizedMechanic("mech_tooltip_important_dev"), RenderHandler.ColorPalette.Red);
            }

            if (PlayerStore.Instance.IsEligibleForRepo(this))
            {
                tooltip.Add(LocHelper.GetLocalizedMechanic("mech_tooltip_repo_dev"), RenderHandler.ColorPalette.Yellow);
            }

            // unique ID
            tooltip.AddLine($"{uniqueId} Unique Id");

            // sprite
            tooltip.AddLine($"{spriteAtlasPath} {spritePath}");

            tooltip.AddLine("");
        }

        if (GeneralHelper.IsItemLocked(this))
        {
            tooltip.AddLine(LocHelper.GetLocalizedMechanic("mech_tooltip_locked"), true, RenderHandler.ColorPalette.Red);
        }

        // Both values use the current barter character; the last argument chooses per-unit or
        // total. When they differ, both are shown; when equal, the estimated and base values are
        // shown instead.
        long value = GetValue(new List<GameCharacterItem>(), OverlayHandler.current.currentBarterCharacter, false);
        long unitValue = GetValue(new List<GameCharacterItem>(), OverlayHandler.current.currentBarterCharacter, true);

        int boughtPrice = GetTagReadonly("BOUGHT_PRICE_TAG").GetInt();	//Price the item was bought at, if it was bought
        // The whole price block, bought price included, is skipped when the current value is 0.
        if (GetCurrentValue(false, true, true) != 0)
        {
            if (value != unitValue)
            {
                tooltip.AddLine(LocHelper.GetLocalizedMechanic("mech_tooltip_unit_barter", unitValue), true, RenderHandler.ColorPalette.LightTurquoise);
                tooltip.AddLine(LocHelper.GetLocalizedMechanic("mech_tooltip_total_barter", value), true, RenderHandler.ColorPalette.LightTurquoise);
            }
            else if (GetCurrentValue(false, true, true) != 0)
            {
                tooltip.AddLine(LocHelper.GetLocalizedMechanic("mech_tooltip_est_value", GetCurrentValue(false, true, true), GetBaseValue()), true, RenderHandler.ColorPalette.LightTurquoise);
            }

            if (boughtPrice != 0) tooltip.AddLine(LocHelper.GetLocalizedMechanic("mech_tooltip_bought_at", boughtPrice), true, RenderHandler.ColorPalette.LightTurquoise);

            BarterHelper.CreateDiscountedBarteringItemTooltip(tooltip, this);

            BarterHelper.CreateTaggedItemAsPaymentTooltip(tooltip, this);
        }

        // Mod text added here lands after the built-in status and price lines and before the
        // feature helpers.
        ModInternal.CreateTooltipEarly(tooltip, this);

        if (PlayerStore.Instance.devMode)
        {
            ModInternal.CreateDevTooltipEarly(tooltip, this);
        }

        AppraisalHelper.CreateAppraisalTooltip(tooltip, this);

        AppraisalRankHelper.CreateCertificateTooltip(tooltip, this);

        PowerHelper.CreatePowerSourceItemTooltip(tooltip, this);

        EquipmentHelper.CreateEquipmentTooltip(tooltip, this);

        InspectableHelper.CreateInspectableTooltip(tooltip, this);

        InsCigaretteHelper.CreateDebugTooltip(tooltip, this);

        InsStampHelper.CreateDebugTooltip(tooltip, this);

        InsInjectorHelper.CreateDebugTooltip(tooltip, this);

        RibwichHelper.CreateDebugTooltip(tooltip, this);

        AppHandHelper.CreateDebugTooltip(tooltip, this);

        TechnicianBackpackHelper.CreateComplexeEquipmentTooltip(tooltip, this);

        TechnicianBackpackHelper.CreateComplexeModuleTooltip(tooltip, this);

        TechnicianBackpackHelper.CreateComplexeSystemTooltip(tooltip, this);

        UseCountHelper.CreateUseCountItemTooltip(tooltip, this);

        ToolboxHelper.CreateToolboxTooltip(tooltip, this);

        DebrisHelper.CreateTooltip(tooltip, this);

        ReactorHelper.CreateTooltip(tooltip, this);

        StorageExpansionHelper.CreateTooltip(tooltip, this);

        MachineStorageCoordinator.CreateTooltip(tooltip, this);

        HopperHelper.CreateTooltip(tooltip, this);

        LouOperativeHelper.CreateLockerTooltip(tooltip, this);

        OrganHelper.CreateOrganItemTooltip(tooltip, this);

        MachineDesequencer.CreateMachineDesequencerTooltip(tooltip, this);

        MachineBlender.CreateTooltip(tooltip, this);

        MachineHeatingPlate.CreateTooltip(tooltip, this);

        MachineChemFinisher.CreateTooltip(tooltip, this);

        MachineAlarm.CreateAlarmTooltip(tooltip, this);

        MachineProjector.CreateProjectorTooltip(tooltip, this);

        MachineDealMaker.CreateTooltip(tooltip, this);

        MachineMoistureFarm.CreateTooltip(tooltip, this);

        MachinePurifier.CreateTooltip(tooltip, this);

        MachineBottlePrinter.CreateTooltip(tooltip, this);

        VendingMachineHelper.CreateTooltip(tooltip, this);

        VendingFountainHelper.CreateTooltip(tooltip, this);

        ScavHelper.CreateTooltip(tooltip, this);

        HusbandryHelper.CreateVacuumRobotTooltip(tooltip, this);

        MachineryHelper.CreateMachineryTooltip(tooltip, this);

        MachineProgressHelper.CreateMachineTooltip(tooltip, this);

        MachineHydroponic.CreateMachineTooltip(tooltip, this);

        MachineDnaManipulator.CreateMachineTooltip(tooltip, this);

        MachineTurboBoosterAdv.CreateMachineTooltip(tooltip, this);

        CurrentConverterHelper.CreateTooltip(tooltip, this);

        HypertechBatteryHelper.CreateTooltip(tooltip, this);

        MindReprogrammerHelper.CreateTooltip(tooltip, this);

        PropulsionHelper.CreatePropulsionSystemTooltip(tooltip, this);

        MachineryHelper.CreateTrashPileTooltip(tooltip, this);

        CanteenHelper.CreateCanteenTooltip(tooltip, this);

        WaterFeatureHelper.CreateWaterFeatureTooltip(tooltip, this);

        WaterHelper.CreateWaterContainerTooltip(tooltip, this);

        IngotPurityHelper.CreateIngotTooltip(tooltip, this);

        DurabilityHelper.CreateIngotTooltip(tooltip, this);

        GunHelper.CreateTooltip(tooltip, this);

        GunModHelper.CreateTooltip(tooltip, this);

        LockHelper.CreateLockerContainerTooltip(tooltip, this);

        LotteryHelper.CreateLotteryTicketTooltip(tooltip, this);

        SecuredContainerHelper.CreateKeyItemTip(tooltip, this);

        SecuredContainerHelper.CreateSecuredContainerToolTip(tooltip, this);

        HydroponicHelper.CreateSeedItemTooltip(tooltip, this);

        PlantGeneticsHelper.CreateSeedGeneticsTooltip(tooltip, this);

        PlantGeneticsHelper.CreateDiskTooltip(tooltip, this);

        MachineProgressHelper.CreateSourceItemDefaultTooltip(tooltip, this);

        LabelerHelper.CreateLabeledItemTooltip(tooltip, this);

        ModuleHelper.CreateModuleTooltip(tooltip, this);

        HusbandryHelper.CreateItemTooltip(tooltip, this);

        HusbandryHelper.CreateButcherTallyTooltip(tooltip, this);

        LotteryHelper.CreateGamblersCoinTooltip(tooltip, this);

        AnimalMarkHelper.CreateTooltip(tooltip, this);

        IngesterHelper.CreateIngesterTooltip(tooltip, this);

        FoodItemHelper.CreateFoodItemTooltip(tooltip, this);

        AnimalCage.CreateTooltip(tooltip, this);

        MachineFridge.CreateTooltip(tooltip, this);

        MachineFeedDispenser.CreateTooltip(tooltip, this);

        MachineAutoButcher.CreateTooltip(tooltip, this);

        AquacultureHelper.CreateTooltip(tooltip, this);

        MachineRAS.CreateTooltip(tooltip, this);

        GutterflowPelletHelper.CreateTooltip(tooltip, this);

        IndustrialFishFeedHelper.CreateTooltip(tooltip, this);

        AugScanner.CreateTooltip(tooltip, this);

        WineHelper.CreateTooltip(tooltip, this);

        BlackLampHelper.CreateBlackLampTooltip(tooltip, this);

        // Late mod hooks run after every built-in helper but before the description and flavour
        // text.
        ModInternal.CreateTooltipLate(tooltip, this);

        if (PlayerStore.Instance.devMode)
        {
            ModInternal.CreateDevTooltipLate(tooltip, this);
        }

        // Description and flavour text come near the end so feature details appear first; flavour
        // text is grey with one leading space.
        if (!shortDescription.Equals(""))
        {
            tooltip.AddLine(shortDescription, true, RenderHandler.ColorPalette.White);
        }

        if (!flavorText.Equals(""))
        {
            tooltip.AddLine($" {flavorText}", true, RenderHandler.ColorPalette.Gray, false, true);
        }

        ContainerHelper.CreateContainerTooltip(tooltip, this);

        ScratcherHelper.CreateScratcherTooltip(tooltip, this);

        LotteryHelper.CreateLotteryRedeemTooltip(tooltip, this);

        // This one item gets an extra line picked by its identifier.
        if (identifier.Equals("food_stamp"))
        {
            tooltip.AddLine(LocHelper.GetLocalizedMechanic("mech_tooltip_food_stamp"), true, RenderHandler.ColorPalette.LightBlue);
        }

        if (IsTag("IS_ITEM_TOGGLE_ON_TAG"))
        {
            tooltip.AddLine(LocHelper.GetLocalizedUI("ui_rep_active"), true, RenderHandler.ColorPalette.LightGreen);
        }

        return tooltip;
    }

    /// <summary>
    /// When the item is in an inventory and a tooltip hook exists, the hook can swap in its own
    /// builder; a null result keeps the basic one. The mod-source line is then added to whichever
    /// builder was kept.
    /// </summary>
    public virtual RichText GetTooltip()
    {
        RichTextBuilder tooltip = GetTooltipBasic();

        if (parentInventory != null && tooltipRichTextFunc != null)
        {
            tooltip = tooltipRichTextFunc.Invoke(this, parentInventory, parentInventory.GetIncompleteItemInventorySlot(this), modifiedShape, modifiedState) ?? tooltip;
        }

        ModSourceHelper.CreateTooltip(tooltip, this);

        return tooltip.Build();
    }

    /// <summary>
    /// Goes through the same steps as GetTooltip and returns a tooltip built the same way.
    /// </summary>
    public virtual RichText GetTooltipAdvanced()
    {
        RichTextBuilder tooltip = GetTooltipBasic();

        if (parentInventory != null && tooltipRichTextFunc != null)
        {
            tooltip = tooltipRichTextFunc.Invoke(this, parentInventory, parentInventory.GetIncompleteItemInventorySlot(this), modifiedShape, modifiedState) ?? tooltip;
        }

        ModSourceHelper.CreateTooltip(tooltip, this);

        return tooltip.Build();
    }
}
