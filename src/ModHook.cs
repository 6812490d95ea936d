/*
 * A static event hub for mods. Game code calls the internal Fire methods, and each one hands its
 * event's current delegate to a SafeInvoke overload. That overload calls every subscriber in turn
 * and logs any exception it throws, naming the owning mod found through ModSourceHelper, instead
 * of letting it escape. The customer-generation hooks use a variant that snapshots
 * manager.clientStack before each handler, so the clients that handler added can be attributed to
 * it. RemoveHandlersOf unsubscribes handlers by assembly by rewriting the delegate fields that
 * back the field-like events. The MonoBehaviour side only keeps one instance alive across scene
 * loads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class ModHook : MonoBehaviour
{
    /// <summary>
    /// Set by the first ModHook whose Awake runs. Any other instance destroys itself, so at most
    /// one is kept through DontDestroyOnLoad.
    /// </summary>
    public static ModHook Instance { get; private set; }

    private void Awake()
    {
        // A later ModHook destroys its whole GameObject, not just the component, and returns
        // before it can overwrite Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        // Keeps the surviving object through scene changes so the singleton is not lost when a new
        // scene loads.
        DontDestroyOnLoad(gameObject);
    }

    // Detaches every ModHook subscription whose handler belongs to one of the given assemblies.
    // Walks the hook chains' static fields via reflection instead of listing every hook, so new
    // hooks are covered without touching this method.
    internal static int RemoveHandlersOf(ICollection<Assembly> assemblies)
    {
        // Null or empty input removes nothing and skips the reflection walk entirely.
        if (assemblies == null || assemblies.Count == 0)
            return 0;

        int removed = 0;

        // Non-public fields are included because each field-like event stores its handlers in a
        // private static delegate field. Fields that are not delegates, such as the one behind
        // Instance, are filtered out just below.
        foreach (FieldInfo field in typeof(ModHook).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (!typeof(Delegate).IsAssignableFrom(field.FieldType))
                continue;

            // An event with no subscribers holds null and is skipped.
            if (!(field.GetValue(null) is Delegate current))
                continue;

            Delegate kept = current;
            // The invocation list is a separate array, so shrinking kept inside the loop does not
            // disturb the iteration.
            Delegate[] invocation = current.GetInvocationList();

            for (int i = 0; i < invocation.Length; i++)
            {
                Delegate handler = invocation[i];

                // The Target check also catches a delegate whose method is declared elsewhere,
                // such as an inherited game method, but that is bound to an object of a mod's
                // type. Static handlers have a null Target and rely on the first check alone.
                bool ownedByMod =
                    (handler.Method?.DeclaringType != null && assemblies.Contains(handler.Method.DeclaringType.Assembly)) ||
                    (handler.Target != null && assemblies.Contains(handler.Target.GetType().Assembly));

                if (!ownedByMod)
                    continue;

                // Delegate.Remove drops one occurrence per call. A handler subscribed twice
                // appears twice in the list, so it is removed twice and counts as 2.
                kept = Delegate.Remove(kept, handler);
                removed++;
            }

            // Writes back only when something changed. If every handler was removed, kept is null
            // and the event ends up empty.
            if (kept != current)
                field.SetValue(null, kept);
        }

        // The total number of handler entries removed across all events, not the number of events
        // touched.
        return removed;
    }

    // Each handler runs under its own try/catch so a misbehaving mod can neither throw out
    // of the calling game method nor skip the handlers registered after it.
    private static void SafeInvoke(string hookName, Action handlers)
    {
        // Null means the event has no subscribers, so firing it does nothing.
        if (handlers == null)
            return;

        // The handlers argument is the event's value at fire time, so subscribing or unsubscribing
        // during this loop only affects later fires.
        foreach (Action handler in handlers.GetInvocationList())
        {
            try { handler(); }
            catch (Exception e) { LogHandlerError(hookName, handler, e); }
        }
    }

    /// <summary>
    /// Every handler receives the same arg. A mutable argument, such as a list, therefore carries
    /// one handler's changes into the next.
    /// </summary>
    private static void SafeInvoke<T>(string hookName, Action<T> handlers, T arg)
    {
        if (handlers == null)
            return;

        foreach (Action<T> handler in handlers.GetInvocationList())
        {
            try { handler(arg); }
            catch (Exception e) { LogHandlerError(hookName, handler, e); }
        }
    }

    /// <summary>
    /// The two-argument form used by the tooltip, paper and afterhour start/end hooks.
    /// </summary>
    private static void SafeInvoke<T1, T2>(string hookName, Action<T1, T2> handlers, T1 arg1, T2 arg2)
    {
        if (handlers == null)
            return;

        foreach (Action<T1, T2> handler in handlers.GetInvocationList())
        {
            try { handler(arg1, arg2); }
            catch (Exception e) { LogHandlerError(hookName, handler, e); }
        }
    }

    // Wraps each OnGenerateCustomer* handler and passes whatever it added to
    // manager.clientStack, together with the handler, to ModSourceHelper.
    private static void SafeInvokeGenerateCustomer(string hookName, Action<StoreClientManager> handlers, StoreClientManager manager)
    {
        if (handlers == null)
            return;

        foreach (Action<StoreClientManager> handler in handlers.GetInvocationList())
        {
            // The snapshot is taken again before each handler, so each is credited only with its
            // own additions. For example, if the stack holds A and B and the handler adds C, the
            // difference is C. With a null manager or stack, before is null.
            HashSet<StoreClient> before = manager?.clientStack != null ? new HashSet<StoreClient>(manager.clientStack) : null;

            try { handler(manager); }
            catch (Exception e) { LogHandlerError(hookName, handler, e); }

            // Marking runs even when the handler threw, so clients it added before failing are
            // still passed on. A failure in marking is logged on its own and does not stop the
            // next handler.
            try { ModSourceHelper.MarkNewClients(manager?.clientStack, before, handler); }
            catch (Exception e) { Debug.LogError($"[ModHook] Marking the clients added by a '{hookName}' handler failed: {e}"); }
        }
    }

    private static void LogHandlerError(string hookName, Delegate handler, Exception e)
    {
        // The owner is found from the handler method's declaring assembly, not from its Target.
        MethodInfo method = handler.Method;
        Assembly assembly = method.DeclaringType?.Assembly;
        LoadedMod owner = ModSourceHelper.FindModByAssembly(assembly);
        // Falls back from the mod's manifest name to the assembly's short name. If the method has
        // no declaring type, it uses a fixed text.
        string ownerName = owner != null ? owner.Manifest.Name : assembly?.GetName().Name ?? "unknown assembly";

        Debug.LogError($"[ModHook] '{hookName}' handler {method.DeclaringType?.FullName}.{method.Name} from '{ownerName}' threw: {e}");
    }

    public static event Action<ModItemDirectory> OnModItemDirectoryInit;

    /// <summary>
    /// The same directory object is passed to every subscriber in subscription order.
    /// </summary>
    internal static void FireOnModItemDirectoryInit(ModItemDirectory directory) => SafeInvoke("OnModItemDirectoryInit", OnModItemDirectoryInit, directory);

    // --- OnGenerateCustomer* ---
    public static event Action<StoreClientManager> OnGenerateCustomerVeryEarly;
    public static event Action<StoreClientManager> OnGenerateCustomerEarly;
    public static event Action<StoreClientManager> OnGenerateCustomerNormal;
    public static event Action<StoreClientManager> OnGenerateCustomerLate;
    public static event Action<StoreClientManager> OnGenerateCustomerVeryLate;

    /// <summary>
    /// All five customer stages go through SafeInvokeGenerateCustomer rather than plain SafeInvoke,
    /// so clients added in any stage get attributed.
    /// </summary>
    internal static void FireOnGenerateCustomerVeryEarly(StoreClientManager manager) => SafeInvokeGenerateCustomer("OnGenerateCustomerVeryEarly", OnGenerateCustomerVeryEarly, manager);
    internal static void FireOnGenerateCustomerEarly(StoreClientManager manager) => SafeInvokeGenerateCustomer("OnGenerateCustomerEarly", OnGenerateCustomerEarly, manager);
    internal static void FireOnGenerateCustomerNormal(StoreClientManager manager) => SafeInvokeGenerateCustomer("OnGenerateCustomerNormal", OnGenerateCustomerNormal, manager);
    internal static void FireOnGenerateCustomerLate(StoreClientManager manager) => SafeInvokeGenerateCustomer("OnGenerateCustomerLate", OnGenerateCustomerLate, manager);
    internal static void FireOnGenerateCustomerVeryLate(StoreClientManager manager) => SafeInvokeGenerateCustomer("OnGenerateCustomerVeryLate", OnGenerateCustomerVeryLate, manager);

    // --- Load ---
    public static event Action OnGameLoadedInit;
    public static event Action OnGameLoadedEarly;
    public static event Action OnGameLoadedNormal;
    public static event Action OnGameLoadedLate;

    /// <summary>
    /// Parameterless hooks all use SafeInvoke(string, Action). The name string only appears in
    /// error logs.
    /// </summary>
    internal static void FireOnGameLoadedInit() => SafeInvoke("OnGameLoadedInit", OnGameLoadedInit);
    internal static void FireOnGameLoadedEarly() => SafeInvoke("OnGameLoadedEarly", OnGameLoadedEarly);
    internal static void FireOnGameLoadedNormal() => SafeInvoke("OnGameLoadedNormal", OnGameLoadedNormal);
    internal static void FireOnGameLoadedLate() => SafeInvoke("OnGameLoadedLate", OnGameLoadedLate);

    // --- Shutter ---
    public static event Action OnShutterOpenedEarly;
    public static event Action OnShutterOpenedLate;
    public static event Action OnShutterClosedEarly;
    public static event Action OnShutterClosedLate;

    /// <summary>
    /// The early and late variants are separate events, and each is raised only when game code
    /// calls its own Fire method.
    /// </summary>
    internal static void FireOnShutterOpenedEarly() => SafeInvoke("OnShutterOpenedEarly", OnShutterOpenedEarly);
    internal static void FireOnShutterOpenedLate() => SafeInvoke("OnShutterOpenedLate", OnShutterOpenedLate);
    internal static void FireOnShutterClosedEarly() => SafeInvoke("OnShutterClosedEarly", OnShutterClosedEarly);
    internal static void FireOnShutterClosedLate() => SafeInvoke("OnShutterClosedLate", OnShutterClosedLate);

    // --- Sleep ---
    public static event Action OnGoingSleepEarly;
    public static event Action OnGoingSleepLate;
    public static event Action OnWakingUpEarly;
    public static event Action OnWakingUpLate;

    /// <summary>
    /// Each sleep hook isolates its handlers the same way, so one failing mod cannot cancel the
    /// others' sleep or wake logic.
    /// </summary>
    internal static void FireOnGoingSleepEarly() => SafeInvoke("OnGoingSleepEarly", OnGoingSleepEarly);
    internal static void FireOnGoingSleepLate() => SafeInvoke("OnGoingSleepLate", OnGoingSleepLate);
    internal static void FireOnWakingUpEarly() => SafeInvoke("OnWakingUpEarly", OnWakingUpEarly);
    internal static void FireOnWakingUpLate() => SafeInvoke("OnWakingUpLate", OnWakingUpLate);

    // --- Leaving store ---
    public static event Action OnLeavingStoreEarly;
    public static event Action OnLeavingStoreLate;

    /// <summary>
    /// The leaving and returning hooks carry no arguments. Handlers must read any state they need
    /// from the game themselves.
    /// </summary>
    internal static void FireOnLeavingStoreEarly() => SafeInvoke("OnLeavingStoreEarly", OnLeavingStoreEarly);
    internal static void FireOnLeavingStoreLate() => SafeInvoke("OnLeavingStoreLate", OnLeavingStoreLate);

    // --- Returning to store ---
    public static event Action OnReturningStoreEarly;
    public static event Action OnReturningStoreLate;

    internal static void FireOnReturningStoreEarly() => SafeInvoke("OnReturningStoreEarly", OnReturningStoreEarly);
    internal static void FireOnReturningStoreLate() => SafeInvoke("OnReturningStoreLate", OnReturningStoreLate);

    // --- Handle nightly services ---
    public static event Action OnHandlingNightlyServicesEarly;
    public static event Action OnHandlingNightlyServicesLate;

    /// <summary>
    /// The nightly-services hooks are also parameterless and go through the same per-handler
    /// try/catch.
    /// </summary>
    internal static void FireOnHandlingNightlyServicesEarly() => SafeInvoke("OnHandlingNightlyServicesEarly", OnHandlingNightlyServicesEarly);
    internal static void FireOnHandlingNightlyServicesLate() => SafeInvoke("OnHandlingNightlyServicesLate", OnHandlingNightlyServicesLate);

    // --- PlaceInventorInventoryItem ---
    public static event Action<List<GameItem>> OnPlaceInventorInventoryItemEarly;
    public static event Action<List<GameItem>> OnPlaceInventorInventoryItemLate;

    /// <summary>
    /// Within one fire every handler sees the same list instance, so items one handler adds or
    /// removes are visible to the next.
    /// </summary>
    internal static void FireOnPlaceInventorInventoryItemEarly(List<GameItem> items) => SafeInvoke("OnPlaceInventorInventoryItemEarly", OnPlaceInventorInventoryItemEarly, items);
    internal static void FireOnPlaceInventorInventoryItemLate(List<GameItem> items) => SafeInvoke("OnPlaceInventorInventoryItemLate", OnPlaceInventorInventoryItemLate, items);

    // --- CreateTooltip / CreateDevTooltip ---
    public static event Action<RichTextBuilder, GameItem> OnCreateTooltipEarly;
    public static event Action<RichTextBuilder, GameItem> OnCreateTooltipLate;
    public static event Action<RichTextBuilder, GameItem> OnCreateDevTooltipEarly;
    public static event Action<RichTextBuilder, GameItem> OnCreateDevTooltipLate;

    /// <summary>
    /// Each tooltip hook hands the same builder and item to every subscriber through the
    /// two-argument overload.
    /// </summary>
    internal static void FireOnCreateTooltipEarly(RichTextBuilder builder, GameItem item) => SafeInvoke("OnCreateTooltipEarly", OnCreateTooltipEarly, builder, item);
    internal static void FireOnCreateTooltipLate(RichTextBuilder builder, GameItem item) => SafeInvoke("OnCreateTooltipLate", OnCreateTooltipLate, builder, item);
    internal static void FireOnCreateDevTooltipEarly(RichTextBuilder builder, GameItem item) => SafeInvoke("OnCreateDevTooltipEarly", OnCreateDevTooltipEarly, builder, item);
    internal static void FireOnCreateDevTooltipLate(RichTextBuilder builder, GameItem item) => SafeInvoke("OnCreateDevTooltipLate", OnCreateDevTooltipLate, builder, item);

    // --- Bundle-asset hooks ---
    public static event Action<LoadedMod> OnModAssetsLoaded;
    public static event Action<string> OnModConfigApplied;
    public static event Action OnLootTablesLoaded;
    public static event Action<LootRollContext> OnLootRolled;
    public static event Action<string, PaperUI> OnPaperOpened;

    /// <summary>
    /// OnModAssetsLoaded is raised to every subscriber, not only to handlers from the mod whose
    /// assets loaded.
    /// </summary>
    internal static void FireOnModAssetsLoaded(LoadedMod mod) => SafeInvoke("OnModAssetsLoaded", OnModAssetsLoaded, mod);
    internal static void FireOnModConfigApplied(string modId) => SafeInvoke("OnModConfigApplied", OnModConfigApplied, modId);
    internal static void FireOnLootTablesLoaded() => SafeInvoke("OnLootTablesLoaded", OnLootTablesLoaded);
    internal static void FireOnLootRolled(LootRollContext context) => SafeInvoke("OnLootRolled", OnLootRolled, context);
    internal static void FireOnPaperOpened(string bookId, PaperUI ui) => SafeInvoke("OnPaperOpened", OnPaperOpened, bookId, ui);

    // --- Simulation state ---
    public static event Action<string> OnNetworkUpgradeUnlocked;
    public static event Action<string> OnNewGameStarted;
    public static event Action<string> OnDifficultyApplied;

    /// <summary>
    /// The ids are passed through unchecked, so a null id reaches the handlers as it is.
    /// </summary>
    internal static void FireOnNetworkUpgradeUnlocked(string upgradeId) => SafeInvoke("OnNetworkUpgradeUnlocked", OnNetworkUpgradeUnlocked, upgradeId);
    internal static void FireOnNewGameStarted(string scenarioId) => SafeInvoke("OnNewGameStarted", OnNewGameStarted, scenarioId);
    internal static void FireOnDifficultyApplied(string difficultyId) => SafeInvoke("OnDifficultyApplied", OnDifficultyApplied, difficultyId);

    // --- Afterhour events ---
    public static event Action<string> OnAfterhourArriveEarly;
    public static event Action<string> OnAfterhourArriveLate;
    public static event Action<string> OnAfterhourLeaveEarly;
    public static event Action<string> OnAfterhourLeaveLate;
    public static event Action<string, string> OnAfterhourEventStarted;
    public static event Action<string, string> OnAfterhourEventEnded;

    /// <summary>
    /// Arrive and leave carry only the location id. Started and ended add the event id and use the
    /// two-argument overload.
    /// </summary>
    internal static void FireOnAfterhourArriveEarly(string locationId) => SafeInvoke("OnAfterhourArriveEarly", OnAfterhourArriveEarly, locationId);
    internal static void FireOnAfterhourArriveLate(string locationId) => SafeInvoke("OnAfterhourArriveLate", OnAfterhourArriveLate, locationId);
    internal static void FireOnAfterhourLeaveEarly(string locationId) => SafeInvoke("OnAfterhourLeaveEarly", OnAfterhourLeaveEarly, locationId);
    internal static void FireOnAfterhourLeaveLate(string locationId) => SafeInvoke("OnAfterhourLeaveLate", OnAfterhourLeaveLate, locationId);
    internal static void FireOnAfterhourEventStarted(string locationId, string eventId) => SafeInvoke("OnAfterhourEventStarted", OnAfterhourEventStarted, locationId, eventId);
    internal static void FireOnAfterhourEventEnded(string locationId, string eventId) => SafeInvoke("OnAfterhourEventEnded", OnAfterhourEventEnded, locationId, eventId);
}
