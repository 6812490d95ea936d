/*
 * Shows a stranded cargo ship at the "distree_signal" space, offering a discounted trade, a
 * donation, a hostile seizure of cargo, or waiting. GenerateEvent builds one merchant character
 * and sets its barter stock, discounts and payment rules before any choice is added. The Trade and
 * Hostile choices both capture that same trader. The startAction increments a world-tag counter
 * and marks the space as triggered, which Trigger checks so the event does not fire again. The
 * donation choice also enables a world tag and opens navigation from an encounter scan.
 */
using System.Collections.Generic;
public class SpaceDistressSignalTrigger : EventTrigger
{
    /// <summary>
    /// Uses the same gate as the other space triggers: true for this identifier, not in transit and
    /// not yet triggered; otherwise null.
    /// </summary>
    public override bool? Trigger()
    {
        TagState tag = GameMaster.current.worldTags.GetTag("SPACE_DISTRESS_SIGNAL_EVENT_STARTED");

        if (
            GameMaster.current.shipManager.nextPOI is OverworldSpace space
            && space.identifier.Equals("distree_signal")
            && !GameMaster.current.shipManager.isTransit
            && !space.isEventTriggered
        )
        {
            return true;
        }
        return null;
    }

    public override EventData GenerateEvent()
    {
        EventData d = new EventData().SetText(
            "Ship Distress Signal",
            "You have arrived to the source of the distress signal, a small stationary cargo ship. "
        );
        d.SetImage("event_distress");
        d.text.AddLine("\n        The ship captain has contacted you and ask for your help, they are stranded without fuel and energy. They are offering the cargo they are transporting at a generous discount in exchange for fuel cell and energy credit.", 
        true, RenderHandler.ColorPalette.LightGreen, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);

        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        // The name is set on the instance fetched here, and every choice below refers to this
        // instance.
        trader.name = "Distressed Cargo (Credit & Fuel Only)";
        trader.BarterEnable(TradeSheet.GetDistressSignalCargoShop());
        // Each of the three tags is matched by a -50 entry in the discount list that follows.
        List<string> discountTags = new List<string>() { "FOOD", "ITEM_MEDICAL_TAG", "backpack" };
        List<int> discounts = new List<int>() { -50, -50, -50 };
        List<string> paymentTags = new List<string>();
        // Only items tagged as power sources or exotic fuel are set as acceptable payment,
        // matching the trader's "Credit & Fuel Only" name.
        paymentTags.Add("power_source_item");
        paymentTags.Add("EXOTIC_FUEL_TAG");
        BarterHelper.SetVendorDiscount(trader, discountTags, discounts);
        BarterHelper.SetOnlyAcceptTaggedItemAsPayment(paymentTags, trader);

        d.startAction = (EventData e) =>
        {
            TagState tag = GameMaster.current.worldTags.GetTag("SPACE_DISTRESS_SIGNAL_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1);

            if (GameMaster.current.shipManager.nextPOI is OverworldSpace overSpace)
            {
                // Setting isEventTriggered inside startAction means that generating the event
                // alone does not stop Trigger from matching.
                overSpace.isEventTriggered = true;
            }
        };

        d.AddChoice(DirectoryMaster.Item("coin"), "(Trade) See what they have to offer.", "",
        null,
        null,
        () =>
        {
            trader.BarterShow();
        });
        d.AddChoice(DirectoryMaster.Item("coin"), "(Donate) Give 100 Energy Credit and 20 Exotic Fuel Cell.", "",
        () =>
        {
            // Both resources must be available at once: 100 credits with only 19 fuel fails the
            // check.
            return GameMaster.current.shipManager.GetTotalAvailableEnergyCredit() >= 100
            && GameMaster.current.shipManager.GetTotalAvailableFuel() >= 20;
        },
        null,
        () =>
        {
            OverlayHandler.current.PushEventRichText(
                new RichTextBuilder().Add("The Crew is grateful that you gave them without asking for reward. The captain decided to offer you the nearby location where they dumped some cargo to reduce their fuel consumption.", RenderHandler.ColorPalette.LightGreen)
            );
            // The cargo-pod tag is enabled before the navigation overlay is built from a fresh
            // encounter scan.
            GameMaster.current.worldTags.EnableTag("SPAWN_CARGO_POD_WORLD_TAG");
            // Credits and exotic fuel are removed only after the tag is set, and this choice does
            // not call ForceEnd.
            GameMaster.current.shipManager.RemoveEnergyCredit(100);
            GameMaster.current.shipManager.RemoveExoticFuel(20);
            OverlayHandler.current.CreateNav(NavigationHelper.ScanForEncounters());
        });
        d.AddChoice(DirectoryMaster.Item("coin"), "(Hostile) Threaten them to handover all of their cargo or you will open fire", "",
        null,
        null,
        () =>
        {
            OverlayHandler.current.PushEventRichText(
                new RichTextBuilder().Add("The crew hands over all of their cargo.", RenderHandler.ColorPalette.LightGreen)
            );
            // Everything seized is gathered into a fresh large loot box rather than moved straight
            // into the ship.
            GameItem backpack = DirectoryMaster.Item("lootbox_large");
            GameItem injector = DirectoryMaster.Item("red_injector");
            // The seized cargo and the injector go into a loose container that is shown as
            // inventory for the player to take, and then the event ends.
            foreach (GameItem cargo in trader.barterInventory.childItems)
            {
                // TAG_NOT_PURCHASED is disabled on each item before it is moved into the loot
                // container.
                cargo.DisableTag(GameCharacterItem.TAG_NOT_PURCHASED, false);
                GraphUtils.TryAcceptAll(backpack, cargo);
            }
            GraphUtils.TryAcceptAll(backpack, injector, -1);
            OverlayHandler.current.ShowInventory(backpack);
            d.ForceEnd();
        });
        d.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now, It's not like they are going anywhere.", "",
        null,
        null,
        () =>
        {
            return;
        });

        return d;
    }
}
