/*
 * Builds weapon-buying clients in three tiers. Each tier is a static array of factory delegates
 * with a picker that calls one of them at random. Each factory fills a new StoreClient in a fixed
 * order: identity, faction, budget, a multi-step dialogue from its own key pools, an acceptance
 * test, a reaction handler that reuses that test, then CompleteClientCreation. The dialogue's
 * final line reads GetBudget(), so SetBudget has to come before the dialogue chain. Base budgets
 * rise from the scavenger through the self-defense enthusiast to the private security contractor.
 */
using System;
using System.Collections.Generic;

public class StoreClientListTierWeapon
{
    /// <summary>
    /// Each tier array holds one factory, so each picker currently returns that single client type.
    /// Adding a factory means raising the array size and listing the method; the picker reads
    /// Length when called.
    /// </summary>
    private static Func<StoreClient>[] t1WeaponClient = new Func<StoreClient>[1]
    {
        CreateScavenger
    };

    private static Func<StoreClient>[] t2WeaponClient = new Func<StoreClient>[1]
    {
        CreateSelfDefenseEnthusiast
    };

    private static Func<StoreClient>[] t3WeaponClient = new Func<StoreClient>[1]
    {
        CreatePrivateSecurityContractor
    };

    private static readonly LocalizedLines scavengerGreetingLines = LocalizedLines.Dialogue("dialog_scavenger_greeting_1", "dialog_scavenger_greeting_2", "dialog_scavenger_greeting_3");

    private static readonly LocalizedLines scavengerMidLines = LocalizedLines.Dialogue("dialog_scavenger_mid_1", "dialog_scavenger_mid_2", "dialog_scavenger_mid_3");

    private static readonly LocalizedLines scavengerRequestLines = LocalizedLines.Dialogue("dialog_scavenger_request_1", "dialog_scavenger_request_2", "dialog_scavenger_request_3");

    private static List<string> scavengerBudgetKeys = new List<string>
    {
        "dialog_scavenger_budget_1",
        "dialog_scavenger_budget_2",
        "dialog_scavenger_budget_3"
    };

    /// <summary>
    /// The index is drawn with GetRandomIntExculsive from 0 up to Length and used directly, so it
    /// must land inside the array; with one element only 0 fits.
    /// </summary>
    public static StoreClient GetRandomT1WeaponClient()
    {
        int randomIntExculsive = RNG.GetRandomIntExculsive(0, t1WeaponClient.Length);
        return t1WeaponClient[randomIntExculsive]();
    }

    public static StoreClient GetRandomT2WeaponClient()
    {
        int randomIntExculsive = RNG.GetRandomIntExculsive(0, t2WeaponClient.Length);
        return t2WeaponClient[randomIntExculsive]();
    }

    public static StoreClient GetRandomT3WeaponClient()
    {
        int randomIntExculsive = RNG.GetRandomIntExculsive(0, t3WeaponClient.Length);
        return t3WeaponClient[randomIntExculsive]();
    }

