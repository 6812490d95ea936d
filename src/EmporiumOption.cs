/*
 * Keeps the player's options in one persistent singleton and moves them between ES3 storage, the
 * screen, audio sources and the UI managers. On Start the surviving instance runs SetDefault,
 * which reads each key or falls back to a default, and then ApplySetting, which pushes the values
 * out and writes every key back. Display changes always go through ResolveTargetDisplay, then
 * Screen.SetResolution, then the WaitForResolutionThenAdjust coroutine, both from ApplySetting and
 * from focus recovery. The static properties give other code a fallback value while Instance is
 * null, for example in menu scenes or before loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class EmporiumOption : MonoBehaviour
{
    // 0 exclusive fullscreen, 1 borderless, 2 windowed
    public int fullscreenMode;
    /// <summary>
    /// Preset index 0 to 6, turned into pixels by GetResolutionDimensions; any other value falls
    /// back to 1920x1080 there.
    /// </summary>
    public int resolution;

    /// <summary>
    /// These initializers only hold until Start calls SetDefault, which gives 0.5 when the key is
    /// missing.
    /// </summary>
    public float masterVolume = 1f;
    public float musicVolume = 0.5f;
    public float backgroundVolume = 0.5f;

    // Divisor of the monitor size used in borderless mode on non-16:9 monitors: 1 native, 2 half, and so on.
    public int borderlessDivisor = 1;

    public bool autoCallNext;
    /// <summary>
    /// Read from the "optionSave" key; ApplySetting writes true to that key on every call.
    /// </summary>
    public bool optionSave = false;
    public bool hasWishlistRecommended;

    public float dialogSpeed = 1;
    public float dialogVolume = 1;
    public bool enableTypewriterEffect = true;
    public bool autoNextDialog = true;
    /// <summary>
    /// ApplySetting starts or stops analytics from this value on every call.
    /// </summary>
    public bool consentAnalytics;
    public bool restoreDisplayAfterFocus = true;
    public bool enableFpsCap = true;
    public bool fpsCapWhileMinimized;

    /// <summary>
    /// Set by OnApplicationFocus and read by ApplyFpsCap and by the settle loop in
    /// RecoverDisplayAfterFocus.
    /// </summary>
    private bool appHasFocus = true;
    /// <summary>
    /// Starts far in the past, so the first recovery always passes the cooldown: at unscaled time 0
    /// the gap is 100 seconds, which is more than 3.
    /// </summary>
    private float lastDisplayRecovery = -100f;
    /// <summary>
    /// Stops a second recovery coroutine from starting while one is still waiting for the size to
    /// settle.
    /// </summary>
    private bool recoveringDisplay;
    private const float DISPLAY_RECOVERY_COOLDOWN = 3f;
    private const int DISPLAY_RECOVERY_SETTLE_FRAMES = 5;

    public bool instantDismissCustomer;
    public bool instantCallSecurity;
    public bool instantCallNextCustomer;
    public bool swapDragRotateFlip;
    public bool disableSortMenu;
    public bool sortAutoRotate;
    public bool singleClickInteract;
    public bool singleClickActivate;

    public bool autoOpenNegotiationUI = true;
    public bool moveBoughtItemsToInventory = true;
    public bool newspaperToTrash;
    public bool disablePopCultureClients;

    public bool singleClickChoice = true;
    /// <summary>
    /// Raw stored value with no clamp applied; readers should use SaveHistoryDays, which clamps it
    /// to 1 through 10.
    /// </summary>
    public int saveHistoryDays = SAVE_HISTORY_DAYS_DEFAULT;
    public const int SAVE_HISTORY_DAYS_DEFAULT = 3;
    public const int SAVE_HISTORY_DAYS_MAX = 10;

    public bool showModSourceInTooltip = true;
    public bool showModSourceInRecorder = true;

    /// <summary>
    /// Marker key that ApplySetting always writes as true; SetDefault forces enableFpsCap on when
    /// the key is missing.
    /// </summary>
    private const string FPS_CAP_IS_VSYNC_KEY = "fpsCapIsVsync";
    private const int BACKGROUND_FPS_CAP = 10;

    /// <summary>
    /// Raw value; DialogBubbleScale clamps it, so a stored 2.0 is read as 1.5 and 0.2 as 0.5.
    /// </summary>
    public float dialogBubbleScale = 1f;
    public const float DIALOG_BUBBLE_SCALE_MIN = 0.5f;
    public const float DIALOG_BUBBLE_SCALE_MAX = 1.5f;
    public const float DIALOG_BUBBLE_SCALE_STEP = 0.1f;

    public static EmporiumOption Instance { get; private set; }

    void Awake()
    {
        // A second copy, for example from reloading the scene that holds this object, destroys
        // itself so Instance keeps pointing at the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
        DontDestroyOnLoad(gameObject);
    }

    // How many days of save history are kept. Defaults when the option isn't available yet.
    public static int SaveHistoryDays =>
        Instance == null ? SAVE_HISTORY_DAYS_DEFAULT : Mathf.Clamp(Instance.saveHistoryDays, 1, SAVE_HISTORY_DAYS_MAX);

    // The dialog bubbles' local scale (look and wrap width). Neutral default when the option isn't available yet.
    public static float DialogBubbleScale =>
        Instance == null ? 1f : Mathf.Clamp(Instance.dialogBubbleScale, DIALOG_BUBBLE_SCALE_MIN, DIALOG_BUBBLE_SCALE_MAX);

    /// <summary>
    /// Forwards the scale to whichever dialog managers exist in the current scene; neither is
    /// required.
    /// </summary>
    public void ApplyDialogBubbleScale()
    {
        if (DialogUIManager.Instance != null) DialogUIManager.Instance.ApplyBubbleScale();
        if (DialoguePhoneUIManager.Instance != null) DialoguePhoneUIManager.Instance.ApplyBubbleScale();
    }

    /// <summary>
    /// These options read as off while there is no instance.
    /// </summary>
    public static bool SortMenuDisabled => Instance != null && Instance.disableSortMenu;
    public static bool SingleClickInteract => Instance != null && Instance.singleClickInteract;
    public static bool SingleClickActivate => Instance != null && Instance.singleClickActivate;

    // Defaults on while the option isn't available yet (menu scenes, before load).
    public static bool AutoOpenNegotiationUI => Instance == null || Instance.autoOpenNegotiationUI;
    public static bool MoveBoughtItemsToInventory => Instance == null || Instance.moveBoughtItemsToInventory;
    public static bool NewspaperToTrash => Instance != null && Instance.newspaperToTrash;
    public static bool DisablePopCultureClients => Instance != null && Instance.disablePopCultureClients;

    // On while the option isn't available yet.
    public static bool SingleClickChoice => Instance == null || Instance.singleClickChoice;

    // On while the option isn't available yet.
    public static bool ShowModSourceInTooltip => Instance == null || Instance.showModSourceInTooltip;
    public static bool ShowModSourceInRecorder => Instance == null || Instance.showModSourceInRecorder;
    public static bool SortAutoRotate => Instance != null && Instance.sortAutoRotate;

    void Start()
    {
        // A duplicate must not load or save, so only the kept instance runs the load and apply
        // steps below.
        if (Instance != this)
        {
            return;
        }
        SetDefault();
        // Running ApplySetting right after loading also rewrites every key at once, including the
        // vsync marker, so the one-time fps cap reset only happens on the first launch after the
        // upgrade.
        ApplySetting();
    }

    void Update()
    {
    }

    public void SetDefault()
    {
        // True when no options were ever saved. It becomes the default for instantDismissCustomer
        // and instantCallNextCustomer, so a fresh install gets them on, while an older save that
        // has "optionSave" but not those keys gets them off.
        bool firstRun = !ES3.KeyExists("optionSave");

        if (ES3.KeyExists("optionSave"))
        {
            Debug.Log("Option loaded");
            optionSave = ES3.Load<bool>("optionSave");
        }
        else
        {
            Debug.Log("Option NOT loaded");
            optionSave = false;
        }

        masterVolume = ES3.KeyExists("masterVolume") ? ES3.Load<float>("masterVolume") : 0.5f;
        musicVolume = ES3.KeyExists("musicVolume") ? ES3.Load<float>("musicVolume") : 0.5f;
        backgroundVolume = ES3.KeyExists("backgroundVolume") ? ES3.Load<float>("backgroundVolume") : 0.5f;

        // When the key is missing the value comes from GameOptionUIManager.MapResolution.
        resolution = ES3.KeyExists("resolution") ? ES3.Load<int>("resolution") : GameOptionUIManager.MapResolution();
        // A missing key means borderless (1).
        fullscreenMode = ES3.KeyExists("fullscreenMode") ? ES3.Load<int>("fullscreenMode") : 1;
        borderlessDivisor = ES3.KeyExists("borderlessDivisor") ? ES3.Load<int>("borderlessDivisor") : 1;
        // Must run after the mode, resolution and divisor are all loaded, because it reads all
        // three and may overwrite the resolution or divisor.
        ClampResolutionToAvailable();

        dialogSpeed = ES3.KeyExists("dialogSpeed") ? ES3.Load<float>("dialogSpeed") : 0.5f;
        dialogVolume = ES3.KeyExists("dialogVolume") ? ES3.Load<float>("dialogVolume") : 0.5f;
        enableTypewriterEffect = ES3.KeyExists("enableTypewriterEffect") ? ES3.Load<bool>("enableTypewriterEffect") : true;
        autoNextDialog = ES3.KeyExists("autoNextDialog") ? ES3.Load<bool>("autoNextDialog") : true;
        dialogBubbleScale = ES3.KeyExists("dialogBubbleScale") ? ES3.Load<float>("dialogBubbleScale") : 1f;
        autoCallNext = ES3.KeyExists("autoCallNext") ? ES3.Load<bool>("autoCallNext") : false;
        hasWishlistRecommended = ES3.KeyExists("hasWishlistRecommended") ? ES3.Load<bool>("hasWishlistRecommended") : false;
        consentAnalytics = ES3.KeyExists("consentAnalytics") ? ES3.Load<bool>("consentAnalytics") : false;
        fpsCapWhileMinimized = ES3.KeyExists("fpsCapWhileMinimized") ? ES3.Load<bool>("fpsCapWhileMinimized") : false;
        restoreDisplayAfterFocus = ES3.KeyExists("restoreDisplayAfterFocus") ? ES3.Load<bool>("restoreDisplayAfterFocus") : true;
        enableFpsCap = ES3.KeyExists("enableFpsCap") ? ES3.Load<bool>("enableFpsCap") : true;
        if (!ES3.KeyExists(FPS_CAP_IS_VSYNC_KEY))
        {
            // Saves from before the vsync-based cap get the cap turned back on once.
            enableFpsCap = true;
        }

        instantDismissCustomer = ES3.KeyExists("instantDismissCustomer") ? ES3.Load<bool>("instantDismissCustomer") : firstRun;
        instantCallSecurity = ES3.KeyExists("instantCallSecurity") ? ES3.Load<bool>("instantCallSecurity") : false;
        instantCallNextCustomer = ES3.KeyExists("instantCallNextCustomer") ? ES3.Load<bool>("instantCallNextCustomer") : firstRun;
        swapDragRotateFlip = ES3.KeyExists("swapDragRotateFlip") ? ES3.Load<bool>("swapDragRotateFlip") : false;
        disableSortMenu = ES3.KeyExists("disableSortMenu") ? ES3.Load<bool>("disableSortMenu") : false;
        sortAutoRotate = ES3.KeyExists("sortAutoRotate") ? ES3.Load<bool>("sortAutoRotate") : false;
        singleClickInteract = ES3.KeyExists("singleClickInteract") ? ES3.Load<bool>("singleClickInteract") : false;
        singleClickActivate = ES3.KeyExists("singleClickActivate") ? ES3.Load<bool>("singleClickActivate") : false;

        autoOpenNegotiationUI = ES3.KeyExists("autoOpenNegotiationUI") ? ES3.Load<bool>("autoOpenNegotiationUI") : true;
        moveBoughtItemsToInventory = ES3.KeyExists("moveBoughtItemsToInventory") ? ES3.Load<bool>("moveBoughtItemsToInventory") : true;
        newspaperToTrash = ES3.KeyExists("newspaperToTrash") ? ES3.Load<bool>("newspaperToTrash") : false;
        disablePopCultureClients = ES3.KeyExists("disablePopCultureClients") ? ES3.Load<bool>("disablePopCultureClients") : false;

        singleClickChoice = ES3.KeyExists("singleClickChoice") ? ES3.Load<bool>("singleClickChoice") : true;
        // Stored as is; values outside 1 through 10 are kept here and only clamped when read
        // through SaveHistoryDays.
        saveHistoryDays = ES3.KeyExists("saveHistoryDays") ? ES3.Load<int>("saveHistoryDays") : SAVE_HISTORY_DAYS_DEFAULT;
        showModSourceInTooltip = ES3.KeyExists("showModSourceInTooltip") ? ES3.Load<bool>("showModSourceInTooltip") : true;
        showModSourceInRecorder = ES3.KeyExists("showModSourceInRecorder") ? ES3.Load<bool>("showModSourceInRecorder") : true;
    }

    // Resets a stored divisor or resolution that the current mode and monitor can't use. Returns true when something changed.
    public bool ClampResolutionToAvailable()
    {
        // Outside windowed mode on a monitor that is not 16:9, ResolveTargetDisplay ignores the
        // preset, so only the divisor is checked. On a 2560x1080 monitor, divisor 2 gives 540
        // usable lines, so only 1 is offered and a stored 2 is reset to 1.
        if (fullscreenMode != 2 && !IsMonitor16by9())
        {
            if (GetBorderlessDivisors().Contains(borderlessDivisor))
            {
                return false;
            }
            borderlessDivisor = 1;
            return true;
        }

        int width, height;
        bool pixelPerfect;
        // Windowed mode or a 16:9 monitor: the preset size itself must fit the mode. The
        // pixelPerfect output is not used here.
        GetResolutionDimensions(resolution, out width, out height, out pixelPerfect);
        if (IsResolutionAvailableForMode(width, height, fullscreenMode))
        {
            return false;
        }

        // Falls back to the largest preset that fits the monitor on both axes.
        resolution = GetClosestWindowResolution();
        return true;
    }

    // The external fullscreen toggle flips Screen.fullScreenMode on its own, so the setting follows the live mode instead of only overwriting it.
    public void SyncDisplayStateFromScreen()
    {
        // Unity's MaximizedWindow and FullScreenWindow both map to 1 (borderless) through the
        // default branch.
        switch (UnityEngine.Screen.fullScreenMode)
        {
            case FullScreenMode.ExclusiveFullScreen: fullscreenMode = 0; break;
            case FullScreenMode.Windowed: fullscreenMode = 2; break;
            default: fullscreenMode = 1; break;
        }

        // Only exact preset sizes update the setting; a live size such as 1920x1200 returns -1 and
        // keeps the old preset.
        int detectedResolution = GetResolutionValueFromDimensions(UnityEngine.Screen.width, UnityEngine.Screen.height);
        if (detectedResolution >= 0)
        {
            resolution = detectedResolution;
        }
        // The divisor is only tracked in borderless mode on non-16:9 monitors, the only case where
        // ResolveTargetDisplay uses it. Nothing here saves; the values reach storage on the next
        // ApplySetting.
        if (fullscreenMode == 1 && !IsMonitor16by9())
        {
            int detectedDivisor = GetBorderlessDivisorFromDimensions(UnityEngine.Screen.width, UnityEngine.Screen.height);
            if (detectedDivisor > 0)
            {
                borderlessDivisor = detectedDivisor;
            }
        }
    }

    // The resolution preset a size matches, or -1 when it matches none.
    public static int GetResolutionValueFromDimensions(int width, int height)
    {
        // The inverse of GetResolutionDimensions. Both switches must list the same index and size
        // pairs, or a live size will map back to the wrong preset.
        switch (width, height)
        {
            case (1920, 1080): return 0;
            case (960, 540): return 1;
            case (3840, 2160): return 2;
            case (1280, 720): return 3;
            case (1366, 768): return 4;
            case (1600, 900): return 5;
            case (2560, 1440): return 6;
            default: return -1;
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // In builds, the cap is applied again on every focus change, so losing focus can drop to
        // the background cap and regaining focus lifts it. Only regaining focus starts a display
        // recovery.
        appHasFocus = hasFocus;
        StallWatchdog.Crumb("focus " + hasFocus + " at " + Screen.width + "x" + Screen.height);
        if (!Application.isEditor)
        {
            ApplyFpsCap();
        }
        if (hasFocus && !Application.isEditor)
        {
            StartCoroutine(RecoverDisplayAfterFocus());
        }
    }

    // After focus returns, waits for the screen size to settle, then restores the configured display if the OS left the game in a window of another size.
    IEnumerator RecoverDisplayAfterFocus()
    {
        // A coroutine already waiting for the size to settle handles this focus change, so a
        // second one exits at once.
        if (recoveringDisplay)
        {
            yield break;
        }
        recoveringDisplay = true;

        // An alt-tab switch can take a moment to apply, so wait for the resolution to settle rather than reacting to a focus flip alone.
        int settlingWidth = UnityEngine.Screen.width;
        int settlingHeight = UnityEngine.Screen.height;
        // Leaves the loop after 5 frames in a row with an unchanged size, or as soon as focus is
        // lost. If the size changes on the second frame, the count restarts and needs 5 more
        // unchanged frames.
        for (int stableFrames = 0; stableFrames < DISPLAY_RECOVERY_SETTLE_FRAMES && appHasFocus;)
        {
            yield return null;
            if (UnityEngine.Screen.width == settlingWidth && UnityEngine.Screen.height == settlingHeight)
            {
                stableFrames += 1;
                continue;
            }

            settlingWidth = UnityEngine.Screen.width;
            settlingHeight = UnityEngine.Screen.height;
            stableFrames = 0;
        }
        // The flag is cleared before the checks below, so a later focus change can start a new
        // settle while this one is still finishing; the cooldown below limits how often a restore
        // actually happens.
        recoveringDisplay = false;

        // A windowed configuration is never restored, and losing focus again cancels the restore.
        if (!appHasFocus || fullscreenMode == 2)
        {
            yield break;
        }

        int targetW, targetH;
        bool pixelPerfect;
        ResolveTargetDisplay(out targetW, out targetH, out pixelPerfect);

        // The size is compared with the resolved target, not with the preset, so on a non-16:9
        // monitor the target is the monitor size divided by the divisor.
        if (UnityEngine.Screen.width == targetW && UnityEngine.Screen.height == targetH)
        {
            // The size already matches; only the camera filter may need correcting.
            if (EmporiumEntry.Instance != null && EmporiumEntry.Instance.pixelPerfectCamera != null
                && EmporiumEntry.Instance.pixelPerfectCamera.enabled != pixelPerfect)
            {
                ApplyPixelPerfectCamera();
            }
            yield break;
        }

        // Only a game that the OS left in a plain window while it was configured for fullscreen or
        // borderless is restored, and only when restoreDisplayAfterFocus is on; every other
        // mismatch is just logged.
        if (UnityEngine.Screen.fullScreenMode != FullScreenMode.Windowed || !restoreDisplayAfterFocus)
        {
            Debug.Log("[Display] " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + " " + UnityEngine.Screen.fullScreenMode + " after focus, configured " + targetW + "x" + targetH + ", left alone" + (restoreDisplayAfterFocus ? "" : " (restore option off)"));
            yield break;
        }

        // Unscaled time so a paused time scale does not stretch the cooldown. After a restore at
        // 10.0 s, a settle that ends at 12.5 s is skipped.
        if (Time.unscaledTime - lastDisplayRecovery < DISPLAY_RECOVERY_COOLDOWN)
        {
            yield break;
        }
        lastDisplayRecovery = Time.unscaledTime;

        FullScreenMode restoreMode = ConfiguredFullScreenMode();
        Debug.Log("[Display] Restoring " + targetW + "x" + targetH + " " + restoreMode + " after focus (was " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + " " + UnityEngine.Screen.fullScreenMode + ")");
        StallWatchdog.Crumb("display restore " + targetW + "x" + targetH + " " + restoreMode);

        // The same three steps as in ApplySetting: set the size, match the camera filter, then
        // wait for the switch before adjusting the letterbox and camera.
        UnityEngine.Screen.SetResolution(targetW, targetH, restoreMode);
        ApplyPixelPerfectCamera(pixelPerfect);
        StartCoroutine(WaitForResolutionThenAdjust(targetW, targetH));
    }

    /// <summary>
    /// Any value other than 0 or 1 counts as windowed.
    /// </summary>
    FullScreenMode ConfiguredFullScreenMode()
    {
        if (fullscreenMode == 0) return FullScreenMode.ExclusiveFullScreen;
        if (fullscreenMode == 1) return FullScreenMode.FullScreenWindow;
        return FullScreenMode.Windowed;
    }

    public void ApplyFpsCap()
    {
        // The background cap only applies in builds. vSyncCount must be 0 here because Unity
        // ignores targetFrameRate while vsync is on.
        if (!appHasFocus && !Application.isEditor && fpsCapWhileMinimized)
        {
            UnityEngine.QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = BACKGROUND_FPS_CAP;
            return;
        }
        // The cap follows the display refresh through vsync; -1 leaves the frame rate to the
        // platform default.
        if (enableFpsCap)
        {
            UnityEngine.QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
            return;
        }
        UnityEngine.QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = -1;
    }

    public void OnArriveGameScene()
    {
        if (StoreUIManager.Instance != null)
        {
            // Maps the 0 to 1 option onto the store's speed: 0 gives 0.2, 0.5 gives 1.2, 1 gives
            // 2.2. ApplySetting uses the same formula.
            StoreUIManager.Instance.dialogSpeed = (dialogSpeed * 2) + 0.2f;
        }
        else
        {
            Debug.Log("Dialog Speed Not Set");
        }
    }

    /// <summary>
    /// Passing false changes and saves everything except the display, so non-display options can be
    /// applied without resizing the window.
    /// </summary>
    public void ApplySetting(bool applyResolution = true)
    {
        if (applyResolution)
        {
            FullScreenMode fullScreenMode = ConfiguredFullScreenMode();
            int targetW, targetH;
            bool pixelPerfect;
            ResolveTargetDisplay(out targetW, out targetH, out pixelPerfect);
            Debug.Log(targetW + "x" + targetH);
            StallWatchdog.Crumb("display apply " + targetW + "x" + targetH + " " + fullScreenMode);
            UnityEngine.Screen.SetResolution(targetW, targetH, fullScreenMode);

            // Applied before the deferred settle so the camera filter already matches the target while it is awaited.
            ApplyPixelPerfectCamera(pixelPerfect);
            StartCoroutine(WaitForResolutionThenAdjust(targetW, targetH));
        }
        // The master volume scales every sound through the listener, while music and background
        // volume set single sources below.
        AudioListener.volume = masterVolume;
        ApplyFpsCap();

        if (StoreSoundPlayer.Instance != null)
        {
            Debug.Log("Setting Applied in store scene");
            StoreSoundPlayer.Instance.typewriterAudioSource.volume = dialogVolume;
        }

        ApplyMusicVolume();
        ApplyBackgroundVolume();
        ApplyDialogBubbleScale();

        if (StoreUIManager.Instance != null)
        {
            StoreUIManager.Instance.dialogSpeed = (dialogSpeed * 2) + 0.2f;
        }

        // Each option has a load line in SetDefault and a save line here; a new option needs both,
        // or it will reset on the next launch.
        ES3.Save("masterVolume", masterVolume);
        ES3.Save("musicVolume", musicVolume);
        ES3.Save("backgroundVolume", backgroundVolume);
        ES3.Save("fullscreenMode", fullscreenMode);
        ES3.Save("resolution", resolution);
        ES3.Save("borderlessDivisor", borderlessDivisor);
        ES3.Save("dialogSpeed", dialogSpeed);
        ES3.Save("dialogVolume", dialogVolume);
        ES3.Save("enableTypewriterEffect", enableTypewriterEffect);
        ES3.Save("autoNextDialog", autoNextDialog);
        ES3.Save("dialogBubbleScale", dialogBubbleScale);
        ES3.Save("autoCallNext", autoCallNext);
        ES3.Save("fpsCapWhileMinimized", fpsCapWhileMinimized);
        ES3.Save("restoreDisplayAfterFocus", restoreDisplayAfterFocus);
        ES3.Save("enableFpsCap", enableFpsCap);
        ES3.Save(FPS_CAP_IS_VSYNC_KEY, true);
        ES3.Save("instantDismissCustomer", instantDismissCustomer);
        ES3.Save("instantCallSecurity", instantCallSecurity);
        ES3.Save("instantCallNextCustomer", instantCallNextCustomer);
        ES3.Save("swapDragRotateFlip", swapDragRotateFlip);
        ES3.Save("disableSortMenu", disableSortMenu);
        ES3.Save("sortAutoRotate", sortAutoRotate);
        ES3.Save("singleClickInteract", singleClickInteract);
        ES3.Save("singleClickActivate", singleClickActivate);
        ES3.Save("autoOpenNegotiationUI", autoOpenNegotiationUI);
        ES3.Save("moveBoughtItemsToInventory", moveBoughtItemsToInventory);
        ES3.Save("newspaperToTrash", newspaperToTrash);
        ES3.Save("disablePopCultureClients", disablePopCultureClients);
        ES3.Save("singleClickChoice", singleClickChoice);
        ES3.Save("saveHistoryDays", saveHistoryDays);
        ES3.Save("showModSourceInTooltip", showModSourceInTooltip);
        ES3.Save("showModSourceInRecorder", showModSourceInRecorder);

        ES3.Save("consentAnalytics", consentAnalytics);
        // Key bindings are saved together with the options.
        KeyBindHelper.Save();
        if (consentAnalytics)
        {
            EmporiumAnalytics.InitAnalytics();
        }
        else
        {
            EmporiumAnalytics.StopAnalytics();
        }

        // Written last, so SetDefault treats the next launch as a returning player.
        ES3.Save("optionSave", true);
        Debug.Log("Option Saved");
    }

    // Windowed mode and 16:9 monitors use the picked resolution. Otherwise the monitor size is used, divided by the borderless divisor in borderless mode.
    void ResolveTargetDisplay(out int targetW, out int targetH, out bool pixelPerfect)
    {
        // Starts from the preset, which is the answer in windowed mode and on 16:9 monitors.
        GetResolutionDimensions(resolution, out targetW, out targetH, out pixelPerfect);
        if (fullscreenMode != 2 && !IsMonitor16by9())
        {
            // The divisor only counts in borderless mode and only while it is still on the allowed
            // list; exclusive fullscreen uses the native size. On a 3840x2400 monitor, borderless
            // with divisor 2 gives 1920x1200.
            int divisor = fullscreenMode == 1 && GetBorderlessDivisors().Contains(borderlessDivisor) ? borderlessDivisor : 1;
            targetW = Display.main.systemWidth / divisor;
            targetH = Display.main.systemHeight / divisor;
            // A size derived from the monitor is not one of the pixel-perfect presets, so the
            // filter is turned off.
            pixelPerfect = false;
        }
    }

    // Divisors of the monitor size that still leave at least 1080 usable 16:9 lines, native (1) first.
    public static List<int> GetBorderlessDivisors()
    {
        int systemW = Display.main.systemWidth;
        int systemH = Display.main.systemHeight;
        List<int> divisors = new List<int> { 1 };
        // Divisors 2 to 8 that split both axes evenly. For 3840x2400: 2 gives 1920x1200 with
        // min(1200, 1080) = 1080 usable lines and is kept; 3 gives 1280x800 with 720 lines, so the
        // loop stops and the result is {1, 2}.
        for (int divisor = 2; divisor <= 8; divisor++)
        {
            if (systemW % divisor != 0 || systemH % divisor != 0)
            {
                continue;
            }

            int width = systemW / divisor;
            int usableHeight = Mathf.Min(systemH / divisor, width * 9 / 16);
            if (usableHeight < 1080)
            {
                // Stops at the first divisor that is too small instead of skipping it, since
                // larger divisors only shrink the size further.
                break;
            }
            divisors.Add(divisor);
        }
        return divisors;
    }

    // The divisor a live window size corresponds to, or -1 when it isn't an even division of the monitor size.
    public static int GetBorderlessDivisorFromDimensions(int width, int height)
    {
        if (width <= 0 || height <= 0)
        {
            return -1;
        }

        int systemW = Display.main.systemWidth;
        int systemH = Display.main.systemHeight;
        // Both axes must divide exactly and by the same factor. On 3840x2400, 1920x1200 gives 2,
        // while 1920x1080 gives -1. A result such as 3 can still be outside GetBorderlessDivisors,
        // and ResolveTargetDisplay and ClampResolutionToAvailable then fall back to 1.
        if (systemW % width != 0 || systemH % height != 0 || systemW / width != systemH / height)
        {
            return -1;
        }
        return systemW / width;
    }

    static void ApplyPixelPerfectCamera(bool pixelPerfect)
    {
        if (EmporiumEntry.Instance != null)
        {
            EmporiumEntry.Instance.pixelPerfectCamera.enabled = pixelPerfect;
        }
    }

    // Re-applies the camera filter for the configured display.
    public void ApplyPixelPerfectCamera()
    {
        int targetW, targetH;
        bool pixelPerfect;
        ResolveTargetDisplay(out targetW, out targetH, out pixelPerfect);
        ApplyPixelPerfectCamera(pixelPerfect);
        // Recreate the outliner so it restarts with the current display.
        if (EmporiumEntry.Instance != null && EmporiumEntry.Instance.outliner != null)
        {
            // Disabling and enabling it again restarts it with the current display.
            EmporiumEntry.Instance.outliner.enabled = false;
            EmporiumEntry.Instance.outliner.enabled = true;
        }
    }

    // Turning auto-advance on resumes a dialog waiting for advance input; turning it off arms the tutorial's advance hint.
    public void OnAutoAdvanceSettingApplied(bool wasEnabled)
    {
        // wasEnabled is the value before the change, so nothing happens when the setting did not
        // actually change.
        if (autoNextDialog && !wasEnabled)
        {
            ResumeDialogIfAutoAdvanceEnabled();
        }
        else if (wasEnabled && !autoNextDialog && TutorialUIManager.Instance != null)
        {
            TutorialUIManager.Instance.ArmAdvanceDialogHint();
        }
    }

    // Resumes dialogs waiting for advance input while auto-advance is on.
    public void ResumeDialogIfAutoAdvanceEnabled()
    {
        // Does nothing while auto-advance is off, so callers can run it after any change.
        if (!autoNextDialog)
        {
            return;
        }

        if (DialogUIManager.Instance != null)
        {
            DialogUIManager.Instance.ResumeIfWaitingForAdvance();
        }
        if (DialoguePhoneUIManager.Instance != null)
        {
            DialoguePhoneUIManager.Instance.ResumeIfWaitingForAdvance();
        }
    }

    /// <summary>
    /// Writes only the music key; pushing the value to the sources is ApplyMusicVolume's job.
    /// </summary>
    public void SaveMusicVolume()
    {
        ES3.Save("musicVolume", musicVolume);
    }

    public void ApplyMusicVolume()
    {
        if (StoreSoundPlayer.Instance != null)
        {
            StoreSoundPlayer.Instance.musicAudioSource.volume = musicVolume;
        }
        // The main menu plays its theme through its own source.
        if (MainMenuUIController.Instance != null && MainMenuUIController.Instance.themeSource != null)
        {
            MainMenuUIController.Instance.themeSource.volume = musicVolume;
        }
    }

    public void ApplyBackgroundVolume()
    {
        if (StoreSoundPlayer.Instance != null && StoreSoundPlayer.Instance.ambianceAudioSource != null)
        {
            StoreSoundPlayer.Instance.ambianceAudioSource.volume = backgroundVolume;
        }
        // Checks AudioManager.Exists before reading Instance.
        if (AudioManager.Exists && AudioManager.Instance.audioSourceAmbient != null)
        {
            AudioManager.Instance.audioSourceAmbient.volume = backgroundVolume;
        }
    }

    public static bool IsResolutionAvailableForMode(int width, int height, int fullscreenMode)
    {
        // Borderless accepts any size.
        if (fullscreenMode == 1)
        {
            return true;
        }

        // Mode 1 returns above, so only windowed (2) and exclusive (0, or any other value) reach
        // this point.
        if (fullscreenMode == 2)
        {
            // A window must fit on the monitor.
            return width <= Display.main.systemWidth && height <= Display.main.systemHeight;
        }

        // Exclusive mode accepts a size the monitor lists, ignoring refresh rate; any other size
        // passes only if it fits, so in practice this mode also accepts whatever fits.
        foreach (Resolution r in Screen.resolutions)
        {
            if (r.width == width && r.height == height)
            {
                return true;
            }
        }

        // Sizes not listed by the monitor are still accepted when they fit on it.
        return width <= Display.main.systemWidth && height <= Display.main.systemHeight;
    }


    public static bool IsMonitor16by9(float tolerance = 0.05f)
    {
        float aspectRatio = (float)Display.main.systemWidth / Display.main.systemHeight;
        // With a 0.05 tolerance, 1366x768 (1.7786) counts as 16:9 and 1920x1200 (1.6) does not. It
        // logs on every call, including each display resolve.
        bool is16by9 = Mathf.Abs(aspectRatio - (16f / 9f)) <= tolerance;

        Debug.Log("Monitor Aspect Ratio: " + aspectRatio + ", Is 16:9: " + is16by9);
        return is16by9;
    }

    private static void GetResolutionDimensions(int resValue, out int width, out int height, out bool pixelPerfect)
    {
        // The pixel-perfect presets are 960x540 and its exact multiples 1920x1080 and 3840x2160;
        // the others turn the filter off.
        switch (resValue)
        {
            case 1:
                width = 960; height = 540; pixelPerfect = true;
                break;
            case 2:
                width = 3840; height = 2160; pixelPerfect = true;
                break;
            case 3:
                width = 1280; height = 720; pixelPerfect = false;
                break;
            case 4:
                width = 1366; height = 768; pixelPerfect = false;
                break;
            case 5:
                width = 1600; height = 900; pixelPerfect = false;
                break;
            case 6:
                width = 2560; height = 1440; pixelPerfect = false;
                break;
            default: // FullHD
                width = 1920; height = 1080; pixelPerfect = true;
                break;
        }
    }

    /// <summary>
    /// 해상도를 적용한 후에 실제로 전환이 완료될 때까지 기다렸다가 최종 보정을 적용합니다.
    /// </summary>
    private IEnumerator WaitForResolutionThenAdjust(int targetW, int targetH)
    {
        // 전환 완료까지 최대 30프레임 대기(약 0.5초) - 타임아웃 방지
        for (int i = 0; i < 30; i++)
        {
            // Checked before yielding, so a size that is already correct goes straight to the
            // adjustments.
            if (UnityEngine.Screen.width == targetW && UnityEngine.Screen.height == targetH)
                break;
            yield return null;
        }

        // 전환이 타임아웃 내에 완료되지 않았다면 한 번 더 강제 적용 후 재대기
        if (UnityEngine.Screen.width != targetW || UnityEngine.Screen.height != targetH)
        {
            // The retry uses the live fullscreen mode rather than the configured one.
            UnityEngine.Screen.SetResolution(targetW, targetH, UnityEngine.Screen.fullScreenMode);
            for (int i = 0; i < 30; i++)
            {
                if (UnityEngine.Screen.width == targetW && UnityEngine.Screen.height == targetH)
                    break;
                yield return null;
            }
        }

        // 실제 해상도가 변경된 후에 비율 회색 띠/뷰포트/핀 좌표를 갱신합니다.
        LetterboxManager.Refresh();
        // The cap is applied again after the switch.
        ApplyFpsCap();
        // Outside scenes with an entry object, only the letterbox and the fps cap are updated.
        if (EmporiumEntry.Instance == null) yield break;
        EmporiumEntry.Instance.SetAspectRatio();
        EmporiumEntry.Instance.Validate(true);
        // Recreate the outliner so it restarts with the new resolution.
        EmporiumEntry.Instance.outliner.enabled = false;
        EmporiumEntry.Instance.outliner.enabled = true;
    }

    /// <summary>
    /// 현재 모니터 해상도에 가장 적합한 "창"의 해상도 열거체를 반환합니다.
    /// </summary>
    public static int GetClosestWindowResolution()
    {
        int sysW = UnityEngine.Display.main.systemWidth;
        int sysH = UnityEngine.Display.main.systemHeight;

        // Picks the largest preset the monitor holds on both axes: 2560x1080 fails 2560x1440 on
        // height and gets 0 (1920x1080). Anything under 1280x720 gets 1 (960x540).
        if (sysW >= 3840 && sysH >= 2160) return 2;
        if (sysW >= 2560 && sysH >= 1440) return 6;
        if (sysW >= 1920 && sysH >= 1080) return 0;
        if (sysW >= 1600 && sysH >= 900) return 5;
        if (sysW >= 1366 && sysH >= 768) return 4;
        if (sysW >= 1280 && sysH >= 720) return 3;

        return 1;
    }
}
