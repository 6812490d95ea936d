using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

// Configurable player hotkeys.
//
// Every rebindable action has a stable storage id and a default key. The
// current bindings live here and persist in the ES3 save under
// "keybind_<id>".
public static class KeyBindHelper
{
    /// <summary>
    /// Ids are persisted as part of the save key "keybind_&lt;id&gt;", so renaming one drops that
    /// action's saved binding back to its default.
    /// </summary>
    public const string ROTATE_CW = "rotate_cw";
    public const string ROTATE_CCW = "rotate_ccw";
    public const string FLIP_ITEM = "flip_item";
    public const string RESET_ORIENTATION = "reset_orientation";
    public const string TRASH_ITEM = "trash_item";
    public const string QUICK_MOVE_INVENTORY = "quick_move_inventory";
    public const string QUICK_MOVE_SHOWCASE = "quick_move_showcase";
    public const string QUICK_MOVE_STORAGE = "quick_move_storage";
    public const string OPEN_OPTIONS = "open_options";
    public const string CONTROL_HINTS = "control_hints";
    public const string ADVANCE_DIALOGUE = "advance_dialogue";
    public const string PIN_MODE = "pin_mode";
    public const string SORT_MENU = "sort_menu";
    public const string CALL_NEXT_CUSTOMER = "call_next_customer";
    public const string MENU_BACK = "menu_back";
    public const string SECONDARY_CLICK = "secondary_click"; // item menu / cancel
    public const string FLIP_ITEM_ALT = "flip_item_alt";
    const string TOOLBOX_SLOT_PREFIX = "toolbox_slot_";
    const string SAVE_KEY_PREFIX = "keybind_";

    // One entry per rebindable action, in display order.
    public static readonly List<Binding> Bindings = new List<Binding>();

    // Everything the save rule needs for one action, in one place.
    public class Binding
    {
        public string id;
        public KeyCode defaultKey;
        // Resolved at call time, so the label follows locale switches.
        public Func<string> label;
    }

    /// <summary>
    /// Action id to current key. After EnsureLoaded it holds an entry for every defined action.
    /// </summary>
    readonly static Dictionary<string, KeyCode> bound = new Dictionary<string, KeyCode>();
    static bool loaded;
    // Keys that may never become a binding: Escape and the left click.
    static readonly HashSet<KeyCode> reservedKeys = new HashSet<KeyCode>
    {
        KeyCode.Escape,
        KeyCode.Mouse0
    };

    // The display name of a key. Digits, keypad keys, mouse buttons and a few
    // named keys get readable names; every other key is its KeyCode name
    // split into words.
    public static string KeyName(KeyCode key)
    {
        if (key == KeyCode.None)
            return LocHelper.GetLocalizedMainMenu("option_key_none");

        // The number row: '0' .. '9'.
        if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9)
            return (key - KeyCode.Alpha0).ToString();

