using System;
using System.Collections.Generic;
using UnityEngine;

// Drives loop animations for items. An animated item carries one master tag (SPRITE_ANIMATION_TAG)
// and data tags for the frame duration, the frame count or frame names, and the playing state.
// External code checks the master tag via IsTag.
//
// All animated items share ONE static list. Tick() walks it once per frame and advances
// any entry whose frame boundary has been crossed, then renders that frame via ApplyAnimationFrame.
public class SpriteAnimationHelper
{

    public const string SPRITE_ANIMATION_TAG = "SPRITE_ANIMATION_TAG";
    public const string SPRITE_ANIMATION_FRAME_MS_INT = "SPRITE_ANIMATION_FRAME_MS_INT";
    public const string SPRITE_ANIMATION_FRAME_COUNT_INT = "SPRITE_ANIMATION_FRAME_COUNT_INT";
    public const string SPRITE_ANIMATION_FRAMES_STRING = "SPRITE_ANIMATION_FRAMES_STRING";
    public const string SPRITE_ANIMATION_PLAYING_BOOL = "SPRITE_ANIMATION_PLAYING_BOOL";

    public static void InitSpriteAnimation(GameItem item, int frameCount, int frameMs)
    {
        item.ModifyTag(SPRITE_ANIMATION_FRAME_COUNT_INT, (TagState s) => { s.Enable().SetInt(frameCount); }, true);
        FinishInit(item, frameMs);
    }

    public static void InitSpriteAnimation(GameItem item, List<string> frameNames, int frameMs)
    {
        item.ModifyTag(SPRITE_ANIMATION_FRAMES_STRING, (TagState s) => { s.Enable().SetString(string.Join(",", frameNames ?? new List<string>())); }, true);
        FinishInit(item, frameMs);
    }

    private static void FinishInit(GameItem item, int frameMs)
    {
        item.ModifyTag(SPRITE_ANIMATION_FRAME_MS_INT, (TagState s) => { s.Enable().SetInt(frameMs); }, true);
        item.ModifyTag(SPRITE_ANIMATION_PLAYING_BOOL, (TagState s) => { s.Enable().SetBool(true); }, true);
        // The master tag goes on after the data tags, so anything gated on
        // IsTag(SPRITE_ANIMATION_TAG) finds the duration, frames and playing state already set.
        item.ModifyTag(SPRITE_ANIMATION_TAG, (TagState s) => { s.Enable(); }, false);
    }

    public static void RemoveSpriteAnimation(GameItem item)
    {
        item.ModifyTag(SPRITE_ANIMATION_FRAME_COUNT_INT, (TagState s) => { s.Destroy(); }, true);
        item.ModifyTag(SPRITE_ANIMATION_FRAMES_STRING, (TagState s) => { s.Destroy(); }, true);
        item.ModifyTag(SPRITE_ANIMATION_FRAME_MS_INT, (TagState s) => { s.Destroy(); }, true);
        item.ModifyTag(SPRITE_ANIMATION_PLAYING_BOOL, (TagState s) => { s.Destroy(); }, true);
        // The master tag is destroyed last, mirroring FinishInit, so the data tags are gone before
        // IsTag stops reporting the item as animated.
        item.ModifyTag(SPRITE_ANIMATION_TAG, (TagState s) => { s.Destroy(); }, false);
    }

    public static bool IsSpriteAnimated(GameItem item)
    {
        return item.IsTag(SPRITE_ANIMATION_TAG);
    }

    public static void SetSpriteAnimationPlaying(GameItem item, bool playing)
    {
        // The setters do nothing on an item that was never initialised. They cannot turn a plain
        // item into an animated one.
        if (!item.IsTag(SPRITE_ANIMATION_TAG))
            return;
        item.ModifyTag(SPRITE_ANIMATION_PLAYING_BOOL, (TagState s) => { s.Enable().SetBool(playing); }, false);
    }

    public static void SetSpriteAnimationSpeed(GameItem item, int frameMs)
    {
        if (!item.IsTag(SPRITE_ANIMATION_TAG))
            return;
        item.ModifyTag(SPRITE_ANIMATION_FRAME_MS_INT, (TagState s) => { s.Enable().SetInt(frameMs); }, false);
    }

    public static void SetSpriteAnimationFrames(GameItem item, List<string> frameNames)
    {
        if (!item.IsTag(SPRITE_ANIMATION_TAG))
            return;
        item.ModifyTag(SPRITE_ANIMATION_FRAMES_STRING, (TagState s) => { s.Enable().SetString(string.Join(",", frameNames ?? new List<string>())); }, false);
    }

    private class AnimationEntry
    {
        public GameItemElement item;
        public Sprite[] frames;
        public string framesKey;
        public int frameMs;
        public bool playing;
        public int lastFrameIndex = -1;
    }

