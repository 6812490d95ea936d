using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paper assets of the game, so paper books can refer to the game's own art
/// by short keys (close, zoom, ...). Lives in Resources/PaperUI; with it
/// missing, Resolve falls through to the game sprites cached by
/// CustomUIManager and then the mod's own sprites.
/// </summary>
public class PaperAssetCatalog : ScriptableObject
{
    public const string RESOURCE_PATH = "PaperUI/PaperAssetCatalog";

    public enum Kind
    {
        Background,
        Button,
        Illustration
    }

    [Serializable]
    public class Entry
    {
        public string key;
        public Sprite sprite;
        public Kind kind;
        // For backgrounds: the logical size the background is shown at.
        public Vector2 displaySize;
        public string sourcePanel;
    }

    public List<Entry> entries = new List<Entry>();

    Dictionary<string, Entry> byKey;
    Dictionary<Sprite, Entry> bySprite;

    public void ResetLookup()
    {
        byKey = null;
        bySprite = null;
    }

    void BuildLookup()
    {
        // Built once and lazily, so edits to entries after the first lookup stay unseen until
        // ResetLookup.
        if (byKey != null) return;
        byKey = new Dictionary<string, Entry>();
        bySprite = new Dictionary<Sprite, Entry>();
        foreach (Entry e in entries)
        {
            if (e == null || e.sprite == null || string.IsNullOrEmpty(e.key)) continue;
            // For a duplicate key or sprite the first entry wins. Entries lacking a sprite or key
            // are skipped.
            if (!byKey.ContainsKey(e.key)) byKey[e.key] = e;
            if (!bySprite.ContainsKey(e.sprite)) bySprite[e.sprite] = e;
        }
    }

    public Entry Find(string key)
    {
        BuildLookup();
        Entry e;
        return (!string.IsNullOrEmpty(key) && byKey.TryGetValue(key, out e)) ? e : null;
    }

    public Entry FindBySprite(Sprite sprite)
    {
        BuildLookup();
        Entry e;
        return (sprite != null && bySprite.TryGetValue(sprite, out e)) ? e : null;
    }

    public IEnumerable<Entry> OfKind(Kind kind)
    {
        // Reads entries directly, so unlike Find it sees edits without ResetLookup.
        foreach (Entry e in entries)
        {
            if (e != null && e.sprite != null && e.kind == kind)
            {
                yield return e;
            }
        }
    }
}

public static class PaperAssets
{
    // Sprite keys for the game's own paper chrome.
    public const string SPRITE_CLOSE = "paper_buttons_close1";
    public const string SPRITE_ZOOM = "paper_buttons_screen_0";
    public const string SPRITE_FLIP_LEFT = "paper_buttons_l_1";
    public const string SPRITE_FLIP_RIGHT = "paper_buttons1";
    public const string SPRITE_TEXT_BUTTON = "blue_button_2x";
    public const string SPRITE_GUIDE_LOGO = "guide_logo";

    static PaperAssetCatalog catalog;
    static bool catalogLoaded;

    public static PaperAssetCatalog Catalog
    {
        get
        {
            if (!catalogLoaded)
            {
                // Set before loading, so a missing catalog warns once and is not looked up again
                // until ReloadCatalog.
                catalogLoaded = true;
                catalog = Resources.Load<PaperAssetCatalog>(PaperAssetCatalog.RESOURCE_PATH);
                if (catalog == null)
                {
                    Debug.LogWarning("[PaperUI] No paper asset catalog in Resources/PaperUI; run Build > Collect Paper UI Assets. Vanilla sprite names will not resolve.");
                }
            }
            return catalog;
        }
    }

    /// <summary>Catalog lookup that never warns.</summary>
    public static PaperAssetCatalog.Entry FindInCatalog(string key)
    {
        if (!catalogLoaded)
        {
            PaperAssetCatalog loaded = Resources.Load<PaperAssetCatalog>(PaperAssetCatalog.RESOURCE_PATH);
            // A failed load leaves catalogLoaded false. The next call retries, and the Catalog
            // property can still warn later.
            if (loaded == null) return null;
            catalog = loaded;
            catalogLoaded = true;
        }
        return catalog != null ? catalog.Find(key) : null;
    }

    /// <summary>Lets a running window pick up a rebuilt catalog.</summary>
    public static void ReloadCatalog()
    {
        catalogLoaded = false;
        catalog = null;
    }

    public static bool TryResolve(string key, string modId, out Sprite sprite)
    {
        sprite = Resolve(key, modId, true);
        return sprite != null;
    }

