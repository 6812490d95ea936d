/// <summary>
/// A minimal space event matched to the "exemple" identifier, built on the same pattern as the
/// other triggers. Trigger gates on arrival, startAction counts the start in a world tag and flags
/// the space, and GenerateEvent offers one text choice plus a wait choice.
/// </summary>
public class SpaceExampleTrigger : EventTrigger
{
    /// <summary>
    /// Returns true only on arrival at this space outside transit before it is flagged; otherwise
    /// null.
    /// </summary>
    public override bool? Trigger()
    {
        TagState tag = GameMaster.current.worldTags.GetTag("SPACE_EXAMPLE_EVENT_STARTED");

        if (
            GameMaster.current.shipManager.nextPOI is OverworldSpace space
            && space.identifier.Equals("exemple")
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
            ""
        );
        d.text.AddLine("\r\na", true, RenderHandler.ColorPalette.LightGreen, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);

        d.startAction = (EventData e) =>
        {
            TagState tag = GameMaster.current.worldTags.GetTag("SPACE_EXAMPLE_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1);

            // Setting isEventTriggered here is what makes Trigger return null for this space
            // afterwards.
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace overSpace)
            {
                overSpace.isEventTriggered = true;
            }
        };

        d.AddChoice(DirectoryMaster.Item("ok"), "-", "",
        null,
        null,
        () =>
        {
            OverlayHandler.current.PushEventRichText(
                new RichTextBuilder().Add("", RenderHandler.ColorPalette.LightGreen)
            );
        });
        d.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "",
        null,
        null,
        () =>
        {
            // The cancel choice's action returns immediately and does nothing else.
            return;
        });

        return d;
    }
}