    /// <summary>
    /// Shared by every animated item. SyncSpriteAnimation reuses an existing entry, so each item
    /// appears at most once. Lookups are linear scans.
    /// </summary>
    private static readonly List<AnimationEntry> entries = new List<AnimationEntry>();

    // Sync static state from the item's tags. Idempotent. Re-resolves sprites when the
    // frame descriptors change.
    public static void SyncSpriteAnimation(GameItemElement item)
    {
        if (!item.IsTag(SPRITE_ANIMATION_TAG))
        {
            // This skips the removal scan when nothing is animated.
            if (entries.Count > 0)
            {
                RemoveEntry(item);
            }
            return;
        }
        AnimationEntry existing = FindEntry(item);
        if (existing == null)
        {
            existing = new AnimationEntry { item = item };
            entries.Add(existing);
        }
        // A frame duration of zero or less becomes 1 ms, so the division in Tick never divides by
        // zero.
        existing.frameMs = Mathf.Max(1, item.GetTagReadonly(SPRITE_ANIMATION_FRAME_MS_INT).GetInt());
        existing.playing = item.GetTagReadonly(SPRITE_ANIMATION_PLAYING_BOOL).GetBool();

        // Key covers the frame descriptors; the item's spritePath is not part of it.
        string key = item.GetTagReadonly(SPRITE_ANIMATION_FRAMES_STRING).GetString()
                   + "|" + item.GetTagReadonly(SPRITE_ANIMATION_FRAME_COUNT_INT).GetInt();
        // For frames "a,b" and count 0 the key is "a,b|0". Changing only the playing state or the
        // speed keeps the resolved sprites.
        if (existing.framesKey != key)
        {
            existing.framesKey = key;
            existing.frames = ResolveFrames(item);
            // Reset the index so the next Tick applies a frame.
            existing.lastFrameIndex = -1;
        }
    }

    private static AnimationEntry FindEntry(GameItemElement item)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].item == item) return entries[i];
        }
        return null;
    }

    private static void RemoveEntry(GameItemElement item)
    {
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            if (entries[i].item == item) entries.RemoveAt(i);
        }
    }

    private static Sprite[] ResolveFrames(GameItemElement item)
    {
        List<Sprite> frames = new List<Sprite>();
        string framesString = item.GetTagReadonly(SPRITE_ANIMATION_FRAMES_STRING).GetString();
        // Named frames take precedence over the frame count. With a count of 3 the frames are
        // spritePath + "_0", "_1" and "_2".
        if (framesString != null && framesString.Length > 0)
        {
            string[] names = framesString.Split(',');
            foreach (string frameName in names)
            {
                frames.Add(item.ResolveSpriteByName(frameName.Trim()));
            }
        }
        else
        {
            int frameCount = item.GetTagReadonly(SPRITE_ANIMATION_FRAME_COUNT_INT).GetInt();
            for (int i = 0; i < frameCount; i++)
            {
                frames.Add(item.ResolveSpriteByName(item.spritePath + "_" + i));
            }
        }
        for (int i = 1; i < frames.Count; i++)
        {
            // A size mismatch is only logged. The frames are still returned and played.
            if ((object)frames[0] != null && (object)frames[i] != null && frames[i].rect.size != frames[0].rect.size)
            {
                Debug.LogWarning("Sprite animation frame " + i + " of item '" + item.identifier
                    + "' has a different pixel size than frame 0. All frames must share the same size.");
            }
        }
        return frames.ToArray();
    }

    // Per-frame advance for ALL animated items. For each entry: compute the current frame index
    // from elapsed time; if it differs from the last applied one and the entry is playing and its
    // handler is active in the hierarchy, render the new sprite. Entries whose item has been
    // destroyed are removed inline.
    public static void Tick()
    {
        if (entries.Count == 0) return;

        // Unscaled time so the animations run at wall-clock speed regardless of the time scale.
        double elapsedMs = Time.unscaledTimeAsDouble * 1000d;
        // This walks backwards so that RemoveAt inside the loop does not skip the next entry.
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            AnimationEntry entry = entries[i];
            if (entry.item.IsDestroyed())
            {
                entries.RemoveAt(i);
                continue;
            }
            // With fewer than two frames there is nothing to switch between, so the entry is never
            // rendered here.
            if (!entry.playing || entry.frames == null || entry.frames.Length < 2) continue;
            if (!entry.item.handler.gameObject.activeInHierarchy) continue;

            // The index comes from the global clock, so items with the same frameMs and frame
            // count stay in step. For example, 2500 ms at 100 ms over 4 frames gives 25 % 4 = 1.
            int currentFrame = (int)(elapsedMs / entry.frameMs) % entry.frames.Length;
            // A sprite is applied only when the index changes, not on every frame.
            if (currentFrame != entry.lastFrameIndex)
            {
                entry.lastFrameIndex = currentFrame;
                entry.item.ApplyAnimationFrame(entry.frames[currentFrame]);
            }
        }
    }

}
