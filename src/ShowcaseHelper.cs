/*
 * Reads the items in the emporium showcase (EmporiumEntry.Instance.showcaseElement.childItems) to
 * decide which clients the shop attracts and to forecast tonight's spawn chances.
 * GetDisplayCasePrediction builds (client id, chance, trigger item) entries from gun permits, scav
 * tokens, black lamp invitations, signs and a displayed certificate. OnGunBuyersRolled then feeds
 * the roll outcome back into per-tier missed-day counters kept on the store client manager.
 * HandleDisplayCase takes the top displayed item types through CreateClientByStockType, which
 * picks a client tier from the type's total displayed value, the day counter and store
 * attractiveness. Sign supplier picks are cached in a static dictionary shared between calls until
 * ClearPendingSupplierPicks runs.
 */
using System;
using System.Linq;
using UnityEngine;

public static class ShowcaseHelper
{
    /// <summary>
    /// Day gates for the tier 2 and tier 3 clients in CreateClientByStockType. A gate passes when
    /// dayCounter is at or above it, so with 0 the tier 2 gate is open on every non-negative day.
    /// </summary>
    public const int T2_SPAWN_DAY = 0;
    public const int T3_SPAWN_DAY = 14;

    /// <summary>
    /// Tag key that marks an item as a showcase special item. HasShowcaseSpecialItem and
    /// HasMerchandise split the showcase by it.
    /// </summary>
    public const string SHOWCASE_SPECIAL_ITEM_TAG = "SHOWCASE_SPECIAL_ITEM_TAG";
    public const string SHOWCASE_SPECIAL_ITEM_TYPE = "SHOWCASE_SPECIAL_ITEM_TYPE";

    public const string SIGN_FIREARM = "sign_firearm";
    public const string SIGN_FIREARM_HEAVY = "sign_firearm_heavy";
    /// <summary>
    /// Percent chance given to the firearm sign supplier in GetDisplayCasePrediction.
    /// </summary>
    public const int FIREARM_SIGN_CHANCE = 40;

    public static void InitShowcaseSpecialItem(GameItem item, string type)
    {
        // Enables the special-item tag and stores the given type string as its value.
        item.ModifyTag(SHOWCASE_SPECIAL_ITEM_TAG, state =>
        {
            state.Enable().SetString(type);
        }, false);
    }

    public static bool HasShowcaseSpecialItem()
    {
        // Returns true as soon as one showcase item carries the special-item tag. An empty
        // showcase gives false.
        foreach (GameItem allItem in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            if (allItem.IsTag(SHOWCASE_SPECIAL_ITEM_TAG))
                return true;
        }
        return false;
    }

    public static bool HasMerchandise()
    {
        // Returns true when at least one showcase item lacks the special-item tag, so special
        // items alone do not count as merchandise. An empty showcase gives false.
        foreach (GameItem allItem in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            if (!allItem.IsTag(SHOWCASE_SPECIAL_ITEM_TAG))
                return true;
        }
        return false;
    }

    private static string PickRandomId(string[] ids)
    {
        // Uniform pick from a client id array using an index from RNG.GetRandomIntExculsive(0,
        // ids.Length). Every array passed in below holds at least one id.
        return ids[RNG.GetRandomIntExculsive(0, ids.Length)];
    }

    public static int GetTypeCount(string type)
    {
        int count = 0;
        // Counts showcase items whose GetGameItemType() contains type. GetDiscerningShopperChance
        // uses it to require at least one LUXURY_ITEM.
        foreach (GameItem allItem in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            if (allItem.GetGameItemType().Contains(type))
                count++;
        }
        return count;
    }

    // Energy cells also count towards the material display value.
    private static bool CountsAsDisplayType(GameItem gameItem, string type)
    {
        if (gameItem.GetGameItemType().Contains(type))
            return true;
        return type.Equals("MATERIAL") && gameItem.IsGameItemType("ENERGY_CELL");
    }

