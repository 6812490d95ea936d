/*
 * Stores lock and key data in item tags and matches keys to locked containers.
 * InitSecuredContainer records a container's lock type, difficulty and optional company, and may
 * lock its content window. InitKey tags a key the same way and wires its targeting callbacks to
 * CanUnlock and TryUnlock, so using the key on an item attempts an unlock. TryUnlock reruns
 * CanUnlock, spends one durability if the key tracks it, then unlocks the content window. The
 * tooltip builders read the same tags back.
 */
using System;
using System.Text;
using RNGNeeds;
using UnityEngine;

public class SecuredContainerHelper
{
    public const string LOCK_TYPE = "LOCK_TYPE";
    public const string UNLOCK_TYPE = "UNLOCK_TYPE";
    public const string UNLOCK_BREACHING = "UNLOCK_BREACHING";
    public const string UNLOCK_DURABILITY = "UNLOCK_DURABILITY";
    public const string LOCK_TYPE_MECHANICAL = "LOCK_TYPE_MECHANICAL";

    public const string LOCK_TYPE_ELECTRONIC = "LOCK_TYPE_ELECTRONIC";

    public const string LOCK_DIFFICULTY = "LOCK_DIFFICULTY";
    public const string LOCK_COMPANY_ACCESS = "LOCK_COMPANY_ACCESS";

    public static void InitSecuredContainer(GameItem item, string lockType, int difficulty, bool startLocked = true, string company = "none")
    {
        // The window is locked only when startLocked is true; the tags are written either way.
        if (startLocked)
        {
            item.contentWindow.Lock();
        }

        item.ModifyTag(LOCK_DIFFICULTY, (TagState state) =>
        {
            state.Enable().SetInt(difficulty);
        });

        item.ModifyTag(LOCK_TYPE, (TagState state) =>
        {
            state.Enable().SetString(lockType);
        });

        // A company of "none" leaves the company tag and the manufacturer unset on the container.
        if (!company.Equals("none"))
        {
            item.ModifyTag(LOCK_COMPANY_ACCESS, (TagState state) =>
            {
                state.Enable().SetString(company);
            });
            item.EnableManufacturer(company);
        }
    }

    /// <summary>
    /// Unlike a container, a key always gets a company tag, even when it is "none". A durability of
    /// -1 means no durability tag is written, so the key never wears out.
    /// </summary>
    public static void InitKey(GameItem item, string unlockType, int difficulty, bool isBreaching, string company = "none", int durability = -1)
    {
        item.ModifyTag(LOCK_DIFFICULTY, (TagState state) =>
        {
            state.Enable().SetInt(difficulty);
        });

        item.ModifyTag(UNLOCK_TYPE, (TagState state) =>
        {
            state.Enable().SetString(unlockType);
        });

        item.ModifyTag(LOCK_COMPANY_ACCESS, (TagState state) =>
        {
            state.Enable().SetString(company);
        });

        item.ModifyTag(UNLOCK_BREACHING, (TagState state) =>
        {
            state.Enable().SetBool(isBreaching);
        });

        if (durability != -1)
        {
            item.ModifyTag(UNLOCK_DURABILITY, (TagState state) =>
            {
                state.Enable().SetInt(durability);
            });
        }

        // Keys are always allowed to select slot items.
        item.maySelectSlotItemFunc = (GameItem it, GameInventory inv, SlotMarker s) => true;
        item.canSelectSlotItemFunc = (GameItem d, GameInventory inv, SlotMarker s) => true;

        // The callbacks receive the key first and the target second, while CanUnlock and TryUnlock
        // take the container first, hence the swapped arguments.
        item.mayThisTargetItemFunc += (GameItem s, GameItem t) => { return CanUnlock(t, s); };
        item.canThisTargetItemFunc += (GameItem s, GameItem t) => { return CanUnlock(t, s); };

        item.onThisTargetItemFunc += (GameItem s, GameItem t) => { TryUnlock(t, s); };

        if (!company.Equals("none"))
        item.EnableManufacturer(company);
    }

