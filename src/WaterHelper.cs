using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaterHelper
{
    // Tags Keys for Liquid Container
    public const string LIQUID_CONTAINER_CAPACITY = "LIQUID_CONTAINER_CAPACITY";
    public const string LIQUID_CONTAINER_BASE_PRICE_TAG = "LIQUID_CONTAINER_BASE_PRICE_TAG";
    public const string LIQUID_CONTAINER_TAG = "LIQUID_CONTAINER_TAG";
    public const string STRIP_TESTED_TAG = "STRIP_TESTED_TAG";
    public const string FILTER_CONTAINER_TAG = "FILTER_CONTAINER_TAG";
    public const string GRADUATED_CONTAINER_TAG = "GRADUATED_CONTAINER_TAG";
    public const string LAST_SCAN_RESULT_TAG = "LAST_SCAN_RESULT_TAG";
    public const string LIQUID_CONTAINER_DROPPER_TAG = "LIQUID_CONTAINER_DROPPER_TAG";

    private static readonly HashSet<string> WaterBottleIds = new HashSet<string>
    {
        "small_bottled_water",
        "bottled_water",
        "mini_bottle",
        "large_bottled_water",
        "water_jug"
    };

    public static void UpdateWaterBottleSound(GameItem item)
    {
        // Only these bottle identifiers switch sound with the fill level; any other item keeps its
        // sound.
        if (!WaterBottleIds.Contains(item.identifier))
        {
            return;
        }

        // GetCurrentCapacity is a percentage, so anything over 10% full sounds like a full bottle.
        if (GetCurrentCapacity(item) > 10)
        {
            AudioHelper.InitFullPlasticBottle(item);
        }
        else
        {
            AudioHelper.InitEmptyPlasticBottle(item);
        }
    }

    /// <summary>
    /// Sets up an item as a liquid container: tags, zeroed parts, goods type, interaction handlers
    /// and fill sprites. Capacity is given in ml and stored in parts (1 ml = 1000 parts).
    /// </summary>
    public static void InitLiquidContainerItem(GameItem item, int capacityInMl, int basePrice, bool isFilterContainer = false, bool isGraduated = false, bool isDropper = false, bool isTransparentContainer = false, int sheetPage = 3)
    {
        // Declare the tag
        item.EnableTag(LIQUID_CONTAINER_TAG);
        item.ModifyTag(LIQUID_CONTAINER_BASE_PRICE_TAG, state => state.Enable().SetInt(basePrice));

        if (isDropper)
        {
            item.EnableTag(LIQUID_CONTAINER_DROPPER_TAG);
        }

        ChemicalFeedbackHelper.InitChemicalIntentItem(item, ChemicalFeedbackHelper.ChemicalIntent.HYDRATION);
        if (isFilterContainer)
        {
            item.EnableTag(FILTER_CONTAINER_TAG);
        }

        ChemicalHelper.InitContainerTemp(item);

        // The LIQUID_CONTAINER_CAPACITY tag is int, so the ml ceiling is ~2,147,483 ml
        if (capacityInMl > 2147483)
        {
            Debug.LogError("Liquid container capacity " + capacityInMl + " ml exceeds the storage ceiling, clamping to " + 2147483 + " ml: " + item.identifier);
            capacityInMl = 2147483;
        }

        // 2147483 ml * 1000 = 2147483000 parts, which still fits below int.MaxValue (2147483647).
        int capacityInParts = capacityInMl * 1000;
        item.ModifyTag(LIQUID_CONTAINER_CAPACITY, state => state.Enable().SetInt(capacityInParts));
        if (isGraduated)
        {
            item.EnableTag(GRADUATED_CONTAINER_TAG);
        }
        else
        {
            item.DisableTag(GRADUATED_CONTAINER_TAG);
        }

        foreach (Liquid l in Liquid.Liquids)
        {
            // Every liquid part starts enabled at 0, so the read loops over Liquid.Liquids always
            // find a value.
            item.ModifyTag(l.currentPart, state => state.Enable().SetInt(0));
        }

        UpdateContainerGoodType(item);

        // CanSelect will fire on hovering which will cause NullPointerException when trying to get the purity, so override the Function
        item.maySelectSlotItemFunc = (GameItem f, GameInventory t, SlotMarker s) =>
        {
            return CanUseWaterContainer(f);
        };
        item.canSelectSlotItemFunc = (GameItem g, GameInventory t, SlotMarker s) =>
        {
            return CanUseWaterContainer(g);
        };

        // Overrides the giving and receiving of the liquid
        item.mayThisTargetItemFunc += (GameItem s, GameItem t) =>
        {
            // A pour is offered to another usable liquid container, to a drain only when the
            // source holds liquid, and to a faucet at any time. The owner check is on both items.
            return (t.IsTag(LIQUID_CONTAINER_TAG) && CanUseWaterContainer(t) && CanUseWaterContainer(s)) || (IsDrain(t) && CanUseWaterContainer(s) && !IsEmpty(s)) || (IsFaucet(t) && CanUseWaterContainer(s));
        };
        item.canThisTargetItemFunc += (GameItem s, GameItem t) =>
        {
            return (t.IsTag(LIQUID_CONTAINER_TAG) && CanUseWaterContainer(t) && CanUseWaterContainer(s)) || (IsDrain(t) && CanUseWaterContainer(s) && !IsEmpty(s)) || (IsFaucet(t) && CanUseWaterContainer(s));
        };
        item.onThisTargetItemFunc += (GameItem s, GameItem t) =>
        {
            if (t.IsTag(LIQUID_CONTAINER_TAG))
            {
                if (!isDropper)
                {
                    if (!IsEmpty(s))
                    {
                        // If this is a water pitcher being used, play the water filter sound instead of the pouring sound
                        if (s.identifier.Equals("water_pitcher"))
                        {
                            AudioHelper.UseWaterFilter();
                        }
                        else
                        {
                            AudioHelper.PourWater();
                        }
                    }
                    TransferLiquid(s, t);

                    // Both sounds are refreshed because both fill levels changed, and the bottle
                    // sound depends on the fill percentage.
                    UpdateWaterBottleSound(s);
                    UpdateWaterBottleSound(t);
                }
                else
                {

                    // An empty dropper draws from the target, otherwise it drops its contents into the target
                    int beforeVolume = GetTotalVolume(s);
                    if (IsEmpty(s))
                    {
                        // Drawing is the reverse transfer, so it is limited by the dropper's free
                        // space.
                        TransferLiquid(t, s);
                        UpdateWaterBottleSound(t);
                        UpdateWaterBottleSound(s);
                        if (GetTotalVolume(s) > beforeVolume) AudioHelper.DropperDraw();
                    }
                    else
                    {
                        TransferLiquid(s, t);
                        UpdateWaterBottleSound(s);
                        UpdateWaterBottleSound(t);
                        if (GetTotalVolume(s) < beforeVolume) AudioHelper.DropperDrop();
                    }
                }
            }
            else
            {
                if (IsDrain(t))
                {
                    EmptyContainer(s);
                    AudioHelper.DumpWater();
                    UpdateWaterBottleSound(s);
                }
                else if(IsFaucet(t))
                {
                    // The rustwater tap is checked first, so with both taps unlocked the faucet
                    // gives rustwater. Without either tap nothing is poured.
                    if (NetworkUpgrade.GetUpgradeById("RUSTWATER_TAP").IsUnlocked())
                    {
                        AudioHelper.UseFaucet();
                        // The purity range is today's value at both ends, so every fill matches
                        // it. Grade 1 only picks the contaminant mix here, and 9999999 parts is
                        // clamped to the free space.
                        AddWater(s, 1, 9999999, true, StoreStation.Instance.todayRustwaterPurity, StoreStation.Instance.todayRustwaterPurity);
                        UpdateWaterBottleSound(s);
                    }
                    else if (NetworkUpgrade.GetUpgradeById("GUTTERFLOW_TAP").IsUnlocked())
                    {
                        AudioHelper.UseFaucet();
                        AddWater(s, 1, 9999999, true, StoreStation.Instance.todayGutterflowPurity, StoreStation.Instance.todayGutterflowPurity);
                        UpdateWaterBottleSound(s);
                    }
                }
            }
        };
        ChemicalHelper.InitContainerTempFunction(item);
        WaterFeatureHelper.InitWaterFeature(item);
        // Overrides the sprite (containter fill)
        if (isDropper)
        {
            item.getItemSpriteModifierForItemFunc = (GameItem gameItem) =>
            {
                int capacity = GetCurrentCapacity(gameItem);
                // An empty container shows no fill layer.
                if (capacity == 0)
                {
                    return null;
                }
                else
                {
                    SpriteHelper.MapCapacity(capacity);
                }
                string path = gameItem.spritePath;
                List<ItemSpriteModifier> mods = new List<ItemSpriteModifier>();

                string liquidColorHex = GetLiquidContainerColor(gameItem);
                mods.Add(new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/water_container" + 3, path + "_" + Liquid.GetColorBase(liquidColorHex)), new Vector2(0f, 0f), 0, false, 0, false, MetaHelper.HexToColor(liquidColorHex)));
                return mods;
            };
        }
        else if (isTransparentContainer)
        {
            item.getItemSpriteModifierForItemFunc = (GameItem gameItem) =>
            {
                int capacity = GetCurrentCapacity(gameItem);
                if (capacity == 0)
                {
                    return null;
                }
                // The fill state picks a sprite from the same map the other containers use.
                string capacityState = SpriteHelper.MapCapacity(capacity);
                string path = gameItem.spritePath;
                List<ItemSpriteModifier> mods = new List<ItemSpriteModifier>();
                string liquidColorHex = GetLiquidContainerColor(gameItem);
                // Two layers: the liquid, tinted with the mixed colour, then the highlight for the
                // same fill state with the default colour.
                mods.Add(new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/water_container" + sheetPage, path + "_" + Liquid.GetColorBase(liquidColorHex) + "_" + capacityState), new Vector2(0f, 0f), 0, false, 0, false, MetaHelper.HexToColor(liquidColorHex)));
                mods.Add(new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/water_container" + sheetPage, path + "_hl_" + capacityState), new Vector2(0f, 0f), 0, false, 0, false, default(Color)));
                return mods;

            };
        }
        UpdateWaterBottleSound(item);

    }

    // Proportional split: each part gets floor(parts[i] * amount / totalVolume),
    // then any rounding remainder is handed out largest-fraction-remainder first.
    public static int[] SplitProportionally(int[] parts, int amount)
    {
        int[] transferred = new int[parts.Length];
        long totalVolume = 0;

        foreach (int p in parts)
        {
            if (p > 0) totalVolume += p;
        }

        if (totalVolume <= 0 || amount <= 0) return transferred;

        // Source holds no more than the request, pour everything out
        if (amount >= totalVolume)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                transferred[i] = Math.Max(0, parts[i]);
            }
            return transferred;
        }

        long[] remainders = new long[parts.Length];
        long transferredTotal = 0;
        for(int i = 0; i < parts.Length; i++)
        {
            if(parts[i] > 0)
            {
                // The product is taken in long because parts[i] * amount can pass int.MaxValue
                // when both are container-sized part counts.
                long numerator = (long)parts[i] * amount;
                transferred[i] = (int)(numerator / totalVolume);
                remainders[i] = numerator % totalVolume;
                transferredTotal += transferred[i];
            }
        }

        // Rounding remainder still to be handed out
        long leftover = amount - transferredTotal;
        // fraction = remainder / totalVolume, equivalent comparison over the shared denominator
        int[] byFraction = Enumerable.Range(0, parts.Length)
            .Where(i => remainders[i] > 0)
            .OrderByDescending(i => remainders[i])
            .ThenByDescending(i => parts[i]) // tie-break: larger component wins
            .ToArray();

        for (int i = 0; i < byFraction.Length && leftover > 0; i++, leftover--)
        {
            transferred[byFraction[i]]++;
        }

        return transferred;
    }

    // Collect readonly part values for a whole source container
    public static int[] GetLiquidParts(GameItem container)
    {
        int[] parts = new int[Liquid.Liquids.Count];
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = container.GetTagReadonly(Liquid.Liquids[i].currentPart).GetInt();
        }
        return parts;
    }

    // Transfer source container's liquid to target container
    public static void TransferLiquid(GameItem sourceContainer, GameItem targetContainer)
    {
        // Read before anything moves, so the pour-into handler can tell whether this pour was the
        // first liquid in the target.
        bool wasEmpty = IsEmpty(targetContainer);

        // Verify if both container are actually a liquid container
        if (!sourceContainer.IsTag(LIQUID_CONTAINER_TAG) || !targetContainer.IsTag(LIQUID_CONTAINER_TAG)) return;

        // Get capacity of the container being poured into
        int targetCapacity = targetContainer.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt();

        // Get current liquid volume in target container
        int currentTargetVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            currentTargetVolume += targetContainer.GetTagReadonly(liquid.currentPart).GetInt();
        }

        // Calculate free space in target container
        int freeCapacity = targetCapacity - currentTargetVolume;
        // Free capacity is 0 or less when the target is already at or over capacity.
        if (freeCapacity <= 0) return; // Target container is full

        // Get the total volume of all liquids in the source container
        int totalSourceVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            totalSourceVolume += sourceContainer.GetTagReadonly(liquid.currentPart).GetInt();
        }
        if (totalSourceVolume <= 0) return; // Source container is empty

        // Transfer up to the free capacity, but not more than the source contains
        int amountToPour = Math.Min(freeCapacity, totalSourceVolume);

        GameItem filter = GetFilterItem(targetContainer);
        // Per-component transfer amounts, split proportionally
        int[] sourceParts = GetLiquidParts(sourceContainer);
        int[] transferred = SplitProportionally(sourceParts, amountToPour);
        for (int i = 0; i < Liquid.Liquids.Count; i++)
        {
            int sourcePartAmount = sourceContainer.GetTagReadonly(Liquid.Liquids[i].currentPart).GetInt();
            int amountToTransfer = transferred[i];
            // The source always loses the full proportional share, while the target only gains
            // what passes the filter below, so any volume the filter holds back leaves the system.
            int amountToRemove = amountToTransfer;

            amountToTransfer = HandleFilter(Liquid.Liquids[i].identifier, amountToTransfer, sourceContainer, filter);

            // Get current part amount of the target container
            int targetPartAmount = targetContainer.GetTagReadonly(Liquid.Liquids[i].currentPart).GetInt();
            // Temperature is blended per part, using the post-filter amount, before the target
            // part grows.
            ChemicalHelper.HandleReceiveLiquidTemp(targetContainer, amountToTransfer, sourceContainer);
            targetContainer.ModifyTag(Liquid.Liquids[i].currentPart, state => state.Enable().SetInt(targetPartAmount + amountToTransfer), true);
            sourceContainer.ModifyTag(Liquid.Liquids[i].currentPart, state => state.Enable().SetInt(sourcePartAmount - amountToRemove), true);
        }

        WaterFeatureHelper.OnLiquidContainerPourInto(targetContainer, sourceContainer, wasEmpty);
        WaterFeatureHelper.OnLiquidContainerPourOutOf(sourceContainer);
    }


    // Get the Water Filter item in the liquid container
    public static GameItem GetFilterItem(GameItem game)
    {
        if (game.IsTag(FILTER_CONTAINER_TAG))
        {
            foreach (GameItem item in game.FindAllChildItems())
            {
                if (item.IsTag("WATER_FILTER")) { return item; }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns how much of one liquid gets through the filter. A uv_filter stops microbe completely
    /// and lets everything else pass. A WATER_FILTER lets microbe through, does nothing once its
    /// durability is 0, and only catches liquids whose particleSize is at least the filter's
    /// FILTER_SIZE_TAG. No filter returns the amount unchanged, and amount 0 or less returns 0.
    /// </summary>
    public static int HandleFilter(string identifier, int amount, GameItem sourceContainer, GameItem filter)
    {
        if (amount <= 0)
        {
            return 0;
        }
        if (filter == null)
        {
            return amount;
        }
        else if (filter.identifier.Equals("uv_filter"))
        {
            if (identifier.Equals("microbe"))
            {
                return 0;
            }
            else
            {
                return amount;
            }
        }
        else if (filter.IsTag("WATER_FILTER"))
        {
            int originalAmount = amount;

            int durability = DurabilityHelper.GetRealDurability(filter);
            if (durability == 0)
            {
                return amount;
            }
            if (identifier.Equals("microbe"))
            {
                return amount;
            }


            // Find if this liquid is in the filter removal list
            foreach (Liquid l in Liquid.Liquids)
            {
                // Found. Calculate if it can be removed
                if (identifier.Equals(l.identifier))
                {
                    int filterSize = filter.GetTagReadonly("FILTER_SIZE_TAG").GetInt();
                    int particleSize = l.particleSize;
                    if (filterSize > particleSize)
                    {
                        // This filter can't filter this liquid
                        break;
                    }
                    // Purity floor: the filter cannot remove more than the liquid's minimum purity allows
                    int minimumPurityInAmount = (int)(originalAmount * l.filterMinimumPurity);
                    int counter = 0;
                    // Each step costs filterDurabilityUsage durability and catches
                    // filterVolumeRemoved parts. It stops when durability runs out, at the floor,
                    // or after 10000 steps, which caps the loop when the durability cost is zero.
                    while (durability > 0 && amount > minimumPurityInAmount && counter < 10000)
                    {
                        // Invalid filterVolumeRemoved value
                        if (l.filterVolumeRemoved <= 0)
                        {
                            Debug.LogError("Invalid filterVolumeRemoved for " + l.identifier);
                            break;
                        }
                        // Remove durability and amount
                        DurabilityHelper.ChangeDurability(filter, -l.filterDurabilityUsage);
                        durability = DurabilityHelper.GetRealDurability(filter);
                        amount -= l.filterVolumeRemoved;
                        counter++;
                    }
                    // Received amount is the amount which was not filtered
                    amount = Mathf.Clamp(amount, minimumPurityInAmount, originalAmount);
                    break;
                }
            }
            return Mathf.Max(0, amount);
        }
        else
        {
            return amount;
        }
    }

    // Get the liquid container's free capacity in part
    public static int GetFreeCapacity(GameItem item)
    {
        // Can be negative for an overfilled container; RemoveExcessLiquid removes the overflow.
        if (!item.IsTag(LIQUID_CONTAINER_TAG)) { return 0; }
        int capacityInPart = item.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt();

        // Calculate total liquid volume
        int totalLiquid = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            totalLiquid += item.GetTagReadonly(liquid.currentPart).GetInt();
        }
        return capacityInPart - totalLiquid;
    }

    // Get the liquid container's total capacity in part
    public static int GetTotalCapacity(GameItem item)
    {
        if (!item.IsTag(LIQUID_CONTAINER_TAG)) { return 0; }
        return item.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt();
    }

    // LIQUID_CONTAINER_CAPACITY is stored in parts (1 ml = 1000 parts)
    public static int GetTotalCapacityML(GameItem item)
    {
        if (!item.IsTag(LIQUID_CONTAINER_TAG)) { return 0; }
        return item.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt() / 1000;
    }

    /// <summary>
    /// Trims an overfilled container back to capacity, taking the overflow from each part in
    /// proportion.
    /// </summary>
    public static void RemoveExcessLiquid(GameItem item)
    {
        int currentVolume = GetCurrentCapacityUL(item);
        int capacity = GetTotalCapacity(item);
        if (currentVolume > capacity)
        {
            Remove(item, currentVolume - capacity);
        }
    }

    // Get the liquid container's fill percentage
    public static int GetCurrentCapacity(GameItem item)
    {
        if (!item.IsTag(LIQUID_CONTAINER_TAG)) { return 0; }
        int capacityInPart = item.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt();

        // Calculate total liquid volume
        int totalLiquid = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            totalLiquid += item.GetTagReadonly(liquid.currentPart).GetInt();
        }
        // Computed in long because part counts near the int ceiling times 100 overflow int. The
        // result is 0-100 and can pass 100 when overfilled. Example: 350000 of 500000 parts gives
        // 70.
        return (int)((long)totalLiquid * 100 / capacityInPart);
    }

    // Get the liquid container's fill amount in ml
    public static int GetCurrentCapacityML(GameItem item)
    {
        if (!item.IsTag(LIQUID_CONTAINER_TAG)) { return 0; }

        // Calculate total liquid volume
        int totalLiquid = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            totalLiquid += item.GetTagReadonly(liquid.currentPart).GetInt();
        }
        // Integer division rounds down, so 999 parts reads as 0 ml.
        return totalLiquid / 1000;
    }

    // Get the exact volume in parts (parts should be removed if overfilled)
    // Do not display this value to the player!
    public static int GetCurrentCapacityUL(GameItem item)
    {
        if (!item.IsTag(LIQUID_CONTAINER_TAG)) { return 0; }

        // Calculate total liquid volume
        int totalLiquid = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            totalLiquid += item.GetTagReadonly(liquid.currentPart).GetInt();
        }
        return totalLiquid;
    }

    /// <summary>
    /// Only the ratio matters, so ml and parts give the same label. Boundaries are exclusive below
    /// 100: exactly 50% reads "Less Than Half Full" and exactly 70% reads "Half Full".
    /// </summary>
    public static string GetEstimatedVolume(int currentVolume, int totalVolume)
    {
        if (totalVolume <= 0) return "Empty";

        float fillPercent = ((float)currentVolume / totalVolume) * 100f;

        if (fillPercent >= 100) return "Full";
        if (fillPercent > 90) return "Almost Full";
        if (fillPercent > 70) return "More Than Half Full";
        if (fillPercent > 50) return "Half Full";
        if (fillPercent > 30) return "Less Than Half Full";
        if (fillPercent > 0) return "Almost Empty";

        return "Empty";
    }
    public static void CreateWaterContainerTooltip(RichTextBuilder builder, GameItem item)
    {
        // Wine containers skip this tooltip.
        if (item.IsTag("WINE_CONTAINER_TAG"))
        {
            return;
        }
        if (item.IsTag(LIQUID_CONTAINER_TAG))
        {
            int totalCapacity = item.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt();

            // Calculate total liquid volume
            int totalLiquid = 0;
            foreach (Liquid liquid in Liquid.Liquids)
            {
                totalLiquid += item.GetTagReadonly(liquid.currentPart).GetInt();
            }

            // Graduated containers, or the experienced chemist perk, show the exact volume;
            // everything else only gets the estimate.
            if (item.IsTag(GRADUATED_CONTAINER_TAG) || StartingPerk.IsExperiencedChemist())
            {
                // Show a short progress bar to indicate the fill level
                float fillPercent = (float)totalLiquid / totalCapacity;
                builder.AddProgressBar(fillPercent, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan);
                // Show the exact volume in ml
                builder.AddLine(" " + (totalLiquid / 1000f).ToString("F0") + " ml" + " / " + (totalCapacity / 1000f).ToString("F0") + " ml", true, RenderHandler.ColorPalette.LightCyan);
            }
            else
            {
                // Show the estimated volume
                string estimatedVolume = GetEstimatedVolume(totalLiquid, totalCapacity);
                builder.AddLine(estimatedVolume + ", Capacity:" + (totalCapacity / 1000f).ToString("F0") + " ml", true, RenderHandler.ColorPalette.LightCyan);
            }


            if (item.IsTag(LAST_SCAN_RESULT_TAG))
            {
                string scanResult = item.GetTagReadonly(LAST_SCAN_RESULT_TAG).GetString();
                if (!string.IsNullOrEmpty(scanResult))
                {
                    builder.AddLine(scanResult, true, RenderHandler.ColorPalette.LightYellow);
                }
            }

            if (PlayerStore.Instance.devMode)
            {
                ItemFeature feature = WaterFeatureHelper.GetWaterFeature(item);
                builder.AddLine("[Debug]Real Condition: " + feature.GetBaseRealDisplay());
                builder.AddLine("[Debug]Fake Condition: " + feature.GetBaseFakeDisplay());
                builder.AddLine("Liquid Base: " + Liquid.GetColorBase(GetLiquidContainerColor(item)));
            }
        }
    }

    // Water purity 0-10000
    public static int GetWaterPurity(GameItem gameItem)
    {
        if (!gameItem.IsTag(LIQUID_CONTAINER_TAG)) { return 0; }
        int waterFraction = gameItem.GetTagReadonly(Liquid.GetCurrentPartFromId("water")).GetInt();
        int waterContainerVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            waterContainerVolume += gameItem.GetTagReadonly(liquid.currentPart).GetInt();
        }
        if (waterContainerVolume > 0)
        {
            // Purity runs 0-10000 for 0.00-100.00%. Example: 495000 water in 500000 parts gives
            // 9900. An empty container gives 0.
            return (int)((long)waterFraction * 10000 / waterContainerVolume);
        }
        return 0;
    }

    // Total liquid volume, in parts
    public static int GetTotalVolume(GameItem gameItem)
    {
        // No container tag check here; callers pass items that hold the part tags.
        int waterContainerVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            waterContainerVolume += gameItem.GetTagReadonly(liquid.currentPart).GetInt();
        }
        return waterContainerVolume;
    }

    // Determine whether this container is good or not
    public static void UpdateContainerGoodType(GameItem gameItem)
    {
        // Check if the item has the LIQUID_CONTAINER_BASE_PRICE_TAG
        if (!gameItem.IsTag(LIQUID_CONTAINER_BASE_PRICE_TAG)) return;

        // Read before the change so the event features are only rebuilt when the goods type
        // actually flips.
        bool isHouseHoldGood = gameItem.IsGameItemType("HOUSEHOLD_GOOD");
        // If the container has no water, adjust its good type
        if (IsEmpty(gameItem))
        {
            gameItem.RemoveGameItemType("WATER");
            gameItem.SetGameItemType("HOUSEHOLD_GOOD");
        }
        else
        {
            gameItem.SetGameItemType("WATER");
            gameItem.RemoveGameItemType("HOUSEHOLD_GOOD");
        }

        // Refresh store's good fit
        if (isHouseHoldGood != gameItem.IsGameItemType("HOUSEHOLD_GOOD") && gameItem.IsRootedInBackInv())
        {
            // Only a top-level item in the back inventory, not one inside another item, gets its
            // event features rebuilt.
            if (gameItem.parentInventory == null || gameItem.parentInventory.GetParentItem() == null)
            {
                gameItem.RemoveFeatureRelatedToEvent();
                gameItem.AddFeatureRelatedToEvent();
            }
        }
    }

    public static int GetContainerPrice(GameItem gameItem)
    {
        if (!gameItem.IsTag(LIQUID_CONTAINER_TAG))
        {
            return 0;
        }
        return gameItem.GetTagReadonly(LIQUID_CONTAINER_BASE_PRICE_TAG).GetInt();
    }

    // Empty the container (for use with sinks or other draining functions)
    public static void EmptyContainer(GameItem gameItem)
    {
        if (!gameItem.IsTag(LIQUID_CONTAINER_TAG))
        {
            return;
        }
        foreach (Liquid liquid in Liquid.Liquids)
        {
            gameItem.ModifyTag(liquid.currentPart, state => state.Enable().SetInt(0));
        }
        // The value drops to the price of zero water.
        gameItem.unitValue = WaterFeatureHelper.GetWaterPrice(0);
        WaterFeatureHelper.UpdateWaterFeature(gameItem, true);
        // Remove tested strip tags and scanned state when empty of water
        if (IsEmpty(gameItem))
        {
            WaterFeatureHelper.GetWaterFeature(gameItem).SetExposed(false);
            gameItem.DisableTag(STRIP_TESTED_TAG);
        }

        // Refresh the sprite for the emptied state
        SpriteHelper.UpdateWaterContainerSprite(gameItem);
    }

    /// <summary>
    /// An item without the container tag counts as empty, which keeps non-containers out of the
    /// drain check and the first-fill check.
    /// </summary>
    public static bool IsEmpty(GameItem gameItem)
    {
        if (!gameItem.IsTag(LIQUID_CONTAINER_TAG))
        {
            return true;
        }
        else
        {
            foreach (Liquid liquid in Liquid.Liquids)
            {
                if (gameItem.GetTagReadonly(liquid.currentPart).GetInt() > 0)
                {
                    return false;
                }
            }
        }
        return true;
    }

    // Overrides for water container interactions
    public static bool CanUseWaterContainer(GameItem gameItem)
    {
        // Only owned items can be selected or used for pouring.
        if (GeneralHelper.IsItemOwned(gameItem))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike OnWaterPurificationTabletAdded, the removed volume is not turned into water, so the
    /// container loses volume. Chemical contaminant is held at 500 parts or more.
    /// </summary>
    public static void OnWaterPurificationTabletAdded2(GameItem waterContainer)
    {
        if (!waterContainer.IsTag(LIQUID_CONTAINER_TAG))
        {
            return;
        }
        int microbialVolume = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("microbe")).GetInt();

        int newMicrobialAmount = Mathf.Max(0, microbialVolume - 50000);
        waterContainer.ModifyTag(Liquid.GetCurrentPartFromId("microbe"), state => state.Enable().SetInt(newMicrobialAmount));

        int chemicalVolume = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("chemical_contaminant")).GetInt();

        int newChemicalAmount = Mathf.Max(500, chemicalVolume - 5000);
        waterContainer.ModifyTag(Liquid.GetCurrentPartFromId("chemical_contaminant"), state => state.Enable().SetInt(newChemicalAmount));

        WaterFeatureHelper.UpdateWaterFeature(waterContainer);
    }

    // Purification tablet: remove microbe and chemical contaminant and turn the removed volume into water
    public static void OnWaterPurificationTabletAdded(GameItem waterContainer)
    {
        if (!waterContainer.IsTag(LIQUID_CONTAINER_TAG))
        {
            return;
        }

        // Remove microbe, no floor
        int result1 = RemoveContaminantFromContainer(waterContainer, "microbe", 75000, 0, -1);
        // Remove chemical contaminant, floor at 0.05% of the water
        int result2 = RemoveContaminantFromContainer(waterContainer, "chemical_contaminant", 10000, 5, -1);
        // Gain water = total removed
        int target = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("water")).GetInt();
        // Water gains exactly what was removed, so the total volume stays the same.
        waterContainer.ModifyTag(Liquid.GetCurrentPartFromId("water"), state => state.Enable().SetInt(target + result1));

        target = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("water")).GetInt();
        waterContainer.ModifyTag(Liquid.GetCurrentPartFromId("water"), state => state.Enable().SetInt(target + result2));

        WaterFeatureHelper.UpdateWaterFeature(waterContainer);
    }

    private static int SumParts(GameItem container, List<Liquid> liquids)
    {
        int sum = 0;
        foreach (Liquid liquid in liquids)
        {
            sum += container.GetTagReadonly(liquid.currentPart).GetInt();
        }
        return sum;
    }

    // Proportionally shrink the selected parts so their current sum becomes targetSum; returns the new sum
    private static int ShrinkProportionally(GameItem container, List<Liquid> liquids, int currentSum, int targetSum)
    {
        if (currentSum <= 0) return 0;
        int newSum = 0;
        foreach (Liquid liquid in liquids)
        {
            int amount = container.GetTagReadonly(liquid.currentPart).GetInt();
            if (amount > 0)
            {
                int newAmt = (int)((long)amount * targetSum / currentSum);
                container.ModifyTag(liquid.currentPart, state => state.Enable().SetInt(newAmt));
                newSum += newAmt;
            }
        }
        return newSum;
    }

    // Water Processing Unit: raise the water share to at least 98% of the volume.
    // Non-water, non-chemical-contaminant parts are reduced first; only if they are not
    // enough are chemical contaminant and heavy metal reduced.
    public static void PurifyToBaseWater(GameItem container)
    {
        if (!container.IsTag(LIQUID_CONTAINER_TAG)) return;

        int total = GetTotalVolume(container);
        if (total <= 0) return;

        int currentWater = container.GetTagReadonly(Liquid.GetCurrentPartFromId("water")).GetInt();
        // The 9999 added before dividing rounds the 98% target up. Example: total 500000 gives
        // 490000, so 480000 water means a deficit of 10000.
        int microbeCeiling = (int)((total * 9800L + 9999L) / 10000L); // ceil(total * 98%)
        if (currentWater >= microbeCeiling) return; // already at least 98% water

        // Priority groups: the rest first, chemicals second
        List<Liquid> restLiquids = new List<Liquid>();
        List<Liquid> chemLiquids = new List<Liquid>();
        foreach (Liquid liquid in Liquid.Liquids)
        {
            if (liquid.identifier == "water") continue;
            if (liquid.identifier == "chemical_contaminant" || liquid.identifier == "heavy_metal")
                chemLiquids.Add(liquid);
            else restLiquids.Add(liquid);
        }

        // Total volume is kept. Contaminants shrink by the deficit and water becomes total minus
        // what is left, so the parts shaved off by floor division in ShrinkProportionally go to
        // water as well.
        int deficit = microbeCeiling - currentWater; // water still missing
        int restSum = SumParts(container, restLiquids);
        int chemSum = SumParts(container, chemLiquids);

        int newContaminantSum;
        // Example: a deficit of 10000 with 6000 in the rest group removes all 6000 and takes the
        // other 4000 from chemical contaminant and heavy metal, in proportion to their amounts.
        if (restSum >= deficit)
        {
            // The other parts alone are enough, chemicals stay untouched
            newContaminantSum = ShrinkProportionally(container, restLiquids, restSum, restSum - deficit) + chemSum;
        }
        else
        {
            // Drain all of the rest, then take the shortfall proportionally from the chemicals
            ShrinkProportionally(container, restLiquids, restSum, 0);
            newContaminantSum = ShrinkProportionally(container, chemLiquids, chemSum, chemSum - (deficit - restSum));
        }

        container.ModifyTag(Liquid.GetCurrentPartFromId("water"), state => state.Enable().SetInt(total - newContaminantSum));
        // The presumed purity is set to the actual purity, so after processing the two match.
        WaterFeatureHelper.SetPresumedPurity(container, GetWaterPurity(container));
    }

    public static void OnHydroponicNutrientTabletAdded(GameItem waterContainer)
    {
        if (!waterContainer.IsTag(LIQUID_CONTAINER_TAG))
        {
            return;
        }
        // The mineral addition is always 15000 parts. Water only gives way for the part that does
        // not fit. Example: 5000 parts free takes 10000 from water, so the container ends exactly
        // full.
        int mineralAdd = 15000;
        int freeCapacity = GetFreeCapacity(waterContainer);
        if (freeCapacity <= 0)
        {
            int currentWater = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("water")).GetInt();
            waterContainer.ModifyTag(Liquid.GetCurrentPartFromId("water"), state => state.Enable().SetInt(currentWater - mineralAdd));
            int currentMineral = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("mineral")).GetInt();
            waterContainer.ModifyTag(Liquid.GetCurrentPartFromId("mineral"), state => state.Enable().SetInt(currentMineral + mineralAdd));
        }
        else if (freeCapacity < mineralAdd)
        {
            int currentWater = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("water")).GetInt();
            int watermod = mineralAdd - freeCapacity;
            waterContainer.ModifyTag(Liquid.GetCurrentPartFromId("water"), state => state.Enable().SetInt(currentWater - watermod));
            int currentMineral = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("mineral")).GetInt();
            waterContainer.ModifyTag(Liquid.GetCurrentPartFromId("mineral"), state => state.Enable().SetInt(currentMineral + mineralAdd));
        }
        else
        {
            int currentMineral = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("mineral")).GetInt();
            waterContainer.ModifyTag(Liquid.GetCurrentPartFromId("mineral"), state => state.Enable().SetInt(currentMineral + mineralAdd));
        }
        WaterFeatureHelper.UpdateWaterFeature(waterContainer);
    }

    // UV Used: Sterilize
    public static void OnUVUsed(GameItem waterContainer)
    {
        // Microbe -> Water
        int currentMicrobial = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("microbe")).GetInt();
        int currentWater = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("water")).GetInt();
        waterContainer.ModifyTag(Liquid.GetCurrentPartFromId("microbe"), state => state.Enable().SetInt(0));
        waterContainer.ModifyTag(Liquid.GetCurrentPartFromId("water"), state => state.Enable().SetInt(currentWater + currentMicrobial));
        WaterFeatureHelper.UpdateWaterFeature(waterContainer);
    }

    /// <summary>
    /// minPercentage is in 1/10000 of the floor base, which is the water volume unless
    /// floorBaseVolume is 0 or more. Example: 400000 water with minPercentage 5 gives a floor of
    /// 200. A contaminant already at or below the floor is left as it is, never raised. Returns the
    /// amount removed; water is not changed here.
    /// </summary>
    public static int RemoveContaminantFromContainer(GameItem waterContainer, string contaminantId, int volumeToRemove, int minPercentage, int floorBaseVolume = -1)
    {
        if (Liquid.GetLiquidFromId(contaminantId) == null) { Debug.LogError("Invalid contaminant ID: " + contaminantId); return 0; }

        // Liquids with canBeRemovedByPurifier = false are never removed here
        if (!Liquid.GetLiquidFromId(contaminantId).canBeRemovedByPurifier) { return 0; }

        // Get water and contaminant volumes
        int volumeWater = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId("water")).GetInt();
        // With no water there is nothing to purify, and the call removes nothing.
        if (volumeWater == 0) { return 0; }
        int volumeContaminant = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId(contaminantId)).GetInt();

        // Calculate floor value. floorBaseVolume, when given, replaces the water volume as the floor base.
        int minAmount = (int)((long)(floorBaseVolume >= 0 ? floorBaseVolume : volumeWater) * minPercentage / 10000);

        // Handle cases where the contaminant already equals or is less than the floor
        if (volumeContaminant <= minAmount)
        {
            // If contaminant is already at or below the floor, do nothing
            minAmount = volumeContaminant;
        }

        // Clamp the new value to ensure it doesn't go below the floor
        int newContaminantValue = volumeContaminant - volumeToRemove;
        if (newContaminantValue < minAmount)
        {
            newContaminantValue = minAmount;
        }

        // Ensure the contaminant volume never goes below zero
        if (newContaminantValue < 0)
        {
            newContaminantValue = 0;
        }

        // Remove from contaminant and return the removed volume
        int actualVolumeRemoved = volumeContaminant - newContaminantValue;
        waterContainer.ModifyTag(Liquid.GetCurrentPartFromId(contaminantId), state => state.Enable().SetInt(newContaminantValue));
        WaterFeatureHelper.UpdateWaterFeature(waterContainer);
        return actualVolumeRemoved;
    }

    public static void AddLiquid(GameItem waterContainer, string liquidId, int addAmount) => AddLiquid(waterContainer, liquidId, addAmount, false);

    /// <summary>
    /// With overfill the amount is not clamped to the free space: the caller trims the excess
    /// afterwards (RemoveExcessLiquid), as a blend does.
    /// </summary>
    public static void AddLiquid(GameItem waterContainer, string liquidId, int addAmount, bool overfill)
    {
        if (addAmount <= 0) return;

        if (Liquid.GetLiquidFromId(liquidId) == null) { Debug.LogError("Invalid liquid ID: " + liquidId); return; }

        // Get current and maximum capacity
        int currentAmount = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId(liquidId)).GetInt();
        int maximumAmount = waterContainer.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt();

        // Clamp the new amount to stay within the container's limit
        int freeSpace = maximumAmount - GetTotalVolume(waterContainer);
        if (!overfill && addAmount > freeSpace)
        {
            addAmount = freeSpace; // Remaining space only
        }
        if (addAmount <= 0) return;
        ChemicalHelper.HandleReceiveLiquidTemp(waterContainer, addAmount, 26d);
        // Set the new liquid amount
        waterContainer.ModifyTag(Liquid.GetCurrentPartFromId(liquidId), state => state.Enable().SetInt(currentAmount + addAmount));
        WaterFeatureHelper.UpdateWaterFeature(waterContainer);
        // Refresh the sprite, the fill level changed
        SpriteHelper.UpdateWaterContainerSprite(waterContainer);
    }
    public static void AddMaxLiquid(GameItem waterContainer, string liquidId)
    {
        if (Liquid.GetLiquidFromId(liquidId) == null) { Debug.LogError("Invalid liquid ID: " + liquidId); return; }

        int currentAmount = waterContainer.GetTagReadonly(Liquid.GetCurrentPartFromId(liquidId)).GetInt();
        int maximumAmount = waterContainer.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt();

        // Calculate the remaining space
        int addAmount = maximumAmount - GetTotalVolume(waterContainer);

        // Ensure addAmount is positive before modifying the tag
        if (addAmount <= 0) { return; }
        ChemicalHelper.HandleReceiveLiquidTemp(waterContainer, addAmount, 26d);
        // Modify the tag by adding the remaining amount
        waterContainer.ModifyTag(Liquid.GetCurrentPartFromId(liquidId), state => state.Enable().SetInt(currentAmount + addAmount));
        WaterFeatureHelper.UpdateWaterFeature(waterContainer);
        // Refresh the sprite, the fill level changed
        SpriteHelper.UpdateWaterContainerSprite(waterContainer);
    }

    /// <summary>
    /// Adds water of a quality grade (0 best, 5 and up worst) to the container. The grade picks the
    /// contaminant mix and the purity range (0-10000). useRange swaps in lowPara-highPara as the
    /// range. addAmount -1 fills the container; any other value is clamped to free space.
    /// </summary>
    public static void AddWater(GameItem waterContainer, int grade, int addAmount = -1, bool useRange = false, int lowPara = 0, int highPara = 1, bool initWaterFeature = true)
    {
        Dictionary<string, float> liquidContaminantDistribution = grade switch
        {
            0 or 1 or 3 => WaterPremadeHelper.waterContaminantDistribution,
            2 => WaterPremadeHelper.baseWaterContaminantDistribution,
            4 => WaterPremadeHelper.rustWaterContaminantDistribution,
            _ => WaterPremadeHelper.gutterflowContaminantDistribution,
        };
        if (!waterContainer.IsTag(LIQUID_CONTAINER_TAG))
        {
            return;
        }

        // Get the total capacity of the container
        int containerCapacity = waterContainer.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt();

        // Calculate the current volume of liquids in the container
        Dictionary<string, int> currentLiquidVolumes = new Dictionary<string, int>();
        int totalCurrentLiquidVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            int partAmount = waterContainer.GetTagReadonly(liquid.currentPart).GetInt();
            currentLiquidVolumes[liquid.currentPart] = partAmount;
            totalCurrentLiquidVolume += partAmount;
        }

        // Calculate free space in the container
        int freeSpace = containerCapacity - totalCurrentLiquidVolume;

        // Determine the amount of liquid to add (ensure it doesn't exceed container capacity)
        // addAmount == -1 means fill to 100%, otherwise add exactly addAmount (clamped to free space)
        int desiredAddAmount = addAmount == -1 ? freeSpace : Math.Min(addAmount, freeSpace);
        if (desiredAddAmount <= 0) return; // Container is full, nothing to add

        // Purity range of the grade, 0-10000
        (int lowBound, int highBound) = grade switch
        {
            0 => (9990, 9999), 1 => (9900, 9989), 2 => (9800, 9899),
            3 => (9600, 9799), 4 => (9000, 9599), _ => (3500, 8999)
        };
        if (useRange)
        {
            lowBound = lowPara;
            highBound = highPara;
        }
        // Grades 1-3 favour the lower edge of their range; the others and explicit ranges roll uniformly
        int percentToTouch = !useRange && grade is 1 or 2 or 3
            ? RollNearLowerEdge(lowBound, highBound)
            : RNG.GetRandomInt(lowBound, highBound);
        // Rounds up so the water share never falls below the rolled purity. Example: 500000 parts
        // at 9900 gives 495000 water and 5000 contaminant parts; 1 part at 9000 still gives 1
        // water part.
        int touchedAmount = (int)(((long)desiredAddAmount * percentToTouch + 9999) / 10000);
        if (touchedAmount > desiredAddAmount) touchedAmount = desiredAddAmount;

        int nonMicrobeAmount = desiredAddAmount - touchedAmount;

        // Calculate allocation for non-microbial liquids based on premade distribution
        Dictionary<string, int> liquidAmounts = new Dictionary<string, int>();
        int totalAllocated = 0;
        foreach (var entry in liquidContaminantDistribution)
        {
            string liquidPart = entry.Key;
            float distributionRatio = entry.Value;

            // Each contaminant gets a floor of its ratio times the contaminant amount. Whatever
            // rounding leaves over goes to the first distribution key.
            int allocation = (int)(nonMicrobeAmount * distributionRatio);
            liquidAmounts[liquidPart] = allocation;
            totalAllocated += allocation;
        }

        // Fix rounding issues by distributing any remaining amount
        int leftover = nonMicrobeAmount - totalAllocated;
        if (leftover > 0 && liquidContaminantDistribution.Count > 0)
        {
            string firstKey = liquidContaminantDistribution.Keys.First();
            liquidAmounts[firstKey] += leftover; // Distribute any remaining amount
        }

        int totalAdded = touchedAmount + liquidAmounts.Values.Sum();

        if (totalAdded > desiredAddAmount) // This shouldn't likely happen since we've ensured the addition comes from the liquidContaminantDistribution list total
        {
            int extra = totalAdded - desiredAddAmount;
            foreach (var key in liquidAmounts.Keys.ToList())
            {
                int value = liquidAmounts[key];
                int adjusted = value - (int)(value / (float)nonMicrobeAmount * extra);
                liquidAmounts[key] = Math.Max(adjusted, 0); // Ensure no liquid goes negative
            }
        }

        // Components the filter caught never enter the container
        GameItem filter = GetFilterItem(waterContainer);
        // Starts as the water share. It is lowered by everything the filter catches, and the
        // presumed purity below only updates while it stays positive.
        int amountForMicrobe = touchedAmount;
        if (filter != null)
        {
            foreach (string liquidPart in liquidAmounts.Keys.ToList())
            {
                string key = liquidPart; // local copy for the closure
                Liquid liquid = Liquid.Liquids.Find(l => l.currentPart.Equals(key));
                if (liquid != null)
                {
                    int before = liquidAmounts[key];
                    liquidAmounts[key] = HandleFilter(liquid.identifier, before, null, filter);
                    amountForMicrobe -= before - liquidAmounts[key];
                }
            }
        }

        // The water part takes the water share; the filtered contaminant amounts are merged in
        // after this.
        currentLiquidVolumes[Liquid.GetCurrentPartFromId("water")] += touchedAmount;

        // Merge new liquids with existing ones
        foreach (var entry in liquidAmounts)
        {
            if (currentLiquidVolumes.ContainsKey(entry.Key))
            {
                currentLiquidVolumes[entry.Key] += entry.Value;
            }
            else
            {
                currentLiquidVolumes[entry.Key] = entry.Value;
            }
        }

        // Update the tags in the item
        foreach (var part in currentLiquidVolumes)
        {
            waterContainer.ModifyTag(part.Key, state => state.Enable().SetInt(part.Value));
        }
        if (initWaterFeature)
        {
            // InitWaterFeature runs first so the presumed purity set below stays in place.
            WaterFeatureHelper.InitWaterFeature(waterContainer);

            // Presume purity from the container's previous presumed purity
            // and the water of this pour
            if (amountForMicrobe > 0)
            {
                long oldTotal = totalCurrentLiquidVolume + (long)desiredAddAmount;
                int oldPresumed = totalCurrentLiquidVolume > 0
                    ? WaterFeatureHelper.GetWaterFeature(waterContainer).customIntValue1
                    : 0;
                // A weighted mean where the old volume keeps its old presumed purity, the new
                // water counts as 10000 and the new contaminants count as 0. Example: 100000 old
                // parts at 9000 plus 100000 added with 99000 water gives (900000000 + 990000000) /
                // 200000 = 9450.
                int resultPurity = (int)(((long)totalCurrentLiquidVolume * oldPresumed + (long)touchedAmount * 10000) / oldTotal);
                WaterFeatureHelper.SetPresumedPurity(waterContainer, resultPurity);
            }
        }
    }

    // Scale of the lower-edge roll, as a share of the range
    private const double LOWER_EDGE_SCALE = 0.08;

    // Percentage roll that favours the lower edge: -scale * ln(u1 * u2),
    // rerolled up to 10 times until in range
    private static int RollNearLowerEdge(int low, int high)
    {
        int range = high - low;
        // The scale is at least 1 so narrow ranges still spread a little.
        double scale = Math.Max(1.0, range * LOWER_EDGE_SCALE);
        for (int attempt = 0; attempt < 10; attempt++)
        {
            // Random.value can return 0, and Log(0) is negative infinity, so each draw is held at
            // 1e-9 or more.
            double u1 = Math.Max(1e-9, UnityEngine.Random.value);
            double u2 = Math.Max(1e-9, UnityEngine.Random.value);
            int delta = (int)(-scale * (Math.Log(u1) + Math.Log(u2)));
            // An offset past the range is rerolled rather than clamped, which keeps high results
            // from piling up at the top edge.
            if (delta <= range) return low + delta;
        }
        return low; // every attempt out of range; use the lower edge
    }

    /// <summary>
    /// Fills with the plain water contaminant mix for every grade, without the filter step or
    /// presumed purity that AddWater applies.
    /// </summary>
    public static void AddWaterOld(GameItem waterContainer, int grade, int addAmount = -1)
    {
        Dictionary<string, float> liquidContaminantDistribution = WaterPremadeHelper.waterContaminantDistribution;
        if (!waterContainer.IsTag(LIQUID_CONTAINER_TAG))
        {
            return;
        }

        // Get the total capacity of the container
        int containerCapacity = waterContainer.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt();

        // Calculate the current volume of liquids in the container
        Dictionary<string, int> currentLiquidVolumes = new Dictionary<string, int>();
        int totalCurrentLiquidVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            int partAmount = waterContainer.GetTagReadonly(liquid.currentPart).GetInt();
            currentLiquidVolumes[liquid.currentPart] = partAmount;
            totalCurrentLiquidVolume += partAmount;
        }

        // Calculate free space in the container
        int freeSpace = containerCapacity - totalCurrentLiquidVolume;

        // Determine the amount of liquid to add (ensure it doesn't exceed container capacity)
        // addAmount == -1 means fill to 100%, otherwise add exactly addAmount (clamped to free space)
        int desiredAddAmount = 0;
        if (addAmount == -1)
        {
            desiredAddAmount = freeSpace; // fill to 100%
        }
        else
        {
            desiredAddAmount = Math.Min(addAmount, freeSpace); // add exactly, up to free space
        }

        // Step 1: Determine the grade-based purity percentage
        int percentToMicrobe = 0;
        int percentToMicrobeLower = 0;
        int percentToMicrobeHigher = 0;
        if (grade == 0)
        {
            percentToMicrobeLower = 9990; // Maximum for pure water
            percentToMicrobeHigher = 9999;
        }
        if (grade == 1)
        {
            percentToMicrobeLower = 9900;
            percentToMicrobeHigher = 9989;
        }
        if (grade == 2)
        {
            percentToMicrobeLower = 9800;
            percentToMicrobeHigher = 9899;
        }
        if (grade == 3)
        {
            percentToMicrobeLower = 9600;
            percentToMicrobeHigher = 9799;
        }
        else if (grade == 4) // Medium water: 90% - 95.99%
        {
            percentToMicrobeLower = 9000;
            percentToMicrobeHigher = 9599;
        }
        else if (grade > 4) // Poor water: 35% - 89.99%
        {
            percentToMicrobeLower = 3500;
            percentToMicrobeHigher = 8999;
        }

        // Randomize within the grade's defined purity range
        percentToMicrobe = RNG.GetRandomInt(percentToMicrobeLower, percentToMicrobeHigher);

        // Calculate the microbial portion of the added liquid (Already removed from 10,000)
        int microbialAllocation = (int)(((long)desiredAddAmount * percentToMicrobe + 9999) / 10000);
        if (microbialAllocation > desiredAddAmount) microbialAllocation = desiredAddAmount;

        int nonMicrobeAmount = desiredAddAmount - microbialAllocation;

        // Calculate allocation for non-microbial liquids based on premade distribution
        Dictionary<string, int> liquidAmounts = new Dictionary<string, int>();
        int totalAllocated = 0;
        foreach (var entry in liquidContaminantDistribution)
        {
            string liquidPart = entry.Key;
            float distributionRatio = entry.Value;

            int allocation = (int)(nonMicrobeAmount * distributionRatio);
            liquidAmounts[liquidPart] = allocation;
            totalAllocated += allocation;
        }

        // Fix rounding issues by distributing any remaining amount
        int leftover = nonMicrobeAmount - totalAllocated;
        if (leftover > 0)
        {
            string firstKey = liquidContaminantDistribution.Keys.First();
            liquidAmounts[firstKey] += leftover; // Distribute any remaining amount
        }

        int totalAdded = microbialAllocation + liquidAmounts.Values.Sum();

        if (totalAdded > desiredAddAmount) // This shouldn't likely happen since we've ensured the addition comes from the liquidContaminantDistribution list total
        {
            int extra = totalAdded - desiredAddAmount;
            foreach (var key in liquidAmounts.Keys.ToList())
            {
                int value = liquidAmounts[key];
                int adjusted = value - (int)(value / (float)nonMicrobeAmount * extra);
                liquidAmounts[key] = Math.Max(adjusted, 0); // Ensure no liquid goes negative
            }
        }

        // Merge new liquids with existing ones
        currentLiquidVolumes[Liquid.GetCurrentPartFromId("water")] += microbialAllocation;
        foreach (var entry in liquidAmounts)
        {
            if (currentLiquidVolumes.ContainsKey(entry.Key))
            {
                currentLiquidVolumes[entry.Key] += entry.Value;
            }
            else
            {
                currentLiquidVolumes[entry.Key] = entry.Value;
            }
        }

        // Update the tags in the item
        foreach (var part in currentLiquidVolumes)
        {
            waterContainer.ModifyTag(part.Key, state => state.Enable().SetInt(part.Value));
        }

        WaterFeatureHelper.InitWaterFeature(waterContainer);
    }

    public static void FillWithPureWater(GameItem waterContainer)
    {
        AddWater(waterContainer, 0);
    }
    public static void AddPureWater(GameItem waterContainer, int addAmount)
    {
        AddWater(waterContainer, 0, addAmount);
    }

    public static void FillWithHighQualityWater(GameItem waterContainer)
    {
        AddWater(waterContainer, 1);
    }
    public static void AddHighQualityWater(GameItem waterContainer, int addAmount)
    {
        AddWater(waterContainer, 1, addAmount);
    }

    public static void FillWithBaseWater(GameItem waterContainer)
    {
        AddWater(waterContainer, 2);
    }
    public static void AddBaseWater(GameItem waterContainer, int addAmount)
    {
        AddWater(waterContainer, 2, addAmount);
    }

    public static void FillWithGhostwater(GameItem waterContainer)
    {
        AddWater(waterContainer, 3);
    }

    public static void FillWithGhostwaterHighEnd(GameItem waterContainer)
    {
        AddWater(waterContainer, 3, -1, true, 9700, 9799);
    }

    public static void FillWithGhostwaterLowEnd(GameItem waterContainer)
    {
        AddWater(waterContainer, 3, -1, true, 9600, 9650);
    }

    public static void AddGhostWater(GameItem waterContainer, int addAmount)
    {
        AddWater(waterContainer, 3, addAmount);
    }

    public static void FillWithRustWater(GameItem waterContainer)
    {
        AddWater(waterContainer, 4);
    }

    public static void FillWithRustWaterHighEnd(GameItem waterContainer)
    {
        AddWater(waterContainer, 4, -1, true, 9550, 9599);
    }

    public static void FillWithRustWaterLowEnd(GameItem waterContainer)
    {
        AddWater(waterContainer, 4, -1, true, 9000, 9200);
    }

    public static void AddRustWater(GameItem waterContainer, int addAmount)
    {
        AddWater(waterContainer, 4, addAmount);
    }

    public static void FillWithGutterflow(GameItem waterContainer)
    {
        AddWater(waterContainer, 5);
    }
    public static void AddGutterflow(GameItem waterContainer, int addAmount)
    {
        AddWater(waterContainer, 5, addAmount);
    }

    // Fill with nutrient solution. if -1, means full, otherwise, fill the amount
    public static void FillWithNutrientSolution(GameItem waterContainer, int fillAmount = -1)
    {
        if (!waterContainer.IsTag(LIQUID_CONTAINER_TAG))
        {
            return;
        }

        // Get the total capacity of the container
        int containerCapacity = waterContainer.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt();

        // Calculate the current volume of liquids in the container
        Dictionary<string, int> liquidVolumes = new Dictionary<string, int>();
        int totalLiquidVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            int partAmount = waterContainer.GetTagReadonly(liquid.currentPart).GetInt();
            liquidVolumes[liquid.currentPart] = partAmount;
            totalLiquidVolume += partAmount;
        }

        // Calculate free space in the container
        int freeSpace = containerCapacity - totalLiquidVolume;

        // Determine the amount of liquid to add (ensure it doesn't exceed container capacity)
        // fillAmount == -1 means fill to 100%, otherwise add exactly fillAmount (clamped to free space)
        int desiredAddAmount = 0;
        if (fillAmount == -1)
        {
            desiredAddAmount = freeSpace; // fill to 100%
        }
        else
        {
            desiredAddAmount = Math.Min(fillAmount, freeSpace); // add exactly, up to free space
        }
        if (desiredAddAmount <= 0)
        {
            return; // Container is full, nothing to add
        }

        // One quarter becomes water and the rest mineral, rounded down. Example: 100001 parts
        // gives 25000 water and 75001 mineral.
        int waterAmountToAdd = desiredAddAmount / 4; // Adds 25% of the final liquid as water
        int mineralContaminantAmountToAdd = desiredAddAmount - waterAmountToAdd; // The rest is contaminant

        // Update the container's water and mineral contaminant parts
        liquidVolumes[Liquid.GetCurrentPartFromId("water")] += waterAmountToAdd;
        liquidVolumes[Liquid.GetCurrentPartFromId("mineral")] = liquidVolumes.ContainsKey(Liquid.GetCurrentPartFromId("mineral"))
            ? liquidVolumes[Liquid.GetCurrentPartFromId("mineral")] + mineralContaminantAmountToAdd
            : mineralContaminantAmountToAdd;

        // Update the tags in the item
        foreach (var part in liquidVolumes)
        {
            waterContainer.ModifyTag(part.Key, state => state.Enable().SetInt(part.Value));
        }
        WaterFeatureHelper.InitWaterFeature(waterContainer);
    }

    // Check if the container has room for volumeMl
    public static bool CanPourVolume(GameItem container, int volumeMl)
    {
        // The ml value is multiplied in long so large requests compare correctly with free
        // capacity.
        return container.IsTag(LIQUID_CONTAINER_TAG) && CanUseWaterContainer(container) && GetFreeCapacity(container) >= (long)volumeMl * 1000;
    }

    // Pour volumeMl of spirit: alcoholPercent alcohol, the rest base water.
    public static void PourSpirit(GameItem container, int volumeMl, int alcoholPercent)
    {
        // The room is checked for the whole volume first, so both the alcohol and the water fit.
        if (!CanPourVolume(container, volumeMl)) return;
        int totalParts = volumeMl * 1000;
        // Example: 750 ml at 45% is 750000 parts, 337500 alcohol and 412500 base water (grade 2).
        int alcoholParts = (int)((long)totalParts * alcoholPercent / 100);
        AddLiquid(container, "alcohol", alcoholParts);
        AddWater(container, 2, totalParts - alcoholParts);
    }

    public const int NUDKA_VOLUME_ML = 750;
    public const int NUDKA_ALCOHOL_PERCENT = 45;

    public static bool CanPourNudka(GameItem container)
    {
        return CanPourVolume(container, NUDKA_VOLUME_ML);
    }

    // 0.75 l nudka: 45% alcohol, the rest water
    public static void PourNudka(GameItem container)
    {
        PourSpirit(container, NUDKA_VOLUME_ML, NUDKA_ALCOHOL_PERCENT);
    }

    public static void SpawnWaterTestingKit()
    {
        GameGridInventory gameInv = EmporiumEntry.Instance.invElement;
        GameItem waterBottleGood = DirectoryMaster.Item("large_bottled_water");
        FillWithPureWater(waterBottleGood);
        GraphUtils.TryAcceptAll(gameInv, waterBottleGood);
        GameItem waterBottleOk = DirectoryMaster.Item("large_bottled_water");
        FillWithHighQualityWater(waterBottleOk);
        GraphUtils.TryAcceptAll(gameInv, waterBottleOk);
        GameItem waterBottleBad = DirectoryMaster.Item("large_bottled_water");
        FillWithBaseWater(waterBottleBad);
        GraphUtils.TryAcceptAll(gameInv, waterBottleBad);
        GameItem ghostwaterHighEnd = DirectoryMaster.Item("large_bottled_water");
        FillWithGhostwater(ghostwaterHighEnd);
        GraphUtils.TryAcceptAll(gameInv, ghostwaterHighEnd);
        GameItem ghostwaterLowEnd = DirectoryMaster.Item("large_bottled_water");
        FillWithGhostwater(ghostwaterLowEnd);
        GraphUtils.TryAcceptAll(gameInv, ghostwaterLowEnd);
        GameItem rustwaterHighEnd = DirectoryMaster.Item("large_bottled_water");
        FillWithRustWaterHighEnd(rustwaterHighEnd);
        GraphUtils.TryAcceptAll(gameInv, rustwaterHighEnd);
        GameItem rustwaterLowEnd = DirectoryMaster.Item("large_bottled_water");
        FillWithRustWaterLowEnd(rustwaterLowEnd);
        GraphUtils.TryAcceptAll(gameInv, rustwaterLowEnd);
        GameItem gutterflowlowEnd = DirectoryMaster.Item("large_bottled_water");
        FillWithGutterflow(gutterflowlowEnd);
        GraphUtils.TryAcceptAll(gameInv, gutterflowlowEnd);
        GraphUtils.TryAcceptAll(gameInv, PreBuiltItemHelper.FullWaterPurificationTabletBox());
        GraphUtils.TryAcceptAll(gameInv, PreBuiltItemHelper.FullWaterTestStripBox());
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("water_guide"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("small_bottled_water"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("large_bottled_water"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("water_jug"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("water_filter"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("water_pitcher"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("aquascan"));
        GraphUtils.TryAcceptAll(gameInv, PreBuiltItemHelper.CreateWaterPurifier());
        GraphUtils.TryAcceptAll(gameInv, PreBuiltItemHelper.CreateMoistureFarm());
        GraphUtils.TryAcceptAll(gameInv, PreBuiltItemHelper.EnergyCreditExt(250));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("bottle_printer"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("uv_filter"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("heating_plate"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("uv_filter"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("bottled_water"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("bottled_water"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("bottled_water"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("water_filter_adv"));
        GraphUtils.TryAcceptAll(gameInv, DirectoryMaster.Item("portable_water_purifier"));
    }

    public static bool IsDrain(GameItem gameItem)
    {
        return gameItem.identifier.Equals("drain");
    }

    public static bool IsFaucet(GameItem gameItem)
    {
        return gameItem.identifier.Equals("faucet");
    }

    public static int GetContaminantCount()
    {
        // Counts every liquid except one water entry.
        return Liquid.Liquids.Count - 1; // Excluding water
    }

    /// <summary>
    /// The percentage scale: 10000 means as many contaminant parts as water parts.
    /// </summary>
    public const int CONTAMINANT_PERCENTAGE_MAX = 1000000; // cap for the 0-10^6 percentage scale, display caps at 10,000.00%
    public const int DRY_TOLERANCE_UL = 100; // 0.1 ml, below this the container or clothing counts as dry

    public static int GetContaminantAmount(GameItem gameItem, string liquidID)
    {
        return gameItem.GetTagReadonly(Liquid.GetCurrentPartFromId(liquidID)).GetInt();
    }

    // 0-10^6 percentage value: contaminant parts relative to water parts, 10,000 = 100% (1 part per part of water)
    // computed in long to avoid overflow and clamped to the cap
    public static int GetContaminantPercentage(GameItem gameItem, string liquidID)
    {
        int water = gameItem.GetTagReadonly(Liquid.GetCurrentPartFromId("water")).GetInt();
        int contaminant = gameItem.GetTagReadonly(Liquid.GetCurrentPartFromId(liquidID)).GetInt();
        if (contaminant <= 0) { return 0; }
        if (water <= 0) { return CONTAMINANT_PERCENTAGE_MAX; }
        // Example: 5000 contaminant parts against 495000 water gives 101, shown as 1.01%. No water
        // with any contaminant gives the cap.
        return (int)Math.Min(CONTAMINANT_PERCENTAGE_MAX, (long)contaminant * 10000 / water);
    }

    /// <summary>
    /// Returns the refusal line for the display name, with a default line for any other display.
    /// </summary>
    public static string GetReactionString(string display)
    {
        if (display.Equals(WaterFeatureHelper.GUTTERFLOW_WATER_DISPLAY))
        {
            return LocHelper.GetLocalizedDialogue("dialog_water_refuse_gutterflow");
        }
        else if (display.Equals(WaterFeatureHelper.RUST_WATER_DISPLAY))
        {
            return LocHelper.GetLocalizedDialogue("dialog_water_refuse_rust");
        }
        else if (display.Equals(WaterFeatureHelper.GHOSTWATER_DISPLAY))
        {
            return LocHelper.GetLocalizedDialogue("dialog_water_refuse_ghostwater");
        }
        else
        {
            return LocHelper.GetLocalizedDialogue("dialog_water_refuse_default");
        }
    }

    public static bool WillAcceptWater(GameItem targetItem, List<string> acceptedDisplays)
    {
        // Only items with the WATER tag can be accepted.
        if (!targetItem.IsTag("WATER"))
        {
            return false;
        }
        // Accepted when the item's current water display name is in the list.
        string waterDisplay = WaterFeatureHelper.GetCurrentWaterDisplay(targetItem);
        return acceptedDisplays.Contains(waterDisplay);
    }

    // Remove a volume in milliliter from the container
    public static void RemoveMl(GameItem container, int volumeInMl)
    {
        if (volumeInMl <= 0) return;

        // Multiplied in long and capped at int.MaxValue so very large ml values do not wrap
        // around.
        int volumeInPart = (int)Math.Min(int.MaxValue, volumeInMl * 1000L);

        int currentTotalVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            currentTotalVolume += container.GetTagReadonly(liquid.currentPart).GetInt();
        }

        // Asking for the whole volume or more zeroes every part, so no small contaminant amounts
        // are left behind.
        if (currentTotalVolume <= volumeInPart) // Avoid negative values, no orphaned contaminants
        {
            foreach (Liquid liquid in Liquid.Liquids)
            {
                container.ModifyTag(liquid.currentPart, state => state.Enable().SetInt(0));
            }
            WaterFeatureHelper.OnLiquidContainerPourOutOf(container);
        }
        else // Remove specified amount
        {
            int[] parts = GetLiquidParts(container);
            // SplitProportionally returns exactly volumeInPart here because it is less than the
            // total, and no part goes below zero.
            int[] removed = SplitProportionally(parts, volumeInPart);

            for (int i = 0; i < Liquid.Liquids.Count; i++)
            {
                int newAmount = parts[i] - removed[i];
                container.ModifyTag(Liquid.Liquids[i].currentPart, state => state.Enable().SetInt(newAmount));
            }
            WaterFeatureHelper.OnLiquidContainerPourOutOf(container);
        }
    }



    // Remove part volume from the container
    public static void Remove(GameItem container, int volumeInPart)
    {
        if (volumeInPart <= 0) return;

        int currentTotalVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            currentTotalVolume += container.GetTagReadonly(liquid.currentPart).GetInt();
        }

        if (currentTotalVolume <= volumeInPart) // Avoid negative values, no orphaned contaminants
        {
            foreach (Liquid liquid in Liquid.Liquids)
            {
                container.ModifyTag(liquid.currentPart, state => state.Enable().SetInt(0), true);
            }
            WaterFeatureHelper.OnLiquidContainerPourOutOf(container);
        }
        else // Remove specified amount
        {
            int[] parts = GetLiquidParts(container);
            int[] removed = SplitProportionally(parts, volumeInPart);

            for (int i = 0; i < Liquid.Liquids.Count; i++)
            {
                int newAmount = parts[i] - removed[i];
                container.ModifyTag(Liquid.Liquids[i].currentPart, state => state.Enable().SetInt(newAmount), true);
            }
            WaterFeatureHelper.OnLiquidContainerPourOutOf(container);
        }
    }

    // Remove a part volume from the container and return the actual amounts removed, the container loses them, nothing is added anywhere else
    // Returns one (liquid identifier, amount in parts) entry per liquid that was actually removed
    public static List<KeyValuePair<string, int>> RemoveAndReturn(GameItem container, int volumeInPart)
    {
        List<KeyValuePair<string, int>> removedParts = new List<KeyValuePair<string, int>>();

        if (volumeInPart <= 0) return removedParts;

        int currentTotalVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            currentTotalVolume += container.GetTagReadonly(liquid.currentPart).GetInt();
        }

        // Everything is removed, and each non-zero part is reported at its full amount.
        if (currentTotalVolume <= volumeInPart) // Avoid negative values, no orphaned contaminants
        {
            foreach (Liquid liquid in Liquid.Liquids)
            {
                int currentAmount = container.GetTagReadonly(liquid.currentPart).GetInt();
                if (currentAmount > 0)
                {
                    removedParts.Add(new KeyValuePair<string, int>(liquid.identifier, currentAmount));
                }
                container.ModifyTag(liquid.currentPart, state => state.Enable().SetInt(0));
            }
            WaterFeatureHelper.OnLiquidContainerPourOutOf(container);
        }
        else // Remove specified amount
        {
            int[] parts = GetLiquidParts(container);
            int[] removed = SplitProportionally(parts, volumeInPart);

            for (int i = 0; i < Liquid.Liquids.Count; i++)
            {
                Liquid liquid = Liquid.Liquids[i];
                int removedAmount = removed[i];

                if (removedAmount > 0)
                {
                    removedParts.Add(new KeyValuePair<string, int>(liquid.identifier, removedAmount));
                }

                int newAmount = parts[i] - removedAmount;
                container.ModifyTag(liquid.currentPart, state => state.Enable().SetInt(newAmount));
            }
            WaterFeatureHelper.OnLiquidContainerPourOutOf(container);
        }

        return removedParts;
    }

    // Check if the container is full (of any liquid)
    public static bool IsFull(GameItem container)
    {
        int totalVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            // Sum up all liquid parts
            totalVolume += container.GetTagReadonly(liquid.currentPart).GetInt();
        }

        // Get container's max capacity
        int maxCapacity = container.GetTagReadonly(LIQUID_CONTAINER_CAPACITY).GetInt();

        // An overfilled container also counts as full. There is no container tag check here.
        return totalVolume >= maxCapacity;
    }

    // Check if a container still holds evaporative liquid past the dry tolerance
    public static bool IsWet(GameItem container)
    {
        int totalVolume = 0;
        foreach (Liquid liquid in Liquid.Liquids)
        {
            if (liquid.isEvaporative)
            {
                totalVolume += container.GetTagReadonly(liquid.currentPart).GetInt();
            }
        }
        // Only evaporative liquids count. DRY_TOLERANCE_UL is 100 parts, 0.1 ml, and exactly 100
        // still counts as dry.
        return totalVolume > DRY_TOLERANCE_UL;
    }

    public static void SetLastScanResult(GameItem gameItem)
    {
        if (gameItem == null) return;
        // Check if the item has the LIQUID_CONTAINER_TAG
        if (!gameItem.IsTag(LIQUID_CONTAINER_TAG)) return;

        int waterPurityValue = GetWaterPurity(gameItem);
        // Purity / 100 with two decimals. Example: 9900 shows as "99.00%".
        string scanText = "[" + LocHelper.GetLocalizedMechanic("mech_last_scan")
            + "]: " + (waterPurityValue / 100.0).ToString("F2") + "% "
            + WaterFeatureHelper.GetWaterDisplayName(waterPurityValue);

        // Skip the tag write when the scan text is already current
        TagState existingScanTag = gameItem.GetTagReadonly(LAST_SCAN_RESULT_TAG);
        // An unchanged result skips the tag write and the state sync.
        if (existingScanTag.IsEnabled() && scanText.Equals(existingScanTag.GetString()))
        {
            return;
        }

        gameItem.ModifyTag(LAST_SCAN_RESULT_TAG, state => state.Enable().SetString(scanText), true);
        gameItem.SyncModifiedState();
    }

    // Clear the last scan result
    public static void ResetLastScanResult(GameItem gameItem)
    {
        if (gameItem == null) return;
        // The tag is disabled and its text cleared, so the tooltip stops showing the scan line.
        gameItem.ModifyTag(LAST_SCAN_RESULT_TAG, state => state.Disable().SetString(""));
    }

    /// <summary>
    /// Averages the part colours weighted by amount times colorMultiplier, with multipliers under 1
    /// treated as 1. Example: 900 water at multiplier 1 and 100 contaminant at multiplier 9 weigh
    /// the same, so the result lies halfway between the two colours. Colours that fail to parse are
    /// skipped.
    /// </summary>
    public static string GetLiquidContainerColor(GameItem gameItem)
    {
        float totalWeight = 0f;
        float totalR = 0f;
        float totalG = 0f;
        float totalB = 0f;

        foreach (Liquid liquid in Liquid.Liquids)
        {
            int value = gameItem.GetTagReadonly(liquid.currentPart).GetInt();
            if (value > 0)
            {
                if (UnityEngine.ColorUtility.TryParseHtmlString("#" + liquid.color, out UnityEngine.Color parsedColor))
                {
                    // Weight: amount times the liquid's color multiplier
                    float weight = value * Mathf.Max(1, liquid.colorMultiplier);

                    totalR += parsedColor.r * weight;
                    totalG += parsedColor.g * weight;
                    totalB += parsedColor.b * weight;
                    totalWeight += weight;
                }
            }
        }

        if (totalWeight <= 0f)
        {
            // Empty or unparsable gives black; the sprite functions return null for empty
            // containers before they ask for a colour.
            return "000000";
        }

        // Calculate the weighted average
        totalR /= totalWeight;
        totalG /= totalWeight;
        totalB /= totalWeight;

        // Convert the color back to hex without forcing full brightness
        return MetaHelper.ColorToHex(new UnityEngine.Color(totalR, totalG, totalB));
    }
}
