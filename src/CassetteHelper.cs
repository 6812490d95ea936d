using UnityEngine;

public class CassetteHelper
{

    public const string CASSETTE_TAG = "CASSETTE_TAG";
    public const string CASSETTE_CONTENT = "CASSETTE_CONTENT";

    // Frame drawn around the cassette sitting in the machine's active playback slot.
    public const int FRAME_WIDTH_PX = 2;
    private const RenderHandler.ColorPalette FRAME_COLOR = RenderHandler.ColorPalette.Green;
    private const float FRAME_PAUSED_ALPHA = 0.45f;

    public static void InitCassetteItem(GameItem gameItem, string trackId) 
    {

        gameItem.EnableTag(CASSETTE_TAG, false);
        gameItem.ModifyTag(CASSETTE_CONTENT, (state) => state.Enable().SetString(trackId), false);
    }

    // Returns the frame color when this cassette is the one loaded in a playing or
    // paused cassette machine's active playback slot, or null when it should not be
    // framed (no machine, machine idle, or not the selected slot).
    public static Color? GetPlayingFrameColor(GameItem item)
    {
        if (item == null || !item.IsTag(CASSETTE_TAG))
        {
            return null;
        }

        // The deck is found through the cassette's parent inventory. Its children are also what
        // the index below counts over.
        GameInventory inventory = item.parentInventory;

        GameItem machine = MachineCassettePlayer.GetDeckOwner(inventory);
        if (machine == null)
        {
            return null;
        }

        int playerState = machine.GetTagReadonly("CASETTE_PLAYER_STATE_INT").GetInt();
        // Only states 1 and 2 get a frame. State 2 is drawn dimmed as paused.
        if (playerState != 1 && playerState != 2)
        {
            return null;
        }

        int activeIndex = machine.GetTagReadonly("CURRENT_PLAYING_CASSETTE_INDEX_TAG").GetInt();

        // Only cassette-tagged children advance the index, so other items in the deck do not shift
        // it. In [cassette A, other item, cassette B], B has index 1.
        int cassetteIndex = 0;
        foreach (GameItem child in inventory.childItems)
        {
            if (!child.IsTag(CASSETTE_TAG))
            {
                continue;
            }
            if (ReferenceEquals(child, item))
            {
                if (cassetteIndex != activeIndex)
                {
                    return null;
                }
                Color frameColor = RenderHandler.GetColorFromPalette(FRAME_COLOR);
                if (playerState == 2)
                {
                    // A fully opaque palette colour drops to alpha 0.45 while paused.
                    frameColor.a *= FRAME_PAUSED_ALPHA;
                }
                return frameColor;
            }
            cassetteIndex++;
        }

        return null;
    }
}
