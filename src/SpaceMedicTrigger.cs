/*
 * Shows the Hippocrates Order hospital ship at the "hospital_ship" space, offering lore questions,
 * a donation box, a one-time crew heal and two hostile choices. Trigger gates on arrival outside
 * transit before the space is flagged, and the startAction counts the start in a world tag and
 * flags the space. The donation box is a merchant character stocked from the donation shop with no
 * discount or payment limits set here. A local used flag, captured by the heal choice, allows that
 * heal once per generated event.
 */
using System.Collections.Generic;
public class SpaceMedicTrigger : EventTrigger
{
    public override bool? Trigger()
    {
        TagState tag = GameMaster.current.worldTags.GetTag("SPACE_MEDIC_EVENT_STARTED");

        if (
            GameMaster.current.shipManager.nextPOI is OverworldSpace space
            && space.identifier.Equals("hospital_ship")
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
            "Friendly Hospital Ship",
            "You arrive near a large white ship."
        );
        d.SetImage("spacer_doc");

        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Hippocrates Order Donation Box";
        // Unlike the discount traders, this one gets no SetVendorDiscount call or payment-tag
        // restriction.
        trader.BarterEnable(TradeSheet.GetDonationShop());

        d.text.AddLine("\r\nThe leader of the ship contacts you and introduce themself:"+
        "\r\n'Hello, We are the Hippocrates Order and I am the chief medical officier of this ship. We try to provide free healthcare to whoever need it.'.", 
        true, RenderHandler.ColorPalette.LightGray, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);

        d.startAction = (EventData e) =>
        {
            TagState tag = GameMaster.current.worldTags.GetTag("SPACE_MEDIC_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1);

            if (GameMaster.current.shipManager.nextPOI is OverworldSpace overSpace)
            {
                overSpace.isEventTriggered = true;
            }
        };

        d.AddChoice(DirectoryMaster.Item("question"), "Ask more information about the Hippocrates Order", "",
        null,
        null,
        () =>
        {
            OverlayHandler.current.PushEventRichText(
                new RichTextBuilder().Add("\r\n"+
                "'The Hippocrates Order are a group of people who believe in free universal healthcare, between the for profit hospitals and Carmicheal's prices on their medication, nobody can afford healthcare anymore.' So we try our best to help anyone in need of medical attention for free. ", RenderHandler.ColorPalette.LightGray)
            );
        });
        d.AddChoice(DirectoryMaster.Item("question"), "How does the Hippocrates Order afford all this?", "",
        null,
        null,
        () =>
        {
            OverlayHandler.current.PushEventRichText(
                new RichTextBuilder().Add("\r\n"+
                "'Everything we have are funded with donation, there's many out there who share our belief and willing to give. You are welcome to make a donation too.' We will use the credit to pay for more staff and field better equipment.", RenderHandler.ColorPalette.LightGray)
            );
        });

        // Donating goes through the barter screen of the trader built above.
        d.AddChoice(DirectoryMaster.Item("trade"), "(Donate) Consider a donation to the Hippocrates Order.", "",
        null,
        null,
        () =>
        {
            trader.BarterShow();
        });

        
        d.AddChoice(DirectoryMaster.Item("ok"), "(Hostile) Rob the hospital ship.", "",
        ()=>
        {
            // Both hostile choices are gated on IsShipArmed, but their actions return without
            // doing anything.
            return GameMaster.current.shipManager.IsShipArmed();
        },
        null,
        () =>
        {
            return;
        });

        d.AddChoice(DirectoryMaster.Item("ok"), "(Hostile) Open fire on the hospital ship.", "",
        ()=>
        {
            return GameMaster.current.shipManager.IsShipArmed();
        },
        null,
        () =>
        {
            return;
        });
        // The flag is captured by the heal choice's predicate and action, and it resets only when
        // GenerateEvent is called again.
        bool used = false;
        d.AddChoice(DirectoryMaster.Item("heal"), "Get medical attention for the crew.", "",
        ()=>
        {
            return !used;
        },
        null,
        () =>
        {
            // Every crew member returned by GetCrew gets a full basic heal followed by a bandage;
            // with an empty crew nothing is healed, but used is still set.
            List<GameCharacterItem> crew = GameMaster.current.shipManager.GetCrew();
            foreach(GameCharacterItem c in crew)
            {
                GCIHelper.BasicFullHeal(c);
                GCIHelper.Bandage(c);
            }
            // The flag is set after the loop, so the heal predicate fails on any later check
            // within this event.
            used = true;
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
