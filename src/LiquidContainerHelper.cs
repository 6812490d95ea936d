/*
 * Stores a liquid level on game items through three tags (current amount, capacity and an
 * auto-drink flag) and moves that amount between containers, characters and the whole party.
 * InitLiquidContainerItem writes the tags and installs the item's interaction delegates. Those
 * delegates send toggling to the auto-drink flag, targeting another container to TransferLiquid,
 * and activation to SplitWater. Every other method reads and rewrites the same current-amount tag,
 * so the tags must be set up before any of them runs on an item. Drinking raises a character's
 * currentThirst toward maxThirst.
 */
using System.Collections.Generic;
using UnityEngine;

public class LiquidContainerHelper
{
    /// <summary>
    /// Default capacity when InitLiquidContainerItem is called without one; a container that starts
    /// full holds this amount.
    /// </summary>
    public const int LIQUID_CONTAINER_CAPACITY = 500;

    public const string LIQUID_CONTAINER_TAG = "LIQUID_CONTAINER_TAG";

    public const string LIQUID_CONTAINER_CURRENT = "LIQUID_CONTAINER_CURRENT";
    public const string LIQUID_CONTAINER_MAX = "LIQUID_CONTAINER_MAX";
    public const string LIQUID_CONTAINER_SIPPING = "LIQUID_CONTAINER_SIPPING";