    public static int GetTypeTotalValue(string type)
    {
        int total = 0;
        // Each matching item's current value is truncated to int before it is added. When type is
        // MATERIAL, energy cells are added too. The sum is the display_case_value that
        // CreateClientByStockType compares against its tier thresholds.
        foreach (GameItem allItem in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            if (CountsAsDisplayType(allItem, type))
                total += (int)allItem.GetCurrentValue();
        }
        return total;
    }

    // Per-upgrade-tier client counters. A buyer's chance rises with the days since
    // they last walked into the shop (index 0 = basic permit, 1 = mid, 2 = high).
    private static int GetGunBuyerDaysMissed(int index)
    {
        StoreClientManager manager = PlayerStore.Instance.storeClientManager;
        // Indexes 0 and 1 have their own counters. Any other index, including 2, falls to the high
        // counter, so the order of GUN_BUYERS must match this mapping.
        switch (index)
        {
            case 0: return manager.gunBuyerDaysMissedBasic;
            case 1: return manager.gunBuyerDaysMissedMid;
            default: return manager.gunBuyerDaysMissedHigh;
        }
    }

    private static void SetGunBuyerDaysMissed(int index, int days)
    {
        StoreClientManager manager = PlayerStore.Instance.storeClientManager;
        switch (index)
        {
            case 0: manager.gunBuyerDaysMissedBasic = days; break;
            case 1: manager.gunBuyerDaysMissedMid = days; break;
            default: manager.gunBuyerDaysMissedHigh = days; break;
        }
    }

    // Base chance grows with days absent (capped at 100) and is then scaled by the
    // market modifier percent, clamped to 0..100.
    public static int GetGunBuyerChance(int index)
    {
        // Base chance times (2 + days missed) / 2, in integer math. A base of 50 with 1 missed day
        // gives 50*3/2 = 75, and with 2 missed days gives 100. A base of 35 with 1 missed day
        // gives 105/2 = 52.
        int raw = Mathf.Min(100, GUN_BUYERS[index].chance * (2 + GetGunBuyerDaysMissed(index)) / 2);
        // A market modifier of -20 gives a multiplier of 0.8, so 75 becomes 60. At -100 or below
        // the multiplier floors at 0 and the chance becomes 0.
        float multiplier = Mathf.Max(0f, 1f + GunOrderData.GetMarketModifierPercent() / 100f);
        // The clamp keeps positive market modifiers from pushing the result past 100.
        return Mathf.Clamp(Mathf.RoundToInt(raw * multiplier), 0, 100);
    }

    private static void AddGunBuyerPredictions(System.Collections.Generic.List<(string clientId, int chance, string label)> prediction)
    {
        for (int i = 0; i < GUN_BUYERS.Length; i++)
        {
            // Only buyers whose permit item is on the showcase get an entry, and its label is that
            // permit item id.
            if (!IsShowcaseContainItemById(GUN_BUYERS[i].itemId))
                continue;
            prediction.Add((GUN_BUYERS[i].clientId, GetGunBuyerChance(i), GUN_BUYERS[i].itemId));
        }
    }

    // For every gun buyer that was predicted: the ones that spawned reset their
    // missed-day counter, the rest keep accumulating so their chance climbs.
    public static void OnGunBuyersRolled(System.Collections.Generic.List<(string clientId, int chance, string label)> prediction, System.Collections.Generic.HashSet<string> spawnedIds)
    {
        for (int i = 0; i < GUN_BUYERS.Length; i++)
        {
            string clientId = GUN_BUYERS[i].clientId;
            // Buyers left out of the prediction, because their permit was not shown, keep their
            // counter unchanged.
            bool rolled = prediction.Exists(entry => entry.clientId == clientId);
            if (!rolled)
                continue;

            // A spawned buyer goes back to 0, so its chance returns to the base. A buyer that did
            // not spawn gets +1; going from 0 to 1 moves a base of 50 to 75 on the next
            // prediction.
            SetGunBuyerDaysMissed(i, spawnedIds.Contains(clientId) ? 0 : GetGunBuyerDaysMissed(i) + 1);
        }
    }