    public static Sprite Resolve(string key, string modId, bool quiet = false)
    {
        if (string.IsNullOrEmpty(key)) return null;

        int colon = key.IndexOf(':');
        // "mymod:seal" loads "seal" from mod "mymod". A key starting with a colon is not
        // mod-qualified and takes the paths below. Mod-qualified and path keys never reach the
        // catalog.
        if (colon > 0)
        {
            Sprite bare = FromMod(key.Substring(0, colon), key.Substring(colon + 1));
            if (bare == null && !quiet) WarnOnce(key, modId);
            return bare;
        }

        // Item art in the game's own resource folders ("Items/<sheet>/<sprite>",
        // or with the "Items/" prefix omitted).
        if (key.IndexOf('/') >= 0)
        {
            Sprite item = FromItemAtlas(key);
            if (item == null && !quiet) WarnOnce(key, modId);
            return item;
        }

        // Fallback order: catalog, then sprites cached by CustomUIManager, then the calling mod's
        // own sprites. A hit at any step returns without warning.
        PaperAssetCatalog.Entry entry = Catalog != null ? Catalog.Find(key) : null;
        if (entry != null) return entry.sprite;

        if (CustomUIManager.Instance != null)
        {
            Sprite cached = CustomUIManager.Instance.GetSprite(key, true);
            if (cached != null) return cached;
        }

        if (!string.IsNullOrEmpty(modId))
        {
            Sprite own = FromMod(modId, key);
            if (own != null) return own;
        }

        if (!quiet) WarnOnce(key, modId);
        return null;
    }

    // Each missing key warns once per session and mod, so views that
    // refresh many times stay quiet instead of flooding the console.
    static readonly HashSet<string> warnedKeys = new HashSet<string>();

    static void WarnOnce(string key, string modId)
    {
        // A null modId concatenates as empty, so it shares its slot with an empty one.
        if (warnedKeys.Add(modId + "|" + key))
        {
            Debug.LogWarning("[PaperUI] No sprite found for key '" + key + "'" +
                (string.IsNullOrEmpty(modId) ? "" : " (mod '" + modId + "')"));
        }
    }

    const string ITEM_ATLAS_ROOT = "Items";

    /// <summary>Loads item art from the game's own resource folders by path
    /// layout alone. A leading "Items/" is accepted and optional, otherwise a
    /// bare sheet/sprite path is prefixed with "Items/".</summary>
    public static Sprite FromItemAtlas(string key)
    {
        if (string.IsNullOrEmpty(key)) return null;
        // "Items/misc/manual1" and "misc/manual1" both load sprite "manual1" from sheet
        // "Items/misc". A key "a/b/c" uses sheet "a/b".
        string rest = key.StartsWith(ITEM_ATLAS_ROOT + "/")
            ? key.Substring(ITEM_ATLAS_ROOT.Length + 1)
            : key;

        int slash = rest.LastIndexOf('/');
        // Rejects a leading or trailing slash, so both sheet and sprite names are non-empty.
        if (slash <= 0 || slash == rest.Length - 1) return null;
        string sheet = rest.Substring(0, slash);
        string sprite = rest.Substring(slash + 1);

        return RenderHandler.TryLoadFromAtlas(ITEM_ATLAS_ROOT + "/" + sheet, sprite);
    }

    /// <summary>Every sprite under the Items folders (the game's own item atlases).
    /// Keyed "sheet/sprite", which FromItemAtlas accepts back verbatim. Loaded
    /// once and cached.</summary>
    static List<(string key, Sprite sprite, string kind)> itemAtlasSprites;

    public static List<(string key, Sprite sprite, string kind)> ItemAtlasSprites()
    {
        // The returned list is the cache itself, shared by every caller.
        if (itemAtlasSprites != null) return itemAtlasSprites;
        itemAtlasSprites = new List<(string, Sprite, string)>();
        foreach (Sprite s in Resources.LoadAll<Sprite>(ITEM_ATLAS_ROOT))
        {
            if (s == null || s.texture == null) continue;

            string sheet = s.texture.name;
            itemAtlasSprites.Add((sheet + "/" + s.name, s, "Items " + sheet));
        }
        return itemAtlasSprites;
    }

    public static Sprite FromMod(string modId, string name)
    {
        // IDs match exactly, case included. An unknown mod yields null.
        LoadedMod mod = ModLoader.Mods.Find(m => m.Manifest.ID == modId);
        if (mod == null) return null;
        Sprite sprite;
        // A paper sprite wins over an item sprite with the same name.
        if (mod.PaperSprites.TryGetValue(name, out sprite)) return sprite;
        if (mod.Sprites.TryGetValue(name, out sprite)) return sprite;
        return null;
    }

