using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game options window, built with CustomUIBuilder and driven by <see cref="GameOptionRegistry"/>.
/// </summary>
public class GameOptionUIManager : MonoBehaviour, GameOptionRegistry.IPendingValues
{
    /// <summary>
    /// Last Awake wins; any earlier instance is simply replaced, with no duplicate check.
    /// </summary>
    public static GameOptionUIManager Instance { get; private set; }

    public const string WINDOW_ID = "game_options";

    private const float DROPDOWN_WIDTH = 306f;
    private const float SLIDER_WIDTH = 306f;
    /// <summary>Fixed width of the live value label left of a slider, so the slider's own width
    /// stays the same whatever the value shows.</summary>
    private const float SLIDER_VALUE_WIDTH = 56f;
    private const float SECTION_GAP = 12f;
    private const int SEPARATOR_PADDING = 2;
    private const float APPLY_BUTTON_WIDTH = 180f;
    /// <summary>Fixed width of the key bind button, so the control keeps its size whatever it shows.</summary>
    private const float KEYBIND_BUTTON_WIDTH = 160f;

    /// <summary>Tooltip link id prefix for options: link id is <c>gameopt:&lt;option id&gt;</c>, its value
    /// the registry entry tooltip.</summary>
    private const string TOOLTIP_LINK_PREFIX = "gameopt:";

    [Tooltip("Legacy editor-built panel, kept disabled for reference. The window is built from GameOptionRegistry instead.")]
    public GameObject optionPanel;

    /// <summary>
    /// Unapplied key per KeyBind option id. BuildEntry seeds it with every current binding, and
    /// registry setters only see it on Apply.
    /// </summary>
    private readonly Dictionary<string, KeyCode> pendingKeys = new Dictionary<string, KeyCode>();
    /// <summary>Message of the last key capture attempt.</summary>
    public static string KeyBindStatus { get; private set; } = "";
    /// <summary>Frame in which the capture ended with Escape. -1 when no escape needs consuming.</summary>
    private static int consumedEscapeFrame = -1;
    /// <summary>Override state for dropdown options that can change after other settings change.</summary>
    private readonly Dictionary<string, OverrideState> overriddenDropdowns = new Dictionary<string, OverrideState>();
    /// <summary>
    /// Frame of the last PollKeyCapture run, so a second call in the same frame returns at once.
    /// </summary>
    private int lastCapturePollFrame = -1;
    /// <summary>
    /// -1 means no restore is pending; otherwise the frame from which closeOnEscape may go back to
    /// its baseline.
    /// </summary>
    private int restoreCloseOnEscapeFrame = -1;
    /// <summary>closeOnEscape before capture mode disabled it, restored once capture ends.</summary>
    private bool closeOnEscapeBeforeCapture;

    private CustomUIWindow window;