    private static string GetFirearmSellerId()
    {
        var candidateIds = new System.Collections.Generic.List<string>() { "ll_gun_seller", "merc_gun_seller" };
        var weights = new System.Collections.Generic.List<int>() { 100, 90 };
        // Fixed weights of 100 and 90 go to RNG.GetOdd, and the index it returns selects the id.
        return candidateIds[RNG.GetOdd(weights)];
    }

    /// <summary>
    /// Returns "*" if the given client is a gun buyer whose chance is modified,
    /// either by missed days or by the market modifier.
    /// </summary>
    public static string GetChanceSuffix(string clientId)
    {
        for (int i = 0; i < GUN_BUYERS.Length; i++)
        {
            if (GUN_BUYERS[i].clientId != clientId) continue;
            if (GetGunBuyerDaysMissed(i) > 0 || GunOrderData.GetMarketModifierPercent() != 0)
                return "*";
        }
        // Client ids not found in GUN_BUYERS never match and always end here with the empty
        // string.
        return "";
    }

    // Sign suppliers are picked once per sign; the cached pick is reused until
    // ClearPendingSupplierPicks is called.
    private static readonly System.Collections.Generic.Dictionary<string, string> pendingSupplierPicks
        = new System.Collections.Generic.Dictionary<string, string>();

    private static string PickOnce(string signId, System.Func<string> roll)
    {
        // The roll delegate runs only on a cache miss. Later calls for the same sign id return the
        // first result, so repeated predictions show the same supplier.
        if (!pendingSupplierPicks.TryGetValue(signId, out string cached))
        {
            cached = roll();
            pendingSupplierPicks[signId] = cached;
        }
        return cached;
    }

    public static void ClearPendingSupplierPicks()
    {
        // Empties the cache so each sign rolls its supplier again on the next
        // GetDisplayCasePrediction call.
        pendingSupplierPicks.Clear();
    }

    /// <summary>
    /// Returns the predicted spawns for tonight: each prospective client's id,
    /// chance percentage, and the item ID that triggers the chance. Lazy-rolls
    /// random pickers (food/material/medical/household/firearm supplier) once and caches
    /// them until ClearPendingSupplierPicks is called.
    /// </summary>
    public static System.Collections.Generic.List<(string clientId, int chance, string itemId)> GetDisplayCasePrediction()
    {
        var prediction = new System.Collections.Generic.List<(string clientId, int chance, string itemId)>();

        // Entries are appended in a fixed order: gun buyers, scav tokens, black lamp invitations,
        // signs, the certificate, then the two firearm signs.
        AddGunBuyerPredictions(prediction);

        int scavTokenCount = GetShowCaseContainItemCount("scav_token");
        if (scavTokenCount > 0)
        {
            // Each token adds 20 percent and no cap is applied here, so 3 tokens give 60 and 6
            // give 120.
            prediction.Add(("scavGeneral", scavTokenCount * 20, "scav_token"));
        }

        // Black lamp invitations
        foreach (var entry in BlackLampHelper.GetActiveInvitations())
        {
            string clientId = entry.Item1;
            int chance = entry.Item2;
            // Invitations with a zero or negative chance are skipped.
            if (chance > 0)
            {
                prediction.Add((clientId, chance, "black_lamp"));
            }
        }

        if (IsShowcaseContainItemById("sign_water"))
        {
            // This pick does not go through PickOnce. It depends only on the unlock state and the
            // day counter, so repeated calls on one day return the same id.
            prediction.Add((GetRandomWaterSupplierId(), 75, "sign_water"));
        }

        if (IsShowcaseContainItemById("sign_food"))
        {
            string pick = PickOnce("sign_food", GetFoodSupplierId);
            prediction.Add((pick, 75, "sign_food"));
        }

        if (IsShowcaseContainItemById("sign_material"))
        {
            string pick = PickOnce("sign_material", GetMaterialSupplierId);
            prediction.Add((pick, 75, "sign_material"));
        }

        if (IsShowcaseContainItemById("sign_ruined_machine"))
        {
            prediction.Add(("machine_scrapper", 75, "sign_ruined_machine"));
        }

        if (IsShowcaseContainItemById("sign_medical"))
        {
            string pick = PickOnce("sign_medical", GetMedSupplierId);
            prediction.Add((pick, 75, "sign_medical"));
        }

        if (IsShowcaseContainItemById("sign_household"))
        {
            string pick = PickOnce("sign_household", GetHouseholdSupplierId);
            prediction.Add((pick, 75, "sign_household"));
        }

        var displayedCert = AppraisalRankHelper.GetDisplayedCertificate();
        if (displayedCert != null)
        {
            // The label is the certificate's identifier rather than a fixed sign id, and the
            // chance comes from AppraisalRankHelper.
            prediction.Add(("scavAppraisalRandom", AppraisalRankHelper.GetAttractionChance(), displayedCert.identifier));
        }

        if (IsShowcaseContainItemById(SIGN_FIREARM))
        {
            // The firearm seller uses the same cache as the other signs. The heavy sign below
            // always names one fixed seller at 25.
            string pick = PickOnce(SIGN_FIREARM, GetFirearmSellerId);
            prediction.Add((pick, FIREARM_SIGN_CHANCE, SIGN_FIREARM));
        }

        if (IsShowcaseContainItemById(SIGN_FIREARM_HEAVY))
        {
            prediction.Add(("ul_gun_seller", 25, SIGN_FIREARM_HEAVY));
        }

        return prediction;
    }