    static readonly System.Collections.Generic.Dictionary<string, Sprite> slicedCache
        = new System.Collections.Generic.Dictionary<string, Sprite>();

    /// <summary>The background sprite, with the book's 9-slice border applied
    /// when the book sets one that differs from the sprite's own. Cached so
    /// repeated rebuilds don't mint new sprite objects.</summary>
    public static Sprite ResolveBackground(PaperBookData data, string modId)
    {
        Sprite baked = Resolve(data.background, modId);
        if (baked == null) return null;

        // The values are left, bottom, right, top, Unity's sprite border order. An all-zero
        // border, or one equal to the sprite's own, keeps the baked sprite.
        if (data.border == null || data.border.Length != 4) return baked;
        Vector4 want = new Vector4(data.border[0], data.border[1],
                                   data.border[2], data.border[3]);
        if (want == Vector4.zero) return baked;
        if (baked.border == want) return baked;

        // Keyed by mod, background and border, so books sharing a background but slicing it
        // differently get separate sprites.
        string cacheKey = modId + "|" + data.background + "|" + want;
        Sprite cached;
        // A destroyed cached sprite compares equal to null and is made again.
        if (slicedCache.TryGetValue(cacheKey, out cached) && cached != null) return cached;

        // Same texture and rect, with a centered pivot and no extrusion. The full-rect mesh covers
        // the whole quad for sliced drawing.
        Sprite sliced = Sprite.Create(baked.texture, baked.rect,
            new Vector2(0.5f, 0.5f), baked.pixelsPerUnit, 0,
            SpriteMeshType.FullRect, want);
        sliced.name = baked.name + "_sliced";
        slicedCache[cacheKey] = sliced;
        return sliced;
    }

    /// <summary>The catalog key of a sprite, or null if it is not in the
    /// catalog (a mod's own sprite, for instance).</summary>
    public static string KeyOf(Sprite sprite)
    {
        // A null or uncatalogued sprite yields null.
        PaperAssetCatalog.Entry entry = Catalog != null ? Catalog.FindBySprite(sprite) : null;
        return entry != null ? entry.key : null;
    }

    /// <summary>Logical size a background is shown at. Vector2.zero when the
    /// key is unknown or not a background.</summary>
    public static Vector2 DisplaySizeOf(string backgroundKey)
    {
        PaperAssetCatalog.Entry entry = Catalog != null ? Catalog.Find(backgroundKey) : null;
        // Entries of other kinds report zero even when they carry a size.
        return (entry != null && entry.kind == PaperAssetCatalog.Kind.Background)
            ? entry.displaySize
            : Vector2.zero;
    }

    public static List<(string key, Sprite sprite, string kind)> ListAvailable(
        string modId, bool includeItemAtlases = true)
    {
        // Order: catalog, CustomUIManager meta sprites, item atlases, the mod's paper sprites,
        // then its item sprites. Nothing is deduplicated, so a key can appear more than once.
        var list = new List<(string key, Sprite sprite, string kind)>();

        if (Catalog != null)
        {
            foreach (PaperAssetCatalog.Entry e in Catalog.entries)
            {
                if (e != null && e.sprite != null)
                {
                    list.Add((e.key, e.sprite, e.kind.ToString()));
                }
            }
        }

        if (CustomUIManager.Instance != null)
        {
            foreach (KeyValuePair<string, Sprite> meta in CustomUIManager.Instance.MetaSprites)
            {
                // Meta keys starting with "icons_" are grouped as Icons.
                list.Add((meta.Key, meta.Value, meta.Key.StartsWith("icons_") ? "Icons" : "Meta"));
            }
        }

        if (includeItemAtlases) list.AddRange(ItemAtlasSprites());

        if (!string.IsNullOrEmpty(modId))
        {
            LoadedMod mod = ModLoader.Mods.Find(m => m.Manifest.ID == modId);
            if (mod != null)
            {
                foreach (KeyValuePair<string, Sprite> s in mod.PaperSprites)
                {
                    list.Add((s.Key, s.Value, "Mod paper"));
                }
                foreach (KeyValuePair<string, Sprite> s in mod.Sprites)
                {
                    list.Add((s.Key, s.Value, "Mod items"));
                }
            }
        }

        return list;
    }

}
