using UnityEngine;
using UnityEngine.Localization.Settings;

/// <summary>
/// Scene singleton with the pixel UI's metrics: the item grid cell, the pixel font's glyph size, the
/// opacity of items being dragged and the height of a room's floor loot grid. A scene may carry one
/// with its own values; when none has woken yet, the first use of <see cref="current"/> creates one
/// with the defaults below, so the UI code can always read it.
/// </summary>
public class UISettings : MonoBehaviour
{
    private static UISettings instance;
    private bool autoCreated;

    public static UISettings current
    {
        get
        {
            if (instance == null)
            {
                GameObject host = new GameObject("UISettings");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<UISettings>();
                instance.autoCreated = true;
            }
            return instance;
        }
    }

    /// <summary>Size in pixels of one cell of an item grid.</summary>
    public int gridSize = 16;
    /// <summary>Advance in pixels of one glyph of the pixel font.</summary>
    public int fontWidth = 6;
    /// <summary>Height in pixels of one line of the pixel font.</summary>
    public int fontHeight = 10;
    /// <summary>Alpha of an item while it is picked up or dragged.</summary>
    [Range(0f, 1f)] public float dragOpacity = 0.6f;
    /// <summary>Rows of a room's floor loot grid (it is 24 cells wide).</summary>
    public int floorLootGridHeight = 12;
    /// <summary>How much wider than <see cref="fontWidth"/> a glyph of a CJK locale's font is.</summary>
    public float cjkCharWidthScale = 1.5f;

    /// <summary>The width a glyph takes in the current locale: <see cref="fontWidth"/> scaled, rounded up.</summary>
    public int effectiveFontWidth => Mathf.CeilToInt(fontWidth * GetCharWidthScale());

    private void Awake()
    {
        // A scene's own settings replace the defaults made on first access; otherwise the latest
        // woken one is current, as with RenderHandler.current.
        if (instance != null && instance != this && instance.autoCreated) Destroy(instance.gameObject);
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    /// <summary>
    /// 1 for Latin and Cyrillic text; <see cref="cjkCharWidthScale"/> when Japanese, Korean or Chinese
    /// is selected, whose full-width glyphs take more room per character.
    /// </summary>
    public float GetCharWidthScale()
    {
        string code = LocalizationSettings.SelectedLocale != null ? LocalizationSettings.SelectedLocale.Identifier.Code : null;
        if (code == null) return 1f;
        return code == "ja" || code == "ko" || code.StartsWith("zh") ? cjkCharWidthScale : 1f;
    }
}