    private static string GetRandomWaterSupplierId()
    {
        // Before the unlock, only this one seller is returned.
        if (!NetworkUpgrade.IsWaterTraderUnlocked())
        {
            return "honestBadWaterSeller";
        }

        // Rotation by day modulo 7. Day 8 gives 1, which is waterCompany. Day 14 gives 0 and falls
        // to the default arm.
        int dayCycle = StoreStation.Instance.dayCounter % 7;
        return dayCycle switch
        {
            1 => "waterCompany",
            2 => "waterSellerScav",
            3 => "honestBadWaterSeller",
            4 => "waterHishonestSellerScav",
            5 => "waterCompany",
            6 => "waterSellerScav",
            _ => "honestBadWaterSeller",
        };
    }

    private static string GetFoodSupplierId()
    {
        var candidateIds = new System.Collections.Generic.List<string>()
        {
            "scavGenericFoodSeller", "thiefGenericFoodSeller"
        };
        // Weights follow reputation: LL reputation plus 25, and BM reputation, each floored at 0.
        // LL 0 with BM 25 gives 25 against 25. LL 50 with BM 0 gives 75 against 0, so the thief
        // seller gets no weight.
        var weights = new System.Collections.Generic.List<int>()
        {
            Mathf.Max(0, StoreReputation.GetLLReputation() + 25),
            Mathf.Max(0, StoreReputation.GetBMReputation())
        };
        return candidateIds[RNG.GetOdd(weights)];
    }

    private static string GetMaterialSupplierId()
    {
        var candidateIds = new System.Collections.Generic.List<string>()
        {
            "scavGenericMaterialSeller", "thiefGenericMaterialSeller"
        };
        // Same reputation weighting as GetFoodSupplierId.
        var weights = new System.Collections.Generic.List<int>()
        {
            Mathf.Max(0, StoreReputation.GetLLReputation() + 25),
            Mathf.Max(0, StoreReputation.GetBMReputation())
        };
        return candidateIds[RNG.GetOdd(weights)];
    }


    private static string GetMedSupplierId()
    {
        var candidateIds = new System.Collections.Generic.List<string>()
        {
            "scavGenericMedSeller", "thiefGenericMedSeller"
        };
        // Same reputation weighting as GetFoodSupplierId.
        var weights = new System.Collections.Generic.List<int>()
        {
            Mathf.Max(0, StoreReputation.GetLLReputation() + 25),
            Mathf.Max(0, StoreReputation.GetBMReputation())
        };
        return candidateIds[RNG.GetOdd(weights)];
    }
    
    private static string GetHouseholdSupplierId()
    {
        var candidateIds = new System.Collections.Generic.List<string>()
        {
            "scavGenericHouseholdSeller", "thiefGenericHouseholdSeller"
        };
        // Same reputation weighting as GetFoodSupplierId.
        var weights = new System.Collections.Generic.List<int>()
        {
            Mathf.Max(0, StoreReputation.GetLLReputation() + 25),
            Mathf.Max(0, StoreReputation.GetBMReputation())
        };
        return candidateIds[RNG.GetOdd(weights)];
    }

