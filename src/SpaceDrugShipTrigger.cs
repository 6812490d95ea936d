/*
 * Shows a drug lab ship at the "drug_lab_ship" space, with a credit-only shop, a question choice
 * and a wait choice. Trigger gates the event on reaching that space outside transit before it has
 * triggered. The startAction then bumps a world-tag counter and marks the space, which closes that
 * gate. The trader is created once per GenerateEvent call with the drug ship's stock, a 50%
 * medical discount and power-source-only payment, and the Browse choice opens that instance.
 */
using System.Collections.Generic;
public class SpaceDrugShipTrigger : EventTrigger
{
    public override bool? Trigger()
    {
        TagState tag = GameMaster.current.worldTags.GetTag("SPACE_DRUG_LAB_EVENT_STARTED");

        if (
            GameMaster.current.shipManager.nextPOI is OverworldSpace space
            && space.identifier.Equals("drug_lab_ship")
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
            "Drug Lab Ship",
            "You arrive at the location of the broadcast. An inconspicuous cargo ship is the origin of the broadcast."
        );
        d.SetImage("drug_deal");
        d.text.AddLine("\r\nYou are contacted by their ship's captain, welcoming you and ask if you would like to browse their ware. They proudly annonce that everything on sale is made locally on their ship.",
        true, RenderHandler.ColorPalette.LightGreen, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        d.text.AddLine("\r\nThey only accept Energy Credit as currency.",
        true, RenderHandler.ColorPalette.LightGreen, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);


        // The space is flagged inside startAction, so generating the event alone does not stop
        // Trigger from matching again.
        d.startAction = (EventData e) =>
        {
            TagState tag = GameMaster.current.worldTags.GetTag("SPACE_DRUG_LAB_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1);

            if (GameMaster.current.shipManager.nextPOI is OverworldSpace overSpace)
            {
                overSpace.isEventTriggered = true;
            }
        };

        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Drug Lab (Credit Only)";
        trader.BarterEnable(TradeSheet.GetDrugShipShop());
        // ITEM_MEDICAL_TAG is the only discounted tag here, at -50.
        List<string> discountTags = new List<string>() { "ITEM_MEDICAL_TAG" };
        List<int> discounts = new List<int>() { -50 };
        List<string> paymentTags = new List<string>();
        // Only goods tagged power_source_item are accepted as payment, which the event text
        // presents as energy credit only.
        paymentTags.Add("power_source_item");
        BarterHelper.SetVendorDiscount(trader, discountTags, discounts);
        BarterHelper.SetOnlyAcceptTaggedItemAsPayment(paymentTags, trader);

        d.AddChoice(DirectoryMaster.Item("trade"), "Browse wares.", "",
        null,
        null,
        () =>
        {
            // Browsing opens the barter screen of the trader configured above.
            trader.BarterShow();
        });
        d.AddChoice(DirectoryMaster.Item("question"), "Ask for tip getting contraband past security checkpoint in the trade stations.", "",
        null,
        null,
        () =>
        {
            // Pushes a gray line of text without ending the event.
            OverlayHandler.current.PushEventRichText(
                new RichTextBuilder().Add("\r\nblablabal", RenderHandler.ColorPalette.LightGray)
            );
        });
        d.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "",
        null,
        null,
        () =>
        {
            return;
        });

        return d;
    }
}
