/*
 * Tracks the lock state of container items through tags. InitLockedContainerItem marks an item as
 * a locked supply crate with a lock ID, LoadLockedContainer reapplies the saved state, and
 * TryOpenLock checks a key's lock ID before UnlockContainer clears the lock. Locking hides the
 * content window, tags each child as behind the lock and refuses every addition. Unlocking
 * reverses those tags, drops the crate type and installs a filter on what may be added.
 * LOCK_STATUS is the shared flag, where true means locked.
 */
using System;

public class LockHelper
{
    public const string LOCKED_CONTAINER_TAG = "LOCKED_CONTAINER_TAG";

    public const string LOCK_ID = "LOCK_ID";
    public const string LOCK_STATUS = "LOCK_STATUS";
    public const string LOCK_ID_SEC = "LOCK_ID_SEC";
    public const string LOCK_ID_COMMAND = "LOCK_ID_COMMAND";
    public const string LOCK_ID_MED = "LOCK_ID_MED";
    public const string LOCK_ID_SUP = "LOCK_ID_SUP";
    public const string LOCK_ID_SER = "LOCK_ID_SER";
    public const string LOCK_ID_SCI = "LOCK_ID_SCI";
    public const string LOCK_ID_ENG = "LOCK_ID_ENG";

    public const string ITEM_BEHIND_LOCK_TAG = "ITEM_BEHIND_LOCK_TAG";

    public static void InitLockedContainerItem(GameItem gameItem, string lockId, GameInventory gameInventory)
    {
        gameItem.EnableTag(LOCKED_CONTAINER_TAG);
        // GetLock and CanOpenLock compare a key's lock ID against this stored string.
        gameItem.ModifyTag(LOCK_ID, (state) => state.Enable().SetString(lockId));
        gameItem.EnableTag("CONTAINER_TAG");
        // New crates start locked; IsCurrentlyLocked and the tooltip read this flag.
        gameItem.ModifyTag(LOCK_STATUS, (state) => state.Enable().SetBool(true));
        gameItem.SetGameItemType("SUPPLY_CRATE");
        MetaHelper.SetIgnoreChildValue(gameItem);
    }

    public static void CreateLockerContainerTooltip(RichTextBuilder builder, GameItem item)
    {
        // Adds a line only while the crate is still locked; an unlocked crate adds nothing.
        if (item.IsTag(LockHelper.LOCKED_CONTAINER_TAG) && item.GetTagReadonly(LockHelper.LOCK_STATUS).GetBool())
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_lock_locked"), true, RenderHandler.ColorPalette.LightRed, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        }
    }

    public static void LockUpContainer(GameItem gameItem)
    {
        // Without a content window the tags stay as they are, but nothing is hidden or blocked.
        if (gameItem.contentWindow == null) return;
        LockHelper.SetChildBehindLock(gameItem);
        gameItem.contentWindow.Hide();
        // The add filter below always returns false; UnlockContainer replaces it when the crate
        // opens.
        gameItem.contentWindow.isLocked = true;
        ((GameGridInventory)gameItem.contentWindow.child).mayInventoryAddItemFunc = (_, _) => false;
    }

    public static void LoadLockedContainer(GameItem gameItem)
    {
        if (gameItem.IsTag(LockHelper.LOCKED_CONTAINER_TAG))
        {
            // A crate saved as unlocked goes through UnlockContainer with force, restoring the
            // opened look without rolling new contents.
            if (gameItem.GetTagReadonly(LockHelper.LOCK_STATUS).GetBool())
            {
                LockUpContainer(gameItem);
            }
            else LockHelper.UnlockContainer(gameItem, true);
        }
    }

