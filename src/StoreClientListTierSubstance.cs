/*
 * Builds three buying clients who want substances. Each static factory fills a new StoreClient in
 * the same order: identity, faction, budget, a three-step dialogue, an acceptance test and a
 * reaction handler, then CompleteClientCreation. Every dialogue line is drawn at random from that
 * client's own static key sets. The last line formats the budget, so SetBudget must run before the
 * chain is built. The acceptance delegate is also called by the client's reaction handler, so the
 * reaction and the acceptance test always agree on whether an item is wanted.
 */
using System.Collections.Generic;

public class StoreClientListTierSubstance
{
    /// <summary>
    /// Greeting and request pools are indexed with an upper bound of Count, so adding a key here
    /// widens the random choice with no other change.
    /// </summary>
    private static readonly LocalizedLines desperateAddictGreetingLines = LocalizedLines.Dialogue("dialog_desperate_addict_greeting_1", "dialog_desperate_addict_greeting_2", "dialog_desperate_addict_greeting_3");

    private static readonly LocalizedLines desperateAddictRequestLines = LocalizedLines.Dialogue("dialog_desperate_addict_request_1", "dialog_desperate_addict_request_2", "dialog_desperate_addict_request_3");

    /// <summary>
    /// Budget keys stay a plain list. RNG.GetRandomElement picks one, and it is localized only
    /// while the client is built, with the budget passed in as an argument.
    /// </summary>
    private static List<string> desperateAddictBudgetKeys = new List<string>
    {
        "dialog_desperate_addict_budget_1",
        "dialog_desperate_addict_budget_2",
        "dialog_desperate_addict_budget_3"
    };

