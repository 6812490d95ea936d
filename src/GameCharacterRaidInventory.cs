/*
 * Holds the raid party's character items as a grid inventory that also draws itself as a UI
 * element. Characters enter through UncheckedAccept and leave through Expel, which fire the slot
 * callbacks, set or clear parent links and switch the character out of or into its card form.
 * Validate then sorts the characters and gives each a staggered two-column grid position. Slot
 * queries check the character type, health and the may-add callbacks that Lock and Unlock swap.
 * Highlight squares are pooled per grid cell under the background and hidden again by
 * ClearHighlight.
 */
using Febucci.UI.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class GameCharacterRaidInventory : GameInventory, PixelElement
{
    /// <summary>
    /// Both properties build a new list on every access, so callers can change the result without
    /// touching characterItems. ValidateDeaths relies on this when it expels items while looping.
    /// </summary>
    public override List<GraphNodeStorage> children => new(characterItems);
    public override List<GameItem> childItems => new(characterItems);

    readonly List<GameCharacterItem> characterItems = new();

    readonly TreeNodeRender background;
    readonly TreeNodeRender insideBorder;
    readonly List<TreeNodeRender> highlightSquares = new();
    /// <summary>
    /// Passed as the last argument of SetTransform when Validate places characters. It also stops
    /// re-layout on repeated Validate calls until a new character is accepted.
    /// </summary>
    public readonly bool flipped = false;

    public bool canResize => true;
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner { get; private set; }
    /// <summary>
    /// Cleared by UncheckedAccept and set by Validate after a layout pass. Only flipped inventories
    /// read it to skip re-sorting.
    /// </summary>
    bool updatedCharacterPositions = false;

    /// <summary>
    /// Grid size in cells. ResizePixels derives it from pixels, and Validate turns it back into
    /// widthPixels and heightPixels.
    /// </summary>
    public int gridWidth = 1;
    public int gridHeight = 1;

    /// <summary>
    /// Creates the handler and then background, inner and insideBorder as its children, in that
    /// sibling order. The background gets the black highlight sprite but alpha 0, so it draws
    /// nothing while its image stays enabled for the event handler set up on it.
    /// </summary>
    private GameCharacterRaidInventory() : base()
    {
        handler = TreeNodeRender.Instantiate(this, "Game Character Inventory");
        background = TreeNodeRender.Instantiate().SetParent(handler);
        inner = TreeNodeRender.Instantiate().SetParent(handler);
        insideBorder = TreeNodeRender.Instantiate().SetParent(handler);

        RenderHandler.current.SetHighlightColor(background.image, RenderHandler.BackgroundColor.Black, RenderHandler.BackgroundType.Smooth);
        background.image.SetNativeSize();
        background.InitEventHandler();
        background.image.color = new Vector4(0, 0, 0, 0);
        background.image.enabled = true;
    }

    /// <summary>
    /// gridWidth and gridHeight are still 1 here, so the first Validate sizes the background to a
    /// single cell.
    /// </summary>
    public GameCharacterRaidInventory(bool flipped = false) : this()
    {
        this.flipped = flipped;
        Validate();
    }

    public List<GameCharacterItem> GetCharacterItems()
    {
        return characterItems.ToList();
    }

    /// <summary>
    /// The replacement callbacks return false. MayHaveValidInventorySlot compares the reduced
    /// result with false, so every add to this inventory is refused.
    /// </summary>
    public void Lock()
    {
        mayInventoryRemoveItemFunc = (GameItem _, GameInventory _) => false;
        mayInventoryAddItemFunc = (GameItem _, GameInventory _) => false;
        characterItems.ForEach(c =>
        {
            c.Lock();
        });
    }

    /// <summary>
    /// With null callbacks the ?. in MayHaveValidInventorySlot yields null rather than false, and
    /// the check passes.
    /// </summary>
    public void Unlock()
    {
        mayInventoryRemoveItemFunc = null;
        mayInventoryAddItemFunc = null;
        characterItems.ForEach(c =>
        {
            c.Unlock();
        });
    }

    public List<CombatEntity> GetTeam()
    {
        List<CombatEntity> entities = new();
        characterItems.ForEach(c =>
        {
            entities.Add(c);
        });
        return entities;
    }

    public GameCharacterItem Find(CombatEntity combatEntity)
    {
        // List.Find returns null when no character matches.
        return characterItems.Find(c => c == combatEntity);
    }

    Vector2 GetLocalPosition(Vector2 position)
    {
        return rectTransform.InverseTransformPoint(position);
    }

    /// <summary>
    /// Turns a world-space drop point, taken as the centre of the shape, into the shape's top-left
    /// cell. The point is made local and y is negated because grid rows grow downward. Half the
    /// shape's pixel size is subtracted and the result is rounded to cells. Example: gridSize 16, a
    /// 2×1 shape (32×16 px), local point (44,-20) gives x 44-16=28 and y 20-8=12, so
    /// areaX=round(1.75)=2 and areaY=round(0.75)=1.
    /// </summary>
    GridShape GetGridPosition(Vector2 position, GridShape shape)
    {
        float iconSize = UISettings.current.gridSize;
        float wPixels = (shape.maxX - shape.minX + 1) * iconSize;
        float hPixels = (shape.maxY - shape.minY + 1) * iconSize;

        position = GetLocalPosition(position);
        position.y *= -1;

        position.x -= wPixels / 2;
        position.y -= hPixels / 2;
        int areaX = (int)Math.Round(position.x / iconSize);
        int areaY = (int)Math.Round(position.y / iconSize);

        return new GridShapeBuilder(shape).SetPosition(areaX, areaY).Build();
    }

    public int WidthPixelsClamp(int width)
    {
        return width;
    }

    public int HeightPixelsClamp(int height)
    {
        return height;
    }

    /// <summary>
    /// Integer division drops partial cells. With gridSize 16, a width of 50 gives gridWidth 3, and
    /// Validate then sets widthPixels to 48.
    /// </summary>
    public void ResizePixels(int width, int height)
    {
        int iconSize = UISettings.current.gridSize;

        gridWidth = width / iconSize;
        gridHeight = height / iconSize;
        Validate();
    }

    /// <summary>
    /// The requested position is ignored and pinned to 0 on both axes.
    /// </summary>
    public int XClamp(int x)
    {
        return 0;
    }

    public int YClamp(int y)
    {
        return 0;
    }

    public override void Validate()
    {
        int iconSize = UISettings.current.gridSize;

        widthPixels = gridWidth * iconSize;
        heightPixels = gridHeight * iconSize;

        ValidateBackground();
        // A non-flipped inventory re-lays out its characters on every call. A flipped one does so
        // only after UncheckedAccept has cleared the flag.
        if (!updatedCharacterPositions || !flipped)
        {
            // Orders characters by minY and then by minX, like reading order. Two characters with
            // the same top-left corner compare equal.
            characterItems.Sort((x, y) =>
            {
                if (x.modifiedShape.minX != y.modifiedShape.minX || x.modifiedShape.minY != y.modifiedShape.minY)
                {
                    if (x.modifiedShape.minX > y.modifiedShape.minX && x.modifiedShape.minY == y.modifiedShape.minY || x.modifiedShape.minY > y.modifiedShape.minY)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return 0;
                }
            });

            int index = 0;
            characterItems.ForEach(c =>
            {
                // Even indices go to a column starting at x 0 and odd indices to one starting at x
                // 4. Each pair shifts x by 1 and y by 6. Traced: index 0→(0,1), 1→(4,3), 2→(1,7),
                // 3→(5,9).
                c.modifiedShape = new GridShapeBuilder(c.modifiedShape).SetTransform((index % 2 == 0 ? 0 : 4) + index / 2, (index % 2) * 2 + (index / 2) * 6 + 1, flipped);
                if (c is PixelElement pixel)
                {
                    // Moving each render to the last sibling in sorted order makes later
                    // characters draw over earlier ones.
                    pixel.handler.rectTransform.SetAsLastSibling();
                }
                index++;
            });

            updatedCharacterPositions = true;
        }

        characterItems.ForEach(c =>
        {
            c.Validate();
        });
    }

    void ValidateBackground()
    {
        insideBorder.gameObject.SetActive(true);

        background.image.enabled = true;

        background.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);

        // The border is two pixels larger than the background and shifted by (-1,1), which moves
        // it one pixel left and up.
        insideBorder.rectTransform.sizeDelta = new Vector2(widthPixels + 2, heightPixels + 2);

        insideBorder.rectTransform.anchoredPosition = new Vector2(-1, 1);
    }

    public List<CombatEntity> GetCombatEntities()
    {
        return childItems.FindAll(i => i is CombatEntity).Select(i => (CombatEntity)i).ToList();
    }

    public void ValidateDeaths()
    {
        // childItems is a copy, so Expel can remove entries from characterItems during this loop.
        // The cast to GameCharacterItem holds because only characters are ever accepted.
        foreach (GameCharacterItem item in childItems)
        {
            if (!item.isDead)
            {
                continue;
            }

            // The dead character's items are restored before it is expelled. It is then offered
            // one slot on the current room's floor, if there is a room, a floor inventory and a
            // free slot.
            GameMaster.current.raidScene.RestoreCharacterInventory(item);
            Expel(item);

            var freeSlot = GameMaster.current.raidManager.currentRoom?.floorInventory?.TryFindOneValidInventorySlot(item);
            if (freeSlot == null)
            {
                continue;
            }
            freeSlot.TryAcceptOnce();
        }
        // Expel already validates after each removal. This call also covers the case where nobody
        // died.
        Validate();
    }

    public bool Attach(PixelElement element)
    {
        throw new NotSupportedException();
    }

    public bool Detach(PixelElement element)
    {
        throw new NotSupportedException();
    }

    public override bool AddParent(GraphNodeStorage node)
    {
        // Only one parent is allowed, so a second AddParent fails until RemoveParent is called
        // with that same node.
        if (parent != null)
        {
            return false;
        }
        parent = node;
        return true;
    }

    public override bool RemoveParent(GraphNodeStorage node)
    {
        if (parent != node)
        {
            return false;
        }
        parent = null;
        return true;
    }

    public override bool IsAdjacent(SlotMarker slot, SlotMarker slot2)
    {
        return false;
    }

    /// <summary>
    /// Squares are pooled by cell index y*gridWidth+x and created on demand as hidden, non-raycast
    /// children of the background. Each call repositions the square. A square whose image is
    /// already enabled keeps its colour and yields null unless doReplace is set.
    /// </summary>
    TreeNodeRender SetHighlightSquare(int x, int y, RenderHandler.BackgroundColor color, bool doReplace)
    {
        int iconSize = UISettings.current.gridSize;

        int index = y * gridWidth + x;
        while (index >= highlightSquares.Count)
        {
            TreeNodeRender render = TreeNodeRender.Instantiate().SetParent(background);
            render.image.raycastTarget = false;
            RenderHandler.current.SetHighlightColor(render.image, RenderHandler.BackgroundColor.Black, RenderHandler.BackgroundType.Smooth);
            render.image.enabled = false;
            render.image.SetNativeSize();
            highlightSquares.Add(render);
        }
        highlightSquares[index].rectTransform.anchoredPosition = new Vector2((x * iconSize), -(y * iconSize));
        if (!highlightSquares[index].image.enabled || doReplace)
        {
            RenderHandler.current.SetHighlightColor(highlightSquares[index].image, color, RenderHandler.BackgroundType.Smooth);
            return highlightSquares[index];
        }
        else
        {
            return null;
        }
    }

    public override List<TreeNodeRender> HighlightSlot(SlotMarker slot, RenderHandler.BackgroundColor color, bool doReplace = false)
    {
        GridShape shape = slot.itemGridShape;
        // This local list shadows the pooled field and gathers only the squares recoloured by this
        // call.
        List<TreeNodeRender> highlightSquares = new();

        for (int y = 0; y < shape.height; y++)
        {
            for (int x = 0; x < shape.width; x++)
            {
                RenderHandler.BackgroundColor localColor = color;
                (int transX, int transY) = shape.ForwardTransform(x, y);
                // Skips empty cells of the shape and cells whose transformed position falls
                // outside the grid, so an item partly off the grid highlights only its inside
                // part.
                if (shape.GetLocal(x, y) == 0 || transX < 0 || transY < 0 || transX >= gridWidth || transY >= gridHeight)
                {
                    continue;
                }

                TreeNodeRender square = SetHighlightSquare(transX, transY, localColor, doReplace);

                if (square != null)
                {
                    highlightSquares.Add(square);
                }
            }
        }

        return highlightSquares;
    }

    public override void ClearHighlight()
    {
        highlightSquares.ForEach(square =>
        {
            square.image.enabled = false;
        });
    }

    /// <summary>
    /// Unlike TryInventorySlot, this uses the item's current shape as given, with no position
    /// snapping. It checks the change-parent modifiers and requires room for at least one unit.
    /// </summary>
    public override bool CheckInventorySlotStillValid(GameItem item, GridShape tempShape, TagSystem tempState)
    {
        SlotMarker slot = new();
        slot.item = item;
        slot.inventory = this;

        // The slot is filled in before the null check but is discarded when returning false.
        if (item == null)
        {
            return false;
        }
        if (tempShape == null)
        {
            tempShape = item.modifiedShape;
        }
        if (tempState == null)
        {
            tempState = item.modifiedState;
        }

        if (!MayHaveValidInventorySlot(item))
        {
            return false;
        }
        slot.itemGridShape = tempShape;

        if (!item.CheckIsStateValid(this, slot, tempShape, tempState))
        {
            return false;
        }
        if (!CheckChangeParentShapeStateModifier(item, slot, tempShape, tempState))
        {
            return false;
        }

        if (item.MaxNumAdd(slot) < 1)
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// On any failed check the slot is returned with numTransfer left unset, so callers can test
    /// that field for a refused move.
    /// </summary>
    public override SlotMarker TryInventorySlot(GameItem item, int requestedNum, Vector2 itemGraphicsCenterPosition, GridShape tempShape, TagSystem tempState)
    {
        SlotMarker slot = new();
        slot.item = item;
        slot.inventory = this;

        if (item == null)
        {
            return slot;
        }
        if (tempShape == null)
        {
            tempShape = item.modifiedShape;
        }
        if (tempState == null)
        {
            tempState = item.modifiedState;
        }

        if (!MayHaveValidInventorySlot(item))
        {
            return slot;
        }

        // A non-finite x, such as NaN, means there is no drop position, and the shape keeps its
        // current placement.
        if (float.IsFinite(itemGraphicsCenterPosition.x))
        {
            tempShape = GetGridPosition(itemGraphicsCenterPosition, tempShape);
        }

        slot.itemGridShape = tempShape;

        if (!item.CheckIsStateValid(this, slot, tempShape, tempState))
        {
            return slot;
        }
        if (!CheckAcceptParentShapeStateModifier(item, slot, tempShape, tempState))
        {
            return slot;
        }

        int maxRemove = item.MaxNumRemove();
        int maxAdd = item.MaxNumAdd(slot);

        // The transfer is capped by what the item can give, what the slot can take and what was
        // asked. For example, maxRemove 1, maxAdd 3 and requestedNum 5 give 1.
        slot.numTransfer = Math.Min(Math.Min(maxRemove, maxAdd), requestedNum);
        return slot;
    }

    /// <summary>
    /// Builds the slot without running any checks. index is -1 when the item is not a child here.
    /// </summary>
    public override SlotMarker GetIncompleteItemInventorySlot(GameItem item)
    {
        return new SlotMarker
        {
            item = item,
            inventory = this,
            itemGridShape = item.modifiedShape,
            index = childItems.IndexOf(item),
        };
    }

    public override SlotMarker GetItemInventorySlot(GameItem item)
    {
        SlotMarker slot = TryInventorySlot(item, item.modifiedShape);
        slot.index = childItems.IndexOf(item);
        return slot;
    }

    /// <summary>
    /// The item must not belong to any inventory, so callers expel it first. The inventory's add
    /// callback runs before the item is listed, and the item's own and end callbacks run after.
    /// </summary>
    public override bool UncheckedAccept(GameItem item)
    {
        if (item is not GameCharacterItem)
        {
            return false;
        }

        if (item == null)
        {
            return false;
        }
        
        if (item.parentInventory != null)
        {
            return false;
        }

        if (characterItems.Contains(item))
        {
            return false;
        }

        onSlotAddItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));

        characterItems.Add((GameCharacterItem)item);
        item.AddParent(this);
        if (item is PixelElement pixel)
        {
            pixel.SetRenderingParent(this);
        }
        // The character is parked at cell (100,100) until the next Validate gives it a real
        // position, because updatedCharacterPositions is cleared below. This method does not call
        // Validate itself.
        item.modifiedShape = new GridShapeBuilder(item.modifiedShape).SetTransform(100, 100, false);
        if (item is GameCharacterItem combatEntity)
        {
            combatEntity.Uncard();
        }

        item.onSlotAddItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        onSlotAddItemEndFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));

        updatedCharacterPositions = false;
        item.ValidateShapeState();
        return true;
    }

    public override bool Expel(GameItem item)
    {
        if (item is not GameCharacterItem)
        {
            return false;
        }

        if (item == null)
        {
            return false;
        }
        
        if (item.parentInventory != this)
        {
            return false;
        }

        if (!characterItems.Contains(item))
        {
            return false;
        }

        // Both remove callbacks run while the item is still listed, so their slot index is still
        // valid. The end callback runs after removal, when the index is -1.
        item.onSlotRemoveItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        onSlotRemoveItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));

        bool success = characterItems.Remove((GameCharacterItem)item);
        if (!success)
        {
            return false;
        }
        item.RemoveParent(this);
        if (item is PixelElement pixel)
        {
            pixel.RemoveRenderingParent(this);
        }

        onSlotRemoveItemEndFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));

        // Turns the character back into its card form, undoing the Uncard done on accept.
        if (item is GameCharacterItem combatEntity)
        {
            combatEntity.Card();
        }

        Validate();
        OverlayHandler.current.UpdateInventoryStateUI();
        return success;
    }

    public override bool MayHaveValidInventorySlot(GameItem item)
    {
        if (item is not GameCharacterItem)
        {
            return false;
        }
        // A character with health at or below zero never gets a slot here. ValidateDeaths checks
        // isDead separately.
        if ((item as GameCharacterItem)?.health <= 0)
        {
            return false;
        }
        if (item == null)
        {
            return false;
        }
        if (GraphUtils.FindParentEquals(this, item))
        {
            return false;
        }
        if (item is not GameCharacterItem)
        {
            return false;
        }

        // A null callback makes the comparison null rather than false, so only an explicit false
        // result from the OR reduction refuses the add.
        if (item.mayInventoryAddItemFunc?.InvokeAllReduce(item, this, InvokeFuncExtensions.BoolReduceOR) == false)
        {
            return false;
        }
        if (mayInventoryAddItemFunc?.InvokeAllReduce(item, this, InvokeFuncExtensions.BoolReduceOR) == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Places the item where it is, with its current shape and one unit. There is no position or
    /// state check beyond MayHaveValidInventorySlot, and null is returned when that check fails.
    /// </summary>
    public override SlotMarker TryFindOneValidInventorySlot(GameItem item)
    {
        if (item == null)
        {
            return null;
        }
        
        if (!MayHaveValidInventorySlot(item))
        {
            return null;
        }
        
        return new SlotMarker
        {
            item = item,
            inventory = this,
            itemGridShape = item.modifiedShape,
            numTransfer = 1
        };
    }
}
