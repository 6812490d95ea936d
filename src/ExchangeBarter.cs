/*
 * Defines trade offers that take matching items from the emporium trashcan and queue rewards in
 * the exchange manager's itemsBuffer. ExchangeBarter holds a list of conditions, a per-night
 * acceptance counter and an onAccept callback. ExchangeList builds each concrete offer by filling
 * those fields and attaching a reward lambda. A barter can be accepted only after Reset copies
 * barterCounterPerNight into currentBarterCounter. Accept then matches the items, decrements the
 * counter, runs the callback with the matched items and destroys them. Reward callbacks add new
 * items to itemsBuffer, or in one case change reputation, instead of placing items anywhere
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One trade offer. Every entry in conditions must be met by its own distinct trashcan item, and at
/// most currentBarterCounter trades go through before the next Reset.
/// </summary>
public class ExchangeBarter
{
    public string identifier;
    /// <summary>
    /// ExchangeManager.HandleExchange processes barters in descending priority, so a higher value
    /// gets first pick of trashcan items that several barters could use.
    /// </summary>
    public int priority;
    /// <summary>
    /// Each condition uses up one item. Repeating a condition, as the factories do, means that many
    /// matching items are needed.
    /// </summary>
    public List<BarterCondition> conditions = new List<BarterCondition>();
    /// <summary>
    /// Value that Reset copies into currentBarterCounter. Every factory here sets it to 1.
    /// </summary>
    public int barterCounterPerNight = 1;
    /// <summary>
    /// Trades left this night. The factories start it at 0, so nothing can be accepted until Reset
    /// has run.
    /// </summary>
    public int currentBarterCounter = 0;

    /// <summary>
    /// Receives the matched items before they are destroyed, so the reward code can still read
    /// their purity, tags or value.
    /// </summary>
    public Action<List<GameItem>> onAccept;
    /// <summary>
    /// Set to true by each factory whose barter ExchangeManager.Init puts in promotionalBarter.
    /// </summary>
    public bool isPromotional;

    public bool IsRequiredItemPresent()
    {
        // Needs a distinct match for every condition. The non-zero check keeps a barter with no
        // conditions from counting as satisfied. GetRequiredItems runs twice here, and each run
        // rescans the trashcan.
        if (GetRequiredItems().Count == conditions.Count && GetRequiredItems().Count != 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same first-fit matching as GetRequiredItems, but marks an item as used by removing
    /// it from the scanned list. The break right after Remove leaves the inner foreach before the
    /// changed list is enumerated again.
    /// </summary>
    public List<GameItem> GetRequiredItemsOld()
    {
        var trashcanItems = GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.trashcan);
        var requiredItems = new List<GameItem>();
        foreach (var mc in conditions)
        {
            foreach (var item in trashcanItems)
            {
                if (mc.IsItemValid(item))
                {
                    requiredItems.Add(item);
                    trashcanItems.Remove(item);
                    break;
                }
            }
        }
        return requiredItems;
    }

    /// <summary>
    /// Matches conditions in order, giving each the first trashcan item it accepts that is not yet
    /// taken. There is no backtracking, so the result depends on the order of the conditions and of
    /// the trashcan items.
    /// </summary>
    public List<GameItem> GetRequiredItems()
    {
        // A null scan result is treated as an empty trashcan, which yields an empty list.
        var trashcanItems = GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.trashcan)
                             ?? new List<GameItem>();

        var requiredItems = new List<GameItem>();
        // Keeps one item from satisfying two conditions. For example, FilterBarter's three
        // identical conditions need three separate water filters.
        var usedItems = new HashSet<GameItem>();

        foreach (var mc in conditions)
        {
            var matchedItem = trashcanItems.FirstOrDefault(gameItem => !usedItems.Contains(gameItem) && mc.IsItemValid(gameItem));
            // A condition with no match is skipped, so the list can be shorter than conditions.
            // Callers compare the two counts.
            if (matchedItem != null)
            {
                requiredItems.Add(matchedItem);
                usedItems.Add(matchedItem);
            }
        }

        return requiredItems;
    }

    /// <summary>
    /// Needs both a full set of items and at least one trade left this night.
    /// </summary>
    public bool CanAccept()
    {
        if (IsRequiredItemPresent() && currentBarterCounter > 0)
            return true;
        return false;
    }

    /// <summary>
    /// Does not check currentBarterCounter itself. HandleExchange calls CanAccept before this.
    /// </summary>
    public void Accept()
    {
        if (!IsRequiredItemPresent())
        {
            return;
        }
        Debug.Log(identifier + " Exchange Accepted");
        
        // Matched again here instead of reusing the check's result, so the items destroyed are
        // exactly those passed to onAccept.
        var trashcanItems = GetRequiredItems();
        currentBarterCounter--;
        // The callback runs before Destroy so reward formulas can read the items being used up.
        onAccept?.Invoke(trashcanItems);
        for (var index = trashcanItems.Count - 1; index >= 0; index--)
        {
            var item = trashcanItems[index];
            // Each matched item is destroyed, which takes it out of the trashcan so lower-priority
            // barters in the same pass cannot match it.
            item.Destroy();
        }
    }

    public void Reset()
    {
        // Restores this night's quota. ExchangeManager.Reset calls this for every barter.
        currentBarterCounter = barterCounterPerNight;
    }
}

/// <summary>
/// Static factories for every barter, plus the helpers their rewards use. Each call returns a new
/// instance with its own counter and condition list.
/// </summary>
public class ExchangeList
{
    /// <summary>
    /// Module identifiers that ModuleBarter can give, excluded from ES3 save data. Entry i pairs
    /// with modulePoolOdd[i].
    /// </summary>
    [ES3NonSerializable]
    public static List<string> modulePool = new List<string>()
    {
        "system_module_performance",
        "system_module_efficiancy",
        "system_module_quality",
        "system_module_overclock",
        "system_module_eco",
        "system_module_fineness",
    };
    /// <summary>
    /// Relative weights, one per modulePool entry, read by index. Both lists must keep the same
    /// length and order.
    /// </summary>
    [ES3NonSerializable]
    public static List<int> modulePoolOdd = new List<int>()
    {
        100,
        100,
        100,
        33,
        33,
        33,
    };

    public static ExchangeBarter FilterBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "filter_barter";        
        barter.priority = 1;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;
        // Three water filters in, one new filter out. The callback ignores the items it receives.
        barter.onAccept = (_) => PlayerStore.Instance.exchangeManager.itemsBuffer.Add(PreBuiltItemHelper.WaterFilter());

        var mc1 = new BarterCondition();
        mc1.requiredItemId = "water_filter";
        barter.conditions.Add(mc1);
        var mc2 = new BarterCondition();
        mc2.requiredItemId = "water_filter";
        barter.conditions.Add(mc2);
        var mc3 = new BarterCondition();
        mc3.requiredItemId = "water_filter";
        barter.conditions.Add(mc3);
        return barter;
    }

    public static ExchangeBarter ModuleBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "module_barter";
        barter.priority = 1;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;
        barter.onAccept = (acceptedItems) =>
        {
            // When this roll succeeds, the neural core replaces the module reward entirely and the
            // weighted pick below is skipped.
            if (RNG.Roll(1))
            {
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("system_capped_neural_core"));
                return;
            }
            // Identifiers of the traded modules. Pool entries with these identifiers are left out,
            // so the reward is a different module type. If both traded modules share an
            // identifier, only that one entry is dropped.
            var acceptedItemsIds = acceptedItems.Select(item => item.identifier).ToList();
            List<(string, int)> pool = new();
            for (var i = 0; i < modulePool.Count; i++)
            {
                string itemmm = modulePool[i];               
                if (!acceptedItemsIds.Contains(itemmm))
                {
                    // Если текущего элемента нет в списке, добавляем его в уменьшенный список
                    pool.Add((itemmm, modulePoolOdd[i]));
                }
            }
            // Weighted pick: a running sum of weights is compared with randInt. Example: trading
            // system_module_performance and system_module_quality leaves efficiancy 100, overclock
            // 33, eco 33 and fineness 33, for a total of 199. A randInt of 150 passes 100 and 133
            // but is below 166, so the eco module is given.
            if (pool.Count > 0)
            {
                var poolTick = pool.Sum(m => m.Item2);
                int randInt = RNG.GetRandomIntExculsive(0, poolTick);
                int loopLine = 0;
                foreach (var tuple in pool)
                {
                    var moduleId = tuple.Item1;
                    var moduleOdd = tuple.Item2;
                    loopLine += moduleOdd;
                    if (randInt < loopLine)
                    {
                        PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item(moduleId));
                        return;
                    }
                }
            }
        };

        var mc1 = new BarterCondition();
        // Matched by tag instead of identifier, so any two MODULE items qualify.
        mc1.requiredItemTag = "MODULE";
        barter.conditions.Add(mc1);
        var mc2 = new BarterCondition();
        mc2.requiredItemTag = "MODULE";
        barter.conditions.Add(mc2);
        return barter;
    }

    public static ExchangeBarter DreamDustBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "dream_dust_barter";
        barter.priority = 2;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;
        barter.onAccept = (acceptedItems) =>
        {
            var valueEquivalent = 0;
            foreach (var item in acceptedItems)
            {
                // Each item's purity is cut to an int before summing. Two items at 45.7 and 30.2
                // give 45 + 30 = 75.
                valueEquivalent += (int)ChemicalProductHelper.GetPurity(item);
            }
            // A total below 60 uses up the items with no reward. From 60 to 119 the reduced
            // variants apply, so the 75 example gets no doubled items. At 120 or more isGoodPurity
            // stays true.
            if (valueEquivalent < 60)
                return;
            bool isGoodPurity = true;
            if (valueEquivalent < 120)
            {
                isGoodPurity = false;
            }

            // Rolls are tried in sequence and the first success picks the reward. A later branch
            // is reached only when every earlier roll fails, and the final else gives processed
            // meat.
            if (RNG.Roll(15))
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(PreBuiltItemHelper.WaterFilter());
            else if (RNG.Roll(15))
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("small_raw_meat"));
            else if (RNG.Roll(15))
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(PreBuiltItemHelper.RealIngotPurity("INGOT_PURITY_FAIR"));
            else if (RNG.Roll(1) & isGoodPurity)
            {
                // The & in this branch's condition still performs RNG.Roll when isGoodPurity is
                // false. A low-purity trade therefore uses up the roll but can never take this
                // branch.
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("energy_credit_breeder"));
            }
            else if (RNG.Roll(1) & isGoodPurity)
            {
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("scav_token"));
            }
            else if (RNG.Roll(8))
            {
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("common_electronic"));
                if (isGoodPurity)
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("common_electronic"));
            }
            else if (RNG.Roll(5))
            {
               
                if (isGoodPurity)
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("kitchen_cleaver"));
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("kitchen_knife"));
            }
            else if (RNG.Roll(8))
            {
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("common_medical"));
                if (isGoodPurity)
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("common_medical"));
            }
            else if (RNG.Roll(2))
            {
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("birth_control_pill"));
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("birth_control_pill"));
                if (isGoodPurity)
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("pack_condom"));
            }
            else if (!StartingPerk.IsBannedCommissary() && RNG.Roll(10))
            {
                // Reached only when StartingPerk.IsBannedCommissary() is false. The && skips the
                // roll otherwise.
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(PreBuiltItemHelper.CreateRealStamp80());
            }
            else if (RNG.Roll(4) & isGoodPurity)
            {
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(PreBuiltItemHelper.EnergyCredit(100));
            }
            else if (RNG.Roll(10))
            {
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("blood_bag"));
                if (isGoodPurity)
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("blood_bag"));
            }
            else
            {
                // Fallback when no roll succeeded: one processed meat, or three at good purity.
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("processed_meat"));
                if (isGoodPurity)
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("processed_meat"));
                if (isGoodPurity)
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("processed_meat"));
            }
        };

        var mc1 = new BarterCondition();
        mc1.requiredItemId = "dream_dust";
        barter.conditions.Add(mc1);
        var mc2 = new BarterCondition();
        mc2.requiredItemId = "dream_dust";
        barter.conditions.Add(mc2);
        return barter;
    }

    public static ExchangeBarter CommandKeycardBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "commandKeycardBarter";
        barter.priority = 1;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;

        // One command keycard in, two department keycards out.
        barter.onAccept = (_) =>
        {
            var dep_keycards = new string[]{
                "sec_keycard",
                "eng_keycard",
                "med_keycard"
            };

            for (var i = 0; i < 2; i++)
            {
                // UnityEngine.Random.Range with int arguments excludes the maximum, so index runs
                // from 0 to 2. The two draws are independent and may give the same keycard.
                var index = UnityEngine.Random.Range(0, dep_keycards.Length);
                GameItem keycard = DirectoryMaster.Item(dep_keycards[index]);
                PlayerStore.Instance.exchangeManager.itemsBuffer.Add(keycard);
            }
        };

        var mc = new BarterCondition();
        mc.requiredItemId = "cmd_keycard";
        barter.conditions.Add(mc);
        return barter;
    }

    public static ExchangeBarter PoisonBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "poison_barter";
        barter.priority = 1;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;

        barter.onAccept = (acceptedItems) =>
        {
            int credit = 0;
            foreach (var item in acceptedItems)
            {
                if (item.IsTag("CHEMICAL_PRODUCT_TAG"))
                {
                    // The cast binds before the division, so a purity of 81.6 becomes 81 and adds
                    // 40.
                    credit += (int)ChemicalProductHelper.GetPurity(item) / 2;
                }
                else
                {
                    // Items that are not chemical products get the contraband and restricted
                    // features applied before their current value is read and added.
                    ContrabandHelper.ApplyContrabandFeature(item);
                    PermitHelper.ApplyRestrictedFeature(item);
                    credit += (int)item.GetCurrentValue(false, true, true);
                }
            }
            // Caps the reward. Two items worth 70 and 60 give an energy credit of 100, and a
            // negative total gives 0.
            credit = Mathf.Clamp(credit, 0, 100);
            PlayerStore.Instance.exchangeManager.itemsBuffer.Add(PreBuiltItemHelper.EnergyCredit(credit));
        };

        var mc1 = new BarterCondition();
        mc1.requiredItemTag = "POISON";
        barter.conditions.Add(mc1);
        var mc2 = new BarterCondition();
        mc2.requiredItemTag = "POISON";
        barter.conditions.Add(mc2);
        return barter;
    }

    public static ExchangeBarter BulletBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "bullet_barter";
        barter.priority = 1;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;

        barter.onAccept = (acceptedItems) =>
        {
            var illegalness = 0;
            foreach (var item in acceptedItems)
            {
                // Contraband and restricted levels of all matched items are summed. Two items at
                // levels 1 and 0 each give 2, so the loop below queues 4 rewards.
                illegalness += ContrabandHelper.GetContrabandLevel(item);
                illegalness += ContrabandHelper.GetRestrictedLevel(item);
            }

            // A non-negative sum gives at least two rewards. Each draw runs the same roll chain
            // and falls back to galaxy_blend.
            for (var i = 0; i < illegalness + 2; i++)
            {
                if (RNG.Roll(20))
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("cat_bar"));
                else if (RNG.Roll(20))
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("processed_meat"));
                else if (RNG.Roll(20))
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("soda_red"));
                else if (RNG.Roll(20))
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("processed_milk"));
                else
                    PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("galaxy_blend"));
            }
        };

        var mc1 = new BarterCondition();
        mc1.requiredItemTag = "AMMUNITION";
        barter.conditions.Add(mc1);
        var mc2 = new BarterCondition();
        mc2.requiredItemTag = "AMMUNITION";
        barter.conditions.Add(mc2);
        return barter;
    }

    public static ExchangeBarter SmugglerBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "smuggler_barter";
        // Priority 10 is the highest among these barters, so HandleExchange offers it the trashcan
        // first. It takes pink injectors ahead of ImmunivaxBarter when both could match.
        barter.priority = 10;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;

        barter.onAccept = (acceptedItems =>
        {
            PlayerStore.Instance.exchangeManager.itemsBuffer.Add(DirectoryMaster.Item("smuggler_bay_mod"));
        });

        var mc1 = new BarterCondition();
        mc1.requiredItemId = "smuggler_bay";
        barter.conditions.Add(mc1);

        // Together with the smuggler_bay condition this makes nine conditions, so nine items must
        // be present at once.
        for (var i = 0; i < 8; i++)
        {
            var mc = new BarterCondition();
            mc.requiredItemId = "pink_injector";
            barter.conditions.Add(mc);
        }
        return barter;
    }
    /// <summary>
    /// Promotional barter for four dream dust, whose reward table depends on the average purity of
    /// those items.
    /// </summary>
    public static ExchangeBarter ImprovedDreamDustBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "improved_dream_dust_barter";
        barter.priority = 4;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;
        barter.isPromotional = true;

        barter.onAccept = acceptedItems =>
        {
            // Uses the average rather than the sum. Purities 95, 92, 88 and 85 total 360 and
            // average 90, which selects the 90 tier in ImprovedDreamDustRewards. An empty list
            // gives 0 and the lowest tier.
            var totalPurity = acceptedItems.Sum(item => ChemicalProductHelper.GetPurity(item));
            var averagePurity = acceptedItems.Count > 0 ? totalPurity / acceptedItems.Count : 0;

            var p = ImprovedDreamDustRewards(averagePurity);
            // The action RNG.GetOdd returns from the weighted table is invoked once, so one bundle
            // of items is queued per trade.
            var f = RNG.GetOdd(p);
            f.Invoke();
        };

        // Add 4 conditions for dream dust items
        for (int i = 0; i < 4; i++)
        {
            var condition = new BarterCondition { requiredItemId = "dream_dust" };
            barter.conditions.Add(condition);
        }

        return barter;
    }

    /// <summary>
    /// Tiers are tested from the highest threshold down, so the first table whose lower bound the
    /// average reaches is returned. The weights in every table add up to 100. Each action queues
    /// its items only when invoked, not when the table is built.
    /// </summary>
    private static (Action, int)[] ImprovedDreamDustRewards(double averagePurity)
    {
        if (averagePurity >= 99)
        {
            return new (Action, int)[]
            {
                (() =>
                {
                    GiveExchangeItem("black_injector");
                    GiveExchangeItem(() => PreBuiltItemHelper.CreateRealGenuineInjector());
                }, 40),
                (() =>
                {
                    GiveExchangeItem("blue_blood_bag", count: 2);
                }, 30),
                (() =>
                {
                    GiveExchangeItem(() => PreBuiltItemHelper.CreateRealGenuineInjector(), count: 3);
                }, 20),
                (() =>
                {
                    GiveExchangeItem("black_injector", count: 2);
                }, 10),
            };
        }

        if (averagePurity >= 90)
        {
            return new (Action, int)[]
            {
                (() =>
                {
                    GiveExchangeItem("black_injector");
                }, 30),
                (() =>
                {
                    GiveExchangeItem(() => PreBuiltItemHelper.CreateRealGenuineInjector(), count: 2);
                    GiveExchangeItem("salve");
                }, 25),
                (() =>
                {
                    GiveExchangeItem("blue_blood_bag");
                    GiveExchangeItem("pink_injector", count: 2);
                }, 20),
                (() =>
                {
                    GiveExchangeItem("surgery_tool");
                    GiveExchangeItem(() => PreBuiltItemHelper.CreateRealGenuineInjector(), count: 1);
                }, 15),
                (() =>
                {
                    GiveExchangeItem("black_injector");
                    GiveExchangeItem("blue_blood_bag");
                }, 10),
            };
        }

        if (averagePurity >= 80)
        {
            return new (Action, int)[]
            {
                (() =>
                {
                    GiveExchangeItem(() => PreBuiltItemHelper.CreateRealGenuineInjector());
                    GiveExchangeItem("pink_injector", count: 3);
                }, 30),
                (() =>
                {
                    GiveExchangeItem("common_medical", count: 5);
                    GiveExchangeItem("salve");
                }, 20),
                (() =>
                {
                    GiveExchangeItem("blue_blood_bag");
                    GiveExchangeItem("blood_bag");
                }, 20),
                (() =>
                {
                    GiveExchangeItem("surgery_tool");
                    GiveExchangeItem("blood_bag", count: 2);
                }, 15),
                (() =>
                {
                    GiveExchangeItem("black_injector");
                }, 15),
            };
        }

        if (averagePurity >= 60)
        {
            return new (Action, int)[]
            {
                (() =>
                {
                    GiveExchangeItem("pink_injector", count: 3);
                }, 44),
                (() =>
                {
                    GiveExchangeItem("common_medical", count: 5);
                }, 14),
                (() =>
                {
                    GiveExchangeItem(() =>PreBuiltItemHelper.CreateRealExpiredInjector());
                    GiveExchangeItem("blood_bag", count: 2);
                }, 12),
                (() =>
                {
                    GiveExchangeItem("blood_bag", count: 5);
                }, 11),
                (() =>
                {
                    GiveExchangeItem(() => PreBuiltItemHelper.CreateRealGenuineInjector());
                }, 7),
                (() =>
                {
                    GiveExchangeItem("black_injector");
                }, 6),
                (() =>
                {
                    GiveExchangeItem("blue_blood_bag");
                }, 6),
            };
        }

        if (averagePurity >= 45)
        {
            return new (Action, int)[]
            {
                (() =>
                {
                    GiveExchangeItem("pink_injector", count: 2);
                }, 35),
                (() =>
                {
                    GiveExchangeItem("common_medical", count: 2);
                }, 25),
                (() =>
                {
                    GiveExchangeItem(() => PreBuiltItemHelper.CreateRealExpiredInjector());
                }, 20),
                (() =>
                {
                    GiveExchangeItem("blood_bag", count: 3);
                }, 15),
                (() =>
                {
                    GiveExchangeItem(() => PreBuiltItemHelper.CreateRealGenuineInjector());
                }, 5),
            };
        }

        if (averagePurity >= 30)
        {
            return new (Action, int)[]
            {
                (() =>
                {
                    GiveExchangeItem("bandage_item", count: 1);
                    GiveExchangeItem("hemostatic_bandage_item", count: 1);
                    GiveExchangeItem("topical_bandage_item", count: 1);
                }, 40),
                (() =>
                {
                    GiveExchangeItem("common_medical");
                }, 35),
                (() =>
                {
                    GiveExchangeItem("pink_injector");
                }, 25),
            };
        }

        // Averages below 30, including the 0 from an empty list, always get two bandages.
        return new (Action, int)[]
        {
            (() =>
            {
                GiveExchangeItem("bandage_item", count: 2);
            }, 100),
        };
    }

    private static void GiveExchangeItem(string identifier, int count = 1)
    {
        // Wraps the identifier in a factory, so each copy comes from its own DirectoryMaster.Item
        // call.
        GiveExchangeItem(() => DirectoryMaster.Item(identifier), count);
    }

    private static void GiveExchangeItem(Func<GameItem> create, int count = 1)
    {
        // Calls create once per copy, so count 3 queues three separate items. A count of 0 or less
        // queues nothing.
        for (int i = 0; i < count; i++)
        {
            PlayerStore.Instance.exchangeManager.itemsBuffer.Add(create());
        }
    }

    public static ExchangeBarter SecCrateBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "sec_crate_barter";
        barter.priority = 2;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;
        barter.isPromotional = true;

        barter.onAccept = (acceptedItems =>
        {
            PlayerStore.Instance.exchangeManager.itemsBuffer.Add(PreBuiltItemHelper.LootCrateSecurity());
        });

        // Three security keycards for one security loot crate.
        for (var i = 0; i < 3; i++)
        {
            var mc = new BarterCondition();
            mc.requiredItemId = "sec_keycard";
            barter.conditions.Add(mc);
        }
        return barter;
    }
    public static ExchangeBarter MedCrateBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "med_crate_barter";
        // Priority 8 places it second only to SmugglerBarter when HandleExchange sorts the
        // barters.
        barter.priority = 8;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;
        barter.isPromotional = true;

        barter.onAccept = (acceptedItems =>
        {
            PlayerStore.Instance.exchangeManager.itemsBuffer.Add(PreBuiltItemHelper.LootCrateMedical());
        });

        for (var i = 0; i < 4; i++)
        {
            var mc = new BarterCondition();
            mc.requiredItemId = "med_keycard";
            barter.conditions.Add(mc);
        }
        return barter;
    }
    public static ExchangeBarter EngCrateBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "eng_crate_barter";
        barter.priority = 2;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;
        barter.isPromotional = true;

        barter.onAccept = (acceptedItems =>
        {
            PlayerStore.Instance.exchangeManager.itemsBuffer.Add(PreBuiltItemHelper.LootCrateEngineering());
        });

        // Four engineering keycards for one engineering loot crate.
        for (var i = 0; i < 4; i++)
        {
            var mc = new BarterCondition();
            mc.requiredItemId = "eng_keycard";
            barter.conditions.Add(mc);
        }
        return barter;
    }
    public static ExchangeBarter SeedBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "seed_barter";
        barter.priority = 2;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;
        barter.isPromotional = true;

        barter.onAccept = (acceptedItems =>
        {
            PlayerStore.Instance.exchangeManager.itemsBuffer.Add(PreBuiltItemHelper.EnergyCredit(100));
        });

        // Five SEED-tagged items, matched by tag, for a fixed energy credit of 100.
        for (var i = 0; i < 5; i++)
        {
            var mc = new BarterCondition();
            mc.requiredItemTag = "SEED";
            barter.conditions.Add(mc);
        }
        return barter;
    }
    public static ExchangeBarter BMRepBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "bm_rep_barter";
        barter.priority = 2;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;
        barter.isPromotional = true;

        barter.onAccept = (acceptedItems =>
        {
            // Gives no item. The reward is a direct reputation change, so nothing reaches
            // itemsBuffer.
            StoreReputation.ModBMReputation(25);
        });

        var mc = new BarterCondition();
        mc.requiredItemId = "scav_token";
        barter.conditions.Add(mc);
        return barter;
    }

    public static ExchangeBarter ImmunivaxBarter()
    {
        var barter = new ExchangeBarter();
        barter.identifier = "immunivax_barter";
        barter.priority = 1;
        barter.barterCounterPerNight = 1;
        barter.currentBarterCounter = 0;
        barter.isPromotional = true;

        barter.onAccept = (acceptedItems =>
        {
            PlayerStore.Instance.exchangeManager.itemsBuffer.Add(PreBuiltItemHelper.CreateRealGenuineInjector());
        });

        // Two pink injectors for one genuine injector. SmugglerBarter, with higher priority,
        // competes for the same items.
        for (var i = 0; i < 2; i++)
        {
            var mc = new BarterCondition();
            mc.requiredItemId = "pink_injector";
            barter.conditions.Add(mc);
        }
        return barter;
    }
}