    /// <summary>
    /// Creates the lowest-paying substance buyer: a lower-level client with a scav sprite, scav
    /// faction setup and the contraband override switched on.
    /// </summary>
    public static StoreClient CreateDesperateAddict()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "desperateAddict";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_desperate_addict");
        storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        // InitScav runs after the faction is set and before the budget and override. Among the
        // shown factories, it is applied here and to the scavenger in the weapon tier only.
        StoreClientFactionSetup.InitScav(storeClient);
        storeClient.AcceptingContrabandOverride = true;
        // The budget is 100 plus RNG.GetRandomInt(0, 25) with no day bonus, so it does not grow as
        // days pass; a roll of 12 gives 112.
        storeClient.SetBudget(100 + RNG.GetRandomInt(0, 25));
        storeClient.AddBasicCheck();
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        // Three lines: a random greeting, a random request, then a budget line whose key is picked
        // at random and filled with GetBudget(). This is why SetBudget must come first.
        storeClient.mainDialogue.SetText(storeClient.displayName, desperateAddictGreetingLines[RNG.GetRandomIntExculsive(0, desperateAddictGreetingLines.Count)]).NextDialogue()
            .SetText(storeClient.displayName, desperateAddictRequestLines[RNG.GetRandomIntExculsive(0, desperateAddictRequestLines.Count)])
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue(RNG.GetRandomElement(desperateAddictBudgetKeys), storeClient.GetBudget()))
            .SetEndAction(delegate
            {
            });
        // Items with a chemical purity go through WillAcceptNarcotic with 1 as the second
        // argument, while the other two substance clients pass 2. Items without purity are
        // accepted when tagged SUBSTANCE.
        storeClient.willAcceptItem = (GameItem targetItem) => ChemicalProductHelper.HasChemicalPurity(targetItem) ? ChemicalProductHelper.WillAcceptNarcotic(targetItem, 1) : targetItem.IsTag("SUBSTANCE");
        // Runs when an item is put on the weighted slot. A fresh Dialogue is built per item, and
        // its line is chosen by the same willAcceptItem test, so the spoken reaction matches the
        // acceptance check.
        storeClient.onItemAddedToWeighted = delegate(GameItem targetItem)
        {
            Dialogue dialogue = new Dialogue();
            if (!storeClient.willAcceptItem(targetItem))
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_desperate_addict_wrong_item"));
            }
            else
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_desperate_addict_right_item"));
            }
            DialogUIManager.Instance.StartDialogue(dialogue);
        };
        storeClient.AddBasicDialog();
        // CompleteClientCreation is the last step in every factory here, after all fields,
        // dialogue and delegates are set.
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    private static readonly LocalizedLines wornOutSpacerGreetingLines = LocalizedLines.Dialogue("dialog_worn_spacer_greeting_1", "dialog_worn_spacer_greeting_2", "dialog_worn_spacer_greeting_3");

    private static readonly LocalizedLines wornOutSpacerRequestLines = LocalizedLines.Dialogue("dialog_worn_spacer_request_1", "dialog_worn_spacer_request_2", "dialog_worn_spacer_request_3");

    private static List<string> wornOutSpacerBudgetKeys = new List<string>
    {
        "dialog_worn_spacer_budget_1",
        "dialog_worn_spacer_budget_2",
        "dialog_worn_spacer_budget_3"
    };

    /// <summary>
    /// Middle substance buyer from the lower level, with a budget that grows slowly with the day
    /// counter and with no scav setup or contraband override.
    /// </summary>
    public static StoreClient CreateWornOutSpacer()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wornOutSpacer";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_worn_out_spacer");
        storeClient.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        // The budget is 145 plus RNG.GetRandomInt(0, 35) plus a quarter of the day counter; with a
        // roll of 10 on day 20 it is 145 + 10 + 5 = 160.
        storeClient.SetBudget(145 + RNG.GetRandomInt(0, 35) + StoreStation.GetDayCounter() / 4);
        storeClient.AddBasicCheck();
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        storeClient.mainDialogue.SetText(storeClient.displayName, wornOutSpacerGreetingLines[RNG.GetRandomIntExculsive(0, wornOutSpacerGreetingLines.Count)]).NextDialogue()
            .SetText(storeClient.displayName, wornOutSpacerRequestLines[RNG.GetRandomIntExculsive(0, wornOutSpacerRequestLines.Count)])
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue(RNG.GetRandomElement(wornOutSpacerBudgetKeys), storeClient.GetBudget()))
            .SetEndAction(delegate
            {
            });
        // Same purity branch as the addict's, but with 2 passed to WillAcceptNarcotic; items
        // without purity still need the SUBSTANCE tag.
        storeClient.willAcceptItem = (GameItem targetItem) => ChemicalProductHelper.HasChemicalPurity(targetItem) ? ChemicalProductHelper.WillAcceptNarcotic(targetItem, 2) : targetItem.IsTag("SUBSTANCE");
        storeClient.onItemAddedToWeighted = delegate(GameItem targetItem)
        {
            Dialogue dialogue = new Dialogue();
            if (!storeClient.willAcceptItem(targetItem))
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_worn_spacer_wrong_item"));
            }
            else
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_worn_spacer_right_item"));
            }
            DialogUIManager.Instance.StartDialogue(dialogue);
        };
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    private static readonly LocalizedLines upperLevelHedonistGreetingLines = LocalizedLines.Dialogue("dialog_upper_hedonist_greeting_1", "dialog_upper_hedonist_greeting_2", "dialog_upper_hedonist_greeting_3");

    private static readonly LocalizedLines upperLevelHedonistRequestLines = LocalizedLines.Dialogue("dialog_upper_hedonist_request_1", "dialog_upper_hedonist_request_2", "dialog_upper_hedonist_request_3");

    private static List<string> upperLevelHedonistBudgetKeys = new List<string>
    {
        "dialog_upper_hedonist_budget_1",
        "dialog_upper_hedonist_budget_2",
        "dialog_upper_hedonist_budget_3"
    };

    /// <summary>
    /// Richest substance buyer, an upper-level client whose budget gains the full day counter
    /// rather than a quarter of it.
    /// </summary>
    public static StoreClient CreateUpperLevelHedonist()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "upperLevelHedonist";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_upper_level_hedonist");
        storeClient.spriteName = SpriteDict.GetRandomUpperSpriteName();
        storeClient.clientFaction = "FACTION_UPPER_LEVEL";
        // 350 plus RNG.GetRandomInt(0, 85) plus the day counter; a roll of 40 on day 20 gives 410.
        // Per day, this budget rises four times as fast as the worn-out spacer's.
        storeClient.SetBudget(350 + RNG.GetRandomInt(0, 85) + StoreStation.GetDayCounter());
        storeClient.AddBasicCheck();
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        storeClient.mainDialogue.SetText(storeClient.displayName, upperLevelHedonistGreetingLines[RNG.GetRandomIntExculsive(0, upperLevelHedonistGreetingLines.Count)]).NextDialogue()
            .SetText(storeClient.displayName, upperLevelHedonistRequestLines[RNG.GetRandomIntExculsive(0, upperLevelHedonistRequestLines.Count)])
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue(RNG.GetRandomElement(upperLevelHedonistBudgetKeys), storeClient.GetBudget()))
            .SetEndAction(delegate
            {
            });
        storeClient.willAcceptItem = (GameItem targetItem) => ChemicalProductHelper.HasChemicalPurity(targetItem) ? ChemicalProductHelper.WillAcceptNarcotic(targetItem, 2) : targetItem.IsTag("SUBSTANCE");
        // The reaction picks between the hedonist's wrong-item and right-item keys using the
        // delegate set just above.
        storeClient.onItemAddedToWeighted = delegate(GameItem targetItem)
        {
            Dialogue dialogue = new Dialogue();
            if (!storeClient.willAcceptItem(targetItem))
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_hedonist_wrong_item"));
            }
            else
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_hedonist_right_item"));
            }
            DialogUIManager.Instance.StartDialogue(dialogue);
        };
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }
}