    /// <summary>
    /// Cheapest weapon buyer, a lower-level client with a scav sprite and scav setup that takes
    /// weapons, armor or ammunition.
    /// </summary>
    public static StoreClient CreateScavenger()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "scavenger";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(storeClient);
        // 80 plus RNG.GetRandomInt(0, 40) with no day bonus; a roll of 25 gives 105.
        storeClient.SetBudget(80 + RNG.GetRandomInt(0, 40));
        storeClient.AddBasicCheck();
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        // The scavenger's dialogue has four steps, with an extra mid line between greeting and
        // request. The budget line comes last and formats GetBudget().
        storeClient.mainDialogue.SetText(storeClient.displayName, scavengerGreetingLines[RNG.GetRandomIntExculsive(0, scavengerGreetingLines.Count)]).NextDialogue()
            .SetText(storeClient.displayName, scavengerMidLines[RNG.GetRandomIntExculsive(0, scavengerMidLines.Count)])
            .NextDialogue()
            .SetText(storeClient.displayName, scavengerRequestLines[RNG.GetRandomIntExculsive(0, scavengerRequestLines.Count)])
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue(RNG.GetRandomElement(scavengerBudgetKeys), storeClient.GetBudget()))
            .SetEndAction(delegate
            {
            });
        // Acceptance is any one of three tags, and the same three are listed in
        // clientBuyingTagList below. Changing one without the other makes the two disagree.
        storeClient.willAcceptItem = (GameItem targetItem) => targetItem.IsTag("WEAPON") || targetItem.IsTag("ARMOR") || targetItem.IsTag("AMMUNITION");
        storeClient.clientBuyingTagList.Add("WEAPON");
        storeClient.clientBuyingTagList.Add("ARMOR");
        storeClient.clientBuyingTagList.Add("AMMUNITION");
        // Per-item reaction: a new Dialogue is built and its wrong-item or right-item line is
        // chosen by willAcceptItem, then handed to DialogUIManager.Instance.
        storeClient.onItemAddedToWeighted = delegate(GameItem targetItem)
        {
            Dialogue dialogue = new Dialogue();
            if (!storeClient.willAcceptItem(targetItem))
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_scavenger_wrong_item"));
            }
            else
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_scavenger_right_item"));
            }
            DialogUIManager.Instance.StartDialogue(dialogue);
        };
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    private static readonly LocalizedLines selfDefenseGreetingLines = LocalizedLines.Dialogue("dialog_selfdefense_greeting_1", "dialog_selfdefense_greeting_2", "dialog_selfdefense_greeting_3");

    private static readonly LocalizedLines selfDefenseRequestLines = LocalizedLines.Dialogue("dialog_selfdefense_request_1", "dialog_selfdefense_request_2", "dialog_selfdefense_request_3");

    private static List<string> selfDefenseBudgetKeys = new List<string>
    {
        "dialog_selfdefense_budget_1",
        "dialog_selfdefense_budget_2",
        "dialog_selfdefense_budget_3"
    };

    /// <summary>
    /// Middle-tier weapon buyer from the lower level, whose budget grows with a quarter of the day
    /// counter.
    /// </summary>
    public static StoreClient CreateSelfDefenseEnthusiast()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "selfDefenseEnthusiast";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_self_defense_enthusiast");
        storeClient.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        // 145 plus RNG.GetRandomInt(0, 50) plus a quarter of the day counter; a roll of 30 on day
        // 40 gives 145 + 30 + 10 = 185.
        storeClient.SetBudget(145 + RNG.GetRandomInt(0, 50) + StoreStation.GetDayCounter() / 4);
        storeClient.AddBasicCheck();
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        // These buying tags match the three tags tested in willAcceptItem below, only in a
        // different order.
        storeClient.clientBuyingTagList.Add("WEAPON");
        storeClient.clientBuyingTagList.Add("AMMUNITION");
        storeClient.clientBuyingTagList.Add("ARMOR");
        // Three steps here (greeting, request, budget), without the scavenger's mid line.
        storeClient.mainDialogue.SetText(storeClient.displayName, selfDefenseGreetingLines[RNG.GetRandomIntExculsive(0, selfDefenseGreetingLines.Count)]).NextDialogue()
            .SetText(storeClient.displayName, selfDefenseRequestLines[RNG.GetRandomIntExculsive(0, selfDefenseRequestLines.Count)])
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue(RNG.GetRandomElement(selfDefenseBudgetKeys), storeClient.GetBudget()))
            .SetEndAction(delegate
            {
            });
        // Any one of WEAPON, AMMUNITION or ARMOR tags is enough; the reaction handler below reuses
        // this test.
        storeClient.willAcceptItem = (GameItem targetItem) => targetItem.IsTag("WEAPON") || targetItem.IsTag("AMMUNITION") || targetItem.IsTag("ARMOR");
        storeClient.onItemAddedToWeighted = delegate(GameItem targetItem)
        {
            Dialogue dialogue = new Dialogue();
            if (!storeClient.willAcceptItem(targetItem))
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_selfdefense_wrong_item"));
            }
            else
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_selfdefense_right_item"));
            }
            DialogUIManager.Instance.StartDialogue(dialogue);
        };
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    private static readonly LocalizedLines privateSecurityGreetingLines = LocalizedLines.Dialogue("dialog_privatesec_greeting_1", "dialog_privatesec_greeting_2", "dialog_privatesec_greeting_3");

    private static readonly LocalizedLines privateSecurityRequestLines = LocalizedLines.Dialogue("dialog_privatesec_request_1", "dialog_privatesec_request_2", "dialog_privatesec_request_3");

    private static List<string> privateSecurityBudgetKeys = new List<string>
    {
        "dialog_privatesec_budget_1",
        "dialog_privatesec_budget_2",
        "dialog_privatesec_budget_3"
    };

    /// <summary>
    /// Top-tier weapon buyer, an upper-level client with a mercenary sprite. Its base of 500 is
    /// above the hedonist's highest base-plus-roll, so it has the largest budget here on any given
    /// day.
    /// </summary>
    public static StoreClient CreatePrivateSecurityContractor()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "privateSecurityContractor";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_private_security_contractor");
        storeClient.spriteName = SpriteDict.GetRandomMercSpriteName();
        storeClient.clientFaction = "FACTION_UPPER_LEVEL";
        // 500 plus RNG.GetRandomInt(0, 200) plus the full day counter; a roll of 100 on day 20
        // gives 620.
        storeClient.SetBudget(500 + RNG.GetRandomInt(0, 200) + StoreStation.GetDayCounter());
        storeClient.AddBasicCheck();
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        storeClient.mainDialogue.SetText(storeClient.displayName, privateSecurityGreetingLines[RNG.GetRandomIntExculsive(0, privateSecurityGreetingLines.Count)]).NextDialogue()
            .SetText(storeClient.displayName, privateSecurityRequestLines[RNG.GetRandomIntExculsive(0, privateSecurityRequestLines.Count)])
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue(RNG.GetRandomElement(privateSecurityBudgetKeys), storeClient.GetBudget()))
            .SetEndAction(delegate
            {
            });
        // Tests item types, not tags. The item must be a WEAPON, AMMUNITION or ARMOR type and must
        // be neither a MAKESHIFT nor a HOUSEHOLD_GOOD type. So an item reporting both WEAPON and
        // MAKESHIFT is refused, because the exclusions are checked first.
        storeClient.willAcceptItem = (GameItem targetItem) => !targetItem.IsGameItemType("MAKESHIFT") && !targetItem.IsGameItemType("HOUSEHOLD_GOOD") && (targetItem.IsGameItemType("WEAPON") || targetItem.IsGameItemType("AMMUNITION") || targetItem.IsGameItemType("ARMOR"));
        // The reaction reuses the type-based test above, so a makeshift weapon gets the wrong-item
        // line even though it is a weapon.
        storeClient.onItemAddedToWeighted = delegate(GameItem targetItem)
        {
            Dialogue dialogue = new Dialogue();
            if (!storeClient.willAcceptItem(targetItem))
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_privatesec_wrong_item"));
            }
            else
            {
                dialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_privatesec_right_item"));
            }
            DialogUIManager.Instance.StartDialogue(dialogue);
        };
        storeClient.AddBasicDialog();
        // Runs after the delegates are assigned, matching the order in every other factory.
        storeClient.CompleteClientCreation();
        return storeClient;
    }
}
