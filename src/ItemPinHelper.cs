using UnityEngine;

// Item pinning.
//
// Pinning is a persistent `PINNED_TAG` on the item itself, so the pin is
// saved and loaded with the item. In pin mode the player toggles pins by
// clicking items.
public static class ItemPinHelper
{
    public const string PINNED_TAG = "PINNED_TAG";
    public const string OVERLAY_ATLAS = "Window/background";
    public const string OVERLAY_SPRITE = "pinned_top";
    public const RenderHandler.ColorPalette PIN_COLOR = RenderHandler.ColorPalette.LightOrange;

    public static bool IsPinned(GameItem item)
    {
        return item != null && item.IsTag(PINNED_TAG);
    }

    // Items the player may pin: live items inside an inventory that the
    // player owns.
    public static bool MayPin(GameItem item)
    {
        // Destroyed elements, items outside any inventory and unowned items cannot be pinned.
        return item != null
            && !(item is GameItemElement e && e.IsDestroyed())
            && item.parentInventory != null
            && GeneralHelper.IsItemOwned(item);
    }

    public static void SetPinned(GameItem item, bool pinned)
    {
        if (item == null) return;

        item.SetEnableDisableTag(PINNED_TAG, pinned);
    }

    // Pins or unpins and returns the new state.
    public static bool TogglePinned(GameItem item)
    {
        if (item == null) return false;
        bool pinned = !IsPinned(item);
        SetPinned(item, pinned);
        return pinned;
    }

    // The tooltip line for a pinned item.
    public static void CreatePinnedTooltip(RichTextBuilder builder, GameItem item)
    {
        // IsPinned is false for null, so a null item adds no line.
        if (!IsPinned(item)) return;
        builder.AddLine(
            LocHelper.GetLocalizedMechanic("mech_pinned_tooltip"),
            true, RenderHandler.ColorPalette.LightOrange);
    }

    static Sprite overlaySprite;
    static bool overlaySpriteResolved;

    public static Sprite GetOverlaySprite()
    {
        // The flag is separate from the sprite, so a failed atlas lookup is cached as null and not
        // retried on every call.
        if (!overlaySpriteResolved)
        {
            overlaySprite = RenderHandler.TryLoadFromAtlas(OVERLAY_ATLAS, OVERLAY_SPRITE);
            overlaySpriteResolved = true;
        }
        return overlaySprite;
    }

    // -- Pin mode ----------------------------------------------------------

    static bool pinMode;
    // The frame the back key left pin mode.
    static int consumedEscapeFrame = -1;
    // The frame pin mode was left.
    static int exitedFrame = -1;

    public static bool IsPinMode
    {
        get { return pinMode; }
    }

    // True in pin mode and in the frame it was left, so the click or key that
    // ended it does nothing else.
    public static bool BlocksClicks
    {
        get { return pinMode || exitedFrame == Time.frameCount; }
    }

    // True in the frame the back key left pin mode, so other screens do not
    // act on the same press.
    public static bool ConsumedEscapeThisFrame()
    {
        return consumedEscapeFrame == Time.frameCount;
    }

    public static void EnterPinMode()
    {
        if (pinMode) return;
        pinMode = true;
    }

    public static void ExitPinMode()
    {
        if (!pinMode) return;
        pinMode = false;
        // Recorded for BlocksClicks, so the press that ended pin mode is swallowed in the same
        // frame.
        exitedFrame = Time.frameCount;
        TooltipManager._instance?.HideTooltip();
        bool hoveringStoreUI = StoreUIManager.Instance != null && StoreUIManager.Instance.hoveringStoreUI;
        // The item tooltip handler is re-enabled only when the cursor is off the store UI.
        if (!hoveringStoreUI)
        {
            ItemTooltipHandler.current?.Enable();
        }
    }

    public static void HandleInput()
    {
        if (!pinMode)
        {
            // Pin mode cannot be entered while either of these reports busy.
            if (MachineStorageCoordinator.IsBusy || HopperHelper.IsBusy) return;
            if (KeyBindHelper.GetKeyDown(KeyBindHelper.PIN_MODE))
            {
                EnterPinMode();
            }
            return;
        }

        // Back is checked first, and only this exit marks the escape as consumed. Leaving with the
        // pin key or secondary click does not.
        if (KeyBindHelper.GetBackDown())
        {
            consumedEscapeFrame = Time.frameCount;
            ExitPinMode();
            return;
        }

        if (KeyBindHelper.GetKeyDown(KeyBindHelper.PIN_MODE) || KeyBindHelper.GetKeyDown(KeyBindHelper.SECONDARY_CLICK))
        {
            ExitPinMode();
            return;
        }

        // Done every frame in pin mode, so the pin hint replaces the normal item tooltip.
        ItemTooltipHandler.current?.Disable();
        GameItem hovered = HoveredStoreItem();
        string message;
        bool mayToggle = PinVerdict(hovered, out message);
        TooltipManager._instance?.SetAndShowTooltip(message);

        // The raw left click, which the rebinding code never lets the player assign.
        if (!Input.GetMouseButtonDown(0)) return;
        // A click on an item that may not be pinned does nothing. Its hint already says so.
        if (hovered == null || !mayToggle) return;
        TogglePinned(hovered);
    }

    // The item under the cursor, or null while the cursor is over the store UI.
    static GameItem HoveredStoreItem()
    {
        if (StoreUIManager.Instance != null && StoreUIManager.Instance.hoveringStoreUI)
        {
            return null;
        }
        return RenderHandler.RaycastElement<GameItem>(Input.mousePosition, null);
    }

    // The hint for the hovered item, and whether clicking it toggles its pin.
    static bool PinVerdict(GameItem hit, out string message)
    {
        if (hit == null)
        {
            message = LocHelper.GetLocalizedMechanic("mech_pin_mode_hint");
            return false;
        }

        string itemName = RichTextBuilder.Color(hit.GetDisplayName(true), RenderHandler.ColorPalette.LightOrange);
        if (!MayPin(hit))
        {
            message = LocHelper.GetLocalizedMechanic("mech_pin_cant_pin", itemName);
            return false;
        }

        message = IsPinned(hit)
            ? LocHelper.GetLocalizedMechanic("mech_pin_click_unpin", itemName)
            : LocHelper.GetLocalizedMechanic("mech_pin_click_pin", itemName);
        return true;
    }
}