        if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9)
            return "Numpad " + (key - KeyCode.Keypad0);

        // The mouse buttons beyond left, right and middle.
        if (key >= KeyCode.Mouse3 && key <= KeyCode.Mouse6)
            return "Mouse " + (key - KeyCode.Mouse0 + 1);

        switch (key)
        {
            case KeyCode.Mouse0: return "Left Click";
            case KeyCode.Mouse1: return "Right Click";
            case KeyCode.Mouse2: return "Wheel Click";

            case KeyCode.Return: return "Enter";
            case KeyCode.LeftControl: return "Left Ctrl";
            case KeyCode.RightControl: return "Right Ctrl";
            case KeyCode.LeftCommand: return "Left Cmd";
            case KeyCode.RightCommand: return "Right Cmd";

            case KeyCode.KeypadEnter: return "Numpad Enter";
            case KeyCode.KeypadPlus: return "Numpad +";
            case KeyCode.KeypadMinus: return "Numpad -";
            case KeyCode.KeypadMultiply: return "Numpad *";
            case KeyCode.KeypadDivide: return "Numpad /";
            case KeyCode.KeypadPeriod: return "Numpad .";

            default:
                // "LeftShift" becomes "Left Shift". "F12" stays whole because no lowercase letter
                // precedes the digit.
                return pascalCaseSplit.Replace(key.ToString(), " ");
        }
    }

    // Inserts a space where a lowercase letter is followed by an uppercase
    // letter or a digit. Compiled once.
    static readonly Regex pascalCaseSplit = new Regex(
        @"(?<=[a-z])(?=[A-Z0-9])",
        RegexOptions.Compiled);

    // Register one action with its default key and label.
    static void Define(string id, KeyCode defaultKey, Func<string> label)
    {
        Bindings.Add(new Binding { id = id, defaultKey = defaultKey, label = label });
    }

    /// <summary>
    /// Static field initializers, Bindings among them, run before this body, so Define always has a
    /// list to add to. The order of the Define calls is the display order.
    /// </summary>
    static KeyBindHelper()
    {
        Define(ROTATE_CW, KeyCode.E, () => LocHelper.GetLocalizedMainMenu("option_key_rotate_cw"));
        Define(ROTATE_CCW, KeyCode.Q, () => LocHelper.GetLocalizedMainMenu("option_key_rotate_ccw"));
        Define(FLIP_ITEM, KeyCode.F, () => LocHelper.GetLocalizedMainMenu("option_key_flip_item"));
        Define(FLIP_ITEM_ALT, KeyCode.Mouse2, () => LocHelper.GetLocalizedOrDefault("MainMenu", "option_key_flip_item_alt", "Flip item (alternate key)"));
        Define(RESET_ORIENTATION, KeyCode.R, () => LocHelper.GetLocalizedMainMenu("option_key_reset_orientation"));
        Define(SECONDARY_CLICK, KeyCode.Mouse1, () => LocHelper.GetLocalizedOrDefault("MainMenu", "option_key_secondary_click", "Item menu, cancel (right click)"));
        Define(TRASH_ITEM, KeyCode.Delete, () => LocHelper.GetLocalizedMainMenu("option_key_trash_item"));
        Define(SORT_MENU, KeyCode.S, () => LocHelper.GetLocalizedMainMenu("option_key_sort_menu"));
        Define(QUICK_MOVE_INVENTORY, KeyCode.LeftControl, () => LocHelper.GetLocalizedMainMenu("option_key_quick_move_inventory"));
        Define(QUICK_MOVE_SHOWCASE, KeyCode.LeftShift, () => LocHelper.GetLocalizedMainMenu("option_key_quick_move_showcase"));
        Define(QUICK_MOVE_STORAGE, KeyCode.LeftAlt, () => LocHelper.GetLocalizedMainMenu("option_key_quick_move_storage"));
        Define(PIN_MODE, KeyCode.P, () => LocHelper.GetLocalizedMainMenu("option_key_pin_mode"));
        Define(OPEN_OPTIONS, KeyCode.K, () => LocHelper.GetLocalizedMainMenu("option_key_open_options"));
        // Unbound by default, so it never fires until the player picks a key. Escape works
        // regardless through GetBackDown.
        Define(MENU_BACK, KeyCode.None, () => LocHelper.GetLocalizedOrDefault("MainMenu", "option_key_menu_back", "Escape (alternate key)"));
        Define(CONTROL_HINTS, KeyCode.O, () => LocHelper.GetLocalizedMainMenu("option_key_control_hints"));
        Define(ADVANCE_DIALOGUE, KeyCode.Space, () => LocHelper.GetLocalizedMainMenu("option_key_advance_dialogue"));
        Define(CALL_NEXT_CUSTOMER, KeyCode.B, () => LocHelper.GetLocalizedOrDefault("MainMenu", "option_key_call_next_customer", "Call next customer (Bell)"));
        // Slots 1..9 default to the number row: i = 0 gives "toolbox_slot_1" on Alpha1, and i = 8
        // gives "toolbox_slot_9" on Alpha9.
        for (int i = 0; i < 9; i++)
        {
            // A per-iteration copy. The for variable i is shared by every lambda, so capturing it
            // would make all nine labels read the final value.
            int slotNumber = i + 1;
            Define(ToolboxSlot(i),
                (KeyCode)((int)KeyCode.Alpha0 + slotNumber),
                () => LocHelper.GetLocalizedMainMenu("option_key_toolbox_slot", slotNumber));
        }
    }

    public static string ToolboxSlot(int slotIndex)
    {
        // Takes a zero-based index and returns a one-based id: ToolboxSlot(0) is "toolbox_slot_1".
        return TOOLBOX_SLOT_PREFIX + (slotIndex + 1);
    }

    // The binding with the given storage id. Null for an unknown id, which
    // callers treat as "no such action" rather than an error.
    public static Binding Find(string id)
    {
        return Bindings.Find(b => b.id == id);
    }

    public static KeyCode Get(string id)
    {
        EnsureLoaded();
        KeyCode key;
        // Only ids never passed to Define or Set miss here, and GetDefault gives KeyCode.None for
        // them.
        if (!bound.TryGetValue(id, out key))
        {
            return GetDefault(id);
        }
        return key;
    }

    // The key an action ships with, ignoring any rebinding. KeyCode.None for
    // ids without a binding record.
    public static KeyCode GetDefault(string id)
    {
        Binding b = Find(id);
        return b != null ? b.defaultKey : KeyCode.None;
    }

    public static void Set(string id, KeyCode key)
    {
        EnsureLoaded();
        // The key is stored as given, None included. Nothing checks it against reserved keys or
        // other actions, and nothing reaches the save until Save(). An id with no Binding is kept
        // for the session but Save never writes it.
        bound[id] = key;
    }

    // Restore every action to its shipped key. Only touches the live table;
    // the caller persists with Save().
    public static void ResetToDefaults()
    {
        EnsureLoaded();
        foreach (Binding b in Bindings)
        {
            bound[b.id] = b.defaultKey;
        }
    }

    // === Hotkey wrappers =====================================================
    // Name the action, not the raw Input call, so a rebinding applies
    // everywhere the action is checked. None is the empty slot: an unbound
    // action never fires.

    // True while a rebind capture runs, and in the frame one just ended, so
    // the key that ended the capture does not also fire an action.
    public static bool SuppressHotkeys
    {
        // Read by GetKeyDown and GetKey, but not by the raw Escape check in GetBackDown.
        get { return capturingOptionId != null || captureEndFrame == Time.frameCount; }
    }

    public static bool GetKeyDown(string id)
    {
        if (SuppressHotkeys) return false;
        KeyCode key = Get(id);
        return key != KeyCode.None && Input.GetKeyDown(key);
    }

    public static bool GetKey(string id)
    {
        if (SuppressHotkeys) return false;
        KeyCode key = Get(id);
        return key != KeyCode.None && Input.GetKey(key);
    }

    // The "back" check for most screens. Escape always counts; the rebindable
    // back key does not while a text field is focused.
    public static bool GetBackDown()
    {
        // Checked before any suppression, so Escape counts even during a rebind capture.
        if (Input.GetKeyDown(KeyCode.Escape)) return true;
        if (StoreUIManager.IsTextFieldFocused()) return false;
        return GetKeyDown(MENU_BACK);
    }

    // === Save rule ===========================================================
    // Stored as ints under "keybind_<id>", loaded on the first lookup and
    // written through `ES3.Save`. A key missing from the save keeps its
    // default, so new actions land bound.
    static void EnsureLoaded()
    {
        if (loaded) return;
        // Set before the loop, so loading runs at most once. If a load throws partway, the ids not
        // yet read fall back to their defaults through Get.
        loaded = true;

        foreach (Binding b in Bindings)
        {
            string saveKey = SAVE_KEY_PREFIX + b.id;
            // Read back as an int and cast to KeyCode unchecked.
            bound[b.id] = ES3.KeyExists(saveKey) ? (KeyCode)ES3.Load<int>(saveKey) : b.defaultKey;
        }
    }

    public static void Save()
    {
        EnsureLoaded();
        foreach (Binding b in Bindings)
        {
            // Every action is written, defaults included, so after ResetToDefaults the save holds
            // explicit values, not missing keys.
            ES3.Save(SAVE_KEY_PREFIX + b.id, (int)Get(b.id));
        }
    }

    // === Rebind capture state ================================================
    // The id of the option whose key is being captured, or null.
    static string capturingOptionId;

    public static bool IsCapturing
    {
        get { return capturingOptionId != null; }
    }

    public static string CapturingOptionId
    {
        get { return capturingOptionId; }
    }

    public static void StartCapture(string optionId)
    {
        // A new capture simply replaces the id of any running one and does not mark
        // captureEndFrame.
        capturingOptionId = optionId;
    }

    public static void StopCapture()
    {
        // Stopping when no capture runs leaves captureEndFrame alone, so it suppresses nothing.
        if (capturingOptionId == null) return;
        capturingOptionId = null;
        captureEndFrame = Time.frameCount;
    }

    // The frame the last capture ended; see SuppressHotkeys.
    static int captureEndFrame = -1;

    public enum CaptureResult
    {
        None,       // no key pressed this frame
        Key,        // key is the new binding
        Cancelled   // Escape
    }

    // Every keyboard key and every mouse button but the left click, built
    // once and cached.
    static KeyCode[] keyboardKeys;
    static KeyCode[] CaptureKeys()
    {
        if (keyboardKeys == null)
        {
            // Keeps values up to Mouse6, dropping the KeyCode values above it. Distinct removes
            // repeats that Enum.GetValues returns for names sharing one value.
            keyboardKeys = Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>()
                .Where(k => k != KeyCode.None
                    && k != KeyCode.Mouse0
                    && k <= KeyCode.Mouse6)
                .Distinct()
                .ToArray();
        }
        return keyboardKeys;
    }

    // Read one frame of the capture.
    public static CaptureResult PollCapture(out KeyCode key)
    {
        key = KeyCode.None;
        // anyKeyDown skips the full key scan on frames with no new press.
        if (capturingOptionId == null || !Input.anyKeyDown) return CaptureResult.None;

        // Escape is tested before the scan, so it cancels instead of becoming a binding. Mouse0
        // cannot be captured because CaptureKeys leaves it out.
        if (Input.GetKeyDown(KeyCode.Escape)) return CaptureResult.Cancelled;

        foreach (KeyCode candidate in CaptureKeys())
        {
            // When several keys go down in one frame, the first in enum order wins.
            if (Input.GetKeyDown(candidate))
            {
                key = candidate;
                return CaptureResult.Key;
            }
        }
        return CaptureResult.None;
    }

    // Keys that may not become a binding.
    public static bool IsReserved(KeyCode key)
    {
        return reservedKeys.Contains(key);
    }
}
