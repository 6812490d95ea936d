/*
 * Drives a right-click context menu for inventory items and a second sort menu for grid
 * inventories. Both menus are built once in OnEventInit as pixel windows parented to the overlay
 * root. A press of the secondary-click binding raycasts under the pointer: over an item it
 * computes the can* flags, recolors and equalizes the item buttons and shows the context window;
 * over empty inventory space it opens the sort window instead. At most one menu is live at a time,
 * tracked by currentItem or currentInventory, and opening one hides the other window and clears
 * the other field. Each update recolors the hovered button and closes everything through
 * OnEventReset once the pointer leaves all ContextMenuNode-tagged graphics, while releasing the
 * configured key runs the action of the button under the pointer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Overrides the EmptyActionHandler OnEvent* hooks; the menu state fields below are shared by all
/// of them.
/// </summary>
public class ItemContextHandler : EmptyActionHandler
{
    /// <summary>
    /// Holds the instance whose Awake ran last, so with several instances the latest one wins.
    /// </summary>
    public static ItemContextHandler current;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private void Awake()
    {
        current = this;
    }

    /// <summary>
    /// Key whose release in OnEventRelease runs the hovered button; it is separate from the
    /// secondary-click binding that opens the menu.
    /// </summary>
    [SerializeField] public KeyCode key;
    /// <summary>
    /// Offset passed to Show for both windows, together with the mouse position.
    /// </summary>
    [SerializeField] public Vector2 contextTranslation = new Vector2(0, 0);
    /// <summary>
    /// Style handed to highlightManager while a menu is open, for the item's slot marker or the
    /// whole inventory.
    /// </summary>
    [SerializeField] public RenderHandler.BackgroundColor contextHighlight;

    /// <summary>
    /// At most one of these two is non-null: currentItem while the item menu is shown,
    /// currentInventory while the sort menu is shown, and both are null when closed.
    /// </summary>
    private GameItem currentItem;
    private GameGridInventory currentInventory;

    /// <summary>
    /// Set when a menu opens so the next OnEventUpdate keeps it open even if the pointer hits none
    /// of its nodes yet; that update clears it again.
    /// </summary>
    private bool delayFrame = false;
    /// <summary>
    /// Shared by both menus; OnEventReset clears whatever it highlighted.
    /// </summary>
    private HighlightManager highlightManager = new HighlightManager();

    private PixelWindow contextWindow;
    private PixelWindow sortWindow;

    private RichTextElement buttonOpen;
    private RichTextElement buttonUse;
    private RichTextElement buttonEquip;
    private RichTextElement buttonActivate;
    private RichTextElement buttonConfigure;

    /// <summary>
    /// Kept so OnEventPress can revalidate the grid after the button widths change.
    /// </summary>
    private GridPixelElement contextButtons;

    private RichTextElement buttonToggle;
    private RichTextElement buttonUnload;
    private RichTextElement buttonPin;
    private RichTextElement buttonSortBigStart;
    private RichTextElement buttonSortSmallStart;
    private RichTextElement buttonSortBigEnd;
    private RichTextElement buttonSortSmallEnd;
    private RichTextElement buttonSortUndo;

    /// <summary>
    /// Four label colors, chosen by enabled and hovered state in SetButtonColor and
    /// SetSortButtonColor.
    /// </summary>
    private RenderHandler.ColorPalette textColor = RenderHandler.ColorPalette.LightGray;
    private RenderHandler.ColorPalette textDisabledColor = RenderHandler.ColorPalette.DarkGray;
    private RenderHandler.ColorPalette textSelectColor = RenderHandler.ColorPalette.VeryLightGray;
    private RenderHandler.ColorPalette textSelectDisabledColor = RenderHandler.ColorPalette.DarkRed;

    /// <summary>
    /// Recomputed by UpdateConditions each time the item menu opens; they decide both a button's
    /// color and whether TriggerButton acts on it.
    /// </summary>
    private bool canOpen = false;
    private bool canUse = false;
    private bool canActivate = false;
    private bool canConfigure = false;
    private bool canToggle = false;
    private bool canUnload = false;
    private bool canPin = false;
    /// <summary>
    /// canSort and canUndoSort are set only by TryOpenSortMenu, for the inventory under the
    /// pointer.
    /// </summary>
    private bool canSort = false;
    private bool canUndoSort = false;

    public Canvas overlayCanvas;

    /// <summary>
    /// Builds a new list of the three keys on every read, so it reflects the current KeyBindHelper
    /// bindings; if two bindings match, that key appears twice.
    /// </summary>
    public override List<KeyCode> keyListeners
    {
        get
        {
            return new KeyCode[] { key, triggerKey, sortMenuKey }.ToList();
        }
    }

    public KeyCode sortMenuKey
    {
        get
        {
            return KeyBindHelper.Get("sort_menu");
        }
    }

    public KeyCode triggerKey
    {
        get
        {
            return KeyBindHelper.Get("secondary_click");
        }
    }

    /// <summary>
    /// No click handlers are attached to the buttons here; actions are dispatched by raycasting in
    /// OnEventRelease and matching the hit element against these fields.
    /// </summary>
    protected override bool OnEventInit()
    {
        contextWindow = new PixelWindow();
        contextWindow.forceRaycast = true;
        contextWindow.handler.SetParent(RenderHandler.current.overlayRoot);
        contextWindow.xPadding = 2;
        contextWindow.yPadding = 2;
        contextWindow.handler.gameObject.name = "ContextMenuNode";
        contextWindow.handler.gameObject.tag = "ContextMenuNode";

        // Sized 1 by 8 to match the eight item buttons attached below.
        GridPixelElement grid = new GridPixelElement(1, 8);
        contextButtons = grid;

        buttonOpen = new RichTextElement();
        buttonUse = new RichTextElement();
        buttonEquip = new RichTextElement();
        buttonActivate = new RichTextElement();
        buttonConfigure = new RichTextElement();
        buttonToggle = new RichTextElement();
        buttonUnload = new RichTextElement();
        buttonPin = new RichTextElement();

        // Gives each button its label. The sort buttons do not exist yet, so the nested
        // ResetSortButtonColor call skips them through the null guard in SetSortButtonColor.
        ResetButtonColor();

        buttonActivate.handler.name = "nodeButtonActivate";

        buttonOpen.handler.tag = "ContextMenuNode";
        buttonUse.handler.tag = "ContextMenuNode";
        buttonEquip.handler.tag = "ContextMenuNode";
        buttonActivate.handler.tag = "ContextMenuNode";
        buttonConfigure.handler.tag = "ContextMenuNode";
        buttonToggle.handler.tag = "ContextMenuNode";
        buttonUnload.handler.tag = "ContextMenuNode";
        buttonPin.handler.tag = "ContextMenuNode";

        buttonOpen.handler.gameObject.name = "nodeButtonOpen";
        buttonUse.handler.gameObject.name = "nodeButtonUse";
        buttonEquip.handler.gameObject.name = "nodeButtonEquip";
        buttonActivate.handler.gameObject.name = "nodeButtonActivate";
        buttonConfigure.handler.gameObject.name = "nodeButtonConfigure";
        buttonToggle.handler.gameObject.name = "nodeButtonToggle";
        buttonUnload.handler.gameObject.name = "nodeButtonUnload";
        buttonPin.handler.gameObject.name = "nodeButtonPin";

        grid.Attach(buttonOpen);
        grid.Attach(buttonUse);
        grid.Attach(buttonEquip);
        grid.Attach(buttonActivate);
        grid.Attach(buttonConfigure);
        grid.Attach(buttonToggle);
        grid.Attach(buttonUnload);
        grid.Attach(buttonPin);

        grid.Validate();
        contextWindow.Attach(grid);

        // Tags every transform under the window, inactive ones included, so that hits on any
        // nested graphic count as hovering the menu in FindContextMenuNode.
        foreach (Transform child in contextWindow.handler.GetComponentsInChildren<Transform>(true))
        {
            if (child != this.transform)
            {
                child.gameObject.tag = "ContextMenuNode";
            }
        }

        contextWindow.Validate();

        sortWindow = new PixelWindow();
        sortWindow.forceRaycast = true;
        sortWindow.handler.SetParent(RenderHandler.current.overlayRoot);
        sortWindow.xPadding = 2;
        sortWindow.yPadding = 2;
        sortWindow.handler.gameObject.name = "SortContextMenuNode";
        sortWindow.handler.gameObject.tag = "ContextMenuNode";

        // Five rows: the four sort variants and undo.
        GridPixelElement sortGrid = new GridPixelElement(1, 5);
        buttonSortBigStart = new RichTextElement();
        buttonSortSmallStart = new RichTextElement();
        buttonSortBigEnd = new RichTextElement();
        buttonSortSmallEnd = new RichTextElement();
        buttonSortUndo = new RichTextElement();
        // Labels the sort buttons now that they exist.
        ResetSortButtonColor();

        buttonSortBigStart.handler.tag = "ContextMenuNode";
        buttonSortSmallStart.handler.tag = "ContextMenuNode";
        buttonSortBigEnd.handler.tag = "ContextMenuNode";
        buttonSortSmallEnd.handler.tag = "ContextMenuNode";
        buttonSortUndo.handler.tag = "ContextMenuNode";

        buttonSortBigStart.handler.gameObject.name = "nodeButtonSortBigStart";
        buttonSortSmallStart.handler.gameObject.name = "nodeButtonSortSmallStart";
        buttonSortBigEnd.handler.gameObject.name = "nodeButtonSortBigEnd";
        buttonSortSmallEnd.handler.gameObject.name = "nodeButtonSortSmallEnd";
        buttonSortUndo.handler.gameObject.name = "nodeButtonSortUndo";

        sortGrid.Attach(buttonSortBigStart);
        sortGrid.Attach(buttonSortSmallStart);
        sortGrid.Attach(buttonSortBigEnd);
        sortGrid.Attach(buttonSortSmallEnd);
        sortGrid.Attach(buttonSortUndo);

        sortGrid.Validate();
        sortWindow.Attach(sortGrid);

        foreach (Transform child in sortWindow.handler.GetComponentsInChildren<Transform>(true))
        {
            if (child != this.transform)
            {
                child.gameObject.tag = "ContextMenuNode";
            }
        }

        sortWindow.Validate();

        return true;
    }

    /// <summary>
    /// Default arguments give every label, sort buttons included, the disabled and unhovered color.
    /// </summary>
    private void ResetButtonColor()
    {
        SetButtonColor(buttonOpen);
        SetButtonColor(buttonUse);
        SetButtonColor(buttonEquip);
        SetButtonColor(buttonActivate);
        SetButtonColor(buttonConfigure);
        SetButtonColor(buttonToggle);
        SetButtonColor(buttonUnload);
        SetButtonColor(buttonPin);
        ResetSortButtonColor();
    }

    private void ResetSortButtonColor()
    {
        SetSortButtonColor(buttonSortBigStart);
        SetSortButtonColor(buttonSortSmallStart);
        SetSortButtonColor(buttonSortBigEnd);
        SetSortButtonColor(buttonSortSmallEnd);
        SetSortButtonColor(buttonSortUndo);
    }

    /// <summary>
    /// Leaves the flags unchanged when no item is set. Unload requires Open, so an item whose
    /// content window is missing, locked or not owned can never be unloaded here. Configure is
    /// hidden outright when the item may not be configured at all, but is shown disabled when it
    /// may be configured and currently can't.
    /// </summary>
    private void UpdateConditions()
    {
        if (currentItem == null)
        {
            return;
        }

        GameItem item = currentItem;

        canOpen = currentItem.contentWindow != null && !currentItem.contentWindow.isLocked && GeneralHelper.IsItemOwned(currentItem);
        canUnload = canOpen && !currentItem.IsTag("IS_UNLOAD_DISABLED_TAG");
        canUse = item.MaySelectSlotItem() && item.CanSelectSlotItem();
        canActivate = item.MayActivateSlotItem() && item.CanActivateSlotItem();
        bool mayConfigure = item.MayConfigureSlotItem();
        canConfigure = mayConfigure && item.CanConfigureSlotItem();
        buttonConfigure.handler.gameObject.SetActive(mayConfigure);
        canToggle = item.MayToggleSlotItem() && item.CanToggleSlotItem();
        canPin = ItemPinHelper.MayPin(currentItem);
    }

    /// <summary>
    /// Returns early with no item, so while the sort menu is open the per-update call leaves the
    /// item labels untouched.
    /// </summary>
    private void UpdateSelectButtonColor(RichTextElement selectedButton)
    {
        if (currentItem == null)
        {
            return;
        }

        SetButtonColor(buttonOpen, selectedButton, canOpen);
        SetButtonColor(buttonUse, selectedButton, canUse);
        // Equip has no flag of its own and follows canUse.
        SetButtonColor(buttonEquip, selectedButton, canUse);
        SetButtonColor(buttonActivate, selectedButton, canActivate);
        SetButtonColor(buttonConfigure, selectedButton, canConfigure);
        SetButtonColor(buttonToggle, selectedButton, canToggle);
        SetButtonColor(buttonUnload, selectedButton, canUnload);
        SetButtonColor(buttonPin, selectedButton, canPin);
    }

    /// <summary>
    /// Returns early with no inventory, so it runs only while the sort menu is active.
    /// </summary>
    private void UpdateSortSelectButtonColor(RichTextElement selectedButton)
    {
        if (currentInventory == null)
        {
            return;
        }

        SetSortButtonColor(buttonSortBigStart, selectedButton, canSort);
        SetSortButtonColor(buttonSortSmallStart, selectedButton, canSort);
        SetSortButtonColor(buttonSortBigEnd, selectedButton, canSort);
        SetSortButtonColor(buttonSortSmallEnd, selectedButton, canSort);
        SetSortButtonColor(buttonSortUndo, selectedButton, canUndoSort);
    }

    /// <summary>
    /// The null guard lets ResetButtonColor run during OnEventInit before the sort buttons are
    /// created.
    /// </summary>
    private void SetSortButtonColor(RichTextElement button, RichTextElement selectedButton = null, bool isEnabled = false)
    {
        if (button == null)
        {
            return;
        }

        bool isSelected = button == selectedButton;
        RenderHandler.ColorPalette color = isEnabled
            ? isSelected
                ? textSelectColor
                : textColor
            : isSelected
                ? textSelectDisabledColor
                : textDisabledColor;

        // The label text is set again on every call, so a color change always goes through SetText
        // with the same localized string.
        if (button == buttonSortBigStart)
        {
            button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_sort_big"), 10000, color);
        }
        else if (button == buttonSortSmallStart)
        {
            button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_sort_small"), 10000, color);
        }
        else if (button == buttonSortBigEnd)
        {
            button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_sort_big_end"), 10000, color);
        }
        else if (button == buttonSortSmallEnd)
        {
            button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_sort_small_end"), 10000, color);
        }
        else if (button == buttonSortUndo)
        {
            button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_sort_undo"), 10000, color);
        }
    }

    /// <summary>
    /// Same three-pass equalization as EqualizeButtonWidths, but over all five sort buttons with no
    /// visibility check.
    /// </summary>
    private void EqualizeSortButtonWidths()
    {
        RichTextElement[] buttons = new[]
        {
            buttonSortBigStart,
            buttonSortSmallStart,
            buttonSortBigEnd,
            buttonSortSmallEnd,
            buttonSortUndo
        };

        foreach (RichTextElement button in buttons)
        {
            button.SetFixedSize(-1);
        }

        int maxWidth = 0;
        foreach (RichTextElement button in buttons)
        {
            if (button.widthPixels > maxWidth)
            {
                maxWidth = button.widthPixels;
            }
        }

        foreach (RichTextElement button in buttons)
        {
            button.SetFixedSize(maxWidth);
        }
    }

    /// <summary>
    /// Gives every listed item button the width of the widest label. For example, natural widths of
    /// 30, 42 and 36 give a maxWidth of 42, and all three are then fixed at 42.
    /// </summary>
    private void EqualizeButtonWidths()
    {
        List<RichTextElement> buttons = new List<RichTextElement>()
        {
            buttonOpen,
            buttonUse,
            buttonEquip,
            buttonActivate,
            buttonToggle,
            buttonUnload,
            buttonPin,
        };

        // Configure joins the measurement only while it is active, so a hidden button's label
        // cannot widen the visible ones.
        if (buttonConfigure.handler.gameObject.activeSelf)
        {
            buttons.Add(buttonConfigure);
        }

        foreach (RichTextElement button in buttons)
        {
            // Each button is set to -1 before measuring, so maxWidth is taken from the widths
            // after that reset rather than from an earlier equalized size.
            button.SetFixedSize(-1);
        }

        int maxWidth = 0;

        foreach (RichTextElement button in buttons)
        {
            if (button.widthPixels > maxWidth)
            {
                maxWidth = button.widthPixels;
            }
        }

        foreach (RichTextElement button in buttons)
        {
            button.SetFixedSize(maxWidth);
        }
    }

    /// <summary>
    /// Defaults of null and false give the disabled, unhovered color that ResetButtonColor relies
    /// on.
    /// </summary>
    private void SetButtonColor(RichTextElement button, RichTextElement selectedButton = null, bool isEnabled = false)
    {
        if (button == null)
        {
            return;
        }

        bool isSelected = button == selectedButton;
        // Enabled and hovered gives VeryLightGray, enabled alone gives LightGray, hovered but
        // disabled gives DarkRed, and neither gives DarkGray.
        RenderHandler.ColorPalette color = isEnabled
            ? isSelected
                ? textSelectColor
                : textColor
            : isSelected
                ? textSelectDisabledColor
                : textDisabledColor;

        if (button == buttonOpen)
        {
            button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_open"), 10000, color);
        }
        else if (button == buttonUse)
        {
            button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_use"), 10000, color);
        }
        else if (button == buttonEquip)
        {
            button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_equip"), 10000, color);
        }
        else if (button == buttonActivate)
        {
            // The Activate and Toggle labels depend on the item. With no item, as during
            // OnEventInit, their text stays unset until a menu opens.
            if (currentItem != null)
            {
                // Checked in order, so a certificate reads as activate even if it also carries
                // DOCUMENT or a consumable tag.
                if (AppraisalRankHelper.IsCertificate(currentItem))
                {
                    button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_activate"), 10000, color);
                }
                else if (currentItem.IsTag("DOCUMENT"))
                {
                    button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_read"), 10000, color);
                }
                else if (currentItem.IsTag("NARCOTIC") || currentItem.IsTag("SUBSTANCE") || currentItem.IsTag("ALCOHOL") || currentItem.IsTag("MEDICAL") || currentItem.IsTag("LIQUID_LUCK_TAG"))
                {
                    button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_consume"), 10000, color);
                }
                else
                {
                    button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_activate"), 10000, color);
                }
            }
        }
        else if (button == buttonConfigure)
        {
            button.SetText(LocHelper.GetLocalizedMechanicOrDefault("handler_btn_configure", "Configure"), 10000, color);
        }
        else if (button == buttonToggle)
        {
            if (currentItem != null)
            {
                // Only the ammo_box identifier gets pack or unpack wording, chosen by its packaged
                // tag.
                if (currentItem.identifier.Equals("ammo_box"))
                {
                    if (currentItem.IsTag("AMMO_BOX_PACKAGED_TAG"))
                    {
                        button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_unpack"), 10000, color);
                    }
                    else
                    {
                        button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_pack"), 10000, color);
                    }
                }
                else
                {
                    button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_toggle"), 10000, color);
                }
            }
        }
        else if (button == buttonUnload)
        {
            button.SetText(LocHelper.GetLocalizedMechanic("handler_btn_unload"), 10000, color);
        }
        else if (button == buttonPin)
        {
            // The label flips between pin and unpin from the item's current pin state, read again
            // on every recolor.
            string key = ItemPinHelper.IsPinned(currentItem)
                ? "handler_btn_unpin"
                : "handler_btn_pin";
            button.SetText(LocHelper.GetLocalizedMechanic(key), 10000, color);
        }
    }

    /// <summary>
    /// Sort mode takes precedence: whenever currentInventory is set, the item branches are never
    /// reached. A button whose flag is false does nothing and leaves the menu open.
    /// </summary>
    private void TriggerButton(RichTextElement button)
    {
        if (currentInventory != null)
        {
            // Copied before OnEventReset, which nulls currentInventory.
            GameGridInventory inventory = currentInventory;
            if (canSort)
            {
                if (button == buttonSortBigStart || button == buttonSortSmallStart || button == buttonSortBigEnd || button == buttonSortSmallEnd)
                {
                    // BigStart gives sortBig true and sortStartAsArmor false; SmallStart gives
                    // false and false; BigEnd gives true and true; SmallEnd gives false and true.
                    bool sortBig = button == buttonSortBigStart || button == buttonSortBigEnd;
                    bool sortStartAsArmor = button == buttonSortBigEnd || button == buttonSortSmallEnd;
                    // The reset hides the menus and clears the highlight before the sort changes
                    // the inventory.
                    OnEventReset();
                    InventorySortHelper.Sort(inventory, sortBig, sortStartAsArmor);
                    if (TutorialUIManager.Instance != null)
                    {
                        TutorialUIManager.Instance.OnInventorySorted();
                    }

                    return;
                }
            }

            if (canUndoSort)
            {
                if (button == buttonSortUndo)
                {
                    OnEventReset();
                    InventorySortHelper.Undo(inventory);
                    return;
                }
            }

            return;
        }

        if (currentItem == null)
        {
            return;
        }

        // These local copies survive OnEventReset, which each branch calls before acting and which
        // nulls currentItem.
        GameItem item = currentItem;
        GameItem interactable = currentItem;
        // Read before any reset and passed on, so the content window opens at the release
        // position.
        Vector2 mousePosition = Input.mousePosition;
        if (button == buttonOpen && canOpen)
        {
            OnEventReset();
            ItemMouseDoubleClickHandler.current.OpenContentAction(item, mousePosition);
            return;
        }
        else if (button == buttonUse && canUse)
        {
            OnEventReset();
            ItemSelectHandler.current.TrySelectItem(item);
            return;
        }
        else if (button == buttonEquip && canUse)
        {
            OnEventReset();
            ItemSelectHandler.current.TryEquipItem(item);
            return;
        }
        else if (button == buttonActivate && canActivate)
        {
            OnEventReset();
            interactable.ActivateSlotItem();
            return;
        }
        else if (button == buttonConfigure && canConfigure)
        {
            OnEventReset();
            interactable.ConfigureSlotItem();
            return;
        }
        else if (button == buttonToggle && canToggle)
        {
            OnEventReset();
            interactable.ToggleSlotItem();
            return;
        }
        else if (button == buttonUnload && canUnload)
        {
            OnEventReset();
            interactable.TryUnloadAll(true);
            return;
        }
        else if (button == buttonPin && canPin)
        {
            OnEventReset();
            ItemPinHelper.TogglePinned(item);
            return;
        }
    }

    /// <summary>
    /// The secondary-click binding is checked first, so when both bindings are pressed together
    /// only its branch runs.
    /// </summary>
    protected override void OnEventPress(ISet<KeyCode> keysPressed)
    {
        Vector2 mousePosition = Input.mousePosition;

        if (keysPressed.Contains(triggerKey))
        {
            // Opening is refused while an item is equipped, while pins block clicks or during a
            // drag; any menu already open is left as it is.
            if (ItemSelectHandler.current.IsEquipped)
            {
                return;
            }

            if (ItemPinHelper.BlocksClicks)
            {
                return;
            }

            if (ItemMouseDragHandler.current.IsDraggingItem)
            {
                return;
            }

            GameItem raycastItem = RenderHandler.RaycastElement<GameItem>(mousePosition);
            if (GeneralHelper.IsDisplayOnly(raycastItem))
            {
                return;
            }

            if (raycastItem != null)
            {
                InputActionManager.current.ResetAfter(this);
                // Switching to item mode hides the sort window and clears currentInventory so that
                // TriggerButton does not take the sort branch.
                sortWindow.Hide();
                currentInventory = null;

                currentItem = raycastItem;
                GameItem item = currentItem;
                // Order matters: the flags come first, then labels colored from them, then widths
                // measured from those labels, then layout validation before Show.
                UpdateConditions();
                UpdateSelectButtonColor(null);
                EqualizeButtonWidths();
                contextButtons.Validate();
                contextWindow.Validate();
                contextWindow.Show(mousePosition, this.contextTranslation);
                delayFrame = true;

                // Passes the marker the item returns to highlightManager.Try with the configured
                // style.
                SlotMarker highlightMarker = item.GetIncompleteSlotInInventory();
                this.highlightManager.Try(highlightMarker, contextHighlight);
                return;
            }
            else
            {
                // With no item under the pointer, the secondary click falls back to the sort menu
                // unless this option disables it; the sort-menu binding below does not check the
                // option.
                if (EmporiumOption.SortMenuDisabled)
                {
                    return;
                }

                TryOpenSortMenu(mousePosition);
                return;
            }
        }
        else if (keysPressed.Contains(sortMenuKey))
        {
            if (ItemPinHelper.BlocksClicks)
            {
                return;
            }

            // The sort binding is ignored over an item, so it never replaces the item menu there.
            GameItem raycastItem = RenderHandler.RaycastElement<GameItem>(mousePosition);
            if (raycastItem != null)
            {
                return;
            }

            TryOpenSortMenu(mousePosition);
        }
    }

    /// <summary>
    /// Returns false without touching an open menu when no grid inventory is under the pointer or
    /// it may not be sorted at all; otherwise it switches to sort mode. canSort and canUndoSort are
    /// evaluated once here and are not refreshed while the menu stays open.
    /// </summary>
    private bool TryOpenSortMenu(Vector2 mousePosition)
    {
        GameGridInventory inventory = RenderHandler.RaycastElement<GameGridInventory>(mousePosition);
        if (inventory == null)
        {
            return false;
        }

        if (!InventorySortHelper.MaySort(inventory))
        {
            return false;
        }

        InputActionManager.current.ResetAfter(this);
        contextWindow.Hide();
        currentItem = null;
        currentInventory = inventory;
        canSort = InventorySortHelper.CanSort(currentInventory);
        canUndoSort = InventorySortHelper.CanUndo(currentInventory);
        UpdateSortSelectButtonColor(null);
        EqualizeSortButtonWidths();
        sortWindow.Validate();
        sortWindow.Show(mousePosition, contextTranslation);
        delayFrame = true;

        // The marker's shape matches the inventory size with every cell set to 1. For example, a 6
        // by 4 inventory gives a 6 by 4 shape with all 24 cells filled.
        SlotMarker inventoryMarker = new SlotMarker()
        {
            inventory = currentInventory,
            itemGridShape = new GridShapeBuilder(currentInventory.inventoryShape.width, currentInventory.inventoryShape.height)
                .SetDataFill(1)
                .Build()
        };
        highlightManager.Try(inventoryMarker, contextHighlight);
        return true;
    }

    /// <summary>
    /// Acts on release of key, not of the trigger; TriggerButton itself checks which menu is active
    /// and whether the hovered button is enabled.
    /// </summary>
    protected override void OnEventRelease(ISet<KeyCode> keysReleased)
    {
        Vector2 mousePosition = Input.mousePosition;

        if (keysReleased.Contains(key))
        {
            var richtTextNode = FindRichTextNode(mousePosition, overlayCanvas);
            if (richtTextNode != null)
            {
                TriggerButton(richtTextNode);
            }
        }
    }

    protected override void OnEventMouseMove(Vector3 mousePosition, Vector3 mouseDelta)
    {

    }

    /// <summary>
    /// Returns false when no menu is open and after closing one, and true while one stays open.
    /// Both recolor calls run, but each returns early unless its own menu is active.
    /// </summary>
    protected override bool OnEventUpdate()
    {
        if (currentItem == null && currentInventory == null)
        {
            return false;
        }

        Vector2 mousePosition = Input.mousePosition;

        RichTextElement selectedButton = null;
        selectedButton = FindRichTextNode(mousePosition, overlayCanvas);
        UpdateSelectButtonColor(selectedButton);
        UpdateSortSelectButtonColor(selectedButton);

        var selectedParent = RenderHandler.RaycastFindParentElement<PixelWindow>(mousePosition);
        // The menu closes once the pointer is over no ContextMenuNode graphic on the overlay
        // canvas, except on the update right after opening.
        bool isHoveringContext = FindContextMenuNode(mousePosition, overlayCanvas) != null;
        if (!isHoveringContext && !delayFrame)
        {
            OnEventReset();
            return false;
        }

        delayFrame = false;
        return true;
    }

    /// <summary>
    /// Tests only the canvas's own GraphicRaycaster, so graphics on other canvases are not seen,
    /// and returns the first tagged hit in raycast result order.
    /// </summary>
    public GameObject FindContextMenuNode(Vector2 eventDataPosition, Canvas canvas)
    {
        // Get the GraphicRaycaster component from the canvas
        GraphicRaycaster raycaster = canvas.GetComponent<GraphicRaycaster>();
        if (raycaster == null)
        {
            Debug.LogError("No GraphicRaycaster found on the canvas.");
            return null;
        }

        // Create a PointerEventData instance with the position
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
        {
            position = eventDataPosition
        };

        // Prepare a list to hold the raycast results
        List<RaycastResult> results = new List<RaycastResult>();

        // Perform the raycast
        raycaster.Raycast(pointerEventData, results);

        // Iterate over the raycast results and check for the tag
        foreach (RaycastResult result in results)
        {
            if (result.gameObject.CompareTag("ContextMenuNode"))
            {
                return result.gameObject; // Return the first GameObject that has the tag
            }
        }

        return null;
    }

    public RichTextElement FindRichTextNode(Vector2 eventDataPosition, Canvas canvas)
    {
        // Get the GraphicRaycaster component from the canvas
        GraphicRaycaster raycaster = canvas.GetComponent<GraphicRaycaster>();
        if (raycaster == null)
        {
            Debug.LogError("No GraphicRaycaster found on the canvas.");
            return null;
        }

        // Create a PointerEventData instance with the position
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
        {
            position = eventDataPosition
        };

        // Prepare a list to hold the raycast results
        List<RaycastResult> results = new List<RaycastResult>();

        // Perform the raycast
        raycaster.Raycast(pointerEventData, results);

        // Iterate over the raycast results and return the first rich text element
        foreach (RaycastResult result in results)
        {
            // Maps the hit graphic to its element through TreeNodeRender.parent. The first
            // RichTextElement found may be any rich text on the canvas, and TriggerButton ignores
            // it unless it matches one of the button fields.
            TreeNodeRender nodeRender = result.gameObject.GetComponent<TreeNodeRender>();
            if (nodeRender.parent.element is RichTextElement)
            {
                return (RichTextElement)nodeRender.parent.element;
            }
        }

        return null;
    }

    /// <summary>
    /// Labels are reset while currentItem is still set, so the Activate, Toggle and Pin texts are
    /// computed for the closing item. Both windows are hidden whichever mode was active.
    /// </summary>
    protected override void OnEventReset()
    {
        highlightManager.Clear();
        contextWindow.Hide();
        sortWindow.Hide();
        ResetButtonColor();

        currentItem = null;
        currentInventory = null;
        delayFrame = false;
    }

    /// <summary>
    /// With nonOwnedOnly, closes an item menu only when its item is not owned but always closes a
    /// sort menu; otherwise it closes unconditionally.
    /// </summary>
    public void Stop(bool nonOwnedOnly = false)
    {
        if (nonOwnedOnly)
        {
            if ((currentItem != null && !GeneralHelper.IsItemOwned(currentItem)) || currentInventory != null)
            {
                OnEventReset();
            }
        }
        else
        {
            OnEventReset();
        }
    }
}