    /// <summary>True while the options window exists and is visible.</summary>
    public bool IsOpen => window != null && window.IsAlive && window.IsVisible;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // Only clear the reference if it still points here, so a newer instance is not nulled.
        if (Instance == this) Instance = null;
    }

    private void Update()
    {
        // Polled before the open hotkey, every frame, whether or not the window is open; the frame
        // guard makes extra external calls harmless.
        PollKeyCapture();

        // The hotkey only works in the store (StoreUIManager present) and never while a text field
        // has focus.
        if (KeyBindHelper.GetKeyDown("open_options")
         && StoreUIManager.Instance != null
         && !StoreUIManager.Instance.IsTyping())
        {
            OpenUI();
        }
    }

    // ===================================================================== open / close

    /// <summary>
    /// Opens the options window, rebuilt from the registry's current values.
    /// </summary>
    public void OpenUI()
    {
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[GameOption] No CustomUIManager in the scene, cannot open the options window");
            return;
        }
        if (EmporiumOption.Instance == null)
        {
            Debug.LogError("[GameOption] No EmporiumOption instance, cannot open the options window");
            return;
        }

        // Pick up anything that changed the display behind our back (shortcuts, Alt+Enter) and
        // re-detect the real monitor, then rebuild from current values.
        EmporiumOption.Instance.SyncDisplayStateFromScreen();
        GameOptionRegistry.EnsureVanilla();
        GameOptionRegistry.RefreshMonitorInfo();
        // Reset all per-window state before the rebuild; BuildEntry refills pendingKeys from
        // current values.
        KeyBindHelper.StopCapture();
        pendingKeys.Clear();
        overriddenDropdowns.Clear();
        KeyBindStatus = "";

        // In the store the window sits in the meta layer; from the main menu it closes on Escape itself.
        bool inStore = StoreUIManager.Instance != null;
        string placement = inStore ? "meta" : "menu";

        var b = CustomUIManager.Instance
            .CreateWindow(WINDOW_ID, null, placement,
                CustomUIManager.Instance.optionUIPrefab, CustomUIManager.Style.Auto)
            .SetCloseOnEscape(!inStore)
            .OnClose(OnWindowClosed);

        b.BeginScrollFlexible(0f);
        foreach (var section in GameOptionRegistry.Sections)
        {
            BuildSection(b, section);
        }
        b.End();

        b.AddSeparator(null, SEPARATOR_PADDING);

        // Apply commits pending values — no auto-apply.
        b.BeginRow(4f, TextAnchor.MiddleCenter)
         .AddFlexibleSpace()
         .AddButton(LocHelper.GetLocalizedMainMenu("option_apply"), OnApplySetting, "apply")
         .AddFlexibleSpace()
         .End();
        b.Last.SetFixedWidth(APPLY_BUTTON_WIDTH);

        // RefreshRules must run after window is assigned, since it returns early while IsOpen is
        // false.
        window = b.Show();
        RefreshRules();
    }

    /// <summary>Closes the window from any state.</summary>
    public void CloseUI()
    {
        if (window != null)
        {
            // OnClose callback (OnWindowClosed) does the actual teardown and reference nulling.
            window.Close();
        }
        else if (optionPanel != null && optionPanel.activeSelf)
        {
            // Legacy editor panel fallback; never built by OpenUI.
            optionPanel.SetActive(false);
            OnWindowClosed();
        }
    }

    private void OnWindowClosed()
    {
        // Dropping the reference makes IsOpen false, which stops RefreshRules, the pending getters
        // and any further capture.
        window = null;
        KeyBindHelper.StopCapture();
        pendingKeys.Clear();
        overriddenDropdowns.Clear();
        KeyBindStatus = "";
        // A restore left pending here could otherwise change closeOnEscape on a later window.
        restoreCloseOnEscapeFrame = -1;
        if (StoreUIManager.Instance != null)
            StoreUIManager.Instance.SetTypewriterSpeed();
    }

    // ===================================================================== building

    private void BuildSection(CustomUIBuilder builder, GameOptionRegistry.Section section)
    {
        // Empty sections get no header, separator or gap at all.
        if (section.entries.Count == 0) return;

        builder.BeginRow(4f, TextAnchor.MiddleLeft);
        builder.AddHeader(Safe(section.label, section.id), "section_" + section.id);
        // The category note is a warning label on the header row, pushed right by the
        // row's only flexible spacer.
        if (section.note != null)
        {
            builder.AddFlexibleSpace();
            builder.AddWarning(Safe(section.note, ""), NoteId(section));
        }
        builder.End();

        builder.AddSeparator(null, SEPARATOR_PADDING);

        foreach (var entry in section.entries)
        {
            BuildEntry(builder, entry);
        }

        builder.AddSpace(SECTION_GAP);
    }

    private void BuildEntry(CustomUIBuilder builder, GameOptionRegistry.Entry entry)
    {
        var label = Safe(entry.label, entry.id);
        if (entry.tooltip != null)
        {
            // Tooltips show on hover over a linked "i" rendered after the label.
            var linkId = TOOLTIP_LINK_PREFIX + entry.id;
            // Shared static map keyed by option id, so each rebuild overwrites the previous
            // tooltip for that option.
            TMPIconHover.CustomLinks[linkId] = entry.tooltip;
            label += " <link=\"" + linkId + "\"><sprite name=\"info\" tint=1></link>";
        }

        builder.BeginRow(4f, TextAnchor.MiddleLeft);
        builder.AddLabel(label, "label_" + entry.id);
        builder.AddFlexibleSpace();

        switch (entry.kind)
        {
            case GameOptionRegistry.Kind.Toggle:
                builder.AddToggle("", Safe(entry.getBool, false), _ => RefreshRules(), entry.id);
                break;

            case GameOptionRegistry.Kind.Slider:
                // An unreadable getter starts the slider at its minimum.
                var initial = Safe(entry.getFloat, entry.min);
                // A custom formatter wins; otherwise whole-number sliders show a rounded int (3.6
                // shows "4") and other sliders get no value label.
                var valueText = entry.valueText ?? (entry.wholeNumbers
                    ? (v => Mathf.RoundToInt(v).ToString())
                    : null);
                CustomUIElement valueLabel = null;
                if (valueText != null)
                {
                    // Fixed width, so the slider next to it never moves while the text changes.
                    builder.AddLabel(Safe(() => valueText(initial), ""), "value_" + entry.id);
                    valueLabel = builder.Last;
                    valueLabel.SetFixedWidth(SLIDER_VALUE_WIDTH);

                    if (valueLabel.text != null)
                    {
                        // Right-aligned toward the slider, single line.
                        valueLabel.text.alignment = TMPro.TextAlignmentOptions.MidlineRight;
                        valueLabel.text.enableWordWrapping = false;
                        valueLabel.text.overflowMode = TMPro.TextOverflowModes.Overflow;
                    }
                }
                builder.AddSlider(entry.min, entry.max, initial, v =>
                {
                    // Label and rules follow the control live; the value is only stored on Apply.
                    if (valueLabel != null) valueLabel.SetText(Safe(() => valueText(v), ""));
                    RefreshRules();
                }, entry.wholeNumbers, entry.id);
                builder.Last.SetFixedWidth(SLIDER_WIDTH);
                break;

            case GameOptionRegistry.Kind.Dropdown:
                // A null or throwing options list yields an empty dropdown instead of failing the
                // build.
                var options = Safe(entry.options, null);
                if (options == null) options = new List<string>();
                builder.AddDropdown(options, Safe(entry.getIndex, 0), _ => RefreshRules(), entry.id);
                builder.Last.SetFixedWidth(DROPDOWN_WIDTH);
                break;

            case GameOptionRegistry.Kind.KeyBind:
                var current = Safe(entry.getKey, KeyCode.None);
                // Seeding unchanged bindings too lets conflict checks see every bind, not just the
                // ones edited in this window.
                pendingKeys[entry.id] = current;
                var optionId = entry.id;
                builder.AddButton(KeyBindHelper.KeyName(current),
                    () => OnKeyBindClicked(optionId), entry.id);
                builder.Last.SetFixedWidth(KEYBIND_BUTTON_WIDTH);
                break;
        }

        builder.End();
    }

    // ===================================================================== key binding

    /// <summary>
    /// True if the options window consumed Escape this frame (ending a key capture), so the
    /// caller must not also close on this same Escape.
    /// </summary>
    public static bool ConsumedEscapeThisFrame()
    {
        // Only true during the one frame in which Escape cancelled a capture.
        return consumedEscapeFrame == Time.frameCount;
    }

    private void OnKeyBindClicked(string optionId)
    {
        if (!IsOpen) return;

        // A second click on the same control cancels the capture.
        if (KeyBindHelper.CapturingOptionId == optionId)
        {
            SetKeyBindStatus("");
            EndCapture();
            return;
        }

        StartCapture(optionId);
    }

    private void StartCapture(string optionId)
    {
        // Switching controls with no click in between must not leak a capture state.
        if (KeyBindHelper.IsCapturing) EndCapture();

        KeyBindHelper.StartCapture(optionId);

        // Disable the window's Escape-close while capturing; remember the baseline so it can be
        // restored once capture ends.
        if (restoreCloseOnEscapeFrame < 0)
        {
            closeOnEscapeBeforeCapture = window.closeOnEscape;
        }
        // Cancel the pending restore so it cannot re-enable Escape-close during this new capture.
        restoreCloseOnEscapeFrame = -1;
        window.closeOnEscape = false;

        SetKeyBindStatus(LocHelper.GetLocalizedMainMenu("option_keybind_status_waiting"));
        RefreshKeyBindButton(optionId);
    }

    private void EndCapture()
    {
        var wasCapturing = KeyBindHelper.CapturingOptionId;
        if (wasCapturing == null) return;

        KeyBindHelper.StopCapture();
        // The Escape close flag is restored on the next frame rather than immediately, so the
        // Escape that ended the capture does not also close the window.
        restoreCloseOnEscapeFrame = Time.frameCount + 1;
        RefreshKeyBindButton(wasCapturing);
    }

    /// <summary>
    /// Polled from this behaviour's Update and exposed publicly. Frame-guarded against double
    /// polling. No-op when not capturing.
    /// </summary>
    public void PollKeyCapture()
    {
        if (lastCapturePollFrame == Time.frameCount) return;
        lastCapturePollFrame = Time.frameCount;

        // Restore the window's baseline Escape behavior one frame after capture ended.
        if (restoreCloseOnEscapeFrame >= 0 && Time.frameCount >= restoreCloseOnEscapeFrame)
        {
            restoreCloseOnEscapeFrame = -1;
            if (IsOpen && !KeyBindHelper.IsCapturing)
                window.closeOnEscape = closeOnEscapeBeforeCapture;
        }

        if (!KeyBindHelper.IsCapturing) return;

        // Never let a capture outlive the window.
        if (!IsOpen)
        {
            KeyBindHelper.StopCapture();
            return;
        }

        var capturingId = KeyBindHelper.CapturingOptionId;
        var result = KeyBindHelper.PollCapture(out var key);
        if (result == KeyBindHelper.CaptureResult.Cancelled)
        {
            // Escape backs out of the key bind — same as clicking the button again — and the
            // window must not also close on this same Escape keypress.
            consumedEscapeFrame = Time.frameCount;
            SetKeyBindStatus("");
            EndCapture();
            return;
        }
        // Any other result means no key yet; capture stays armed for the next frame.
        if (result != KeyBindHelper.CaptureResult.Key) return;

        // A reserved key or one held by another pending bind is refused and capture continues,
        // so the player can press another key without re-entering capture mode.
        if (KeyBindHelper.IsReserved(key))
        {
            SetKeyBindStatus(LocHelper.GetLocalizedMainMenu("option_keybind_status_reserved",
                KeyBindHelper.KeyName(key)));
            return;
        }
        // Checked against pending keys only, so an unapplied rebind already frees its old key.
        var conflict = FindPendingKeyOwner(key, capturingId);
        if (conflict != null)
        {
            var entry = GameOptionRegistry.Find(conflict);
            // Falls back to the raw option id when the entry or its label is unavailable.
            var conflictName = entry != null ? Safe(entry.label, conflict) : conflict;
            SetKeyBindStatus(LocHelper.GetLocalizedMainMenu("option_keybind_status_conflict",
                KeyBindHelper.KeyName(key), conflictName));
            return;
        }

        // Stored as pending only; setKey runs on Apply.
        pendingKeys[capturingId] = key;
        SetKeyBindStatus("");
        EndCapture();
        RefreshRules();
    }

    /// <summary>Returns the id of a key bind option whose PENDING (unapplied) key is this one, or
    /// null; <paramref name="exceptOptionId"/> is the option currently being captured so it never
    /// conflicts with its own previous value.</summary>
    private string FindPendingKeyOwner(KeyCode key, string exceptOptionId)
    {
        foreach (var kv in pendingKeys)
        {
            // With duplicates, whichever match the enumeration reaches first is returned.
            if (kv.Key != exceptOptionId && kv.Value == key) return kv.Key;
        }
        return null;
    }

    private void RefreshKeyBindButton(string optionId)
    {
        if (!IsOpen) return;

        var display = KeyBindHelper.CapturingOptionId == optionId
            ? LocHelper.GetLocalizedMainMenu("option_keybind_press_key")
            : KeyBindHelper.KeyName(pendingKeys.TryGetValue(optionId, out var k) ? k : KeyCode.None);
        window.Get(optionId)?.SetText(display);
    }

    private void SetKeyBindStatus(string text)
    {
        // Null is stored as "" so readers never see null.
        KeyBindStatus = text ?? "";
        RefreshRules();
    }

    // ===================================================================== rules / refresh

    /// <summary>Element id of a section's category note label.</summary>
    private static string NoteId(GameOptionRegistry.Section section) => "note_" + section.id;

    /// <summary>Null-safe callback evaluation: a bad callback falls back to a default instead of
    /// throwing inside a UI event.</summary>
    private static T Safe<T>(Func<T> getter, T fallback)
    {
        // A missing callback returns the fallback silently; only a throwing one is logged.
        if (getter == null) return fallback;
        try
        {
            return getter();
        }
        catch (Exception e)
        {
            Debug.LogError($"[GameOption] Option callback threw: {e}");
            return fallback;
        }
    }

    /// <summary>Re-evaluates every declared rule: category notes, dropdown overrides and
    /// interactability. Called after every interaction that can change a rule.</summary>
    private void RefreshRules()
    {
        if (!IsOpen) return;

        foreach (var section in GameOptionRegistry.Sections)
        {
            // --- category note: text and visibility ---
            if (section.note != null && section.noteVisible != null)
            {
                var noteElement = window.Get(NoteId(section));
                if (noteElement != null)
                {
                    noteElement.SetText(Safe(section.note, ""));
                    // Rules receive this window as IPendingValues, so notes reflect unapplied
                    // choices; a failing rule leaves the note visible.
                    noteElement.SetVisible(Safe(() => section.noteVisible(this), true));
                }
            }

            foreach (var entry in section.entries)
            {
                // --- dropdown override: replaces the displayed options/selection ---
                if (entry.kind == GameOptionRegistry.Kind.Dropdown && entry.overrideOptions != null)
                {
                    ApplyDropdownOverride(entry);
                }

                // --- interactability: which controls are live right now ---
                if (entry.interactable != null)
                {
                    window.Get(entry.id)?.SetInteractable(
                        Safe(() => entry.interactable(this), true));
                }
            }
        }
    }

    private void ApplyDropdownOverride(GameOptionRegistry.Entry entry)
    {
        var element = window.Get(entry.id);
        if (element == null) return;

        // A null result means no override applies at the moment.
        var expected = Safe(() => entry.overrideOptions(this), null);
        var hasExpected = overriddenDropdowns.TryGetValue(entry.id, out var state);
        if (expected != null)
        {
            // keptIndex is taken only on the first override, so lifting it returns to the
            // selection from before any override.
            if (!hasExpected)
            {
                state = new OverrideState { keptIndex = element.GetIndex() };
                overriddenDropdowns[entry.id] = state;
            }
            // apply is refreshed every pass, even when the list is unchanged.
            state.apply = expected.apply;

            var override_options = expected.options ?? new List<string>();
            // Options and index are reset only when the list content changes, so a pick inside the
            // override list survives later refreshes.
            if (!SameOptions(state.options, override_options))
            {
                state.options = override_options;
                element.SetOptions(override_options)
                       .SetIndex(Mathf.Clamp(expected.index, 0,
                           Mathf.Max(0, override_options.Count - 1)), false);
            }
        }
        else if (hasExpected)
        {
            overriddenDropdowns.Remove(entry.id);
            // Restores the entry's own options and the index kept when the override began.
            element.SetOptions(Safe(entry.options, null) ?? new List<string>())
                   .SetIndex(state.keptIndex, false);
        }
    }

    private class OverrideState
    {
        /// <summary>
        /// Selection before the override started; restored when it lifts.
        /// </summary>
        public int keptIndex;
        public IList<string> options;
        /// <summary>
        /// Used on Apply instead of entry.setIndex, since the index refers to the override list.
        /// </summary>
        public Action<int> apply;
    }

    private static bool SameOptions(IList<string> a, IList<string> b)
    {
        // A null list never matches, so the first override always pushes its options to the
        // control.
        if (a == null || b == null || a.Count != b.Count) return false;
        for (int i = 0; i < a.Count; i++)
            if (a[i] != b[i]) return false;
        return true;
    }

    // ===================================================================== pending values

    public bool GetBool(string optionId)
        => IsOpen && (window.Get(optionId)?.GetBool() ?? false);

    public float GetFloat(string optionId)
        => IsOpen ? (window.Get(optionId)?.GetFloat() ?? 0f) : 0f;

    public int GetIndex(string optionId)
        => IsOpen ? (window.Get(optionId)?.GetIndex() ?? -1) : -1;

    public KeyCode GetKey(string optionId)
        => IsOpen && pendingKeys.TryGetValue(optionId, out var key) ? key : KeyCode.None;

    // ===================================================================== apply

    /// <summary>
    /// Applies every pending value through its registry setter, then applies all graphics settings
    /// once. Called by the Apply button.
    /// </summary>
    public void OnApplySetting()
    {
        // No window → nothing to apply from.
        if (!IsOpen || EmporiumOption.Instance == null) return;

        var opt = EmporiumOption.Instance;

        // A still-armed capture must not outlive the values we are about to apply.
        if (KeyBindHelper.IsCapturing)
        {
            SetKeyBindStatus("");
            EndCapture();
        }

        // --- Snapshot graphics identity before applying ---
        bool oldAutoAdvance = opt.autoNextDialog;
        int oldResolution = opt.resolution;
        int oldFullscreenMode = opt.fullscreenMode;
        int oldBorderlessDivisor = opt.borderlessDivisor;

        // --- phase 1: write pending values through the registry ---
        foreach (var section in GameOptionRegistry.Sections)
        {
            foreach (var entry in section.entries)
            {
                var element = window.Get(entry.id);
                // Missing or destroyed controls are skipped, keeping the stored value.
                if (element == null || !element.IsAlive) continue;

                // Per-entry try so one throwing setter does not stop the rest from applying.
                try
                {
                    switch (entry.kind)
                    {
                        case GameOptionRegistry.Kind.Toggle:
                            entry.setBool?.Invoke(element.GetBool());
                            break;
                        case GameOptionRegistry.Kind.Slider:
                            entry.setFloat?.Invoke(element.GetFloat());
                            break;
                        case GameOptionRegistry.Kind.Dropdown:
                            // An overridden dropdown's index points into the override list, so its
                            // own apply is used.
                            if (overriddenDropdowns.TryGetValue(entry.id, out var state))
                            {
                                state.apply?.Invoke(element.GetIndex());
                            }
                            else
                            {
                                entry.setIndex?.Invoke(element.GetIndex());
                            }
                            break;
                        case GameOptionRegistry.Kind.KeyBind:
                            if (pendingKeys.TryGetValue(entry.id, out var key))
                            {
                                entry.setKey?.Invoke(key);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError($"[GameOption] Setter of option '{entry.id}' threw: {e}");
                }
            }
        }

        // Keep the resolution dropdown in step when the stored resolution had to be clamped.
        if (opt.ClampResolutionToAvailable() && !overriddenDropdowns.ContainsKey("resolution"))
        {
            window.Get("resolution")?.SetIndex(opt.resolution, false);
        }

        // --- phase 2: one graphics commit ---
        bool displayChanged = opt.resolution != oldResolution
            || opt.fullscreenMode != oldFullscreenMode
            || opt.borderlessDivisor != oldBorderlessDivisor;

        opt.ApplySetting(displayChanged);
        opt.OnAutoAdvanceSettingApplied(oldAutoAdvance);

        RefreshRules();
    }

    // ===================================================================== resolution helpers

    /// <summary>Maps the player's physical monitor to a supported ResMode.</summary>
    public static int MapResolution()
    {
        // systemWidth/systemHeight give the monitor's native size, not the current window size.
        int width = Display.main.systemWidth;
        int height = Display.main.systemHeight;

        Debug.Log($"Current Monitor Size: {width}x{height}");

        // Anything that is not 16:9 uses the closest supported window resolution.
        if (!EmporiumOption.IsMonitor16by9(0.05f))
        {
            Debug.Log("Non 16:9 monitor detected. Using closest supported resolution.");
            return EmporiumOption.GetClosestWindowResolution();
        }

        int mappedMode;

        // Exact sizes only; any other 16:9 size falls through to the closest window resolution.
        if (width == 3840 && height == 2160)
        {
            mappedMode = 2;
        }
        else if (width == 2560 && height == 1440)
        {
            mappedMode = 6;
        }
        else if (width == 1920 && height == 1080)
        {
            mappedMode = 0;
        }
        else if (width == 1600 && height == 900)
        {
            mappedMode = 5;
        }
        else if (width == 1366 && height == 768)
        {
            mappedMode = 4;
        }
        else if (width == 1280 && height == 720)
        {
            mappedMode = 3;
        }
        else if (width == 960 && height == 540)
        {
            mappedMode = 1;
        }
        else
        {
            mappedMode = EmporiumOption.GetClosestWindowResolution();
        }

        Debug.Log($"Mapped {width}x{height} to ResMode {mappedMode}");

        return mappedMode;
    }

    /// <summary>True when the game's resolution list contains the dimensions.</summary>
    public static bool IsResolutionSupported(int width, int height)
    {
        // A negative value means the size is not in the list.
        return EmporiumOption.GetResolutionValueFromDimensions(width, height) >= 0;
    }
}
