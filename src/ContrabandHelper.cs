/*
 * Marks shop items as contraband at one of four levels, and runs the security inspection that
 * searches the shop, decides the outcome and applies it. StartInspection walks every inventory
 * through RecursiveInspect, which splits items into those found and those concealed by locks,
 * hidden tags or smuggler storage. The found list then goes through a stolen-item filter and a
 * luck roll. GetHighestContrabandLevel picks the verdict from what is left, and that verdict
 * chooses the dialogue, the reputation change, the fine, the seizure and the slip. Other static
 * helpers read the same tags for tooltips, markups, report rewards and the counter and
 * display-case spot checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class ContrabandHelper
{
    /// <summary>
    /// Tag keys on GameItem. The CONTRABAND_LEVEL tag holds one of the five level strings below,
    /// and the levelled InitContrabandItem also stores an int from 1 to 4 in it.
    /// </summary>
    public const string CONTRABAND_ITEM_TAG = "CONTRABAND_ITEM_TAG";
    public const string ITEM_HIDDEN_TAG = "ITEM_HIDDEN_TAG";
    public const string CONTRABAND_LEVEL = "CONTRABAND_LEVEL";
    public const string CONTRABAND_LEVEL_NONE = "CONTRABAND_LEVEL_NONE";
    public const string CONTRABAND_LEVEL_LOW = "CONTRABAND_LEVEL_LOW";
    public const string CONTRABAND_LEVEL_MID = "CONTRABAND_LEVEL_MID";
    public const string CONTRABAND_LEVEL_HIGH = "CONTRABAND_LEVEL_HIGH";
    public const string CONTRABAND_LEVEL_CRITICAL = "CONTRABAND_LEVEL_CRITICAL";

    // How many of the seized items a confiscation slip itemizes; the rest are summarized as "and N more".
    public const int INSPECTION_SLIP_LISTED_ITEMS = 3;

    /// <summary>
    /// Makes an item contraband at the lowest level. It sets only the level string, so
    /// GetHighestContrabandLevelInt and GetReportReward read whatever int the tag already holds.
    /// </summary>
    public static void InitContrabandItem(GameItem item)
    {
        // The type, the tag and the level string are all needed, because checks elsewhere test
        // either the CONTRABAND_ITEM_TAG or the level string.
        item.SetGameItemType("CONTRABAND");
        item.EnableTag(CONTRABAND_ITEM_TAG, false);
        item.ModifyTag(CONTRABAND_LEVEL, delegate (TagState state)
        {
            state.Enable().SetString(CONTRABAND_LEVEL_LOW);
        }, false);
    }

    public static void RemoveContrabandStatus(GameItem item)
    {
        // NONE is written before the tag is disabled, so the stored string is left at the value
        // that InspectItem, IsFlaggableItem and GetContrabandLevel compare against.
        item.ModifyTag(CONTRABAND_LEVEL, delegate (TagState state)
        {
            state.Enable().SetString(CONTRABAND_LEVEL_NONE);
        }, false);
        item.DisableTag(CONTRABAND_ITEM_TAG, false);
        item.DisableTag(CONTRABAND_LEVEL, false);
        item.RemoveGameItemType("CONTRABAND");
    }


    /// <summary>
    /// Makes an item contraband at levels 1 (low) to 4 (critical), writing both the level string
    /// and the matching int. Any other level still sets the tag and type but leaves
    /// CONTRABAND_LEVEL untouched.
    /// </summary>
    public static void InitContrabandItem(GameItem item, int level)
    {
        item.EnableTag(CONTRABAND_ITEM_TAG, false);
        item.SetGameItemType("CONTRABAND");
        if (level == 1)
        {
            item.ModifyTag(CONTRABAND_LEVEL, delegate (TagState state)
            {
                state.Enable().SetString(CONTRABAND_LEVEL_LOW);
            }, false);
            item.ModifyTag(CONTRABAND_LEVEL, delegate (TagState state)
            {
                state.Enable().SetInt(1);
            }, false);
        }
        else if (level == 2)
        {
            item.ModifyTag(CONTRABAND_LEVEL, delegate (TagState state)
            {
                state.Enable().SetString(CONTRABAND_LEVEL_MID);
            }, false);
            item.ModifyTag(CONTRABAND_LEVEL, delegate (TagState state)
            {
                state.Enable().SetInt(2);
            }, false);
        }
        else if (level == 3)
        {
            item.ModifyTag(CONTRABAND_LEVEL, delegate (TagState state)
            {
                state.Enable().SetString(CONTRABAND_LEVEL_HIGH);
            }, false);
            item.ModifyTag(CONTRABAND_LEVEL, delegate (TagState state)
            {
                state.Enable().SetInt(3);
            }, false);
        }
        else if (level == 4)
        {
            item.ModifyTag(CONTRABAND_LEVEL, delegate (TagState state)
            {
                state.Enable().SetString(CONTRABAND_LEVEL_CRITICAL);
            }, false);
            item.ModifyTag(CONTRABAND_LEVEL, delegate (TagState state)
            {
                state.Enable().SetInt(4);
            }, false);
        }
    }


    /// <summary>
    /// Adds one bold light-red line naming the level. Items without the contraband tag, or with a
    /// NONE or unknown level string, add nothing.
    /// </summary>
    public static void CreateContrabandItemTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(CONTRABAND_ITEM_TAG))
        {
            if (item.GetTagReadonly(CONTRABAND_LEVEL).GetString().Equals(CONTRABAND_LEVEL_LOW))
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_contraband_low"), true, RenderHandler.ColorPalette.LightRed, bold: true);
            }
            else if (item.GetTagReadonly(CONTRABAND_LEVEL).GetString().Equals(CONTRABAND_LEVEL_MID))
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_contraband_mid"), true, RenderHandler.ColorPalette.LightRed, bold: true);
            }
            else if (item.GetTagReadonly(CONTRABAND_LEVEL).GetString().Equals(CONTRABAND_LEVEL_HIGH))
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_contraband_high"), true, RenderHandler.ColorPalette.LightRed, bold: true);
            }
            else if (item.GetTagReadonly(CONTRABAND_LEVEL).GetString().Equals(CONTRABAND_LEVEL_CRITICAL))
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_contraband_critical"), true, RenderHandler.ColorPalette.LightRed, bold: true);
            }
        }
    }

    /// <summary>
    /// Runs a full inspection. personality 2 skips the trash inventory, and fromShowcase only
    /// blocks the reputation reward on a clean result. The search fills both lists first. Filtering
    /// and luck then shrink the found list, the verdict is chosen from what remains, and seized
    /// items are destroyed only at the very end, after their values and names have been read.
    /// </summary>
    public static void StartInspection(int personality, bool fromShowcase = false)
    {
        bool hasFakeInspector = false;
        // A client whose blueprint identifier equals this value is treated as a fake inspector.
        // That removes the reputation penalty, caps the verdict at MID and leaves no slip.
        if (PlayerStore.Instance.currentClientInstance != null && PlayerStore.Instance.currentClientInstance.GetClientBlueprint().identifier.Equals("wanted9"))
        {
            Debug.Log("Fake Inspector detected");
            hasFakeInspector = true;
        }

        Debug.Log("Starting Inspection");
        List<GameItem> allItems = new List<GameItem>();
        List<GameItem> concealed = new List<GameItem>();
        // A lazy inspector skips the trash.
        if (PlayerStore.Instance.currentClientInstance != null && PlayerStore.Instance.currentClientInstance.GetClientBlueprint().isLazyInspector)
        {
            // Forcing personality to 2 makes the trash check further down skip the trash
            // inventory.
            personality = 2;
        }
        foreach (GameItem gi in EmporiumEntry.Instance.invElement.childItems)
        {
            RecursiveInspect(gi, allItems, concealed);
        }
        foreach (GameItem fi in EmporiumEntry.Instance.frontInvinvElement.childItems)
        {
            RecursiveInspect(fi, allItems, concealed);
        }
        foreach (GameItem es in EmporiumEntry.Instance.backInvinvElement.childItems)
        {
            RecursiveInspect(es, allItems, concealed);
        }
        foreach (GameItem dy in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            RecursiveInspect(dy, allItems, concealed);
        }
        // Once the poster is pulled, the hidden compartment is searched like any other inventory.
        if (StorePoster.Instance.isPulled)
        {
            foreach (GameItem dx in EmporiumEntry.Instance.hiddenElement.childItems)
            {
                RecursiveInspect(dx, allItems, concealed);
            }
        }
        else
        {
            // With the poster in place the hidden compartment is not searched; its flagged items only count as concealed.
            CollectConcealed(EmporiumEntry.Instance.hiddenElement, concealed);
        }
        // Every personality except 2 also searches the trash.
        if (personality != 2)
        {
            foreach (GameItem iu in EmporiumEntry.Instance.trashInvElement.childItems)
            {
                RecursiveInspect(iu, allItems, concealed);
            }
        }

        // Items that are not contraband (stolen goods) are only found according to their own found chance.
        for (int i = allItems.Count - 1; i >= 0; i--)
        {
            if (IsContraband(allItems[i]) == false && RNG.Roll(100 - StolenHelper.GetFoundChance(allItems[i])))
            {
                Debug.Log("Removing Stolen Item: " + allItems[i].name);
                allItems.RemoveAt(i);
            }
        }

        // Luck can save the inspection: everything found is overlooked and the report is clear.
        bool luckSavedInspection = false;
        // After Clear the verdict further down becomes NONE, so luck leads to the cleared dialogue
        // but with no reputation gain.
        if (allItems.Count > 0 && HealthData.RollLuck())
        {
            luckSavedInspection = true;
            Debug.Log("Luck saved the inspection, " + allItems.Count + " item(s) overlooked");
            allItems.Clear();
            StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("mech_inspection_luck_saved"), "default");
        }

        // Each found item costs 1, plus its contraband level from 0 to 4, plus 1 to 4 more if
        // stolen with a base value above 17. For example, a MID contraband item gives 1 + 2 = 3,
        // and a stolen item with base value 60 gives 1 + 0 + 2 = 3.
        int reputationPenalty = 0;
        foreach (GameItem item in allItems)
        {
            reputationPenalty += 1;
            reputationPenalty += GetContrabandLevel(item);
            if (item.IsTag("STOLEN_TAG") && item.GetBaseValue() > 17)
            {
                if (item.GetBaseValue() < 50)
                {
                    reputationPenalty += 1;
                }
                else if (item.GetBaseValue() < 85)
                {
                    reputationPenalty += 2;
                }
                else if (item.GetBaseValue() < 140)
                {
                    reputationPenalty += 3;
                }
                else
                {
                    reputationPenalty += 4;
                }
            }
        }

        // Cap Impact
        if(reputationPenalty > 25)
        {
            reputationPenalty = 25;
        }

        // The result can also be "STOLEN_TAG" when the most serious thing found is stolen goods.
        // Every comparison below has to allow for that value.
        string contraBandLevel = GetHighestContrabandLevel(allItems);
        Debug.Log("Contraband Level: " + contraBandLevel);
        // The fine is worked out before the fake-inspector downgrade, but it is only used on the
        // HIGH path.
        int fineAmount = GetFineAmount(allItems);

        if (hasFakeInspector)
        {
            reputationPenalty = 0;
            if (contraBandLevel.Equals(CONTRABAND_LEVEL_CRITICAL) || contraBandLevel.Equals(CONTRABAND_LEVEL_HIGH))
            {
                contraBandLevel = CONTRABAND_LEVEL_MID;
            }
        }

        // Any verdict below HIGH makes the current client dismissable.
        if (!contraBandLevel.Equals(CONTRABAND_LEVEL_CRITICAL) && !contraBandLevel.Equals(CONTRABAND_LEVEL_HIGH) && PlayerStore.Instance.currentClientInstance != null)
        {
            PlayerStore.Instance.currentClientInstance.GetClientBlueprint().dismissable = true;
        }
		
        if (contraBandLevel.Equals(CONTRABAND_LEVEL_CRITICAL))
        {
            // With the grace upgrade a critical find only costs reputation. Without it the arrest
            // dialogue starts and no reputation is taken here.
            if (NetworkUpgrade.IsSecGraceUnlocked())
            {
                StoreReputation.ModSecReputation(-reputationPenalty);
                DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecurityDialogInspectionGrace(), false);
            }
            else
            {
                DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecurityDialogInspectionArrest(), false);
            }
        }
        else if (contraBandLevel.Equals(CONTRABAND_LEVEL_HIGH))
        {
            StoreReputation.ModSecReputation(-reputationPenalty);
            DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecurityDialogInspectionFine(fineAmount), false);
        }
        else if (contraBandLevel.Equals(CONTRABAND_LEVEL_MID))
        {
            StoreReputation.ModSecReputation(-reputationPenalty);
            DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecurityDialogInspectionSeizure(), false);
        }
        else if (contraBandLevel.Equals("STOLEN_TAG"))
        {
            StoreReputation.ModSecReputation(-reputationPenalty);
            DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecurityDialogInspectionSeizureStolen(), false);
        }
        else if (contraBandLevel.Equals(CONTRABAND_LEVEL_LOW))
        {
            StoreReputation.ModSecReputation(-reputationPenalty);
            DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecurityDialogInspectionWarning(), false);
        }
        else
        {
            // A clean report only earns reputation when it was not a showcase check, nothing was concealed,
            // luck was not needed and the inspector is genuine.
            if (!fromShowcase && concealed.Count == 0 && !luckSavedInspection && !hasFakeInspector)
            {
                StoreReputation.ModSecReputation(3);
            }
            else if (concealed.Count > 0)
            {
                Debug.Log("Inspection cleared but " + concealed.Count + " item(s) were concealed, no reputation gain");
            }
            DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecurityDialogInspectionCleared(), false);
        }

        // Log Analytics
        bool graceTriggered = (
            ((contraBandLevel.Equals(CONTRABAND_LEVEL_HIGH) && (PlayerStore.Instance.playerCash < fineAmount) && NetworkUpgrade.IsSecGraceUnlocked()))
                || (contraBandLevel.Equals(CONTRABAND_LEVEL_CRITICAL) && NetworkUpgrade.IsSecGraceUnlocked()));

        // The confiscated value uses negotiated value and covers only seized items, so LOW
        // contraband that stays behind adds nothing.
        int totalValueConfiscated = 0;
        foreach (GameItem item in GetSeizedItems(allItems))
        {
            totalValueConfiscated += (int) item.GetNegociatedValue();
        }

        EmporiumAnalytics.TrackOnInspected(contraBandLevel, allItems.Count, totalValueConfiscated, graceTriggered);

        // LOW counts as passed for run stats, and the loss is reported as 0. STOLEN_TAG and MID
        // count as failed.
        bool cleared = contraBandLevel.Equals(CONTRABAND_LEVEL_NONE) || contraBandLevel.Equals(CONTRABAND_LEVEL_LOW);
        RunStats.OnInspection(passed: cleared, cleared ? 0 : totalValueConfiscated);

        // Remember the day and value of the loss from this inspection.
        bool incurred = !contraBandLevel.Equals(CONTRABAND_LEVEL_NONE);
        // Every verdict except NONE records a loss, LOW included. For example, 120 seized plus an
        // unpaid-by-grace HIGH fine of 80 records 200.
        if (incurred)
        {
            PlayerStore.Instance.lastInspectionLossDay = StoreStation.Instance.dayCounter;
            PlayerStore.Instance.lastInspectionLossValue = totalValueConfiscated + (contraBandLevel.Equals(CONTRABAND_LEVEL_HIGH) && !graceTriggered ? fineAmount : 0);
        }

        // Critical contraband, or a fine the player cannot pay, without the grace upgrade.
        bool arrestRequired = contraBandLevel.Equals(CONTRABAND_LEVEL_CRITICAL) || (contraBandLevel.Equals(CONTRABAND_LEVEL_HIGH) && (PlayerStore.Instance.playerCash < fineAmount));
        // With the grace upgrade unlocked no arrest is ever required.
        arrestRequired = NetworkUpgrade.IsSecGraceUnlocked() == false && arrestRequired == true;

        // This only decides whether the slip mentions a fine. No cash is taken at this point.
        bool finePaid = contraBandLevel.Equals(CONTRABAND_LEVEL_HIGH) && (PlayerStore.Instance.playerCash >= fineAmount);
        int paidFine = finePaid ? fineAmount : 0;

        // No slip is left by a fake inspector or after a failed requirement.
        string slipBody = null;
        // The slip is built before DisposeContraband, while the seized items still carry their
        // names and values.
        if (!hasFakeInspector && !arrestRequired)
        {
            slipBody = BuildInspectionSlipBody(GetSeizedItems(allItems), paidFine);
        }

        DisposeContraband(allItems);
        if (slipBody != null)
        {
            LeaveInspectionSlip(slipBody);
        }
    }

    // Everything found except low-level contraband is seized.
    public static List<GameItem> GetSeizedItems(List<GameItem> contraband)
    {
        List<GameItem> result = new List<GameItem>();
        foreach (GameItem item in contraband)
        {
            if (item.GetTagReadonly(CONTRABAND_LEVEL).GetString().Equals(CONTRABAND_LEVEL_LOW) == false)
            {
                result.Add(item);
            }
        }

        return result;
    }

    // Body for the confiscation slip: itemizes what was seized and the fine paid, and closes on the
    // reputation loss. An empty seizure produces no slip.
    public static string BuildInspectionSlipBody(List<GameItem> seized, int finePaid)
    {
        if (seized.Count == 0)
        {
            return null;
        }

        // Most valuable first, so the ones the player is most exposed by are the named ones.
        List<GameItem> itemized = new List<GameItem>(seized);
        itemized.Sort((a, b) => b.GetNegociatedValue().CompareTo(a.GetNegociatedValue()));

        List<string> listedLines = new List<string>();
        for (int i = 0; i < itemized.Count && i < INSPECTION_SLIP_LISTED_ITEMS; i++)
        {
            listedLines.Add(LocHelper.GetLocalizedMechanicOrDefault(
                "mech_inspection_slip_seized_line", "{0} ({1} Credits)", itemized[i].name, (int) itemized[i].GetNegociatedValue()));
        }
        string itemList = string.Join(LocHelper.GetLocalizedMechanicOrDefault("mech_inspection_slip_separator", ", "), listedLines);
        if (itemized.Count > INSPECTION_SLIP_LISTED_ITEMS)
        {
            itemList = LocHelper.GetLocalizedMechanicOrDefault(
                "mech_inspection_slip_and_more", "{0} and {1} more", itemList, itemized.Count - INSPECTION_SLIP_LISTED_ITEMS);
        }

        string slipBody = seized.Count == 1
            ? LocHelper.GetLocalizedMechanicOrDefault("mech_inspection_slip_confiscated_one", "1 item confiscated: {0}.", itemList)
            : LocHelper.GetLocalizedMechanicOrDefault("mech_inspection_slip_confiscated_many", "{0} items confiscated: {1}.", seized.Count, itemList);

        // A zero fine leaves out the fine sentence. The text always ends with the
        // reputation-decrease line, even after a fake inspection would have removed the penalty,
        // although StartInspection never builds a slip in that case.
        if (finePaid > 0)
        {
            slipBody += " ";
            slipBody += LocHelper.GetLocalizedMechanic("mech_report_fine", finePaid).Trim();
        }
        slipBody += "\n\n";
        slipBody += LocHelper.GetLocalizedMechanic("mech_report_rep_decreased");

        return slipBody;
    }

    /// <summary>
    /// Creates a slip item, fills its title and body tags, and places it on the selling table. If
    /// the item directory returns null, the call does nothing.
    /// </summary>
    public static void LeaveInspectionSlip(string body)
    {
        GameItem slip = DirectoryMaster.Item("sec_slip", true);
        if (slip == null)
        {
            return;
        }

        slip.ModifyTag("title", delegate (TagState state)
        {
            state.Enable().SetString(LocHelper.GetLocalizedMechanicOrDefault("mech_inspection_slip_title", "Inspection Report"));
        }, false);
        slip.ModifyTag("body", delegate (TagState state)
        {
            state.Enable().SetString(body);
        }, false);

        PlayerStore.Instance.AddDirectSellingItemToTable(slip, true, false, false, 0);
    }

    /// <summary>
    /// Depth-first search. Found items are added to contraband and their children are still
    /// searched. Flaggable items the search cannot reach go to concealed. concealed may be null, in
    /// which case concealed items are simply not recorded.
    /// </summary>
    public static void RecursiveInspect(GameItem gameItem, List<GameItem> contraband, List<GameItem> concealed = null)
    {
        // Hidden items and smuggler storage are not searched; their flagged contents only count as concealed.
        if (IsBlockSearchContainer(gameItem))
        {
            CollectConcealed(gameItem, concealed);
            return;
        }
        if (InspectItem(gameItem))
        {
            contraband.Add(gameItem);
        }
        else if (IsConcealedFromInspection(gameItem))
        {
            AddConcealed(gameItem, concealed);
        }
        foreach (GameItem cgi in GraphUtils.FindChildrenType<GameItem>(gameItem, null, null))
        {
            RecursiveInspect(cgi, contraband, concealed);
        }
    }

    // An item a search could list at all: contraband proper, or stolen stock.
    public static bool IsFlaggableItem(GameItem gameItem)
    {
        if (gameItem.IsTag(CONTRABAND_ITEM_TAG) == false && gameItem.IsTag("STOLEN_TAG") == false)
        {
            return false;
        }
        // Contraband tags down to NONE when its level is removed; a stolen item may legitimately carry no level tag yet.
        if (gameItem.GetTagReadonly(CONTRABAND_LEVEL).GetString().Equals(CONTRABAND_LEVEL_NONE) && gameItem.IsTag("STOLEN_TAG") == false)
        {
            return false;
        }

        return true;
    }

    // A flaggable item the search could not reach: behind a lock, hidden or locked.
    public static bool IsConcealedFromInspection(GameItem gameItem)
    {
        if (IsFlaggableItem(gameItem) == false)
        {
            return false;
        }
        return gameItem.IsTag("ITEM_BEHIND_LOCK_TAG") || gameItem.IsTag(ITEM_HIDDEN_TAG) || gameItem.IsTag("LOCKED_TAG");
    }

    // Records every flaggable item below the node as concealed.
    public static void CollectConcealed(GraphNodeStorage node, List<GameItem> concealed)
    {
        if (concealed == null || node == null)
        {
            return;
        }
        foreach (GameItem item in GraphUtils.FindAllChildrenType<GameItem>(node, null, null))
        {
            if (IsFlaggableItem(item))
            {
                AddConcealed(item, concealed);
            }
        }
    }

    /// <summary>
    /// Skips duplicates, because an item can be reached both through CollectConcealed and through
    /// RecursiveInspect.
    /// </summary>
    private static void AddConcealed(GameItem gameItem, List<GameItem> concealed)
    {
        if (concealed == null || concealed.Contains(gameItem))
        {
            return;
        }
        Debug.Log("Concealed from inspection: " + gameItem.name);
        concealed.Add(gameItem);
    }

    /// <summary>
    /// Highest int stored on the level tag. An empty list returns 0, and items given only the level
    /// string by the one-argument init contribute whatever int the tag holds.
    /// </summary>
    public static int GetHighestContrabandLevelInt(List<GameItem> contraband)
    {
        int maxValue = 0;
        foreach (GameItem gameItem in contraband)
        {
            int currentValue = gameItem.GetTagReadonly(CONTRABAND_LEVEL).GetInt();
            if (currentValue > maxValue)
            {
                maxValue = currentValue;
            }
        }

        return maxValue;
    }

    /// <summary>
    /// The order of precedence is CRITICAL, HIGH, MID, stolen, LOW, NONE. Stolen goods therefore
    /// outrank LOW contraband, so a LOW item plus one stolen item gives "STOLEN_TAG". An empty list
    /// gives NONE.
    /// </summary>
    public static string GetHighestContrabandLevel(List<GameItem> contraband)
    {
        bool hasCriticalLevel = false;
        bool hasHighLevel = false;
        bool hasMidLevel = false;
        bool hasLowLevel = false;
        bool hasStolenLevel = false;

        foreach (GameItem gameItem in contraband)
        {
            string value = gameItem.GetTagReadonly(CONTRABAND_LEVEL).GetString();
            if (value.Equals(CONTRABAND_LEVEL_CRITICAL))
            {
                hasCriticalLevel = true;
            }
            if (value.Equals(CONTRABAND_LEVEL_HIGH))
            {
                hasHighLevel = true;
            }
            if (value.Equals(CONTRABAND_LEVEL_MID))
            {
                hasMidLevel = true;
            }
            if (value.Equals(CONTRABAND_LEVEL_LOW))
            {
                hasLowLevel = true;
            }
            if (StolenHelper.IsStolenItem(gameItem))
            {
                hasStolenLevel = true;
            }
        }

        if (hasCriticalLevel)
        {
            return CONTRABAND_LEVEL_CRITICAL;
        }

        if (hasHighLevel)
        {
            return CONTRABAND_LEVEL_HIGH;
        }

        if (hasMidLevel)
        {
            return CONTRABAND_LEVEL_MID;
        }

        if (hasStolenLevel)
        {
            return "STOLEN_TAG";
        }

        if (hasLowLevel)
        {
            return CONTRABAND_LEVEL_LOW;
        }

        return CONTRABAND_LEVEL_NONE;
    }

    /// <summary>
    /// The fine is the sum of every found item's unitValue, each truncated to int, and it includes
    /// LOW and stolen items that are not seized.
    /// </summary>
    public static int GetFineAmount(List<GameItem> allItems)
    {
        int totalValue = 0;
        foreach (GameItem foundItem in allItems)
        {
            totalValue += (int)foundItem.unitValue;
        }
        return totalValue;
    }

    // Returns true if the item is found as illegal
    public static bool InspectItem(GameItem gameItem)
    {
        if (gameItem.IsTag("ITEM_BEHIND_LOCK_TAG"))
        {
            return false;
        }
        if (gameItem.IsTag(ITEM_HIDDEN_TAG))
        {
            return false;
        }
        if (gameItem.IsTag("LOCKED_TAG"))
        {
            return false;
        }
        if (gameItem.IsTag(CONTRABAND_ITEM_TAG) == false && gameItem.IsTag("STOLEN_TAG") == false)
        {
            return false;
        }
        // Contraband tags down to NONE when its level is removed; a stolen item may legitimately carry no level tag yet.
        if (gameItem.GetTagReadonly(CONTRABAND_LEVEL).GetString().Equals(CONTRABAND_LEVEL_NONE) && gameItem.IsTag("STOLEN_TAG") == false)
        {
            return false;
        }
        Debug.Log("Found During Inspection Item " + gameItem.name);
        return true;
    }

    public static void DisposeContraband(List<GameItem> allItems)
    {
        // Any dragged item is released before items are destroyed.
        EmporiumEntry.Instance.DeselectDragItem(false);

        // Walks backwards and destroys everything except LOW items, which stay in place. This
        // matches GetSeizedItems.
        int i = allItems.Count;
        while (i-- > 0)
        {
            if (allItems[i].GetTagReadonly(CONTRABAND_LEVEL).GetString().Equals(CONTRABAND_LEVEL_LOW) == false)
            {
                allItems[i].Destroy();
            }
        }
    }

    // Returns the amount of credit that should be taken when caught in an inspection,
    // 100 + (dayCounter * 2) + (secRep * -2), clamped between 40 and 400.
    public static int GetBribeAmount()
    {
        // secRep can go negative; keep that as extra bribe amount so bribes grow once the player has already burned security rep.
        int money = 100 + (StoreStation.Instance.dayCounter * 2) + (StoreReputation.GetSecReputation() * -2);
        return Math.Clamp(money, 40, 400);
    }

    /// <summary>
    /// Only a LOW item shown to security starts a dialogue, and higher levels do nothing here. With
    /// no current client the check still runs.
    /// </summary>
    public static void OnShowContrabandItemToOfficier(GameItem item)
    {
        if (PlayerStore.Instance.currentClientInstance != null && PlayerStore.Instance.currentClientInstance.GetClientBlueprint().isSecurity == false)
        {
            return;
        }
        if (item.IsTag(CONTRABAND_ITEM_TAG))
        {
            string level = item.GetTagReadonly(CONTRABAND_LEVEL).GetString();
            if (level == CONTRABAND_LEVEL_LOW)
            {
                DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecurityOnShowLowLevel(), false);
            }
        }
    }

    /// <summary>
    /// Returns false unconditionally.
    /// </summary>
    public static bool IsOnBadTermWithSecurity()
    {
        return false;
    }

    /// <summary>
    /// True for MID, HIGH and CRITICAL. LOW, NONE and unrecognized strings give false.
    /// </summary>
    public static bool IsSeriousContraband(GameItem gameItem)
    {
        string level = gameItem.GetTagReadonly(CONTRABAND_LEVEL).GetString();
        if (level.Equals(CONTRABAND_LEVEL_LOW))
        {
            return false;
        }
        if (level.Equals(CONTRABAND_LEVEL_MID))
        {
            return true;
        }
        if (level.Equals(CONTRABAND_LEVEL_HIGH))
        {
            return true;
        }
        if (level.Equals(CONTRABAND_LEVEL_CRITICAL))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads the stored level int, so an item's string level does not matter here. An item that is
    /// both contraband and stolen earns both parts. For example, a MID item plus a stolen item
    /// negotiated at 250 gives 25 + 10 = 35.
    /// </summary>
    public static int GetReportReward(List<GameItem> items)
    {
        int credits = 0;
        foreach (GameItem item in items)
        {
            if (item.IsTag(CONTRABAND_ITEM_TAG))
            {
                // 2 Mid, 3 High, 4 Critical: 25 / 40 / 60 credits.
                int level = item.GetTagReadonly(CONTRABAND_LEVEL).GetInt();
                if (level == 2)
                {
                    credits += 25;
                }
                else if (level == 3)
                {
                    credits += 40;
                }
                else if (level == 4)
                {
                    credits += 60;
                }
            }
            if (StolenHelper.IsStolenItem(item))
            {
                int baseValue = (int) item.GetNegociatedValue();
                credits += RNG.MultiplyAndRound(baseValue, 0.04f);
            }
        }

        return credits;
    }

    /// <summary>
    /// Collects all descendants carrying the contraband tag. The level string and lock tags are not
    /// checked, and hidden items are left out unless includeHiddenItem is set.
    /// </summary>
    public static List<GameItem> FindAllContrabandItem(GameItem ship, bool includeHiddenItem = false)
    {
        List<GameItem> children = GraphUtils.FindAllChildrenType<GameItem>(ship, null, null);

        List<GameItem> allItems = new List<GameItem>();
        foreach (GameItem child in children)
        {
            if (includeHiddenItem)
            {
                if (child.IsTag(CONTRABAND_ITEM_TAG))
                {
                    allItems.Add(child);
                }
            }
            else if (child.IsTag(CONTRABAND_ITEM_TAG) && child.IsTag(ITEM_HIDDEN_TAG) == false)
            {
                allItems.Add(child);
            }
        }
        return allItems;
    }

    /// <summary>
    /// A supplied list takes precedence, in which case ship and includeHiddenItem are not used. The
    /// sum is kept in a long and cast to int at the end.
    /// </summary>
    public static int GetAllContrabandItemValue(GameItem ship, bool includeHiddenItem = false, List<GameItem> contraband = null)
    {
        List<GameItem> contrabandItems = contraband ?? FindAllContrabandItem(ship, includeHiddenItem);

        long total = 0;
        foreach (GameItem item in contrabandItems)
        {
            total += item.GetValue(null, null, false);
        }

        return (int) total;
    }

    /// <summary>
    /// The chance to be found rises in steps with value. For example, 500 rolls at 35, and anything
    /// above 2000 is found without a roll.
    /// </summary>
    public static bool CheckIfContrabandWasFound(GameItem ship, int contraBandValue)
    {
        int chance = 0;

        int value = contraBandValue;
        if (value <= 100)
        {
            chance = 10;
        }
        else if (value <= 400)
        {
            chance = 25;
        }
        else if (value <= 750)
        {
            chance = 35;
        }
        else if (value <= 1000)
        {
            chance = 50;
        }
        else if (value <= 2000)
        {
            chance = 90;
        }
        else
        {
            return true;
        }

        return RNG.Roll(chance);
    }

    /// <summary>
    /// Sums unitValue over items with the contraband tag, truncating the running total to int at
    /// each step.
    /// </summary>
    public static int GetContrabandValue(List<GameItem> allItems)
    {
        int contrabandValue = 0;
        foreach (GameItem item in allItems)
        {
            if (item.IsTag(CONTRABAND_ITEM_TAG))
            {
                contrabandValue = (int)(contrabandValue + item.unitValue);
            }
        }
        return contrabandValue;
    }

    /// <summary>
    /// Maps the level string to 1 to 4 for items tagged as contraband. Untagged items, NONE and
    /// unrecognized strings give 0, so StartInspection's penalty counts stolen-only items at level
    /// 0.
    /// </summary>
    public static int GetContrabandLevel(GameItem gameItem)
    {
        if (!gameItem.IsTag(CONTRABAND_ITEM_TAG))
        {
            return 0;
        }

        // Contraband tags down to NONE when its level is removed.
        if (gameItem.GetTagReadonly(CONTRABAND_LEVEL).GetString().Equals(CONTRABAND_LEVEL_NONE))
        {
            return 0;
        }

        string value = gameItem.GetTagReadonly(CONTRABAND_LEVEL).GetString();

        if (value.Equals(CONTRABAND_LEVEL_LOW))
        {
            return 1;
        }
        if (value.Equals(CONTRABAND_LEVEL_MID))
        {
            return 2;
        }
        if (value.Equals(CONTRABAND_LEVEL_HIGH))
        {
            return 3;
        }
        if (value.Equals(CONTRABAND_LEVEL_CRITICAL))
        {
            return 4;
        }
        return 0;
    }

    /// <summary>
    /// Checks the types from 1 to 3 and returns the first that matches, or 0 if none do.
    /// </summary>
    public static int GetRestrictedLevel(GameItem gameItem)
    {
        if (gameItem.IsGameItemType("RESTRICTED_1"))
        {
            return 1;
        }
        if (gameItem.IsGameItemType("RESTRICTED_2"))
        {
            return 2;
        }
        if (gameItem.IsGameItemType("RESTRICTED_3"))
        {
            return 3;
        }
        return 0;
    }

    /// <summary>
    /// Looks only at direct children of the front and back inventories, so contraband nested inside
    /// another item is not seen.
    /// </summary>
    public static bool IsCounterContainContraband()
    {
        foreach (GameItem gameItem in EmporiumEntry.Instance.frontInvinvElement.childItems)
        {
            if (gameItem.IsTag(CONTRABAND_ITEM_TAG))
            {
                return true;
            }
        }
        foreach (GameItem gameItem in EmporiumEntry.Instance.backInvinvElement.childItems)
        {
            if (gameItem.IsTag(CONTRABAND_ITEM_TAG))
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsCounterContainStolen()
    {
        foreach (GameItem gameItem in EmporiumEntry.Instance.frontInvinvElement.childItems)
        {
            if (gameItem.IsTag("STOLEN_TAG"))
            {
                return true;
            }
        }
        foreach (GameItem gameItem in EmporiumEntry.Instance.backInvinvElement.childItems)
        {
            if (gameItem.IsTag("STOLEN_TAG"))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Any contraband on the counter is returned before stolen goods are considered. Only stolen
    /// goods that StolenHelper reports as found are returned. As a side effect the returned stolen
    /// item's heat is set to 100. Returns null when nothing matches.
    /// </summary>
    public static GameItem SecurityCheckCounter()
    {
        // Tagged contraband and known stolen stock sitting on the counter are both clearly exposed.
        foreach (GameItem gameItem in EmporiumEntry.Instance.frontInvinvElement.childItems)
        {
            if (gameItem.IsTag(CONTRABAND_ITEM_TAG))
            {
                return gameItem;
            }
        }
        foreach (GameItem gameItem in EmporiumEntry.Instance.backInvinvElement.childItems)
        {
            if (gameItem.IsTag(CONTRABAND_ITEM_TAG))
            {
                return gameItem;
            }
        }
        // Stolen stock that is found gets full heat.
        foreach (GameItem gameItem in EmporiumEntry.Instance.frontInvinvElement.childItems)
        {
            if (gameItem.IsTag("STOLEN_TAG") && StolenHelper.IsFound(gameItem))
            {
                StolenHelper.SetHeat(gameItem, 100);
                return gameItem;
            }
        }
        foreach (GameItem gameItem in EmporiumEntry.Instance.backInvinvElement.childItems)
        {
            if (gameItem.IsTag("STOLEN_TAG") && StolenHelper.IsFound(gameItem))
            {
                StolenHelper.SetHeat(gameItem, 100);
                return gameItem;
            }
        }

        return null;
    }

    /// <summary>
    /// Same order and heat side effect as SecurityCheckCounter, applied to the direct children of
    /// the showcase.
    /// </summary>
    public static GameItem SecurityCheckDisplayCase()
    {
        foreach (GameItem gameItem in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            if (gameItem.IsTag(CONTRABAND_ITEM_TAG))
            {
                return gameItem;
            }
        }

        foreach (GameItem gameItem in EmporiumEntry.Instance.showcaseElement.childItems)
        {
            if (gameItem.IsTag("STOLEN_TAG") && StolenHelper.IsFound(gameItem))
            {
                StolenHelper.SetHeat(gameItem, 100);
                return gameItem;
            }
        }

        return null;
    }

    /// <summary>
    /// Blocking containers stop RecursiveInspect from descending. Their flaggable contents are
    /// recorded only as concealed.
    /// </summary>
    public static bool IsBlockSearchContainer(GameItem gameItem)
    {
        // Hidden items and smuggler storage are not searched.
        if (gameItem.IsTag(ITEM_HIDDEN_TAG))
        {
            return true;
        }
        return IsSmugglerBay(gameItem);
    }

    // Smuggler storage of any size.
    public static bool IsSmugglerBay(GameItem gameItem)
    {
        return gameItem.identifier == "smuggler_bay"
            || gameItem.identifier == "smuggler_bay_mod"
            || gameItem.identifier == "smuggler_bay_mini";
    }

    /// <summary>
    /// Adds the markup feature matching the level string. Untagged items and NONE or unknown levels
    /// are left unchanged.
    /// </summary>
    public static void ApplyContrabandFeature(GameItem gameItem)
    {
        if (gameItem.IsTag(CONTRABAND_ITEM_TAG))
        {
            string level = gameItem.GetTagReadonly(CONTRABAND_LEVEL).GetString();
            if (level.Equals(CONTRABAND_LEVEL_LOW))
            {
                gameItem.AddItemFeature(ItemFeatureList.ContrabandLowMarkUp());
            }
            else if (level.Equals(CONTRABAND_LEVEL_MID))
            {
                gameItem.AddItemFeature(ItemFeatureList.ContrabandMidMarkUp());
            }
            else if (level.Equals(CONTRABAND_LEVEL_HIGH))
            {
                gameItem.AddItemFeature(ItemFeatureList.ContrabandHighMarkUp());
            }
            else if (level.Equals(CONTRABAND_LEVEL_CRITICAL))
            {
                gameItem.AddItemFeature(ItemFeatureList.ContrabandCriticalMarkUp());
            }
        }
    }

    /// <summary>
    /// Tests only the tag, so an item tagged as contraband at level NONE still counts as contraband
    /// here.
    /// </summary>
    public static bool IsContraband(GameItem gameItem)
    {
        if (gameItem.IsTag(CONTRABAND_ITEM_TAG))
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Uses the same mapping as GetContrabandLevel. Untagged items, NONE and unknown strings give
    /// 0.
    /// </summary>
    public static int GetContrabandLevelInInt(GameItem gameItem)
    {
        if (!gameItem.IsTag(CONTRABAND_ITEM_TAG))
        {
            return 0;
        }

        // Contraband tags down to NONE when its level is removed.
        if (gameItem.GetTagReadonly(CONTRABAND_LEVEL).GetString().Equals(CONTRABAND_LEVEL_NONE))
        {
            return 0;
        }

        string value = gameItem.GetTagReadonly(CONTRABAND_LEVEL).GetString();
        if (value.Equals(CONTRABAND_LEVEL_LOW))
        {
            return 1;
        }
        if (value.Equals(CONTRABAND_LEVEL_MID))
        {
            return 2;
        }
        if (value.Equals(CONTRABAND_LEVEL_HIGH))
        {
            return 3;
        }
        if (value.Equals(CONTRABAND_LEVEL_CRITICAL))
        {
            return 4;
        }
        return 0;
    }
}
