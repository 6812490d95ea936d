/*
 * Builds merchant characters that share one pattern: a "merchant" character item is renamed, given
 * a trade sheet, and wired to a new Dialogue whose opening line invites trade. When the dialogue's
 * end action runs, the text switches to a follow-up question, and a Trade choice opens the barter
 * screen. Some vendors additionally pass tags that limit which items count as payment, and the
 * fence adjusts prices. Each method creates its own Dialogue, so no dialogue is shared between
 * traders.
 */
using System.Collections.Generic;

public class TraderFactory
{
    public static GameCharacterItem CreateTrader()
    {
        // The lambdas below capture mainDialogue and trader, so each dialogue stays tied to the
        // character built in this call.
        Dialogue mainDialogue = new Dialogue();
        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Trader";
        trader.BarterEnable(TradeSheet.GetGenericTraderShop());
        trader.SetDialogue(mainDialogue);

        mainDialogue.SetText("Trader", "Hello, looking to buy or sell?");
        // When the end action runs it replaces the greeting, so the dialogue shows the follow-up
        // line from then on; nothing here restores the first line.
        mainDialogue.SetEndAction(delegate
        {
            mainDialogue.SetText("Trader", "Need anything else?");
        });
        // Choosing Trade calls BarterShow on the same trader whose shop BarterEnable configured
        // above.
        mainDialogue.AddChoice(DirectoryMaster.Item("trade", true), "Trade", "", null, delegate
        {
            trader.BarterShow();
        });

        return trader;
    }

    /// <summary>
    /// CreateDoctor and CreateArmyVendor differ from CreateTrader only in name and trade sheet; all
    /// three keep the speaker label "Trader".
    /// </summary>
    public static GameCharacterItem CreateDoctor()
    {
        Dialogue mainDialogue = new Dialogue();
        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Doctor";
        trader.BarterEnable(TradeSheet.GetGenericMedicalShop());
        trader.SetDialogue(mainDialogue);

        mainDialogue.SetText("Trader", "Hello, looking to buy or sell?");
        mainDialogue.SetEndAction(delegate
        {
            mainDialogue.SetText("Trader", "Need anything else?");
        });
        mainDialogue.AddChoice(DirectoryMaster.Item("trade", true), "Trade", "", null, delegate
        {
            trader.BarterShow();
        });

        return trader;
    }

    /// <summary>
    /// Same shape as CreateTrader, with the military trade sheet and no payment tags.
    /// </summary>
    public static GameCharacterItem CreateArmyVendor()
    {
        Dialogue mainDialogue = new Dialogue();
        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Military Surplus Vendor";
        trader.BarterEnable(TradeSheet.GetGenericMilitaryShop());
        trader.SetDialogue(mainDialogue);

        mainDialogue.SetText("Trader", "Hello, looking to buy or sell?");
        mainDialogue.SetEndAction(delegate
        {
            mainDialogue.SetText("Trader", "Need anything else?");
        });
        mainDialogue.AddChoice(DirectoryMaster.Item("trade", true), "Trade", "", null, delegate
        {
            trader.BarterShow();
        });

        return trader;
    }

    public static GameCharacterItem CreateFoundryTrader()
    {
        Dialogue mainDialogue = new Dialogue();
        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Foundry Sales Rep.";
        trader.BarterEnable(TradeSheet.GetFoundryShop());
        trader.SetDialogue(mainDialogue);

        mainDialogue.SetText("Foundry Sales Rep.", "Hello, looking to buy or sell?");
        mainDialogue.SetEndAction(delegate
        {
            mainDialogue.SetText("Foundry Sales Rep.", "Need anything else?");
        });
        mainDialogue.AddChoice(DirectoryMaster.Item("trade", true), "Trade", "", null, delegate
        {
            trader.BarterShow();
        });

        // Three tags go to BarterHelper here; the energy and nutrifruit vendors pass only
        // power_source_item.
        var acceptedTags = new List<string>() {
            "power_source_item",
            "ORE_TAG",
            "SCRAP_METAL"
        };
        BarterHelper.SetOnlyAcceptTaggedItemAsPayment(acceptedTags, trader);

        return trader;
    }

    public static GameCharacterItem CreateEnergyFarmTrader()
    {
        Dialogue mainDialogue = new Dialogue();
        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Energy Farm Sales Rep.";
        trader.BarterEnable(TradeSheet.GetEnergyFarmShop());
        trader.SetDialogue(mainDialogue);

        // Using trader.name keeps the speaker label matching the character's name; the lambda
        // reads it when run, so a later rename changes the follow-up speaker too.
        mainDialogue.SetText(trader.name, "Hello, looking to buy or sell?");
        mainDialogue.SetEndAction(delegate
        {
            mainDialogue.SetText(trader.name, "Need anything else?");
        });
        mainDialogue.AddChoice(DirectoryMaster.Item("trade", true), "Trade", "", null, delegate
        {
            trader.BarterShow();
        });

        var acceptedTags = new List<string>() {
            "power_source_item"
        };
        BarterHelper.SetOnlyAcceptTaggedItemAsPayment(acceptedTags, trader);

        return trader;
    }

    /// <summary>
    /// Identical to CreateEnergyFarmTrader apart from name and trade sheet.
    /// </summary>
    public static GameCharacterItem CreateNutrifruitFarmTrader()
    {
        Dialogue mainDialogue = new Dialogue();
        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Nutrifruit Farm Sales Rep.";
        trader.BarterEnable(TradeSheet.GetNutrifruitFarmShop());
        trader.SetDialogue(mainDialogue);

        mainDialogue.SetText(trader.name, "Hello, looking to buy or sell?");
        mainDialogue.SetEndAction(delegate
        {
            mainDialogue.SetText(trader.name, "Need anything else?");
        });
        mainDialogue.AddChoice(DirectoryMaster.Item("trade", true), "Trade", "", null, delegate
        {
            trader.BarterShow();
        });

        var acceptedTags = new List<string>() {
            "power_source_item"
        };
        BarterHelper.SetOnlyAcceptTaggedItemAsPayment(acceptedTags, trader);

        return trader;
    }


    /// <summary>
    /// Unlike the sales reps, the fence passes no payment tags but changes prices after barter is
    /// enabled.
    /// </summary>
    public static GameCharacterItem CreateFenceTrader()
    {
        Dialogue mainDialogue = new Dialogue();
        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Fence.";
        trader.BarterEnable(TradeSheet.GetFenceShop());
        trader.SetDialogue(mainDialogue);

        mainDialogue.SetText("Fence", "Hello, looking to buy or sell?");
        mainDialogue.SetEndAction(delegate
        {
            mainDialogue.SetText("Fence.", "Need anything else?");
        });
        mainDialogue.AddChoice(DirectoryMaster.Item("trade", true), "Trade", "", null, delegate
        {
            trader.BarterShow();
        });

        // The contraband tag and the value 200 are given as two separate one-element lists in the
        // same order.
        BarterHelper.SetVendorDiscount(trader, new List<string> { "CONTRABAND_ITEM_TAG" }, new List<int> { 200 });
        // The 0.9 factor goes to the trader's overall buy price, separately from the per-tag value
        // above.
        BarterHelper.SetTraderOverrallBuyPrice(trader, 0.9);
        return trader;
    }
}