    /// <summary>
    /// Must run before the other methods touch the item, since they read LIQUID_CONTAINER_CURRENT
    /// and LIQUID_CONTAINER_MAX without setting them. The capacity fills the maximum, and also the
    /// current amount when isStartFull is true; otherwise the container starts empty. The
    /// auto-drink flag always starts off.
    /// </summary>
    public static void InitLiquidContainerItem(GameItem item, int capacity = LIQUID_CONTAINER_CAPACITY, bool isStartFull = true)
    {
        item.SetGameItemType("WATER");
        item.EnableTag(LIQUID_CONTAINER_TAG);

        item.ModifyTag(LIQUID_CONTAINER_MAX, delegate (TagState state)
        {
            state.Enable().SetInt(capacity);
        });

        if (isStartFull)
        {
            item.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state)
            {
                state.Enable().SetInt(capacity);
            });
        }
        else
        {
            item.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state)
            {
                state.Enable().SetInt(0);
            });
        }

        item.ModifyTag(LIQUID_CONTAINER_SIPPING, delegate (TagState state)
        {
            state.Enable().SetBool(false);
        });

        // Toggling is always allowed; the toggle handler below flips the auto-drink flag that
        // CheckLiquidContainers filters on.
        item.mayToggleSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;

        item.canToggleSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;

        // Activation is gated through CanSplitWater, which returns true for every item, so
        // activation is always allowed.
        item.mayActivateSlotItemFunc = (GameItem s, GameInventory _, SlotMarker _) => CanSplitWater(s);

        item.canActivateSlotItemFunc = (GameItem s, GameInventory _, SlotMarker _) => CanSplitWater(s);

        item.onToggleSlotItemFunc = delegate (GameItem d, GameInventory inventory, SlotMarker _)
        {
            // The flag is read before it is modified so the new value is the inverse of the stored
            // one; e.g. false becomes true and the tooltip then shows On.
            bool newSipping = !d.GetTagReadonly(LIQUID_CONTAINER_SIPPING).GetBool();

            d.ModifyTag(LIQUID_CONTAINER_SIPPING, delegate (TagState state)
            {
                state.Enable().SetBool(newSipping);
            });
        };

        // These three use += so they are appended to any targeting handlers the item already has,
        // unlike the slot handlers, which replace theirs. Targeting is only offered toward other
        // liquid containers.
        item.mayThisTargetItemFunc += delegate (GameItem s, GameItem t)
        {
            return t.IsTag(LIQUID_CONTAINER_TAG);
        };

        item.canThisTargetItemFunc += delegate (GameItem s, GameItem t)
        {
            return t.IsTag(LIQUID_CONTAINER_TAG);
        };

        item.onThisTargetItemFunc += delegate (GameItem s, GameItem t)
        {
            if (t.IsTag(LIQUID_CONTAINER_TAG))
            {
                // Argument order matters: the targeted item t receives, and this item s pours into
                // it.
                TransferLiquid(t, s);
            }
        };

        item.maySelectSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => true;

        item.canSelectSlotItemFunc = (GameItem e, GameInventory _, SlotMarker _) => true;

        AudioHelper.InitDrinkableAudio(item);

        // Activating the item shares its contents across the current party through SplitWater.
        item.onActivateSlotItemFunc = delegate (GameItem s, GameInventory inv, SlotMarker _)
        {
            SplitWater(s);
        };
    }

    /// <summary>
    /// Adds a water bar, the numeric current/max and the auto-drink state to a tooltip;
    /// non-container items add nothing. Example: 300 of 500 gives a bar at 0.6 and the text
    /// (300/500).
    /// </summary>
    public static void CreateLiquidContainerToolTip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(LIQUID_CONTAINER_TAG))
        {
            int current_storage = item.GetTagReadonly(LIQUID_CONTAINER_CURRENT).GetInt();
            int max_storage = item.GetTagReadonly(LIQUID_CONTAINER_MAX).GetInt();

            builder.AddLine("Water: ");
            // The float cast prevents integer division, which would give 0 for any partly filled
            // container.
            builder.AddProgressBar(current_storage / (float)max_storage, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan);
            builder.AddLine("(" + current_storage.ToString() + "/" + max_storage.ToString() + ")", true, RenderHandler.ColorPalette.LightCyan);

            bool sipping = item.GetTagReadonly(LIQUID_CONTAINER_SIPPING).GetBool();

            RenderHandler.ColorPalette color = RenderHandler.ColorPalette.LightCyan;

            string sipping_text = "Auto Drink When Carried: On";

            if (!sipping)
            {
                sipping_text = "Auto Drink When Carried: Off";
                color = RenderHandler.ColorPalette.Red;
            }

            builder.AddLine(" ");
            builder.AddLine(sipping_text, true, color);
            builder.AddLine(" ");
        } 
    }

    /// <summary>
    /// Adds volume and clamps it to the capacity, discarding the excess: 450 plus 100 with a
    /// maximum of 500 stores 500. Items without the container tag are left unchanged.
    /// </summary>
    public static void AddLiquid(GameItem item, int volume)
    {
        if (item.IsTag(LIQUID_CONTAINER_TAG))
        {
            int current_storage = item.GetTagReadonly(LIQUID_CONTAINER_CURRENT).GetInt();
            int max_storage = item.GetTagReadonly(LIQUID_CONTAINER_MAX).GetInt();

            int newVol = current_storage + volume;

            if (newVol > max_storage)
            {
                newVol = max_storage;
            }

            item.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state)
            {
                state.SetInt(newVol);
            });
        }
    }

    /// <summary>
    /// Pours from sourceItem into targetItem until the source is empty or the target is full, and
    /// only when both carry the container tag. Another trace: source 400 and target 200 of 500, so
    /// 300 can be received; 400 is not less than 300, so the target becomes 500 and the source 100.
    /// When the two amounts are equal, the else branch runs and has the same effect as emptying the
    /// source.
    /// </summary>
    public static void TransferLiquid(GameItem targetItem, GameItem sourceItem)
    {
        if (targetItem.IsTag(LIQUID_CONTAINER_TAG) && sourceItem.IsTag(LIQUID_CONTAINER_TAG))
        {
            int source_current_storage = sourceItem.GetTagReadonly(LIQUID_CONTAINER_CURRENT).GetInt(); //300
            int source_max_storage = sourceItem.GetTagReadonly(LIQUID_CONTAINER_MAX).GetInt();
            int source_can_give_amount = source_current_storage; //300

            int target_current_storage = targetItem.GetTagReadonly(LIQUID_CONTAINER_CURRENT).GetInt(); //200
            int target_max_storage = targetItem.GetTagReadonly(LIQUID_CONTAINER_MAX).GetInt(); //500
            int target_can_receive_amount = target_max_storage - target_current_storage; // 500 - 200 = 300

            if (source_can_give_amount < target_can_receive_amount)
            {
                targetItem.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state) //give all water to target + target storage
                {
                    state.SetInt(source_can_give_amount + target_current_storage);
                });

                sourceItem.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state) //remove all its water
                {
                    state.SetInt(0);
                });
            }
            else
            {
                targetItem.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state) //give water to target until its full
                {
                    state.SetInt(target_can_receive_amount + target_current_storage);
                });

                sourceItem.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state) //remove given water
                {
                    state.SetInt(source_current_storage - target_can_receive_amount);
                });
            }
        }
    }

    /// <summary>
    /// Pair this with RemoveVolume: that method clamps at zero and does not check the tag, so
    /// callers that need an exact withdrawal should check here first.
    /// </summary>
    public static bool CanRemoveVolume(GameItem sourceItem, int volume)
    {
        if (!sourceItem.IsTag(LIQUID_CONTAINER_TAG))
            return false;
        else if (sourceItem.GetTagReadonly(LIQUID_CONTAINER_CURRENT).GetInt() >= volume)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Subtracts volume but stops at zero: removing 80 from 50 stores 0.
    /// </summary>
    public static void RemoveVolume(GameItem sourceItem, int volume)
    {
        int current_storage = sourceItem.GetTagReadonly(LIQUID_CONTAINER_CURRENT).GetInt();
        int new_volume = current_storage - volume;

        if (new_volume < 0)
        {
            new_volume = 0;
        }

        sourceItem.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state) //remove given volume
        {
            state.SetInt(new_volume);
        });
    }

    /// <summary>
    /// Drinks only what the character is missing, capped by what the container holds. Example:
    /// maxThirst 1000, currentThirst 700, storage 200; 300 is missing but only 200 is available, so
    /// storage becomes 0 and thirst becomes 900.
    /// </summary>
    public static void DrinkFromContainer(GameItem item, GameCharacterItem GCI)
    {
        int missingHydration = GCI.maxThirst - GCI.currentThirst;
        int current_storage = item.GetTagReadonly(LIQUID_CONTAINER_CURRENT).GetInt();

        if (current_storage < missingHydration)
        {
            missingHydration = current_storage;
        }

        item.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state) //remove drunk water
        {
            state.SetInt(current_storage - missingHydration);
        });
        GCI.currentThirst += missingHydration;
    }

    /// <summary>
    /// Same computation as DrinkFromContainer, used for containers that have auto-drink switched
    /// on.
    /// </summary>
    private static void AutoSipFromContainer(GameItem item, GameCharacterItem GCI)
    {
        int missingHydration = GCI.maxThirst - GCI.currentThirst;
        int current_storage = item.GetTagReadonly(LIQUID_CONTAINER_CURRENT).GetInt();

        if (current_storage < missingHydration)
        {
            missingHydration = current_storage;
        }

        item.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state) //remove drunk water
        {
            state.SetInt(current_storage - missingHydration);
        });
        GCI.currentThirst += missingHydration;
    }

    /// <summary>
    /// Sips from every auto-drink container under the character, in the order the search returns
    /// them. Once one container covers the whole deficit, the missing amount is zero for the rest,
    /// and they keep their water.
    /// </summary>
    public static void CheckLiquidContainers(GameCharacterItem GCI)
    {
        List<GameItem> list = GraphUtils.FindChildrenType<GameItem>(GCI, (GameItem item) => item.IsTag(LIQUID_CONTAINER_TAG) && item.GetTagReadonly(LIQUID_CONTAINER_SIPPING).GetBool(), null);
        foreach (GameItem item2 in list)
        {
            if (item2 != null)
            {
                AutoSipFromContainer(item2, GCI);
            }
        }
    }

    /// <summary>
    /// Uses integer division by 100, so 250 units give 2 and anything under 100 gives 0; untagged
    /// items give 0.
    /// </summary>
    public static int GetLiquidContainerValue(GameItem item)
    {
        if (item.IsTag(LIQUID_CONTAINER_TAG))
        {
            return item.GetTagReadonly(LIQUID_CONTAINER_CURRENT).GetInt() / 100;
        }

        return 0;
    }

    /// <summary>
    /// Splits the whole liquid container to all the group members on equal parts if it's possible to do so without any overflow.
    /// If overflow happens, tries to distribute liquid on equal parts until all liquid has been consumed.
    /// </summary>
    /// <param name="item"></param>
    public static void SplitWater(GameItem item)
    {
        int current_storage = item.GetTagReadonly(LIQUID_CONTAINER_CURRENT).GetInt();
        List<GameCharacterItem> party = MetaHelper.GetCurrentPartyGCI();
        // Integer share per member; e.g. 500 with two members gives 250 each.
        int share = current_storage / party.Count;
        bool canShare = true;

        // An even split needs every member to absorb the full share; one member with less room
        // sends the water to the fallback below.
        foreach (GameCharacterItem gci in party)
        {
            int maxDrink = gci.maxThirst - gci.currentThirst;

            if (share > maxDrink)
            {
                canShare = false;
            }
        }

        if (canShare)
        {
            foreach (GameCharacterItem gci in party)
            {
                gci.currentThirst += share;
            }

            item.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state) //remove all its water
            {
                state.SetInt(0);
            });
        }
        else
        {
            // In the fallback, everyone first gets the share, and any overflow is collected in
            // allWaterLeft; the leftovers then go out one unit per member per round. Trace: 500
            // split between A, missing 100, and B, missing 400. A takes 100 and returns 150, B
            // takes 250, so 150 is left. In each round, A's unit comes straight back and B's is
            // drunk, until B has taken the last 150 and 500 are removed from the container.
            int amountDrunk = 0;
            int allWaterLeft = 0;

            foreach (GameCharacterItem gci in party)
            {
                int waterLeftAfterSip = TryDrinkAmount(gci, share);
                amountDrunk += share - waterLeftAfterSip;
                allWaterLeft += waterLeftAfterSip;
            }
            // Stops once the leftovers are gone or every member is full; a member who is already
            // full returns the unit, leaving allWaterLeft unchanged for that turn.
            while (allWaterLeft > 0 && CanAnyoneDrink(party))
            {
                foreach (GameCharacterItem gci in party)
                {
                    if (allWaterLeft > 0)
                    {
                        int waterLeftAfterSip = TryDrinkAmount(gci, 1);
                        amountDrunk += 1 - waterLeftAfterSip;
                        allWaterLeft = allWaterLeft - 1 + waterLeftAfterSip;
                    }
                }
            }

            // Removes only what was actually drunk, so water that nobody could take stays in the
            // container.
            item.ModifyTag(LIQUID_CONTAINER_CURRENT, delegate (TagState state) //remove drunk water
            {
                state.SetInt(current_storage - amountDrunk);
            });
        }
    }

    public static bool CanSplitWater(GameItem item)
    {
        return true;
    }

    /// <summary>
    /// Tries to make gci drink given amount of liqud. Returns number of liquid that won't be consumed due to hydration overflow.
    /// </summary>
    /// <param name="gci"></param>
    /// <param name="amount">amount of water (thirst)</param>
    /// <returns>intesh amount that was left after consumption</returns>
    public static int TryDrinkAmount(GameCharacterItem gci, int amount)
    {
        // Example: with 30 missing, an amount of 50 fills the character and returns 20, while an
        // amount of 10 raises thirst by 10 and returns 0.
        int missing_hydration = gci.maxThirst - gci.currentThirst;

        if (amount > missing_hydration) //overflow
        {
            int wasted = amount - missing_hydration;
            gci.currentThirst = gci.maxThirst; //fill
            return wasted;
        }
        else //not overflow
        {
            gci.currentThirst = gci.currentThirst + amount;
            return 0;
        }
    }

    /// <summary>
    /// True when at least one member is below maxThirst; SplitWater's fallback loop relies on this
    /// to end once nobody can take more.
    /// </summary>
    public static bool CanAnyoneDrink(List<GameCharacterItem> party)
    {
        foreach (GameCharacterItem gci in party)
        {
            if (gci.currentThirst < gci.maxThirst)
            {
                return true;
            }
        }

        return false;
    }
}
