/*
 * Sets up the xeno butcher encounter at an OverworldSpace identified as "butcher_xeno_ship".
 * Trigger uses the shared gate (not in transit, isEventTriggered unset). The start action counts
 * SPACE_BUTCHER_EVENT_STARTED and marks the POI, but it does not block travel. GenerateEvent
 * configures one merchant per event, with a price modifier on xeno meat and a payment restriction,
 * and the browse choice reopens that same trader each time. A questionAsked flag shared by the two
 * question choices unlocks the follow-up only after the first answer.
 */
using System.Collections.Generic;

public class SpaceButcherTrigger : EventTrigger
{
    public override bool? Trigger()
    {
        var triggered = GameMaster.current.worldTags.GetTag("SPACE_BUTCHER_EVENT_STARTED");
        // The casts run only after the is test succeeds, because && short-circuits.
        if (GameMaster.current.shipManager.nextPOI is OverworldSpace && ((OverworldSpace)GameMaster.current.shipManager.nextPOI).identifier.Equals("butcher_xeno_ship") && !GameMaster.current.shipManager.isTransit && !((OverworldSpace)GameMaster.current.shipManager.nextPOI).isEventTriggered)
        {
            return true;
        }

        // Returns null, the bool? default, when the ship is not at this POI.
        return default;
    }

    public override EventData GenerateEvent()
    {
        var ed = new EventData().SetText("Friendly Butcher Shop", "You arrive near a cargo ship. You are immediatly contacted by a man wearing a stained apron and holding a butcher knife: ");
        ed.text.AddLine($"\r\n    'Are you here to buy xeno meat? Energy Credit only'.", true, color: RenderHandler.ColorPalette.LightOrange);
        ed.text.AddLine($"You can hear the sound of a cleaver and something dying painfully in the background.", true);
        ed.SetImage("event_butcher");

        // The trader is configured here, before any choice runs. Its barter sheet, discount and
        // payment rule are therefore shared by every Browse Shop click in this event.
        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Xeno Butcher (Energy Credit Only)";
        trader.BarterEnable(TradeSheet.GetXenoButcherShop());

        // One tag and one modifier, both passed to SetVendorDiscount; -20 is the modifier given
        // for XENO_MEAT_TAG.
        var tags = new List<string> { "XENO_MEAT_TAG" };
        var modifier = new List<int> { -20 };
        var items = new List<string> { "power_source_item" };

        BarterHelper.SetVendorDiscount(trader, tags, modifier);
        // Restricts what this trader takes as payment to items tagged power_source_item. The item
        // list is the first argument and the trader the second, the reverse of the
        // SetVendorDiscount call above.
        BarterHelper.SetOnlyAcceptTaggedItemAsPayment(items, trader);


        ed.startAction = (e) =>
        {
            var state = GameMaster.current.worldTags.GetTag("SPACE_BUTCHER_EVENT_STARTED"); state.SetInt(state.GetInt() + 1);

            // Ensure event is not triggered again if the player manage to get ss data after landing.
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace space) space.isEventTriggered = true;
        };

        ed.AddChoice(DirectoryMaster.Item("trade"), "(Browse Shop)", "", null, null, () =>
        {
            trader.BarterShow();
        });


        ed.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, () =>
        {
        });

        // Captured by both question lambdas: the first choice sets it and the second choice's
        // condition reads it.
        bool questionAsked = false;
        ed.AddChoice(DirectoryMaster.Item("question"), "Ask what are xeno meat and why anyone would buy it.", "", null, null, () =>
        {
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("The butcher is annoyed by your question, but still anwser to it:  'Those meat are highly sought after because some believe that it will enhance their bedroom prowess, other believe it has unique medicinal proprieties, many buy it because it is expensive and eating it is demonstrate high social status. But I like it because of it's unique texture and flavor, it's a delicacy.  You have to be careful as this meat is banned in most station.'", color: RenderHandler.ColorPalette.LightGray));
            questionAsked = true;
        });

        // Gated on questionAsked, so this follow-up is offered only after the first question has
        // been answered.
        ed.AddChoice(DirectoryMaster.Item("question"), "Why are xeno meat banned in most stations?", "", null, () => questionAsked, () =>
        {
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add(" Because of how dangerous ranching xeno is. The xeno are very smart sooner or later a rancher will slip and make a mistake and the xenos will escape. It will hide on the station, ambush anyone alone, start a hive and reproduce until they have the numbers to take the whole station. It only take one xeno to overrun a station. If you ever stumble on a station infested with xeno, that's probably a xeno ranching operation gone wrong.'", color: RenderHandler.ColorPalette.LightGray));
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add(" 'So they banned the xeno meat thinking it will reduce consumption and thus, lower demand and then the supply. In practice' demand for xeno meat has skyrocket after the ban, the meat has become even more desirable now that it is illegal. So if you can smuggle some in a station, you can flip those for big profit.'", color: RenderHandler.ColorPalette.LightGray));
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add(" 'Anyway, are you gonna buy some or what?'", color: RenderHandler.ColorPalette.LightGray));


        });




        return ed;



    }
}
