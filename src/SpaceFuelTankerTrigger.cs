/*
 * Shows a fuel tanker at the "stolen_fuel_tanker" space that sells exotic fuel at half price for
 * credits only. Trigger matches on arrival outside transit before the space is flagged. The
 * startAction enables the public FUEL_TANKER_VISITED world tag, counts the start, flags the space
 * and runs the nav-disk arrival handling. Dialogue advances through world tags: asking why the
 * fuel is cheap enables a stage-one tag, and only then does the theft question become available.
 * The rob choice only pushes a reply and does not end the event.
 */
using System.Collections.Generic;
public class SpaceFuelTankerTrigger : EventTrigger
{
    /// <summary>
    /// The world-tag name is enabled in startAction and is public, so it can be referenced outside
    /// this class.
    /// </summary>
    public const string FUEL_TANKER_VISITED = "FUEL_TANKER_VISITED";
    public override bool? Trigger()
    {
        TagState tag = GameMaster.current.worldTags.GetTag("SPACE_FUEL_TANKER_EVENT_STARTED");

        if (
            GameMaster.current.shipManager.nextPOI is OverworldSpace space
            && space.identifier.Equals("stolen_fuel_tanker")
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
            "Fuel Tanker",
            "You arrive near a large tanker ship transporting exotic fuel. You are immediately contacted by the tanker's captain who seems eager."
        );
        d.SetImage("event_stolen_fuel");
        d.text.AddLine("\r\n`Want to buy some dirt cheap fuel? 50% off the market price! We take Credit only.'",
        true, RenderHandler.ColorPalette.LightGreen, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        d.text.AddLine("\r\nYou don't detect the ship's transponder.",
        true, RenderHandler.ColorPalette.LightYellow, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);

        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Dirt cheap fuel (Energy Credit Only)";
        trader.BarterEnable(TradeSheet.GetStolenFuelStore());
        // Only items tagged EXOTIC_FUEL_TAG get the -50 discount, and payment is limited to
        // power_source_item goods.
        List<string> discountTags = new List<string>() { "EXOTIC_FUEL_TAG" };
        List<int> discounts = new List<int>() { -50 };
        List<string> paymentTags = new List<string>();
        paymentTags.Add("power_source_item");
        BarterHelper.SetVendorDiscount(trader, discountTags, discounts);
        BarterHelper.SetOnlyAcceptTaggedItemAsPayment(paymentTags, trader);

        d.startAction = (EventData e) =>
        {
            GameMaster.current.worldTags.EnableTag(FUEL_TANKER_VISITED);
            TagState tag = GameMaster.current.worldTags.GetTag("SPACE_FUEL_TANKER_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1);

            if (GameMaster.current.shipManager.nextPOI is OverworldSpace overSpace)
            {
                overSpace.isEventTriggered = true;
            }
            // Nav-disk handling runs last, after the space has already been flagged as triggered.
            NavDiskHelper.HandleNavDiskOnArrivalToPoi();
        };

        d.AddChoice(DirectoryMaster.Item("trade"), "(Trader) Check out the fuel.", "",
        null,
        null,
        () =>
        {
            trader.BarterShow();
        });
        d.AddChoice(DirectoryMaster.Item("question"), "Why is it so cheap?", "",
        null,
        null,
        () =>
        {
            OverlayHandler.current.PushEventRichText(
                new RichTextBuilder().Add("\r\n`Because we got it really cheap too.'", RenderHandler.ColorPalette.LightGray)
            );
            // The stage is set on worldTags rather than in a local variable, so the next choice
            // reads it back through IsTag.
            GameMaster.current.worldTags.EnableTag("SPACE_FUEL_TANKER_EVENT_STARTED_STAGE_1");
        });
        d.AddChoice(DirectoryMaster.Item("question"), "You stole the tanker didn't you?", "",
        null,
        ()=>
        {
            // This predicate reads the stage-one tag, so the theft question is gated until "Why is
            // it so cheap?" has been chosen at least once.
            return GameMaster.current.worldTags.IsTag("SPACE_FUEL_TANKER_EVENT_STARTED_STAGE_1");
        },
        () =>
        {
            OverlayHandler.current.PushEventRichText(
                new RichTextBuilder().Add("\r\n`Hey! Are you gonna buy some fuel or not?'", RenderHandler.ColorPalette.LightGray)
            );
        });
        d.AddChoice(DirectoryMaster.Item("ok"), "(Hostile) Rob the fuel tanker", "",
        null,
        null,
        () =>
        {
            // Only text is pushed; the rob choice changes neither the trader nor the ship and does
            // not call ForceEnd.
            OverlayHandler.current.PushEventRichText(
                new RichTextBuilder().Add("\r\n`What are you going to do if I refuse? Shoot this FUEL TANKER? Man, either buy the fuel or get the hell out of here.'", RenderHandler.ColorPalette.LightGray)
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