    private static string GetLuxurySupplierId()
    {
        return "";
    }

    public static int GetDiscerningShopperChance()
    {
        // Each gate below returns 0, and only a request that passes all four gets the perk's
        // chance.
        if (!StoreReputation.IsPerkUnlocked("UL_DISCERNING_TASTE"))
        {
            return 0;
        }

        // Unless the intro was skipped, no discerning shopper appears on days up to and including
        // 13.
        if (!PlayerStore.Instance.skipIntro && StoreStation.Instance.dayCounter <= 13)
            return 0;

        if (GetTypeCount("LUXURY_ITEM") == 0)
        {
            return 0;
        }

        // A cooldown of 0 or 1 still allows the shopper; 2 or more blocks it.
        if (GetDiscerningShopperCooldownLeft() > 1)
        {
            return 0;
        }

        return StoreReputationPerk.GetDiscerningTasteChance();
    }

    public static int GetDiscerningShopperCooldownLeft()
    {
        // A missing tracker key leaves cooldownLeft at its default of 0, which counts as no
        // cooldown.
        PlayerStore.Instance.storeClientManager.clientTracker.TryGetValue("ulDiscerningShopper", out var cooldownLeft);
        return cooldownLeft;
    }

    public static int GetDiscerningShopperCooldownOpenings()
    {
        if (!StoreReputation.IsPerkUnlocked("UL_DISCERNING_TASTE"))
        {
            return 0;
        }

        // Cooldown 3 gives 2, while 1 or 0 gives 0. This matches the > 1 gate in
        // GetDiscerningShopperChance.
        return Mathf.Max(0, GetDiscerningShopperCooldownLeft() - 1);
    }

    public static System.Collections.Generic.List<StoreClient> HandleDisplayCase()
    {
        System.Collections.Generic.List<StoreClient> attractedClients = new System.Collections.Generic.List<StoreClient>();
        System.Collections.Generic.List<(string clientId, string attractedType)> displayCaseCustomers = GetDisplayCaseCustomer();
        
        foreach ((string clientId, string attractedType) in displayCaseCustomers)
        {
            StoreClient attractedClient = StoreClientListDict.CreateStoreClient(clientId);
            // Ids whose client cannot be created are dropped. The rest carry the type that drew
            // them in attractedType.
            if (attractedClient != null)
            {
                attractedClient.attractedType = attractedType;
                attractedClients.Add(attractedClient);
            }
        }
        
        return attractedClients;
    }

    public static System.Collections.Generic.List<string> GetDisplayCaseType()
    {
        System.Collections.Generic.List<string> topTypes = new System.Collections.Generic.List<string>();
        
        if (EmporiumEntry.Instance.showcaseElement.childItems.Count != 0)
        {
            // Pairs of type and value over the major type list, taken in the order GetTypesByValue
            // returns them.
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string,int>> typesByValue = PlayerStore.Instance.GetTypesByValue(EmporiumEntry.Instance.showcaseElement.childItems, TypeHelper.MAJOR_TYPES_LIST);
            // The visitor count caps how many types can draw a client. With a visitor count of 2
            // over 5 types, only the first 2 are looked at.
            int topCount = Math.Min(PlayerStore.Instance.GetShowcaseTypeVisitorCount(), typesByValue.Count);
            
            for (int i = 0; i < topCount; i++)
            {
                // Types with a value of 0 or less are skipped, so fewer than topCount types can
                // come back.
                if (typesByValue[i].Value > 0)
                {
                    topTypes.Add(typesByValue[i].Key);
                }
            }
        }
        
        return topTypes;
    }

