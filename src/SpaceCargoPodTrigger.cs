/// <summary>
/// Drives the drifting cargo pod encounter at an OverworldSpace identified as "cargo_pod". It is
/// gated like the other space triggers, and its start action counts SPACE_CARGO_POD_EVENT_STARTED
/// and marks the POI as triggered. GenerateEvent fills one container through FillCargoPod before
/// any choice is shown. The loot is therefore fixed when the event is built, and opening the pod
/// again shows the same container. FillCargoPod picks a single loot type from a random seed.
/// </summary>
public class SpaceCargoPodTrigger : EventTrigger
{
    public override bool? Trigger()
    {
        var triggered = GameMaster.current.worldTags.GetTag("SPACE_CARGO_POD_EVENT_STARTED");
        if (GameMaster.current.shipManager.nextPOI is OverworldSpace && ((OverworldSpace)GameMaster.current.shipManager.nextPOI).identifier.Equals("cargo_pod") && !GameMaster.current.shipManager.isTransit && !((OverworldSpace)GameMaster.current.shipManager.nextPOI).isEventTriggered)
        {
            return true;
        }

        // Null, the bool? default, when any check fails.
        return default;
    }

    public override EventData GenerateEvent()
    {

        var ed = new EventData().SetText("Drifting Cargo Pods", "You arrive near some cargo pod. For whatever reason they has been spaced and is drifting indefinetly.");
        ed.SetImage("event_cargo_pod2");
        ed.text.AddLine($"\r\n        Your on-board scanners shows no abnormality.", true, color: RenderHandler.ColorPalette.LightGreen);



        ed.startAction = (e) =>
        {
            var state = GameMaster.current.worldTags.GetTag("SPACE_CARGO_POD_EVENT_STARTED"); state.SetInt(state.GetInt() + 1);

            // Ensure event is not triggered again if the player manage to get ss data after landing.
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace space) space.isEventTriggered = true;
        };

        GameItem container = DirectoryMaster.Item("lootbox_medium");
        // Filled once here; the loot choice below only displays this container.
        FillCargoPod(container);


        ed.AddChoice(DirectoryMaster.Item("loot"), "Secure and open the cargo pod.", "", null, null, () =>
        {
            OverlayHandler.current.ShowInventory(container);
        });

        ed.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, () =>
        {
        });

        return ed;



    }
    /// <summary>
    /// Each seed value selects one branch. Seeds 0 to 6 give, in order: 6 raw_xeno_meat, 4
    /// energy_credit, 4 box_tampon, 6 pack_rib_sandwich, 8 common_ore, one FullFirstAidBox, or 12
    /// nutrifruit_packaged. A seed outside 0 to 6 adds nothing.
    /// </summary>
    public static void FillCargoPod(GameItem container)
    {
        // Generate items
        int seed = RNG.GetRandomInt(0, 6);
        if (seed == 0)
        {
            for (int i = 0; i < 6; i++)
            {
                var item = DirectoryMaster.Item("raw_xeno_meat");
                // Each loop pass creates a new item instance and hands it to TryAcceptAll, so the
                // loop count is the number of add attempts.
                GraphUtils.TryAcceptAll(container, item);

            }

        }

        if (seed == 1)
        {
            for (int i = 0; i < 4; i++)
            {
                var item = DirectoryMaster.Item("energy_credit");
                GraphUtils.TryAcceptAll(container, item);
            }


        }



        if (seed == 2)
        {
            for (int i = 0; i < 4; i++)
            {
                var item = DirectoryMaster.Item("box_tampon");
                GraphUtils.TryAcceptAll(container, item);

            }

        }


        if (seed == 3)
        {
            for (int i = 0; i < 6; i++)
            {
                var item = DirectoryMaster.Item("pack_rib_sandwich");
                GraphUtils.TryAcceptAll(container, item);

            }


        }

        if (seed == 4)
        {
            for (int i = 0; i < 8; i++)
            {
                var item = DirectoryMaster.Item("common_ore");
                GraphUtils.TryAcceptAll(container, item);

            }

        }

        if (seed == 5)
        {

            GraphUtils.TryAcceptAll(container, DropDirectory.FullFirstAidBox());


        }
        if (seed == 6)
        {
            for (int i = 0; i < 12; i++)
            {
                var item = DirectoryMaster.Item("nutrifruit_packaged");
                GraphUtils.TryAcceptAll(container, item);

            }

        }
    }
}
