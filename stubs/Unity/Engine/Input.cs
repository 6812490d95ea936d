// Stand-in for UnityEngine.Time, Input, Cursor: a fixed-step clock advanced by the frame loop, and input state set by
// the host each frame (EngineHost.SetKey/SetMouseButton/MousePosition/Scroll/TypeText).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double time_, unscaled_, realtime_;
        internal static int frames;
        static float scale = 1f;
        /// <summary>The real duration of one frame (1/60 s).</summary>
        internal static float step = 1f / 60f;

        /// <summary>
        /// A fixed step times the time scale, so 1/60 s per frame at scale 1, and 0 before the
        /// first frame; Unity measures each frame's real duration instead.
        /// </summary>
        public static float deltaTime => frames == 0 ? 0 : step * scale;
        public static float unscaledDeltaTime => frames == 0 ? 0 : step;
        public static float time => (float)time_;
        public static double timeAsDouble => time_;
        public static float unscaledTime => (float)unscaled_;
        public static double unscaledTimeAsDouble => unscaled_;
        /// <summary>
        /// Moves only by the fixed step each frame, not with the wall clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)realtime_;
        public static double realtimeSinceStartupAsDouble => realtime_;
        public static int frameCount => frames;

        internal static void Advance()
        {
            frames++;
            time_ += step * scale; unscaled_ += step; realtime_ += step;
        }
        internal static void Reset() { time_ = unscaled_ = realtime_ = 0; frames = 0; scale = 1f; }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        /// <summary>
        /// These only store the value in this stub; nothing on screen is hidden, locked or confined
        /// as with Unity's cursor.
        /// </summary>
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> prev = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static Vector3 mouse;
        internal static Vector2 scroll;
        internal static string typed = "";
        static string frameTyped = "";
        static Vector2 frameScroll;

        public static Vector3 mousePosition => mouse;
        public static Vector2 mouseScrollDelta => frameScroll;
        public static string inputString => frameTyped;
        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKeyDown(string name) => down.Contains(KeyFromName(name));
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse ScrollWheel": return frameScroll.y * 0.1f;
                // Jumps straight to -1, 0 or 1 from the held keys, like Unity's GetAxisRaw;
                // Unity's GetAxis ramps toward the target with sensitivity and gravity. For
                // example, D and A held together give 1 - 1 = 0.
                case "Horizontal": return (held.Contains(KeyCode.RightArrow) || held.Contains(KeyCode.D) ? 1 : 0) - (held.Contains(KeyCode.LeftArrow) || held.Contains(KeyCode.A) ? 1 : 0);
                case "Vertical": return (held.Contains(KeyCode.UpArrow) || held.Contains(KeyCode.W) ? 1 : 0) - (held.Contains(KeyCode.DownArrow) || held.Contains(KeyCode.S) ? 1 : 0);
                // Always 0 in this stub; Unity reports the mouse movement of the frame.
                case "Mouse X": case "Mouse Y": return 0;
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        /// <summary>Unity's key names ("a", "f9", "left shift", "[1]", "mouse 0"...).</summary>
        internal static KeyCode KeyFromName(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            if (n.Length == 1)
            {
                char ch = n[0];
                if (ch >= 'a' && ch <= 'z') return KeyCode.A + (ch - 'a');
                if (ch >= '0' && ch <= '9') return KeyCode.Alpha0 + (ch - '0');
                if (ch < 128) return (KeyCode)ch;
            }
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n.Length >= 2 && n[0] == 'f' && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 15) return KeyCode.F1 + (f - 1);
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int mb) && mb >= 0 && mb <= 6) return KeyCode.Mouse0 + mb;
            switch (n)
            {
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
                case "return": return KeyCode.Return;
                case "escape": return KeyCode.Escape;
                case "space": return KeyCode.Space;
                case "delete": return KeyCode.Delete;
                case "enter": return KeyCode.KeypadEnter;
                case "insert": return KeyCode.Insert;
                case "home": return KeyCode.Home;
                case "end": return KeyCode.End;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "right shift": return KeyCode.RightShift;
                case "left shift": return KeyCode.LeftShift;
                case "right ctrl": return KeyCode.RightControl;
                case "left ctrl": return KeyCode.LeftControl;
                case "right alt": return KeyCode.RightAlt;
                case "left alt": return KeyCode.LeftAlt;
                case "right cmd": return KeyCode.RightCommand;
                case "left cmd": return KeyCode.LeftCommand;
                case "numlock": return KeyCode.Numlock;
                case "caps lock": return KeyCode.CapsLock;
                case "scroll lock": return KeyCode.ScrollLock;
                case "[.]": return KeyCode.KeypadPeriod;
                case "[/]": return KeyCode.KeypadDivide;
                case "[*]": return KeyCode.KeypadMultiply;
                case "[-]": return KeyCode.KeypadMinus;
                case "[+]": return KeyCode.KeypadPlus;
                case "equals": return KeyCode.KeypadEquals;
                case "pause": return KeyCode.Pause;
                case "clear": return KeyCode.Clear;
                case "help": return KeyCode.Help;
                case "print screen": return KeyCode.Print;
                case "sys req": return KeyCode.SysReq;
                case "break": return KeyCode.Break;
                case "menu": return KeyCode.Menu;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        /// <summary>Start of a frame: key edges from the held set, this frame's scroll and typed text.</summary>
        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (KeyCode k in held) if (!prev.Contains(k)) down.Add(k);
            foreach (KeyCode k in prev) if (!held.Contains(k)) up.Add(k);
            // As in Unity, a pressed Return or Backspace also shows in inputString ("\n", "\b").
            foreach (KeyCode k in down)
                if (k == KeyCode.Return || k == KeyCode.KeypadEnter) typed += "\n";
                else if (k == KeyCode.Backspace) typed += "\b";
            frameScroll = scroll; frameTyped = typed;
            scroll = Vector2.zero; typed = "";
        }
        /// <summary>End of a frame: this frame's held set becomes the previous one; one-frame input is cleared.</summary>
        internal static void EndFrame()
        {
            prev.Clear(); foreach (KeyCode k in held) prev.Add(k);
            down.Clear(); up.Clear(); frameScroll = Vector2.zero; frameTyped = "";
        }
        internal static void Reset() { held.Clear(); prev.Clear(); down.Clear(); up.Clear(); mouse = Vector3.zero; scroll = Vector2.zero; typed = ""; frameTyped = ""; frameScroll = Vector2.zero; }
    }
}