    public static System.Collections.Generic.List<(string clientId, string attractedType)> GetDisplayCaseCustomer()
    {
        System.Collections.Generic.List<string> topTypes = GetDisplayCaseType();
        System.Collections.Generic.List<(string clientId, string attractedType)> displayCaseCustomers = new System.Collections.Generic.List<(string clientId, string attractedType)>();
        
        foreach (string topType in topTypes)
        {
            string customer = CreateClientByStockType(topType);
            // A null result, meaning no rule matched the type, is dropped, but the type is still
            // logged.
            if (customer != null)
            {
                displayCaseCustomers.Add((customer, topType));
            }
            Debug.Log($"Display Case : {topType}");
        }
        
        return displayCaseCustomers;
    }

    public static StoreClient CreateDisplayCaseAugBuyer()
    {
        // Only one buyer per night, roughly evenly split across the currently-displayed disguise-matching types.
        var types = GetDisplayCaseType().Where(t => AUG_DISGUISE_TYPES.Contains(t)).ToList();
        // Returns null when neither MATERIAL nor MEDICAL is among the top displayed types, or when
        // the chosen type yields no client id or no client.
        if (types.Count == 0) return null;
        string pickedType = types[RNG.GetRandomIntExculsive(0, types.Count)];
        string customer = CreateClientByStockType(pickedType);
        if (customer == null) return null;
        StoreClient client = StoreClientListDict.CreateStoreClient(customer);
        if (client == null) return null;
        client.attractedType = pickedType;
        return client;
    }

    public static string GetMostCommonWaterTypeInDisplay()
    {
        System.Collections.Generic.Dictionary<string, int> waterTypeCounts = new System.Collections.Generic.Dictionary<string, int>();

        foreach (GameItem allItem in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            // Only WATER-tagged items count, and each adds its truncated current value.
            if (allItem.IsTag("WATER"))
            {
                ItemFeature waterFeature = WaterFeatureHelper.GetWaterFeature(allItem);

                // An item with a fake condition adds to that condition's id. A WATER_RATION also
                // adds to the base water key, so one item can count under two keys.
                if (waterFeature != null && waterFeature.fakeCondition != null)
                {
                    string conditionId = waterFeature.fakeCondition.identifier;
                    if (string.IsNullOrEmpty(conditionId)) continue;

                    if (!waterTypeCounts.ContainsKey(conditionId))
                    {
                        waterTypeCounts[conditionId] = 0;
                    }
                    waterTypeCounts[conditionId] += (int)allItem.GetCurrentValue();
                }

                if (allItem.IsGameItemType("WATER_RATION"))
                {
                    if (!waterTypeCounts.ContainsKey(WaterFeatureHelper.BASE_WATER_DISPLAY))
                    {
                        waterTypeCounts[WaterFeatureHelper.BASE_WATER_DISPLAY] = 0;
                    }
                    waterTypeCounts[WaterFeatureHelper.BASE_WATER_DISPLAY] += (int)allItem.GetCurrentValue();
                }
            }
        }

        // With no water counted the result is empty, and CreateClientByStockType then matches
        // neither the pure nor the high quality key.
        if (waterTypeCounts.Count == 0)
        {
            return "";
        }

        // The key with the highest summed value wins.
        return waterTypeCounts.OrderByDescending(kvp => kvp.Value).First().Key;
    }