    public static void UnlockContainer(GameItem item, bool force = false)
    {
        // force lets an already-unlocked crate pass this check; the non-short-circuit | evaluates
        // both sides.
        if (item.IsTag(LockHelper.LOCKED_CONTAINER_TAG) && (item.GetTagReadonly(LockHelper.LOCK_STATUS).GetBool() | force))
        {
            item.ModifyTag(LockHelper.LOCK_STATUS, (state) => state.Enable().SetBool(false));
            // The opened sprite is the same path with "_u" appended, for example "crate" becomes
            // "crate_u".
            if (item.IsTag("SUPPLY_CRATE")) item.SetSpriteAndShape(item.spriteAtlasPath, item.spritePath + "_u");
            item.RemoveGameItemType("SUPPLY_CRATE");
            item.EnableTag("IMPORTANT_TAG", false);
            item.onUnlockedFunc?.Invoke(item);
            if (item.contentWindow != null)
            {
                // Rolling new contents for a crate being opened for the first time; refreshing a saved
                // unlocked crate (force) must keep its saved contents instead of rolling again
                if (!force)
                {
                    PreBuiltItemHelper.TryRefillForBetterLuck(item);
                }
                PreBuiltItemHelper.MarkCrateScanned(item);
                LockHelper.DisableChildBehindLock(item);
                item.unitValue = 15;
                ContrabandHelper.RemoveContrabandStatus(item);
                StolenHelper.RemoveStolenStatus(item);
                MetaHelper.RemoveIgnoreChildValue(item);
                // Strips the localized sealed marker in parentheses from the name, for example
                // "Crate (Sealed)" becomes "Crate".
                item.name = item.name.Replace("(" + LocHelper.GetLocalizedMechanic("mech_lock_sealed") + ")", "").Trim();
                item.contentWindow.isLocked = false;
                if (item.contentWindow.child != null && item.contentWindow.child is GameInventory)
                {
                    (item.contentWindow.child as GameInventory).mayInventoryAddItemFunc = (addedItem, inv) =>
                    {
                        // Unowned items (e.g. ones already sold) cannot be put back into crates;
                        // this would otherwise mark them as being owned prematurely (multiplying money for the player)
                        if (!GeneralHelper.IsItemOwned(addedItem))
                            return false;

                        // Nested containers are accepted only if ContainerHelper counts them as
                        // storable packages.
                        if (addedItem.IsTag("BACKPACK_TAG") || addedItem.IsTag("CONTAINER_TAG") || addedItem.IsTag(LockHelper.LOCKED_CONTAINER_TAG))
                        {
                            if (!ContainerHelper.IsStorablePackage(addedItem))
                                return false;
                        }
                        if (addedItem.IsTag("STORAGE"))
                            return false;

                        return true;
                    };
                }
            }
        }
    }

    public static bool IsLockedContainer(GameItem item)
    {
        // An unowned item with the tag does not count, so IsCurrentlyLocked is false for it and
        // TryOpenLock ignores it.
        if (GeneralHelper.IsItemOwned(item) && item.IsTag(LockHelper.LOCKED_CONTAINER_TAG))
            return true;
        return false;
    }

    public static bool IsCurrentlyLocked(GameItem item)
    {
        if (!IsLockedContainer(item))
            return false;

        return item.GetTagReadonly(LockHelper.LOCK_STATUS).GetBool();
    }

    public static string GetLock(GameItem item)
    {
        if (item.IsTag(LockHelper.LOCKED_CONTAINER_TAG))
        {
            return item.GetTagReadonly(LOCK_ID).GetString();
        }
        return "";
    }

    public static bool CanOpenLock(GameItem box, string keyLockId)
    {
        // A LOCK_ID_COMMAND key opens any crate, whatever its own lock ID.
        if (keyLockId.Equals(LockHelper.LOCK_ID_COMMAND))
            return true;
        if (LockHelper.GetLock(box).Equals(keyLockId))
            return true;
        return false;
    }

    public static void TryOpenLock(GameItem key, GameItem box, string keyLockId)
    {
        // On a crate that is already open or unowned the key is kept and no sound plays.
        if (!IsCurrentlyLocked(box))
            return;

        if (CanOpenLock(box, keyLockId))
        {
            EmporiumAudioPlayer.Instance.audioClickClick.Play();
            // The key is consumed only when it fits; a wrong key just plays the negative beep.
            key.Destroy();
            UnlockContainer(box);
        }
        else
            EmporiumAudioPlayer.Instance.audioNegativeTwoBeep.Play();
    }

    public static void SetChildBehindLock(GameItem gameItem)
    {
        // Reads the first child of the content window as the inventory holding the crate's items.
        foreach (GameItem childItem in ((GameInventory)gameItem.contentWindow.children[0]).childItems)
        {
            childItem.EnableTag(ITEM_BEHIND_LOCK_TAG);
        }
    }

    public static void DisableChildBehindLock(GameItem gameItem)
    {
        foreach (GameItem childItem in ((GameInventory)gameItem.contentWindow.children[0]).childItems)
        {
            childItem.DisableTag(ITEM_BEHIND_LOCK_TAG);
        }
    }
}
