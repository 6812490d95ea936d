/// <summary>
/// Shows a travelling merchant at the "merchant_ship" space with a trade choice, a wait choice and
/// two hostile choices gated on the ship being armed. Trigger and startAction follow the shared
/// pattern: match on arrival outside transit before the space is flagged, then count the start in a
/// world tag and set isEventTriggered.
/// </summary>
public class SpaceMerchantTrigger : EventTrigger
{
    public override bool? Trigger()
    {
        TagState tag = GameMaster.current.worldTags.GetTag("SPACE_MERCHANT_EVENT_STARTED");

        if (
            GameMaster.current.shipManager.nextPOI is OverworldSpace space
            && space.identifier.Equals("merchant_ship")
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
            "Travelling Merchant",
            "You arrive at a cargo ship. The captain contacts you and introduce themself as travelling merchant. They sell general supplies and are willing to buy all kind of items."
        );
        d.SetImage("merchant");

        GameCharacterItem trader = DirectoryMaster.CharacterItem("merchant");
        trader.name = "Travelling Merchant";
        // The trader is stocked from the travelling-merchant sheet, with no discount or
        // payment-tag rule applied afterwards.
        trader.BarterEnable(TradeSheet.GetTravellingMerchantShop());

        d.startAction = (EventData e) =>
        {
            TagState tag = GameMaster.current.worldTags.GetTag("SPACE_MERCHANT_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1);

            if (GameMaster.current.shipManager.nextPOI is OverworldSpace overSpace)
            {
                overSpace.isEventTriggered = true;
            }
        };

        d.AddChoice(DirectoryMaster.Item("trade"), "(Trade) See what they have to offer.", "",
        null,
        null,
        () =>
        {
            // The Trade choice opens the barter screen of the same trader instance built above
            // each time it is chosen.
            trader.BarterShow();
        });
        d.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "",
        null,
        null,
        () =>
        {
            return;
        });
        d.AddChoice(DirectoryMaster.Item("ok"), "(Hostile) Rob the merchant ship.", "",
        ()=>
        {
            // IsShipArmed gates both hostile choices, and their actions return immediately.
            return GameMaster.current.shipManager.IsShipArmed();
        },
        null,
        () =>
        {
            return;
        });

        d.AddChoice(DirectoryMaster.Item("ok"), "(Hostile) Open fire on the merchant ship.", "",
        ()=>
        {
            return GameMaster.current.shipManager.IsShipArmed();
        },
        null,
        () =>
        {
            return;
        });

        return d;
    }
}