    public static string CreateClientByStockType(string type)
    {
        // A null or empty type skips every rule and falls through to the null return at the end.
        if (type != null && !type.Equals(""))
        {
            int display_case_value = GetTypeTotalValue(type);
            Debug.Log("Showcase Type it :" + type);
            int currentStoreAttractiveness = PlayerStore.Instance.GetCurrentStoreAttractiveness();
            
            if (type.Equals("WATER"))
            {
                string mostCommonWaterType = GetMostCommonWaterTypeInDisplay();
                bool hasDistilledWater = mostCommonWaterType.Equals(WaterFeatureHelper.PURE_WATER_DISPLAY);
                bool hasPremiumWater = mostCommonWaterType.Equals(WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY);
                
                // A distilled top type reaches tier 3 regardless of value once day 14 is reached,
                // and a premium top type reaches tier 2. Water worth 200 on day 10 fails the tier
                // 3 day gate and returns waterSpace2 here.
                if ((display_case_value >= 350 || hasDistilledWater) && StoreStation.Instance.dayCounter >= T3_SPAWN_DAY)
                {
                    return "waterStockpiler";
                }
                if ((display_case_value >= 145 || hasDistilledWater || hasPremiumWater) && StoreStation.Instance.dayCounter >= T2_SPAWN_DAY)
                {
                    return "waterSpace2";
                }
                // In every branch, an attractiveness of 400 or more lifts a case that missed tier
                // 2 up to the tier 2 client, whatever its value.
                if (currentStoreAttractiveness >= 400)
                {
                    return "waterSpace2";
                }
                return PickRandomId(t1WaterClientIds);
            }
            
            if (type.Equals("FOOD"))
            {
                if (display_case_value >= 350 && StoreStation.Instance.dayCounter >= T3_SPAWN_DAY)
                {
                    return "privateChef";
                }
                if (display_case_value >= 145 && StoreStation.Instance.dayCounter >= T2_SPAWN_DAY)
                {
                    return "expeditionSupplier";
                }
                if (currentStoreAttractiveness >= 400)
                {
                    return "expeditionSupplier";
                }
                return PickRandomId(t1FoodClientIds);
            }
            
            // One client set covers four types. MATERIAL's value includes energy cells through
            // CountsAsDisplayType, while ENERGY_CELL, MODULE and TOOL are summed by their own
            // type.
            if (type.Equals("MATERIAL") || type.Equals("MODULE") || type.Equals("ENERGY_CELL") || type.Equals("TOOL"))
            {
                if (display_case_value >= 350 && StoreStation.Instance.dayCounter >= T3_SPAWN_DAY)
                {
                    return "stationEngineer";
                }
                if (display_case_value >= 145 && StoreStation.Instance.dayCounter >= T2_SPAWN_DAY)
                {
                    return "lowerInventor";
                }
                // Below tier 2, MODULE and TOOL never use the tier 1 list.
                if (type.Equals("MODULE") || type.Equals("TOOL"))
                {
                    return "lowerInventor";
                }
                if (currentStoreAttractiveness >= 400)
                {
                    return "lowerInventor";
                }
                return PickRandomId(t1MaterialClientIds);
            }
            
            if (type.Equals("MEDICAL"))
            {
                if (display_case_value >= 350 && StoreStation.Instance.dayCounter >= T3_SPAWN_DAY)
                {
                    return "hospitalAdmin";
                }
                if (display_case_value >= 145 && StoreStation.Instance.dayCounter >= T2_SPAWN_DAY)
                {
                    return "clinicNurse";
                }
                if (currentStoreAttractiveness >= 400)
                {
                    return "clinicNurse";
                }
                return PickRandomId(t1MedicalClientIds);
            }

            if (type.Equals("HOUSEHOLD_GOOD"))
            {
                // Household goods reach tier 3 at 300 instead of the 350 used by the other types.
                if (display_case_value >= 300 && StoreStation.Instance.dayCounter >= T3_SPAWN_DAY)
                {
                    return "upperMaid";
                }
                if (display_case_value >= 145 && StoreStation.Instance.dayCounter >= T2_SPAWN_DAY)
                {
                    return "citizenHousehold";
                }
                if (currentStoreAttractiveness >= 400)
                {
                    return "citizenHousehold";
                }
                return PickRandomId(t1HouseholdClientIds);
            }

            if (type.Equals("WEAPON") || type.Equals("ARMOR") || type.Equals("AMMUNITION"))
            {
                // The weapon and substance pools each hold one id, so every tier here returns a
                // fixed client.
                if (display_case_value >= 350 && StoreStation.Instance.dayCounter >= T3_SPAWN_DAY)
                {
                    return PickRandomId(t3WeaponClientIds);
                }
                if (display_case_value >= 145 && StoreStation.Instance.dayCounter >= T2_SPAWN_DAY)
                {
                    return PickRandomId(t2WeaponClientIds);
                }
                if (currentStoreAttractiveness >= 400)
                {
                    return PickRandomId(t2WeaponClientIds);
                }
                return PickRandomId(t1WeaponClientIds);
            }

            if (type.Equals("SUBSTANCE"))
            {
                if (display_case_value >= 350 && StoreStation.Instance.dayCounter >= T3_SPAWN_DAY)
                {
                    return PickRandomId(t3SubstanceClientIds);
                }
                if (display_case_value >= 145 && StoreStation.Instance.dayCounter >= T2_SPAWN_DAY)
                {
                    return PickRandomId(t2SubstanceClientIds);
                }
                if (currentStoreAttractiveness >= 400)
                {
                    return PickRandomId(t2SubstanceClientIds);
                }
                return PickRandomId(t1SubstanceClientIds);
            }
        }
        
        // Reached for a null or empty type, or for any type not handled above.
        Debug.Log("CreateClientByStockType was not able to find a suitable customer");
        return null;
    }