    /// <summary>
    /// A key opens a container when all of these hold: the container has a lock, the key is not out
    /// of durability, the lock types match exactly, the key's difficulty is at least the
    /// container's, and either the key is breaching or the companies match. For example, a
    /// difficulty 3 key opens a difficulty 2 lock but not a difficulty 4 lock.
    /// </summary>
    public static bool CanUnlock(GameItem container, GameItem key)
    {
        if (!container.IsTag(LOCK_TYPE))
        {
            return false;
        }

        string keyLockType = key.GetTagReadonly(UNLOCK_TYPE).GetString();
        int keyDifficulty = key.GetTagReadonly(LOCK_DIFFICULTY).GetInt();
        string keyCompany = key.GetTagReadonly(LOCK_COMPANY_ACCESS).GetString();
        bool keyIsBreaching = key.GetTagReadonly(UNLOCK_BREACHING).GetBool();
        int keyDurability = key.GetTagReadonly(UNLOCK_DURABILITY).GetInt();

        string containerLockType = container.GetTagReadonly(LOCK_TYPE).GetString();
        int containerDifficulty = container.GetTagReadonly(LOCK_DIFFICULTY).GetInt();
        string containerCompany = container.GetTagReadonly(LOCK_COMPANY_ACCESS).GetString();

        // Durability counts only when its tag is enabled, so keys created with -1 skip this check.
        if (key.IsTag(UNLOCK_DURABILITY) && keyDurability < 0)
        {
            return false;
        }
        if (!keyLockType.Equals(containerLockType))
        {
            return false;
        }

        if (keyDifficulty < containerDifficulty)
        {
            return false;
        }

        // A breaching key ignores the company entirely.
        if (!keyIsBreaching && !keyCompany.Equals(containerCompany))
        {
            return false;
        }

        return true;
    }
    
    public static bool TryUnlock(GameItem container, GameItem key)
    {
        if (CanUnlock(container, key))
        {
            // Durability is spent before the unlock: a key at 1 drops to 0 and is destroyed, while
            // a key at 3 is stored as 2. The container still unlocks after its key is destroyed.
            if (key.IsTag(UNLOCK_DURABILITY))
            {
                int keyDurability = key.GetTagReadonly(UNLOCK_DURABILITY).GetInt() - 1;

                if (keyDurability <= 0)
                {
                    key.Destroy();
                }
                else
                {
                    key.ModifyTag(UNLOCK_DURABILITY, (TagState state) =>
                    {
                        state.Enable().SetInt(keyDurability);
                    });
                }
            }

            container.contentWindow.Unlock();
            return true;
        }

        return false;
    }

    public static void CreateSecuredContainerToolTip(RichTextBuilder builder, GameItem container)
    {
        if (container.IsTag(LOCK_TYPE))
        {
            string lockType = container.GetTagReadonly(LOCK_TYPE).GetString();
            int difficulty = container.GetTagReadonly(LOCK_DIFFICULTY).GetInt();
            string company = container.GetTagReadonly(LOCK_COMPANY_ACCESS).GetString();

            builder.AddLine("Required Access Level: " + difficulty, true, RenderHandler.ColorPalette.LightCyan);
            // Any lock type other than electronic is shown as mechanical.
            if (lockType.Equals(LOCK_TYPE_ELECTRONIC))
            {
                builder.AddLine("Electronic Lock", true, RenderHandler.ColorPalette.LightCyan);
            }
            else
            {
                builder.AddLine("Mechanical Lock", true, RenderHandler.ColorPalette.LightCyan);
            }

            // The locked or unlocked line is left out for items without a content window.
            if (container.contentWindow != null)
            {
                if (container.contentWindow.isLocked)
                {
                    builder.AddLine("Locked", true, RenderHandler.ColorPalette.LightRed);
                }
                else
                {
                    builder.AddLine("Unlocked", true, RenderHandler.ColorPalette.LightGreen);
                }
            }
        }
    }

    public static void CreateKeyItemTip(RichTextBuilder builder, GameItem key)
    {
        if (key.IsTag(UNLOCK_TYPE))
        {
            string lockType = key.GetTagReadonly(UNLOCK_TYPE).GetString();
            int difficulty = key.GetTagReadonly(LOCK_DIFFICULTY).GetInt();
            string company = key.GetTagReadonly(LOCK_COMPANY_ACCESS).GetString();
            bool isBreaching = key.GetTagReadonly(UNLOCK_BREACHING).GetBool();
            int durability = key.GetTagReadonly(UNLOCK_DURABILITY).GetInt();

            // Durability is the only line shown, and only for keys whose durability tag is
            // enabled, so keys with unlimited use add nothing.
            if (key.IsTag(UNLOCK_DURABILITY))
            {
                builder.AddLine("Durability: " + durability, true, RenderHandler.ColorPalette.LightCyan);
            }
        }
    }
}