    public static bool IsShowcaseContainItemById(string id)
    {
        foreach (GameItem allItem in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            // Exact identifier match, and the first hit ends the scan.
            if (allItem.identifier.Equals(id))
            {
                return true;
            }
        }
        return false;
    }

    public static int GetShowCaseContainItemCount(string id)
    {
        int count = 0;
        foreach (GameItem allItem in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            // Counts every showcase item with exactly this identifier, so duplicates each add one.
            if (allItem.identifier.Equals(id))
            {
                count++;
            }
        }
        return count;
    }

    public static bool IsShowCaseContainSeriousContraband()
    {
        foreach (GameItem allItem in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            // Unlike the stolen check below, this makes no roll: any contraband-tagged item is
            // enough.
            if (allItem.IsTag("CONTRABAND_ITEM_TAG"))
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsShowCaseContainSeriousStolen()
    {
        foreach (GameItem allItem in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            if (allItem.IsTag("STOLEN_TAG"))
            {
                // Each stolen item gets its own roll at StolenHelper.GetFoundChance. The first
                // success sets that item's heat to 100 and ends the scan, so later items are not
                // rolled. Every call rolls again.
                if (RNG.Roll(StolenHelper.GetFoundChance(allItem)))
                {
                    StolenHelper.SetHeat(allItem, 100);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Client id pools for tiers 1 to 3, passed to PickRandomId by CreateClientByStockType.
    /// </summary>
    private static readonly string[] t1WaterClientIds = new string[] { "thirstySpacer", "scavWaterShopper" };
    private static readonly string[] t1FoodClientIds = new string[] { "spacerFoodI", "hungrySpacer", "spacerChef" };
    private static readonly string[] t1MedicalClientIds = new string[] { "spacerMedical", "sickChildCaretaker", "lowLevelDoctor" };
    private static readonly string[] t1MaterialClientIds = new string[] { "lowerRepairman", "scrap_byer", "maintenanceWorker" };
    private static readonly string[] t1HouseholdClientIds = new string[] { "spacerHouseholdItem", "youngSpacerHousehold", "familyMother" };
    private static readonly string[] t1WeaponClientIds = new string[] { "scavenger" };
    private static readonly string[] t2WeaponClientIds = new string[] { "selfDefenseEnthusiast" };
    private static readonly string[] t3WeaponClientIds = new string[] { "privateSecurityContractor" };
    private static readonly string[] t1SubstanceClientIds = new string[] { "desperateAddict" };
    private static readonly string[] t2SubstanceClientIds = new string[] { "wornOutSpacer" };
    private static readonly string[] t3SubstanceClientIds = new string[] { "upperLevelHedonist" };

    // Gun-permit buyers. Each {client id, permit item id, base chance}: the buyer can spawn
    // when their gun permit is on the shelf.
    private static readonly (string clientId, string itemId, int chance)[] GUN_BUYERS = new[]
    {
        ("ll_gun_buyer", "permit_gun_1", 50),
        ("merc_gun_buyer", "permit_gun_2", 40),
        ("ul_gun_buyer", "permit_gun_3", 35),
    };
    /// <summary>
    /// Types that CreateDisplayCaseAugBuyer keeps from the top displayed types.
    /// </summary>
    private static readonly string[] AUG_DISGUISE_TYPES = new string[] { "MATERIAL", "MEDICAL" };
}
